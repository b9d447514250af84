/*
 * Moves a player through a queue of relay points, one step per Update call: the player is Lerped
 * toward the point at the head of the queue, and that point is dequeued once it is less than 0.001
 * units away. While Controller.c.IsMoving is true, the player also shifts down by
 * Controller.c.GetDS() each frame. That flag turns off once the tile passed to Start has a y of -1
 * or below. Each reached point fires RelayPointReachedCallback; a final-destination point also
 * adjusts music, notifies through the player, may show an ad and saves stats.
 */
using UnityEngine;
using System.Collections.Generic;

public class Autopilot {
	public delegate void FinalDestinationReached();
	public FinalDestinationReached FinalDestinationReachedCallback;
	public delegate void RelayPointReachedDelegate(RelayPoint rp);
	public RelayPointReachedDelegate RelayPointReachedCallback;
	
	private PlayerController player;
	
	private Queue<RelayPoint> relayPoints = new Queue<RelayPoint>();

	private Transform autopilotTile;

	public Autopilot(PlayerController player){
		this.player = player;
		speed = 2;
		isOn = false;
	}

	public float speed { get; set; }

	public bool isOn { get; set; }

	public void NewGame(){
		isOn = false;
		ClearAllRelayPoints();
	}
	
	/// <summary>
	/// With an empty queue the player only follows the scroll, or is paused once scrolling has
	/// stopped; a dead player with queued points is not moved at all.
	/// </summary>
	public void Update(){
		if (relayPoints.Count == 0) {
			if (Controller.c.IsMoving) {
				Vector3 pos = player.transform.position;
				pos.y -= Controller.c.GetDS ();
				player.transform.position = pos;
				if (null != autopilotTile) {
					Controller.c.IsMoving = autopilotTile.position.y > -1;
				}
			} else {
				player.Pause();	
			}
		}
		else if (!player.isPlayerDeath) {
			player.isMoving = true;
			if (null != autopilotTile) {
				Controller.c.IsMoving = autopilotTile.position.y > -1;
			}
			MoveTowardNextRelayPoint();
			UpdateNextRelayPoint();
		}
	}
	
	private void MoveTowardNextRelayPoint(){
		RelayPoint relay = relayPoints.Peek();
		Vector3 target = new Vector3(relay.transform.position.x, relay.transform.position.y, player.transform.position.z);
		float distance = (player.transform.position - target).magnitude;
		// time is the seconds left at the current speed; for example, a distance of 4 at speed 2
		// gives 2 s, so a 0.02 s frame Lerps 1% of the remaining gap.
		float time = distance / speed;
		Vector3 position = player.transform.position;
		if (Controller.c.IsMoving) {
			position.y -= Controller.c.GetDS();
		}
		// Snapping keeps the Lerp fraction at or below 1 and places the player exactly on the
		// target, so UpdateNextRelayPoint's threshold is met.
		if(time < Time.deltaTime){
			position = target;
		}
		else{
			position = Vector3.Lerp(position, target, Time.deltaTime / time);
		}	
		player.transform.position = position;
	}

	private void UpdateNextRelayPoint(){
		RelayPoint relay = relayPoints.Peek();
		Vector3 target = new Vector3(relay.transform.position.x, relay.transform.position.y, player.transform.position.z);
		if(0.001f > (player.transform.position - target).magnitude)
			RelayPointReached(relayPoints.Dequeue());
	}

	private void RelayPointReached(RelayPoint rp){
		if(RelayPointReachedCallback != null)
			RelayPointReachedCallback(rp);
		if(rp.isFinalDestination)
			FinalDestinationRelayPointReached();
	}

	private void FinalDestinationRelayPointReached(){
		if (player.photonView.isMine)
			AudioController.ac.SetMusicVolumeToGameOverLevel();
		player.SendFinalDestinationReached();
		if(FinalDestinationReachedCallback != null && player.photonView.isMine){
			FinalDestinationReachedCallback();
		}

		if (Random.value < 0.333f) {
			Debug.Log("Call show ad in autopilot!");
			Ads.ads.ShowAd();
		}
		GameStats.gs.SaveAll();
		MeldaDor.RatingManager.rm.IncrementCustomEventCount();
	}

	public void Start(Transform autopilotTile){
		isOn = true;
		Controller.c.IsMoving = false;
		player.isMoving = false;
		this.autopilotTile = autopilotTile;
	}

	public void AddRelayPoint(RelayPoint point){
		relayPoints.Enqueue(point);
	}

	public void ClearAllRelayPoints(){
		relayPoints.Clear();
	}

	public bool hasMoreRelayPoints(){
		return 0 < relayPoints.Count;
	}
}
