/*
 * Turns each mob kill into a combo-scaled reward. A capped counter rises with every kill made
 * within KillDelay seconds of the last one, and the base reward is multiplied by it. ProceedCombo
 * restarts the countdown, grows the popup total, plays the popup and sound, and reports analytics.
 * Update counts down, fades the popup and resets all combo state on expiry.
 */
using System;
using System.Collections.Generic;
using GameFramework;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ComboChecker : MonoBehaviour
{
    public float KillDelay;
    public int ComboLimitMax;
    private float _waitKill;

    private int _killCounter = 0;

    private int sumReward = 0;

    private ExperienceHelper _expHelper;

    /// <summary>
    /// When the component is disabled the reward passes through unscaled and no combo state
    /// changes.
    /// </summary>
    public int OnKillMob(int killReward)
    {
        if (!enabled)
        {
            return killReward;
        }

        return ProceedCombo(killReward);
    }

    void Start()
    {
        _expHelper = new ExperienceHelper();

        Clear();
    }

    private void Clear()
    {
        _waitKill = KillDelay;
        _killCounter = 0;
        sumReward = 0;
    }


    private int ProceedCombo(int killReward)
    {
        _waitKill = KillDelay;

        if (_killCounter < ComboLimitMax)
        {
            _killCounter++;
        }

        var coinMultiplierEnabled = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().IsCoinMultiplierEnabled;

        // The popup total multiplies the combo-scaled reward by the stage multiplier and doubles
        // it when the coin multiplier is on; e.g. base 10 on the third kill, stage multiplier 2,
        // coin multiplier on adds 3*10*2*2 = 120.
        sumReward += GetReward(_killCounter, killReward)*
            Playground.Instance.StageMultiplier* 
            (coinMultiplierEnabled ? 2 : 1);

        if (_killCounter > 1)
        {
            bool isFinal = _killCounter == ComboLimitMax;
            PopupsManager.Instance.ShowComboPopup("x" + _killCounter, sumReward, isFinal);

            // Because of the outer check, only counters 2 to 4 play a sound; longer combos play
            // none.
            if (_killCounter >= 1 && _killCounter <= 4)
            {
                SoundManager.PlaySound("Combo_x" + _killCounter);
            }

        }

        ReportCombo();

        // The caller gets only counter times base reward, without the stage and coin multipliers
        // applied to the popup total.
        return GetReward(_killCounter, killReward);
    }

    private void ReportCombo()
    {
        if (PlayerController.Instance == null || _killCounter < 2)
        {
            return;
        }

        string eventName = String.Format("combo{0}", _killCounter);

        int playerExp = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().Experience;
        var playerLevel = _expHelper.GetLevelByExp(playerExp);

        int height = PlayerController.Instance.GetHeightForFlurry();

        var parameters = new Dictionary<string, string>()
        {
            { "player_lvl", playerLevel.ToString()},
            { "height", height.ToString() }
        };

        AnalyticsManager.Instance.LogEventWithParameters(eventName, parameters);
    }

    private int GetReward(int killCounter, int oneKillReward)
    {
        return killCounter*oneKillReward;
    }

    void Update()
    {
        if (PlayerController.Instance == null)
        {
            return;
        }

        // While paused the countdown freezes unless the player is dead, so a combo still expires
        // after death.
        if (CoreSettings.GamePause && !PlayerController.Instance.IsPlayerDead)
        {
            return;
        }

        _waitKill -= Time.deltaTime;
        if (_waitKill < 0f)
        {
            Clear();

            if (PopupsManager.Instance.IsComboPopupShown())
            {
                PopupsManager.Instance.HideComboPopup();
            }
        }

        if (PopupsManager.Instance.IsComboPopupShown())
        {
            // The popup fades from 1 right after a kill towards 0 as the remaining wait runs out.
            PopupsManager.Instance.SetComboTransparency(_waitKill / KillDelay);
        }
    }
}
