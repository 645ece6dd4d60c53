/*
 * Drives the booster selection screen. On activation it locks boosters that are not available and
 * marks bought ones a frame later. It then either runs a paused tutorial prompt, when free
 * boosters exist, or shows booster help. Button handlers remember the chosen booster, load it into
 * the popup and open it; the popup calls OnBuy back after a purchase. GetFocus moves controller
 * selection to the first booster that can still be bought, walking a fixed cycle that starts at
 * the remembered one.
 */
using System.Collections.Generic;
using Boosters;
using GameFramework;
using I2.Loc;
using StoreData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BoostersMenu : Menu {
    public static BoostersMenu Instance;

    public GameObject rapidReloadButton;
    public GameObject strongShieldButton;
    public GameObject regenerationButton;
    public GameObject deadlyDashButton;

    /// <summary>
    /// Starting point for the GetFocus search. Each button press overwrites it, so focus returns
    /// near the last booster that was opened.
    /// </summary>
    private BoosterManager.BoosterName _currentBooster;

    private void Awake() {
        Instance = this;
        _currentBooster = BoosterManager.BoosterName.StrongShield;
        transform.Find("Text").GetComponent<Localize>().SetTerm("mission_tap_start");
    }

    /// <summary>
    /// Unity calls Reset in the editor. It fills the four button fields from fixed child paths
    /// under Panel, which must exist in the hierarchy.
    /// </summary>
    private void Reset() {
        rapidReloadButton = transform.FindChild("Panel/rocketReload").gameObject;
        strongShieldButton = transform.FindChild("Panel/longShield").gameObject;
        regenerationButton = transform.FindChild("Panel/regen").gameObject;
        deadlyDashButton = transform.FindChild("Panel/furtherDash").gameObject;
    }

    protected override void OnActivated() {
        base.OnActivated();
        LoadBoosters();

        // Free boosters waiting in the saved game state trigger the assistant prompt instead of
        // the help panel.
        if (StoreData.GameStateHelper.HaveFreeBoosters(StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>()))
            ShowAssistantOnce();
        else
            BoostHelpers.Instance.ShowBoosterHelp();
    }

    protected override void OnFinishOpening() {
        base.OnFinishOpening();
        CheckBoostersParticles();
    }

    void ShowAssistantOnce() {
        PopupsManager.Instance.ShowSpeechBuble(I2.Loc.ScriptLocalization.Get("tutorial_14"));
        Tutorial.Instance._showAssistant = true;
        Tutorial.Instance.StartAssistantCycle();
        StartCoroutine(WaitForClick());
    }

    IEnumerator WaitForClick()
    {
        // The game stays paused for the whole prompt. The pause and the assistant flag are cleared
        // only once a touch is seen, polled once per frame, and only then does focus move.
        CoreSettings.GamePause = true;
        Tutorial.Instance.TouchWaiter.StartWait();
        while (!Tutorial.Instance.TouchWaiter.IsTouched()) {
            yield return null;
        }
        PopupsManager.Instance.HideSpeechBuble();
        Tutorial.Instance._showAssistant = false;
        CoreSettings.GamePause = false;
        GetFocus();
    }

    protected override void OnStartClosing()
    {
        base.OnStartClosing();
        // Help stays visible when closing straight into the game screen.
        if (MenuManager.Instance.GetCurrentScreen() != MenuManager.Screens.Game)
            BoostHelpers.Instance.HideBoosterHelp();
    }

    /// <summary>
    /// If the remembered booster is selectable, the loop does not run at all. Example: Regeneration
    /// is remembered but already active, and RapidReload is actual and unbought; the loop steps
    /// once and focuses the rapid reload button. If the cycle comes back to the start, none qualify
    /// and the selection is cleared with null.
    /// </summary>
    public void GetFocus()
    {
        bool has_boost_to_buy = true;
        BoosterManager.BoosterName firstBooster = _currentBooster;
        while (!CanSelectBooster(_currentBooster))
        {
            _currentBooster = GetNextBooster(_currentBooster);
            if (_currentBooster == firstBooster)
            {
                has_boost_to_buy = false;
                break;
            }
        }

        GameObject newSelection = has_boost_to_buy ? Booster2Button(_currentBooster.ToString()) : null;
        MenuManager.Instance.ChangeSelection(newSelection);
    }

    /// <summary>
    /// True when the booster is actual and not yet among the active boosters. It evaluates
    /// _currentBooster, which GetFocus advances before each call.
    /// </summary>
    private bool CanSelectBooster(BoosterManager.BoosterName booster)
    {
        var boostMgr = BoosterManagerSingleton.GetInstance();
        return boostMgr.GetBooster(_currentBooster).IsActual()
                    && !boostMgr.ActiveBoosters.Contains(boostMgr.GetBooster(_currentBooster));
    }

    /// <summary>
    /// Each press handler sets the popup content before showing it, so the popup opens with this
    /// booster's title, price and video state.
    /// </summary>
    public void OnRapidReloadButtonPress() {
		SoundManager.PlaySound ("Booster_Choose");
        _currentBooster = BoosterManager.BoosterName.RapidReload;
        BoostersPopupMenu.Instance.SetActiveBooster(BoosterManager.BoosterName.RapidReload);
        MenuManager.Instance.ShowBoosterPopup();
    }

    public void OnStrongShieldPress() {
		SoundManager.PlaySound ("Booster_Choose");
        _currentBooster = BoosterManager.BoosterName.StrongShield;
        BoostersPopupMenu.Instance.SetActiveBooster(BoosterManager.BoosterName.StrongShield);
        MenuManager.Instance.ShowBoosterPopup();
    }

    public void OnRegenerationPress() {
		SoundManager.PlaySound ("Booster_Choose");
        _currentBooster = BoosterManager.BoosterName.Regeneration;
        BoostersPopupMenu.Instance.SetActiveBooster(BoosterManager.BoosterName.Regeneration);
        MenuManager.Instance.ShowBoosterPopup();
    }

    public void OnDeadlyDashPress() {
		SoundManager.PlaySound ("Booster_Choose");
        _currentBooster = BoosterManager.BoosterName.DeadlyDash;
        BoostersPopupMenu.Instance.SetActiveBooster(BoosterManager.BoosterName.DeadlyDash);
        MenuManager.Instance.ShowBoosterPopup();
    }

    /// <summary>
    /// Called by the popup after a coin, free or video purchase. It activates the booster, disables
    /// its button, and plays the bought animation, the wave particle and a sound. Rapid reload is
    /// the one booster not passed to SetBoosterLast.
    /// </summary>
    public void OnBuy(BoosterManager.BoosterName boosterName) {        
        BoosterManagerSingleton.GetInstance().ActivateBooster(boosterName);
        GameObject buttonObj = Booster2Button(boosterName.ToString());
        buttonObj.GetComponent<Button>().interactable = false;
        buttonObj.GetComponent<Animator>().SetTrigger("boostBought");
        buttonObj.transform.FindChild("boostWaveParticle").GetComponent<ParticleSystem>().Play();
		SoundManager.PlaySound ("Booster_Activate");
        if (boosterName != BoosterManager.BoosterName.RapidReload) {
            BoostHelpers.Instance.SetBoosterLast(boosterName);
        }
        BoostHelpers.Instance.ShowBoosterHelp();
    }

    /// <summary>
    /// Locks every booster whose IsActual is false, then starts CheckBoughtBoosters by name, so the
    /// bought state is applied one frame later.
    /// </summary>
    public void LoadBoosters() {
        Debug.Log("LoadBoosters");
        foreach (Boosters.BaseBooster booster in BoosterManager.Boosters) { // Диактивируем кнопки бустеров, если они не активны.
            if (!booster.IsActual()) {
                SetButtonNotActual(Booster2Button(booster.info.BoosterName));
            }
        }
        StartCoroutine("CheckBoughtBoosters");
    }

    IEnumerator CheckBoughtBoosters() {
        yield return null;

        // When ActiveBoosters is null, no button is marked.
        if (BoosterManagerSingleton.GetInstance().ActiveBoosters != null) {
            foreach (Boosters.BaseBooster booster in BoosterManagerSingleton.GetInstance().ActiveBoosters) {
                GameObject buttonObj = Booster2Button(booster.info.BoosterName);
                buttonObj.GetComponent<Button>().interactable = false;
                buttonObj.GetComponent<Animator>().SetTrigger("boostBought");
            }
        }
    }

    void CheckBoostersParticles()
    {
        if (BoosterManagerSingleton.GetInstance().ActiveBoosters != null)
        {
            foreach (BaseBooster booster in BoosterManagerSingleton.GetInstance().ActiveBoosters)
            {
                GameObject buttonObj = Booster2Button(booster.info.BoosterName);
                // Calling Stop before Play restarts the wave from its beginning on every opening,
                // even if it was still playing.
                buttonObj.transform.FindChild("boostWaveParticle").GetComponent<ParticleSystem>().Stop();
                buttonObj.transform.FindChild("boostWaveParticle").GetComponent<ParticleSystem>().Play();
            }
        }
    }

    /// <summary>
    /// Fixed focus cycle: StrongShield, DeadlyDash, Regeneration, RapidReload, then back to
    /// StrongShield. Any other value maps to StrongShield.
    /// </summary>
    private BoosterManager.BoosterName GetNextBooster(BoosterManager.BoosterName booster)
    {
        switch (booster)
        {
            case BoosterManager.BoosterName.StrongShield:
                return BoosterManager.BoosterName.DeadlyDash;
            case BoosterManager.BoosterName.DeadlyDash:
                return BoosterManager.BoosterName.Regeneration;
            case BoosterManager.BoosterName.Regeneration:
                return BoosterManager.BoosterName.RapidReload;
            case BoosterManager.BoosterName.RapidReload:
                return BoosterManager.BoosterName.StrongShield;
            default:
                return BoosterManager.BoosterName.StrongShield;
        }
    }

    void SetButtonNotActual(GameObject buttonObj) {
        Debug.Log("not actual button mode " + buttonObj);
        var button = buttonObj.GetComponent<Button>();
        button.interactable = false;
        button.transform.FindChild("plus").gameObject.SetActive(false);
        button.transform.FindChild("lock").gameObject.SetActive(true);
        // On tvOS, the lock and the disabled state are applied without setting the NotActual
        // animator flag.
        if (!CoreSettings.tvOS)
            button.GetComponent<Animator>().SetBool("NotActual", true);
    }

    /// <summary>
    /// Names must equal the BoosterName member names as produced by ToString; any other name yields
    /// null.
    /// </summary>
    private GameObject Booster2Button(string boosterName) {
        if (boosterName == "RapidReload") {
            return rapidReloadButton;
        } else if (boosterName == "StrongShield") {
            return strongShieldButton;
        } else if (boosterName == "Regeneration") {
            return regenerationButton;
        } else if (boosterName == "DeadlyDash") {
            return deadlyDashButton;
        }
        return null;
    }
}
