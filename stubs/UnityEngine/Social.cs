// Stand-in for the game engine's social platform (the sign-in service): authentication succeeds
// with a local user; reported achievements and scores are kept for this run and load back. No
// sign-in service is reached.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Sign-in always succeeds at once and the name is fixed, whereas Unity passes authentication
    /// to the active social platform, which can fail or call back later.
    /// </summary>
    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
        bool completed { get; }
    }

    public interface IAchievementDescription
    {
        string id { get; }
        string title { get; }
        string unachievedDescription { get; }
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public static class GameCenterPlatform
    {
        /// <summary>Banners are the device's own; none is shown here.</summary>
        public static void ShowDefaultAchievementCompletionBanner(bool value) { }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            public string userName { get { return "LocalPlayer"; } }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Debug.Log("Social: signed in as " + userName);
                callback?.Invoke(true);
            }
        }

        class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public bool completed { get { return percentCompleted >= 100; } }
        }

        static readonly LocalUser _user = new LocalUser();
        static readonly Dictionary<string, Achievement> _achievements = new Dictionary<string, Achievement>();
        static readonly Dictionary<string, long> _scores = new Dictionary<string, long>();

        public static ILocalUser localUser { get { return _user; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!_achievements.TryGetValue(achievementID, out var a))
            {
                a = new Achievement { id = achievementID };
                _achievements[achievementID] = a;
            }
            a.percentCompleted = Math.Max(a.percentCompleted, progress);
            callback?.Invoke(_user.authenticated);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!_scores.TryGetValue(board, out var best) || score > best) _scores[board] = score;
            callback?.Invoke(_user.authenticated);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback?.Invoke(new List<IAchievement>(_achievements.Values).ToArray());
        }

        /// <summary>No descriptions are set up for the local user.</summary>
        public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            callback?.Invoke(new IAchievementDescription[0]);
        }

        /// <summary>
        /// This only writes a log line, whereas Unity opens the platform's achievements screen; the
        /// leaderboard call below does the same.
        /// </summary>
        public static void ShowAchievementsUI() { Debug.Log("Social: achievements shown (" + _achievements.Count + " reported)"); }

        public static void ShowLeaderboardUI() { Debug.Log("Social: leaderboards shown (" + _scores.Count + " boards)"); }
    }
}
