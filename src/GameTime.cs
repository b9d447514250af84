/*
 * Holds a static clock for the current race, fed by UpdateTime once per frame. NewGame resets it,
 * and GameStarted starts the in-game clock. FirstPlayerFinished shortens the remaining allowance,
 * and IsOverdue reports when the allowance has run out.
 */
using UnityEngine;

public class GameTime {

    public const float MAX_TIME_PER_TILE = 6f;
    public const float MAX_DELAY_AFTER_THE_WINNER = 45f;

    public static float TotalTime { get; private set; }
    public static float CurrentGameTime { get; private set; }
    public static float GameRunningTime { get; private set; }
    public static float MaxGameTimeLeft { get; private set; }
    public static bool IsGameRunning { get; private set; }

    public GameTime() {}

    public static void NewGame(Game game) {
        TotalTime = 0;
        CurrentGameTime = 0;
        GameRunningTime = 0;
        IsGameRunning = false;
        // The allowance scales with track length. For example, 10 tiles give 60 seconds.
        MaxGameTimeLeft = game.GameTilesCount() * MAX_TIME_PER_TILE;
    }

    public static void GameStarted(Game game) {
        IsGameRunning = true;
        MaxGameTimeLeft = game.GameTilesCount() * MAX_TIME_PER_TILE;
    }

    public static void GameFinished() {
        IsGameRunning = false;
    }

    public static void UpdateTime() {
        TotalTime += Time.deltaTime;
        if (IsGameRunning) {
            CurrentGameTime += Time.deltaTime;
        }

        // Once CurrentGameTime has become positive, it stays positive after GameFinished. That
        // means running time and the countdown keep advancing until NewGame resets them.
        if (0 < CurrentGameTime) {
            GameRunningTime += Time.deltaTime;
            MaxGameTimeLeft -= Time.deltaTime;
        }
    }

    public static void FirstPlayerFinished() {
        // This replaces whatever time was left, whether it was more or less than 45 seconds.
        MaxGameTimeLeft = MAX_DELAY_AFTER_THE_WINNER;
    }

    public static bool IsOverdue() {
        return 0 > MaxGameTimeLeft;
    }

    public static void SetTotalTime(float time) {
        GameTime.TotalTime = time;
    }

    public static void SetCurrentGameTime(float time) {
        GameTime.CurrentGameTime = time;
    }
}
