// Stand-in for the ad network's SDK: an interstitial cached by cacheInterstitial can be shown,
// firing the display event and, a second later, the dismiss event; more apps likewise. No ad
// network is reached.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    public sealed class CBLocation
    {
        public static readonly CBLocation MainMenu = new CBLocation("Main Menu");

        readonly string _name;

        CBLocation(string name) { _name = name; }

        public override string ToString() { return _name; }
    }

    public static class Chartboost
    {
        const float ShownSeconds = 1f;

        static readonly HashSet<CBLocation> _cached = new HashSet<CBLocation>();

        static Chartboost()
        {
            Engine.WorldReset += () => _cached.Clear();
        }

        public static event Action<CBLocation> didDisplayInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didDisplayMoreApps;
        public static event Action<CBLocation> didDismissMoreApps;

        public static void cacheInterstitial(CBLocation location) { _cached.Add(location); }

        public static bool hasInterstitial(CBLocation location) { return _cached.Contains(location); }

        public static void showInterstitial(CBLocation location)
        {
            if (!_cached.Remove(location)) return;
            Debug.Log("[ads] Chartboost interstitial shown at " + location);
            didDisplayInterstitial?.Invoke(location);
            // Here the dismiss event fires a fixed second after the display event, while in the
            // Chartboost SDK it fires when the player closes the ad.
            Engine.Schedule(ShownSeconds, false, () =>
            {
                Debug.Log("[ads] Chartboost interstitial dismissed");
                didDismissInterstitial?.Invoke(location);
            });
        }

        public static void showMoreApps(CBLocation location)
        {
            Debug.Log("[ads] Chartboost more apps shown at " + location);
            didDisplayMoreApps?.Invoke(location);
            Engine.Schedule(ShownSeconds, false, () =>
            {
                Debug.Log("[ads] Chartboost more apps dismissed");
                didDismissMoreApps?.Invoke(location);
            });
        }
    }
}
