/*
 * Builds a platform-specific documents folder path from Unity's data paths. Unsupported platforms
 * log an error and get an empty string.
 */
using UnityEngine;

public class IOManager : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}

	public static string GetDocumentsPath()
	{
		string path = "";
		switch(Application.platform)
		{
			case RuntimePlatform.OSXPlayer:
			path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
			break;
			
			case RuntimePlatform.IPhonePlayer:
			path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
			// On iPhone, the last path segment is also cut off, and Documents is appended to its
			// parent folder.
			path = path.Substring(0, path.LastIndexOf('/'));
			path += "/Documents";
			break;
			
			case RuntimePlatform.Android:
			path = Application.persistentDataPath;
			break;
			
			case RuntimePlatform.WindowsPlayer:
			path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
			break;
			
			default:
			MyUtils.LogError("IO Manager not supported for current platform ");
			break;
		}
		return path;
	} 
} 
