using System;
using UnityEngine;

namespace Refit.Features
{
    /// <summary>
    /// Checks the managed heap once a second. When it is above the limit during
    /// a loading screen, unloads unused assets and collects garbage, once for
    /// that loading screen, where the pause goes unnoticed.
    /// </summary>
    internal sealed class MemoryGuard : RefitFeature
    {
        private const float RecheckSeconds = 1f;
        private const long BytesPerMB = 1024 * 1024;

        private int limitMB;
        private float nextCheck;
        private bool cleanedThisLoad;
        private long heapMB;
        private int cleanups;

        public override string Name { get { return "MemoryGuard"; } }
        public override string Title { get { return "Memory guard"; } }
        public override string Description { get { return "When the managed heap is above the limit during a loading screen, frees unused assets and collects garbage there instead of during play."; } }
        public override string Status { get { return "Heap " + heapMB + " MB, limit " + limitMB + " MB, " + cleanups + " cleanups"; } }

        protected override void ReadSettings(ConfigNode node)
        {
            // Default 3072 MB, clamped to 1..65536.
            limitMB = RefitSettings.GetInt(node, "limitMB", 3072, 1, 65536);
        }

        // Only reads the heap and cleans up, so there is nothing to put back.
        protected override void Enable() { }
        protected override void Disable() { }

        protected override void Update()
        {
            if (Time.unscaledTime < nextCheck) return;
            nextCheck = Time.unscaledTime + RecheckSeconds;
            long heap = GC.GetTotalMemory(false);
            heapMB = heap / BytesPerMB;
            // Leaving the loading screen allows one cleanup at the next one.
            if (!IsLoadingScreen) { cleanedThisLoad = false; return; }
            if (cleanedThisLoad || heap <= limitMB * BytesPerMB) return;
            cleanedThisLoad = true;
            Resources.UnloadUnusedAssets();
            GC.Collect();
            cleanups++;
            heapMB = GC.GetTotalMemory(false) / BytesPerMB;
            RefitLog.Info("MemoryGuard: heap " + heap / BytesPerMB + " MB was above " + limitMB + " MB during loading; " + heapMB + " MB after cleanup");
        }
    }
}
