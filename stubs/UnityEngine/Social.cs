// Stand-in for the engine's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms), which
// fronts the platform's sign-in service with its achievements and leaderboards. Here a plain local
// platform: sign-in succeeds at once; reported progress (highest kept, completed at 100) and every
// reported score stay in memory, readable with LoadAchievements / LoadScores; ResetLocal clears all.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
        bool completed { get; }
    }

    public interface IScore
    {
        long value { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }
            public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
        }

        class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public bool completed => percentCompleted >= 100;
        }

        class Score : IScore
        {
            public string leaderboardID { get; set; }
            public long value { get; set; }
        }

        static LocalUser _user = new LocalUser();
        static readonly Dictionary<string, Achievement> _achievements = new Dictionary<string, Achievement>();
        static readonly List<Score> _scores = new List<Score>();

        public static ILocalUser localUser => _user;

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (_user.authenticated)
            {
                if (!_achievements.TryGetValue(achievementID, out var a))
                    _achievements[achievementID] = a = new Achievement { id = achievementID };
                a.percentCompleted = Math.Max(a.percentCompleted, progress);
            }
            callback?.Invoke(_user.authenticated);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (_user.authenticated) _scores.Add(new Score { leaderboardID = board, value = score });
            callback?.Invoke(_user.authenticated);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback) =>
            callback(_achievements.Values.ToArray<IAchievement>());

        /// Every score reported to the board, in the order reported.
        public static void LoadScores(string leaderboardID, Action<IScore[]> callback) =>
            callback(_scores.Where(s => s.leaderboardID == leaderboardID).ToArray<IScore>());

        /// Stand-in API for tests: signs out and forgets every achievement and score.
        public static void ResetLocal()
        {
            _user = new LocalUser();
            _achievements.Clear();
            _scores.Clear();
        }
    }
}
