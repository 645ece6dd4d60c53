/*
 * Main menu screen on top of Menu: on activation it refreshes the new-upgrade, new-achievement and
 * new-skin markers, restores focus to the last button pressed, caches a Chartboost interstitial
 * and logs roulette availability. After opening finishes it may show an ad, no more than once per
 * 90 s, asking Ogury first and falling back to Chartboost when Ogury reports no ad. A
 * once-a-second coroutine keeps the roulette hint in step, Chartboost display events toggle
 * MenuManager.canQuit, and Back quits only when canQuit allows it. Most button handlers play a
 * sound, remember their button for refocus and navigate through MenuManager.
 */
using UnityEngine;
using GameFramework;
using UnityEngine.UI;
using System.Collections;
using System;
using ChartboostSDK;

public class MainMenu : Menu
{
    [SerializeField]
    private GameObject NewAchievementSign;
    [SerializeField]
    private GameObject NewUpgradeSign;
    [SerializeField]
    private GameObject NewSkinSign;
    [SerializeField]
    private GameObject MissionsButton;
    [SerializeField]
    private GameObject UpgradesButton;
    [SerializeField]
    private GameObject SettingsButton;
    [SerializeField]
    private GameObject ShopButton;
    [SerializeField]
    private GameObject SkinButton;
    [SerializeField]
    private GameObject GameCenterButton;
    [SerializeField]
    private GameObject RouletteButton;
    [SerializeField]
    private GameObject RouletteExplSign;
    [SerializeField]
    RouletteMenu _rouletteMenu;
    [SerializeField]
    Sprite _androidGameCenterSprite;

    GameObject _lastSelectedObject;

    /// <summary>
    /// Static, so the 90 s gap holds across instances; it starts at type initialization, so no ad
    /// is shown in the first 90 s.
    /// </summary>
    static DateTime _lastAdsShownTime = DateTime.Now;
    readonly TimeSpan _minTimeToShowAds = TimeSpan.FromSeconds(90);

    void Awake()
    {
        // Focus starts on the skin button until another navigating button is pressed.
        _lastSelectedObject = SkinButton;

        GameCenterButton.GetComponent<Image>().sprite = _androidGameCenterSprite;

    }
    protected override void OnActivated()
    {
        base.OnActivated();
        NewUpgradeSign.SetActive(UpgradeManager.Instance.IsAnyUpgradeAvailable());
        NewAchievementSign.SetActive(MissionManager.HasReward());
        NewSkinSign.SetActive(SkinsManager.Instance.HasNewSkins());

        MenuManager.Instance.ChangeSelection(_lastSelectedObject);

        bool tutorCompleted = Tutorial.Instance.IsTutorialCompleted();
        // Outside tvOS the roulette button appears only after the tutorial, and the hint loop
        // starts; OnStartClosing stops it by name.
        if (!CoreSettings.tvOS)
        {
            RouletteButton.SetActive(tutorCompleted);
            StartCoroutine("RouletteSign");
        }

        //preload chartboost add
        Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.MainMenu);

        bool rouletteAvailable = SuperSonicManager.CanShowVideo() && _rouletteMenu.IsRouletteReady();
        AnalyticsManager.Instance.LogEventWithParameters("go_to_main menu",
                new System.Collections.Generic.Dictionary<string, string>
                {
                    {"roulette_available", rouletteAvailable ? "yes" : "no"}
                });
    }
	
    void ShowAdsIfNeeded()
    {
        if (!Tutorial.Instance.IsTutorialCompleted())
        {
            return;
        }

        // Wall-clock gap: reopening 60 s after the last ad skips it, 100 s after starts ShowAds.
        if (DateTime.Now - _lastAdsShownTime > _minTimeToShowAds)
        {
            StartCoroutine("ShowAds");
        }
    }
    
    IEnumerator ShowAds()
    {
        // Stamped before asking, so an attempt that finds no ad still restarts the 90 s gap.
        _lastAdsShownTime = DateTime.Now;
        // OguryAdFounded is preset true and the loop yields one frame at a time until
        // WaitForOguryResponse turns false; only a false OguryAdFounded then triggers the
        // Chartboost fallback.
        Ogury.WaitForOguryResponse = true;
        Ogury.OguryAdFounded = true;
        Ogury.ShowAds();

        while (Ogury.WaitForOguryResponse)
        {
            yield return null;
        }

        if (!Ogury.OguryAdFounded)
        {
            ShowChartBoost();
        }

        yield return null;
    }

    void ShowChartBoost()
    {
        // Shows only if the interstitial cached in OnActivated is ready; otherwise nothing
        // happens.
        if (Chartboost.hasInterstitial(ChartboostSDK.CBLocation.MainMenu))
        {
            AnalyticsManager.Instance.LogEvent("chartboost_interstitial_show");
            ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.MainMenu);
        }
    }

    public void OnEnable()
    {
        // Paired with the unsubscribes in OnDisable, so the handlers are attached only while the
        // object is active; Menu.CloseMenu deactivates it at the end of closing.
        Chartboost.didDismissInterstitial += ChartboostDismissed;
        Chartboost.didDismissMoreApps += ChartboostDismissed;

        Chartboost.didDisplayInterstitial += ChartboostDisplay;
        Chartboost.didDisplayMoreApps += ChartboostDisplay;
    }

    public void OnDisable()
    {
        ChartboostSDK.Chartboost.didDismissInterstitial -= ChartboostDismissed;
        ChartboostSDK.Chartboost.didDismissMoreApps -= ChartboostDismissed;
        ChartboostSDK.Chartboost.didDisplayInterstitial -= ChartboostDisplay;
        ChartboostSDK.Chartboost.didDisplayMoreApps -= ChartboostDisplay;
    }

    void ChartboostDisplay(ChartboostSDK.CBLocation obj)
    {
        // Blocks quitting through Back while a Chartboost interstitial or more-apps screen is
        // shown; either dismissal allows it again.
        MenuManager.canQuit = false;
    }

    void ChartboostDismissed(ChartboostSDK.CBLocation obj)
    {
        MenuManager.canQuit = true;
    }
	
	protected override void OnFinishOpening()
	{
		base.OnFinishOpening();

        if (CoreSettings.tvOS)
        {
            // On tvOS quitting is allowed only between finishing opening and starting to close.
            InterfaceAppleTV.Instance.SetCanQuit(true);
        }

        ShowAdsIfNeeded();
	}

    protected override void OnStartClosing()
    {
        base.OnStartClosing();

        if (CoreSettings.tvOS)
        {
            InterfaceAppleTV.Instance.SetCanQuit(false);
        }

        // Stopping ShowAds here keeps the Chartboost fallback from running after the menu starts
        // closing.
        StopCoroutine("RouletteSign");
        StopCoroutine("ShowAds");
    }

	 
	protected override bool OnBackPressed()
	{
        // Returns true whether or not it quits, so Back is always consumed here;
        // iCloud.Instance.PutIn runs before Application.Quit.
        if(MenuManager.canQuit)
        {
            iCloud.Instance.PutIn();
            Application.Quit();
        }
		return true;
	}

    /// <summary>
    /// Polled every frame while active; the gift menu is shown only while it is available and the
    /// main screen is current.
    /// </summary>
    void Update()
    {
        if (GiftMenu.IsAvailable() && 
            MenuManager.Instance.GetCurrentScreen() == MenuManager.Screens.Main)
        {
            GiftMenu.Show();
        }
    }

    IEnumerator RouletteSign()
    {
        while (true)
        {
            UpdateRouletteSign();
            yield return new WaitForSeconds(1);
        }
    }

    void UpdateRouletteSign()
    {
        var available = SuperSonicManager.CanShowVideo() && _rouletteMenu.IsRouletteReady();
        // Only touches the sign when its state differs from the computed one.
        if (available != RouletteExplSign.activeSelf)
        {
            RouletteExplSign.SetActive(available);
        }
    }

    public void ClickOnMissions()
	{
		SoundManager.PlaySound("Button_Press");
        _lastSelectedObject = MissionsButton;
		MenuManager.Instance.GoToMission();
	}

	public void ClickOnSettings()
	{
		SoundManager.PlaySound("Button_Press");
        _lastSelectedObject = SettingsButton;
		MenuManager.Instance.GoToSettings();
	}

    /// <summary>
    /// Unlike the navigating buttons, this leaves the remembered focus unchanged.
    /// </summary>
    public void ClickOnAchievements()
    {
        SoundManager.PlaySound("Button_Press");

        GameCenterManager.ShowAchievements();

        AnalyticsManager.Instance.LogEvent("menu_gamecenter_open");
    }
	
	public void ClickOnUpgrades()
	{
		SoundManager.PlaySound("Button_Press");
        _lastSelectedObject = UpgradesButton;
		MenuManager.Instance.GoToUpgrades();
	}

    public void ClickOnRoulette()
    {
        SoundManager.PlaySound("Button_Press");
        _lastSelectedObject = RouletteButton;
        MenuManager.Instance.GoToRoulette();
    }

    public void ClickOnMoreGames()
    {
        SoundManager.PlaySound("Button_Press");
        AnalyticsManager.Instance.LogEvent("moregames_open");
        _lastSelectedObject = GameCenterButton;
        Chartboost.showMoreApps(ChartboostSDK.CBLocation.MainMenu);
    }

    public void ClickOnShop()
    {
        SoundManager.PlaySound("Button_Press");
        _lastSelectedObject = ShopButton;
        MenuManager.Instance.GoToShop();
    }

    public void ClickOnSkin()
    {
        SoundManager.PlaySound("Button_Press");
        _lastSelectedObject = SkinButton;
        MenuManager.Instance.GoToSkin();
    }

    public void ClickOnGameCenter()
    {
        SoundManager.PlaySound("Button_Press");

        _lastSelectedObject = GameCenterButton;
        // In the editor the screen opens without login; otherwise a player who is not logged in
        // gets Login and the screen is not changed here.
        if (GameCenterManager.IsLoggedIn() || Application.isEditor)
        {
            MenuManager.Instance.GoToPGS();
        }
        else
        {
            GameCenterManager.Login();
        }
    }
}
