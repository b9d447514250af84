/// <summary>
/// String identifiers for five achievements and one highscore leaderboard, shared as compile-time
/// constants.
/// </summary>
public static class GPGSIds {
	// Achievements
	public const string achievement_achievement_5 = "ACHIEVEMENT_5_ID";
	public const string leaderboard_highscore = "LEADERBOARD_HIGHSCORE_ID";
	public const string achievement_achievement_1 = "ACHIEVEMENT_1_ID";
	public const string achievement_achievement_2 = "ACHIEVEMENT_2_ID";
	public const string achievement_achievement_3 = "ACHIEVEMENT_3_ID";
	public const string achievement_achievement_4 = "ACHIEVEMENT_4_ID";
}
