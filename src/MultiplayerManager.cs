/*
 * Runs a Photon multiplayer race from connecting to the finish and replays. Connect opens the
 * Photon connection and the lobby is joined on connect. A coroutine then waits for the lobby and
 * joins a room through the selected Multiplayer component. OnJoinedRoom spawns the local player
 * and a synchronizer, and MultiplayerStateManager reports state changes back through
 * MultiplayerStateChanged. At the finish line the master client assigns positions in arrival order
 * and broadcasts them, while other clients ask the master and, after a one-second wait, assign
 * their own. Replays with friends go through chat: whoever creates the new room invites the
 * previous players.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class MultiplayerManager : Photon.PunBehaviour {

	/// <summary>
	/// Seconds a non-master client waits for the master's position message after crossing the
	/// finish line before computing and broadcasting its own position.
	/// </summary>
	private const float WAIT_FOR_FINAL_POS_MAX_SECONDS = 1.0f;

	public CountDown countDown;
	public MultiplayerStateManager stateManager;
	public RunFinishedDialogController gameFinishedDialogController;
	/// <summary>
	/// Kept sorted by Position; each entry's Position is the list count when it was created, so
	/// positions start at 0.
	/// </summary>
	public  List<PlayerPosition> finishedPlayers = new List<PlayerPosition>();

	private Multiplayer multiplayer;
	/// <summary>
	/// Maps each Photon owner name to that player's nickname; rebuilt at every game start.
	/// </summary>
	public Dictionary<string, string> playerNames;
	/// <summary>
	/// Set at the finish line and indexed by a finished player's zero-based position to choose the
	/// autopilot's last relay point.
	/// </summary>
	private RelayPoint[] finishPoints;
	private DataHolder _data;
	private PlayerController playerController;	
	private MultiplayerSynchronizer multiplayerSync;
	/// <summary>
	/// Singleton assigned in Awake and read by MultiplayerReorder.
	/// </summary>
	public static MultiplayerManager mm {get; private set; }	
	/// <summary>
	/// Lets the master send the overdue message only once per game.
	/// </summary>
	private bool isOverdueSent;
	/// <summary>
	/// Once a replay is granted or started for this room, later replay requests are denied.
	/// </summary>
	private bool isReplayRequestReceived;
	/// <summary>
	/// Saved by a non-master client before leaving, then reused when the master grants the replay.
	/// </summary>
	private string oldRoom;
	private string[] players;
	/// <summary>
	/// Start-position spacing; the diagonal layouts keep each player at distance ds from the
	/// centre.
	/// </summary>
	private float ds = 1;
	
	/// <summary>
	/// Counts down from WAIT_FOR_FINAL_POS_MAX_SECONDS in Update while set.
	/// </summary>
	private bool isWaitingForFinishPos;
	private float timeWaitingForFinishPos;
	
	private bool IsGameStarted{ get; set; }
	public bool isRobot{get; set; }	
	/// <summary>
	/// Reset to -1 on joining a room; only positive distances overwrite it.
	/// </summary>
	public float finishLineDistance{get; private set;}

	public delegate void MultiplayerEventHandler();
	public event MultiplayerEventHandler OnNewPlayerConnected;

	private DataHolder data {
		get{
			if(null == _data){
				_data = GameObject.FindGameObjectWithTag("DATA_HOLDER").GetComponent<DataHolder>();
			}
			return _data;
		}
		set{ _data = value; }
	}

	public void Awake(){
		mm = this;
	}

	public void Start(){
		Connect ();
	}

	/// <summary>
	/// Autopilot callback wired in OnJoinedRoom: robots hand off to Agent, humans post their score.
	/// </summary>
	private void FinalDestinationReached(){
		UIController.uic.ShowMultiplayerGameFinishedDialog();
		print ("FINAL DESTINATION REACHED | FINAL DESTINATION REACHED | FINAL DESTINATION REACHED");
		if(isRobot){
			Agent.a.FinalDestinationReached();
		} else{
			Leaderboard.PostNewScore(NewScorePosted);
		}
		gameFinishedDialogController.UpdateFinishedPlayers();
	}

	/// <summary>
	/// When called with true while master of a room holding other players, hands the master role to
	/// another player.
	/// </summary>
	public void OnApplicationFocus(bool pauseStatus){
		if(pauseStatus){
			if(PhotonNetwork.inRoom){
				if(PhotonNetwork.isMasterClient){
					if(1 != PhotonNetwork.playerList.Length)
						SwitchMasterClient();
				}
			}
		}
	}

	private void SwitchMasterClient(){
		print("change master client!");
		// Takes the first non-master entry and stops, so exactly one switch is requested.
		for(var i = 0; i < PhotonNetwork.playerList.Length; i++){
			if(!PhotonNetwork.playerList[i].isMasterClient){
				PhotonNetwork.SetMasterClient(PhotonNetwork.playerList[i]);
				break;
			}
		}
	}

	public override void OnMasterClientSwitched (PhotonPlayer newMasterClient) {
		if(PhotonNetwork.player.Equals(newMasterClient))
			print ("I am the master now!");
		else
			print ("The new master client is: " + newMasterClient.name);
	}

	/// <summary>
	/// pos is one-based here; Factor is the number of players still without a finishing position.
	/// </summary>
	private void UpdateCurrentGameStats(int pos){
		IngameStats.GetIGS().FinishPos = pos;
        IngameStats.GetIGS().Factor    = GetNotFinishedPlayersCount();
	}
	
	/// <summary>
	/// Matches the player's FBId against PlayerPosition.Id and returns -1 when no entry matches.
	/// </summary>
	public int GetPlayerPos(PlayerController pc){
		var playerId = pc.playerData.FBId;
		foreach(PlayerPosition pp in finishedPlayers){
			if(pp.Id.Equals(playerId)){
				return pp.Position;
			}
		}
		return -1;
	}

	/// <summary>
	/// With four players and one finished entry matching, returns 3.
	/// </summary>
	private int GetNotFinishedPlayersCount(){
		var allPlayers = NUtils.GetAllPlayers();
		var cnt = 0;
		foreach(PlayerController pc in allPlayers){
			if(GetPlayerPos(pc) == -1)
				cnt++;
		}
		return cnt;
	}

	private void NewScorePosted(bool success){
		if(success){
			print ("New score posted");
		} else {
			print ("Posting new score failed!");
		}
	}

	/// <summary>
	/// Forces the local player to run to the end unless it is already there or on autopilot.
	/// </summary>
	public void Overdue(){
		if(!playerController.IsAtFinalDestination()){
			if(!playerController.autopilot.isOn){
				Controller.c.RunToTheEnd();
			}
		}
	}

	public override void OnJoinedLobby(){
		print ("Lobby joined!!!");
	}	

	private void JoinRoom(string name = null){
		// The state goes back to SearchingForGame before joining, so the next state-manager Update
		// reports it.
		stateManager.InitiateNewGame();
		multiplayer.JoinRoom(name);
	}	

	/// <summary>
	/// Runs when the state becomes InGame: resets per-game flags, enables movement and snapshots
	/// player names.
	/// </summary>
	private void StartNewGame(){
		isReplayRequestReceived = false;
		isOverdueSent = false;
		UIController.uic.HideAllDialogs();
		IsGameStarted = true;		
		playerController.EnableMoving();
		isWaitingForFinishPos = false;
		UpdatePlayerNames();
		// God Bless You, Analytics!
		var tag = multiplayer.IsWithFriends() ? "WithFriends" : "RandomPlayers";
		DravodexAnalytics.analytics.LogEvent("MultiplayerGame", "Start", tag, PlayerUtils.FindAllPlayers().Length);

        GameTime.GameStarted(Controller.c.gameTiles.game);
	}	

	private void UpdatePlayerNames(){
		playerNames = new Dictionary<string, string>();
		var pcs = PlayerUtils.FindAllPlayers();
		foreach(PlayerController pc in pcs){
			// Dictionary.Add throws if two players share an owner name.
			playerNames.Add (pc.photonView.owner.name, pc.playerData.nickname);
		}
	}

	public void MultiplayerStateChanged(MultiplayerStateManager.States state){
		// Waiting states show the lobby; StartingGame tells the other clients through the
		// synchronizer; InGame starts the race; other states do nothing.
		switch(state){
			case MultiplayerStateManager.States.WaitingForPlayers:
			case MultiplayerStateManager.States.WaitingForOtherPlayers:
			case MultiplayerStateManager.States.WaitingForMasterToStart:
				multiplayer.ShowLobby();
				break;
			case MultiplayerStateManager.States.StartingGame:
				multiplayerSync.SendInitiateNewGame();
				UIController.uic.HideAllDialogs();
				break;
			case MultiplayerStateManager.States.InGame:
				StartNewGame();
				break;
			default: break;
		}
	}

	public void StartNewGameCountdown(){
		// Hiding and closing the room stops anyone joining during the countdown.
		PhotonNetwork.room.visible = false;
		PhotonNetwork.room.open = false;
        Ads.ads.HideBanner();
		// Online status 6 is the value ReplayInviteReceived checks to suppress invitation dialogs.
		Chat.chat.SetOnlineStatus (6);
		stateManager.StartNewGameCountdown();
		countDown.Show();
		countDown.SetCountDown(3);
	}

	/// <summary>
	/// Called by the state manager each time the remaining time crosses a whole second.
	/// </summary>
	public void OnCountDown(int seconds){
		countDown.SetCountDown(seconds);
	}
	
	/// <summary>
	/// No random room was available, so one is created instead.
	/// </summary>
	public override void OnPhotonRandomJoinFailed(object[] codeAndMsg){
		multiplayer.CreateRoom();
	}

	public override void OnPhotonJoinRoomFailed(object[] codeAndMsg){
		print ("failed to join the room!");
		ConnectionManager.cm.Reconnect(false);
	}

	/// <summary>
	/// Finish-line callback wired in OnJoinedRoom. The master assigns its own position at once;
	/// other clients notify the master and start the fallback timer.
	/// </summary>
	public void FinishLineReached(float atDistance, RelayPoint[] finishPoints){
		print ("FINISH LINE REACHED | FINISH LINE REACHED | FINISH LINE REACHED | FINISH LINE REACHED");
		if(isRobot){
			Agent.a.FinishLineReached(atDistance, finishPoints);		
		}
		// Logged before this player is added, so the value is the count of earlier finishers.
		DravodexAnalytics.analytics.LogEvent("MultiplayerGame", "Finish", "Pos", finishedPlayers.Count);
		Chat.chat.SetOnlineStatus(2);
		this.finishPoints = finishPoints;
		if(0 < atDistance)
			finishLineDistance = atDistance;
		if(PhotonNetwork.isMasterClient){			
			FinishAndSendPosition();
		} else{
			isWaitingForFinishPos = true;
			timeWaitingForFinishPos = WAIT_FOR_FINAL_POS_MAX_SECONDS;
			multiplayerSync.SendPlayerFinished();			
		}
	}
	
	/// <summary>
	/// The position is the count of existing entries, so the first finisher gets 0; it is applied
	/// locally, then broadcast.
	/// </summary>
	private void FinishAndSendPosition(){
        GameTime.GameFinished();
		var finishedPlayerPosition = new PlayerPosition(PhotonNetwork.playerName, finishedPlayers.Count, GameTime.CurrentGameTime);
		PlayerFinishedAt(finishedPlayerPosition, finishLineDistance);		
		multiplayerSync.SendPlayerFinishedAtPosition(finishedPlayerPosition);
	}

	/// <summary>
	/// Only the master acts on a remote finish report; it broadcasts the position before applying
	/// it locally.
	/// </summary>
	public void PlayerFinished(string playerId, float time, float atDistance){
		if(PhotonNetwork.isMasterClient){
			if(0 < atDistance)
				finishLineDistance = atDistance;
			var newTime = GetNextPlayerFinishedTime(time);
			var pp = new PlayerPosition(playerId, finishedPlayers.Count, newTime);			
			multiplayerSync.SendPlayerFinishedAtPosition(pp);
			PlayerFinishedAt(pp, atDistance);
			gameFinishedDialogController.UpdateFinishedPlayers();
		}
	}
    private float GetNextPlayerFinishedTime(float wannaBeTime){
        // note: Player has to finish the game later than previously finsihed players

        if(0 == finishedPlayers.Count)
            return wannaBeTime;

        // The last list entry has the highest position. If it finished at 42.0, a reported 43.0 is
        // kept, but 40.5 is replaced by the current running time.
        if(wannaBeTime > finishedPlayers[finishedPlayers.Count - 1].Time)
            return wannaBeTime;

        return GameTime.GameRunningTime;
    }

    /// <summary>
    /// Runs on every client for each finisher. For the local player it needs finishPoints from
    /// FinishLineReached with more entries than pp.Position.
    /// </summary>
    public void PlayerFinishedAt(PlayerPosition pp, float atDistance){
		// Any position message ends this client's fallback wait, including the one it sends
		// itself.
		isWaitingForFinishPos = false;
		if(0 < atDistance)
			finishLineDistance = atDistance;
		if(pp.Id.Equals(PhotonNetwork.playerName)){
			print ("player name: " + PhotonNetwork.playerName);
			playerController.autopilot.AddRelayPoint (finishPoints[pp.Position]);
			// Stored one-based: position 0 is recorded as 1.
			UpdateCurrentGameStats(pp.Position + 1);
		}
		AddNewFinishedPlayer(pp);
        // Only the first added finisher triggers FirstPlayerFinished.
        if((1 == finishedPlayers.Count))
            GameTime.FirstPlayerFinished();
		gameFinishedDialogController.UpdateFinishedPlayers();
	}
	
	private void AddNewFinishedPlayer(PlayerPosition pp){
		finishedPlayers.Add(pp);			
		// Sorting by Position keeps the list in finishing order even when messages arrive out of
		// order.
		finishedPlayers.Sort((PlayerPosition x, PlayerPosition y) => {
			return x.Position - y.Position;
		});
	}

	/// <summary>
	/// The order matters: local game from the room's GAME property, then the networked player
	/// (frozen until the countdown), then the synchronizer, and only then the state manager, which
	/// decides whether to wait or start.
	/// </summary>
	public override void OnJoinedRoom(){
		print ("room joined");
		print ("is master client: " + PhotonNetwork.player.isMasterClient);
		Controller.c.FinishLineReachedCallback = FinishLineReached;
		var game = new Game(PhotonNetwork.room.customProperties[Multiplayer.GAME].ToString());
		finishLineDistance = -1;
		Controller.c.StartNewGame(game, false);
        GameTime.NewGame(game);

        PlayerColor.ResetColorIndex();

		// PhotonNetwork.Instantiate creates the object on every client in the room.
		var go = PhotonNetwork.Instantiate ("Player", new Vector3(0, 0, 0), Quaternion.identity, 0);
		playerController = go.GetComponent<PlayerController>();
		playerController.ShowMyPlayer();
		playerController.autopilot.FinalDestinationReachedCallback = FinalDestinationReached;

		playerController.NewGame();
        playerController.DisableMoving();
		isWaitingForFinishPos = false;
		// Only non-master clients push their player data on joining.
		if(!PhotonNetwork.player.isMasterClient)
			playerController.SyncPlayerData();
		var goSync = PhotonNetwork.Instantiate ("MultiplayerSynchronizer", new Vector3(0, 0, 0), Quaternion.identity, 0);
		multiplayerSync = goSync.GetComponent<MultiplayerSynchronizer>();
		goSync.transform.parent = transform;
		stateManager.NewGameCreated();
	}	

	/// <summary>
	/// The master resyncs the game for the newcomer, and every client resends its player data so
	/// the newcomer receives it.
	/// </summary>
	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer){
		if(PhotonNetwork.player.isMasterClient){
			multiplayerSync.SendGameSync();
		}
		stateManager.PlayerJoined();
		if(null != OnNewPlayerConnected)
			OnNewPlayerConnected();
		playerController.SyncPlayerData();
	}

	public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer){
		stateManager.PlayerLeft();
		// The same event is raised for departures.
		if(null != OnNewPlayerConnected)
			OnNewPlayerConnected();
	}

	/// <summary>
	/// Sorting by Photon actor ID gives each client the same order, so each player gets the same
	/// start slot everywhere. It only runs before the game starts.
	/// </summary>
	public void OrderPlayers(){
		// order players before game starts
		if(!IsGameStarted){
			PlayerController[] pcs = NUtils.GetAllPlayers();
			if(null != pcs){
				Array.Sort(pcs, (PlayerController x, PlayerController y) => {
					return x.photonView.owner.ID - y.photonView.owner.ID;
				});
				ArrangePlayers(pcs);
			}
		}
	}
	
	private void ArrangePlayers(PlayerController[] pcs){
		// Counts outside 1 to 4 leave start positions unchanged; the third argument rises by 0.1
		// per slot.
		switch(pcs.Length){
			case 1:
					pcs[0].SetNewStartPosition(0, 0, 0);
					break;
			case 2:	ArrangeTwoPlayers(pcs);
					break;
			case 3: ArrangeThreePlayers(pcs);
					break;
			case 4: ArrangeFourPlayers(pcs);
					break;
		}
	}
	
	private void ArrangeTwoPlayers(PlayerController[] pcs){
		pcs[0].SetNewStartPosition(-ds, 0, 0);
		pcs[1].SetNewStartPosition( ds, 0, 0.1f);
	}
	
	private void ArrangeThreePlayers(PlayerController[] pcs){
		// With ds = 1, d = sqrt(0.5) ≈ 0.707, so (±d, ±d) lies at distance 1 from the origin.
		var d = Mathf.Sqrt((ds * ds) / 2);
		pcs[0].SetNewStartPosition(0, d, 0);
		pcs[1].SetNewStartPosition(-d, -d, 0.1f);
		pcs[2].SetNewStartPosition( d, -d, 0.2f);
	}
	
	private void ArrangeFourPlayers(PlayerController[] pcs){
		var d = Mathf.Sqrt((ds * ds) / 2);
		pcs[0].SetNewStartPosition(-d,  d, 0);
		pcs[1].SetNewStartPosition( d,  d, 0.1f);
		pcs[2].SetNewStartPosition(-d, -d, 0.2f);
		pcs[3].SetNewStartPosition( d, -d, 0.3f);
	}

	/// <summary>
	/// Polls each frame for up to 10 seconds of frame time. It joins the room once in the lobby,
	/// otherwise it returns to the main menu.
	/// </summary>
	IEnumerator WaitForLobbyAndStartPlaying(String room){
		var time = 0.0f;
		var isGameInitiated = false;
		while(time < 10.0f){
			time += Time.deltaTime;
			if(PhotonNetwork.insideLobby){
				InitiateNewGame(room);
				isGameInitiated = true;
				break;
			}
			yield return 0;
		}
		if(!isGameInitiated){
			print ("can't join lobby!");
			BackToMainMenu();
		}
	}

	public void Update () {
		// The master sends overdue once and applies it locally; non-master clients get it from the
		// synchronizer.
		if(PhotonNetwork.isMasterClient && !isOverdueSent && GameTime.IsOverdue()){
			isOverdueSent = true;
			multiplayerSync.SendOverdue();
			Overdue();
		}
		if(isWaitingForFinishPos){
			timeWaitingForFinishPos -= Time.deltaTime;
			if(0 >= timeWaitingForFinishPos){
				// Timer ran out without a position from the master, so this client assigns and
				// broadcasts its own.
				FinishAndSendPosition();
			}
		}
	}

	public override void OnConnectedToMaster() {
		// WaitForLobbyAndStartPlaying waits for this lobby join.
		PhotonNetwork.JoinLobby();
		print ("used protocol: " + PhotonNetwork.networkingPeer.UsedProtocol);
	}

	public override void OnFailedToConnectToPhoton(DisconnectCause cause){
		ConnectionManager.cm.photonConnector.OnFailedToConnectToPhoton();
		print ("on failed to connect to photon: " + cause);
	}

	public override void OnDisconnectedFromPhoton(){
		print ("disconnected from photon");
	}

	public override void OnConnectionFail(DisconnectCause cause){
		ConnectionManager.cm.photonConnector.OnConnectionFail(cause);
	}

	public void InitiateNewRandomGame(){
		// PlayAgain later checks which Multiplayer type was chosen here.
		multiplayer = this.GetComponent<RandomMultiplayer>();
		PlaySelectedGame();
	}

	public void InitiateNewFriendsGame(string room = null){
		multiplayer = this.GetComponent<FriendsMultiplayer>();
		PlaySelectedGame(room);
	}

	public void PlaySelectedGame(string room = null){
		isReplayRequestReceived = false;
		// Leaves any current room and rejoins the lobby before the coroutine waits for it.
		if(PhotonNetwork.inRoom){
			ExitFromCurrentGame();
			PhotonNetwork.JoinLobby();
		}
		StartCoroutine(WaitForLobbyAndStartPlaying(room));
	}

	public void PlayAgain(){
		DravodexAnalytics.analytics.LogEvent("MultiplayerGame", "PlayAgain", "Random", GameStats.gs.Level);
		isReplayRequestReceived = false;
		// Random games simply start again; anything else uses the friends replay handshake.
		if(multiplayer is RandomMultiplayer){
			PlaySelectedGame();
		} else{
			PlayAgainWithFriends();
		}
	}

	private void PlayAgainWithFriends(){
		DravodexAnalytics.analytics.LogEvent("MultiplayerGame", "PlayAgain", "Friends", GameStats.gs.Level);
		if(PhotonNetwork.isMasterClient){
			StartCoroutine(CreateNewRoomAndSendPlayAgainInvitations());
		} else{
			AcquirePermissionFromMasterToStartNewPlayAgainGame();
		}
	}

	private IEnumerator CreateNewRoomAndSendPlayAgainInvitations(){
		// Set first so replay requests arriving meanwhile are denied; the room name and players
		// are captured before leaving, since they are gone afterwards.
		isReplayRequestReceived = true;
		var oldRoom = PhotonNetwork.room.name;
		var players = GetCurrentPlayersIDs();
		ExitFromCurrentGameAndJoinLobby();
		yield return StartCoroutine(WaitForLobbyAndSendReplayInvitation(players, oldRoom));
	}

	private string[] GetCurrentPlayersIDs(){
		// Lists only the other players, never this client.
		var players = new string[PhotonNetwork.otherPlayers.Length];	
		for(var i = 0; i < players.Length; i++){
			players[i] = PhotonNetwork.otherPlayers[i].name;
		}
		return players;
	}

	private void ExitFromCurrentGameAndJoinLobby(){
		if(PhotonNetwork.inRoom){
			ExitFromCurrentGame();
			PhotonNetwork.JoinLobby();
		}
	}

	private IEnumerator WaitForLobbyAndSendReplayInvitation(string[] players, string oldRoom){
		yield return StartCoroutine(WaitForLobbyAndStartPlaying(null));
		yield return StartCoroutine(SendPlayAgainInvitation(players, oldRoom));
	}

	private IEnumerator SendPlayAgainInvitation(string[] players, string oldRoom){
		var time = 0.0f;
		var timeout = false;
		// Waits up to 10 seconds for the new room, then invites the old players with both room
		// names.
		while(!PhotonNetwork.inRoom){
			time += Time.deltaTime;
			if(10.0f <= time){
				timeout = true;
				break;
			}
			yield return 0;
		}
		if(!timeout){
			Chat.chat.SendPlayAgainInvitations(players, oldRoom, PhotonNetwork.room.name);
		} else{
			UIController.uic.ShowMainMenu();
			print ("Not in a room!");
		}
	}

	/// <summary>
	/// A non-master saves the room and players, leaves, and asks the master over chat;
	/// ReplayResponseReceived continues.
	/// </summary>
	private void AcquirePermissionFromMasterToStartNewPlayAgainGame(){
		oldRoom = PhotonNetwork.room.name;
		players = GetCurrentPlayersIDs();
		ExitFromCurrentGameAndJoinLobby();
		Chat.chat.SendReplayRequestToMasterClient();
		UIController.uic.ShowReplayWithFriendsConnectingDialog();
	}

	public void ReplayRequestReceived(RequestPlayAgainChatEvent e){
		// Denied if a replay already started, Granted if still in the requester's old room,
		// otherwise NotResponsible.
		if(isReplayRequestReceived){	//dont start
			Chat.chat.SendReplayResponse(e.player, ResponsePlayAgainChatEvent.ResponseType.Denied);
		} else if(PhotonNetwork.inRoom && PhotonNetwork.room.name.Equals(e.room)){				//start
			isReplayRequestReceived = true;
			Chat.chat.SendReplayResponse(e.player, ResponsePlayAgainChatEvent.ResponseType.Granted);
		} else{
			Chat.chat.SendReplayResponse(e.player, ResponsePlayAgainChatEvent.ResponseType.NotResponsible);
		}
	}

	public void ReplayResponseReceived(ResponsePlayAgainChatEvent e){
		switch(e.respType){
			case ResponsePlayAgainChatEvent.ResponseType.Granted:
					// On Granted, this client creates the new room and invites the others itself.
					StartCoroutine(WaitForLobbyAndSendReplayInvitation(players, oldRoom));
					break;
				case ResponsePlayAgainChatEvent.ResponseType.Denied:
					break;
				case ResponsePlayAgainChatEvent.ResponseType.NotResponsible:
					UIController.uic.ShowMainMenu();
					break;
		}
	}

	public void ReplayInviteReceived(PlayAgainInviteChatEvent e){
		// A client that is still waiting on its own replay request joins the invited room
		// directly; otherwise it shows a dialog, unless status is 6.
		if(UIController.uic.IsReplayWithFriendsStillInConnectingState()){
			InitiateNewFriendsGame(e.newRoom);
		} else if (Chat.chat.onlineStatus != 6) {
			UIController.uic.ShowPlayAgainInvitationDialog(e, e.newRoom);
		}
	}

	/// <summary>
	/// Leaves any room and resets per-game flags before joining.
	/// </summary>
	private void InitiateNewGame(string room = null){
		if(PhotonNetwork.inRoom){
			Leave();
		}
		isOverdueSent = false;
		IsGameStarted = false;
		JoinRoom(room);
	}

	public void ExitFromCurrentGame(){
		Chat.chat.SetOnlineStatus(2);
		Controller.c.DestroyGame();
		if (PhotonNetwork.room != null) {
			Leave ();
		}
		// Clearing the finishers resets positions for the next game.
		finishedPlayers.Clear();
	}

	public void Leave(){
		// Also destroys the networked objects this client spawned.
		PhotonNetwork.LeaveRoom();
		if(null != playerController)
			PhotonNetwork.Destroy(playerController.gameObject);
		if(null != multiplayerSync)
			PhotonNetwork.Destroy(multiplayerSync.gameObject);
	}

	public void Disconnect(){
		Leave ();
		PhotonNetwork.Disconnect();
		// Deactivated here; Connect reactivates it.
		gameObject.SetActive(false);
	}
	 
	public void Connect (){
		gameObject.SetActive(true);
		PhotonNetwork.offlineMode = false;
		// Photon only matches clients that pass the same game version string.
		PhotonNetwork.ConnectUsingSettings( "1.0" );
	}

	public void BackToMainMenu(){
		Controller.c.IsMoving = false;
		ExitFromCurrentGame();
		UIController.uic.ShowMainMenu();
		// Reconnects right after returning to the menu.
		Connect();
	}
}
