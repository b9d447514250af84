using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the daily challenge's progress for a few seconds: the letters of today's word in a row
/// centred on this object, each marked yes when collected and no when not.
/// </summary>
public class DCProgressController : MonoBehaviour {
	public float showTime = 3f;
	public float spacing = 1f;

	private List<GameObject> chars = new List<GameObject>();

	/// <summary>
	/// A second call while the letters are shown replaces them and starts the time again.
	/// </summary>
	public void ShowProgress() {
		CancelInvoke("HideProgress");
		HideProgress();

		CharsConroller cc = Controller.c.GetCharsController();
		Cache cache = Controller.c.GetCache();
		char[] word = cc.GetWord().ToCharArray();
		bool isCompleted = cc.IsDailyChallengeCompletedForToday();
		for (int i = 0; i < word.Length; i++) {
			GameObject charObject = cache.GetObject("PROG_CHAR");
			charObject.transform.position = transform.position + new Vector3((i - (word.Length - 1) / 2f) * spacing, 0f, 0f);
			CollectibleCharactersController ccc = charObject.GetComponent<CollectibleCharactersController>();
			ccc.SetText(word[i].ToString());
			ccc.SetYesOrNo(isCompleted || i < cc.nextChar);
			chars.Add(charObject);
		}
		Invoke("HideProgress", showTime);
	}

	/// <summary>
	/// A hidden object runs no Invoke, so the letters go back to the cache here too.
	/// </summary>
	public void OnDisable() {
		CancelInvoke("HideProgress");
		HideProgress();
	}

	private void HideProgress() {
		for (int i = 0; i < chars.Count; i++) {
			Controller.c.GetCache().PutObject(chars[i]);
		}
		chars.Clear();
	}
}
