/*
 * Picks random tile names for a run. The level caps how far into the ordered tiles array a pick
 * can reach. GetNextTile rejects any pick equal to either of the two previous results, so no tile
 * repeats within three consecutive picks.
 */
using UnityEngine;

public class NewTileController {
	public const int FIRST = 4;
	private string lt;
	private string llt;
	private int level;
	public static string[] tiles = { 
		"TILE_3",
		"MTILE_1", 
		"TILE_6", 
		"MTILE_5",
		"TILE_15",
		"TILE_16",
		"MTILE_2", 
		"TILE_9", 
		"MTILE_6",
		"TILE_8",
		"MTILE_3", 
		"TILE_14",
		"TILE_10",
		"MTILE_7",
		"TILE_4", 
		"MTILE_4", 
		"TILE_2",
		"MTILE_11", 
		"TILE_7",
		"TILE_17",
		"MTILE_15", 
		"TILE_5",
		"MTILE_10",
		"TILE_11", 
		"MTILE_12", 
		"TILE_13",
		"TILE_12", 
		"MTILE_14",
		"TILE_18",
		"MTILE_16",
		"TILE_19",
		"MTILE_17",
		"TILE_20",
		"MTILE_18",
		"TILE_21",
		"MTILE_19",
		"TILE_22",
		"TILE_23",
		"MTILE_21",
		"TILE_24",
		"TILE_25",
		"MTILE_23",
		"TILE_26",
		"MTILE_24",
		"TILE_27",
		"MTILE_25",
		"TILE_28",
		"MTILE_26",
		"TILE_29"
	};

	public static int MAX_LEVEL = tiles.Length-1;

	public NewTileController(int level) {
		this.level = level;
		Debug.Log("this.levl: " + this.level);
		Debug.Log("tiles: " + tiles.Length);
	}

	private string GetRandomTile() {
		// Rounding Random.value*level gives 0 to level, with both end values half as likely. For
		// example, level 3 picks index 0 with about 1/6 chance and index 1 with about 1/3. Values
		// past the array end are clamped to the last tile.
		int tilenum = (int)Mathf.Round(Random.value*level);
		if(tilenum >= tiles.Length) {
			tilenum = tiles.Length-1;
		}
		return tiles[tilenum];
	}

	public string GetNextTile() {
		string next = GetRandomTile();
		// The loop ends only when a third distinct tile is reachable, so level needs to be at
		// least 2.
		while(next.Equals(lt) || next.Equals(llt)) {
			next = GetRandomTile();
		}
		llt = lt;
		lt = next;
		return next;
	}

	public static string TileAt(int pos) {
		if(tiles.Length > pos && pos >= 0) {
			return tiles[pos];
		}
		return null;
	}

	public int MaxTiles() {
		return tiles.Length;
	}
}
