/*
 * A background layer built from a line of game tiles. It drifts downward and, once it has moved
 * past its height, jumps back above the screen with a new speed.
 */
using System;
using UnityEngine;

public class GameBGElement: MonoBehaviour {
    GameTiles gameTiles;
    Boolean isInitialized;
    float speed;
    float maxHeight;
    static float[] speeds = { 0.5f, 0.8f, 1.2f };
    static int cspeed = 1;

    public void InitNew(int tiles, float scale = 1, float xoffs = 0) {
        gameTiles = new GameTiles(tiles, transform);
        gameTiles.game = new Game(NewTileController.MAX_LEVEL, tiles);
        gameTiles.CreateInitialLine();
        UpdateSpeed();
        // Computed before SetScale, which then multiplies it by the scale.
        maxHeight = gameTiles.GetTotalVisibleLength() + Camera.main.orthographicSize;
        isInitialized = true;
        SetScale(scale);
        SetOffs(xoffs);
    }

    void SetScale(float scale) {
        transform.localScale = new Vector3(scale, scale, 1);
        maxHeight *= scale;
    }

    void SetOffs(float xoffs) {
        transform.position = new Vector3(xoffs, 
                                         transform.position.y, 
                                         1);

    }

    void MoveJustAboveTheScreen() {
        float moveFor = Camera.main.orthographicSize * 2;
        transform.position = new Vector3(
            transform.position.x,
            moveFor,
            transform.position.z
        );
        UpdateSpeed();
    }

    void UpdateSpeed() {
        // cspeed is static, so all elements share one round-robin over the speeds. The first call
        // moves it from 1 to 2, giving 1.2 plus up to 0.3.
        cspeed = (cspeed + 1) % speeds.Length;
        this.speed = speeds[cspeed] + UnityEngine.Random.value * .3f;
    }

    public void Update() {
        if (isInitialized) {
            float delta = speed * Time.deltaTime;
            MoveDown(delta);
            // Uses the absolute offset, so the reset triggers once y passes maxHeight in either
            // direction.
            if (Mathf.Abs(transform.position.y) > maxHeight) {
                MoveJustAboveTheScreen();
            }
        }
    }

    void MoveDown(float dy) {
        transform.position = new Vector3(
            transform.position.x,
            transform.position.y - dy,
            transform.position.z);
    }
}
