using System;
using UnityEngine;

namespace Refit
{
    /// <summary>
    /// A feature is a self-contained improvement, switchable at runtime.
    /// <para>
    /// Each feature owns its configuration, its state and its cleanup. It is
    /// managed by Refit's settings window. Write a new one as a subclass in its
    /// own file and add an instance to <see cref="RefitCore.Features"/>.
    /// </para>
    /// </summary>
    internal abstract class RefitFeature
    {
        public abstract string Name { get; }
        public abstract string Title { get; }
        public abstract string Description { get; }

        protected abstract void Enable();
        protected abstract void Disable();

        public bool Active { get; private set; }

        protected MonoBehaviour Host { get; private set; }

        public void Initialize(MonoBehaviour host)
        {
            Host = host;
            // Always returns a node, possibly empty, so ReadSettings and GetBool never see null.
            ConfigNode settings = RefitSettings.LoadFeatureNode(Name);
            // A failure here still lets the feature start, with whatever defaults its fields
            // already hold.
            try { ReadSettings(settings); }
            catch (Exception ex) { RefitLog.Error(Name + ": bad settings, using defaults (" + ex.Message + ")"); }
            // A missing or unparseable "enabled" value means on.
            if (RefitSettings.GetBool(settings, "enabled", true))
            {
                SetActive(true);
            }
        }

        public void SetActive(bool active)
        {
            // Repeated calls do nothing, so Disable runs only for a feature that is active, and
            // Enable never runs twice.
            if (active == Active) return;
            try
            {
                if (active) Enable(); else Disable();
                // Set only after Enable or Disable returns without throwing.
                Active = active;
                RefitLog.Info(Name + (active ? " enabled" : " disabled"));
            }
            catch (Exception ex)
            {
                RefitLog.Error(Name + " failed to " + (active ? "enable" : "disable") + ": " + ex);
                if (active) // never leave a half-installed feature running
                {
                    try { Disable(); } catch (Exception cleanup) { RefitLog.Error(Name + " cleanup after failed enable also failed: " + cleanup.Message); }
                }
                // Even a Disable that threw counts as off, so the window and the saved switch show
                // it off.
                Active = false;
            }
        }

        /// <summary>One-line live status for the settings window (null/empty shows nothing).</summary>
        public virtual string Status { get { return null; } }

        // -- optional overrides -------------------------------------------
        protected virtual void ReadSettings(ConfigNode node) { }
        protected virtual void Update() { }
        protected virtual void FocusChanged(bool focused) { }

        // -- shared service code ------------------------------------------

        /// <summary>True while a scene load is in progress.</summary>
        protected static bool IsLoadingScreen { get { return HighLogic.LoadedScene == GameScenes.LOADING; } }

        public void SafeUpdate()
        {
            if (!Active) return;
            try { Update(); }
            catch (Exception ex)
            {
                RefitLog.Error(Name + " stopped after an error: " + ex);
                // The feature stays off after an error, so a failing Update is not retried every
                // frame.
                SetActive(false);
            }
        }
        public void SafeFocusChanged(bool focused)
        {
            if (!Active) return;
            // A focus error is only logged; the feature stays active.
            try { FocusChanged(focused); }
            catch (Exception ex) { RefitLog.Error(Name + " focus handling failed: " + ex.Message); }
        }

    }
}
