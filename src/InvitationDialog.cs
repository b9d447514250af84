/*
 * Dialog for a friend's game invitation, worded either as a new game or as a play-again. Show
 * stores the chat event and room, names the inviter and opens the dialog. Each frame, Update
 * advances the event and declines on its own once the event reports obsolete. Accepting starts a
 * friends game in the stored room and hides all dialogs. Declining hides this dialog and also
 * shows the main menu when not already in a Photon room.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvitationDialog : DialogController
{
    [SerializeField]
    public Text titleText;
    [SerializeField]
    public Text gameInvitationText;
    [SerializeField]
    public Text acceptText;
    [SerializeField]
    public Text declineText;
    [SerializeField]
    public Text playerNameText;

    private ChatEvent inviteChatEvent;
    private string room;

    public void Awake ()
    {
        titleText.text = Texts.InvitationTitle;
        acceptText.text = Texts.Accept;
        declineText.text = Texts.Decline;
    }

    public void ShowPlayWithFriendsDialog (ChatEvent e, string room)
    {
        gameInvitationText.text = Texts.NewGameInvite;
        Show (e, room);
    }

    public void ShowPlayAgainDialog (ChatEvent e, string room)
    {
        gameInvitationText.text = Texts.PlayAgainInvite;
        Show (e, room);
    }

    public void Show (ChatEvent e, string room)
    {
        inviteChatEvent = e;
        this.room = room;
        // GetPlayerData returns null for an inviter who is not in the friend list; the inviter's id
        // is shown then.
        ExtendedPlayerData inviter = FriendsFinder.ff.GetPlayerData (inviteChatEvent.player);
        playerNameText.text = (null == inviter) ? inviteChatEvent.player : inviter.playerData.realName;
        Show ();
    }

    public void Update ()
    {
        // Unity calls Update only while the GameObject is active, so the event advances only while
        // the dialog is shown.
        inviteChatEvent.Update ();
        if (inviteChatEvent.IsObsolete ()) {
            Decline ();
        }
    }

    public void Accept ()
    {
        MultiplayerManager.mm.InitiateNewFriendsGame (room);
        UIController.uic.HideAllDialogs ();
    }

    public void Decline ()
    {
        Hide ();
        if (!PhotonNetwork.inRoom) {
            UIController.uic.ShowMainMenu ();
        }
    }
}
