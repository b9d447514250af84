/*
 * Collects one player's stats for the current race in a lazily created shared instance. NewGame
 * clears them. Coins, gems and score are multiplied by Factor when totalled. Save moves the totals
 * into the persistent wallet and high score only once per game.
 */
using UnityEngine;

public class IngameStats {

    private static IngameStats igs;
    public int FinishPos { get; set; }
    public int Score { get; set; }
    int Coins { get; set; }
    int Gems { get; set; }
    public int Factor { get; set; }
    public float time { get; set; }
    const float magic = 2.897f;
    bool isNotSaved = true;
    public Game game {get; private set;}

    private IngameStats() {
        NewGame(null);
    }

    public static IngameStats GetIGS() {
        if (igs == null) {
            igs = new IngameStats();
        }
        return igs;
    }

    public void NewGame(Game game) {
        this.game = game;
        this.FinishPos = 1;
        this.Score = 0;
        this.Coins = 0;
        this.Gems = 0;
        this.time = 0;
        this.Factor = 1;
        this.isNotSaved = true;
    }

    public int GetTotalScore() {
        return Factor * Score;
    }

    public int GetTotalCoins() {
        return Factor * Coins;
    }

    public int GetTotalGems() {
        return Factor * Gems;
    }

    public void AddCoins(int amount) {
        Coins += amount;
    }

    public void AddGems(int amount) {
        Gems += amount;
    }

    public void Save() {
        // isNotSaved is cleared here and reset only by NewGame, so repeated Save calls do not
        // credit the rewards twice.
        if (isNotSaved) {
            IAPController.iapc.AddCoins(GetTotalCoins());
            IAPController.iapc.AddGems(GetTotalGems());
            // The high score only rises. A lower total leaves it unchanged.
            GameStats.gs.Highscore = Mathf.Max(GameStats.gs.Highscore, GetTotalScore());
            IAPController.iapc.Save();
            GameStats.gs.SaveAll();
            isNotSaved = false;
        }
    }

    public float GetCurrentProgress() {
        // An int score divided by a float threshold gives a fractional progress. For example, 90
        // points at level 2 gives 90 / 180 = 0.5.
        return GetTotalScore() / GetNextLevelAtScore(GameStats.gs.GetPlayerLevel());
    }

    public float GetNextLevelAtScore(float lvl = 1) {
        // The switch uses the rounded level, but the formula uses lvl as passed. At level 4,
        // 4^2.897 is about 55.5, which gives a threshold of about 832.
        switch (Mathf.RoundToInt(lvl)) {
            case 1:
                return 15;
            case 2:
                return 180;
            case 3:
                return 372;
            default:
                return Mathf.Pow(lvl, magic) * 15;
        }
    }
}
