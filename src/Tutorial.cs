/*
 * Runs a scripted single-player tutorial over a fixed tile list in Photon offline mode.
 * StartTutorial starts the game and creates a local room. OnJoinedRoom then spawns the player, so
 * playerController exists only after the room is joined. At the finish line the score is capped
 * and the autopilot takes the player to the first finish point. The result dialog appears when the
 * player arrives. BackToMainMenu tears the game down and reconnects.
 */
using UnityEngine;

public class Tutorial : Photon.PunBehaviour {
	public static Tutorial t;
	[SerializeField] RunFinishedDialogController finishDialog;
	[SerializeField] InitialClues initialClues;
   	[SerializeField] MovingObstaclesClue movingObstaclesClues;
	private PlayerController playerController;
	private bool isMovingObstaclesClueShown = false;

	public void Awake() {
		// The static t exposes this instance; deactivating at once means Update runs only after
		// StartTutorial activates the object.
		t = this;
		gameObject.SetActive(false);
	}

	public void Update() {
		// The moving-obstacles clue appears at most once per instance, after the distance passes
		// 10.
		if (!isMovingObstaclesClueShown && Controller.c.GetDistance() > 10) {
			isMovingObstaclesClueShown = true;
			movingObstaclesClues.Show();
		}
	}

	public void StartTutorial() {
		initialClues.Show();
		DravodexAnalytics.analytics.LogEvent(
			"Tutorial", 
			"Start Tutorial", 
			"new", 
			GameStats.gs.Level
		);
		UIController.uic.HideAllDialogs();
		gameObject.SetActive(true);
		Chat.chat.SetOnlineStatus(6, null);
		// The finish callback is set before the game starts, so Controller routes the finish line
		// to this tutorial.
		Controller.c.FinishLineReachedCallback = new Controller.FinishLineReachedDelegate(FinishLineReached);
		Controller.c.StartNewGame(new Game(Controller.c.GetGameStats().Level, CreateTutorialGame()), true);
		// Switch to offline mode
		MultiplayerManager.mm.Disconnect();
		PhotonNetwork.offlineMode = true;
		// In offline mode CreateRoom joins the local room directly, which leads to OnJoinedRoom
		// below.
		PhotonNetwork.CreateRoom("sproom");
	}

	private string[] CreateTutorialGame() {
		return new string[] {null, 
			"TILE_3", 
			"TILE_15",
			"MTILE_1", 
			"TILE_6",
			"MTILE_2",
			"TILE_13", 
			null
		};
	}

	public void FinishLineReached(float atDistance, RelayPoint[] finishPoints) {
		DravodexAnalytics.analytics.LogEvent(
			"SingleplayerGame",
			"GameFinished",
			"new",
			(int)GameTime.GameRunningTime
		);

		FindObjectOfType<Chat>().SetOnlineStatus(2, null);
		// The tutorial's result is fixed: at most 5 points, times 3, which completes level 4.
		UpdateIngameStats();
		// Player automatically goes to final position
		playerController.autopilot.AddRelayPoint(finishPoints[0]);
		playerController.autopilot.FinalDestinationReachedCallback = new Autopilot.FinalDestinationReached(FinalDestinationReached);
		GameTime.GameFinished();
	}

	private void FinalDestinationReached() {
		finishDialog.ShowSingleplayer();
		SinglePlayerManager.spm.finishedStats = new PlayerPosition(PhotonNetwork.playerName, 0, GameTime.CurrentGameTime);
		finishDialog.UpdateFinishedPlayers();
	}

	private void UpdateIngameStats() {
		// For example, a score of 8 becomes 5, and a score of 3 stays 3.
		IngameStats.GetIGS().Score = Mathf.Min(5, IngameStats.GetIGS().Score);
		IngameStats.GetIGS().FinishPos = 1;
		IngameStats.GetIGS().Factor = 3;
	}

	public override void OnJoinedRoom() {
		GameTime.NewGame(Controller.c.gameTiles.game);
		GameTime.GameStarted(Controller.c.gameTiles.game);
		GameObject player = PhotonNetwork.Instantiate("Player", Vector3.zero, Quaternion.identity, 0);
		playerController = player.GetComponent<PlayerController>();
		playerController.NewGame();
		playerController.EnableMoving();
	}

	public void BackToMainMenu() {
		ExitFromCurrentGame();
		finishDialog.Hide();
		UIController.uic.ShowMainMenu();
		MultiplayerManager.mm.Connect();
	}

	public void SkipTutorial() {
		// Sets level 5, one above the level the tutorial completes, then leaves the same way as
		// BackToMainMenu.
		GameStats.gs.SetLevel(5);
		BackToMainMenu();
	}

	public void ExitFromCurrentGame() {
		FindObjectOfType<Chat>().SetOnlineStatus(2, null);
		gameObject.SetActive(false);
		Controller.c.DestroyGame();
		// The player spawned in OnJoinedRoom is destroyed over Photon before the room is left.
		PhotonNetwork.Destroy(playerController.gameObject);
		PhotonNetwork.LeaveRoom();
	}
}
