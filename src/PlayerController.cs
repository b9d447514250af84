/*
 * Drives one networked player. The local owner steers by touch or autopilot and scrolls the level,
 * while remote copies are placed through NetworkSmoothing relative to the local player's distance.
 * State changes such as dying, resurrecting, new player data or reaching the final destination are
 * queued and sent one per Photon serialization tick. When the queue is empty the last event is
 * resent, so Alive or Dead doubles as a continuous position stream. Receivers mirror each event,
 * update the progress marker taken from GameProgressController and notify an optional PlayerData
 * callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlayerController : Photon.MonoBehaviour {
	private enum PlayerEvent {
		Alive,
		Dying,
		Dead,
		Resurrecting,
		PlayerData,
		FinalDestinationReached,
		FinalDestination };

	public delegate void PlayerDataUpdated(PlayerData playerData);

	/// <summary>
	/// Largest fraction added to or taken from the base speed factor of 1, which gives factors from
	/// 0.6 to 1.4.
	/// </summary>
	public const float MAX_SPEED_BOOST = 0.4f;

	public PlayerData playerData { get; private set; }
	public Autopilot autopilot { get; private set; }
	public bool isPlayerDeath { get; private set; }	
	public float SpeedFactor{ get; set;}

	[SerializeField]
	private GameObject myPlayer;

	public PlayerDataUpdated playerDataUpdatedCallback;
	
	/// <summary>
	/// Pending events for SendNextEvent: each tick takes one, and lastEvent keeps the last one
	/// sent.
	/// </summary>
	private Queue<PlayerEvent> eventQueue = new Queue<PlayerEvent>();

	public Vector3 initialPosition = new Vector3 (0,1.85f,-1);
	/// <summary>
	/// Starts as Alive, so an owner with nothing queued streams Alive messages. FinalDestination
	/// has no send case, so once it is the last event nothing more is written.
	/// </summary>
	private PlayerEvent lastEvent;

	private float playerRadius = 0.4f;

	public GameObject deadImage;
	public GameObject trail;
	public GameObject aura;
	public GameObject playerTextureObject;

	private float maxY;
	private float minY;
	
	/// <summary>
	/// Controller distance from the previous frame, which MoveEnemyPlayer uses to work out this
	/// frame's scroll.
	/// </summary>
	private float oldDistance;

	public bool isPositionNotInitialized = false;

	private GameProgressPlayer gameProgressPlayer;
	private NetworkSmoothing networkSmoothing;

    public bool isMoving { get; set; }

	public float timeOut = 5;

	public bool IsMovingEnabled { get; private set; }

	public void Awake() {
		autopilot = new Autopilot (this);
		networkSmoothing = new NetworkSmoothing (transform);

		// Only the owned instance registers with Controller and shares the saved PlayerData.
		// Remote copies start with an empty PlayerData that ReceivePlayerData fills later.
		if (photonView.isMine) {
			Controller.c.playerController = this;
			Controller.c.IsDialogVisible = false;
			playerData = DataHolder.dh.playerData;
		}
		else {
			playerData = new PlayerData ();
		}

		InitProgressPlayer ();

		// Vertical touch limits in screen pixels; on a 1000-pixel-high screen they are 100 and
		// 920.
		minY = Screen.height * 0.1f;
		maxY = Screen.height * 0.92f;

		deadImage.SetActive (false);
	}

	public void ShowMyPlayer() {
		myPlayer.SetActive (true);
	}
	
	public void InitProgressPlayer() {
		gameProgressPlayer = GameProgressController.gpc.GetNextPlayer ();
	}

	public void Start() {
		// Copies the player's sprite colour and nickname onto the progress marker that was taken
		// in Awake.
		gameProgressPlayer.SetColor (playerTextureObject.GetComponent<SpriteRenderer>().color);
		gameProgressPlayer.SetName (playerData.nickname);
	}

	public void OnDestroy() {
		GameProgressController.gpc.ReturnPlayer (gameProgressPlayer);
	}

	public bool IsAtFinalDestination() {
		return lastEvent == PlayerEvent.FinalDestination;
	}

	public void EnableMoving() {
		AudioController.ac.SetMusicVolumeToPlayLevel ();
		IsMovingEnabled = true;
	}

	public void DisableMoving() {
		IsMovingEnabled = false;
	}

	public void Update() {
		// MovePlayer must run before UpdateDistance, so that MoveEnemyPlayer still sees the
		// previous frame's distance in oldDistance.
		MovePlayer ();
		UpdateDistance ();
		UpdateSounds ();
		UpdateAura ();
	}

	private void UpdateSounds() {
		if (photonView.isMine && isMoving) {
			UpdatePleaseHoldTheLineSound ();
		}
	}

	private void MovePlayer() {
		if(photonView.isMine) {
			MoveMyPlayer();
		}
		else {
			MoveEnemyPlayer();
		}
	}

	private void UpdateDistance() {
		oldDistance = Controller.c.GetDistance ();
	}

	private void UpdateAura() {
		aura.SetActive (!isMoving);
	}

	private void MoveEnemyPlayer() {
		// Distance the local view scrolled since the last frame; remote players are shifted down
		// by it so they stay in place relative to the track.
		float min_dy = Controller.c.GetDistance() - oldDistance;
		networkSmoothing.Update (min_dy);
	}

	private void MoveMyPlayer() {
		if(autopilot.isOn) {
			autopilot.Update();
		}
		else {
			UpdateManualDrive();
		}

		gameProgressPlayer.SetProgress (Controller.c.GetProgress());
	}

	public void SendFinalDestinationReached() {
		// After one FinalDestinationReached message, FinalDestination becomes lastEvent, which
		// writes nothing and makes IsAtFinalDestination return true.
		eventQueue.Enqueue (PlayerEvent.FinalDestinationReached);
		eventQueue.Enqueue (PlayerEvent.FinalDestination);
	}

	private void UpdateManualDrive() {
		// A press within playerRadius (0.4 world units) of the player starts moving; a press
		// anywhere else, or any release, pauses.
		if(canMove() && Input.GetMouseButtonDown(0)) {
			Vector3 touchPointInWorldPoint = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
			touchPointInWorldPoint.z = transform.position.z;
			float distanceFromTouchToPlayer = Vector3.Distance(touchPointInWorldPoint, transform.position);
			if(distanceFromTouchToPlayer < playerRadius) {
				Continue();
			} 
			else {
				Pause();
			}
		}
		else if(Input.GetMouseButtonUp(0)) {
			Pause();
		}

		if(isMoving) {
			if(Controller.c.GetDistance() > 0 && myPlayer.activeSelf) {
				myPlayer.SetActive(false);
			}
			UpdateSpeedFactor ();

			// The player follows the touch, with y clamped to the band from 10% to 92% of the
			// screen height.
			float newY = Math.Max(minY, Math.Min(maxY, Input.mousePosition.y));
			Vector3 movePointInWorldPoint = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, newY, 0));
			movePointInWorldPoint.z = transform.position.z;
			transform.position = movePointInWorldPoint;
		}		
	}

	private bool canMove() {
		return IsMovingEnabled && !(isPlayerDeath || Controller.c.IsDialogVisible);
	}

	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if(stream.isWriting) {
			SendNextEvent(stream);
		}
		else {
			ReceiveNextEvent(stream);
		}
	}

	private void SendNextEvent(PhotonStream stream) {
		// With nothing queued, the previous event is repeated, so state and position keep flowing
		// on every tick.
		PlayerEvent pe = (eventQueue.Count == 0 ? lastEvent : eventQueue.Dequeue());
		switch (pe) {
		case PlayerEvent.FinalDestinationReached:
			SendFinalDestinationReached(stream);
			break;
		case PlayerEvent.Alive:
			SendAlive(stream);
			break;
		case PlayerEvent.Dying:
			SendDying(stream);
			break;
		case PlayerEvent.Dead:
			SendDead(stream);
			break;
		case PlayerEvent.Resurrecting:
			SendResurrecting(stream);
			break;
		case PlayerEvent.PlayerData:
			SendPlayerData(stream);
			break;
		}

		lastEvent = pe;
	}

	private void SendFinalDestinationReached(PhotonStream stream) {
		stream.SendNext (PlayerEvent.FinalDestinationReached);
	}

	private void SendAlive(PhotonStream stream) {
		stream.SendNext (PlayerEvent.Alive);
		stream.SendNext (Controller.c.GetDistance());

		// Position and velocity come after the distance, in the order ReceiveAlive reads them.
		networkSmoothing.SendPosition (stream);

		stream.SendNext (isMoving);
	}

	/// <summary>
	/// Uses the same layout as SendAlive, so receivers parse both with ReceiveAlive.
	/// </summary>
	private void SendDead(PhotonStream stream) {
		stream.SendNext (PlayerEvent.Dead);
		stream.SendNext (Controller.c.GetDistance());

		networkSmoothing.SendPosition (stream);

		stream.SendNext (isMoving);
	}

	private void SendDying(PhotonStream stream) {
		stream.SendNext (PlayerEvent.Dying);
	}

	private void SendResurrecting(PhotonStream stream) {
		stream.SendNext (PlayerEvent.Resurrecting);
	}

	private void SendPlayerData(PhotonStream stream) {
		stream.SendNext (PlayerEvent.PlayerData);
		// Sent as JSON text, which the receiver writes over its existing PlayerData object.
		stream.SendNext (JsonUtility.ToJson (playerData));
	}

	private void ReceiveNextEvent(PhotonStream stream) {
		PlayerEvent receivedEvent = (PlayerEvent)stream.ReceiveNext();
		switch(receivedEvent) {
		case PlayerEvent.FinalDestinationReached:
			ReceiveFinalDestinationReached(stream);
			break;
		case PlayerEvent.Alive:
			ReceiveAlive(stream);
			break;
		case PlayerEvent.Dying:
			ReceiveDying(stream);
			break;
		case PlayerEvent.Dead:
			ReceiveDead(stream);
			break;
		case PlayerEvent.Resurrecting:
			ReceiveResurrecting(stream);
			break;
		case PlayerEvent.PlayerData:
			ReceivePlayerData(stream);
			break;
		}
	}

	private void ReceiveFinalDestinationReached(PhotonStream stream) {
		// init final destination player
		var fp = GameObject.Instantiate(playerTextureObject);
		// The clone's PlayerColor.Awake picked a pool colour, and this replaces it with the
		// original's colour. SetColor must come before UpdateAuraAndTrail, because it also writes
		// the static PlayerColor.color that the aura copies.
		var fpc = fp.GetComponent<PlayerColor>();
		fpc.SetColor(playerTextureObject.GetComponent<SpriteRenderer>().color);
		fpc.UpdateAuraAndTrail();
		fp.SetActive(false);
		// The inactive clone is handed to DummyPlayers under the owner's name, and the live copy
		// is then moved 30 units aside.
		UnityEngine.Object.FindObjectOfType<DummyPlayers>().AddDummyPlayer(photonView.owner.name, fp);
		// move player away
		networkSmoothing.MoveAway ();
	}

	private void ReceiveAlive(PhotonStream stream) {
		float newDistance = (float)stream.ReceiveNext ();
		// Gap between the local and remote distances; with a local distance of 100 and a remote
		// one of 90, the remote player is drawn 10 units lower.
		float min_dy = Controller.c.GetDistance () - newDistance;

		networkSmoothing.ReceivePosition (stream, min_dy);

		isMoving = (bool)stream.ReceiveNext ();
		// Progress is the remote distance as a fraction of the total; for example, 90 out of 300
		// gives 0.3.
		gameProgressPlayer.SetProgress (newDistance / Controller.c.totalDistance);

		if (isPositionNotInitialized) {
			oldDistance = Controller.c.GetDistance (); // to prevent smooth moving for new and resume game
			isPositionNotInitialized = false;
		}
	}

	public float GetProgress() {
		return gameProgressPlayer.progress;
	}

	private void ReceiveDead(PhotonStream stream) {
		// Dead carries the same payload as Alive.
		ReceiveAlive (stream);
	}

	private void ReceiveDying(PhotonStream stream) {
		Die ();
		print ("Player just died!");
	}

	private void ReceiveResurrecting(PhotonStream stream) {
		Resurrect ();
		print ("Player just resurrected!");
	}

	private void ReceivePlayerData(PhotonStream stream) {
		// Fills the existing object in place, so anything holding this PlayerData sees the new
		// values.
		JsonUtility.FromJsonOverwrite((string)stream.ReceiveNext(), playerData);
		
		if(playerDataUpdatedCallback != null) {
			playerDataUpdatedCallback (playerData);
		}

		gameProgressPlayer.SetName (playerData.nickname);

		print ("playerData received: " + playerData.nickname);
	}

	private void UpdateSpeedFactor() {
		if(Input.GetMouseButton(0)) {
			// On a 1000-pixel screen, mid is 410, range is 246 and valueLineY is about 373. A
			// touch at 373 gives a factor of 1, at 619 or above 1.4, and at 127 or below 0.6.
			float mid = (maxY - minY) / 2;
			float range = mid * 0.6f;
			float valueLineY = minY + mid * 2f / 3f;
			
			float da = MAX_SPEED_BOOST * Mathf.Max (-1f, Mathf.Min (1f, (Input.mousePosition.y - valueLineY) / range));
			SpeedFactor = 1 + da;

			// The speedometer gets a value from -1 to 1.
			Speedometer.s.SetSpeed (da / MAX_SPEED_BOOST);
		}
	}

	private void UpdatePleaseHoldTheLineSound() {
		// Counts down only while the owned player is moving; the sound first plays after 5 seconds
		// and then every 25.
		timeOut -= Time.deltaTime;
		if (0 >= timeOut) {
			timeOut = 25;
			AudioController.ac.PlayPleaseHoldTheLine();
		}
	}

	public void Pause() {
		Controller.c.IsMoving = false;
		isMoving = false;
	}

	private void Continue() {
		AudioController.ac.PlaySight();
		Controller.c.IsMoving = true;
		isMoving = true;
	}

	public void CrashInMovingTile() {
		OffLine ();
	}

	public void OffLine() {
		print ("OFF LINE OFF LINE OFF LINE");
		Pause();
		// Queued so peers see the death and then receive Dead repeatedly with positions; Die
		// applies it locally at once.
		eventQueue.Enqueue (PlayerEvent.Dying);
		eventQueue.Enqueue (PlayerEvent.Dead);
		Die ();
	}

	private void Die() {
		isPlayerDeath = true;
		// Only the owning client stops the scroll and shakes the camera; remote copies just show
		// the death image and the marker.
		if(photonView.isMine) {
			Controller.c.IsMoving = false;
			UnityEngine.Object.FindObjectOfType<CameraShaker>().ShakeTheCamera();
		}
		deadImage.SetActive(true);
		gameProgressPlayer.ShowDeath ();
	}

	public bool	IsGameOver() {
		return isPlayerDeath;
	}

	public void NewGame () {
		autopilot.NewGame ();
		transform.position = new Vector2(-4,10);
		SpeedFactor = 1f;
		isPlayerDeath = false;
		transform.position = initialPosition;
		// Resets the smoothing target to the start position.
		networkSmoothing.NewGame ();

		trail.GetComponent <TrailController>().RemoveAllParticles ();
		trail.GetComponent <TrailController>().UpdateColor ();

		aura.GetComponent<PlayerAuraController> ().UpdateColor ();
	}

	public void ContinueGame() {
		Resurrect ();
		// Peers resurrect their copy and then receive Alive again as the repeating event.
		eventQueue.Enqueue (PlayerEvent.Resurrecting);
		eventQueue.Enqueue (PlayerEvent.Alive);
	}

	private void Resurrect() {
		isPlayerDeath = false;
		deadImage.SetActive (false);
		gameProgressPlayer.HideDeath ();
	}

	public void SyncPlayerData() {
		gameProgressPlayer.SetName (playerData.nickname);
		eventQueue.Enqueue (PlayerEvent.PlayerData);
		// Queues the current event again so the stream returns to it after the one-off PlayerData
		// message.
		eventQueue.Enqueue (this.lastEvent);
	}

	public void StartAutoPilot(Transform autopilotTile = null) {
		autopilot.Start (autopilotTile);
	}

	public void SetNewStartPosition(float xoffs = 0f, float yoffs = 0f, float zoffs = 0f) {
		transform.localPosition = new Vector3 (initialPosition.x + xoffs, initialPosition.y + yoffs, initialPosition.z + zoffs);
		// Reset clears the smoothing velocity and history so the new position is taken as it is.
		networkSmoothing.Reset ();
	}
}

/// <summary>
/// Plain data whose public fields make up the JSON sent to peers through JsonUtility.
/// </summary>
public class PlayerData {
	public string realName;
	public string nickname;
	public int level;
	public string FBId;
}
