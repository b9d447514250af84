/*
 * Lays out autopilot waypoints tile by tile. NewGame hooks RelayPointReached into the autopilot,
 * adds the current tile's trail, then adds a relay point at the start of the next tile plus that
 * tile's trail. Each relay point reached is removed from the tiles, and once the autopilot has
 * none left the next tile is queued the same way, so the path grows as the player advances. Points
 * are registered with both the autopilot and the tile set, and ClearAllRelayPoints empties both.
 */
using System;
using UnityEngine;

public class Navigator
{
    public Navigator()
    {
    }

    public void NewGame()
    {
        // Replaces any earlier callback on each new game.
        Controller.c.playerController.autopilot.RelayPointReachedCallback = RelayPointReached;
        NavigateToStart();
    }

    private void NavigateToStart()
    {
        var tp = Controller.c.gameTiles.GetCurrentTile(Controller.c.playerController.transform.position.y);
        AddTrailForTile(tp);
        NavigateToNextTile();
    }

    private void RelayPointReached(RelayPoint rp)
    {
        // Points with any other tag are ignored and stay registered with the tiles.
        if (!"RELAY_POINT".Equals(rp.tag))
            return;

        Controller.c.gameTiles.RemoveRelayPoint(rp);

        // The next tile is queued only after the last pending point has been reached.
        if (!Controller.c.playerController.autopilot.hasMoreRelayPoints())
        {
            NavigateToNextTile();
        }
    }

    public void NavigateToNextTile()
    {
        var p = GetNextTileOriginRelayPoin();
        AddRelayPoint(p);
        AddTrailForNextTile();
    }

    private void AddTrailForNextTile()
    {
        var tp = Controller.c.gameTiles.GetNextTile(Controller.c.playerController.transform.position.y);
        AddTrailForTile(tp);
    }

    private void AddTrailForTile(TileProp tp)
    {
        Trail t = TrailManager.tm.GetTrailForTile(tp.tag);
        // Tiles without a registered trail add no points, leaving only the tile-start point.
        if (null != t)
        {
            t.transform.position = tp.transform.position;

            t.AddTrail();

            // The trail object is destroyed only after its points have been passed to the
            // autopilot and tiles.
            GameObject.Destroy(t.gameObject);
        }
    }

    private RelayPoint GetNextTileOriginRelayPoin()
    {
        float tileStart = Controller.c.gameTiles.GetNextTileStartPosition(Controller.c.playerController.transform.position.y);
        RelayPoint r = Controller.c.gameTiles.GetNewRelayPoint();
        // Placed at x = 0, 0.05 above the next tile's start, and keeps its own z.
        r.transform.position = new Vector3(0, tileStart + 0.05f, r.transform.position.z);
        return r;
    }

    private void AddRelayPoint(RelayPoint p)
    {
        Controller.c.playerController.autopilot.AddRelayPoint(p);
        Controller.c.gameTiles.AddRelayPoint(p);
    }

    public void ClearAllRelayPoints()
    {
        // The null check lets this run after the player is gone; the tiles are cleared either way.
        if(null != Controller.c.playerController)
            Controller.c.playerController.autopilot.ClearAllRelayPoints();
        Controller.c.gameTiles.ClearRelayPoints();
    }
}
