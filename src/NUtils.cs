/*
 * Static helpers: internet reachability, whether the first touch misses every UI element, and a
 * typed array of all PlayerController objects in the scene.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class NUtils {
	public static bool IsInternetReachable() {
		return (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork
			|| Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork);
	}

	/// <summary>
	/// Returns false when there is no touch, so no input counts the same as a touch over UI; only
	/// the first touch is checked.
	/// </summary>
	public static bool isNotTouchedOverGUI() {
		bool enableInput = false;
		if (Input.touches.Length > 0) {
			Touch t = Input.touches[0];
 			enableInput = !EventSystem.current.IsPointerOverGameObject(t.fingerId);
		}
		return enableInput;
	}

	public static PlayerController[] GetAllPlayers() {
		var playerObjects = UnityEngine.Object.FindObjectsOfType(typeof(PlayerController));
		var players = new PlayerController[playerObjects.Length];

		for(int i = 0; i < players.Length; i++) {
			players[i] = (PlayerController) playerObjects[i];
		}

		return players;
	}
}
