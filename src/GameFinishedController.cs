/*
 * Game-finished dialog whose show and hide toggle its GameObject and the Controller's
 * IsDialogVisible flag. When gc is unset, the Controller is found on first use through the
 * "GameController" tag.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameFinishedController : MonoBehaviour
{
    public Controller gc;

    public void ShowGameFinishedDialog ()
    {
        gameObject.SetActive (true);
        getGc().IsDialogVisible = true;
    }

    public void HidGameFinishedDialog() {
        gameObject.SetActive(false);
        getGc().IsDialogVisible = false;
    }

    private Controller getGc ()
    {
        if (null == gc) {
            gc = GameObject.FindGameObjectWithTag ("GameController").GetComponent<Controller> ();
        }
        return gc;
    }
}
