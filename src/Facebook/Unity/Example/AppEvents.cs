/*
 * Menu screen whose button logs an unlocked-achievement app event, sets a status line and writes
 * the app's analytics page address to the log.
 */
namespace Facebook.Unity.Example
{
    using System.Collections.Generic;

    internal class AppEvents : MenuBase
    {
        protected override void GetGui()
        {
            if (Button("Log FB App Event"))
            {
                this.Status = "Logged FB.AppEvent";
                // The value-to-sum argument is null, so the event carries only its name and the
                // description parameter.
                FB.LogAppEvent(
                    AppEventName.UnlockedAchievement,
                    null,
                    new Dictionary<string, object>() { { AppEventParameterName.Description, "Clicked 'Log AppEvent' button" } });

                this.LogView.AddLog("You may see results showing up at https://www.facebook.com/analytics/" + FB.AppId);
            }
        }
    }
}
