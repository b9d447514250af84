/*
 * Joins a random Photon room and ignores the given name. Otherwise it creates an open, visible
 * room for up to four players with no name, so Photon assigns one. The current game level is
 * stored as JSON under the GAME room property.
 */
using ExitGames.Client.Photon;
using UnityEngine;

public class RandomMultiplayer : Multiplayer {

	public override void JoinRoom(string name) {
		PhotonNetwork.JoinRandomRoom ();
	}

	public override void CreateRoom() {
		Debug.Log ("join random room failed, create new room now!");
		RoomOptions options = new RoomOptions ();
		Debug.Log("cust prop: " + options.CustomRoomProperties);
		options.CustomRoomProperties = new Hashtable();
		options.CustomRoomProperties.Add (GAME, new Game (gameController.GetGameStats ().Level, 0).ToJson ());
		options.IsOpen = true;
		options.IsVisible = true;
		options.MaxPlayers = 4;
		PhotonNetwork.CreateRoom (null, options, null);
	}

	public override void ShowLobby() {
		UIController.uic.ShowRandomMultiplayerLobby ();
	}

	public override bool IsWithFriends ()
	{
		return false;
	}
}
