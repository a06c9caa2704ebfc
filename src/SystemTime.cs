using UnityEngine;
using System;

/// <summary>
/// Utilizes system's time in both builds and inside editor
/// 
/// In editor, is generally running a couple seconds or less behind real time.
/// </summary>
public class SystemTime : MonoBehaviour
{
    #region Variables
    public static SystemTime instance;

    //timestamp of server reply
    static DateTime serverTime;

    //the starting value that the device is counting from
    static float setTime;
    #endregion


    #region MonoBehaviours
    void Awake()
    {
        // Only for instance access. The time data is static and shared.
        instance = this;
    }
    #endregion


    #region Custom Functions
    ///<summary>
    ///Pass the server time as a UTC DateTime object.
    /// Whatever you pass in will become the new current time. 
    ///</summary>
    public static void Set(DateTime newTime)
    {
        serverTime = newTime;
        // realtimeSinceStartup ignores timeScale and pausing, so elapsed time keeps counting while
        // the game is paused.
        setTime = Time.realtimeSinceStartup;
    }
   
    ///<summary>
    ///Get the current time as a UTC DateTime object.
    ///</summary>
    public static DateTime Now
    {
        get
        {
            var apiTime = serverTime;
            // Set at realtime 100 with 12:00:00, at realtime 130 this gives 12:00:30. Before any
            // Set, this counts from DateTime's default value.
            var elapsedTime = Time.realtimeSinceStartup - setTime;
            apiTime = apiTime.AddSeconds(elapsedTime);
            return apiTime;
        }
    }

    ///<summary>
    ///How many seconds since the passed in time. 
    ///Example: int secondsSinceLastDailyBonus = SystemTime.Delta(PlayerData.instance.lastDailyBonusCollectedTime);
    ///</summary>
    public static double Delta(DateTime fromTime)
    {
        // Positive when fromTime is in the past. Subtract ignores DateTimeKind, so fromTime should
        // also be UTC.
        var delta = Now.Subtract(fromTime);
        return delta.TotalSeconds;
    }

    ///<summary>
    ///The amount of time between the current time, and the passed in time, as a TimeSpan object.
    ///</summary>
    public static TimeSpan DeltaSpan(DateTime fromTime)
    {
        var delta = Now.Subtract(fromTime);
        return delta;
    }


    ///<summary>
    ///The amount of time to a specific time, as a Timespan object.
    ///</summary>
    public static TimeSpan TimeTo(DateTime time)
    {
        // Positive when time is still ahead of Now.
        var delta = time.Subtract(Now);
        return delta;
    }
    #endregion
}
