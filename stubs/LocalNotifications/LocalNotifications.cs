// Stand-in for the device's local notifications: the request goes to the log. No device here.
using UnityEngine;

public static class LocalNotifications
{
    public static void RequestNotifications()
    {
        Debug.Log("[notifications] permission requested");
    }
}
