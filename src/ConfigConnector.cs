/*
 * Downloads a remote settings JSON and gates startup on its min_v field: a value above 1 shows the
 * update dialog, and anything else marks the connector Connected.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class ConfigConnector : Connector
{
    public static string ANDROID_SETTINGS_URL = "http://www.games-studio.example/followthelineduel/and_settings_v1.json";

    private string settingsURL;
    private WWW settingsWWW;
    
    public ConfigConnector()
    {
        // A failed download leaves this connector Disconnected, which CanProceed accepts for a
        // non-essential connector.
        IsEssential = false;
        settingsURL = ANDROID_SETTINGS_URL;
    }

    public override void Connect()
    {
        state = ConnectorState.Connecting;
        settingsWWW = new WWW(settingsURL);
    }
    
    public override void UpdateState()
    {
        if (settingsWWW.isDone && string.IsNullOrEmpty(settingsWWW.error))
        {
            int minNeededVersion = JSON.Parse(settingsWWW.text.Trim())["min_v"].AsInt;
            
            // When min_v exceeds 1, the state stays Connecting, so CanProceed stays false and the
            // loading screen does not finish.
            if (1 < minNeededVersion)
            {
                UIController.uic.ShowNewUpdateAvailableDialog();
            }
            else
            {
                Debug.Log("version is ok, json: " + settingsWWW.text);
                state = ConnectorState.Connected;
            }
        }
        else if (!string.IsNullOrEmpty(settingsWWW.error))
        {
            Debug.Log("loading settings error: " + settingsWWW.error);
            state = ConnectorState.Disconnected;
        }
    }
}
