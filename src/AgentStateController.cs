/*
 * Drives an automated multiplayer player through a state machine that advances once per Update
 * call. It waits for a room to be listed, waits WaitForPlayerBeforeJoiningTime while that room
 * holds exactly one player, joins, waits for the game to run, pauses a random 4.5 to 5.5 s, waits
 * until movement is enabled, and then steers the autopilot. The fields state and waitingTime are
 * shared by all states; waitingTime counts up in some states and down in one. Losing the room, or
 * being left as its only player, goes back to the main menu and restarts the cycle, while
 * FinishLineReached and FinalDestinationReached are called from outside to enter the end states.
 */
using System;
using UnityEngine;

public class AgentStateController
{
    private enum AgentState { WaitingForRoom, WaitingForPlayers, JoiningRoom, WaitingForGame, WaitingToStart, RandomTimeBeforeStart, InGame, InAutopilot, InFinalDestination};

    public float WaitForPlayerBeforeJoiningTime { get; set; }

    const float WAIT_IN_FINAL_DESTINATION = 3f;

    /// <summary>
    /// Holds seconds elapsed in WaitingForPlayers and InFinalDestination, and seconds remaining in
    /// RandomTimeBeforeStart. It is reset to 0 by BackToWaitForARoom, by BackToMainMenu and when
    /// the countdown ends.
    /// </summary>
    private float waitingTime;

    private Navigator navigator = new Navigator();

    public int RunsCount { get; set; }

    private PlayerController[] players;

    /// <summary>
    /// Starts as WaitingForRoom, the first enum value.
    /// </summary>
    private AgentState state;

    public AgentStateController()
    {
        WaitForPlayerBeforeJoiningTime = 5f;
        RunsCount = 0;
    }

    public void Update()
    {
        // InAutopilot has no case here, so after FinishLineReached the controller does nothing
        // until FinalDestinationReached is called.
        switch (state)
        {
            case AgentState.WaitingForRoom: UpdateWaitingForRoom(); break;
            case AgentState.WaitingForPlayers: UpdateWaitingforPlayers(); break;
            case AgentState.JoiningRoom: UpdateJoiningRoom(); break;
            case AgentState.WaitingForGame: UpdateWaitingForGame(); break;
            case AgentState.RandomTimeBeforeStart: UpdateRandomTimeBeforeStart(); break;
            case AgentState.WaitingToStart: UpdateWaitingToStart(); break;
            case AgentState.InGame: UpdateInGame(); break;
            case AgentState.InFinalDestination: UpdateInFinalDestination(); break;
        }
    }

    public void StartNew()
    {
        BackToWaitForARoom();
        // A fresh random nickname is made on every cycle, including each return from the main
        // menu.
        DataHolder.dh.CreateRandomNickname();
    }

    private void UpdateWaitingForRoom()
    {
        var rooms = PhotonNetwork.GetRoomList();
        // Only the number of listed rooms matters here; the player count is checked in the next
        // state.
        if (0 < rooms.Length)
            state = AgentState.WaitingForPlayers;
    }

    private void UpdateWaitingforPlayers()
    {
        var rooms = PhotonNetwork.GetRoomList();

        waitingTime += Time.deltaTime;
        // Only rooms[0] is inspected. It is joined once the wait has elapsed while it holds
        // exactly one player. If it already holds two or more players, the wait restarts from
        // zero. With the default 5 s, a one-player room is joined on the first frame where
        // waitingTime reaches 5.
        if (rooms.Length == 0)
            BackToWaitForARoom();
        else if(waitingTime >= WaitForPlayerBeforeJoiningTime && rooms[0].playerCount == 1)
        {
            // Joining goes through the main menu's multiplayer flow. The next state then polls
            // PhotonNetwork.inRoom.
            MainMenuDialogController.mm.PlayMultiplayer();
            state = AgentState.JoiningRoom;
        }
        else if(1 < rooms[0].playerCount)
        {
            BackToWaitForARoom();
        }
    }

    private void BackToWaitForARoom()
    {
        state = AgentState.WaitingForRoom;
        waitingTime = 0;
    }

    public void UpdateJoiningRoom()
    {
        if (PhotonNetwork.inRoom)
            state = AgentState.WaitingForGame;
    }

    private void UpdateWaitingForGame()
    {
        // If the room is lost, or this is its only player, the controller aborts to the main menu.
        if (!PhotonNetwork.inRoom || PhotonNetwork.room.playerCount == 1)
            BackToMainMenu();
        else if(Controller.c.currentState == Controller.UpdateState.GameIsRunning)
        {
            // Random.value lies in [0,1], so the pause lasts 4.5 to 5.5 s. The navigator lays out
            // its first points and the run is counted at this same moment.
            waitingTime = UnityEngine.Random.value + 4.5f;
            state = AgentState.RandomTimeBeforeStart;
            navigator.NewGame();
            RunsCount++;
        }
    }

    private void UpdateRandomTimeBeforeStart()
    {
        waitingTime -= Time.deltaTime;
        // Overshoot is clamped to 0, which is the value InFinalDestination later counts up from.
        if (0 >= waitingTime)
        {
            waitingTime = 0;
            state = AgentState.WaitingToStart;
        }
    }

    private void UpdateWaitingToStart()
    {
        if (!PhotonNetwork.inRoom || PhotonNetwork.room.playerCount == 1)
            BackToMainMenu();
        else if (Controller.c.playerController.IsMovingEnabled)
            GameStarted();
    }

    private void GameStarted()
    {
        Debug.Log("game started");
        state = AgentState.InGame;
        StartInGame();
    }

    private void StartInGame()
    {
        Controller.c.playerController.StartAutoPilot();
        Controller.c.playerController.SpeedFactor = 1f;
        // The player array is captured once per game and reused, and the lookups below skip
        // entries that have become null.
        players = NUtils.GetAllPlayers();
    }

    private void UpdateInGame()
    {
        if (!PhotonNetwork.inRoom || PhotonNetwork.room.playerCount == 1)
            BackToMainMenu();
        else
            UpdatePlayerState();
    }

    /// <summary>
    /// Returns the index of the other player with the lowest progress. Starting from a minimum of
    /// 2, only progress below 2 can qualify. If no other player qualifies, it falls back to the own
    /// player's index, which makes the comparison in CalcSpeedFactor neutral.
    /// </summary>
    private int GetLastPlayer()
    {
        float min = 2f;
        int result = -1;
        for(int i = 0; i < players.Length; i++)
        {
            if (null != players[i] && players[i].GetProgress() < min && !players[i].photonView.isMine)
            {
                min = players[i].GetProgress();
                result = i;
            }
        }
        return result == -1 ? GetMinePlayer() : result;
    }

    /// <summary>
    /// Mirror of GetLastPlayer: returns the index of the other player with the highest progress.
    /// Only progress above 0 can qualify, and with no such player it falls back to the own player's
    /// index.
    /// </summary>
    private int GetFirstPlayer()
    {
        float max = 0f;
        int result = -1;
        for (int i = 0; i < players.Length; i++)
        {
            if (null != players[i] && players[i].GetProgress() > max && !players[i].photonView.isMine)
            {
                max = players[i].GetProgress();
                result = i;
            }
        }
        return result == -1 ? GetMinePlayer() : result;
    }

    private int GetMinePlayer()
    {
        for (int i = 0; i < players.Length; i++)
        {
            if (null != players[i] && players[i].photonView.isMine)
                return i;
        }
        // Returns index 0 when no owned player is found in the array.
        return 0;
    }

    private void UpdatePlayerState()
    {
        CalcSpeedFactor();
        // The autopilot speed is the game's current speed multiplied by the centring factor, which
        // ranges from 0.5 to 3.5.
        Controller.c.playerController.autopilot.speed = Controller.c.GetCurrentSpeed() * CalcCenterThePlayerSpeedFactor();
        Controller.c.IsMoving = !Controller.c.playerController.isPlayerDeath;
        // Maps SpeedFactor from 0.6..1.4 onto -1..1 for the speedometer. For example, 1.2 becomes
        // 0.5.
        Speedometer.s.SetSpeed((Controller.c.playerController.SpeedFactor - 1f) / 0.4f);
    }

    private void CalcSpeedFactor()
    {
        float mineProgress = players[GetMinePlayer()].GetProgress();
        float firstProgress = players[GetFirstPlayer()].GetProgress();
        float lastProgress = players[GetLastPlayer()].GetProgress();

        // Ahead of the leading opponent, the bot slows by 8 times its lead, capped at 0.4. Mine
        // 0.53 against first 0.50 gives 1 - min(0.4, 0.24) = 0.76. Behind the last opponent it
        // speeds up the same way; otherwise the factor stays 1.
        if (firstProgress < mineProgress)
        {
            Controller.c.playerController.SpeedFactor = 1f - Mathf.Min(0.4f, (mineProgress - firstProgress) * 0.4f * 20);
        }
        else if (mineProgress < lastProgress)
        {
            Controller.c.playerController.SpeedFactor = 1f + Mathf.Min(0.4f, (lastProgress - mineProgress) * 0.4f * 20);
        }
        else
        {
            Controller.c.playerController.SpeedFactor = 1f;
        }
    }

    private float CalcCenterThePlayerSpeedFactor()
    {
        // dist is the camera's y minus the player's y, clamped to [-2,2] and mapped linearly onto
        // [0.5,3.5]. A player 2 below the camera gives 3.5, a level player gives 2.0, and a player
        // 2 above gives 0.5.
        float maxDist = 2f;
        float dist = Camera.main.transform.position.y - Controller.c.playerController.transform.position.y;
        dist = Math.Max(-maxDist, Math.Min(maxDist, dist));
        return 0.5f + 3f * (dist + maxDist) / (2 * maxDist);
    }

    public void FinishLineReached(float atDistance, RelayPoint[] finishPoints)
    {
        Debug.Log("finish line reached");
        state = AgentState.InAutopilot;
        // The autopilot keeps a fixed speed of 2 while the controller waits for
        // FinalDestinationReached.
        Controller.c.playerController.autopilot.speed = 2f;
        GameTime.GameFinished();
    }

    public void FinalDestinationReached()
    {
        state = AgentState.InFinalDestination;
    }

    private void UpdateInFinalDestination()
    {
        // Counts up from the value left by earlier states, which is normally 0 after
        // RandomTimeBeforeStart, so the hold lasts 3 s.
        waitingTime += Time.deltaTime;
        if (WAIT_IN_FINAL_DESTINATION <= waitingTime)
            BackToMainMenu();
    }

    private void BackToMainMenu()
    {
        // Relay points are cleared before leaving the room. StartNew then restarts the cycle at
        // WaitingForRoom with a zeroed timer.
        navigator.ClearAllRelayPoints();
        waitingTime = 0;
        MultiplayerManager.mm.BackToMainMenu();
        StartNew();
    }
}
