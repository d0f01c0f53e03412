using System;

namespace Refit.Features
{
    /// <summary>
    /// While KSP is unfocused, lowers the target frame rate to a background
    /// value and turns vsync off (optionally mutes audio); at regained focus it
    /// restores the saved values. Never throttles during a loading screen.
    /// </summary>
    internal sealed class BackgroundThrottle : RefitFeature
    {
        private const float RecheckSeconds = 1f;

        private int backgroundFps;
        private bool muteAudio;

        private bool throttled;
        private int savedFrameRate;
        private int savedVSync;
        private float savedVolume;
        private int appliedFps;
        private float nextCheck;

        public override string Name { get { return "BackgroundThrottle"; } }
        public override string Title { get { return "Background frame cap"; } }
        public override string Description { get { return "Limits the frame rate while KSP is in the background (not during loading). Physics and scripts keep running at full rate."; } }
        public override string Status { get { return throttled ? "Active: capped at " + appliedFps + " fps" : "Cap when unfocused: " + backgroundFps + " fps"; } }

        protected override void ReadSettings(ConfigNode node)
        {
            // Default 30 fps, clamped to 5..240.
            backgroundFps = RefitSettings.GetInt(node, "backgroundFps", 30, 5, 240);
            muteAudio = RefitSettings.GetBool(node, "muteAudio", false);
        }

        protected override void Enable()
        {
            // Enabled while focused, nothing changes until focus is lost.
            if (!UnityEngine.Application.isFocused) Throttle();
        }

        protected override void Disable()
        {
            Restore();
        }

        protected override void FocusChanged(bool focused)
        {
            if (focused) Restore(); else Throttle();
        }

        protected override void Update()
        {
            if (UnityEngine.Time.unscaledTime < nextCheck) return;
            nextCheck = UnityEngine.Time.unscaledTime + RecheckSeconds;
            if (!throttled)
            {
                // Polled once a second, so a lost focus event still leads to throttling.
                if (!UnityEngine.Application.isFocused) Throttle(); // missed the focus event
                return;
            }
            // A loading screen undoes the cap; the next check caps again once loading ends if
            // still unfocused.
            if (IsLoadingScreen) { Restore(); return; }
            // these can be rewritten when a scene finishes loading, so notice
            // the change (but not our own current value as the left-behind one)
            if (UnityEngine.Application.targetFrameRate != appliedFps) savedFrameRate = UnityEngine.Application.targetFrameRate;
            // Apply always sets 0, so any non-zero value was set by something else.
            if (UnityEngine.QualitySettings.vSyncCount != 0) savedVSync = UnityEngine.QualitySettings.vSyncCount;
            Apply();
        }

        private void Throttle()
        {
            if (throttled || IsLoadingScreen) return;
            savedFrameRate = UnityEngine.Application.targetFrameRate;
            savedVSync = UnityEngine.QualitySettings.vSyncCount;
            savedVolume = UnityEngine.AudioListener.volume;
            throttled = true;
            // Delays the first recheck, so Update does not at once redo what was just applied.
            nextCheck = UnityEngine.Time.unscaledTime + RecheckSeconds;
            Apply();
        }

        /// <summary>Never caps below the frame rate that keeps each frame within Time.maximumDeltaTime.</summary>
        private void Apply()
        {
            // The 0.001 s floor prevents division by zero and limits the result to 1001 fps.
            float maxStep = UnityEngine.Mathf.Max(UnityEngine.Time.maximumDeltaTime, 0.001f);
            // Example: maximumDeltaTime 0.0625 gives 16 + 1 = 17 fps, so a background value of 5
            // becomes 17.
            int physicsFloor = (int)Math.Ceiling(1f / maxStep) + 1;
            appliedFps = Math.Max(backgroundFps, physicsFloor);
            UnityEngine.QualitySettings.vSyncCount = 0;
            UnityEngine.Application.targetFrameRate = appliedFps;
            // Reapplied at every recheck, so the mute holds even if the volume was changed since.
            if (muteAudio) UnityEngine.AudioListener.volume = 0f;
        }

        private void Restore()
        {
            // Saved values are only valid after Throttle, so nothing is restored unless throttled.
            if (!throttled) return;
            throttled = false;
            UnityEngine.QualitySettings.vSyncCount = savedVSync;
            UnityEngine.Application.targetFrameRate = savedFrameRate;
            if (muteAudio) UnityEngine.AudioListener.volume = savedVolume;
        }
    }
}
