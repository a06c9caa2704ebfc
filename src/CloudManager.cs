/*
 * Drives the clouds already placed as children rather than spawning them. Start captures them once
 * and Update drifts each one along x. A cloud leaving the box fades out, ResetCloud moves it to
 * the opposite edge after fadeTime, and it then fades back in.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

// Moves the child clouds and fades them when they leave the box
public class CloudManager : MonoBehaviour
{

	public Vector3 boxSize;
	public GameObject[] clouds;
	public float[] windSpeeds;
	public float minSpeedX;
	public float maxSpeedX;
	public float fadeTime = 2;

	private SpriteRenderer[] renderers;
	private bool[] isFading;

	public bool randomizeX = false;
	public bool randomizeY = false;
	public bool randomizeZ = false;


	// Use this for initialization
	void Start()
	{
		// Children added after Start are never moved.
		int number = transform.childCount;
		clouds = new GameObject[number];
		windSpeeds = new float[number];
		renderers = new SpriteRenderer[number];
		isFading = new bool[number];

		for (int i = 0; i < number; i++)
		{
			Transform trans = transform.GetChild(i);
			clouds[i] = trans.gameObject;
			windSpeeds[i] = Random.Range(minSpeedX, maxSpeedX);
			renderers[i] = trans.GetComponent<SpriteRenderer>();

			Vector3 pos = trans.localPosition;

			if (randomizeX) pos.x = Random.Range(0, boxSize.x);
			if (randomizeY) pos.y = Random.Range(0, boxSize.y);
			if (randomizeZ) pos.z = Random.Range(0, boxSize.z);

			trans.localPosition = pos;
			isFading[i] = false;
		}
	}

	// Update is called once per frame
	void Update()
	{
		for (int i = 0; i < clouds.Length; i++)
		{
			float moveDistance = windSpeeds[i] * Time.deltaTime;
			Vector3 cloudPos = clouds[i].transform.localPosition;

			// Clouds keep drifting while they fade, so a leaving cloud sits past the box edge
			// until ResetCloud runs.
			cloudPos.x += moveDistance;

			// The fading flag makes each exit trigger one fade and one reset, instead of one per
			// frame.
			if (isFading[i] == false)
			{
				if ((cloudPos.x > boxSize.x) || (cloudPos.x < 0))
				{
					if (renderers[i] != null)
					{
						renderers[i].DOFade(0, fadeTime);
					}

					isFading[i] = true;
					StartCoroutine(ResetCloud(i));

				} 
			}

			clouds[i].transform.localPosition = cloudPos;
		}

	}

	IEnumerator ResetCloud(int cloudIndex)
	{
		yield return new WaitForSeconds(fadeTime);
		Vector3 cloudPos = clouds[cloudIndex].transform.localPosition;
	
		// Wraps using the position after the fade. With box width 10, speed 1 and fadeTime 2, a
		// cloud crossing 10 has drifted to about 12 and lands at 0; y and z are kept.
		if (cloudPos.x > boxSize.x)
		{
			cloudPos.x = 0;

		}
		else if (cloudPos.x < 0)
		{
			cloudPos.x = boxSize.x;
		}

		clouds[cloudIndex].transform.localPosition = cloudPos;

		if (renderers[cloudIndex] != null)
		{
			renderers[cloudIndex].DOFade(1, fadeTime);
		}

		isFading[cloudIndex] = false;

	}

	void OnDrawGizmosSelected()
	{
		// box that the clouds will bounce in
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(transform.position, boxSize);

	}

}
