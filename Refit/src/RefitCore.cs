/*
 * Hosts the mod on one GameObject kept across scenes from startup on. Awake keeps only the first
 * copy, initializes each feature, applies the fixes and adds the window; Unity's Update and focus
 * callbacks are passed on to each feature, and OnDestroy switches all features off.
 */
using System;
using System.Collections.Generic;
using Refit.Features;
using Refit.UI;
using UnityEngine;

namespace Refit
{
    /// <summary>
    /// Entry point and lifecycle host. Lives for the whole game (persists
    /// between scenes) and owns the switchboard UI and the feature flags.
    /// </summary>
    [KSPAddon(KSPAddon.Startup.Instantly, true)]
    public sealed class RefitCore : MonoBehaviour
    {
        public const string Version = "1.0.0";

        internal static RefitCore Instance { get; private set; }

        /// <summary>
        /// Order of initialization, of updates and of rows in the window; a new feature only runs
        /// if it is listed here.
        /// </summary>
        readonly List<RefitFeature> features = new List<RefitFeature>
        {
            new LogStackTraces(),
            new CollisionReuse(),
            new SceneSwitchBoost(),
            new BackgroundThrottle(),
            new SaveBackups(),
            new MemoryGuard()
        };

        internal IList<RefitFeature> Features => features;

        void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject); // KSPAddon(true) does not guarantee one copy
                return;
            }
            Instance = this;
            DontDestroyOnLoad(gameObject);
            RefitLog.Info("KSP Refit " + Version + " starting");
            foreach (RefitFeature feature in features)
            {
                // Each feature is caught on its own, so one failing start does not block the
                // others or the fixes.
                try { feature.Initialize(this); }
                catch (Exception ex) { RefitLog.Error(feature.Name + " could not start: " + ex); }
            }
            try { Refit.Fixes.RefitFixes.ApplyAll(); }
            catch (Exception ex) { RefitLog.Error("Fixes could not be applied: " + ex); }
            // Added last, so features and fixes are ready before the window first draws.
            gameObject.AddComponent<RefitWindow>();
        }

        void Update()
        {
            for (int i = 0; i < features.Count; i++) features[i].SafeUpdate();
        }

        void OnApplicationFocus(bool focused)
        {
            for (int i = 0; i < features.Count; i++) features[i].SafeFocusChanged(focused);
        }

        void OnDestroy()
        {
            // Only the surviving instance switches features off and clears Instance.
            if (Instance != this) return; // duplicate copy being destroyed
            foreach (RefitFeature feature in features) feature.SetActive(false);
            Instance = null;
        }
    }
}
