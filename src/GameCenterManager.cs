/*
 * Each call goes to the GameCenter singleton, with three exceptions: Logout only sets its
 * IsLogined to false, ShowLeaderboards calls Unity's Social API directly, and SetLoginOnStart only
 * writes 1 or 0 to PlayerPrefs under its key.
 */
using UnityEngine;

/// <summary>
/// Static front over GameCenter for the menus: sign-in, achievements, leaderboards and scores.
/// </summary>
public static class GameCenterManager
{
    private const string LoginOnStartKey = "GameCenterLoginOnStart";

    public static bool IsLoggedIn()
    {
        return GameCenter.GetInstance().IsLogined;
    }

    public static void Login()
    {
        GameCenter.GetInstance().Authentificate();
    }

    public static void Logout()
    {
        GameCenter.GetInstance().IsLogined = false;
    }

    public static void SetLoginOnStart(bool value)
    {
        PlayerPrefs.SetInt(LoginOnStartKey, value ? 1 : 0);
    }

    public static void ShowAchievements()
    {
        GameCenter.GetInstance().ShowAchievementsUI();
    }

    public static void ShowLeaderboards()
    {
        Social.ShowLeaderboardUI();
    }

    public static void ReportScore(int score)
    {
        GameCenter.GetInstance().ReportScore(score);
    }

    /// <summary>
    /// Progress 100 completes the achievement.
    /// </summary>
    public static void UnlockAchievement(string id)
    {
        GameCenter.GetInstance().ReportAchievementProgress(id, 100);
    }
}
