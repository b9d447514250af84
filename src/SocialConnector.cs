/*
 * Logs in to Google Play Games Services through Leaderboard. It marks the connector Connected when
 * the login callback succeeds or when Social.localUser is authenticated.
 */
using UnityEngine;

public class SocialConnector : Connector
{
	private const int MAX_TRIES = 3;
	private int currentTry;

	public SocialConnector()
	{
	}

	public override void Connect()
	{
		currentTry = 0;
		state = ConnectorState.Connecting;
		IsEssential = false;

		Leaderboard.LoginToGPGS(LoginToGPGSDone);
	}

	private void LoginToGPGSDone(bool success)
	{
		if (success)
		{
			Debug.Log("User sccessfuly loged in to GPGS");
			state = ConnectorState.Connected;
		}
		else
		{
			Debug.Log("Can't log to the google play games services!");

			// Connect sets IsEssential to false, so a failed login goes straight to Disconnected,
			// which CanProceed accepts; when the connector is essential, up to three retries run.
			if(IsEssential && currentTry < MAX_TRIES)
			{
				currentTry++;
				Leaderboard.LoginToGPGS(LoginToGPGSDone);
			}
			else
			{
				if(IsEssential)
				{
					UIController.uic.ShowConnectionLost();
				}

				state = ConnectorState.Disconnected;
			}
		}
	}

	public override void UpdateState()
	{
        base.UpdateState();

        if (Social.localUser.authenticated)
        {
            state = ConnectorState.Connected;
        }
	}
}
