/*
 * Detects pickup by distance. Each frame it compares the player's 2D distance with the radius of
 * the sprite's scaled half-diagonal, and reports to its CollectibleController when the player is
 * inside.
 */
using UnityEngine;

public class CollectibleColorPerPixelDetection: MonoBehaviour {
	private Sprite sprite;
	private CollectibleController cc;
	private float scale = -1;
	private float r = -1;

	public CollectibleColorPerPixelDetection() {
	}

	public void Awake() {
		sprite = GetComponent<SpriteRenderer>().sprite;
	}

	public void Update() {
		if (CheckNoPlayer()) {
			return;
		}
		// A value of -1 marks the radius as not yet measured. The radius is also rebuilt whenever
		// the x scale changes.
		if (scale == -1 || transform.localScale.x != scale) {
			Init();
		}
		if (CalcDist() < r) {
            Collect();
        }
	}

	private void Init() {
		this.scale = transform.localScale.x;
		float w = sprite.bounds.extents.x * transform.localScale.x;
		float h = sprite.bounds.extents.y * transform.localScale.y;
		// Example: extents of 0.5 by 0.5 at scale 2 give w = h = 1, so r ≈ 1.41.
		r = Mathf.Sqrt(w * w + h * h);
	}

	private float CalcDist() {
		Vector2 p1 = (Vector2)Controller.c.playerController.transform.position;
		Vector2 p2 = (Vector2)transform.position;
		return (p1 - p2).magnitude;
	}

	private void Collect() {
		cc.ItemCollected();
	}

	private bool CheckNoPlayer() {
		return null == Controller.c.playerController;
	}

	public void SetCollectableController(CollectibleController cc) {
		this.cc = cc;
	}
}
