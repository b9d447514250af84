/*
 * Start sets the LayoutElement's minimum height once to a fraction of screen height; 0.06 of a
 * 1920 px screen gives 115.2.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendUIElementMinHeight : MonoBehaviour {
    [SerializeField]
    private float heightFactorFromScreen = 0.06f;

	void Start () {
        float minHeight = Screen.height * heightFactorFromScreen;
        GetComponent<LayoutElement>().minHeight = minHeight;
    }
}
