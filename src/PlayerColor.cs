using UnityEngine;

/// <summary>
/// Hands out the four colours in turn as player sprites are created.
/// </summary>
public class PlayerColor : MonoBehaviour {

	static int colorIndex = 0;

	static Color orange = new Color(1,0.5f,0);
	static Color rosa = new Color(1,0.26f,0.99f);
    static Color lightGreen = Color.green;
	static Color lightBlue = new Color(0.16f,0.42f,1);
    static Color[] colors = { lightGreen, lightBlue, orange, rosa };

	public static Color color;

	public TrailController trail;
	public PlayerAuraController aura;

	public static void ResetColorIndex() {
		colorIndex = 0;
	}

	public void SetColor(Color c) {
		color = c;
		GetComponent<SpriteRenderer>().color = color;
	}

	public void UpdateAuraAndTrail() {
		trail.gameObject.SetActive (true);
		trail.UpdateColor ();

		aura.gameObject.SetActive (true);
		aura.UpdateColor ();
	}

	public void Awake() {
		// With four colours the fifth player gets colours[0] again.
		SetColor(colors[colorIndex++ % colors.Length]);
	}

	public void OnDestroy() {
		// Steps the index back so the next player created reuses a colour. It wraps from 0 to 3
		// instead of going negative.
		colorIndex = colorIndex == 0 ? colors.Length - 1 : colorIndex - 1;
	}
}
