/*
 * Animates a pair of hammers that open slowly and snap shut, over and over. Each hammer's x moves
 * between one and two of its scaled half-widths from the parent's centre, left going negative and
 * right positive. Opening runs at 1 unit per second and closing at 10. Awake puts both hammers in
 * the closed position, and Update moves them by frame time.
 */
using UnityEngine;

public class HammerControl : MonoBehaviour {
	public GameObject leftHammer, rightHammer;
	private float leftExtents, rightExtents;
	private float openSpeed = 1f;
	private float closeSpeed = 10f;
	private bool isOpening = true;
	private Vector3 leftPos = Vector3.zero, rightPos = Vector3.zero;

	void Awake () {
		Sprite spriteLeft = leftHammer.GetComponent<SpriteRenderer>().sprite;
		leftExtents = spriteLeft.bounds.extents.x * leftHammer.transform.localScale.x;
		Sprite spriteRight = rightHammer.GetComponent<SpriteRenderer>().sprite;
		rightExtents = spriteRight.bounds.extents.x * rightHammer.transform.localScale.x;

		leftPos = leftHammer.transform.localPosition;
		leftPos.x = -leftExtents;
		leftHammer.transform.localPosition = leftPos;

		rightPos = rightHammer.transform.localPosition;
		rightPos.x = rightExtents;
		rightHammer.transform.localPosition = rightPos;
	}

	void Update () {
		// Either hammer reaching its limit flips the phase for both. For example, a left
		// half-width of 0.5 reaches 1.0 after 0.5 s, while a right half-width of 0.8 has only
		// reached 1.3 of 1.6. The closing phase then starts from there.
		if(isOpening) {
			float speed = openSpeed * Time.deltaTime;
			if(leftPos.x - speed < -leftExtents*2f) {
				isOpening = false;
				leftPos.x = -leftExtents*2f;
			} else {
				leftPos.x -= speed;
			}
			leftHammer.transform.localPosition = leftPos;
			if(rightPos.x + speed > rightExtents*2f) {
				isOpening = false;
				rightPos.x = rightExtents*2f;
			} else {
				rightPos.x += speed;
			}
			rightHammer.transform.localPosition = rightPos;
		}
		else {
			float speed = closeSpeed * Time.deltaTime;
			if(leftPos.x + speed > -leftExtents) {
				isOpening = true;
				leftPos.x = -leftExtents;
			} else {
				leftPos.x += speed;
			}
			leftHammer.transform.localPosition = leftPos;
			if(rightPos.x - speed < rightExtents) {
				isOpening = true;
				rightPos.x = rightExtents;
			} else {
				rightPos.x -= speed;
			}
			rightHammer.transform.localPosition = rightPos;
		}
	}
}
