/*
 * Keeps a running total of wall-clock time that persists across launches. Before the first scene
 * loads, it restores the saved total and the last UTC reading, adds the time since that reading
 * and saves again. Each read of Now adds the UTC time passed since the previous reading.
 */
using System;
using UnityEngine;

namespace MeldaDor
{
	/// <summary>
	/// Functions like <see cref="Time" />, but ticks even when <see cref="Time.timeScale" />
	/// is zero and keeps track between multiple application launches.
	/// </summary>
	internal static class RealTime
	{
		private const string key = "TimeData";

		private static TimeSpan elapsed;

		private static DateTime systemTime;

		public static TimeSpan Now
		{
			get
			{
				Update();
				return elapsed;
			}
		}

		public static void Save()
		{
			var data = new TimeDto();
			data.SystemTime = systemTime.Ticks;
			data.Elapsed = elapsed.Ticks;
			var serialized = JsonUtility.ToJson(data);
			PlayerPrefs.SetString(key, serialized);
			PlayerPrefs.Save();
		}

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		private static void InitializeBeforeScene()
		{
			systemTime = DateTime.UtcNow;
			elapsed = TimeSpan.Zero;

			var serialized = PlayerPrefs.GetString(key, null);
			if (!string.IsNullOrEmpty(serialized))
			{
				var dto = JsonUtility.FromJson<TimeDto>(serialized);
				systemTime = new DateTime(dto.SystemTime);
				elapsed = new TimeSpan(dto.Elapsed);
			}

			Update();
			Save();
		}

		private static void Update()
		{
			var oldSystemTime = systemTime;
			systemTime = DateTime.UtcNow;
			// Example: readings of 10:00 and then 10:05 add five minutes. Across launches, the
			// saved reading makes the time the app was closed count as well.
			elapsed += systemTime - oldSystemTime;
		}

		[Serializable]
		private struct TimeDto
		{
			public long SystemTime;

			public long Elapsed;
		}
	}
}
