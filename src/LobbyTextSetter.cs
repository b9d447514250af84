/*
 * Fills the lobby's nickname placeholder, nickname, level and player or game level captions from
 * Texts in Awake, so they are set before any Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyTextSetter :  MonoBehaviour
{
    [SerializeField]
    Text nicknamePlaceholder;
    [SerializeField]
    Text nickname;
    [SerializeField]
    Text level;
    [SerializeField]
    Text playerLevel;
    [SerializeField]
    Text gameLevel;
    
    public void Awake()
    {
        // This placeholder caption comes from Texts too, not from what the player types.
        nicknamePlaceholder.text = Texts.NicknamePlaceholder;
        nickname.text = Texts.Nickname;
        level.text = Texts.Level;
        playerLevel.text = Texts.PlayerLevel;
        gameLevel.text = Texts.GameLevel;
    }
}
