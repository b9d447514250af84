/*
 * Holds the player's level, progress, highscore, audio choices and ads flag as one shared
 * instance, loaded from SecurePlayerPrefs on first use and written back by the Save methods.
 * GetGameStats creates the instance once; later calls return that instance and ignore their
 * argument. Level changes are copied into DataHolder's player data as the one-based player level.
 */
using UnityEngine;

public class GameStats {

	private const string LEVEL = "current_level";
	private const string PROGRESS = "current_progress";
	private const string HIGHSCORE = "highscore";
	private const string MUSIC_ON = "music_on";
	private const string AUDIO_ON = "audio_on";
	private const string RUN_COUNT = "run_count";
	private const string NOT_FIRST_GEMS = "not_first_gems";
	private const string ADS_REMOVED = "ads_removed";

	public int RunCount { get; set; }
	public int Level { get; private set; }
	public float CurrentProgress { get; set; }
	public int Highscore { get; set; }
	public bool IsSoundOn { get; set; }
	public bool IsMusicOn { get; set; }
	public bool AreAdsRemoved { get; set; }

	private bool isDemoMode;

	private GameStats(bool isDemoMode) {
		this.isDemoMode = isDemoMode;
		// Demo mode fixes level, progress and highscore to set values instead of the stored ones.
		Level = (this.isDemoMode ? 29 : SecurePlayerPrefs.GetInt (LEVEL));
		IsMusicOn =	1 == SecurePlayerPrefs.GetInt (MUSIC_ON);
		IsSoundOn =	1 == SecurePlayerPrefs.GetInt (AUDIO_ON);
		// A stored level of 0 means nothing was saved yet, so a first launch starts at the first
		// level with music and sound on.
		if (Level == 0) {
			Level = NewTileController.FIRST;
			IsMusicOn = true;
			IsSoundOn = true;
		}
		if (null != DataHolder.dh) {
			DataHolder.dh.playerData.level = GetPlayerLevel ();
		}
		// Each load counts as one more run, so the count is one higher than the value last saved.
		RunCount = SecurePlayerPrefs.GetInt (RUN_COUNT) + 1;
		CurrentProgress = (this.isDemoMode ? 0.8f : SecurePlayerPrefs.GetFloat (PROGRESS));
		Highscore = (this.isDemoMode ? 100 : SecurePlayerPrefs.GetInt (HIGHSCORE));
		AreAdsRemoved = SecurePlayerPrefs.GetBool (ADS_REMOVED);
	}

	public static GameStats gs { get; private set; }

	public static GameStats GetGameStats(bool isDemoMode) {
		if (gs == null) gs = new GameStats (isDemoMode);
		return gs;
	}

	public void SetLevel(int newLevel) {
		Level = newLevel;
		if (null != DataHolder.dh) {
			DataHolder.dh.playerData.level = GetPlayerLevel ();
		}
		DravodexAnalytics.analytics.LogEvent ("Level", "New Level", "Set", Level);
	}

	/**
	 * This is the user friendly level which usually starts at 1. Internally level is increased by 4
	 * since 4 is the initial level.
	 */
	public int GetPlayerLevel () {
		// Converts the internal level so that Level == NewTileController.FIRST gives 1, and each
		// level above that adds one.
		return Level - NewTileController.FIRST + 1;
	}

	/// <summary>
	/// The ads flag is left as it is and saved along with the reset values.
	/// </summary>
	public void ResetAll() {
		Level = NewTileController.FIRST;
		CurrentProgress = 0;
		Highscore = 0;
		IsSoundOn = true;
		IsMusicOn = true;
		RunCount = 0;
		SaveAll ();
	}

	public void SaveAll() {
		SecurePlayerPrefs.SetInt (LEVEL, Level);
		// In demo mode the fixed demo progress and highscore are written instead of the values in
		// memory, while Level is stored as it stands.
		SecurePlayerPrefs.SetFloat (PROGRESS, isDemoMode ? 0.8f : CurrentProgress);
		SecurePlayerPrefs.SetInt (HIGHSCORE, isDemoMode ? 100 : Highscore);
		SecurePlayerPrefs.SetInt (AUDIO_ON, IsSoundOn ? 1 : 0);
		SecurePlayerPrefs.SetInt (MUSIC_ON, IsMusicOn ? 1 : 0);
		SecurePlayerPrefs.SetInt (RUN_COUNT, RunCount);
		SecurePlayerPrefs.SetBool (NOT_FIRST_GEMS, true);
		SecurePlayerPrefs.SetBool (ADS_REMOVED, AreAdsRemoved);
		SecurePlayerPrefs.Save ();
	}

	public void SaveMusicOn () {
		SecurePlayerPrefs.SetInt (MUSIC_ON, IsMusicOn ? 1 : 0);
		SecurePlayerPrefs.Save ();
	}

	public void SaveSoundOn () {
		SecurePlayerPrefs.SetInt (AUDIO_ON, IsSoundOn ? 1 : 0);
		SecurePlayerPrefs.Save ();
	}

	public void SaveAdsRemoved () {
		SecurePlayerPrefs.SetBool (ADS_REMOVED, AreAdsRemoved);
		SecurePlayerPrefs.Save ();
	}
}
