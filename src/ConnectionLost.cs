/*
 * Connection-lost dialog that fills its title, description, reconnect and exit labels from Texts
 * once, in Awake. Show and Hide come from DialogController.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectionLost : DialogController
{
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text descirption;
    [SerializeField]
    private Text tryAgain;
    [SerializeField]
    private Text exit;

    public void Awake ()
    {
        title.text = Texts.ConnectionLostTitle;
        descirption.text = Texts.ConnectionLostDesc;
        tryAgain.text = Texts.TryToReconnect;
        exit.text = Texts.ExitGame;
    }
}
