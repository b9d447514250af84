/*
 * Collects every PlayerController in the scene and orders them by Photon owner ID, with those that
 * have no owner first. For example, owner IDs 3 and 1 come back as 1, 3.
 */
using System;
using UnityEngine;

public class PlayerUtils {
	
	public static PlayerController[] FindAllPlayers() {
		UnityEngine.Object[] uos = UnityEngine.Object.FindObjectsOfType (typeof(PlayerController));
		PlayerController[] pcs = new PlayerController[uos.Length];
		for (int i = 0; i < pcs.Length; i++) {
			pcs [i] = (PlayerController)uos[i];
		}
		Array.Sort (pcs, delegate(PlayerController x, PlayerController y) {
			if(x.photonView.owner == null) return y.photonView.owner == null ? 0 : -1;
			if(y.photonView.owner == null) return 1;
			return x.photonView.owner.ID - y.photonView.owner.ID;
		});
		return pcs;
	}
}
