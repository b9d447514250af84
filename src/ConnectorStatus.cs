/*
 * Shows one Connector's type name, state text and a coloured indicator, polling it every frame
 * once connector has been assigned. The texts are rewritten only when they differ. The indicator
 * changes colour only when the mapped state changes: yellow for connecting, green for connected,
 * red for disconnected and grey otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectorStatus : MonoBehaviour {
	
    private enum ConState { NotInitialized, Connecting, Connected, Disconnected};

    [SerializeField]
    private Text connectorName;

    [SerializeField]
    private Text connectorStatus;

    [SerializeField]
    private Image connectorState;

    public Connector connector { get; set; }

    /// <summary>
    /// Starts as NotInitialized, so grey is never applied on the first frame. The image keeps its
    /// own colour until another state is mapped.
    /// </summary>
    private ConState state;

    // Update is called once per frame
    public void Update () {
        if(connector != null)
        {
            // Compared before assigning, so the text is not rewritten every frame.
            if (!connectorName.text.Equals(connector.GetType().ToString()))
                connectorName.text = connector.GetType().ToString();

            if(!connectorStatus.text.Equals(connector.state.ToString()))
                connectorStatus.text = connector.state.ToString();

            UpdateImageState();
        }
	}

    private void UpdateImageState()
    {
        ConState newState = GetCurrentConnectionState();
        if (!newState.Equals(state))
        {
            state = newState;
            switch (state)
            {
                case ConState.NotInitialized: connectorState.color = Color.gray;
                    break;
                case ConState.Connecting: connectorState.color = Color.yellow;
                    break;
                case ConState.Connected: connectorState.color = Color.green;
                    break;
                case ConState.Disconnected: connectorState.color = Color.red;
                    break;
            }
        }
    }

    private ConState GetCurrentConnectionState()
    {
        switch (connector.state)
        {
            case Connector.ConnectorState.Connecting: return ConState.Connecting;
            case Connector.ConnectorState.Connected: return ConState.Connected;
            case Connector.ConnectorState.Disconnected: return ConState.Disconnected;
        }
        // Every connector state not matched above falls back to NotInitialized.
        return ConState.NotInitialized;
    }
}
