// Stand-in for the rewarded-video ad service: a video is always available; a shown video lasts
// about a second of game time and then holds a reward until it is consumed. No ad network is
// reached.
using UnityEngine;

public class SuperSonicManager
{
    const float VideoSeconds = 1f;

    static SuperSonicManager _instance;
    bool _inProgress;
    bool _reward;

    static SuperSonicManager()
    {
        Engine.WorldReset += () => _instance = null;
    }

    public static SuperSonicManager Instance
    {
        get { return _instance ?? (_instance = new SuperSonicManager()); }
    }

    public static bool IsSupersonicAvailable() { return true; }

    public static bool CanShowVideo() { return !Instance._inProgress; }

    public bool IsVideoAvailable() { return !_inProgress; }

    public void ShowRewardedVideo()
    {
        if (_inProgress) return;
        _inProgress = true;
        Debug.Log("[ads] rewarded video shown");
        Engine.Schedule(VideoSeconds, true, () =>
        {
            _inProgress = false;
            _reward = true;
            Debug.Log("[ads] rewarded video finished");
        });
    }

    public bool IsVideoInProgress() { return _inProgress; }

    public bool HasReward() { return _reward; }

    public void ConsumeReward() { _reward = false; }
}
