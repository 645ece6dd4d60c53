/*
 * Runs the daily gift screen. On activation a random DailyBonus row is picked and granted at once,
 * and its time is stamped into the save and into a shared static timer; the description then shows
 * the amount. A rewarded video grants the same prize again, and the text then shows the doubled
 * amount. Static IsAvailable and ResetTimer use the same lazily built timer, so the delay counts
 * from the last claim. _blocked stops the menu from closing, and stops a second video, while one
 * plays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DesignData;
using Roulette;
using TMPro;
using UnityEngine.UI;
using GameFramework;

public class GiftMenu : Menu
{
    [SerializeField]
    private TextMeshProUGUI _description;
    [SerializeField]
    private Sprite _disabledVideoSprite;
    [SerializeField]
    private GameObject _buttonContinue;
    [SerializeField]
    private GameObject _buttonVideo;
    [SerializeField]
    private ParticleSystem _particlesCoins;
    [SerializeField]
    private ParticleSystem _particlesBatteries;

    private bool _blocked;

    private enum VideoButtonState
    {
        Loading,
        Active,
        Inactive
    }

    /// <summary>
    /// Minutes between gifts; read when the timer is first built and again by IsAvailable on each
    /// call.
    /// </summary>
    public static int NextSessionDelayMinutes = 1440;

    private static Timer _timer;

    private static Timer timer
    {
        get
        {
            // Built once from the saved last claim time; later claims move it with SetFrom instead
            // of rebuilding it.
            if (_timer != null) return _timer;
            _timer = new Timer(
                StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().LastDailyBonusPlayTime,
                Timer.MinutesToTicks(NextSessionDelayMinutes));
            return _timer;
        }
    }

    /// <summary>
    /// Picked in OnActivated; OnStartClosing logs the gift only when it is set.
    /// </summary>
    private DailyBonus _currentBonus;
    /// <summary>
    /// Set after a rewarded video; it doubles the shown amount and switches the text key.
    /// </summary>
    private bool x2Used;

    [ContextMenu("Show")]
    public static void Show()
    {
        MenuManager.Instance.GoToGiftMenu();
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        x2Used = false;

        _currentBonus = GetRandomGift();

        _description.text = I2.Loc.ScriptLocalization.Get("daily_reward_secret");

        // The prize is granted as soon as the menu opens, not on a button press.
        ConsumeGift();

        MenuManager.Instance.ChangeSelection(_buttonContinue);
        // Same readiness handling as the results screen: Active if a video is ready, otherwise
        // Loading with a polling coroutine stopped by name on close.
        if (SuperSonicManager.CanShowVideo())
        {
            SetVideoButtonActive(VideoButtonState.Active);
        }
        else
        {
            SetVideoButtonActive(VideoButtonState.Loading);
            StartCoroutine("ActivateVideoButtonWhenReady");
        }
    }

    protected override void OnStartClosing()
    {
        if (_currentBonus != null)
        {
            SendEvent();
        }

        base.OnStartClosing();
        StopCoroutine("ActivateVideoButtonWhenReady");
    }
    private void SendEvent()
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        {
            // For example, 50 coins and no batteries log coins:50,bats0.
            parameters.Add("what_was_the_gift", string.Format("coins:{0},bats{1}", _currentBonus.CoinPrize, _currentBonus.BatteryPrize));
            parameters.Add("x2gift", x2Used ? "yes" : "no");
        }
        AnalyticsManager.Instance.LogEventWithParameters("daily_gift_use", parameters);
    }

    protected override void OnFinishOpening()
    {
        base.OnFinishOpening();
        GetComponent<Animator>().SetTrigger("giftOpen");
    }

    private IEnumerator ActivateVideoButtonWhenReady()
    {
        while (!SuperSonicManager.CanShowVideo())
        {
            yield return null;
        }
        SetVideoButtonActive(VideoButtonState.Active);
    }

    protected override bool OnBackPressed()
    {
        ContinueClicked();
        // While a video runs, ContinueClicked returns early and false is returned, leaving the
        // back press unhandled.
        return !_blocked;
    }

    public void ContinueClicked()
    {
        if (_blocked) return;
        SoundManager.PlaySoundUI("Window_Close");
        MenuManager.Instance.GoToMainMenu();
    }

    public void VideoClicked()
    {
        if (_blocked) return;

        if (SuperSonicManager.CanShowVideo())
        {
            StartCoroutine("WatchVideo");
        }
        else
        {
            string message = I2.Loc.ScriptLocalization.Get("video_failed");
            PopupsManager.Instance.ShowTextPopupWithAutoHide(message);
        }
    }

    private DailyBonus GetRandomGift()
    {
        int count = DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.DailyBonus>().GetLineCount();
        // With ints, Random.Range excludes the upper bound, so each of the count rows can be
        // picked.
        int index = Random.Range(0, count);
        return DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.DailyBonus>().Get(index);
    }

    public static bool IsAvailable()
    {
        // A negative elapsed value makes both the saved time and the timer restart from now.
        if (timer.Elapsed(System.DateTime.Now.Ticks) < 0)
        {
            long now = System.DateTime.Now.Ticks;
            StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().LastDailyBonusPlayTime = now;
            timer.SetFrom(now);
        }
        // True only when elapsed time is strictly greater than NextSessionDelayMinutes.
        return timer.Elapsed(System.DateTime.Now.Ticks) > Timer.MinutesToTicks(NextSessionDelayMinutes);
    }

    /// <summary>
    /// Makes the gift due now, in the save and in the shared timer.
    /// </summary>
    public static void ResetTimer()
    {
        StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().LastDailyBonusPlayTime = 0;
        timer.SetFrom(0);
        StoreDataSingleton.GetInstance().StoreDataPool.Dump();
    }

    public void ConsumeGift()
    {
        StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().Battery += _currentBonus.BatteryPrize;
        StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().Coins += _currentBonus.CoinPrize;

        // Both the save and the timer are stamped, so IsAvailable sees the new claim without
        // rebuilding the timer.
        StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().LastDailyBonusPlayTime = System.DateTime.Now.Ticks;
        timer.SetFrom(System.DateTime.Now.Ticks);

        // A tie between the prizes counts as batteries.
        bool isCoins = (_currentBonus.CoinPrize > _currentBonus.BatteryPrize);
        string text = x2Used ? "daily_reward_video" : "daily_reward_reveal";

        if (CoreSettings.tvOS)
        {
            text = "daily_reward_TV";
        }

        // Only the larger prize is shown. For example, 50 coins and 0 batteries give <sprite=1>
        // and 50, or 100 after a video.
        int amount = Mathf.Max(_currentBonus.BatteryPrize, _currentBonus.CoinPrize);
        if (x2Used) amount *= 2;

        _description.text = string.Format(I2.Loc.ScriptLocalization.Get(text), isCoins ? "<sprite=1>" : "<sprite=0>", amount);
    }

    public void PlayGiftEffects()
    {
        SoundManager.PlaySound("Get_Reward");

        if (_currentBonus.CoinPrize > 0)
        {
            _particlesCoins.Play();
        }
        if (_currentBonus.BatteryPrize > 0)
        {
            _particlesBatteries.Play();
        }
    }

    private IEnumerator WatchVideo()
    {
        _blocked = true;

        yield return null;
        // Запуск видео
        SuperSonicManager.Instance.ShowRewardedVideo();
        while (SuperSonicManager.Instance.IsVideoInProgress()) { yield return null; }

        SetVideoButtonActive(VideoButtonState.Inactive);

        // Увеличение подарка и анимация ожидания
        if (SuperSonicManager.Instance.HasReward())
        {
            SuperSonicManager.Instance.ConsumeReward();
            // Set before ConsumeGift, which grants the prize a second time and reads this flag for
            // the doubled text.
            x2Used = true;

            ConsumeGift();

            GetComponent<Animator>().SetTrigger("giftOpen");

        }
        _blocked = false;
    }

    private void SetVideoButtonActive(VideoButtonState newState)
    {
        switch (newState)
        {
            case VideoButtonState.Loading:
                _buttonVideo.GetComponent<Button>().interactable = true;
                _buttonVideo.GetComponent<Image>().overrideSprite = _disabledVideoSprite;
                _buttonVideo.transform.FindChild("coinsx2Icon").GetComponent<Image>().color =
                    new Color32(200, 200, 255, 160);
                break;
            case VideoButtonState.Active:
                _buttonVideo.GetComponent<Button>().interactable = true;
                _buttonVideo.GetComponent<Image>().overrideSprite = null;
                _buttonVideo.transform.FindChild("coinsx2Icon").GetComponent<Image>().color = Color.white;
                break;
            case VideoButtonState.Inactive:
                _buttonVideo.GetComponent<Button>().interactable = false;
                _buttonVideo.GetComponent<Image>().overrideSprite = _disabledVideoSprite;
                _buttonVideo.transform.FindChild("coinsx2Icon").GetComponent<Image>().color =
                    new Color32(200, 200, 255, 160);
                break;
        }
    }
}
