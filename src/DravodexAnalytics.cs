/*
 * Sends game analytics to Google Analytics, or only writes them to the Unity log when logging is
 * forced or the local player is a robot. Awake publishes the instance through the static field so
 * other classes can log without a reference. Start reports the opening screen, and Dispose flushes
 * and releases the tracker.
 */
using UnityEngine;

public class DravodexAnalytics : MonoBehaviour {
    public static DravodexAnalytics analytics;
    public GoogleAnalyticsV3 googleAnalytics;
    public TapjoyAnalytics tapjoyAnalytics;
    public bool printLogs;

    /// <summary>
    /// Read again on every call, so changes to printLogs or the robot flag take effect immediately.
    /// Assumes MultiplayerManager.mm is already assigned.
    /// </summary>
    private bool PrintOnly { get { return printLogs || MultiplayerManager.mm.isRobot; } }
	
    public void Awake() {
        analytics = this;
    }

    public void Start()
    {
        if (!PrintOnly)
        {
            googleAnalytics.LogScreen("New Game");
            // Pushes the queued hit right away rather than waiting for the tracker's own dispatch.
            googleAnalytics.DispatchHits();
        }
    }

    public void LogEvent(string category, string action, string label, long value)
    {
        if(PrintOnly)
            Debug.Log("Analytics Log Event: " + category + " | " + action + " | " + label + " | " + value);
        else
            googleAnalytics.LogEvent(category, action, label, value);
	}

    public void LogScreen(string screen)
    {
        if(PrintOnly)
            Debug.Log("Analytics Log Screen: " + screen);
        else
            googleAnalytics.LogScreen(screen);
	}

    public void LogExit()
    {
        LogEvent("Exit Dialog", "Exit", "Exit the Game", 0);
    }

    public void Dispose()
    {
        if (!PrintOnly)
        {
            // Pending hits are dispatched before Dispose, so events queued near shutdown are still
            // sent.
            googleAnalytics.DispatchHits();
            googleAnalytics.Dispose();
        }
    }
}
