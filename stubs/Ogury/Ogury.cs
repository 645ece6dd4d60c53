// Stand-in for the interstitial ad service: a request answers a frame later that no ad was found.
// No ad network is reached.
using UnityEngine;

public static class Ogury
{
    public static bool WaitForOguryResponse;
    public static bool OguryAdFounded;

    public static void ShowAds()
    {
        Debug.Log("[ads] Ogury interstitial requested");
        Engine.Schedule(0f, false, () =>
        {
            OguryAdFounded = false;
            WaitForOguryResponse = false;
            Debug.Log("[ads] Ogury found no ad");
        });
    }
}
