/*
 * Starts the mod through the TestGame helpers with a settings text, then checks which features
 * run, that the fixes applied, that there is one window, and that a second core leaves the first
 * in charge. A second test writes settings, rebuilds the core on a fresh game object and checks
 * that what was saved is read back. A third test drives a feature whose Enable throws.
 */
using System;
using System.Linq;
using Refit.Fixes;
using Refit.UI;
using UnityEngine;
using Xunit;

namespace Refit.Tests
{
    public class StartTests : TestGame
    {
        [Fact]
        public void StartsFeaturesPerSettingsAppliesFixesAddsWindowAndKeepsOneCopy()
        {
            // Each section names a feature and holds its keys between braces; only SaveBackups is
            // switched off here, so every other feature should start on.
            Start("SaveBackups\n{\nenabled = False\n}");

            // The order of the features is part of what is checked, not just the set.
            Assert.Equal(new[] { "LogStackTraces", "CollisionReuse", "SceneSwitchBoost", "BackgroundThrottle", "SaveBackups", "MemoryGuard" }, RefitCore.Instance.Features.Select(f => f.Name));
            Assert.False(Feature("SaveBackups").Active);
            Assert.All(RefitCore.Instance.Features.Where(f => f.Name != "SaveBackups"), f => Assert.True(f.Active));
            Assert.Equal(2, RefitFixes.All.Count);
            // fix.Error is the failure message, so a fix that did not apply shows its own reason.
            Assert.All(RefitFixes.All, fix => Assert.True(fix.Applied, fix.Error));
            Assert.Single(UnityEngine.Object.FindObjectsOfType<RefitWindow>());

            RefitCore first = RefitCore.Instance;
            // Adding a second core must leave Instance pointing at the first and leave only one
            // core object; LogStackTraces still being active shows the first core kept running.
            new GameObject("second").AddComponent<RefitCore>();
            Assert.Same(first, RefitCore.Instance);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<RefitCore>());
            Assert.True(Feature("LogStackTraces").Active);
        }

        [Fact]
        public void SettingsReadSavedSwitchesBackAndDistrustHandEditedValues()
        {
            // Three hand edits: a number past the range, a number field holding text, and a bool
            // field holding text.
            Start("BackgroundThrottle\n{\nbackgroundFps = 1000\n}\nMemoryGuard\n{\nlimitMB = lots\n}\nLogStackTraces\n{\nenabled = maybe\n}");

            // 1000 is clamped to 240; text that is no number, or no bool, gives the default.
            Assert.Equal("Cap when unfocused: 240 fps", Feature("BackgroundThrottle").Status);
            Assert.StartsWith("Heap", Feature("MemoryGuard").Status);
            Assert.Contains("limit 3072 MB", Feature("MemoryGuard").Status);
            Assert.True(Feature("LogStackTraces").Active);

            // Each save keeps what was saved before it, for features and fixes alike.
            RefitSettings.SaveEnabled("CollisionReuse", false);
            RefitSettings.SaveFixEnabled("ReactionWheelTorque", false);
            RefitSettings.SaveEnabled("MemoryGuard", true);
            Assert.False(RefitSettings.LoadFeatureNode("CollisionReuse").GetBool("enabled", true));
            Assert.False(RefitSettings.LoadFixesNode().GetBool("ReactionWheelTorque", true));
            Assert.True(RefitSettings.LoadFeatureNode("MemoryGuard").GetBool("enabled", false));
            // The saved text keeps the hand-edited 1000 as written; the clamp to 240 applies only
            // to the value the feature uses.
            Assert.Equal("1000", RefitSettings.LoadFeatureNode("BackgroundThrottle").GetValue("backgroundFps"));

            // Read back at the next start.
            UnityEngine.Object.Destroy(game);
            // The new core reads the file written by the saves above, so CollisionReuse being off
            // proves the switch survives a restart.
            game = new GameObject("RefitCore");
            game.AddComponent<RefitCore>();
            Assert.False(Feature("CollisionReuse").Active);
        }

        /// <summary>
        /// Counts Disable calls so the test can tell whether a failed Enable was undone, and undone
        /// only once.
        /// </summary>
        private sealed class BrokenFeature : RefitFeature
        {
            public int Disables;
            public override string Name { get { return "Broken"; } }
            public override string Title { get { return "Broken"; } }
            public override string Description { get { return ""; } }
            protected override void Enable() { throw new InvalidOperationException("enable failed"); }
            protected override void Disable() { Disables++; }
        }

        [Fact]
        public void FeatureWhoseEnableThrowsIsCleanedUpAndStaysOff()
        {
            BrokenFeature feature = new BrokenFeature();
            // Enable throws here, yet the call must return normally, leave the feature off and
            // call Disable exactly once.
            feature.SetActive(true);
            Assert.False(feature.Active);
            Assert.Equal(1, feature.Disables);
            // Switching off what is off does nothing.
            feature.SetActive(false);
            Assert.Equal(1, feature.Disables);
        }
    }
}
