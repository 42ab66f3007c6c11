// Plain stand-in for the Google Play Games sign-in service: a local player, scores and achievements kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.StandIn;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        // Settings for the player: refuse every sign-in (as a user who cancels it), and who signs in.
        public static bool RefuseSignIn = false;
        public static string PlayerId = "local-player";
        public static string PlayerName = "Player";

        private static PlayGamesPlatform instance;

        private readonly LocalUser user = new LocalUser();
        private readonly SortedDictionary<string, List<long>> scores = new SortedDictionary<string, List<long>>(StringComparer.Ordinal);
        private readonly SortedDictionary<string, double> achievements = new SortedDictionary<string, double>(StringComparer.Ordinal);

        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        // Makes this service the one that UnityEngine.Social speaks to.
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        // Forgets the signed-in user, the scores and the achievements (a new run).
        public static void Reset()
        {
            instance = null;
            RefuseSignIn = false;
            PlayerId = "local-player";
            PlayerName = "Player";
            if (Social.Active is PlayGamesPlatform) Social.Active = null;
        }

        public ILocalUser localUser { get { return user; } }

        // Every score reported per leaderboard, in order; and each achievement's best progress (0..100).
        public IReadOnlyDictionary<string, List<long>> ReportedScores { get { return scores; } }
        public IReadOnlyDictionary<string, double> AchievementProgress { get { return achievements; } }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                List<long> list;
                if (!scores.TryGetValue(board ?? string.Empty, out list)) scores[board ?? string.Empty] = list = new List<long>();
                list.Add(score);
            }
            if (callback != null) callback(ok);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                double old;
                string key = achievementID ?? string.Empty;
                if (!achievements.TryGetValue(key, out old) || progress > old) achievements[key] = progress;
            }
            if (callback != null) callback(ok);
        }

        public void ShowLeaderboardUI()
        {
            if (!user.authenticated) { Engine.Out("Play Games: leaderboards: not signed in"); return; }
            Engine.Out("Play Games: leaderboards of " + user.userName + (scores.Count == 0 ? ": none" : ":"));
            foreach (KeyValuePair<string, List<long>> e in scores)
            {
                long best = long.MinValue;
                foreach (long v in e.Value) best = Math.Max(best, v);
                Engine.Out("  " + e.Key + ": best " + best + " (" + e.Value.Count + " reported: " + string.Join(", ", e.Value) + ")");
            }
        }

        public void ShowAchievementsUI()
        {
            if (!user.authenticated) { Engine.Out("Play Games: achievements: not signed in"); return; }
            Engine.Out("Play Games: achievements of " + user.userName + (achievements.Count == 0 ? ": none" : ":"));
            foreach (KeyValuePair<string, double> e in achievements)
            {
                Engine.Out("  " + e.Key + ": " + e.Value.ToString("0.##", CultureInfo.InvariantCulture) + "%" + (e.Value >= 100 ? " unlocked" : string.Empty));
            }
        }

        public void SignOut()
        {
            user.authenticated = false;
        }

        private sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            public string id { get { return authenticated ? PlayerId : string.Empty; } }
            public string userName { get { return authenticated ? PlayerName : string.Empty; } }

            public void Authenticate(Action<bool> callback)
            {
                if (!authenticated) authenticated = !RefuseSignIn;
                if (callback != null) callback(authenticated);
            }
        }
    }
}
