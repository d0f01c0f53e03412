using HarmonyLib;

namespace Refit.Fixes.Physics
{
    /// <summary>
    /// In the VAB/SPH, Planetarium.GetUniversalTime() can return a stale
    /// clock. This prefix returns the current game's universal time there
    /// instead; in every other scene the original runs.
    /// </summary>
    public sealed class EditorUniversalTime : RefitFix
    {
        public override string Name { get { return "EditorUniversalTime"; } }
        public override string Title { get { return "Correct game time in the editor"; } }
        public override string Description { get { return "Planetarium.GetUniversalTime() returns the save's real time in the VAB/SPH instead of a stale clock."; } }
        public override FixCategory Category { get { return FixCategory.Physics; } }

        protected internal override void Apply(Harmony harmony)
        {
            // Looked up by name alone, so GetUniversalTime must not be overloaded.
            Prefix(harmony, Method(typeof(Planetarium), "GetUniversalTime"), "BeforeGetUniversalTime");
        }

        // prefix, return false skips the stale original; never throw inside it
        private static bool BeforeGetUniversalTime(ref double __result)
        {
            // Outside the editor, or with no game loaded, returning true lets the original run.
            if (!HighLogic.LoadedSceneIsEditor || HighLogic.CurrentGame == null) return true;
            __result = HighLogic.CurrentGame.UniversalTime;
            return false;
        }
    }
}
