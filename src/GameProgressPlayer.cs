/*
 * Moves one marker up a vertical track to show a fraction of progress, and tints its label and
 * sprites. The controller fills min and max in its Awake. Reset puts the marker back at min and
 * hides it and its death marker, doing nothing once Unity has destroyed the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameProgressPlayer : MonoBehaviour {

    public float progress { get; private set; }
    [SerializeField]
    Text nickname;
    [SerializeField]
    GameObject player, line, death;

    public float min, max;

    bool isNotDestroyed = true;

    public void SetColor(Color c) {
        nickname.color = c;
        player.GetComponent<SpriteRenderer>().color = c;
        line.GetComponent<SpriteRenderer>().color = c;
    }

    public void ShowDeath() {
        death.SetActive(true);
    }

    public void HideDeath() {
        death.SetActive(false);
    }

    public void OnDestroy() {
        isNotDestroyed = false;
    }

    public void SetName(string name) {
        nickname.text = name;
    }

    public bool IsNicknameSet() {
        return !string.IsNullOrEmpty(nickname.text.Trim());
    }

    public void SetProgress(float progress) {
        this.progress = progress;
        // Linear mapping, with no clamping: progress 0 lands on min and 1 on max, so with min 0
        // and max 4, progress 0.25 gives y = 1.
        float y = min + (max - min) * progress;
        transform.position = new Vector3(transform.position.x, y, transform.position.z);
    }

    public void Reset() {
        if (isNotDestroyed) {
            transform.position = new Vector3(transform.position.x, min, transform.position.z);
            HideDeath();
            Hide();
        }
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }
}
