/*
 * Deletes every saved PlayerPrefs key and writes the now-empty store to disk at once.
 */
using UnityEngine;

public class WipePrefs : MonoBehaviour {
    public void Wipe()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }
}
