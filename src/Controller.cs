/*
 * Runs one runner session as a Unity component and keeps a static handle to itself. Each frame,
 * Update advances game time and then calls a routine for the current state: main menu, running or
 * dead. While running, it moves the track down, adds to distance and score, and keeps coordinates
 * near zero. Awake sets up currency, stats, tiles and a cache, and shows the day's word as
 * character objects that return to the cache after a second. StartNewGame must run before play
 * begins, collectibles arrive through GenericItemCollected, and keyboard shortcuts change
 * challenge dates, level, progress and currencies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Controller : MonoBehaviour
{
	/// <summary>
	/// Seconds of shield and wings given each time Reborn continues a run.
	/// </summary>
	private const float CONTINUE_GAME_SHIELD_AND_WINGS_TIME = 3.0f;
	/// <summary>
	/// Seconds spent in PlayerIsDead before Reborn runs by itself.
	/// </summary>
	private const float PLAYER_DEAD_WAIT_TIME = 2.0f;
	/// <summary>
	/// Seconds after the first Update before the Awake character objects go back to the cache.
	/// </summary>
	private const float DESTROY_INIT_OBJECT_TIME = 1.0f;

	public PlayerController playerController;
	public CollectibleUIController collectibleUIController;
	private CurrencyController currencyController;
	private AdvanceCollectiblesSetter collectiblesSetter;
	/// <summary>
	/// Stays true until DestroyInitObjects empties initObjects, after which Update no longer calls
	/// it.
	/// </summary>
	private bool areInitObjectsNotDestroyed = true;
	/// <summary>
	/// Holds the CHAR and PROG_CHAR objects taken from the cache in Awake, two per character of the
	/// day's word.
	/// </summary>
	private Stack<GameObject> initObjects = new Stack<GameObject>();
	public bool isDemoMode;
	public bool isScalableMode;
	public DCProgressController dcpc;

	private AudioController ac;

	public GameObject playView;
	public GameObject toBeCached;
	private Cache cache;

	/// <summary>
	/// Track position: MovePlayerForward lowers its y by each frame's step and ShiftOffset raises
	/// it, and every change is copied into gameTiles.position.
	/// </summary>
	private Vector3 cpos;
	/// <summary>
	/// Distance covered in the current game, zeroed by NewGame and increased by GetDS on moving
	/// frames; RunToTheEnd may overwrite it.
	/// </summary>
	private float distance;

	private float speedFactor = 1;
	private float speed = 2.0f;

	private float playerDeadElapsedTime;

	private GameStats gameStats;

	private int currentGameTimesContinued;

	public Animator gemCollectedAnim;

	float destroyTimer = 0f;

	/// <summary>
	/// Set by DailyChallengeCompleted, then cleared by MovePlayerForward on the first non-moving
	/// frame, where it saves the character controller.
	/// </summary>
	private bool mustSaveDC = false;

	private float score;
	/// <summary>
	/// Distance and GameRunningTime at the last scoring step, so UpdateScore only scores what
	/// happened since.
	/// </summary>
	private float lastScoreDistance;
	private float lastScoreTime;

	/// <summary>
	/// Assigned in Awake, so it refers to whichever Controller woke last.
	/// </summary>
	public static Controller c
	{
		get;
		private set;
	}

	public bool IsMoving
	{
		get;
		set;
	}
	
	public bool IsDialogVisible
	{
		get;
		set;
	}
	
	public UpdateState currentState
	{
		get;
		private set;
	}
	public GameTiles gameTiles
	{
		get;
		private set;
	}
	public float totalDistance
	{
		get;
		private set;
	}

	public delegate void FinishLineReachedDelegate(float atDistance, RelayPoint[] finishPoints);
	public FinishLineReachedDelegate FinishLineReachedCallback;

	public enum UpdateState
	{
		InMainMenu,
		GameIsRunning,
		PlayerIsDead
	}

	public void Awake()
	{
		Controller.c = this;

		currentState = UpdateState.InMainMenu;
		currencyController = new CurrencyController();
		collectibleUIController.NewGame();

		ac = GetComponent<AudioController>();

		gameStats = GameStats.GetGameStats(isDemoMode);
		cache = GetComponent<Cache>();

		this.gameTiles = new GameTiles(5, null);

		DravodexAnalytics.analytics.LogEvent("Game", "Started", "MainMenu", gameStats.Level);

		UIController.uic.HideShop();

		collectiblesSetter = new AdvanceCollectiblesSetter();
		this.gameTiles.collectiblesSetter = collectiblesSetter;

		// Each character of today's trimmed word gets two objects at x = 10 + i, one at y 10 and
		// one at y 0; a five-letter word pushes ten objects.
		char[] chars = Texts.GetWordForDayOfYear(DateTime.Now.DayOfYear).Trim().ToCharArray();
		for (int i = 0; i < chars.Length; i++)
		{
			GameObject obj = cache.GetObject("CHAR");
			obj.transform.position = new Vector2(10 + i, 10f);
			obj.GetComponent<CollectibleCharactersController>().SetText(chars[i].ToString());
			initObjects.Push(obj);

			obj = cache.GetObject("PROG_CHAR");
			obj.transform.position = new Vector2(10 + i, 0f);
			obj.GetComponent<CollectibleCharactersController>().SetText(chars[i].ToString());
			initObjects.Push(obj);
		}
	}

	void DestroyInitObjects()
	{
		// destroyTimer counts from the first Update; once it passes one second, the whole stack is
		// popped back into the cache in a single frame.
		destroyTimer += Time.deltaTime;

		if (DESTROY_INIT_OBJECT_TIME < destroyTimer)
		{
			areInitObjectsNotDestroyed = false;
			while (0 < initObjects.Count)
			{
				cache.PutObject(initObjects.Pop());
			}
		}
	}

	// Update is called once per frame
	public void Update()
	{
		GameTime.UpdateTime();

		if (areInitObjectsNotDestroyed)
		{
			DestroyInitObjects();
		}

		switch (this.currentState)
		{
		case UpdateState.PlayerIsDead:
			this.PlayerDeadUpdate();
			break;
		case UpdateState.GameIsRunning:
			this.GameRunningUpdate();
			break;
		case UpdateState.InMainMenu:
			this.UpdateMainMenu();
			break;
		}

		// Keys 1 to 4 move the challenge start or end date by one day, and .Date cuts the result
		// to midnight.
		if (Input.GetKeyDown("1"))
		{
			collectiblesSetter.charController.challengeStartedTime= collectiblesSetter.charController.challengeStartedTime.AddDays(-1).Date;
			print ("challenge started time: " + collectiblesSetter.charController.challengeStartedTime);
		}

		if (Input.GetKeyDown("2"))
		{
			collectiblesSetter.charController.challengeStartedTime = collectiblesSetter.charController.challengeStartedTime.AddDays(1).Date;
			print ("challenge started time: " + collectiblesSetter.charController.challengeStartedTime);
		}

		if (Input.GetKeyDown("3"))
		{
			collectiblesSetter.charController.challengeEndedTime = collectiblesSetter.charController.challengeEndedTime.AddDays(-1).Date;
			print ("challenge ended time: " + collectiblesSetter.charController.challengeEndedTime);
		}

		if (Input.GetKeyDown("4"))
		{
			collectiblesSetter.charController.challengeEndedTime = collectiblesSetter.charController.challengeEndedTime.AddDays(1).Date;
			print ("challenge ended time: " + collectiblesSetter.charController.challengeEndedTime);
		}

		if (Input.GetKeyDown("5"))
		{
			collectiblesSetter.charController.challengeDay -= 1;
			print ("challenge day: " + collectiblesSetter.charController.challengeDay);

		}

		if (Input.GetKeyDown("6"))
		{
			collectiblesSetter.charController.challengeDay += 1;
			print ("challenge day: " + collectiblesSetter.charController.challengeDay);
		}

		if (Input.GetKeyDown("7"))
		{
			collectiblesSetter.charController.nextChar -= 1;
			print ("next char: " + collectiblesSetter.charController.nextChar);
		}

		if (Input.GetKeyDown("8"))
		{
			collectiblesSetter.charController.nextChar += 1;
			print ("next char: " + collectiblesSetter.charController.nextChar);
		}


		// r resets stats and the character controller; d deletes every PlayerPrefs key and writes
		// that to disk.
		if (Input.GetKeyDown("r"))
		{
			gameStats.ResetAll();
			collectiblesSetter.charController.Reset();
		}

		if (Input.GetKeyDown("d"))
		{
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
		}

		// n drops the current tiles and restarts at the current level, keeping the training
		// setting.
		if (Input.GetKeyDown("n"))
		{
			this.gameTiles.DestroyTiles();
			this.StartNewGame(new Game(gameStats.Level, 0), collectiblesSetter.AreOnlyPowerUpsEnabled);
		}
			
		if (Input.GetKeyDown("+") || Input.GetKeyDown("l"))
		{
			gameStats.SetLevel(gameStats.Level + 1);
		}

		if (Input.GetKeyDown("-"))
		{
			gameStats.SetLevel(gameStats.Level - 1);
		}

		// The period and comma keys change progress by 0.1, with no bound applied here.
		if (Input.GetKeyDown("."))
		{
			gameStats.CurrentProgress += 0.1f;
		}

		if (Input.GetKeyDown(","))
		{
			gameStats.CurrentProgress -= 0.1f;
		}

		if (Input.GetKeyDown("c"))
		{
			dcpc.ShowProgress();
		}

		if (Input.GetKeyDown("y"))
		{
			currencyController.CreditAmmount(DebitableItem.DebitalbeItemType.GEMS, 15);
		}

		if (Input.GetKeyDown("z"))
		{
			currencyController.CreditAmmount(DebitableItem.DebitalbeItemType.COINS, 100);
		}
	}

	void UpdateMainMenu()
	{
		
	}

	void UpdateScore()
	{
		if (IsMoving)
		{
			// Distance traveled
			float ddistance = distance - lastScoreDistance;

			// Time passed
			float dtime = GameTime.GameRunningTime - lastScoreTime;

			// Correct distance, if runner is not moving (or close to)
			float cdistance = Mathf.Max (0f, Mathf.Min (1f, ddistance / (dtime * 8f))) * ddistance;

			// Scoring slows when progress is slow. Moving 0.4 in 0.1 s gives a ratio of 0.4 / 0.8
			// = 0.5, so 0.2 counts. At 8 units/s or faster the full distance counts.
			// GetScoreFactor already doubles for score x2.
			score += cdistance * GetScoreFactor ();

			// These marks move only on moving frames, so time spent stopped is counted in the next
			// dtime and lowers the scoring ratio for that first step.
			lastScoreDistance = distance;
			lastScoreTime = GameTime.GameRunningTime;
		}
	}

	void PlayerDeadUpdate()
	{
		PlayerDeadInGameUpdate();
	}

	void PlayerDeadInGameUpdate()
	{
		playerDeadElapsedTime += Time.deltaTime;

		// Every death is continued: once more than two seconds have passed, Reborn puts the state
		// back to running.
		if (playerDeadElapsedTime > PLAYER_DEAD_WAIT_TIME)
		{
			this.Reborn();
		}
	}

	public void StartNewGame(Game game, bool isTrainingGame)
	{
		// The setter is the one shared with gameTiles in Awake, so it holds the flag before
		// NewGame builds the first line.
		collectiblesSetter.AreOnlyPowerUpsEnabled = isTrainingGame;

		toBeCached.SetActive(true);
		playView.SetActive(true);
		this.NewGame(game);
	}

	public void DestroyGame()
	{
		// With playerController null, GetDS falls back to the speed without the player's factor.
		playerController = null;
		toBeCached.SetActive(false);
		playView.SetActive(false);
		this.currentState = UpdateState.InMainMenu;
		if (null != this.gameTiles)
		{
			this.gameTiles.DestroyTiles();
		}
		Speedometer.s.Hide();
		GameProgressController.gpc.Hide();
	}

	private void NewGame(Game game)
	{
		IngameStats.GetIGS().NewGame(game);
		// Reset score
		score = 0f;
		lastScoreDistance = 0f;
		lastScoreTime = 0f;
		// Reset distance
		distance = 0f;
		// Reset collectibles state
		collectibleUIController.NewGame();
		// Reset tiles and line state machine
		gameTiles.game = game;
		// gameTiles.game must be set before the line is created, and totalDistance below is
		// measured only after that.
		gameTiles.CreateInitialLine();

		currentState = UpdateState.GameIsRunning;
		currentGameTimesContinued = 0;
		// Distance was just zeroed, so the factor becomes 1.0, or 1.0 times haste if haste is
		// still active.
		this.UpdateSpeedFactor();

		mustSaveDC = false;

		Speedometer.s.Show();
		GameProgressController.gpc.Show();
		totalDistance = gameTiles.CalculateWholeDistance();
		GameProgressController.gpc.Reset();
	}

	public float GetProgress()
	{
		// Fraction of the track covered, for example 150 of 300 gives 0.5.
		return distance / totalDistance;
	}

	private void FinishGame()
	{
		// Mathf.RoundToInt rounds halves to even, so 12.5 becomes 12.
		IngameStats.GetIGS().Score = Mathf.RoundToInt(score);
	}

	private void Reborn()
	{
		ac.PlayContinueGame();
		playerDeadElapsedTime = 0f;
		currentGameTimesContinued += 1;
		// Power-ups are cleared first, so a continue always starts with just the fresh
		// three-second shield and wings.
		collectibleUIController.ResetAll();
		collectibleUIController.ActivateShield(CONTINUE_GAME_SHIELD_AND_WINGS_TIME);
		collectibleUIController.ActivateWings(CONTINUE_GAME_SHIELD_AND_WINGS_TIME);
		playerController.ContinueGame();
		currentState = UpdateState.GameIsRunning;
	}


	private void GameRunningUpdate()
	{
		// The order is: move the track, update the tiles at the new position, then recentre if the
		// track has gone past the limit.
		MovePlayerForward();
		gameTiles.UpdateTiles();
		ShiftOffset();
	}

	private void MovePlayerForward()
	{
		if (IsMoving)
		{
			this.UpdateScore();
			this.UpdateSpeedFactor();

			float ds = this.GetDS();
			this.distance += ds;
			// The track moves down by the same step that distance goes up.
			cpos.y -= ds;
			gameTiles.position = cpos;
		}
		else if (mustSaveDC)
		{
			mustSaveDC = false;
			collectiblesSetter.charController.SaveAll();
		}
	}

	// Shifts all objects in the game coordinates to be centered on zero (prevents float overflow)
	private void ShiftOffset(float offset = 50f)
	{
		// With offset 50, a y of -50.2 becomes -0.2 and every tile is shifted by -50 to match.
		if (gameTiles.position.y < -offset)
		{
			cpos.y += offset;
			gameTiles.position = cpos;
			gameTiles.ShiftAllTiles(-offset);
		}
	}

	public void RunToTheEnd()
	{
		// The finish tile is made next, and the player is placed 0.001 above its start at x 0 so
		// the player is just inside it.
		gameTiles.SetFinishTileAsNext(playerController.transform.position.y);
		float offset = gameTiles.GetNextTileStartPosition(playerController.transform.position.y);
		playerController.transform.position = new Vector3(0f, offset + (0.001f), playerController.transform.position.z);

		// A positive multiplayer finish distance replaces the local distance, minus the tile
		// offset.
		if (0f < MultiplayerManager.mm.finishLineDistance)
		{
			distance = MultiplayerManager.mm.finishLineDistance - offset;
		}
	}

	public float GetDS()
	{
		if (null == playerController)
		{
			// For example, speed 2, factor 1.25 and deltaTime 0.02 give a step of 0.05, which is
			// then scaled by the player's factor when a player is set.
			return speed * speedFactor * Time.deltaTime;
		}
		return speed * speedFactor * Time.deltaTime * playerController.SpeedFactor;
	}

	private void UpdateSpeedFactor()
	{
		// At distance 50 the factor is 1.25 and at 100 it reaches the 1.5 cap; haste multiplies
		// after the cap, so the result can go above 1.5.
		speedFactor = Mathf.Min(1.5f, 1.0f + distance / 200.0f);

		if (collectibleUIController.haste.ItemActive())
		{
			speedFactor *= ((HasteCollectibleProgressController)collectibleUIController.haste).GetSpeedFactor();
		}
	}

	private void KillPlayer()
	{
		GetComponent<AudioController>().PlayGameOver();
		currencyController.Save();
		// Leaving GameIsRunning makes the two death entry points below ignore any later calls
		// until Reborn.
		this.currentState = UpdateState.PlayerIsDead;
	}

	public void PlayerOffLine()
	{
		if (this.currentState == UpdateState.GameIsRunning)
		{
			KillPlayer();
			playerController.OffLine();
		}
	}

	public void PlayerCrashedInMovingTile()
	{
		if (this.currentState == UpdateState.GameIsRunning)
		{
			KillPlayer();
			playerController.CrashInMovingTile();
		}
	}
		
	public void FinishLineReached(float atDistance, RelayPoint[] finishPoints)
	{
		FinishGame();
		// The score is written into IngameStats before the callback runs.
		FinishLineReachedCallback(atDistance, finishPoints);
		print ("FINISH LINE REACHED!");
	}


	public float GetCurrentSpeed() { return speed * speedFactor; }
	public float GetSpeedFactor() { return speedFactor; }

	public int GetScoreFactor() {
		int scoreFactor = collectibleUIController.scoreX2.ItemActive() ? 2 : 1;
		// For example, score x2 at level NewTileController.FIRST + 2 gives 2 * 3 = 6.
		return scoreFactor * (gameStats.Level - NewTileController.FIRST + 1);
	}

	#region COLLECTIBLES

	public void GenericItemCollected(string tag)
	{
		// Tags not listed here are ignored.
		switch (tag)
		{
		case "GEM":
			this.PlayGemCollected();
			this.GemPickedUp();
			break;
		case "GOLD_COIN":
		case "SILVER_COIN":
		case "BRONZE_COIN":
			this.CoinPickedUp(tag);
			break;
		case "SHIELD":
			ac.PlayShieldCollected();
			collectibleUIController.ActivateShield();
			break;
		case "WINGS":
			ac.PlayWingsCollected();
			collectibleUIController.ActivateWings();
			break;
		case "HASTE":
			ac.PlayHasteCollected();
			collectibleUIController.ActivateHaste();
			break;
		case "SCORE_X2":
			ac.PlayScoreX2Collected();
			collectibleUIController.ActivateScore();
			break;
		}
	}

	private void GemPickedUp()
	{
		IngameStats.GetIGS().AddGems(1);
	}

	private void CoinPickedUp(string type)
	{
		ac.PlayCoinCollected();

		// Each of the three coin types adds one coin.
		switch (type)
		{
		case "BRONZE_COIN":
			IngameStats.GetIGS().AddCoins(1);
			break;
		case "SILVER_COIN":
			IngameStats.GetIGS().AddCoins(1);
			break;
		case "GOLD_COIN":
			IngameStats.GetIGS().AddCoins(1);
			break;
		}
	}

	public void DCCharCollected(char c)
	{
		ac.PlayCharCollected();
		// CharCollected returning true completes the daily challenge, which rewards gems and flags
		// a save.
		if (collectiblesSetter.charController.CharCollected())
		{
			DailyChallengeCompleted();
		}
		dcpc.ShowProgress();
	}

	public void PlayGemCollected()
	{
		gemCollectedAnim.Play("GemAnim4");
		ac.PlayGemCollected();
	}

	#endregion

	// GETTERS AND SETTERS

	public int GetScore() { return (int) score;	}
	public float GetDistance () { return distance; }
	/// <summary>
	/// A new game stays at distance 0 until the first move, so until then the getters below report
	/// wallet totals.
	/// </summary>
	public bool IsGameStarted() { return 0 < distance; }
	public GameStats GetGameStats () {	return gameStats; }
	public Cache GetCache() { return cache; }
	public AudioController GetAudioController() { return ac; }

	public void DailyChallengeCompleted()
	{
		mustSaveDC = true;

		gemCollectedAnim.Play("GemAnim4");
		ac.PlayDCComplete();

		// The gem reward equals the current challenge day number.
		IAPController.iapc.AddGems(collectiblesSetter.charController.GetChallengeDay());
	}

	public CharsConroller GetCharsController() { return this.collectiblesSetter.charController; }
	public CurrencyController GetCurrencyController() { return this.currencyController; }

	public int GetCurrentCoins()
	{
		// Before the first move, wallet coins from IAPController are returned; after it, the
		// in-game total is returned.
		return IsGameStarted() ? IngameStats.GetIGS().GetTotalCoins() : IAPController.iapc.GetCoins();
	}

	public int GetCurrentGems()
	{
		return IsGameStarted() ? IngameStats.GetIGS().GetTotalGems() : IAPController.iapc.GetGems();
	}
}
