/*
 * Holds the relay points for one kind of tile, named by trailFor's tag. AddTrail registers them in
 * array order with both the player's autopilot and the game tiles.
 */
using UnityEngine;

public class Trail : MonoBehaviour {

    [SerializeField]
    private GameObject trailFor;

    [SerializeField]
    private RelayPoint[] points;

    public string GetTagForTrail()
    {
        return trailFor.tag;
    }

    public void AddTrail()
    {
        foreach(var p in points)
            AddRelayPoint(p);
    }

    private void AddRelayPoint(RelayPoint p)
    {
        Controller.c.playerController.autopilot.AddRelayPoint(p);
        Controller.c.gameTiles.AddRelayPoint(p);
    }
}
