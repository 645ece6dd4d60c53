/*
 * Wraps Unity's Social API in one shared, lazily created object that signs in, loads achievements,
 * shows the achievements screen and reports achievement progress and scores. Each request is
 * asynchronous: the Social call returns at once, and a private callback later logs the result. For
 * sign-in and achievement loading, that callback also updates the public fields IsLogined,
 * RecievedAchievements and IsAchievementsWithProgressRecieved, so callers should read them only
 * after the callback has run. Progress and scores are sent only on the iPhone player.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class GameCenter
{
    /// <summary>
    /// Leaderboard that ReportScore posts to.
    /// </summary>
    public const string LeaderBoardID = "com.elnodor.dashmasters.hi_score_leaderbaord";

    private static GameCenter Instance = null;

    public bool IsLogined;

    /// <summary>
    /// Stays null until a load returns at least one achievement; an empty result leaves any earlier
    /// array in place.
    /// </summary>
    public IAchievement[] RecievedAchievements;

    /// <summary>
    /// Set once the load callback runs, even when it returns nothing, so it marks that loading
    /// finished rather than that it succeeded.
    /// </summary>
    public bool IsAchievementsWithProgressRecieved;

    public GameCenter()
    {
        // The completion banner is turned on only when running on the iPhone player.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
    }

    /// <summary>
    /// Creates the instance on the first call and returns that same object afterwards; the
    /// constructor is still public, so a separately built instance would not share these fields.
    /// </summary>
    public static GameCenter GetInstance()
    {
        if (Instance == null)
        {
            Instance = new GameCenter();
        }

        return Instance;
    }

    public void Authentificate()
    {
        // Uses the default handler, which stores the outcome in IsLogined.
        Authentificate(OnAuthenticationResultDefault);
    }

    public void Authentificate(System.Action<bool> onAuntResult)
    {
        Debug.Log("Social platform start authentication");
        Social.localUser.Authenticate(onAuntResult);
    }

    public void GetAchievementsWithProgress()
    {
        Debug.Log("Social platform get achievements with progress");
        Social.LoadAchievements(OnProgressedAchRecieved);

    } 

    public void GetAchDescriptions()
    {
        Debug.Log("Social platform get achievement descriptions");
        Social.LoadAchievementDescriptions(OnAchDescRecieved);
    }

    public void ShowAchievementsUI()
    {
        Debug.Log("Social platform show achievements UI");
        Social.ShowAchievementsUI();

    }

    public void LoadFriends()
    {
        Debug.Log("Social platform load friends list");
    }

    public void ReportAchievementProgress(string achievement, float progress)
    {
        Debug.Log("Report achievement progress " + achievement + " " + progress);
        // On other platforms the progress is only logged.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            Social.ReportProgress(achievement, progress, OnAchReport);
    }

    public void ReportScore(long score)
    {
        // On other platforms the score is silently dropped.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            Social.ReportScore(score, LeaderBoardID, OnLeaderBoardReport);
    }

    #region callbacks
    void OnAchDescRecieved(IAchievementDescription[] descriptions)
    {
        // An empty array is treated as a failed load.
        if (descriptions.Length > 0)
        {
            Debug.Log("Got " + descriptions.Length + " achievement descriptions");

            string debugString = "Achievement Descriptions:\n";

            foreach (var d in descriptions)
            {
                debugString += "\t" + d.id + " " + d.title + " " + d.unachievedDescription + "\n";
            }
            Debug.Log(debugString);
        }
        else
        {
            Debug.Log("Failed to load achievement descriptions");
        }
    }

    void OnProgressedAchRecieved(IAchievement[] achievements)
    {
        IsAchievementsWithProgressRecieved = true;
        if (achievements.Length == 0)
        {
            Debug.Log("Error: no recieved achievements found");
        }
        else
        {
            Debug.Log("Got " + achievements.Length + " achievements");
            RecievedAchievements = achievements;
        }
    }

    void OnAchReport(bool result)
    {
        if (result)
        {
            Debug.Log("Successfully reported achievement progress");
        }
        else
        {
            Debug.Log("Failed to report achievement");
        }
    }

    void OnAuthenticationResultDefault(bool success)
    {
        IsLogined = success;
        if (success)
        {
            Debug.Log("Authenticated successfully");
        }
        else
        {
            Debug.Log("Social platform failed to authenticate");
        }   
    }

    /// <summary>
    /// Like the default handler, but it also opens the achievements screen after a successful
    /// sign-in.
    /// </summary>
    void OnAuthenticationResultShowAchievements(bool success)
    {
        IsLogined = success;
        if (success)
        {
            Debug.Log("Authenticated successfully");
            ShowAchievementsUI();
        }
        else
        {
            Debug.Log("Social platform failed to authenticate");
        }
    }

    void OnLeaderBoardReport(bool result)
    {
        if (result)
        {
            Debug.Log("Reported score successfully");
        }
        else
        {
            Debug.Log("Failed to report score");
        }
    }
    #endregion
}
