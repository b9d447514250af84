/*
 * At start, gives each ConnectionManager connector to the ConnectorStatus at the same index, so
 * states needs at least as many entries as there are connectors.
 */
using UnityEngine;

public class StatusController : MonoBehaviour {

    [SerializeField]
    private ConnectorStatus[] states;

	// Use this for initialization
	public void Start () {
	    for(int i = 0; i < ConnectionManager.cm.connectors.Length; i++)
        {
            states[i].connector = ConnectionManager.cm.connectors[i];
        }
	}
}
