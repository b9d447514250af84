/*
 * Counts as connected once the Facebook SDK reports it is initialized; there is no failure path,
 * so it stays Connecting until then.
 */
using Facebook;
using Facebook.Unity;
using UnityEngine;

public class FacebookConnector : Connector
{
	public FacebookConnector()
	{
		IsEssential = false;
	}

	public override void Connect()
	{
		state = ConnectorState.Connecting;
	}

	public override void UpdateState()
	{
		if (FB.IsInitialized)
		{
			state = ConnectorState.Connected;
		}
	}
}
