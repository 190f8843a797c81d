// Stand-in for the Unity engine's Social API and the sign-in service behind it: signing in always
// succeeds, and what is reported is kept here instead of being sent.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback(true);
            }
        }

        static LocalUser user = new LocalUser();

        /// <summary>The scores reported, with their leaderboard ids, oldest first.</summary>
        public static readonly List<KeyValuePair<string, long>> Scores = new List<KeyValuePair<string, long>>();

        /// <summary>The latest progress reported for each achievement id.</summary>
        public static readonly Dictionary<string, double> Progress = new Dictionary<string, double>();

        public static ILocalUser localUser
        {
            get { return user; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Scores.Add(new KeyValuePair<string, long>(board, score));
            callback(true);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Progress[achievementID] = progress;
            callback(true);
        }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("Leaderboard shown");
            foreach (KeyValuePair<string, long> score in Scores) Debug.Log(score.Key + ": " + score.Value);
        }

        public static void ShowAchievementsUI()
        {
            Debug.Log("Achievements shown");
            foreach (KeyValuePair<string, double> achievement in Progress) Debug.Log(achievement.Key + ": " + achievement.Value);
        }

        internal static void Reset()
        {
            user = new LocalUser();
            Scores.Clear();
            Progress.Clear();
        }
    }
}
