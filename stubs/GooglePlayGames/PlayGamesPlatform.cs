// Stand-in for Google Play Games Services for Unity (GooglePlayGames.PlayGamesPlatform): no Google
// account here. Authenticate signs in a local player at once, named as the machine's user;
// ReportScore keeps each player's best score per board in gpgs_scores.json in
// Application.persistentDataPath, and ShowLeaderboardUI prints a board.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; private set; }

        private readonly LocalUser user = new LocalUser();

        public ILocalUser localUser { get { return user; } }

        public static PlayGamesPlatform Activate()
        {
            if (Instance == null) Instance = new PlayGamesPlatform();
            Social.Active = Instance;
            if (DebugLogEnabled) Debug.Log("GooglePlayGames: activated");
            return Instance;
        }

        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Debug.Log("GooglePlayGames: signed in as " + Environment.UserName);
                if (callback != null) callback(true);
            }
        }

        private static string ScoresFile { get { return Path.Combine(Application.persistentDataPath, "gpgs_scores.json"); } }

        private static JSONNode Load()
        {
            return File.Exists(ScoresFile) ? JSON.Parse(File.ReadAllText(ScoresFile)) : new JSONObject();
        }

        /// <summary>Fails when nobody is signed in; otherwise keeps the player's best score on that board.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                JSONNode all = Load();
                JSONNode entries = all[board];
                if (entries == null) { entries = new JSONObject(); all.Add(board, entries); }
                if (entries[Environment.UserName] == null || entries[Environment.UserName].AsDouble < score)
                    entries.Add(Environment.UserName, new JSONNumber(score));
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(ScoresFile, all.ToString());
            }
            Debug.Log("GooglePlayGames: report score " + score + " on " + board + (ok ? "" : " failed: not signed in"));
            if (callback != null) callback(ok);
        }

        /// <summary>Prints the board, best first, one "rank. name score" line per player.</summary>
        public void ShowLeaderboardUI(string leaderboardId)
        {
            JSONObject entries = Load()[leaderboardId].AsObject;
            Debug.Log("GooglePlayGames: leaderboard " + leaderboardId + ", players: " + entries.Count);
            int rank = 0;
            foreach (string name in entries.Keys.OrderByDescending(k => entries[k].AsDouble))
                Debug.Log("  " + ++rank + ". " + name + " " + entries[name].Value);
        }
    }
}
