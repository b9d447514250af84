/*
 * Draws one button each GUI pass. Pressing it logs an achievement-unlocked app event with a
 * description parameter and sets the status text.
 */
using System.Collections.Generic;

namespace Facebook.Unity.Example
{
    internal class AppEvents : MenuBase
    {
        protected override void GetGui()
        {
            if (this.Button("Log FB App Event"))
            {
                this.Status = "Logged FB.AppEvent";
                FB.LogAppEvent(
                    "fb_mobile_achievement_unlocked",
                    parameters: new Dictionary<string, object>
                    {
                        {"fb_description", "Clicked 'Log AppEvent' button"},
                    });
                // The app id is appended so that the logged address leads to this app's own
                // analytics.
                LogView.AddLog(
                    "You may see results showing up at https://www.facebook.com/analytics/" +
                    FB.AppId);
            }
        }
    }
}
