/*
 * Runs a single-player race on Photon's offline mode, so the same networked player code is used.
 * StartNewGame builds the game, switches Photon offline and creates a room. OnJoinedRoom then
 * spawns the player and starts a three-second countdown, which Update ticks down before movement
 * is enabled. At the finish line the player is handed to the autopilot, and when it arrives the
 * finish dialog is shown and the score is posted. PlayAgain reuses the spawned player, while
 * ExitFromCurrentGame destroys it and leaves the room.
 */
using UnityEngine;

public class SinglePlayerManager : Photon.PunBehaviour {

	private Controller gameController;

	[SerializeField]
	private RunFinishedDialogController finishDialog;
	[SerializeField]
	private CountDown countDown;
	private float cdcounter;
	public static SinglePlayerManager spm {
		get;
		private set;
	}

	public PlayerPosition finishedStats;

	private PlayerController playerController;

	public void Awake() {
		spm = this;
		// The object starts inactive, so Update does not run until StartNewGame activates it.
		gameObject.SetActive (false);
	}

	
	// Update is called once per frame
	public void Update () {
		// Escape opens the exit dialog only while the race is running and no other dialog is
		// visible.
		if (Input.GetKeyDown (KeyCode.Escape) && !playerController.IsGameOver() &&
			!Controller.c.IsDialogVisible) {
			UIController.uic.ShowExitFromTrainingGameDialog ();
		}

		// Counts down only while the counter is positive. Starting from 3.0 s the display shows 3,
		// then 2, then 1, and GameStarted fires on the frame the counter reaches zero or below.
		if (0 < cdcounter) {
			cdcounter -= Time.deltaTime;
			countDown.SetCountDown ((int)Mathf.Ceil (cdcounter));
			if (cdcounter <= 0) {
				GameStarted();
			}
		}
	}


	public void StartNewGame () {
		Ads.ads.HideBanner ();
		DravodexAnalytics.analytics.LogEvent ("SingleplayerGame", "NewGame", "new", GameStats.gs.Level);
		Chat.chat.SetOnlineStatus (6, null);
		gameObject.SetActive (true);
		// The finish callback is set before the game starts, so the finish line can call back into
		// this manager.
		Controller.c.FinishLineReachedCallback = new Controller.FinishLineReachedDelegate (FinishLineReached);
		Controller.c.StartNewGame (new Game(Controller.c.GetGameStats().Level), false);
		// Disconnects from the multiplayer server before going offline. Creating the room then
		// leads to OnJoinedRoom, which spawns the player.
		MultiplayerManager.mm.Disconnect ();
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom ("sproom");
	}

	public void FinishLineReached (float atDistance, RelayPoint[] finishPoints) {
		// The run time is logged as a whole number, with the fraction cut off.
		DravodexAnalytics.analytics.LogEvent ("SingleplayerGame", "GameFinished", "new", (int)GameTime.GameRunningTime);
		FindObjectOfType<Chat> ().SetOnlineStatus (2, null);
		// Steers the player to the first finish point under autopilot, and the dialog waits until
		// that point is reached.
		playerController.autopilot.AddRelayPoint (finishPoints [0]);
		playerController.autopilot.FinalDestinationReachedCallback = new Autopilot.FinalDestinationReached 
			(FinalDestinationReached);
		GameTime.GameFinished ();
	}

	void FinalDestinationReached() {
		UIController.uic.ShowSingleplayerGameFinishedDialog ();
		// Single-player stats use position 0 and the current game time for the finish dialog.
		finishedStats = new PlayerPosition (PhotonNetwork.playerName, 0, GameTime.CurrentGameTime);
		finishDialog.UpdateFinishedPlayers ();

		// Post new score to leaderboard
		Leaderboard.PostNewScore(NewScorePosted);

	}

	void NewScorePosted(bool success) {
		if (success) print ("New score posted");
		else print ("Posting new score failed!");
	}

	public void PlayAgain() {
		Ads.ads.HideBanner ();
		DravodexAnalytics.analytics.LogEvent ("SingleplayerGame", "PlayAgain", "new", GameStats.gs.Level);
		FindObjectOfType<Chat> ().SetOnlineStatus (6, null);
		Controller.c.DestroyGame ();
		// Reattaches the existing player to the controller after DestroyGame, so the player
		// spawned in OnJoinedRoom is reused rather than created again.
		Controller.c.playerController = playerController;
		Game game = new Game (Controller.c.GetGameStats ().Level);
		Controller.c.StartNewGame (game, false);
		GameTime.NewGame (game);
		playerController.NewGame ();
		playerController.InitProgressPlayer ();
		UIController.uic.HideAllDialogs ();
		StartCountDown ();
	}

	public void BackToMainMenu() {
		ExitFromCurrentGame ();
		UIController.uic.ShowMainMenu ();
		MultiplayerManager.mm.Connect (); // Connect
	}

	public void ExitFromCurrentGame() {
		FindObjectOfType<Chat> ().SetOnlineStatus (2, null);
		gameObject.SetActive (false);
		Controller.c.DestroyGame ();
		// The player was created with PhotonNetwork.Instantiate, so it is destroyed through
		// PhotonNetwork as well.
		PhotonNetwork.Destroy (playerController.gameObject);
		PhotonNetwork.LeaveRoom (); // If not leave, multiplayer connection does not work after this call for unknown reason
	}


	// 
	// PUN callback methods below this
	//

	public override void OnPhotonPlayerConnected (PhotonPlayer newPlayer) {
		base.OnPhotonPlayerConnected (newPlayer);

		print ("player connected with id: " + newPlayer.ID);
		print ("user id: " + newPlayer.userId);
	}

	// Callback function when local client entered room successfully.
	public override void OnJoinedRoom () {
		GameTime.NewGame (Controller.c.gameTiles.game);
		// Spawns the networked Player prefab at the origin in group 0.
		GameObject player = PhotonNetwork.Instantiate ("Player", 
			Vector3.zero, Quaternion.identity, 0);
		playerController = player.GetComponent<PlayerController> ();
		playerController.NewGame ();
		StartCountDown ();
	}

	private void StartCountDown() {
		playerController.DisableMoving ();
		countDown.Show ();
		// Movement stays disabled until the countdown ends in GameStarted.
		cdcounter = 3.0f;
		countDown.SetCountDown ((int)Mathf.Ceil(cdcounter));
	}

	private void GameStarted() {
		GameTime.GameStarted (Controller.c.gameTiles.game);
		playerController.EnableMoving ();
	}
}
