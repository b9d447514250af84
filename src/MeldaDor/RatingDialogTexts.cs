/*
 * Asset, creatable from the editor menu, that holds the five rating-dialog strings. Each string is
 * set in the inspector and exposed read-only through a matching property.
 */
using UnityEngine;

namespace MeldaDor
{
	/// <summary>Container of texts displayed by the rating dialog.</summary>
	[CreateAssetMenu]
	internal sealed class RatingDialogTexts : ScriptableObject
	{
		[SerializeField]
		private string title = default;

		/// <summary>
		/// Multiline gives the body a multi-line text box in the inspector.
		/// </summary>
		[SerializeField, Multiline]
		private string body = default;

		[SerializeField, Header("Buttons")]
		private string now = default;

		[SerializeField]
		private string later = default;

		[SerializeField]
		private string no = default;

		public string Body => body;

		public string Later => later;

		public string No => no;

		public string Now => now;

		public string Title => title;
	}
}
