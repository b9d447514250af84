/*
 * Keeps a fixed ring of pooled tile objects stacked vertically under one parent, and recycles the
 * lowest tile to the top as the track scrolls. The ring uses ctile, the index of the topmost tile,
 * and the tile after it is the lowest. SetTileAt places each new tile on top of the previous one
 * and accumulates the track distance. Tile names come from the Game, and objects are borrowed from
 * and returned to the Cache. Relay points share the parent and are shifted together with the
 * tiles.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameTiles {

    private Cache cache;
    public List<RelayPoint> relayPoints = new List<RelayPoint>();

    // Parent object
    private Transform parent;
    // Array for holding tiles that will be in the game
    private TileProp[] tiles;
    // current tile - analog to the index variable in many object oriented languages
    private int ctile;
    // Total amount of distance passed
    private float distance;

    public Game game { get; set; }

    public Vector3 position{ 
		get { return parent.position;} 
		set { parent.position = value;}
	}

    public CollectiblesSetter collectiblesSetter { get; set; }

    /// <summary>
    /// The game property must be set before CreateInitialLine or any method that asks the Game for
    /// tiles. collectiblesSetter can be replaced before CreateInitialLine, which calls its NewGame.
    /// </summary>
    public GameTiles(int count, Transform parent = null) {
        SetParent(parent);
        tiles = new TileProp[count];
        cache = GameObject.FindObjectOfType<Cache>();
        this.collectiblesSetter = new EmptyCollectiblesSetter();
    }

    private void SetParent(Transform parent) {
        //If the parent is not set, set it as the transform of the tag TILES
        if (null == parent) {
            this.parent = GameObject.FindGameObjectWithTag("TILES").transform;
        } else {
            this.parent = parent;
        }
    }

    public float GetTotalVisibleLength() {
        float h = 0;
        foreach (TileProp t in tiles) {
            h += t.TileHeight;
        }
        return h;
    }

    /// <summary>
    /// Tiles and relay points move by the same dy in local space, so they keep their positions
    /// relative to each other.
    /// </summary>
    public void ShiftAllTiles(float dy) {
        ShiftTileProps(dy);
        ShiftRelayPoints(dy);
    }

    private void ShiftTileProps(float dy) {
        foreach (TileProp t in tiles) {
            ShiftTransform(t.transform, dy);
        }
    }

    private void ShiftRelayPoints(float dy) {
        foreach (RelayPoint p in relayPoints) {
            ShiftTransform(p.transform, dy);
        }
    }

    private void ShiftTransform(Transform t, float dy) {
        t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y + dy, t.localPosition.z);
    }

    /// <summary>
    /// Afterwards every slot is null, so CreateInitialLine must run again before the ring is
    /// queried, shifted or updated.
    /// </summary>
    public void DestroyTiles() {
        for (int i = tiles.Length - 1; i >= 0; --i) {
            if (null != tiles[i]) {
                cache.PutObject(tiles[i].gameObject);
                tiles[i] = null;
            }
        }
    }

    /// <summary>
    /// With i the tile holding ypos, j is the next tile and k is the one after it, wrapping around
    /// the ring. The last tile replaces j above i. k is deactivated so nothing shows past the
    /// finish, but k stays in the array. ctile is not changed here.
    /// </summary>
    public void SetFinishTileAsNext(float ypos) {
        int i = GetTileForPosition(ypos);
        int j = (i + 1) % tiles.Length;
        int k = (j + 1) % tiles.Length;

        tiles[k].gameObject.SetActive(false);
        cache.PutObject(tiles[j].gameObject);

        TileProp t = GetTileProp(game.GetLastTile());
        SetTileAt(t, j, i);
    }

    private TileProp GetTileProp(string tile) {
        return cache.GetObject(tile).GetComponent<TileProp>();
    }

    public float GetNextTileStartPosition(float ypos) {
        return GetNextTile(ypos).transform.position.y;
    }

    public TileProp GetCurrentTile(float ypos) {
        int i = GetTileForPosition(ypos);
        return tiles[i];
    }

    public TileProp GetNextTile(float ypos) {
        int i = GetTileForPosition(ypos);
        int j = (i + 1) % tiles.Length;
        return tiles[j];
    }

    /// <summary>
    /// Tile 0 gets lpos -1 and keeps its own position. Each later tile i is stacked on tile i-1.
    /// Setting ctile to the last index makes index 0 the lowest tile.
    /// </summary>
    public void CreateInitialLine() {
        collectiblesSetter.NewGame();
        distance = 0;
        for (int i = 0; i < tiles.Length; ++i) {
            SetTileAt(GetTileProp(game.GetNextTile()), i, i - 1);
        }
        ctile = tiles.Length - 1;
    }

    /// <summary>
    /// Walks upward from the lowest tile and returns the first tile whose bottom is at or below
    /// ypos while the next tile's bottom is above it. For example, with bottoms at 0, 10 and 20 and
    /// a ypos of 15, it returns the second tile. If ypos is below every tile, it returns -1.
    /// </summary>
    private int GetTileForPosition(float ypos) {
        for (int i = 0; i < tiles.Length; ++i) {
            int k = (GetFirstTileIndex() + i) % tiles.Length;
            int j = (GetFirstTileIndex() + i + 1) % tiles.Length;
            if (tiles[k].transform.position.y <= ypos) {
                // The topmost tile has none above it: the ring wraps to the lowest.
                if (i == tiles.Length - 1 || tiles[j].transform.position.y > ypos) {
                    return k;
                }
            }
        }

        return -1;
    }

    public void UpdateTiles() {
        int i = GetFirstTileIndex();

        // The lowest tile is recycled once its top is more than one tile height below zero. For a
        // 10-high tile at y -25, -25 + 20 < 0 holds. At most one tile is recycled per call.
        if (tiles[i].transform.position.y + 2 * tiles[i].TileHeight < 0) {
            string tileName = game.GetNextTile();

            // A null name leaves the ring unchanged, so the old tile stays in place.
            if (null != tileName) {
                cache.PutObject(tiles[i].gameObject);
                TileProp t = GetTileProp(tileName);
                SetTileAt(t, i, ctile);
                // The recycled slot becomes the new top, and the slot after it becomes the lowest
                // tile.
                ctile = i;
            }
        }


    }

    private int GetFirstTileIndex() {
        // In the ring, the slot after the topmost tile is the lowest one. With 4 tiles and ctile
        // 3, this returns 0.
        return ctile == tiles.Length - 1 ? 0 : ctile + 1;
    }

    private void SetTileAt(TileProp tile, int pos, int lpos) {
        tiles[pos] = tile;
        // The tile records where it starts along the track, and the collectibles setter receives
        // the distance where it ends.
        tile.StartsAtDistance = distance;
        distance += tile.TileHeight;
        collectiblesSetter.SetTileCollectibles(tile, distance);
        tiles[pos].transform.parent = this.parent;
        // The new tile's bottom is placed at the top of the lpos tile, so tiles stack without
        // gaps.
        if (0 <= lpos) { //positioning tiles
            tiles[pos].transform.position = new Vector3(tiles[pos].transform.position.x,
                tiles[lpos].transform.position.y + tiles[lpos].TileHeight, tiles[pos].transform.position.z);
        }
    }

    public float CalculateWholeDistance() {
        float h = 0;
        string[] allTiles = game.GetAllTiles();
        // Starts at index 1, so the height of allTiles[0] is not counted. Each tile is borrowed
        // from the cache only to read its height and is returned at once.
        for (int i = 1; i < allTiles.Length; ++i) {
            TileProp tile = cache.GetObject(allTiles[i]).GetComponent<TileProp>();
            h += tile.TileHeight;
            cache.PutObject(tile.gameObject);
        }
        return h;
    }

    public void AddRelayPoint(RelayPoint p) {
        p.transform.parent = parent;
        relayPoints.Add(p);
    }

    public void RemoveRelayPoint(RelayPoint p) {
        relayPoints.Remove(p);
        // Tagged relay points came from the pool, as in GetNewRelayPoint, so they go back to the
        // shared cache. Other relay points are destroyed.
        if ("RELAY_POINT".Equals(p.tag)) {
            Controller.c.GetCache().PutObject(p.gameObject);
        } else {
            GameObject.Destroy(p.gameObject);
        }
    }

    public void ClearRelayPoints() {

        // Runs backwards because RemoveRelayPoint removes the entry from the list being walked.
        for (int i = relayPoints.Count - 1; i >=0; --i) {
            RemoveRelayPoint(relayPoints[i]);
        }
        relayPoints.Clear();
    }

    public RelayPoint GetNewRelayPoint() {
        RelayPoint p = cache.GetObject("RELAY_POINT").GetComponent<RelayPoint>();
        p.transform.parent = parent;
        return p;
    }
}
