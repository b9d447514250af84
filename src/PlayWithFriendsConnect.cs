/*
 * Shown while a friends game is being set up. It makes sure the player is logged in to Facebook,
 * waits for the chat to connect, and then asks the multiplayer manager to start a friends game.
 * Each wait is polled once per frame for up to 15 seconds of summed frame time, and any failure
 * returns to the main menu.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PlayWithFriendsConnect : DialogController
{
    [SerializeField]
    Text connectingText;
    [SerializeField]
    private MainMenuDialogController mainMenu;

    public void Awake()
    {
        connectingText.text = Texts.Connecting;
    }

	public override void Show()
    {
        base.Show();
        // When the player is not logged in, login is started through the main menu, and the login
        // wait hands over to the chat wait once login succeeds.
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            StartCoroutine(WaitForChatAndPlay());
        }
        else
        {
            mainMenu.LogInToFB();
            StartCoroutine(WaitForFBLogin());
        }
    }

    IEnumerator WaitForFBLogin()
    {
        float time = 0f;
        while (time < 15f)
        {
            time += Time.deltaTime;
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                // This runs the chat wait to its end. The chat wait shows the main menu itself on
                // failure, so the check below only covers a login timeout.
                yield return WaitForChatAndPlay();
                break;
            }
            yield return null;
        }
        if (!Facebook.Unity.FB.IsLoggedIn)
        {
            print("Can't log in to FB");
            UIController.uic.ShowMainMenu();
        }
    }

    IEnumerator WaitForChatAndPlay()
    {
        bool isGameInitiated = false;
        if (!Facebook.Unity.FB.IsLoggedIn)
        {
            print("not logged in to fb!");
        }
        else
        {
            float time = 0f;
            Chat chat = FindObjectOfType<Chat>();
            // The game starts on the first frame the chat reports connected. isGameInitiated stays
            // false on a timeout, or when the player is not logged in.
            while (time < 15f)
            {
                time += Time.deltaTime;
                if (chat.isConnected)
                {
                    MultiplayerManager.mm.InitiateNewFriendsGame(null);
                    isGameInitiated = true;
                    break;
                }
                yield return null;
            }
        }
        if (!isGameInitiated)
        {
            print("Can't connect to chat");
            UIController.uic.ShowMainMenu();
        }
    }
}
