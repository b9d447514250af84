// Stand-in for the Facebook SDK's example scene helpers (Facebook.Unity.Example): the MenuBase,
// LogView and Constants members that the game's two example menus (AppEvents, AppLinks) call.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity.Example
{
    /// <summary>A menu drawn with the immediate-mode GUI: each OnGUI runs GetGui, then shows Status
    /// (public to read, so that the start can show it).</summary>
    public abstract class MenuBase : MonoBehaviour
    {
        private int row;

        public string Status { get; protected set; }
        public string LastResponse { get; protected set; }

        protected abstract void GetGui();

        protected void OnGUI()
        {
            row = 0;
            GetGui();
            GUI.Label(new Rect(10, 10 + row * 60, 600, 50), Status ?? "");
        }

        protected bool Button(string label)
        {
            return GUI.Button(new Rect(10, 10 + row++ * 60, 600, 50), label);
        }

        protected void HandleResult(IResult result)
        {
            if (result == null)
            {
                LastResponse = "Null response";
                Status = "Error - no response";
            }
            else if (!string.IsNullOrEmpty(result.Error))
            {
                LastResponse = "Error response: " + result.Error;
                Status = "Error - " + result.Error;
            }
            else if (result.Cancelled)
            {
                LastResponse = "Cancelled response: " + result.RawResult;
                Status = "Cancelled";
            }
            else
            {
                LastResponse = "Success response: " + result.RawResult;
                Status = "Success - " + result.RawResult;
            }
            LogView.AddLog(LastResponse);
        }
    }

    public static class LogView
    {
        public static readonly List<string> Events = new List<string>();

        public static void AddLog(string log)
        {
            Events.Add(log);
            Debug.Log("FB example: " + log);
        }
    }

    public static class Constants
    {
#if UNITY_ANDROID || UNITY_IOS
        public static bool IsMobile { get { return true; } }
#else
        public static bool IsMobile { get { return false; } }
#endif
    }
}
