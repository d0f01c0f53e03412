/*
 * Draws the IMGUI switchboard opened from a stock launcher button. Awake builds the icon and
 * subscribes to the launcher's ready and unreadifying events, so the button is added each time the
 * launcher comes up and removed, closing the window, when it goes. While visible, Update
 * accumulates frame times and rebuilds a stats line every half second. OnGUI draws the features,
 * which switch at once and are saved through SaveEnabled, and then the fixes, which only record
 * the wish for the next start. The launcher toggle and the Close button both drive the visible
 * flag.
 */
using System;
using ClickThroughFix;
using KSP.UI.Screens;
using Refit.Fixes;
using UnityEngine;

namespace Refit.UI
{
    /// <summary>
    /// Switchboard for every Refit feature and fix. Lives on the stock
    /// application launcher (top toolbar).
    /// </summary>
    internal sealed class RefitWindow : MonoBehaviour
    {
        private const ApplicationLauncher.AppScenes Scenes = ApplicationLauncher.AppScenes.SPACECENTER | ApplicationLauncher.AppScenes.FLIGHT | ApplicationLauncher.AppScenes.MAPVIEW | ApplicationLauncher.AppScenes.VAB | ApplicationLauncher.AppScenes.SPH | ApplicationLauncher.AppScenes.TRACKSTATION;
        private const float WindowWidth = 420f;
        private const float ScrollHeight = 520f;
        private const float StatsRefreshSeconds = 0.5f;

        /// <summary>
        /// A fixed id so GUILayoutWindow sees the same window on every frame.
        /// </summary>
        private readonly int windowId = "KSPRefit".GetHashCode();
        /// <summary>
        /// Height 0 lets GUILayout size the window to its content; the width stays fixed.
        /// </summary>
        private Rect windowRect = new Rect(200f, 120f, WindowWidth, 0f);
        private bool visible;
        private ApplicationLauncherButton button;
        private Texture2D icon;

        private Vector2 scroll;
        private bool showFixes;
        private GUIStyle errorStyle;
        private GUIStyle descriptionStyle;
        private GUIStyle statusStyle;
        // FPS and managed heap, averaged over the refresh interval so the display is steady
        private float fpsAccumTime;
        private int fpsAccumFrames;
        private float nextStats;
        private string statsLine = "";

        private void Awake()
        {
            icon = RefitIcon.Create();
            GameEvents.onGUIApplicationLauncherReady.Add(AddButton);
            GameEvents.onGUIApplicationLauncherUnreadifying.Add(RemoveButton);
        }

        private void OnDestroy()
        {
            GameEvents.onGUIApplicationLauncherReady.Remove(AddButton);
            GameEvents.onGUIApplicationLauncherUnreadifying.Remove(RemoveButton);
            // Called directly on destroy; the scene argument is not used by RemoveButton.
            RemoveButton(GameScenes.MAINMENU);
            if (icon != null) Destroy(icon);
        }

        private void AddButton()
        {
            // Skips a second ready event while a button exists, and calls made while no launcher
            // exists.
            if (button != null || ApplicationLauncher.Instance == null) return;
            // The on and off callbacks only set visible; the four other handlers are left null.
            button = ApplicationLauncher.Instance.AddModApplication(
                () => visible = true,
                () => visible = false,
                null, null, null, null,
                Scenes,
                icon);
        }

        private void RemoveButton(GameScenes scene)
        {
            // losing the launcher (scene change) closes the window
            visible = false;
            if (button == null) return;
            // The launcher may already be gone; the reference is cleared either way so the next
            // ready event adds a fresh button.
            if (ApplicationLauncher.Instance != null)
            {
                ApplicationLauncher.Instance.RemoveModApplication(button);
            }
            button = null;
        }

        private void Update()
        {
            if (!visible) return;
            // Nothing accumulates while hidden; after reopening, nextStats is usually past, so the
            // first refresh comes on the first visible frame from that frame alone.
            fpsAccumTime += Time.unscaledDeltaTime;
            fpsAccumFrames++;
            if (Time.unscaledTime < nextStats) return;
            nextStats = Time.unscaledTime + StatsRefreshSeconds;

            // Guards against division by zero. Example: 30 frames in 0.5 s give 60 fps and 16.7
            // ms.
            float fps = fpsAccumTime > 0f ? fpsAccumFrames / fpsAccumTime : 0f;
            float msPerFrame = fpsAccumFrames > 0 ? fpsAccumTime * 1000f / fpsAccumFrames : 0f;
            // GetTotalMemory(false) does not force a collection; integer division rounds down to
            // whole MB. CollectionCount(0) is the running total of generation-0 collections.
            long managedMB = GC.GetTotalMemory(false) / (1024 * 1024);
            statsLine = string.Format("{0:F0} fps ({1:F1} ms)   managed heap {2:N0} MB   GCs {3}", fps, msPerFrame, managedMB, GC.CollectionCount(0));
            fpsAccumTime = 0f;
            fpsAccumFrames = 0;
        }

        private void OnGUI()
        {
            // Drawing reads RefitCore.Instance.Features, so nothing is drawn without a live core.
            if (!visible || RefitCore.Instance == null) return;
            // Styles are built here on first draw because they copy GUI.skin, which is only usable
            // inside OnGUI.
            if (descriptionStyle == null) CreateStyles();
            // The returned rect keeps the window's position after dragging.
            windowRect = ClickThruBlocker.GUILayoutWindow(windowId, windowRect, DrawWindow, "KSP Refit " + RefitCore.Version, GUILayout.Width(WindowWidth));
        }

        private void CreateStyles()
        {
            descriptionStyle = new GUIStyle(GUI.skin.label) { wordWrap = true, fontSize = 11 };
            descriptionStyle.normal.textColor = new Color(0.8f, 0.8f, 0.8f);
            statusStyle = new GUIStyle(GUI.skin.label) { fontSize = 11 };
            statusStyle.normal.textColor = new Color(1f, 0.7f, 0.3f);
            errorStyle = new GUIStyle(GUI.skin.label) { wordWrap = true, fontSize = 11 };
            errorStyle.normal.textColor = new Color(1f, 0.4f, 0.4f);
        }

        /// <summary>Collapsible per-fix switches. They take effect at the next start of the game.</summary>
        private void DrawFixes()
        {
            GUILayout.Space(6f);
            showFixes = GUILayout.Toggle(showFixes, " Game fixes: " + RefitFixes.CountApplied + " of " + RefitFixes.All.Count + " active (click to " + (showFixes ? "hide" : "show") + ")", GUI.skin.button);
            if (!showFixes) return;
            // A header is printed whenever the category changes; since ApplyAll sorts All by
            // category, each header appears once.
            FixCategory? current = null;
            foreach (RefitFix fix in RefitFixes.All)
            {
                if (current != fix.Category)
                {
                    current = fix.Category;
                    GUILayout.Label("<b>" + fix.Category + "</b>");
                }
                GUILayout.BeginVertical(GUI.skin.box);
                bool wanted = GUILayout.Toggle(fix.WantedAtNextStart, " " + fix.Title);
                // Saved only when the toggle actually changed.
                if (wanted != fix.WantedAtNextStart) RefitFixes.SetWanted(fix, wanted);
                GUILayout.Label(fix.Description, descriptionStyle);
                // An error or skip reason is shown in place of the pending-change note.
                if (fix.Error != null)
                {
                    GUILayout.Label(fix.Error, errorStyle);
                }
                else if (fix.Applied != fix.WantedAtNextStart)
                {
                    GUILayout.Label(fix.WantedAtNextStart ? "Turns on at next start" : "Turns off at next start", statusStyle);
                }
                GUILayout.EndVertical();
            }
        }

        private void DrawWindow(int id)
        {
            GUILayout.Label(statsLine, statusStyle);
            GUILayout.Space(4f);
            scroll = GUILayout.BeginScrollView(scroll, GUILayout.Height(ScrollHeight));
            foreach (RefitFeature feature in RefitCore.Instance.Features)
            {
                GUILayout.BeginVertical(GUI.skin.box);
                bool newState = GUILayout.Toggle(feature.Active, " " + feature.Title);
                if (newState != feature.Active)
                {
                    // SetActive can fail and leave the feature off, so the saved value is
                    // feature.Active, the real outcome, not newState.
                    feature.SetActive(newState);
                    RefitSettings.SaveEnabled(feature.Name, feature.Active);
                }
                GUILayout.Label(feature.Description, descriptionStyle);
                // Inactive features show "Off" instead of their own Status.
                string status = feature.Active ? feature.Status : "Off";
                if (!string.IsNullOrEmpty(status))
                    GUILayout.Label(status, statusStyle);
                GUILayout.EndVertical();
            }
            DrawFixes();
            GUILayout.EndScrollView();
            GUILayout.Label("Feature switches apply at once; fix switches apply at the next start. Advanced values: Refit.cfg.", descriptionStyle);
            if (GUILayout.Button("Close"))
            {
                visible = false;
                // Puts the launcher button in its off state without calling its off handler, since
                // visible is already false.
                if (button != null) button.SetFalse(false);
            }
            // Last in the window so the controls above take clicks first; the rest of the window
            // drags it.
            GUI.DragWindow();
        }
    }
}
