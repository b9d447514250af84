/*
 * Lobby row component that writes a player's name and level into its Text fields and toggles the
 * name's visibility.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyPlayerInfo : MonoBehaviour {
	public Text playerName;
	public Text playerRealName;
	public Text playerLevel;
	public string playerId;

	public void SetPlayer(string name){
		playerName.text = name;
	}

	public void SetLevel(int level){
		playerLevel.text = level.ToString ();
	}

	public void HidePlayerName(){
		playerName.gameObject.SetActive (false);
	}

	public void ShowPlayerName(){
		playerName.gameObject.SetActive (true);
	}
}
