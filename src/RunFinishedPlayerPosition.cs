/*
 * One result row of the run-finished dialog; the dialog passes in a name and a finish time that
 * are already formatted.
 */
using UnityEngine;
using UnityEngine.UI;

public class RunFinishedPlayerPosition : MonoBehaviour
{
    public Text playerNameText;
    public Text TimeElapsedText;

    public void SetPlayerName(string name)
    {
        playerNameText.text = name;
    }

    public void SetPlayerTime(string time)
    {
        TimeElapsedText.text = time;
    }
}
