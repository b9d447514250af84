/*
 * Spins the object about z at rotationSpeed times extraFactor degrees per second of
 * GameTime.TotalTime. The angle is computed from total time rather than accumulated.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {
	public bool rotateLeft = true;
	public float extraFactor = 1f;
	public float rotationSpeed = 35f;
	private Vector3 angles = Vector3.zero;

	public void Awake() {
		transform.rotation = Quaternion.identity;
	}

	public void Update () {
		angles.z = (rotateLeft ? 1f : -1f) * rotationSpeed * extraFactor * GameTime.TotalTime;
		transform.eulerAngles = angles;
	}
}
