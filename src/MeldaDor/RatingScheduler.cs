using System;
using UnityEngine;

namespace MeldaDor
{
	internal sealed class RatingScheduler
	{
		/// <summary>
		/// Prefix keeps keys distinct, e.g. "RatingSchedulerCustomEventCount".
		/// </summary>
		private const string _prefix = "RatingScheduler";

		private const string CustomEventCountKey =
			_prefix + nameof(CustomEventCount);

		private const string GameLaunchedCountKey =
			_prefix + nameof(GameLaunchedCount);

		private const string LastShowTimeKey =
			_prefix + nameof(LastShowTime);

		private readonly RatingManager.Configuration configuration;

		private readonly Action showCallback;

		public RatingScheduler(RatingManager.Configuration configuration, Action showCallback)
		{
			this.showCallback = showCallback;
			this.configuration = configuration;
		}

		/// <summary>
		/// <para>
		/// Number of times a Custom event is called towards the rate-the-game prompt.
		/// </para>
		/// <para>
		/// This could be used for events where you want the player to rate your game. For example,
		/// you could call <see cref="RatingManager.IncrementCustomEventCount()" /> when they reach
		/// level 5, and the rate screen shows if other criteria are met.
		/// </para>
		/// </summary>
		private static int CustomEventCount
		{
			get { return PlayerPrefs.GetInt(CustomEventCountKey, 0); }
		}

		/// <summary>Gets a value indicating whether the first show has happened.</summary>
		/// <value>
		/// true if the dialog has been shown before, false otherwise.
		/// </value>
		private static bool DidFirstShowHappen
		{
			// Zero doubles as "never shown", so a show recorded at zero elapsed would read as not
			// shown.
			get { return LastShowTime != TimeSpan.Zero; }
		}

		/// <summary>Number of times the game has been launched since install/reset.</summary>
		private static int GameLaunchedCount
		{
			get { return PlayerPrefs.GetInt(GameLaunchedCountKey, 0); }
		}

		/// <summary>
		/// Gets or sets the last time the dialog was shown.
		/// </summary>
		/// <value>
		/// The last time the dialog was shown, or <see cref="TimeSpan.Zero" /> if it has not yet
		/// been shown.
		/// </value>
		private static TimeSpan LastShowTime
		{
			get
			{
				var serialized = PlayerPrefs.GetString(LastShowTimeKey);
				// A missing or unparsable value falls back to zero; NumberStyles.None rejects
				// signs and whitespace.
				if (!long.TryParse(serialized,
					System.Globalization.NumberStyles.None,
					System.Globalization.CultureInfo.InvariantCulture,
					out long ticks))
				{
					ticks = TimeSpan.Zero.Ticks;
				}

				return TimeSpan.FromTicks(ticks);
			}

			set
			{
				// Saved as an invariant-culture string because PlayerPrefs cannot hold a long.
				PlayerPrefs.SetString(LastShowTimeKey,
					value.Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
		}

		public void IncrementCustomEventCount()
		{
			PlayerPrefs.SetInt(CustomEventCountKey, CustomEventCount + 1);
			Update();
		}

		/// <summary>
		/// Runs only on custom events, so launches alone never trigger a show. RealTime is saved
		/// here so elapsed persists on each event.
		/// </summary>
		private void Update()
		{
			var now = RealTime.Now;
			RealTime.Save();

			if (DidFirstShowHappen) {
				UpdateBetweenShows(now);
			} else {
				UpdateBeforeFirstShow(now);
			}
		}

		/// <summary>
		/// Default load type runs once per start after the first scene loads, counted even when
		/// never-show is set.
		/// </summary>
		[RuntimeInitializeOnLoadMethod]
		private static void IncrementGameLaunchedCount()
		{
			PlayerPrefs.SetInt(GameLaunchedCountKey, GameLaunchedCount + 1);
		}

		private void Show(TimeSpan now)
		{
			DravodexAnalytics.analytics.LogEvent("Rating", "Dialog", "Show", CustomEventCount);
			LastShowTime = now;
			this.showCallback();
			// Reset after showing so the between-shows count starts from zero.
			PlayerPrefs.SetInt(CustomEventCountKey, 0);
		}

		private void UpdateBeforeFirstShow(TimeSpan now)
		{
			// Elapsed is measured from the first recorded launch; DaysBefore = 3 needs more than 3
			// days.
			if (now.TotalDays <= configuration.DaysBefore)
			{
				return;
			}

			if (GameLaunchedCount <= configuration.GameLaunchesBefore)
			{
				return;
			}

			if (CustomEventCount < configuration.CustomEventsBefore)
			{
				return;
			}

			Show(now);
		}

		private void UpdateBetweenShows(TimeSpan now)
		{
			if ((now - LastShowTime).TotalDays <= configuration.DaysBetween)
			{
				return;
			}

			// The int 1 widens to float to match CustomEventsBetween.
			var customEventsBetween = configuration.ShowAfterEachEvent
				? 1
				: configuration.CustomEventsBetween;
			if (CustomEventCount < customEventsBetween)
			{
				return;
			}

			Show(now);
		}

		public static void DeletePlayerPrefsState()
		{
			var keys = new[]
			{
				CustomEventCountKey,
				GameLaunchedCountKey,
				LastShowTimeKey,
			};
			foreach (var k in keys)
			{
				PlayerPrefs.DeleteKey(k);
			}
		}
	}
}
