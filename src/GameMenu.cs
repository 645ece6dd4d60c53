/*
 * In-game HUD menu: the pause button and the back press both pause through GameManager, and the
 * button also logs an analytics event. Activation shows booster help outside the tutorial, or once
 * the tutorial has shown boosters; closing hides it.
 */
using GameFramework;
using UnityEngine;

public class GameMenu : Menu
{
    public void ClickedOnPause()
    {
        AnalyticsManager.Instance.LogEvent("pause_game");
        SoundManager.PlaySound("Button_Press");
        GameManager.Instance.PauseGame();
    }

    protected override bool OnBackPressed()
    {
        SoundManager.PlaySound("Button_Press");
        GameManager.Instance.PauseGame();
        return true;
    }

    protected override void OnActivated()
    {
        base.OnActivated();
        // Booster help is held back only during a tutorial that has not yet shown boosters.
        if (!Tutorial.Instance.IsTutorialNow() || Tutorial.Instance.ShownBoosters)
        {
            BoostHelpers.Instance.ShowBoosterHelp();
        }
    }

    protected override void OnStartClosing()
    {
        base.OnStartClosing();
        BoostHelpers.Instance.HideBoosterHelp();
    }
}
