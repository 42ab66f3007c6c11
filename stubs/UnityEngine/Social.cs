// Stand-in for the Unity engine: Social and the UnityEngine.SocialPlatforms interfaces (sign-in, leaderboards, achievements). Written from the callers in src.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform active;

        // The platform that Social speaks to; until a service (Play Games) is activated, one
        // with no service behind it: nobody signs in and every report fails.
        public static ISocialPlatform Active
        {
            get { return active ?? (active = new NoServicePlatform()); }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }

        private sealed class NoServicePlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser { get { return this; } }
            public string userName { get { return string.Empty; } }
            public string id { get { return string.Empty; } }
            public bool authenticated { get { return false; } }

            public void Authenticate(Action<bool> callback)
            {
                if (callback != null) callback(false);
            }

            public void ReportScore(long score, string board, Action<bool> callback)
            {
                if (callback != null) callback(false);
            }

            public void ReportProgress(string achievementID, double progress, Action<bool> callback)
            {
                if (callback != null) callback(false);
            }

            public void ShowAchievementsUI()
            {
                // Nothing opens; each Show method only prints one line through Engine.Out.
                StandIn.Engine.Out("Social: achievements UI (no game service)");
            }

            public void ShowLeaderboardUI()
            {
                StandIn.Engine.Out("Social: leaderboard UI (no game service)");
            }
        }
    }
}
