/*
 * In Awake, sets the static instance and initializes the OneSignal push SDK, registering a handler
 * that only logs notifications the user opens.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;

public class NotifsManager : MonoBehaviour
{
    private Action<string, Dictionary<string, object>, bool> ActionGameThriveNotificationReceived;

    public static NotifsManager instance;

        void Awake()
    {
        instance = this;
        MyUtils.Log("Initializing Onesignal....");

        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID")
 .HandleNotificationOpened(HandleNotificationOpened)
 .EndInit();
    }

    private static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
        MyUtils.Log("notification opened: " + result.notification);
    }
}
