/*
 * Wraps Google Play Games sign-in and one leaderboard through Unity's Social API. Showing the
 * leaderboard signs in first when needed. Posting reports the current race's total score.
 */
using GooglePlayGames;
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class Leaderboard{

    private const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";
	
	public static void LoginToGPGS(Action<bool> callback) {
        PlayGamesPlatform.DebugLogEnabled = false;
        // Activate makes Play Games the Social.Active platform, which the casts to
        // PlayGamesPlatform below rely on.
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate(callback);
    }

    public static void ShowLeaderboard() {
        if (Social.localUser.authenticated) {
            
            ((PlayGamesPlatform)Social.Active).ShowLeaderboardUI(LEADERBOARD_ID);
            
        } else {
            // Showing is deferred until sign-in completes. If sign-in fails, nothing is shown.
            LoginToGPGS(LoginAndShowLeaderboard);
        }
        
    }

    private static void LoginAndShowLeaderboard(bool success)
    {
        if(success) 
        {
            ((PlayGamesPlatform)Social.Active).ShowLeaderboardUI(LEADERBOARD_ID);
        }
    }

    public static void PostNewScore(Action<bool> callback) {
        int points = IngameStats.GetIGS().GetTotalScore();
        Social.ReportScore(points, LEADERBOARD_ID, callback);
    }
}
