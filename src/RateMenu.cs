/*
 * Runs the rate-the-game popup and decides when it appears. ShouldShowRate raises a persisted
 * counter on each call and returns true on the 5th, 15th and 25th calls, unless the game was rated
 * in the current app version. A rating from an older version clears the flag and restarts the
 * count. Rating saves the flag and version and opens the store page, while declining only returns
 * to the main menu.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

public class RateMenu : GameFramework.Menu
{
    [SerializeField]
    private GameObject DefaultSelection;

    protected override void OnActivated()
    {
        base.OnActivated();
        GameFramework.MenuManager.Instance.ChangeSelection(DefaultSelection);

        AnalyticsManager.Instance.LogEventWithParameters("rate_game_popup_open", GetRateAnalyticsParameters());
    }

    private Dictionary<string, string> GetRateAnalyticsParameters()
    {
        int rateCounter = PlayerPrefs.GetInt("MainMenuRateCounter", 0);
        int param = 1;
        // Maps the counter to which prompt this is: 5 gives 1, 15 gives 2, 25 gives 3, and any
        // other value keeps 1. It reads without incrementing, so it sees the value ShouldShowRate
        // stored.
        if (rateCounter == 5)
        {
            param = 1;
        }
        if (rateCounter == 15)
        {
            param = 2;
        }
        if (rateCounter == 25)
        {
            param = 3;
        }
        return new Dictionary<string, string>
        {
            {
                "times_opened",
                param.ToString()
            }
        };
    }

    protected override bool OnBackPressed()
    {
        CloseClicked();
        return true;
    }

    public void RateClicked()
    {
        SoundManager.PlaySoundUI("Window_Close");
        GameFramework.MenuManager.Instance.GoToMainMenu();
        // The saved version makes ShouldShowRate suppress the popup until Application.version
        // changes.
        PlayerPrefs.SetInt("Rated", 1);
        PlayerPrefs.SetString("RatedVersion", Application.version);
        Rate();

        AnalyticsManager.Instance.LogEventWithParameters("rate_game_OK", GetRateAnalyticsParameters());
    }

    public void CloseClicked()
    {
        SoundManager.PlaySoundUI("Window_Close");
        GameFramework.MenuManager.Instance.GoToMainMenu();
        AnalyticsManager.Instance.LogEventWithParameters("rate_game_REFUSE", GetRateAnalyticsParameters());
    }

    public static bool ShouldShowRate()
    {
        int rateCounter = PlayerPrefs.GetInt("MainMenuRateCounter", 0);
        // Incremented and saved on every call, even when the answer is false.
        rateCounter++;
        PlayerPrefs.SetInt("MainMenuRateCounter", rateCounter);
        bool rated = PlayerPrefs.GetInt("Rated", 0) == 1;
        string ratedVersion = PlayerPrefs.GetString("RatedVersion");
        if (rated)
        {
            // On the same version the answer is false. On a different version the count starts
            // over with this call counted as 1, so the next prompt comes on the 5th call.
            if (string.Equals(ratedVersion, Application.version))
            {
                return false;
            }
            rated = false;
            PlayerPrefs.SetInt("Rated", 0);
            rateCounter = 1;
            PlayerPrefs.SetInt("MainMenuRateCounter", rateCounter);
        }
        return rateCounter == 5 || rateCounter == 15 || rateCounter == 25;
    }

    public static void ResetRateParameters()
    {
        // With these keys gone, the next ShouldShowRate starts unrated with the counter at 1.
        PlayerPrefs.DeleteKey("MainMenuRateCounter");
        PlayerPrefs.DeleteKey("RatedVersion");
        PlayerPrefs.DeleteKey("Rated");
    }

    public void Rate()
    {
        // Opens the store page through the market: scheme, using the app's bundle identifier.
        Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
    }
}
