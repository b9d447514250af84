/*
 * Recomputes every player's start position through MultiplayerManager whenever an object carrying
 * this component is created or destroyed.
 */
using UnityEngine;

public class MultiplayerReorder : Photon.PunBehaviour {
	public override void OnPhotonInstantiate (PhotonMessageInfo info){
		base.OnPhotonInstantiate (info);
		if(null != MultiplayerManager.mm)
			MultiplayerManager.mm.OrderPlayers ();
	}

	public void OnDestroy(){
		if(null != MultiplayerManager.mm)
			MultiplayerManager.mm.OrderPlayers ();
	}
}
