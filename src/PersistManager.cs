/*
 * Makes sure an object named Persistent exists by instantiating persistPrefab when
 * GameObject.Find, which only sees active objects, finds none.
 */
using UnityEngine;

public class PersistManager : MonoBehaviour {
    public GameObject persistPrefab;
    public GameObject persistObject;

    // Use this for initialization
    void Awake ()
    {
        GameObject existingPersist = GameObject.Find("Persistent");
        if (existingPersist == null)
        {
            if (persistPrefab)
            {
                persistObject = Instantiate(persistPrefab);
            }
            // Without a prefab, this renames whatever object is already assigned to persistObject.
            persistObject.name = "Persistent";
        }
	
	}
	
}
