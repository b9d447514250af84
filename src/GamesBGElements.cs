using UnityEngine;

/// <summary>
/// The main menu's moving background: its GameBGElement children, spread evenly across the screen
/// width, are started once with InitNew on the first Show and then drift on their own.
/// </summary>
public class GamesBGElements : MonoBehaviour {
	public int tiles = 3;
	public float scale = 0.4f;

	private bool isInitialized;

	public void Show() {
		gameObject.SetActive(true);
		if (!isInitialized) {
			isInitialized = true;
			InitElements();
		}
	}

	public void Hide() {
		gameObject.SetActive(false);
	}

	private void InitElements() {
		// Half the visible width in world units; element i sits in the middle of the i-th of n
		// equal columns.
		float w = Camera.main.orthographicSize * ((float)Screen.width / (float)Screen.height);
		int n = transform.childCount;
		for (int i = 0; i < n; i++) {
			GameBGElement e = transform.GetChild(i).GetComponent<GameBGElement>();
			if (null != e) {
				e.InitNew(tiles, scale, -w + (i + 0.5f) * 2f * w / n);
			}
		}
	}
}
