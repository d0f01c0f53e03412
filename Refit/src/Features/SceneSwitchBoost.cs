using UnityEngine;

namespace Refit.Features
{
    /// <summary>
    /// Raises Application.backgroundLoadingPriority to High while a loading
    /// screen is up, so scenes load faster; when loading ends, or when switched
    /// off, the saved priority is put back.
    /// </summary>
    internal sealed class SceneSwitchBoost : RefitFeature
    {
        private bool boosting;
        private ThreadPriority savedPriority;

        public override string Name { get { return "SceneSwitchBoost"; } }
        public override string Title { get { return "Faster scene switches"; } }
        public override string Description { get { return "Loads at high background priority while a loading screen is up. The game may stutter less after loading, never during play."; } }
        public override string Status { get { return boosting ? "Active: loading at high priority" : "Waiting for a loading screen"; } }

        protected override void Enable()
        {
            // The game starts on a loading screen, so the boost can begin at once.
            Update();
        }

        protected override void Disable()
        {
            Restore();
        }

        protected override void Update()
        {
            if (!IsLoadingScreen) { Restore(); return; }
            if (boosting) return;
            savedPriority = Application.backgroundLoadingPriority;
            Application.backgroundLoadingPriority = ThreadPriority.High;
            boosting = true;
            RefitLog.Info("SceneSwitchBoost: loading priority High (was " + savedPriority + ")");
        }

        private void Restore()
        {
            // The saved priority is only valid while boosting.
            if (!boosting) return;
            boosting = false;
            Application.backgroundLoadingPriority = savedPriority;
            RefitLog.Info("SceneSwitchBoost: loading priority back to " + savedPriority);
        }
    }
}
