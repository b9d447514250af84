/*
 * Drives the player's trail particles. They take the player color and are emitted at the
 * controller's current speed while it is moving, and at zero speed otherwise.
 */
using UnityEngine;

public class TrailController : MonoBehaviour {

	private ParticleSystem ps;
	private Controller c;

	public void Awake() {
		c = GameObject.FindGameObjectWithTag ("GameController").GetComponent<Controller> ();
		ps = GetComponent<ParticleSystem> ();
		// Draws the trail in the "player" sorting layer at order 1.
		ps.GetComponent<Renderer> ().sortingOrder = 1;
		ps.GetComponent<Renderer> ().sortingLayerName = "player";
		ps.startColor = PlayerColor.color;
	}

	public void Update() {
		if (c.IsMoving) {
			ps.startSpeed = c.GetCurrentSpeed ();
		} 
		else {
			ps.startSpeed = 0;
		}
	}

	public void UpdateColor() {
		// Call this after PlayerColor changes, because Awake sets the color only once.
		ps.startColor = PlayerColor.color;
	}

	// Set particles to sleep mode
	public void RemoveAllParticles() {
		ps.Clear ();
	}

}
