/*
 * Repeatedly instantiates random prefabs from objectPrefabs at this spawner and gives each
 * Rigidbody a random velocity around initialVelocity. StartSpawn computes the velocity range and
 * starts a coroutine that keeps restarting itself; Stop sets a flag that ends the chain after the
 * next spawn. Every spawn is kept in a list so that disabling the spawner can shrink and destroy
 * them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class ObjectSpawner : MonoBehaviour
{

	public bool spawnOnStart = true;
	public GameObject[] objectPrefabs;
    public GameObject[] lowQualityPrefabs;
	public float spawnDelay;
	public bool fadeSpawnsOnDisable = true;
	public Vector3 initialVelocity;
	/// <summary>
	/// A fraction of each initialVelocity component: x of 10 with a varience of 0.2 gives a range
	/// of 8 to 12.
	/// </summary>
	public Vector3 velocityVarience;
	private Vector3 minVelocity;
	private Vector3 maxVelocity;
	public bool stopSpawning = false;
	public bool spawnAsChildren = false;
	private List<GameObject> spawns;
	private int quality = 0;

	void Start()
	{
		spawns = new List<GameObject>();
		quality = QualitySettings.GetQualityLevel();
		if (spawnOnStart)
		{
			StartSpawn ();
		}
	}

	public void StartSpawn()
	{
		if(this.gameObject.activeInHierarchy)
		{
			// StartCoroutine runs up to the first yield immediately, so the first wait uses
			// spawnDelay before the doubling below; the velocity range is read only after that
			// wait, so it is set by then.
			StartCoroutine (SpawnObject ());
		}
		minVelocity.x = initialVelocity.x - (velocityVarience.x * initialVelocity.x);
		minVelocity.y = initialVelocity.y - (velocityVarience.y * initialVelocity.y);
		minVelocity.z = initialVelocity.z - (velocityVarience.z * initialVelocity.z);

		maxVelocity.x = initialVelocity.x + (velocityVarience.x * initialVelocity.x);
		maxVelocity.y = initialVelocity.y + (velocityVarience.y * initialVelocity.y);
		maxVelocity.z = initialVelocity.z + (velocityVarience.z * initialVelocity.z);



		// Quality levels below 2 double the delay, and each further StartSpawn call doubles it
		// again.
		if(quality < 2)
		{
			spawnDelay = spawnDelay * 2f;
		}
	}

	IEnumerator SpawnObject()
	{
		yield return new WaitForSeconds(spawnDelay);

		Vector3 spawnVelocity = Vector3.zero;
		spawnVelocity.x = Random.Range (minVelocity.x, maxVelocity.x);
		spawnVelocity.y = Random.Range (minVelocity.y, maxVelocity.y);
		spawnVelocity.z = Random.Range (minVelocity.z, maxVelocity.z);


		int whichPrefab = Random.Range (0, objectPrefabs.Length);

		GameObject newObject = null;

			newObject = Instantiate (objectPrefabs[whichPrefab]);
		
		if(spawnAsChildren)
		{
			// With worldPositionStays false, the prefab's own local position is kept relative to
			// the spawner.
			newObject.transform.SetParent(transform,false);
		} else 
		{
			newObject.transform.position = transform.position;
		}

		Rigidbody rb = newObject.GetComponent<Rigidbody> ();

		spawns.Add(newObject);

		if (rb) 
		{
			rb.velocity = spawnVelocity;
		}

		// Checked after spawning, so a spawn that is already waiting still happens after Stop.
		if (!stopSpawning)
		{
			StartCoroutine (SpawnObject ());
		}
	}


	public void Stop()
	{
		stopSpawning = true;
	}

	public void OnDisable()
	{
        if (fadeSpawnsOnDisable && (spawns != null))
        {
            for (int i = 0; i < spawns.Count; i++)
            {
                // Unity's object truth test skips entries that were already destroyed; the list
                // itself is never pruned.
                if (spawns[i])
                {
                    spawns[i].transform.DOScale(0f, 0.25f);
                    // The destroy delay matches the 0.25 s DOTween shrink, so the shrink finishes
                    // first.
                    Destroy(spawns[i], 0.25f);
                }

            }
        }
	}

}
