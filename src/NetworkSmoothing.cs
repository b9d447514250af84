/*
 * Moves a remote player's displayed position toward the latest networked position, shifted by the
 * local view's scroll and extrapolated with the received velocity.
 */
using UnityEngine;

public class NetworkSmoothing {

	private const float SMOOTHING_COEFF = 10f;

	private Vector3 realPos = Vector3.zero;
	private Vector3 lastPos;
	private Vector3 velocity;
	private Transform player;

	public NetworkSmoothing(Transform player) {
		this.player = player;
	}

	public void NewGame() {
		realPos = player.position;
	}

	public void Reset() {
		realPos = player.position;
		lastPos = realPos;
		velocity = Vector3.zero;
	}

	public void MoveAway() {
		this.realPos.x -= 30f;
		lastPos = realPos;
		player.position = realPos;
	}

	public void Update(float yoffs) {
		realPos.z = player.localPosition.z;
		realPos.y -= yoffs;
		lastPos = realPos;
		player.Translate(0f, -yoffs, 0f, Space.World);

		// lerp to realPos
		float f = Mathf.Min(1f, Time.deltaTime * SMOOTHING_COEFF);
		// With deltaTime 0.016 each frame closes 0.16 of the gap; at 0.1 seconds or more the
		// factor caps at 1 and the player jumps straight to the target.
		player.position = Vector3.Lerp(player.position, realPos + velocity * Time.deltaTime, f);
	}

	public void SendPosition(PhotonStream stream) {
		stream.SendNext(player.position);
		stream.SendNext((realPos - lastPos) / Time.deltaTime);
	}

	/// <summary>
	/// Subtracting dy moves the received position into the local frame of reference.
	/// </summary>
	public void ReceivePosition(PhotonStream stream, float dy) {
		realPos = (Vector3)stream.ReceiveNext();
		realPos.y -= dy;
		velocity = (Vector3)stream.ReceiveNext();
	}
}
