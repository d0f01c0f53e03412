using HarmonyLib;
using UnityEngine;

namespace Refit.Fixes.Physics
{
    /// <summary>
    /// Scales the torque ModuleReactionWheel.GetPotentialTorque() reports by
    /// the wheel's authority limiter and runs it through the vessel's torque
    /// adjusters, so the value matches the torque actually applied.
    /// </summary>
    public sealed class ReactionWheelTorque : RefitFix
    {
        public override string Name { get { return "ReactionWheelTorque"; } }
        public override string Title { get { return "Reaction wheel available torque"; } }
        public override string Description { get { return "Reaction wheels report the torque they really give (authority limiter and failures included), so SAS and kOS stop over-steering."; } }
        public override FixCategory Category { get { return FixCategory.Physics; } }

        protected internal override void Apply(Harmony harmony)
        {
            Postfix(harmony, Method(typeof(ModuleReactionWheel), "GetPotentialTorque"), "AfterGetPotentialTorque");
        }

        /// <summary>
        /// The ref parameters are the original's output values; their names must match the
        /// original's parameters.
        /// </summary>
        private static void AfterGetPotentialTorque(ModuleReactionWheel __instance, ref Vector3 pos, ref Vector3 neg)
        {
            // The limiter is a percentage: 50 gives 0.5, so a torque of (10,10,10) becomes
            // (5,5,5).
            float authority = __instance.authorityLimiter * 0.01f;
            pos = pos * authority;
            neg = neg * authority;
            // Adjusters run only when the wheel has any, after the limiter is applied.
            if (__instance.adjusterCache.Count > 0)
            {
                pos = __instance.ApplyTorqueAdjustments(pos);
                neg = __instance.ApplyTorqueAdjustments(neg);
            }
        }
    }
}
