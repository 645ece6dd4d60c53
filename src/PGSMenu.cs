/*
 * Popup screen built on Menu: on open it focuses DefaultSelection and logs an analytics event, and
 * its buttons open achievements or leaderboards through GameCenterManager or return to the main
 * menu.
 */
using UnityEngine;

public class PGSMenu : GameFramework.Menu
{
    [SerializeField]
    GameObject DefaultSelection;

    protected override void OnActivated()
    {
        base.OnActivated();

        GameFramework.MenuManager.Instance.ChangeSelection(DefaultSelection);

        AnalyticsManager.Instance.LogEvent("pgs_game_popup_open");
    }

    /// <summary>
    /// Back acts like the close button and is always reported as handled.
    /// </summary>
    protected override bool OnBackPressed()
    {
        CloseClicked();
        return true;
    }

    public void AchievementsClicked()
    {
        SoundManager.PlaySoundUI("Window_Close");

        GameCenterManager.ShowAchievements();
        AnalyticsManager.Instance.LogEvent("menu_pgs_go_to_achievements");
    }

    public void LeaderboardsClicked()
    {
        SoundManager.PlaySoundUI("Window_Close");

        GameCenterManager.ShowLeaderboards();
        AnalyticsManager.Instance.LogEvent("menu_pgs_go_to_leaderboards");
    }

    public void CloseClicked()
    {
        SoundManager.PlaySoundUI("Window_Close");
        GameFramework.MenuManager.Instance.GoToMainMenu();
    }
}
