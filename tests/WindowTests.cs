/*
 * Opens the switchboard from its toolbar button and drives it with clicks queued on the GUI stub,
 * checking the drawn labels and the values saved to settings. The button, the window and the
 * settings file must agree after each click.
 */
using System.Linq;
using KSP.UI.Screens;
using UnityEngine;
using Xunit;

namespace Refit.Tests
{
    public class WindowTests : TestGame
    {
        /// <summary>
        /// Queues a click on the control with this label and runs one frame; a click still pending
        /// afterwards means no drawn control took it, so a mistyped label fails here.
        /// </summary>
        private void Click(string text)
        {
            GUI.QueueClick(text);
            Frames(1);
            Assert.Null(GUI.PendingClick);
        }

        [Fact]
        public void ToolbarButtonOpensTheSwitchboardWhoseSwitchesAreSaved()
        {
            Start();
            HighLogic.LoadedScene = GameScenes.SPACECENTER;
            // With a launcher present and its ready event fired in the space centre, the core
            // should add exactly one button.
            ApplicationLauncher.Instance = new ApplicationLauncher();
            GameEvents.onGUIApplicationLauncherReady.Fire();
            ApplicationLauncherButton button = ApplicationLauncher.Instance.Buttons.Single();
            Frames(1);
            // Nothing is drawn while the button is off.
            Assert.Empty(GUI.Drawn);

            button.SetTrue(true);
            Frames(1);
            Assert.Equal("== KSP Refit 1.0.0 ==", GUI.Drawn[0]);
            Assert.Contains("[x] Save backups", GUI.Drawn);

            Click("Save backups");
            Assert.False(Feature("SaveBackups").Active);
            Assert.Contains("[ ] Save backups", GUI.Drawn);
            Assert.Equal("False", RefitSettings.LoadFeatureNode("SaveBackups").GetValue("enabled"));

            Click("Game fixes");
            Click("Correct game time in the editor");
            Assert.Contains("[ ] Correct game time in the editor", GUI.Drawn);
            // A fix switched off is saved at once but only takes effect at the next start, so the
            // window shows a notice until it is switched back.
            Assert.Contains("Turns off at next start", GUI.Drawn);
            Assert.Equal("False", RefitSettings.LoadFixesNode().GetValue("EditorUniversalTime"));
            Click("Correct game time in the editor");
            Assert.DoesNotContain("Turns off at next start", GUI.Drawn);

            // Close must also turn the toolbar button off, and the next frame then draws nothing.
            Click("Close");
            Assert.False(button.IsOn);
            Frames(1);
            Assert.Empty(GUI.Drawn);
        }
    }
}
