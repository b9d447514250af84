/*
 * Sets the waiting-for-players label from Texts when the object wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaitingForPlayersTextSetter : MonoBehaviour {

    [SerializeField]
    Text waitingForPlayers;

    // Use this for initialization
    public void Awake () {
        waitingForPlayers.text = Texts.WaitingForPlayers;
    }
}
