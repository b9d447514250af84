/*
 * Tints this sprite once, on Awake, with the shared static color.
 */
using UnityEngine;

public class LineColor : MonoBehaviour {
	public static Color color = new Color(1f, 1f, 1f);

	void Awake() {
		GetComponent<SpriteRenderer>().color = color;
	}
}
