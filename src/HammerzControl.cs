/*
 * Drives five hammer pairs with the open-slow, close-fast motion of a single pair. Here each pair
 * opens out to four half-widths, and pair i starts only after i times a delay fraction of a time
 * scale taken from the first pair. All ten hammer fields must be assigned, since InitHammerz reads
 * every entry's sprite. Awake, Start and OnEnable each request a reset. The next Update performs
 * it before moving anything, so each enable restarts the stagger from time zero.
 */
using UnityEngine;


public class HammerzControl : MonoBehaviour {
	// Controls up to 5 hammers
	public GameObject leftHammer_1, rightHammer_1;
	public GameObject leftHammer_2, rightHammer_2;
	public GameObject leftHammer_3, rightHammer_3;
	public GameObject leftHammer_4, rightHammer_4;
	public GameObject leftHammer_5, rightHammer_5;

	/// <summary>
	/// Parallel arrays indexed by pair: entry i of each array belongs to leftHammer_(i+1) and
	/// rightHammer_(i+1).
	/// </summary>
	private GameObject[] leftHammerz;
	private GameObject[] rightHammerz;
	private bool[] isOpening;
	private float[] leftExtents, rightExtents;
	private Vector3[] leftPos, rightPos;
	/// <summary>
	/// Seconds since the last reset; the stagger start times are measured against it.
	/// </summary>
	private float ctime = 0f;

	private float openSpeed = 1f;
	private float closeSpeed = 10f;
	private float delay = .2f; // time in seconds
	/// <summary>
	/// Open limit as a multiple of a hammer's scaled half-width; the closed position is one
	/// half-width.
	/// </summary>
	private float openFactor = 4f;
	private bool mustResetAllHammerz = true;

	public void Awake () {
		InitHammerz();
		mustResetAllHammerz = true;
	}

	private void InitHammerz() {
		leftHammerz = new GameObject[] { leftHammer_1, leftHammer_2, leftHammer_3, leftHammer_4, leftHammer_5};
		rightHammerz = new GameObject[] { rightHammer_1, rightHammer_2, rightHammer_3, rightHammer_4, rightHammer_5};
		isOpening = new bool[leftHammerz.Length];
		for(int i=0 ; i < isOpening.Length ; i++) {
			isOpening[i] = true;
		}
		leftPos = new Vector3[leftHammerz.Length];
		rightPos = new Vector3[rightHammerz.Length];
		leftExtents = new float[leftHammerz.Length];
		rightExtents = new float[rightHammerz.Length];
		for(int i=0 ; i < leftHammerz.Length ; i++) {
			InitHammer(i);
		}
	}

	private void InitHammer(int i) {
		leftPos[i] = Vector3.zero;
		rightPos[i] = Vector3.zero;
		Sprite spriteLeft = leftHammerz[i].GetComponent<SpriteRenderer>().sprite;
		leftExtents[i] = spriteLeft.bounds.extents.x * leftHammerz[i].transform.localScale.x;
		Sprite spriteRight = rightHammerz[i].GetComponent<SpriteRenderer>().sprite;
		rightExtents[i] = spriteRight.bounds.extents.x * rightHammerz[i].transform.localScale.x;

		// Only x is overwritten, so each hammer keeps the y and z it has in the scene.
		leftPos[i] = leftHammerz[i].transform.localPosition;
		leftPos[i].x = -leftExtents[i];
		leftHammerz[i].transform.localPosition = leftPos[i];
		
		rightPos[i] = rightHammerz[i].transform.localPosition;
		rightPos[i].x = rightExtents[i];
		rightHammerz[i].transform.localPosition = rightPos[i];
	}

	private void ResetAllHammerz() {
		ctime = 0f;
		for(int i=0 ; i < leftHammerz.Length ; i++) {
			isOpening[i] = true;
			leftPos[i].x = -leftExtents[i];
			rightPos[i].x = rightExtents[i];
			leftHammerz[i].transform.localPosition = leftPos[i];
			rightHammerz[i].transform.localPosition = rightPos[i];
		}
	}

	public void OnEnable() {
		mustResetAllHammerz = true;
	}

	public void Start() {
		mustResetAllHammerz = true;
	}

	public void Update () {
		if(mustResetAllHammerz) {
			mustResetAllHammerz = false;
			ResetAllHammerz();
		}

		// Time scale for the stagger: the first left hammer's open limit divided by the open
		// speed. For example, a half-width of 0.5 gives 2 s, so with delay 0.2 pair i starts at
		// 0.4·i seconds.
		float totalTime = leftExtents[0] * openFactor / openSpeed;
		float oldCTime = ctime;
		ctime += Time.deltaTime;
		for(int i=0 ; i < leftHammerz.Length ; i++) {
			float timeToStart = delay * totalTime * i;
			if(ctime > timeToStart) {
				// In the frame that crosses a pair's start time, the pair moves only by the part
				// of the frame after that time. For example, with a start of 0.4 s and ctime going
				// from 0.38 to 0.41, dt is 0.01 instead of 0.03.
				float dt = oldCTime < timeToStart ? ctime - timeToStart : Time.deltaTime;
				UpdateHammer(i, dt);
			}
		}
	}

	/// <summary>
	/// Same two-phase step as a single pair but with the given dt; either hammer of pair i reaching
	/// its limit flips isOpening[i].
	/// </summary>
	private void UpdateHammer(int i, float dt) {
		if(isOpening[i]) {
			float speed = openSpeed * dt;
			if(leftPos[i].x - speed < -leftExtents[i]*openFactor) {
				isOpening[i] = false;
				leftPos[i].x = -leftExtents[i]*openFactor;
			} else {
				leftPos[i].x -= speed;
			}
			leftHammerz[i].transform.localPosition = leftPos[i];
			if(rightPos[i].x + speed > rightExtents[i]*openFactor) {
				isOpening[i] = false;
				rightPos[i].x = rightExtents[i]*openFactor;
			} else {
				rightPos[i].x += speed;
			}
			rightHammerz[i].transform.localPosition = rightPos[i];
		}
		else {
			float speed = closeSpeed * dt;
			if(leftPos[i].x + speed > -leftExtents[i]) {
				isOpening[i] = true;
				leftPos[i].x = -leftExtents[i];
			} else {
				leftPos[i].x += speed;
			}
			leftHammerz[i].transform.localPosition = leftPos[i];
			if(rightPos[i].x - speed < rightExtents[i]) {
				isOpening[i] = true;
				rightPos[i].x = rightExtents[i];
			} else {
				rightPos[i].x -= speed;
			}
			rightHammerz[i].transform.localPosition = rightPos[i];
		}
	}
}
