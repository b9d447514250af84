/*
 * Shows the multiplayer lobby: the local player's slot, slots for the other players, the game
 * level, and a start button that appears once the room holds at least two players. Connection and
 * player-data events only set a flag. While the flag is set, Update rebuilds every slot from the
 * PlayerController instances, until each room player has one. The local nickname can be edited,
 * saved and broadcast to peers.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerLobbyManager : MonoBehaviour {
	
	public LobbyPlayerInfo me;
	public LobbyPlayerInfo[] lobbyPlayers;

	[SerializeField]
	private Text gameLevelText;
	[SerializeField]
	private InputField editNickname;
	[SerializeField]
	private GameObject waitingForPlayers;

	private bool mustUpdatePlayerList;
	public Button startButton;
	public GameObject startButtonOff;

	[SerializeField]
	private Button startEditingNicknameButton;
	[SerializeField]
	private Button finishEditingNicknameButton;

	public void OnEnable() {
		Init ();
		ScoreView.sv.Hide ();
		SetNicknameGUI (false);
	}

	public void OnDisable() {
		MultiplayerManager.mm.OnNewPlayerConnected -= OnNewPlayerConnected;
	}

	public bool IsPlayerInTheLobby(string id) {
		foreach (LobbyPlayerInfo LPI in lobbyPlayers) {
			// Only active slots of other players are checked, by comparing their FBId.
			if (LPI.gameObject.gameObject.activeSelf && id.Equals (LPI.playerId)) {
				return true;
			}
		}
		return false;
	}

	private void SetNicknameGUI(bool isEditing) {
		if (isEditing) {
			me.HidePlayerName ();
		}
		else {
			me.ShowPlayerName ();
		}
		editNickname.gameObject.SetActive (isEditing);
		startEditingNicknameButton.gameObject.SetActive (!isEditing);
		finishEditingNicknameButton.gameObject.SetActive (isEditing);
	}

	public void BackToMainMenu() {
		MultiplayerManager.mm.ExitFromCurrentGame ();
		GetComponent<DialogController> ().Hide ();
		UIController.uic.ShowMainMenu ();
	}

	public void StartGame() {
		print ("start game!");
		MultiplayerManager.mm.StartNewGameCountdown ();
		ScoreView.sv.Show ();
	}

	public void EditNickname() {
		editNickname.text = me.playerName.text;
		SetNicknameGUI (true);
	}

	public void FinishEditingNickname() {
		// The new nickname is saved locally when DataHolder exists and is sent to peers through
		// SyncPlayerData.
		me.playerName.text = editNickname.text;
		SetNicknameGUI (false);
		if (null != DataHolder.dh) {
			DataHolder.dh.playerData.nickname = me.playerName.text;
			DataHolder.dh.Save ();
		}
		if (null != Controller.c.playerController) {
			Controller.c.playerController.SyncPlayerData(); 
		}
	}

	public void Init() {
		foreach (LobbyPlayerInfo LPI in lobbyPlayers) {
			LPI.gameObject.SetActive(false);
		}
		waitingForPlayers.SetActive(true);

		// Init runs on every OnEnable and adds the handler; OnDisable removes it.
		MultiplayerManager.mm.OnNewPlayerConnected += OnNewPlayerConnected;

        // Flags an immediate refresh for players already in the room.
        OnNewPlayerConnected();
	}

	public void Update() {
		if (mustUpdatePlayerList) {
			gameLevelText.text = "" + Controller.c.gameTiles.game.GetPlayerGameLevel();
			var pcs = PlayerUtils.FindAllPlayers ();
			
			int j = 0;
			// Players arrive sorted by owner ID, so the remote slots fill in a stable order, and
			// the owned player goes to me.
			for(int i=0; i<pcs.Length; i++) {
				if(pcs[i].photonView.isMine) {
					SetPlayerData(me, pcs[i]);
				}
				else {
					SetPlayerData(lobbyPlayers[j++], pcs[i]);
				}
			}

			// Hides the slots left over, for example after a player leaves.
			for(; j<lobbyPlayers.Length; j++) {
				lobbyPlayers[j].gameObject.SetActive(false);
			}

			// Keeps refreshing until every player in the room has its PlayerController.
			if(PhotonNetwork.playerList.Length == pcs.Length) {
				mustUpdatePlayerList = false;
			}

			// The waiting text shows for a lone player; the start button needs two or more
			// players.
			waitingForPlayers.SetActive(1 >= PhotonNetwork.playerList.Length);
			startButton.gameObject.SetActive(1 < PhotonNetwork.playerList.Length);
			startButtonOff.SetActive (!startButton.gameObject.activeSelf);

			if (null != FriendsLobbyManager.flm) {
				FriendsLobbyManager.flm.UpdateFriends ();
			}
		}
	}

	private void SetPlayerData(LobbyPlayerInfo lpi, PlayerController pc) {
		lpi.gameObject.SetActive (true);
		bool isNickEmpty = string.IsNullOrEmpty(pc.playerData.nickname);

		// Players whose data has not arrived yet show as new player at level 1.
		lpi.SetPlayer(isNickEmpty ? "new player" : pc.playerData.nickname);
		lpi.SetLevel(isNickEmpty ? 1 : pc.playerData.level);
		if (null != lpi.playerRealName) {
			lpi.playerRealName.text = pc.playerData.realName;
		}
		// Assignment replaces any earlier callback, so each controller reports data updates only
		// to this lobby.
		pc.playerDataUpdatedCallback = PlayerDataUpdated;
		lpi.playerId = pc.playerData.FBId;
	}

	private void PlayerDataUpdated(PlayerData playerData) {
		mustUpdatePlayerList = true;
	}

	private void OnNewPlayerConnected() {
		mustUpdatePlayerList = true;
	}
}
