/*
 * Photon handler for master-client changes that only passes the call on to the base
 * implementation.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class LobbyDialogMasterClient : Photon.PunBehaviour
{

    public override void OnMasterClientSwitched (PhotonPlayer newMasterClient)
    {
        base.OnMasterClientSwitched (newMasterClient);
    }
}
