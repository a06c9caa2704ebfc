/*
 * Spawns a fixed number of randomly chosen, randomly tinted cloud prefabs at random spots inside a
 * box. Each cloud drifts along x at its own wind speed and wraps to the opposite edge with a fresh
 * height.
 */
using UnityEngine;

public class CloudMaker : MonoBehaviour {

	public GameObject[] cloudPrefabs;

	public Vector3 boxSize;
	public float windMin;
	public float windMax;
	public int maxClouds;
	
	GameObject[] clouds;
	float[] windSpeeds;

	public Color[] cloudColors;
	// Use this for initialization
	void Start () {
		MakeClouds();
	}

	public void MakeClouds()
	{
		// Calling MakeClouds again destroys the previous set before the arrays are rebuilt.
		if (clouds!=null)
		{
			for(int i = 0; i < clouds.Length; i++)
			{
				Destroy(clouds[i].gameObject);
			}
		}
		clouds = new GameObject[maxClouds];
		windSpeeds = new float[maxClouds];

		for (int i = 0; i < maxClouds; i++)
		{
			// The integer Random.Range excludes its upper bound, so any prefab index from zero to
			// length minus one can be picked.
			GameObject newCloud = Instantiate(cloudPrefabs[Random.Range(0,cloudPrefabs.Length)]);
			newCloud.transform.SetParent(transform, false);

			Vector3 pos = Vector3.zero;

			pos.x = Random.Range(0, boxSize.x);
			pos.y = Random.Range(0, boxSize.y);
			pos.z = Random.Range(0, boxSize.z);

			newCloud.transform.localPosition = pos;
			windSpeeds[i]= Random.Range(windMin, windMax);
			clouds[i] = newCloud;

			ParticleSystem sys = newCloud.GetComponent<ParticleSystem>();

			sys.startColor = cloudColors[Random.Range(0, cloudColors.Length)];
		}
	}
	// Update is called once per frame
	void Update () {
		for (int i =0; i < maxClouds; i++)
		{
			float moveDistance = windSpeeds[i] * Time.deltaTime;
			Vector3 cloudPos = clouds[i].transform.localPosition;

			cloudPos.x += moveDistance;
			// Negative wind speeds move clouds left, and the second branch wraps those back to the
			// right edge; z never changes.
			if (cloudPos.x > boxSize.x)
			{
				cloudPos.x = 0;
				cloudPos.y = Random.Range(0, boxSize.y);
			}
			else if (cloudPos.x < 0)
			{
				cloudPos.x = boxSize.x;
				cloudPos.y = Random.Range(0, boxSize.y);
			}
			clouds[i].transform.localPosition = cloudPos;
		}
	}
}
