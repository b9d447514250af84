/*
 * Pulses the player's aura sprite, tinted with PlayerColor.color. Over each second the scale grows
 * from 1 to maxScale while alpha fades from 1 to 0, and then the cycle restarts.
 */
using UnityEngine;

public class PlayerAuraController : MonoBehaviour {

	private float ctime = 0;
	private Color c;
	
	private float maxScale = 2f;
	private float cscale = 1f;
	private bool up = true;

	private float lt = 1;

	void Awake () {
		c = new Color (PlayerColor.color.r, PlayerColor.color.g, PlayerColor.color.b);
		GetComponent<SpriteRenderer> ().color = c;
	}

	void Update () {
		ctime += Time.deltaTime * lt;

		float a = 1f;
		if (up) {
			// At ctime 0.5 the scale is 1.5 and alpha is 0.5.
			cscale = Mathf.Lerp (1f, maxScale, ctime);
			a = Mathf.Max (0f, Mathf.Min (1f, 1f - ctime));
			if (ctime >= 1f) {
				ctime = 0;
			}
		}
		else {
			cscale = Mathf.Lerp (maxScale, 1f, ctime);
			a = Mathf.Max (0.3f, Mathf.Min (1f, ctime));
			if (ctime >= 1f) {
				up = true;
				ctime = 0;
			}
		}
		transform.localScale = new Vector3 (cscale, cscale, 1f);
		c.a = a;
		GetComponent<SpriteRenderer> ().color = c;
	}

	/// <summary>
	/// Call this after PlayerColor.color changes, because Awake copies the colour only once.
	/// </summary>
	public void UpdateColor() {
		c = new Color (PlayerColor.color.r, PlayerColor.color.g, PlayerColor.color.b);
		GetComponent<SpriteRenderer> ().color = c;
	}
}
