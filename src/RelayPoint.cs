/*
 * A waypoint given to the autopilot by FinishLineAutopilot, with a final-destination flag.
 */
using UnityEngine;

public class RelayPoint : MonoBehaviour {
	public bool isFinalDestination = false;
}
