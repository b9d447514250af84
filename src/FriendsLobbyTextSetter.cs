/*
 * Sets the friends lobby title and the two lines of the invite-friends button from Texts in Awake,
 * before any Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendsLobbyTextSetter : MonoBehaviour
{
    [SerializeField]
    Text friendsTitle;
    [SerializeField]
    Text inviteFBFriendsButtonTop;
    [SerializeField]
    Text inviteFBFriendsButtonBottom;
    
    public void Awake()
    {
        friendsTitle.text = Texts.AddFriendsTitle;

        // The button label is split across two separate Text fields, one for the top line and one
        // for the bottom line.
        inviteFBFriendsButtonTop.text = Texts.InviteFBFriendsTop;
        inviteFBFriendsButtonBottom.text = Texts.InviteFBFriendsBottom;
    }
}
