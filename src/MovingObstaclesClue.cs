/*
 * Sets the moving-tiles warning label on wake and deactivates itself once GetDistance passes
 * HIDE_DISTANCE.
 */
using UnityEngine;
using UnityEngine.UI;

public class MovingObstaclesClue : MonoBehaviour {

    public const float SHOW_DISTANCE = 10f;
    public const float HIDE_DISTANCE = 15f;

    [ SerializeField ] private Text avoidMovingTilesText;

    public void Awake() {
        avoidMovingTilesText.text = Texts.AwareMovingTiles;
    }

    public void Update() {
        // Strictly greater: at exactly 15 the clue stays visible.
        if (Controller.c.GetDistance() > HIDE_DISTANCE) {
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
