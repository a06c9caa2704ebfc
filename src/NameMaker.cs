/*
 * Builds a random name from a random first name and a random last name, and can put a random
 * separator character between them when randomDelineate is on.
 */
using UnityEngine;

public class NameMaker : MonoBehaviour 
{
	public static NameMaker instance;
	public string[] firstNames;
	public string[] lastNames;
    public bool randomDelineate;
    public float delineateChance = 0.5f;
	public char[] delineators;


	void Awake()
	{
		instance = this;
	}


	public string Generate()
	{
		string finalName = firstNames[Random.Range(0,firstNames.Length)];

        // Random.value lies in [0,1], so a delineateChance of 0.5 adds a separator about half the
        // time and a chance of 0 never adds one.
        if (randomDelineate && Random.value < delineateChance)
        {
            finalName += delineators[Random.Range(0, delineators.Length)];
        }

        finalName += lastNames[Random.Range(0, lastNames.Length)];
        return finalName;
    }

}
