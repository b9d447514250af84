/*
 * Contract for placing pickups on a tile and resetting per-run state.
 */
using UnityEngine;

public abstract class CollectiblesSetter {
    public abstract void SetTileCollectibles(TileProp tile, float distance);
    public abstract void NewGame();
}
