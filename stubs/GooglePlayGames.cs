// A plain stand-in of Google Play Games (the sign-in and leaderboard service, not rebuilt): the local
// player signs in unless the network is off, the service keeps the best score of each leaderboard, and
// its screens are printed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        static readonly Dictionary<string, long> best = new Dictionary<string, long>();

        public bool authenticated { get; private set; }

        public ILocalUser localUser { get { return this; } }

        public static PlayGamesPlatform Activate()
        {
            var platform = new PlayGamesPlatform();
            Social.Active = platform;
            return platform;
        }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = !Engine.Offline;
            Console.WriteLine(authenticated ? "[Play Games] signed in" : "[Play Games] sign-in failed: no network");
            callback?.Invoke(authenticated);
        }

        /// <summary>
        /// Answers true even when not signed in; the real service reports failure then.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            best[board] = Math.Max(score, best.GetValueOrDefault(board));
            Console.WriteLine($"[Play Games] score {score} reported to {board}");
            callback?.Invoke(true);
        }

        public void ShowLeaderboardUI()
        {
            Console.WriteLine("[Play Games] leaderboards: " + string.Join(", ", best.Select(b => b.Key + " best " + b.Value)));
        }

        public void ShowAchievementsUI() { Console.WriteLine("[Play Games] achievements: none unlocked"); }
    }
}
