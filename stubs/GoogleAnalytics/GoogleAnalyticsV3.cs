// Stand-in for the Google Analytics plugin for Unity (GoogleAnalyticsV3): nothing is sent anywhere;
// each hit is printed and kept until DispatchHits "sends" (prints and clears) them.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public readonly List<string> PendingHits = new List<string>();

    public void LogScreen(string title)
    {
        Hit("screen " + title);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Hit("event " + eventCategory + " | " + eventAction + " | " + eventLabel + " | " + value);
    }

    public void DispatchHits()
    {
        Debug.Log("GoogleAnalytics: dispatched " + PendingHits.Count + " hits");
        PendingHits.Clear();
    }

    public void Dispose()
    {
        Debug.Log("GoogleAnalytics: disposed, " + PendingHits.Count + " hits not dispatched");
    }

    private void Hit(string hit)
    {
        PendingHits.Add(hit);
        Debug.Log("GoogleAnalytics: " + hit);
    }
}
