/*
 * Multiplayer mode for playing with friends: its rooms are hidden from matchmaking, hold up to
 * four players, and store the current level as a serialized Game under the GAME property.
 */
using System;

public class FriendsMultiplayer : Multiplayer {
	/// <summary>
	/// Seeded from the clock, so minute 12, second 34 gives 1234; it is incremented for each
	/// created room, so one player's room names differ.
	/// </summary>
	public static int RAND = DateTime.Now.Minute * 100 + DateTime.Now.Second;

	private string roomName;

	public override void JoinRoom (string name = null)
	{
		// A null name creates a new room instead of joining one.
		if (null == name) {
			CreateRoom ();
		} else {
			PhotonNetwork.JoinRoom (name);
		}
	}

	public override void CreateRoom ()
	{
		UnityEngine.Debug.Log ("Create new room now!");
		var roomOptions = new RoomOptions ();
		UnityEngine.Debug.Log ("cust prop: " + roomOptions.CustomRoomProperties);
		roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable ();
		roomOptions.CustomRoomProperties.Add (GAME, new Game (gameController.GetGameStats().Level, 0).ToJson ());
		roomOptions.IsOpen = true;
		roomOptions.IsVisible = false;
		roomOptions.MaxPlayers = 4;
		PhotonNetwork.CreateRoom (GenerateRoomName (), roomOptions, null);
	}

	private string GenerateRoomName(){
		roomName = PhotonNetwork.playerName + "_" + RAND ++;
		return roomName;
	}

	public override void ShowLobby ()
	{
		UIController.uic.ShowFriendsMultiplayerLobby ();
	}

	public override bool IsWithFriends ()
	{
		return true;
	}
}
