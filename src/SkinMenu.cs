/*
 * Skin shop screen for browsing hero skins and their variations, buying them with coins and
 * equipping owned ones. Two index pairs drive it: the selected pair is the last owned choice,
 * stored in GameState, and the shown pair is what the player is previewing, which may not be
 * owned. Browsing changes only the shown pair and applies it live through SkinsManager. Each
 * refresh of the variation buttons ends in UpdateSelectButton, which shows "coming soon", commits
 * an owned preview as the selection, or offers the price. Leaving through back or close restores
 * the selected skin if an unowned preview is still on screen.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using GameFramework;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class SkinMenu : Menu {
    
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static SkinMenu Instance;
    
    private int _selectedSkin = 0;
    private int _selectedVariation = 0;
    /// <summary>
    /// Shown indices follow browsing and may point to an unowned or unavailable variation, unlike
    /// the selected ones.
    /// </summary>
    private int _shownSkin;
    private int _shownVariation;
    /// <summary>
    /// Set only in the buy branch of UpdateSelectButton; SelectClicked checks the player's coins
    /// against it.
    /// </summary>
    private int _currentSkinPrice;

    [SerializeField] private GameObject _changeSkinEffects;

    private GameObject _selectButton;
    private GameObject _buyButton;
    private GameObject _lockButton;
    public GameObject NewSignOnOtherSkins;

    /// <summary>
    /// A button's position in this list is its variation index.
    /// </summary>
    private List<GameObject> _variationButtons = new List<GameObject>();

    [SerializeField] private TextMeshProUGUI _skinName;
    [SerializeField] private GameObject _nextHeroButton;
    [SerializeField] private GameObject _prevHeroButton;

    private void Awake() {
        Instance = this;

        // Children are read in hierarchy order, so the first child under Panel/Items stands for
        // variation 0.
        foreach (Transform child in transform.Find("Panel/Items")) {
            _variationButtons.Add(child.gameObject);
        }

        _selectButton = transform.Find("Panel/Button/btnSelect").gameObject;
        _selectButton.SetActive(false);
        _buyButton = transform.Find("Panel/Button/btnBuy").gameObject;
        _lockButton = transform.Find("Panel/Button/btnLock").gameObject;
        _skinName = transform.Find("Panel/NamePanel/nameText").GetComponent<TextMeshProUGUI>();
        
        // The preview starts on the stored selection, so opening the menu shows the hero as
        // currently equipped.
        StoreData.GameState gameState = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>();
        _selectedSkin = gameState.CurrentSkin;
        _selectedVariation = gameState.CurrentSkinVariation;
        _shownSkin = _selectedSkin;
        _shownVariation = _selectedVariation;
    }
    
    protected override void OnActivated ( ) {
        base.OnActivated ( );
        
        // Focus is cleared first; the variation refresh below calls UpdateSelectButton, which sets
        // focus on the lock or buy button.
        MenuManager.Instance.ChangeSelection(null);
        AnalyticsManager.Instance.LogEvent("menu_skins_enter");
        // Not animated, so the buttons appear at once in their final scale and alpha.
        SetActiveVariationButton(_shownVariation, false);
        ChangeVariationButtonsImages();
        UpdateNewSignes();
        UpdateNewSignOnOthers();
        UpdateSkinName();
    }

    /// <summary>
    /// Runs on leaving the menu: if the preview differs from the last owned choice, it reapplies
    /// that choice, renames and plays the effect. Either way the selected pair is written back to
    /// GameState.
    /// </summary>
    private void ResetSkinIfDontPurchased() {
        if ((_selectedSkin != _shownSkin) || (_selectedVariation != _shownVariation)) {
            _shownSkin = _selectedSkin;
            _shownVariation = _selectedVariation;
            SkinsManager.Instance.ApplySkin(_selectedSkin, _selectedVariation);
        
            UpdateSkinName();

            PlayChangeSkinEffect();
        }
        
        SaveSelected();
    }

    private void ChangeVariationButtonsImages() {
        int variation = 0;
        foreach (var variationButton in _variationButtons) {
            // The counter follows list order, so button n shows the sprite for variation n of the
            // shown skin.
            Sprite prevSprite = SkinsManager.Instance.GetSpriteForSkin(_shownSkin, variation);
            variationButton.transform.Find("custIcon").GetComponent<Image>().overrideSprite = prevSprite;
            variation += 1;
        }
    }
    

    private void UpdateNewSignes() {
        int variation = 0;
        foreach (var variationButton in _variationButtons) {
            bool isNew = SkinsManager.Instance.IsSkinNew(_shownSkin, variation);
            variationButton.transform.Find("newSign").gameObject.SetActive(isNew);
            variation += 1;
        }
    }
    
    private void UpdateNewSignOnOthers() {
        var hasNewOthers = SkinsManager.Instance.HasNewSkinsWithIgnore(_shownSkin);
        NewSignOnOtherSkins.SetActive(hasNewOthers);
    }

    private void SetActiveVariationButton(int variation, bool animated) {
        int i = 0;
        foreach (var variationButton in _variationButtons) {
            // Example with four buttons and variation 2: only the third button is lit, at scale 1
            // and full alpha; the others drop to 0.85 scale and 0.6 alpha.
            bool active = (i == variation);
            i += 1;
            
            variationButton.transform.Find("light").gameObject.SetActive(active);

            // Finishes any tweens tagged with this button before new ones start; the SetId calls
            // below use the same button as the tag.
            DOTween.Kill(variationButton, true);
            if (animated) {
                variationButton.transform.DOScale(active ? Vector3.one : Vector3.one * 0.85f, 0.3f).SetId(variationButton);
                variationButton.transform.Find("custIcon").GetComponent<Image>().DOFade(active ? 1.0f : 0.6f, 0.3f).SetId(variationButton);
            }
            else {
                variationButton.transform.localScale = active ? Vector3.one : Vector3.one * 0.85f;
                var transparentColor = variationButton.transform.Find("custIcon").GetComponent<Image>().color;
                transparentColor.a = active ? 1.0f : 0.6f;
                variationButton.transform.Find("custIcon").GetComponent<Image>().color = transparentColor;
            }

            GameObject waveObject = variationButton.transform.Find("boostWaveParticle").gameObject;
            waveObject.SetActive(active);
            if (active) {
                waveObject.GetComponent<ParticleSystem>().Play();
            }
        }

        // Every highlight change ends here, and that call can make the shown variation the
        // selection when it is owned.
        UpdateSelectButton();
    }

    protected override bool OnBackPressed ( ) {
        SoundManager.PlaySoundUI ("Window_Close");
        MenuManager.Instance.GoToMainMenu ( );
        // The preview is reverted after navigation to the main menu has been requested.
        ResetSkinIfDontPurchased();
        return true;
    }
    
    public void VariationClicked(int variation) {
        // Clicking the variation already shown does nothing, not even a sound.
        if (variation == _shownVariation)
            return;
        
        int variationCount = SkinsManager.Instance.GetVariationCount(_shownSkin);
        // The modulo wraps indices past the count: with 3 variations, a click on index 4 shows
        // variation 1. A count of 0 would throw DivideByZeroException.
        _shownVariation = (variation % variationCount);

        VariationChanged();
    }
    
    public void SelectClicked() {
        // Owned variations are selected automatically in UpdateSelectButton and "coming soon" ones
        // are not for sale, so pressing here only plays a sound.
        bool hasSkin = SkinsManager.Instance.HasSkin(_shownSkin, _shownVariation);
        if (hasSkin || !SkinsManager.Instance.SkinAvailable(_shownSkin, _shownVariation)) {
            SoundManager.PlaySoundUI("Button_Press");
            return;
        }
        
        StoreData.GameState gameState = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>();
        // The price comes from the last UpdateSelectButton call, which ran for this same shown
        // pair.
        if (gameState.Coins >= _currentSkinPrice) {
            SoundManager.PlaySoundUI ("Get_Reward");
            // Coins are deducted and the skin recorded before Dump, so both changes are persisted
            // together.
            gameState.Coins -= _currentSkinPrice;
            SkinsManager.Instance.BuySkin(_shownSkin, _shownVariation);
            
            SendSkinBuyEvent();
            
            StoreDataSingleton.GetInstance().StoreDataPool.Dump();
            // Redrawn without animation; the variation is now owned, so UpdateSelectButton shows
            // "unlocked" and commits it as the selection.
            SetActiveVariationButton(_shownVariation, false);
        }
        else {
            SoundManager.PlaySoundUI ("Button_Press");
            // With too few coins, nothing is deducted and the shop opens instead.
            MenuManager.Instance.GoToShop();
        }
    }

    public void NextHeroClicked() {
        SelectNextSkin ();
    }

    public void PrevHeroClicked() {
        SelectPrevSkin();
    }

    public void NextHeroClickedTV() {
        // Sends a submit event to the arrow button through the EventSystem, then switches the skin
        // directly.
        ExecuteEvents.Execute<ISubmitHandler>(_nextHeroButton, null, ExecuteEvents.submitHandler);
        SelectNextSkin ();
    }

    public void PrevHeroClickedTV() {
        ExecuteEvents.Execute<ISubmitHandler>(_prevHeroButton, null, ExecuteEvents.submitHandler);
        SelectPrevSkin();
    }
    
    public void CloseClicked() {
        SoundManager.PlaySoundUI ("Window_Close");
        MenuManager.Instance.GoToMainMenu ( );
        ResetSkinIfDontPurchased();
    }

    public void VariationChanged() {
        SetActiveVariationButton(_shownVariation, true);
        SkinsManager.Instance.ApplySkin(_shownSkin, _shownVariation);
        UpdateSkinName();

        // Only available variations are marked as watched, so "coming soon" ones are not marked.
        if (SkinsManager.Instance.SkinAvailable(_shownSkin, _shownVariation)) {
            SkinsManager.Instance.SetSkinWatched(_shownSkin, _shownVariation);
        }
        PlayChangeSkinEffect();
        UpdateNewSignes();
        SendSkinViewEvent();
        SoundManager.PlaySoundUI("Upgrade_Choose");
    }
    
    public void SkinChanged() {
        // Switching hero always starts on its first variation.
        _shownVariation = 0;
        
        SetActiveVariationButton(_shownVariation, true);
        SkinsManager.Instance.ApplySkin(_shownSkin, _shownVariation);
        UpdateSkinName();
        if (SkinsManager.Instance.SkinAvailable(_shownSkin, _shownVariation)) {
            SkinsManager.Instance.SetSkinWatched(_shownSkin, _shownVariation);
        }
        // Button images and "new" signs depend on the shown skin, so they are rebuilt only when
        // the skin changes.
        ChangeVariationButtonsImages();
        UpdateNewSignes();
        UpdateNewSignOnOthers();
        PlayChangeSkinEffect();
        SendSkinViewEvent();
        SoundManager.PlaySoundUI("Upgrade_Choose");
    }

    private void SendSkinViewEvent() {
        bool hasSkin = SkinsManager.Instance.HasSkin(_shownSkin, _shownVariation);
        if (!hasSkin) {
            // Indices are shown 1-based in the event name: skin 0, variation 2 gives
            // "skin_1_3_view". The event is sent only for unowned variations.
            String skinIndex = string.Format("skin_{0}_{1}_view",  _shownSkin + 1, _shownVariation + 1);
            int sessionNum = PlayerPrefs.GetInt("session_num_lifetime", 0);
            int playerLevel = (new ExperienceHelper()).GetLevelByExp(StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().Experience);
            var eventParams = new Dictionary<string, string>() {
                {"player_lvl", playerLevel.ToString()},
                {"session_num_lifetime", sessionNum.ToString()}
            };
            AnalyticsManager.Instance.LogEventWithParameters(skinIndex, eventParams);
        }
    }
    
    private void SendSkinBuyEvent() {
        // Uses the same 1-based naming as the view event, with the suffix "purchased".
        String skinIndex = string.Format("skin_{0}_{1}_purchased", _shownSkin + 1, _shownVariation + 1);
        int sessionNum = PlayerPrefs.GetInt("session_num_lifetime", 0);
        int playerLevel = (new ExperienceHelper()).GetLevelByExp(StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().Experience);
        var eventParams = new Dictionary<string, string>() {
                {"player_lvl", playerLevel.ToString()},
                {"session_num_lifetime", sessionNum.ToString()}
            };
        AnalyticsManager.Instance.LogEventWithParameters(skinIndex, eventParams);
    }
    
    private void PlayChangeSkinEffect() {
        CharactersAnimations.Instance.ShowSelectSkinAnimations();
        
        GameObject effect = Instantiate(_changeSkinEffects, Vector3.zero, Quaternion.identity);
        // Each change creates a new effect instance and removes it 0.6 seconds later.
        Destroy(effect, 0.6f);
    }

	private void UpdateSelectButton() {
	    bool hasSkin = SkinsManager.Instance.HasSkin(_shownSkin, _shownVariation);
        bool skinAvailable = SkinsManager.Instance.SkinAvailable(_shownSkin, _shownVariation);
        // An unavailable variation shows the lock button with the localized "coming soon" text and
        // takes focus.
        if (!skinAvailable) {
            _lockButton.SetActive(true);
            _buyButton.SetActive(false);

            MenuManager.Instance.ChangeSelection(_lockButton);

            _lockButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = ScriptLocalization.Get("skin_coming_soon");
        } else if (hasSkin) {
            _lockButton.SetActive(true);
            _buyButton.SetActive(false);

            MenuManager.Instance.ChangeSelection (_lockButton);

            _lockButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = ScriptLocalization.Get("skin_unlocked");
            // An owned preview becomes the selection right away and is written to GameState, so
            // browsing onto an owned skin equips it.
            _selectedSkin = _shownSkin;
            _selectedVariation = _shownVariation;
            SaveSelected();
        } else {
            _lockButton.SetActive(false);
            _buyButton.SetActive(true);
            
            MenuManager.Instance.ChangeSelection (_buyButton);

            // Buy branch: the price is cached for SelectClicked and shown after TextMeshPro sprite
            // 1, e.g. 250 becomes "<sprite=1>250".
            int price = SkinsManager.Instance.GetSkinPrice(_shownSkin, _shownVariation);
            _currentSkinPrice = price;
            string priceText = string.Format("<sprite=1>{0}", price);
            _buyButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = priceText;
        }
	}

    private void SaveSelected() {
        StoreData.GameState gameState = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>();
        gameState.CurrentSkin = _selectedSkin;
        gameState.CurrentSkinVariation = _selectedVariation;
    }

    public void SelectNextVariation() {
        int variationCount = SkinsManager.Instance.GetVariationCount(_shownSkin);
        // Wraps forward: with 3 variations, moving on from 2 gives 0.
        _shownVariation = (_shownVariation + 1) % variationCount;

        VariationChanged();
    }

    public void SelectPrevVariation() {
        int variationCount = SkinsManager.Instance.GetVariationCount(_shownSkin);
        _shownVariation = _shownVariation - 1;
        // Stepping back from 0 wraps to the last variation.
        if (_shownVariation < 0)
            _shownVariation = variationCount - 1;

        VariationChanged();
    }

    public void SelectNextSkin() {
        int skinCount = SkinsManager.Instance.GetSkinCount();
        _shownSkin = _shownSkin + 1;
        // Wraps past the last hero to hero 0; SkinChanged then resets the variation to 0.
        if (_shownSkin >= skinCount)
            _shownSkin = 0;


        SkinChanged();
    }

    public void SelectPrevSkin() {
        int skinCount = SkinsManager.Instance.GetSkinCount();
        _shownSkin = _shownSkin - 1;
        // Stepping back from hero 0 wraps to the last hero.
        if (_shownSkin < 0)
            _shownSkin = skinCount - 1;

        SkinChanged();
    }
    

    private void UpdateSkinName() {
        string nameId = SkinsManager.Instance.GetSkinNameId(_shownSkin, _shownVariation);
        // The name comes from a localization key looked up for the shown skin and variation.
        _skinName.text = ScriptLocalization.Get(nameId);
    }
}
