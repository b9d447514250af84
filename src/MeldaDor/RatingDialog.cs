using UnityEngine;
using UnityEngine.UI;

namespace MeldaDor
{
	/// <summary>
	/// Component to display a dialog informing the user they can rate the app.
	/// </summary>
	[DisallowMultipleComponent]
	internal sealed class RatingDialog : MonoBehaviour
	{
		[SerializeField]
		private Text titleText = default;

		[SerializeField]
		private Text bodyText = default;

		[SerializeField, Header("Buttons")]
		private Text nowButtonText = default;

		[SerializeField]
		private Text laterButtonText = default;

		[SerializeField]
		private Text noButtonText = default;

		public RatingManager Manager { private get; set; }

		/// <summary>
		/// Sets the never-show flag before opening the store page, so the dialog is not scheduled
		/// again after a rating.
		/// </summary>
		public void RateNow()
		{
			DravodexAnalytics.analytics.LogEvent(
				"Rating", "Rate", "Now", 1L);
			RateNever();  // user has rated already
			Manager.LaunchRatePage();
		}

		/// <summary>
		/// Only hides the dialog; counters and last show time stay, so it can show again after
		/// DaysBetween.
		/// </summary>
		public void RateLater() {
			DravodexAnalytics.analytics.LogEvent(
				"Rating", "Rate", "Later", 0L);
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Manager must already be assigned; RatingManager sets it during play-mode Awake.
		/// </summary>
		public void RateNever()
		{
			DravodexAnalytics.analytics.LogEvent(
				"Rating", "Rate", "Never", 2L);
			Manager.Stop();
			gameObject.SetActive(false);
		}

		/// <summary>
		/// The context menu lets the texts be refreshed from the inspector outside play mode.
		/// </summary>
		[ContextMenu("Update texts")]
		private void Start()
		{
			SetTextSafe(titleText, Texts.RateOurApp);
			SetTextSafe(bodyText, Texts.RateText);
			SetTextSafe(nowButtonText, Texts.RateYes);
			SetTextSafe(laterButtonText, Texts.RateLater);
			SetTextSafe(noButtonText, Texts.RateNo);
		}

		private void SetTextSafe(Text target, string text)
		{
			// Unity overrides the bool conversion, so target is treated as missing if the
			// component was destroyed.
			if (target)
			{
				target.text = text;
			}
		}
	}
}
