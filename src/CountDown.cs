/*
 * Countdown overlay: SetCountDown shows each number with a beep, then "GO!" with a go sound, and
 * Update hides the overlay once "GO!" has been visible for half a second. A sound plays only when
 * the value differs from the previous call, so a repeated number stays silent.
 */
using UnityEngine;
using UnityEngine.UI;

public class CountDown : MonoBehaviour
{
    public Text countDownText;

    private float goTextVisibleFor = 0.5f;
    private float goTextTime;
    private int last = -1;

    private bool isTimeRunningOut;

    public void Show ()
    {
        // Only a finished countdown (last at 0 or below) is reset. A fresh run can then sound
        // again, while a countdown still in progress keeps its last number and does not beep
        // twice.
        if (last <= 0) {
            last = -1;
        }
        gameObject.SetActive (true);
        isTimeRunningOut = false;
    }

    public void SetCountDown (int cd)
    {
        if (0 == cd) {
            if (last != cd) {
                AudioController.ac.PlayGo ();
            }
            countDownText.text = "GO!";
            goTextTime = goTextVisibleFor;
            isTimeRunningOut = true;
        } else {
        
            if (last != cd) {
                AudioController.ac.PlayBeep ();
            }
            countDownText.text = "" + cd;
        }
        last = cd;
    }

    public void Update ()
    {
        if (isTimeRunningOut) {
            goTextTime -= Time.deltaTime;
            if (0 >= goTextTime) {
                gameObject.SetActive (false);
            }
        }
    }
}
