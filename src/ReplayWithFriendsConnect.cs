/*
 * Connecting dialog that sets its label on wake and switches to the main menu once 10 seconds of
 * frame time have passed since Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReplayWithFriendsConnect : DialogController
{
    [SerializeField]
    Text connectingText;
    /// <summary>
    /// Show resets this, so each opening of the dialog gets its own 10-second window.
    /// </summary>
    float waitTime;

    public void Awake()
    {
        connectingText.text = Texts.Connecting;
    }

	public override void Show()
    {
        base.Show();
        waitTime = 0;
    }

    public void Update()
    {
        waitTime += Time.deltaTime;
        if (waitTime >= 10f)
        {
            UIController.uic.ShowMainMenu();
        }
    }
}
