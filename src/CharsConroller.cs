using System;
using System.Globalization;

/// <summary>
/// State of the daily challenge: collect the letters of today's word in order. Each calendar day
/// starts a new challenge; the day count grows while every challenge is completed on the day
/// after the last one, and starts again at 1 otherwise. Kept in SecurePlayerPrefs.
/// </summary>
public class CharsConroller {

	private const string STARTED_TIME = "dc_started_time";
	private const string ENDED_TIME = "dc_ended_time";
	private const string DAY = "dc_day";
	private const string NEXT_CHAR = "dc_next_char";

	/// <summary>
	/// Stands for "never": far enough back for no streak, and days can still be taken off it.
	/// </summary>
	private static readonly DateTime NEVER = new DateTime(2000, 1, 1);
	/// <summary>
	/// A letter goes on the track each time the race passes a multiple of this distance.
	/// </summary>
	private const float CHAR_DISTANCE = 40f;

	private float lastPosition = 0;

	/// <summary>
	/// When the current challenge started; a date before today means it is yesterday's (or older).
	/// </summary>
	public DateTime challengeStartedTime;
	/// <summary>
	/// When the last challenge was completed; today's date means today's challenge is done.
	/// </summary>
	public DateTime challengeEndedTime;
	/// <summary>
	/// The challenge's day in the streak, starting at 1; it is also the gem reward.
	/// </summary>
	public int challengeDay;
	/// <summary>
	/// Index in today's word of the next letter to collect; the letters before it are collected.
	/// </summary>
	public int nextChar;

	public CharsConroller() {
		challengeStartedTime = ReadTime(STARTED_TIME);
		challengeEndedTime = ReadTime(ENDED_TIME);
		challengeDay = SecurePlayerPrefs.GetInt(DAY);
		nextChar = SecurePlayerPrefs.GetInt(NEXT_CHAR);
		CheckDay();
	}

	/// <summary>
	/// Called for each new race, so a race started on a new day plays the new day's challenge.
	/// </summary>
	public void NewGame() {
		lastPosition = 0;
		CheckDay();
	}

	/// <summary>
	/// True when the distance first passes a checkpoint (40, 80, 120...) since the previous call
	/// and today's word still has a letter to collect.
	/// </summary>
	public bool GenerateChar(float distance) {
		bool passed = (int)(lastPosition / CHAR_DISTANCE) < (int)(distance / CHAR_DISTANCE);
		lastPosition = distance;
		return passed && !IsDailyChallengeCompletedForToday() && nextChar < GetWord().Length;
	}

	/// <summary>
	/// Starts over at day 1 with nothing collected, as a new profile does.
	/// </summary>
	public void Reset() {
		challengeStartedTime = DateTime.Now;
		challengeEndedTime = NEVER;
		challengeDay = 1;
		nextChar = 0;
		SaveAll();
	}

	public void SaveAll() {
		SecurePlayerPrefs.SetString(STARTED_TIME, challengeStartedTime.Ticks.ToString(CultureInfo.InvariantCulture));
		SecurePlayerPrefs.SetString(ENDED_TIME, challengeEndedTime.Ticks.ToString(CultureInfo.InvariantCulture));
		SecurePlayerPrefs.SetInt(DAY, challengeDay);
		SecurePlayerPrefs.SetInt(NEXT_CHAR, nextChar);
		SecurePlayerPrefs.Save();
	}

	/// <summary>
	/// The next letter of today's word is collected; the last one completes today's challenge and
	/// returns true. Nothing changes once today's challenge is completed. Saving is left to the caller.
	/// </summary>
	public bool CharCollected() {
		if (IsDailyChallengeCompletedForToday()) {
			return false;
		}
		nextChar++;
		if (GetWord().Length <= nextChar) {
			challengeEndedTime = DateTime.Now;
			return true;
		}
		return false;
	}

	public bool IsDailyChallengeCompletedForToday() {
		return challengeEndedTime.Date == DateTime.Now.Date;
	}

	public int GetChallengeDay() {
		return challengeDay;
	}

	public string GetWord() {
		return Texts.GetWordForDayOfYear(DateTime.Now.DayOfYear).Trim();
	}

	/// <summary>
	/// A challenge started on an earlier day is replaced by today's. The streak goes on when the
	/// last challenge was completed yesterday, else it starts again at day 1.
	/// </summary>
	private void CheckDay() {
		DateTime today = DateTime.Now.Date;
		if (challengeStartedTime.Date < today) {
			if (challengeEndedTime.Date == today.AddDays(-1) && 0 < challengeDay) {
				challengeDay++;
			} else {
				challengeDay = 1;
			}
			nextChar = 0;
			challengeStartedTime = DateTime.Now;
			SaveAll();
		}
		if (challengeDay < 1) {
			challengeDay = 1;
		}
	}

	private DateTime ReadTime(string key) {
		long ticks;
		if (long.TryParse(SecurePlayerPrefs.GetString(key, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks)
			&& NEVER.Ticks <= ticks && ticks <= DateTime.MaxValue.Ticks) {
			return new DateTime(ticks);
		}
		return NEVER;
	}
}
