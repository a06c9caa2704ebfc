// Stand-in for the OneSignal push-notification SDK (platform service, not here): initialisation keeps the handler
// and prints; no notification is ever delivered, so the handler is never called.
using UnityEngine;

public class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null) { return new UnityBuilder { appID = appID }; }

    public class UnityBuilder
    {
        internal string appID;
        internal NotificationOpened notificationOpened;

        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            notificationOpened = inNotificationOpenedDelegate;
            return this;
        }

        public void EndInit() { Debug.Log("OneSignal: initialised for app " + appID + "; no notifications are delivered"); }
    }
}

public class OSNotificationOpenedResult
{
    public OSNotification notification;
}

public class OSNotification { }
