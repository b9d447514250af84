/*
 * Runs a singleton panel of progress markers held near the left screen edge and hands out hidden
 * markers for reuse. Awake sets the static instance, positions the panel, gives every marker the
 * vertical range between start and end, then hides the panel. In scalable mode the position is
 * recomputed each frame.
 */
using UnityEngine;

public class GameProgressController : MonoBehaviour {

    public static GameProgressController gpc { get; private set; }
    [SerializeField]
    GameProgressPlayer[] player;
    [SerializeField]
    Transform start, end;

    public void Awake() {
        gpc = this;
        CalcPosition();
        CalcMinMax();
        Hide();
    }

    void CalcPosition() {
        float h = Camera.main.orthographicSize;
        // Half the visible width in world units: orthographicSize 5 on a 16:9 screen gives about
        // 8.9, so x is about -8.1.
        float width = h * ((float)Screen.width / (float)Screen.height);
        transform.position = new Vector3(-width + 0.8f, 2.5f, transform.position.z);
    }

    void CalcMinMax() {
        foreach( var p in player) {
            p.min = start.position.y;
            p.max = end.position.y;
        }
    }

    public void Update() {
        if (Controller.c.isScalableMode) {
            CalcPosition();
        }
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public GameProgressPlayer GetNextPlayer() {
        GameProgressPlayer result = player[0];
        // The last inactive marker wins; if every marker is active, the first one is shown and
        // returned again.
        foreach (var p in player) {
            if (!p.gameObject.activeSelf) {
                result = p;
            }
        }
        result.Show();
        return result;
    }

    public void ReturnPlayer(GameProgressPlayer p) {
        p.Reset();
    }

    public void Reset() {
        foreach (var p in player) {
            p.Reset();
        }
    }
}
