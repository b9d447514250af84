/*
 * Fills the game-finished dialog's next-level, level-unlocked and coming-soon labels, plus the
 * unlock-level label if one is assigned, from Texts at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameFinishedDialogTextSetter : MonoBehaviour {
    [SerializeField]
    private Text nextLevel;
    [SerializeField]
    private Text levelUnlocked;
    [SerializeField]
    private Text unlockLevel;
    [SerializeField]
    private Text comingSoon;

    // Use this for initialization
    public void Start()
    {
        nextLevel.text = Texts.NextLevel;
        levelUnlocked.text = Texts.LevelUnlocked;
        // The unlock label is optional, so a dialog variant without that label can use this
        // component without an error.
        if (null != unlockLevel)
        {
            unlockLevel.text = Texts.UnlockLevel;
        }
        comingSoon.text = Texts.ComingSoon;
    }
}
