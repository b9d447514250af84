/*
 * Shows MultiplayerStateManager.msm.timeout as a lobby countdown, formatted again each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyTimer : MonoBehaviour
{
    [SerializeField]
    private Text timer;

    public void Update ()
    {
        // The timeout is taken in seconds and rounded to hundredths. 75.456 s gives 7546, then
        // hsec 46, sec 15, min 1 and "01:15:46"; with zero minutes it would read "15:46".
        int time = Mathf.RoundToInt (MultiplayerStateManager.msm.timeout * 100);
        int hsec = time % 100;
        time = time / 100;
        int sec = time % 60;
        time = time / 60;
        int min = time;
        // The output reads minutes:seconds:hundredths.
        timer.text = FormatTime (min, sec, hsec);
    }

    private string FormatTime (int min, int sec, int hsec)
    {
        var strBuilder = new System.Text.StringBuilder ();
        if (0 < min) {
            strBuilder.Append (FormatUnit (min)).Append (":");
        }
        strBuilder.Append (FormatUnit (sec)).Append (":");
        strBuilder.Append (FormatUnit (hsec));
        return strBuilder.ToString ();
    }

    private string FormatUnit (int u)
    {
        // A negative part, from a negative timeout, prints as 00. Values have at least two digits,
        // and larger ones keep all their digits, so 125 minutes prints as "125".
        return System.Math.Max (0, u).ToString ("00");
    }
}
