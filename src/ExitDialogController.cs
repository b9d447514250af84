/*
 * Exit saves all stats, logs the exit, disposes analytics and then quits the application.
 */
using UnityEngine;

public class ExitDialogController : MonoBehaviour
{

    public void Exit ()
    {
        GameStats.gs.SaveAll ();
        DravodexAnalytics.analytics.LogExit ();
        DravodexAnalytics.analytics.Dispose ();
        Application.Quit ();
    }
}
