/*
 * Animates the end-of-run screen. The run's score counts up from zero while a cover image reveals
 * the level progress bar, and then a sign shows if the next level was unlocked. StartCounting does
 * all the bookkeeping first: it adds this run's progress to the stored progress, unlocks the next
 * level once the sum reaches 1, and saves. Only after that does Update animate toward those
 * results. OnEnable must run before StartCounting, because it decides whether any level remains. A
 * player short of 1 can buy the unlock with gems through UnlockNextLevel.
 */
using UnityEngine;
using UnityEngine.UI;

public class NextLevelController : MonoBehaviour {
    [SerializeField]
    private Image coverImage;
    [SerializeField]
    private Text scoreText;
    [SerializeField]
    GameObject finishedSign;
    [SerializeField]
    GameObject commingSoon;
    [SerializeField]
    Text gemsToUnlock;

    float cscore;
    float ctime;
    float lastPST;
    float progressFactor = 10;

    float progress;
    float cprogress;

    bool isUpdating;
    bool isUnlocked;
    bool noMorLevels;

    /// <summary>
    /// This is the exponent of the full-level gem price in GetGemsToUnclock.
    /// </summary>
    float magic = 1.8694216f;

    private bool isNotFinished = true;

    private float currentProgress;

	public void OnEnable () {
        isUpdating = false;
        print("current progress: " + GameStats.gs.CurrentProgress);
        print("this game progress: " + IngameStats.GetIGS().GetCurrentProgress());
        finishedSign.SetActive(false);
        // No levels remain once the level reaches the last tile index. In that case the bar is
        // shown full and no unlock or purchase is offered.
        noMorLevels = GameStats.gs.Level >= NewTileController.tiles.Length - 1;
        commingSoon.SetActive(noMorLevels);
	}

    public void StartCounting()
    {
        cscore = 0;
        cprogress = 0;
        ctime = 0;
        lastPST = 0;
        isUpdating = true;
        isNotFinished = true;
        // progress is the stored progress before this run, and currentProgress is what this run
        // adds.
        progress = GameStats.gs.CurrentProgress;
        currentProgress = IngameStats.GetIGS().GetCurrentProgress();

        if (noMorLevels) {
            coverImage.fillAmount = 1;
            GameStats.gs.CurrentProgress = 0;
            isUnlocked = false;
        } else
        {
            // Example: stored 0.8 plus this run's 0.3 gives 1.1, which unlocks the next level.
            // Stored progress then resets to 0, and the 0.1 over 1 is not carried forward.
            isUnlocked = currentProgress + progress >= 1;
            if (isUnlocked)
            {
                GameStats.gs.CurrentProgress = 0;
                GameStats.gs.SetLevel(GameStats.gs.Level + 1);
            }
            else
            {
                GameStats.gs.CurrentProgress = progress + currentProgress;
            }
        }
        IngameStats.GetIGS().Save();

        if (null != gemsToUnlock)
        {
           // The price is computed after CurrentProgress was updated above, so it counts this
           // run's progress.
           gemsToUnlock.text = noMorLevels ? "0" : GetGemsToUnclock().ToString();
        }
    }

    public void Update()
    {
        if (isNotFinished) {
            // The score first, so the frame that reaches the total also fills the bar to it.
            UpdateCurrentScore();
            if (!noMorLevels)
            {
                UpdateCurrentProgress();
            }
        }
    }

    void UpdateCurrentProgress()
    {
        float totalScore = IngameStats.GetIGS().GetTotalScore();
        // The bar starts at the stored progress and grows with the share of the score counted so
        // far. Example: stored 0.4, run 0.3 and half the score counted give 0.55, so the cover
        // fill is 0.45. With a total of 0, the bar stays at the stored value.
        cprogress = Mathf.Min(1f, totalScore == 0 ? progress : (progress + currentProgress * (cscore / totalScore)));
        coverImage.fillAmount = 1 - cprogress;
    }

    void UpdateCurrentScore()
    {
        ctime += Time.deltaTime;
        float totalScore = IngameStats.GetIGS().GetTotalScore();
        // The count speeds up over time: at ctime 1 it is 10 × 2^1.85 ≈ 36. It is clamped to the
        // total so the equality check below can end the count, and a total of 0 finishes on the
        // first frame.
        cscore = (int)Mathf.Round(Mathf.Min(totalScore, ctime * progressFactor * Mathf.Pow(1 + ctime, 1.85f)));
        if (cscore == totalScore)
        {
            Finish();
        }
        if (cscore < totalScore)
        {
            // The gap between tick sounds starts at 0.26 s and shrinks as counting goes on, down
            // to 0.06 s once lastPST reaches 6 s.
            float dif = 0.26f - Mathf.Min(0.2f, lastPST / 30f);
            if (lastPST + dif < ctime)
            {
                AudioController.ac.PlayScoreCount();
                lastPST += dif;
            }
        }
        scoreText.text = Mathf.RoundToInt(cscore).ToString();
    }

    private void Finish()
    {
        isNotFinished = false;
        // The sign and the sound appear only when the level was unlocked; otherwise counting
        // simply stops.
        if (isUnlocked)
        {
            finishedSign.SetActive(true);
            AudioController.ac.PlayExcellent();
        }
    }

    public int GetGemsToUnclock()
    {
        if (isUnlocked)
        {
            return 0;
        }

        // The full-level price is (player level + 1) raised to magic. Only the missing share of
        // progress is charged, rounded up, so stored progress of 0.75 costs a quarter of that
        // price.
        float fullLevelGems = Mathf.Pow(GameStats.gs.GetPlayerLevel() + 1, magic);
        return Mathf.CeilToInt(fullLevelGems * (1 - GameStats.gs.CurrentProgress));
    }

    public void UnlockNextLevel()
    {
        if (!isUnlocked && !noMorLevels)
        {
            BuyUnlock();
        }
    }

    /// <summary>
    /// If SpendGems reports failure, nothing is unlocked and the not-enough-gems dialog opens
    /// instead.
    /// </summary>
    private void BuyUnlock()
    {
        int gemsSpent = this.GetGemsToUnclock();
        if (IAPController.iapc.SpendGems(gemsSpent))
        {
            UnlockBought();
        }
        else
        {
            UIController.uic.ShowNotEnoughGemsInfoDialog();
        }
    }

    private void UnlockBought()
    {
        // This mirrors the unlock branch of StartCounting and then jumps the animation to its end:
        // Finish stops Update, the cover is cleared and the full score is shown.
        isUnlocked = true;
        GameStats.gs.CurrentProgress = 0;
        GameStats.gs.SetLevel(GameStats.gs.Level + 1);
        Finish();
        coverImage.fillAmount = 0;
        scoreText.text = IngameStats.GetIGS().GetTotalScore().ToString();
        gemsToUnlock.text = "0";
        IngameStats.GetIGS().Save();
        // The run's stats were saved when counting started, so that Save does nothing here.
        GameStats.gs.SaveAll();
    }
}
