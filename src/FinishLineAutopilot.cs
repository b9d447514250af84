/*
 * Hands the local player to the autopilot once the player enters this finish sprite's vertical
 * band. It then queues the relay points and reports the finish distance and finish position points
 * to Controller. While enabled, it also moves dummy players of finished players onto their finish
 * position points. This happens on enable and whenever DummyPlayers reports a new dummy. Disabling
 * removes all dummies.
 */
using UnityEngine;
public class FinishLineAutopilot : MonoBehaviour {
	private Sprite sprite;
	public RelayPoint[] relayPoints;
	public RelayPoint[] finishPositionPoints;
	[SerializeField] TileProp tileProp;
	private bool robotNotFinished = true;

	public void Awake() {
		sprite = GetComponent<SpriteRenderer>().sprite;
	}

	public void Update() {
		if(CheckNoPlayer()) return;
		// Autopilot always checks for everyone else (after he reached the finish line) but the remote robot
 		if(Controller.c.playerController.autopilot.isOn && !(MultiplayerManager.mm.isRobot && robotNotFinished)) return;
		
		float extents = sprite.bounds.extents.y * transform.localScale.y;
		Vector2 pos = new Vector2(Controller.c.playerController.transform.position.x, Controller.c.playerController.transform.position.y);
		// The band starts at this object's y and spans twice the scaled half-height upward; the
		// player's x is not checked.
		if(transform.position.y < pos.y && transform.position.y + (extents*2) > pos.y) {
			robotNotFinished = false;
			StartAutoPilot();
		}
	}

	public void OnEnable() {
		robotNotFinished = true;
		// As a start
		DummyPlayers dp = FindObjectOfType<DummyPlayers>();
		// Assigning rather than adding the delegate replaces any handler set earlier.
		dp.DummyPlayerAddedCallback = new DummyPlayers.DummyPlayerAdded(PlayerReachedTheFinalDestination);
		PlayerReachedTheFinalDestination();
	}

	public void PlayerReachedTheFinalDestination() {
		DummyPlayers dp = FindObjectOfType<DummyPlayers>();
		MultiplayerManager mm = FindObjectOfType<MultiplayerManager>();
		if(null == mm) return;
		foreach(PlayerPosition pp in mm.finishedPlayers) {
			if(dp.HasPlayer(pp.Id)) {
				GameObject player = dp.GetPlayer(pp.Id);
				// pp.Position indexes finishPositionPoints directly, so the array needs an entry
				// for every finishing position. Each dummy sits on its point at zero local offset.
				player.transform.parent = finishPositionPoints[pp.Position].transform;
				player.transform.localPosition = Vector3.zero;
				player.gameObject.SetActive(true);
			}
		}
	}

	public void OnDisable() {
		DummyPlayers dp = FindObjectOfType<DummyPlayers>();
		if(null != dp) {
			dp.RemoveAllDummyPlayers();
		}
	}

	private void StartAutoPilot() {
		// Earlier relay points are dropped before this line's points are added, in array order.
		Controller.c.playerController.autopilot.ClearAllRelayPoints();
		Controller.c.playerController.StartAutoPilot(transform);
		foreach(RelayPoint rp in relayPoints) {
			Controller.c.playerController.autopilot.AddRelayPoint(rp);
		}
		Controller.c.FinishLineReached(tileProp.StartsAtDistance, finishPositionPoints);
	}

	private bool CheckNoPlayer() {
		return null == Controller.c.playerController;
	}
}
