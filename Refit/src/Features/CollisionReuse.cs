using UnityEngine;

namespace Refit.Features
{
    /// <summary>
    /// Turns on Physics.reuseCollisionCallbacks, so Unity reuses one Collision
    /// object for contact callbacks instead of allocating a new one per contact
    /// per physics step. Switching off restores the previous Unity setting.
    /// </summary>
    internal sealed class CollisionReuse : RefitFeature
    {
        private bool previous;

        public override string Name { get { return "CollisionReuse"; } }
        public override string Title { get { return "Garbage-free collisions"; } }
        public override string Description { get { return "Physics contact callbacks reuse one object instead of allocating one per contact per step. Fewer GC stutters with landed craft."; } }

        protected override void Enable()
        {
            // The prior value is kept so switching off puts back what Unity had, not simply false.
            previous = Physics.reuseCollisionCallbacks;
            Physics.reuseCollisionCallbacks = true;
            // Logs the prior value, since Disable puts it back.
            RefitLog.Info("CollisionReuse: Unity setting was " + previous + ", now true");
        }

        protected override void Disable()
        {
            // Restores the value read at the last successful Enable; an inactive feature never
            // reaches here through SetActive.
            Physics.reuseCollisionCallbacks = previous;
        }
    }
}
