/*
 * Holds a run's ordered list of tile names and hands them out one at a time through a cursor. The
 * list is built randomly for a level, supplied by the caller, or parsed from JSON. Generated and
 * supplied lists start with TILE_0 and end with TILE_1, while JSON-loaded lists are kept exactly
 * as stored. ToJson writes version, level and tiles, and the JSON constructor reads them back
 * after checking the version.
 */
using SimpleJSON;
using UnityEngine;
using System.Text;

public class Game {
    private const string VERSION = "version";
    private const string LEVEL = "level";
    private const string TILES = "tiles";

    public const int CURRENT_GAME_VERSION = 1;
    /// <summary>
    /// CheckVersion rejects saved games below this version, and any higher version is accepted.
    /// </summary>
    public const int MIN_SUPPORTED_GAME_VERSION = 1;

    public int Level { get; private set; }

    private string[] tiles;
    private int currentTile;

    public Game(int level, int tilesCount = 0) {
        // A count of zero or less is derived from the level instead, so level FIRST + 5 gives 30 +
        // 5 = 35 tiles.
        if (0 >= tilesCount) {
            tilesCount = CalcTilesCount(level);
        }
        Debug.Log("create game level " + level + " with " + tilesCount + " tiles");
        Level = level;
        tiles = new string[tilesCount];
        GenerateRandomTiles();
        SetBorderTiles();
    }

    public Game(int level, string[] tiles) {
        Level = level;
        this.tiles = tiles;
        // The caller's array is used directly, so its first and last entries are overwritten in
        // place. It must hold at least one element.
        SetBorderTiles();
    }

    public Game(string json) {
        FromJson(json);
    }

    private int CalcTilesCount(int level) {
        return 30 + level - NewTileController.FIRST;
    }

    public int GetPlayerGameLevel() {
        return Level - NewTileController.FIRST + 1;
    }

    private void GenerateRandomTiles() {
        NewTileController ntc = new NewTileController(Level);
        // Skips index 0 and the last index, which SetBorderTiles fills.
        for (int i = 1; i < tiles.Length - 1; i++) {
            tiles[i] = ntc.GetNextTile();
        }
    }

    private void SetBorderTiles() {
        tiles[0] = "TILE_0";
        tiles[tiles.Length - 1] = "TILE_1";
    }

    public string[] GetAllTiles() {
        return tiles;
    }

    public string GetNextTile() {
        // The post-increment returns the current tile and then advances. Once the cursor passes
        // the end, every call returns null.
        return HasMoreTiles() ? tiles[currentTile++] : null;
    }

    public string GetLastTile() {
        return tiles[tiles.Length - 1];
    }

    private bool HasMoreTiles() {
        return currentTile < tiles.Length;
    }

    public string ToJson() {
        StringBuilder sb = new StringBuilder();
        sb.Append("{\"" + VERSION + "\":" + CURRENT_GAME_VERSION + ",");
        sb.Append("\"" + LEVEL + "\":" + Level + ",");
        // tiles[0] is read without a length check, so the list must be non-empty. Names are
        // written unescaped, so they must not contain quotes.
        sb.Append("\"" + TILES + "\":[\"" + tiles[0] + "\"");
        for (int i = 1; i < tiles.Length; i++) {
            sb.Append(",\"" + tiles[i] + "\"");
        }
        sb.Append("]}");
        return sb.ToString();
    }

    private void FromJson(string json) {
        var n = JSON.Parse(json);
        // The version is checked before level and tiles are read, so an unsupported save throws
        // NotSupportedGameVersion before any state is set.
        CheckVersion(n[VERSION].AsInt);
        Level = n[LEVEL].AsInt;
        InitTiles(n[TILES].AsArray);

    }

    private void InitTiles(JSONArray arr) {
        tiles = new string[arr.Count];
        for (int i = 0; i < tiles.Length; i++) {
            tiles[i] = arr[i].Value;
        }
    }

    private void CheckVersion(int version) {
        if (Game.MIN_SUPPORTED_GAME_VERSION > version) {
            throw new NotSupportedGameVersion();
        }
    }

    public int GameTilesCount() {
        return tiles.Length;
    }

    public class NotSupportedGameVersion : System.Exception {
    }
}
