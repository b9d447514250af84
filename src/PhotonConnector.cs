/*
 * Tracks the Photon connection during startup and reports Connected once inside the lobby. On
 * failure it either shows the connection-lost dialog or, for robots, retries through
 * ConnectionManager, pausing after repeated failures.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class PhotonConnector : Connector
{
    private int reconnectCount;
    private float disonnectedTime;


    public PhotonConnector()
    {
    }

    public override void Connect()
    {
		// The multiplayer connect call runs only after a failure, so restarting a connector that
		// is still Connecting only resets its state.
		if(state == ConnectorState.Disconnected)
		{
	        MultiplayerManager.mm.Connect();
		}

        state = ConnectorState.Connecting;
    }

	public override void UpdateState()
	{
		base.UpdateState();
		
		if(state == ConnectorState.Disconnected && 0 < disonnectedTime)
		{
			disonnectedTime -= Time.deltaTime;

			if(0 > disonnectedTime)
			{
				ConnectionLost();
			}
		}
		else if(PhotonNetwork.insideLobby)
		{
            reconnectCount = 0;
            state = ConnectorState.Connected;
		}
	}

    public void OnFailedToConnectToPhoton()
    {
        Debug.Log("connecting to photon failed: " + PhotonNetwork.connectionState);

        state = ConnectorState.Disconnected;
        ConnectionLost();
    }

    public void OnConnectionFail(DisconnectCause cause)
    {
        Controller.c.IsMoving = false;
        
        Debug.Log("connection to photon just broke");
        
        state = ConnectorState.Disconnected;
        ConnectionLost();
    }

    private void ConnectionLost()
    {
        if (MultiplayerManager.mm.isRobot)
        {
            reconnectCount ++;

            // The first three failures reconnect at once. The fourth disconnects and waits 5
            // seconds; after that, UpdateState calls ConnectionLost again with the count back at
            // 0, which reconnects.
            if (3 < reconnectCount)
            {
                reconnectCount = 0;
                PhotonNetwork.Disconnect();
                disonnectedTime = 5;
            }
            else
            {
                ConnectionManager.cm.Reconnect();
            }
        }
        else
        {
            UIController.uic.ShowConnectionLost();
        }
    }
}
