/*
 * One row in a friend list. SetData fills the name (nickname, else real name), the online icon,
 * the divider and an invite status derived from lobby presence and the online and in-game flags.
 * InviteFriend sends a chat invitation at most once per interval, and Update counts that wait down
 * and turns an Invited row back to NotInvited when it expires. Status is changed only through
 * UpdateStatusUI, which decides which of invite button, invited icon and joined icon is visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendUIItem : MonoBehaviour
{

    [SerializeField]
    private Text playerName;
    [SerializeField]
    private GameObject onlineIcon;
    [SerializeField]
    private GameObject offlineIcon;
    [SerializeField]
    private GameObject inviteButton;
    [SerializeField]
    private GameObject invitedIcon;
    [SerializeField]
    private GameObject joinedIcon;
    [SerializeField]
    private GameObject divider;

    /// <summary>
    /// Seconds, since Update subtracts Time.deltaTime from inviteAfter.
    /// </summary>
    private const float MIN_INVITATION_INTERVAL = 20;

    public PlayerLobbyManager playerLobbyManager;
    
    public PlayerData player { get; private set; }

    private InviteStatus status;
    /// <summary>
    /// Starts below zero so the first invitation can be sent at once.
    /// </summary>
    private float inviteAfter = -1f;

    private enum InviteStatus
    {
        NotInvited,
        Invited,
        InGame,
        Joined,
        Offline
    }

    public void InviteFriend ()
    {
        if (inviteAfter <= 0) {
            FindObjectOfType<Chat>().SendInvitation (player.FBId);
            inviteAfter = MIN_INVITATION_INTERVAL;
            UpdateStatusUI (InviteStatus.Invited);
        } 
        // This check runs even when the wait has not passed: an Invited friend already in the
        // lobby is shown as Joined.
        if (status == InviteStatus.Invited && playerLobbyManager.IsPlayerInTheLobby (player.FBId)) {
            UpdateStatusUI (InviteStatus.Joined);
        }
    }
    
    private void UpdateStatusUI (InviteStatus status)
    {
        this.status = status;
        inviteButton.SetActive (this.status == InviteStatus.NotInvited);
        // InGame shares the invited icon. Offline shows none of the three, only the offline icon.
        invitedIcon.SetActive (this.status == InviteStatus.Invited || this.status == InviteStatus.InGame);
        joinedIcon.SetActive (this.status == InviteStatus.Joined);
    }

    private void SetOnlineStatus (bool online)
    {
        onlineIcon.SetActive (online);
        offlineIcon.SetActive (!online);
    }

    public void Update ()
    {
        // The wait before a new invitation runs in every status (a friend may join and leave in
        // it); reaching zero while Invited re-enables the invite button.
        inviteAfter -= Time.deltaTime;
        if (status == InviteStatus.Invited) {
            if (0 >= inviteAfter) {
                UpdateStatusUI (InviteStatus.NotInvited);
            }
        }
    }

    public void SetData (ExtendedPlayerData pd, bool isLast)
    {
        player = pd.playerData;
        playerName.text = (pd.playerData.nickname == null) ? pd.playerData.realName : pd.playerData.nickname;
        SetOnlineStatus (pd.isOnline);
        divider.SetActive (!isLast);
        // Lobby presence wins over the online flags, so a friend in the lobby shows Joined even if
        // reported offline.
        if (playerLobbyManager.IsPlayerInTheLobby (pd.playerData.FBId)) {
            UpdateStatusUI (InviteStatus.Joined);
        } else if (pd.isOnline) {
            if (pd.isInAGame) {
                UpdateStatusUI (InviteStatus.InGame);
            } else {
                UpdateStatusUI (InviteStatus.NotInvited);
            }
        } else {
            UpdateStatusUI (InviteStatus.Offline);
        }
    }
}
