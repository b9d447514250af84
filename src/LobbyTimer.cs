using UnityEngine;
using UnityEngine.UI;

public class LobbyTimer : MonoBehaviour
{
    [SerializeField]
    private Text timer;

    public void Update ()
    {
        // timeout is treated as seconds; ×100 gives hundredths. For example, 75.5 gives 7550,
        // which shows as 01:15:50.
        int time = Mathf.RoundToInt (MultiplayerStateManager.msm.timeout * 100);
        int sec = time % 100;
        time = time / 100;
        int min = time % 60;
        time = time / 60;
        int hour = time;
        // hour, min and sec are passed in as min, sec and hsec, so the output reads
        // minutes:seconds:hundredths.
        timer.text = FormatTime (hour, min, sec);
    }

    private string FormatTime (int min, int sec, int hsec)
    {
        var strBuilder = new System.Text.StringBuilder ();
        // The leading unit appears only when it is nonzero.
        if (0 < min) {
            strBuilder.Append (FormatUnit (min)).Append (":");
        }
        strBuilder.Append (FormatUnit (sec)).Append (":");
        strBuilder.Append (FormatUnit (hsec));
        return strBuilder.ToString ();
    }

    private string FormatUnit (int u)
    {
        // Negative values are clamped to 00.
        return System.Math.Max (0, u).ToString ("00");
    }
}
