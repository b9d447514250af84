using System;
using UnityEngine;

namespace MeldaDor
{
	/// <summary>
	/// <para>
	/// Component to facilitate app rating (review, feedback), useful for Android and iOS.
	/// </para>
	/// <para>
	/// Uses various conditions before showing a modal dialog informing the player the app can
	/// be rated. The conditions are
	/// </para>
	/// <list type="bullet">
	///   <item>
	///     The player hasn't selected "No" from the dialog.
	///   </item>
	///   <item>
	///     Time since first gameplay reached.
	///   </item>
	///   <item>
	///     Game launches.
	///   </item>
	///   <item>
	///     Custom (e.g. in-game) events.
	///   </item>
	/// </list>
	/// </summary>
	/// <remarks>
	/// This class is the top-level application component. Allows high-level access to external
	/// configuration parameters.
	/// </remarks>
	[DisallowMultipleComponent]
	[ExecuteInEditMode]  // for DontDestroyOnLoad
	internal sealed class RatingManager : MonoBehaviour
	{
		/// <summary>
		/// Scheduler thresholds. Days and launches must be exceeded, while custom events need only
		/// be reached. E.g. GameLaunchesBefore = 3 first allows a show on the 4th launch.
		/// </summary>
		[Serializable]
		public class Configuration
		{
			[Tooltip("Days before first show.")]
			public float DaysBefore;

			[Tooltip("Game launches before first show.")]
			public int GameLaunchesBefore;

			[Tooltip("Custom event count before first show.")]
			public int CustomEventsBefore;

			[Tooltip("Days between shows."), Space]
			public float DaysBetween;

			[Tooltip("Custom events between shows.")]
			public float CustomEventsBetween;

			[Tooltip("Show after each event when other criteria are met; in other words, like CustomEventsBetween=1."), Header("Debug")]
			public bool ShowAfterEachEvent;

			[System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
			public void AssertSelf()
			{
			}
		}

		/// <summary>
		/// When set to true the app will not show dialog, even if the conditions are met. This
		/// value is used via <see cref="PlayerPrefs" />, meaning its value is reused in future
		/// application launches.
		/// </summary>
		private const string neverShowKey = "RatingManager.NeverShow";
		/// <summary>
		/// The last RatingManager to run Awake, including in edit mode.
		/// </summary>
		public static RatingManager rm;

		/// <summary>
		/// URL obtained from the app store when Android is the build target.
		/// </summary>
		[SerializeField]
		private string androidUrl = default;

		/// <summary>
		/// URL obtained from the app store when iOS is the build target.
		/// </summary>
		[SerializeField]
		private string iosUrl = default;

		/// <summary>
		/// Default URL used when the build configuration is neither Android nor iOS.
		/// </summary>
		[Tooltip("Default URL used when the build configuration is neither Android nor iOS.")]
		[SerializeField]
		private string fallbackUrl = default;

		/// <summary>
		/// If true, UnityEngine.DontDestroyOnLoad() is called in Awake() for the manager and
		/// the dialog UI.
		/// </summary>
		[Tooltip(
			"If true, UnityEngine.DontDestroyOnLoad() is called in Awake() for Manager and UI.")]
		[SerializeField]
		private bool dontDestroyOnLoad = default;

		/// <summary>
		/// All fields of the class, serialized for convenience.
		/// </summary>
		[SerializeField]
		private Configuration configuration = default;

		/// <summary>
		/// Modal to be shown if all conditions are met. <see cref="RatingManager.Stop" /> is
		/// called if the user selects "Never", and "Rate" button opens the rating page.
		/// </summary>
		[SerializeField]
		private RatingDialog dialogUI = default;

		/// <summary>
		/// Interface for time comparisons, contains serialized fields.
		/// </summary>
		private RatingScheduler scheduler;
		
		[ContextMenu("Increment custom event count")]
		public void IncrementCustomEventCount()
		{
			// Returns before touching scheduler, because AwakeRuntime does not create it once
			// never-show is set.
			if (Convert.ToBoolean(PlayerPrefs.GetInt(neverShowKey)))
			{
				return;
			}

			scheduler.IncrementCustomEventCount();
		}

		/// <summary>
		/// Stop tracking and scheduling events; saves state as "do not show".
		/// </summary>
		public void Stop()
		{
			// Cancels pending Invoke calls on this component.
			CancelInvoke();
			// Stored as int 1 because PlayerPrefs has no bool; a missing key reads as 0, meaning
			// show allowed.
			PlayerPrefs.SetInt(neverShowKey, Convert.ToInt32(true));
		}

		/// <summary>Open the application rating web page at our URL.</summary>
		public void LaunchRatePage()
		{
#if UNITY_ANDROID
			Application.OpenURL(androidUrl);
#elif UNITY_IOS
			Application.OpenURL(iosUrl);
#else
			Application.OpenURL(fallbackUrl);
#endif
		}

		private void Awake()
		{
			rm = this;
			// ExecuteInEditMode makes Awake run in the editor too; runtime setup happens only in
			// play mode.
			if (Application.isPlaying)
			{
				AwakeRuntime();
			}
		}

		private void AwakeRuntime()
		{
			// With never-show set, no scheduler is created and the dialog is left as it is in the
			// scene.
			if (Convert.ToBoolean(PlayerPrefs.GetInt(neverShowKey)))
			{
				return;
			}

			if (dontDestroyOnLoad)
			{
				// DontDestroyOnLoad acts on the whole GameObject and only works for root objects.
				DontDestroyOnLoad(this);
				DontDestroyOnLoad(dialogUI);
			}

			// The scheduler shows the dialog only through this callback.
			scheduler = new RatingScheduler(configuration, () => dialogUI.gameObject.SetActive(true));
			dialogUI.Manager = this;
			dialogUI.gameObject.SetActive(false);  // rating dialog should be opt-in
		}

		[ContextMenu("Reset PlayerPrefs values")]
		private void ResetPlayerPrefsState()
		{
			// Clears never-show and the scheduler counters; the elapsed time kept by RealTime is
			// left in place.
			PlayerPrefs.DeleteKey(neverShowKey);
			RatingScheduler.DeletePlayerPrefsState();
		}
	}
}
