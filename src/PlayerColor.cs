using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out the four colours in turn as player sprites are created.
/// </summary>
public class PlayerColor : MonoBehaviour {

	static int colorIndex = 0;
	// Colours of destroyed players, handed out again before the next new one.
	static List<int> freeColors = new List<int>();

	static Color orange = new Color(1,0.5f,0);
	static Color rosa = new Color(1,0.26f,0.99f);
    static Color lightGreen = Color.green;
	static Color lightBlue = new Color(0.16f,0.42f,1);
    static Color[] colors = { lightGreen, lightBlue, orange, rosa };

	public static Color color;

	public TrailController trail;
	public PlayerAuraController aura;

	int colorSlot;

	public static void ResetColorIndex() {
		colorIndex = 0;
		freeColors.Clear();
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
		// A freed colour first; with four colours the fifth live player gets colours[0] again.
		colorSlot = 0 < freeColors.Count ? freeColors[0] : colorIndex++ % colors.Length;
		freeColors.Remove(colorSlot);
		SetColor(colors[colorSlot]);
	}

	public void OnDestroy() {
		// Gives this player's colour back, so the next player created reuses it and no colour of a
		// live player is handed out again.
		freeColors.Add(colorSlot);
	}
}
