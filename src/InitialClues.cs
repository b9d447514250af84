/*
 * Fills five tutorial labels with text from Texts when the object wakes, then deactivates the
 * whole object on the first frame where Controller.c.GetDistance() is above zero; Show reactivates
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class InitialClues : MonoBehaviour {
    [ SerializeField ] private Text stayOnTheLineText;

    [ SerializeField ] private Text pressDownToMoveText;

    [ SerializeField ] private Text touchMeText;

    [ SerializeField ] private Text toPlayText;

    [ SerializeField ] private Text skipTutorialText;

    public void Awake() {
        stayOnTheLineText.text = Texts.StayOnTheLine;
        pressDownToMoveText.text = Texts.KeepTouching;
        touchMeText.text = Texts.TouchMe;
        toPlayText.text = Texts.ToPlay;
        skipTutorialText.text = Texts.SkipTutorial;   
    }

    public void Update() {
        // Once the object is inactive, Update stops running, so only an outside Show call brings
        // the clues back.
        if (Controller.c.GetDistance() > 0) {
            Hide();
        }
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void Show() {
        gameObject.SetActive(true);
    }
}
