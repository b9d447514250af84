/*
 * Shows the friends list as a pool of FriendUIItem instances under friendsPanel, one per friend,
 * reusing existing items and resizing the pool when the count changes. On Start the list comes
 * from the FriendsFinder in the scene; callers can also pass one to UpdateAllFriends.
 */
using UnityEngine;

public class FriendsLobbyManager : MonoBehaviour {
	public static FriendsLobbyManager flm;
	[SerializeField] private Transform friendsPanel;
	[SerializeField] private PlayerLobbyManager lobbyPlayerManager;
	[SerializeField] private GameObject friendPrefab;

	private FriendUIItem[] elements;

	public void Awake(){
		flm = this;
	}

	public void Start(){
		UpdateFriends ();
	}

	private void SetPlayer(int index, ExtendedPlayerData friend, bool isLast){
		FriendUIItem ui = elements [index].GetComponent<FriendUIItem> ();
		ui.playerLobbyManager = lobbyPlayerManager;
		ui.SetData (friend, isLast);
		elements [index].transform.SetParent (friendsPanel, false);
	}

	public void UpdateFriends(){
		FriendsFinder find = FindObjectOfType<FriendsFinder> ();
		UpdateFriendsListUI (find.allFriends);
	}

	private void UpdateFriendsListUI(ExtendedPlayerData[] friends){
		print ("friends: " + friends.Length);
		InitElementsArray (friends.Length);
		for (var i = 0; i < elements.Length; i++) {
			// isLast is true only for the final entry.
			SetPlayer (i, friends [i], i == elements.Length - 1);	
		}
	}

	/// <summary>
	/// Resizing copies the overlapping items, destroys the ones past the new length and
	/// instantiates the extra ones; going from 5 to 3 keeps items 0–2 and destroys 3–4, while going
	/// from 3 to 5 keeps 0–2 and adds 3–4.
	/// </summary>
	private void InitElementsArray(int length){
		if (null == elements) {
			elements = new FriendUIItem[length];
			for (var i = 0; i < elements.Length; i++) {
				elements [i] = Instantiate (friendPrefab).GetComponent<FriendUIItem> ();
			}
		} else if (elements.Length != length) {
			print ("array lengths don't match! elements.length: "+ elements.Length + "  length: " + length);
			FriendUIItem[] arr = new FriendUIItem[length];
			for (var i = 0; i < elements.Length && i < arr.Length; i++) {
				arr [i] = elements [i];
			}
			for (int i = arr.Length; i < elements.Length; i++) {
				Destroy (elements [i].gameObject);
			}
			for (int i = elements.Length; i < arr.Length; i++) {
				arr [i] = Instantiate (friendPrefab).GetComponent<FriendUIItem> ();
			}
			elements = arr;
		}
	}

	public void UpdateAllFriends(ExtendedPlayerData[] friends){
		UpdateFriendsListUI (friends);
	}
}
