/*
 * Applies the shared static colour to this object's sprite once, at Start, so changing the colour
 * later only affects objects started afterwards.
 */
using UnityEngine;

public class MovingObstacleColor : MonoBehaviour {

    public static Color color = new Color(0f, 0f, 0f);

    private void Start() {
        GetComponent<SpriteRenderer>().color = color;
    }
}
