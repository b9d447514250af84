/*
 * A setter that places nothing on any tile and keeps no state.
 */
using UnityEngine;

public class EmptyCollectiblesSetter : CollectiblesSetter {

    public override void SetTileCollectibles(TileProp tile, float distance) {
    }

    public override void NewGame() {
    }
}
