/*
 * Swings the object about z between -35 and 35 degrees, reversing at each whole second of
 * GameTime.TotalTime, so all pendulums share one phase. The -28 degree rotation from Awake holds
 * only until the first Update.
 */
using UnityEngine;

public class Pendulum : MonoBehaviour {
	private Quaternion cq;
	private Quaternion startRot = Quaternion.Euler(0f, 0f, -35f);
	private Quaternion endRot = Quaternion.Euler(0f, 0f, 35f);
	private	Quaternion initialRot = Quaternion.Euler(0f, 0f, -28f);
	private float period = 1f;
	
	public void Awake() {
		transform.localRotation = initialRot;
		cq = transform.localRotation;
	}

	public void Update () {
		int count = (int)(GameTime.TotalTime / period);
		bool increment = (0 == count % 2);
		float yoff = GameTime.TotalTime - count * period;
		if(increment) {
			cq = Quaternion.Lerp(startRot, endRot, yoff);
		} else {
			cq = Quaternion.Lerp(endRot, startRot, yoff);
		}
		transform.rotation = cq;
	}
}
