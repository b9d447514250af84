using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Power-up icon: shown while its time runs, counting TimeLeft down from the given time and hiding
/// itself when it reaches zero. The optional image's fill shows the part of duration left.
/// </summary>
public class CollectibleProgressController : MonoBehaviour {
	public Image progress;

	/// <summary>
	/// The full length of the power-up, kept apart from TimeLeft because a revive or a resumed
	/// item can start with less time left than its duration.
	/// </summary>
	public float duration;

	public float TimeLeft { get; private set; }

	public void ActivateItem(float time, float duration) {
		this.duration = duration;
		TimeLeft = time;
		gameObject.SetActive(true);
		UpdateProgress();
	}

	public void Update() {
		if (0 < TimeLeft) {
			TimeLeft -= Time.deltaTime;
			if (0 >= TimeLeft) {
				TimeLeft = 0;
				gameObject.SetActive(false);
			}
			UpdateProgress();
		}
	}

	public bool ItemActive() {
		return 0 < TimeLeft;
	}

	public void NewGame() {
		TimeLeft = 0;
		gameObject.SetActive(false);
		UpdateProgress();
	}

	private void UpdateProgress() {
		if (null != progress) {
			progress.fillAmount = 0 < duration ? TimeLeft / duration : 0;
		}
	}
}
