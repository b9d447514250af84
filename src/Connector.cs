/*
 * Base for a startup connection step with a three-value state. ConnectionManager polls UpdateState
 * and uses CanProceed to decide when loading is done.
 */
using UnityEngine;

public abstract class Connector
{
	public enum ConnectorState
	{
		Connecting,
		Connected,
		Disconnected
	}

    public abstract void Connect();
	
	public Connector()
	{
		state = ConnectorState.Connecting;
		IsEssential = true;
	}

    public ConnectorState state { get; protected set; }

	public bool IsConnected { get { return state == ConnectorState.Connected; } }

	public bool IsEssential { get; protected set; }

	public bool CanProceed()
	{
		// A failed non-essential connector does not block loading, but an essential one must
		// connect.
		return IsConnected || (state == ConnectorState.Disconnected && !IsEssential);
	}

	public void Reconnect()
	{
		Connect();
	}

	public virtual void UpdateState()
	{
		//do nothing by default
	}
}
