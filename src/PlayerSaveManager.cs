/*
 * Throttles saving player data to the server. A scene load stores the data after saveFrequency
 * seconds or when a save was requested. SaveImmediately stores at once unless the last store was
 * under minTimeBetweenSaves seconds ago, in which case it waits for the next scene change. Setup
 * must run before scene-load saves happen. One caller at a time can register through
 * SetStoreResponse to receive "success", "delayed" or the error text via SendMessage, and the
 * registration is cleared after one reply.
 */
using UnityEngine;

public class PlayerSaveManager : MonoBehaviour 
{
	public static PlayerSaveManager instance;
    public int saveFrequency = 180;
    public int minTimeBetweenSaves = 5;
    int storeFailedCounter = 0;
    float lastSaveTime;
    bool initialized = false;
    bool saveNow = false;
    GameObject storeResponseObject;
    string storeResponseFunction = string.Empty;

    void Awake()
    {
        instance = this;
    }

    public void Setup()
    {
        lastSaveTime = Time.time;
        initialized = true;
        Persistent.instance.LoadStepFinished();
    }

    void OnLevelWasLoaded()
    {
        if (initialized)
        {
            // With saveFrequency 180 and the last save at 100 s, a scene loaded at 250 s stores
            // only if saveNow is set; one loaded at 281 s stores regardless.
            if (Time.time > lastSaveTime + saveFrequency || saveNow)
            {
                Store();
            }
        }
    }


    public void SaveAtNextSceneChange()
    {
        saveNow = true;
    }

    public void Reset()
    {
        lastSaveTime = Time.time;
        saveNow = false;
    }

    public bool SaveImmediately(bool forceSave = false)
    {
        if ((Time.time > lastSaveTime + minTimeBetweenSaves) || forceSave)
        {
            Store();
            return true;
        }
        else
        {
            // The request is deferred: saveNow makes the next scene load store, and the registered
            // caller is told "delayed".
            saveNow = true;
            StoreDelayed();
            return false;
        }
    }

    void Store()
    {
        MyUtils.Log("*** Player Save Manager storing player");
        ServerManager.instance.StorePlayerData();
        // The time is taken when the request is sent, not when it completes, so the throttle
        // counts from the send.
        lastSaveTime = Time.time;
        saveNow = false;
    }

    public void StoreCompleted()
    {
        storeFailedCounter = 0;
        if (storeResponseObject)
        {
            storeResponseObject.SendMessage(storeResponseFunction, "success");
            storeResponseObject = null;
            storeResponseFunction = null;
        }

    }

    public void Stop()
    {
        initialized = false;
    }

    public void SetStoreResponse(GameObject go, string functionName)
    {
        storeResponseObject = go;
        storeResponseFunction = functionName;
    }

    public void StoreFailed(string errorMsg)
    {
        if (storeResponseObject)
        {
            storeResponseObject.SendMessage(storeResponseFunction, errorMsg);
            storeResponseObject = null;
            storeResponseFunction = null;
        }
        storeFailedCounter++;
        // A popup appears only on every third failure in a row; StoreCompleted resets the count.
        if (storeFailedCounter > 2)
        {
            NotifyPopup.instance.Show("Unable to store player progress error:" + errorMsg);
            storeFailedCounter = 0;
        }
    }

    public void StoreDelayed()
    {
        if (storeResponseObject)
        {
            storeResponseObject.SendMessage(storeResponseFunction, "delayed");
            storeResponseObject = null;
            storeResponseFunction = null;
        }
    }


}
