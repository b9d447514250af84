/*
 * Tracks a room's waiting and countdown state with a per-state timeout in seconds. Event methods
 * set the state and flag a change. Update reports that change to MultiplayerManager on the next
 * frame, counts the timeout down, and advances the state when it runs out.
 */
using UnityEngine;

public class MultiplayerStateManager : MonoBehaviour {
	public enum States{
		SearchingForGame,
		WaitingForPlayers,
		WaitingForPlayersTimeout,
		WaitingForOtherPlayers,
		WaitingForMasterToStart,
		StartingGame,
		InGame,
        InFinishGame,
        InGameFinished,
	}

	private const float WAITING_FOR_PLAYERS_TIMEOUT = 300.0f;
	private const float WAITING_FOR_OTHER_PLAYERS_TIMEOUT = 30.0f;
	/// <summary>
	/// The extra 0.1 s lets the countdown report 3 just after starting.
	/// </summary>
	private const float STARTING_GAME_TIME = 3.1f;

	public static MultiplayerStateManager msm;
	
	private bool stateHasChanged = false;

	public float timeout {get; set;}
	public States state { get; private set; }

	public void Awake(){
		msm = this;
		timeout = 0;
	}

	public void InitiateNewGame(){
		state = States.SearchingForGame;
		stateHasChanged = true;
	}

	public void NewGameCreated(){
		// 0 others waits up to 300 s; 1 or 2 others wait 30 s; 3 or more let the master start the
		// countdown while the rest wait for it.
		if(0 == PhotonNetwork.otherPlayers.Length){
			state = States.WaitingForPlayers;
			timeout = WAITING_FOR_PLAYERS_TIMEOUT;
		}
		else if(0 < PhotonNetwork.otherPlayers.Length && 2 >= PhotonNetwork.otherPlayers.Length){
			state = States.WaitingForOtherPlayers;
			timeout = WAITING_FOR_OTHER_PLAYERS_TIMEOUT;
		}
		else if(PhotonNetwork.player.isMasterClient){
			state = States.StartingGame;
			timeout = STARTING_GAME_TIME;
		}
		else{
			state = States.WaitingForMasterToStart;
		}
		stateHasChanged = true;
	}

	public void PlayerJoined(){
		// A third other player fills a four-player room and starts the countdown.
		if(PhotonNetwork.otherPlayers.Length == 3){
			state = States.StartingGame;
			timeout = STARTING_GAME_TIME;
			stateHasChanged = true;
		} else if(PhotonNetwork.otherPlayers.Length == 1){
			DravodexAnalytics.analytics.LogEvent("MultiplayerGame", "WaitingForPlayer", "Random", (int)timeout);
			state = States.WaitingForOtherPlayers;
			timeout = WAITING_FOR_OTHER_PLAYERS_TIMEOUT;
			stateHasChanged = true;
		}
	}

	public void PlayerLeft(){
		if(state == States.WaitingForMasterToStart){
			state = States.WaitingForOtherPlayers;
			timeout = WAITING_FOR_OTHER_PLAYERS_TIMEOUT;			
			stateHasChanged = true;
		} else if(state == States.WaitingForOtherPlayers){
			// Staying in WaitingForOtherPlayers restarts the timer without flagging a change.
			state = (PhotonNetwork.otherPlayers.Length > 0) ? States.WaitingForOtherPlayers : States.WaitingForPlayers;
			if(state == States.WaitingForPlayers){
				timeout = WAITING_FOR_PLAYERS_TIMEOUT;
				stateHasChanged = true;
			}else{
				timeout = WAITING_FOR_OTHER_PLAYERS_TIMEOUT;
			}
		}
	}

	public void StartNewGameCountdown(){
		state = States.StartingGame;
		timeout = STARTING_GAME_TIME;
		stateHasChanged = true;
	}

	public void Update(){
		if(stateHasChanged){
			stateHasChanged = false;
			gameObject.GetComponent<MultiplayerManager>().MultiplayerStateChanged(state);
		}
		var oldTime = timeout;
		if(0.0f < timeout){
			timeout -= Time.deltaTime;
			UpdateCountDown(timeout, oldTime);
			if(0.0f >= timeout){
				TimeOut();
			}
		}
	}

	private void UpdateCountDown(float newTime, float oldTime){
		if(state == States.StartingGame){
			var i = Mathf.Round(newTime);
			// Fires when time crosses a whole second: going from 3.02 to 2.98 gives i = 3, so 3 is
			// reported, and crossing 0 reports 0.
			if(timeout < i && i < oldTime){
				gameObject.GetComponent<MultiplayerManager>().OnCountDown(Mathf.RoundToInt(i));
			}
		}
	}

	private void TimeOut(){
		// StartingGame becomes InGame, and waiting alone times out. A master waiting with others
		// starts the countdown; every other case stays unchanged.
		if(state == States.StartingGame){
			state = States.InGame;
			stateHasChanged = true;
		}else if(state == States.WaitingForPlayers){
			DravodexAnalytics.analytics.LogEvent("MultiplayerGame", "WaitingForPlayers", "Timeout", 30);
			state = States.WaitingForPlayersTimeout;
			stateHasChanged = true;
		} else if(PhotonNetwork.player.isMasterClient && state == States.WaitingForOtherPlayers){
			DravodexAnalytics.analytics.LogEvent("MultiplayerGame", "WaitingForOtherPlayers", "Timeout", PhotonNetwork.otherPlayers.Length);
			StartNewGameCountdown();
		}
	}
}
