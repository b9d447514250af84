/*
 * End-of-run dialog for both single player and multiplayer. The mode chosen by ShowMultiplayer or
 * ShowSingleplayer decides where replay and back-to-menu go and whose finish times are listed.
 * Show fills the run stats, places a preview of the next level's tile under its own camera, hides
 * the player rows and starts NextLevelController counting. UpdateFinishedPlayers later reveals one
 * row per finished player. Hide returns the preview tile to the object cache and brings the score
 * view back.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Facebook.Unity;

public class RunFinishedDialogController : DialogController
{
    /// <summary>
    /// Holds the result rows. It must have at least as many entries as there are finished players,
    /// because UpdateFinishedPlayers indexes it directly.
    /// </summary>
    public RunFinishedPlayerPosition[] players;
    [SerializeField]
    private Camera nextLevelCamera;
    [SerializeField]
    private Text finishPoisText;
    [SerializeField]
    private Text multiplierText;
    [SerializeField]
    private Text gemsText;
    [SerializeField]
    private Text coinsText;
    [SerializeField]
    private GameObject levelUnlocked;
    ScoreView scoreView;
    bool isLevelDone;
    GameObject nextTile;

    /// <summary>
    /// The dialog counts as multiplayer until one of the Show variants sets the mode.
    /// </summary>
    private bool isMultiplayer = true;

    public void ShowMultiplayer()
    {
        isMultiplayer = true;
        Show();
    }

    public void ShowSingleplayer()
    {
        isMultiplayer = false;
        Show();
    }

	public override void Show ()
    { 
        base.Show();
        levelUnlocked.SetActive(false);
        SetStats();

        nextLevelCamera.gameObject.SetActive(true);
        // This runs before StartCounting, which may raise GameStats.gs.Level, so the preview uses
        // the level as it was when the run ended.
        InitNextLevel();

        // All rows start hidden, and UpdateFinishedPlayers turns on only the rows it fills.
        foreach (var player in players)
        {
            player.gameObject.SetActive(false);
        }

        ScoreView.sv.Hide();
        Controller.c.collectibleUIController.ResetAll();

        this.GetComponent<NextLevelController>().StartCounting();
    }

    public void PlayAgain()
    {
        if (isMultiplayer)
        {
            MultiplayerManager.mm.PlayAgain();
        }
        else
        {
            SinglePlayerManager.spm.PlayAgain();
        }
    }

    public void BackToMainMenu()
    {
        if (isMultiplayer)
        {
            MultiplayerManager.mm.BackToMainMenu();
        }
        else
        {
            SinglePlayerManager.spm.BackToMainMenu();    
        }
    }

    private void SetStats()
    {
        finishPoisText.text = IngameStats.GetIGS().FinishPos.ToString();
        multiplierText.text = "x" + IngameStats.GetIGS().Factor.ToString();
        gemsText.text = IngameStats.GetIGS().GetTotalGems().ToString();
        coinsText.text = IngameStats.GetIGS().GetTotalCoins().ToString();
    }

    public override void Hide()
    {
        nextLevelCamera.gameObject.SetActive(false);
        DestroyNextLevel();
        base.Hide();
        ScoreView.sv.Show();
    }

    public void UpdateFinishedPlayers()
    {
        if (isMultiplayer)
        {
            // Row i shows finishedPlayers[i], and the player's name is looked up by that player's
            // Id.
            for (int i = 0; i < MultiplayerManager.mm.finishedPlayers.Count; i++)
            {
                players[i].gameObject.SetActive(true);
                players[i].SetPlayerName(MultiplayerManager.mm.playerNames[MultiplayerManager.mm.finishedPlayers[i].Id]);
                players[i].SetPlayerTime(FormatFinishTime(MultiplayerManager.mm.finishedPlayers[i]));
            }
        }
        else
        {
            players[0].gameObject.SetActive(true);
            players[0].SetPlayerName(DataHolder.dh.playerData.nickname);
            players[0].SetPlayerTime(FormatFinishTime(SinglePlayerManager.spm.finishedStats));
        }
    }

    private string FormatFinishTime(PlayerPosition pp)
    {
        // The leader shows an absolute time, while others show their gap to the first finisher.
        // Example: a leader at 12.5 and this player at 14.0 gives "+1.5s". F1 keeps one decimal.
        if (pp.Position == 0)
        {
            return String.Format("{0:F1}s", pp.Time);
        }
        else
        {
            return String.Format("+{0:F1}s", pp.Time - MultiplayerManager.mm.finishedPlayers[0].Time);
        }  
    }

    private void InitNextLevel()
    {
        // With isLevelDone false, the tile one past the current level is shown. A null tile name
        // leaves the dialog with no preview.
        string nextTileName = NewTileController.TileAt(GameStats.gs.Level + (isLevelDone ? 0 : 1));
        if (nextTileName == null) return;
        nextTile = Controller.c.GetCache().GetObject(nextTileName);
        nextTile.transform.localScale = Vector3.one;
        // The tile keeps its own depth and is placed 4 units below the camera's centre, so it sits
        // in the camera's view.
        nextTile.transform.position = new Vector3(nextLevelCamera.transform.position.x, nextLevelCamera.transform.position.y - 4f, nextTile.transform.position.z);
    }

    private void DestroyNextLevel()
    {
        // The null check and reset make a second Hide, or a Hide with no preview, do nothing.
        // Scale is restored before the tile goes back to the cache.
        if (null != nextTile)
        {
            nextTile.transform.localScale = Vector3.one;
            Controller.c.GetCache().PutObject(nextTile);
            nextTile = null;
        }
    }
}
