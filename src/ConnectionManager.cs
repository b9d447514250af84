/*
 * Drives the startup loading screen. It starts four connectors, polls them each frame and reports
 * the share that can proceed as progress; once all of them can, it opens the first screen and
 * deactivates itself. Reconnect tears the current game down, reactivates this object and restarts
 * the connectors. For robots, a countdown forces a full reconnect if loading stalls.
 */
using UnityEngine;
using SimpleJSON;

public class ConnectionManager : MonoBehaviour
{
    private const float ROBOT_RECONNECTION_ATTEMPT_TIME = 10;

	public Connector[] connectors;

	[SerializeField]
	private LoadingDialogController loadingDialogController;

    /// <summary>
    /// This is zero until Reconnect sets it; while it is positive and the player is a robot, Update
    /// counts it down.
    /// </summary>
    private float reconnectionAttemptTime;

	private bool isFirstTimeConnected = true;

    public PhotonConnector photonConnector { get; private set; }

    // Use this for initialization
    public void Awake()
    {
        cm = this;

		// The Photon connector is also kept in photonConnector so that UpdateConnectors can poll
		// it in every state.
		connectors = new Connector[]
        {
            new ConfigConnector(),
            new FacebookConnector(),
            new SocialConnector(),
            photonConnector = new PhotonConnector(),
        };
    }

    public static ConnectionManager cm { get; set; }

    // Use this for initialization
    public void Start()
    {
        UIController.uic.ShowLoadingScreen();

        StartConnecting();
    }
    
    // Update is called once per frame
    public void Update()
    {
        if (MultiplayerManager.mm.isRobot && 0 < reconnectionAttemptTime)
        {
            reconnectionAttemptTime -= Time.deltaTime;

            // Loading did not finish within 10 seconds, so every connector is restarted, including
            // those already Connected.
            if (0 > reconnectionAttemptTime)
            {
                Reconnect(true);
                return;
            }
        }

        UpdateConnectors();
        UpdateProgress();

		CheckEssentialConnectors();
    }

    private void StartConnecting()
    {
		foreach(Connector c in connectors)
		{
			c.Connect();
		}
    }

	private void UpdateConnectors()
	{
		foreach(Connector c in connectors)
		{
			// Only connectors still Connecting are polled, so a Disconnected one never changes
			// again until Connect runs; the Photon one also counts down the robot's pause.
			if(c.state == Connector.ConnectorState.Connecting || c == photonConnector)
			{
				c.UpdateState();
			}
		}
	}

	private void UpdateProgress()
	{
		float progress = 0;

		foreach(Connector c in connectors)
		{		
			if(c.CanProceed())
			{
				// Each connector counts equally: with four connectors, three that can proceed give
				// 0.75.
				progress += 1f / connectors.Length;
			}
		}

		loadingDialogController.SetProgress(progress);
	}

	private void CheckEssentialConnectors()
	{
		bool readyForPlay = true;

		foreach(Connector c in connectors)
		{
			if(!c.CanProceed())
			{
				readyForPlay = false;
			}
		}

		if(readyForPlay)
		{
			Connected();
		}
	}

    private void Connected()
    {
        if (isFirstTimeConnected)
        {
            // On the first successful load only, run 1 starts the tutorial, run 2 asks for cookie
            // consent and later runs go to the main menu.
            switch (Controller.c.GetGameStats().RunCount)
            {
                case 1:
                    Tutorial.t.StartTutorial();
                break;

                case 2:
                    UIController.uic.ShowCookiesConsentDialog();
                break;

                default:
                    UIController.uic.ShowMainMenu();
                break;
            }
        }
        else
        {
            UIController.uic.ShowMainMenu();
        }

        isFirstTimeConnected = false;

        // Deactivating stops Update, so polling and the robot countdown end until Reconnect
        // reactivates this object.
        gameObject.SetActive(false);
    }

    public void Reconnect(bool force = false)
    {
        reconnectionAttemptTime = ROBOT_RECONNECTION_ATTEMPT_TIME;
        Controller.c.IsMoving = false;
		MultiplayerManager.mm.Leave();
        MultiplayerManager.mm.finishedPlayers.Clear();
        Controller.c.DestroyGame();
        UIController.uic.ShowMainMenu();
        UIController.uic.HideAllDialogs();

        gameObject.SetActive(true);
		UIController.uic.ShowLoadingScreen();

        ResetConnectors(force);
    }

    public void Exit()
    {
        GameStats.gs.SaveAll();
        Application.Quit();
    }

    private void ResetConnectors(bool force)
    {
        foreach (Connector c in connectors)
        {
            // An unforced call leaves Connected connectors as they are and restarts only the
            // others.
            if (force || c.state != Connector.ConnectorState.Connected)
            {
                c.Connect();
            }
        }
    }

}
