/*
 * Shows one booster's details and lets the player get it for coins, for free when the saved state
 * holds a free count, or by watching a rewarded video. SetActiveBooster must run first. It fills
 * the title, text and icon, and through UpdateBoosterPopupButtons it sets the price and the video
 * button. Every purchase path ends in BoostersMenu.OnBuy and then closes the popup. While a video
 * plays, _blocked makes the close, back, buy and video presses do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using Boosters;
using GameFramework;
using I2.Loc;
using StoreData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BoostersPopupMenu : Menu
{
    public static BoostersPopupMenu Instance;

    /// <summary>
    /// Set by SetActiveBooster. UpdateBoosterPopupButtons reads its StartCost, so this field must
    /// be set first.
    /// </summary>
    BaseBooster booster;
    BoosterManager.BoosterName _boosterName;

    // Описание бустера.
    public TextMeshProUGUI boosterDescription;

    // Заголовок бустера.
    public TextMeshProUGUI boosterTitle;

    public TextMeshProUGUI boosterPrice;
    public Image boosterIcon;

    [SerializeField]
    Sprite _disabledVideoSprite = null;

    public GameObject DefaultSelection;
    
    public GameObject VideoButton;

    // Иконки бустеров.
    public Sprite rapidReloadIcon;
    public Sprite strongShieldIcon;
    public Sprite regenerationIcon;
    public Sprite deadlyDashIcon;

    // Переменная для подсчета цены. По скольку цена увеличивается для этого кол-во - конечная цена.
    private int currentPrice;

    /// <summary>
    /// Set once a video reward is granted and not cleared in this class, so the video option stays
    /// hidden for the rest of this popup's life.
    /// </summary>
    bool _freeBoosterForVideoGetted = false;
    /// <summary>
    /// True only while WatchVideo runs; it guards every button handler and the back press.
    /// </summary>
    bool _blocked = false;

    public void Reset() {
        boosterTitle = transform.Find("Panel/windowHeaderText").GetComponent<TextMeshProUGUI>();
        boosterDescription = transform.Find("Panel/boostPopupText").GetComponent<TextMeshProUGUI>();
        boosterIcon = transform.Find("Panel/icon").GetComponent<Image>();
        boosterPrice = transform.Find("Panel/buttons/btnUpgradeBuy/upgradeCost").GetComponent<TextMeshProUGUI>();
    }

    void Awake()
    {
        Instance = this;
    }

    protected override void OnActivated()
    {
        base.OnActivated();
        
        MenuManager.Instance.ChangeSelection(DefaultSelection);
    }

    protected override void OnStartClosing()
    {
        base.OnStartClosing();
        // Stopping by string name works here because the polling coroutine is also started by
        // name.
        StopCoroutine("ActivateVideoButtonWhenReady");
    }

    /// <summary>
    /// Returns true after closing the popup, and false while a video is in progress.
    /// </summary>
    protected override bool OnBackPressed()
    {
        if (!_blocked)
        {
            OnClosePress();
            return true;
        }
        else
        {
            return false;
        }
    }

    public void OnClosePress()
    {
        if (_blocked)
            return;
        
        SoundManager.PlaySoundUI("Window_Close");
        MenuManager.Instance.HideBoosterPopup();
    }

    public void OnVideoPress()
    {
        if (_blocked)
            return;

        SoundManager.PlaySoundUI("Button_Press");
        // A button in the Loading state stays interactable, so presses can arrive here before a
        // video is ready; they show the failure message instead.
        if (SuperSonicManager.CanShowVideo())
            StartCoroutine("WatchVideo");
        else
        {
            string message = I2.Loc.ScriptLocalization.Get("video_failed");
            PopupsManager.Instance.ShowTextPopupWithAutoHide(message);
        }
    }

    public void OnBuyPress()
    {
        if (_blocked)
            return;

        SoundManager.PlaySoundUI("Button_Press");

        // Free takes priority over coins: a booster with a free count is not charged, even when
        // the player has enough coins.
        var monetaryModel = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>();
        int haveCoins = monetaryModel.Coins;
        int needCoins = currentPrice;

        if (IsFree(_boosterName))
            DoFreeBoost();
        else if (haveCoins >= needCoins)
            DoBuy();
        else
            DoNotEnoughCoins();
    }

    IEnumerator WatchVideo()
    {
        // Blocking input first means a second tap cannot start another video or close the popup
        // during playback.
        _blocked = true;
        yield return null;

        SuperSonicManager.Instance.ShowRewardedVideo();

        // Polls each frame until the video ends; the reward flag is checked only after that.
        while (SuperSonicManager.Instance.IsVideoInProgress())
            yield return null;

        if (SuperSonicManager.Instance.HasReward())
        {
            SuperSonicManager.Instance.ConsumeReward();
            _freeBoosterForVideoGetted = true;

            BoostersMenu.Instance.OnBuy(_boosterName);
            MenuManager.Instance.HideBoosterPopup();

            string eventId = string.Format("booster_new_{0}_purchase_video", _boosterName.ToString());
            AnalyticsManager.Instance.LogEventWithParameters(eventId, GetAnalyticsParameters());
        }

        // Cleared whether or not a reward was granted, so a skipped video re-enables the popup.
        _blocked = false;
    }

    void DoNotEnoughCoins()
    {
        MenuManager.Instance.GoToShop();
    }

    void DoBuy()
    {
        var monetaryModel = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>();
        // Relies on OnBuyPress having already checked that the coins cover currentPrice.
        monetaryModel.Coins -= currentPrice;

        BoostersMenu.Instance.OnBuy(_boosterName);
        MenuManager.Instance.HideBoosterPopup();

        // The price doubles after each coin purchase: a StartCost of 100 becomes 200 for the next
        // purchase, then 400.
        currentPrice *= 2;

        string eventId = string.Format("booster_new_{0}_purchase_coins", _boosterName.ToString());
        AnalyticsManager.Instance.LogEventWithParameters(eventId, GetAnalyticsParameters());
    }

    void DoFreeBoost()
    {
        var gameState = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>();
        if (_boosterName == BoosterManager.BoosterName.DeadlyDash)
            gameState.FreeBosterDeadlyDashCount--;
        if (_boosterName == BoosterManager.BoosterName.RapidReload)
            gameState.FreeBosterRapidReloadCount--;
        if (_boosterName == BoosterManager.BoosterName.Regeneration)
            gameState.FreeBosterRegenerationCount--;
        if (_boosterName == BoosterManager.BoosterName.StrongShield)
            gameState.FreeBosterStrongShieldCount--;

        // After the single decrement, all four free counts are set to zero, so claiming one free
        // booster clears every free offer.
        gameState.FreeBosterDeadlyDashCount = 0;
        gameState.FreeBosterRapidReloadCount = 0;
        gameState.FreeBosterRegenerationCount = 0;
        gameState.FreeBosterStrongShieldCount = 0;

        BoostersMenu.Instance.OnBuy(_boosterName);
        MenuManager.Instance.HideBoosterPopup();

        string eventId = string.Format("booster_new_{0}_purchase_free", _boosterName.ToString());
        AnalyticsManager.Instance.LogEventWithParameters(eventId, GetAnalyticsParameters());
    }

    public void UpdateBoosterPopupButtons()
    {
        // Если еще нет записанной стоимости, то ставим ее.
        if (currentPrice == 0)
            currentPrice = booster.info.StartCost;

        // currentPrice is one field shared by all boosters and is seeded from whichever booster is
        // shown first. A free booster shows the localized free label instead of the number.
        if (IsFree(_boosterName))
            boosterPrice.text = I2.Loc.ScriptLocalization.Get("shop_free_items_descriprion");
        else
            boosterPrice.text = currentPrice.ToString();

        ShowVideoButtonIfNeeded();
    } 

    void ShowVideoButtonIfNeeded()
    {
        if (VideoButton == null)
            return;
        
        // The video button is shown only when no video reward has been taken yet and the booster
        // is not already free.
        bool isVideoAvailable = !_freeBoosterForVideoGetted;
        isVideoAvailable = isVideoAvailable && !IsFree(_boosterName);
        VideoButton.SetActive(isVideoAvailable);

        // Stopping any earlier poller first ensures that at most one ActivateVideoButtonWhenReady
        // runs at a time.
        StopCoroutine("ActivateVideoButtonWhenReady");
        if (isVideoAvailable)
        {
            if (SuperSonicManager.CanShowVideo())
                SetVideoButtonActive(VideoButtonState.Active);
            else
            {
                // While ads load, the button shows the disabled sprite and a faded cost color; the
                // coroutine switches it to Active once a video can play.
                SetVideoButtonActive(VideoButtonState.Loading);
                StartCoroutine("ActivateVideoButtonWhenReady");
            }
        }
    }

    IEnumerator ActivateVideoButtonWhenReady()
    {
        // Polls every frame with no timeout; OnStartClosing stops it.
        while (!SuperSonicManager.CanShowVideo())
            yield return null;

        SetVideoButtonActive(VideoButtonState.Active);
    }

    /// <summary>
    /// Each state sets the button's interactability, the icon override and the cost text color; a
    /// null override restores the normal sprite. Loading and Inactive look the same, but only
    /// Inactive disables the button.
    /// </summary>
    void SetVideoButtonActive(VideoButtonState newState)
    {
        switch (newState)
        {
            case VideoButtonState.Loading:
                VideoButton.GetComponent<Button>().interactable = true;
                VideoButton.transform.FindChild("videoIcon").GetComponent<Image>().overrideSprite = _disabledVideoSprite;
                VideoButton.transform.FindChild("reviveCost").GetComponent<TextMeshProUGUI>().color = new Color32(200, 200, 255, 160);
                break;
            case VideoButtonState.Active:
                VideoButton.GetComponent<Button>().interactable = true;
                VideoButton.transform.FindChild("videoIcon").GetComponent<Image>().overrideSprite = null;
                VideoButton.transform.FindChild("reviveCost").GetComponent<TextMeshProUGUI>().color = Color.white;
                break;
            case VideoButtonState.Inactive:
                VideoButton.GetComponent<Button>().interactable = false;
                VideoButton.transform.FindChild("videoIcon").GetComponent<Image>().overrideSprite = _disabledVideoSprite;
                VideoButton.transform.FindChild("reviveCost").GetComponent<TextMeshProUGUI>().color = new Color32(200, 200, 255, 160);
                break;
        }
    }

    /// <summary>
    /// Reads the saved free count for the given booster; a count above zero means free, and any
    /// unlisted name is not free.
    /// </summary>
    bool IsFree(BoosterManager.BoosterName boosterName)
    {
        var gameState = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>();
        if (boosterName == BoosterManager.BoosterName.DeadlyDash)
            return gameState.FreeBosterDeadlyDashCount > 0;
        if (boosterName == BoosterManager.BoosterName.RapidReload)
            return gameState.FreeBosterRapidReloadCount > 0;
        if (boosterName == BoosterManager.BoosterName.Regeneration)
            return gameState.FreeBosterRegenerationCount > 0;
        if (boosterName == BoosterManager.BoosterName.StrongShield)
            return gameState.FreeBosterStrongShieldCount > 0;

        return false;
    }

    public void SetActiveBooster(BoosterManager.BoosterName boosterName)
    {
        _boosterName = boosterName;
        booster = BoosterManagerSingleton.GetInstance().GetBooster(boosterName);
        // Each case picks the localization keys and the icon; an unlisted name leaves the previous
        // texts in place.
        switch (boosterName)
        {
            case BoosterManager.BoosterName.DeadlyDash:
                boosterTitle.text = I2.Loc.ScriptLocalization.Get("booster_dash_title");
                boosterDescription.text = I2.Loc.ScriptLocalization.Get("booster_dash_description");
                boosterIcon.sprite = deadlyDashIcon;
                break;
            case BoosterManager.BoosterName.RapidReload:
                boosterTitle.text = I2.Loc.ScriptLocalization.Get("booster_rocket_title");
                boosterDescription.text = I2.Loc.ScriptLocalization.Get("booster_rocket_description");
                boosterIcon.sprite = rapidReloadIcon;
                break;
            case BoosterManager.BoosterName.Regeneration:
                boosterTitle.text = I2.Loc.ScriptLocalization.Get("booster_health_title");
                boosterDescription.text = I2.Loc.ScriptLocalization.Get("booster_health_description");
                boosterIcon.sprite = regenerationIcon;
                break;
            case BoosterManager.BoosterName.StrongShield:
                boosterTitle.text = I2.Loc.ScriptLocalization.Get("booster_shield_title");
                boosterDescription.text = I2.Loc.ScriptLocalization.Get("booster_shield_description");
                boosterIcon.sprite = strongShieldIcon;
                break;
        }

        UpdateBoosterPopupButtons();

        // Every call logs a booster_click event tagged with the booster type.
        AnalyticsManager.Instance.LogEventWithParameters("booster_click", GetAnalyticsParameters());
    }

    /// <summary>
    /// Every analytics event from this popup carries only the booster_type parameter.
    /// </summary>
    private Dictionary<string, string> GetAnalyticsParameters()
    {
        var parameters = new Dictionary<string, string>();
        parameters.Add("booster_type", _boosterName.ToString());

        return parameters;
    }

    private enum VideoButtonState
    {
        Loading,
        Active,
        Inactive
    }
}
