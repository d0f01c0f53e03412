/*
 * Defines the base type for one Harmony patch and the static registry that discovers, orders,
 * switches and applies every such patch once at startup. ApplyAll reflects over the executing
 * assembly, creates each concrete RefitFix subclass, sorts them by category then title, reads each
 * switch from the merged FIXES settings node and hands each wanted fix to TryApply. TryApply gives
 * each fix its own Harmony instance keyed by HarmonyId, asks CanApply, then calls Apply; if
 * anything throws, everything patched under that id is removed again. Subclasses find targets with
 * Method or Getter and attach static methods of their own class through Prefix, Postfix,
 * Transpiler or Finalizer; a missing target or patch method throws and so ends in that removal.
 * Switching a fix later only changes WantedAtNextStart and the saved file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;

namespace Refit.Fixes
{
    /// <summary>
    /// One Harmony-patched fix for a game bug. Subclass in its own file;
    /// <see cref="RefitFixes"/> finds it by reflection. Each fix has its own
    /// Harmony id, so it can always be removed cleanly.
    /// </summary>
    public abstract class RefitFix
    {
        /// <summary>
        /// Name is the key of the fix's switch in the FIXES node and the suffix of its Harmony id;
        /// Category and Title set its sort order and its group in the window.
        /// </summary>
        public abstract string Name { get; }
        public abstract string Title { get; }
        public abstract string Description { get; }
        public abstract FixCategory Category { get; }

        protected internal abstract void Apply(Harmony harmony);

        public virtual bool EnabledByDefault { get { return true; } }
        /// <summary>
        /// Applied is set only by TryApply once Apply has returned; WantedAtNextStart follows the
        /// saved switch and can differ from Applied until the next start; Error holds a skip reason
        /// or exception message for the window.
        /// </summary>
        public bool Applied { get; internal set; }
        public bool WantedAtNextStart { get; internal set; }
        public string Error { get; internal set; }

        /// <summary>
        /// One id per fix, so UnpatchAll on this id removes only this fix's patches, provided Names
        /// differ.
        /// </summary>
        internal string HarmonyId { get { return "TorbeRel.Refit." + Name; } }

        /// <summary>Override to skip cleanly when the game has changed (reason is shown in the window).</summary>
        protected internal virtual bool CanApply(out string reason)
        {
            reason = null;
            return true;
        }

        protected static MethodInfo Method(Type type, string name, params Type[] parameters)
        {
            // With no parameter types the lookup is by name alone; passing types selects one
            // overload. Throwing on null makes a renamed or removed game method fail inside
            // TryApply rather than patch nothing.
            MethodInfo method = parameters.Length == 0
                ? AccessTools.Method(type, name)
                : AccessTools.Method(type, name, parameters);
            if (method == null) throw new MissingMethodException(type.FullName, name);
            return method;
        }

        protected static MethodInfo Getter(Type type, string property)
        {
            MethodInfo method = AccessTools.PropertyGetter(type, property);
            if (method == null) throw new MissingMethodException(type.FullName, "get_" + property);
            return method;
        }

        // patch methods are static methods of the fix's own subclass

        protected void Prefix(Harmony harmony, MethodBase target, string patchMethod)
        {
            harmony.Patch(target, prefix: Own(patchMethod));
        }

        protected void Postfix(Harmony harmony, MethodBase target, string patchMethod)
        {
            harmony.Patch(target, postfix: Own(patchMethod));
        }

        protected void Transpiler(Harmony harmony, MethodBase target, string patchMethod)
        {
            harmony.Patch(target, transpiler: Own(patchMethod));
        }

        protected void Finalizer(Harmony harmony, MethodBase target, string patchMethod)
        {
            harmony.Patch(target, finalizer: Own(patchMethod));
        }

        /// <summary>
        /// Lookup is on GetType(), the runtime subclass, so patch methods must be declared in the
        /// fix's own class; they must be static because Harmony calls them without an instance.
        /// </summary>
        private HarmonyMethod Own(string patchMethod)
        {
            MethodInfo method = AccessTools.Method(GetType(), patchMethod);
            if (method == null || !method.IsStatic)
                throw new MissingMethodException(GetType().FullName, patchMethod + " (must be static)");
            return new HarmonyMethod(method);
        }
    }

    /// <summary>Finds, orders and applies every <see cref="RefitFix"/>, one Harmony id each.</summary>
    internal static class RefitFixes
    {
        private static readonly List<RefitFix> all = new List<RefitFix>();
        private static bool applied;

        public static IList<RefitFix> All { get { return all; } }

        /// <summary>Called once at startup by the core: instantiate and patch what the saved switches want.</summary>
        public static void ApplyAll()
        {
            // A second call returns at once, so no fix is created or patched twice.
            if (applied) return;
            applied = true;
            foreach (Type type in Assembly.GetExecutingAssembly().GetTypes())
            {
                // Abstract types, RefitFix itself included, are skipped; a subclass whose
                // constructor throws or cannot be called is logged and left out of All.
                if (type.IsAbstract || !typeof(RefitFix).IsAssignableFrom(type)) continue;
                try { all.Add((RefitFix)Activator.CreateInstance(type)); }
                catch (Exception ex) { RefitLog.Error("Could not create fix " + type.Name + ": " + ex.Message); }
            }
            // Category order first, then ordinal Title within it; e.g. two Physics fixes titled
            // "Correct game time…" and "Reaction wheel…" sort C before R.
            all.Sort((a, b) => a.Category == b.Category ? string.CompareOrdinal(a.Title, b.Title) : a.Category.CompareTo(b.Category));

            ConfigNode settings = RefitSettings.LoadFixesNode();
            int fixesApplied = 0, switchedOff = 0, failed = 0;
            foreach (RefitFix fix in all)
            {
                // A missing or unparsable entry falls back to EnabledByDefault.
                fix.WantedAtNextStart = RefitSettings.GetBool(settings, fix.Name, fix.EnabledByDefault);
                if (!fix.WantedAtNextStart) { switchedOff++; continue; }
                if (TryApply(fix)) fixesApplied++; else failed++;
            }
            RefitLog.Info("Fixes: " + fixesApplied + " applied, " + switchedOff + " switched off, " + failed + " failed or skipped (of " + all.Count + ")");
        }

        private static bool TryApply(RefitFix fix)
        {
            // Created before the try so the catch can unpatch under the same id.
            Harmony harmony = new Harmony(fix.HarmonyId);
            try
            {
                // A skipped fix returns false and so counts as failed in the summary, with its
                // reason shown as "Skipped: …".
                if (!fix.CanApply(out string reason)) { fix.Error = "Skipped: " + reason; RefitLog.Info("Fix " + fix.Name + " skipped: " + reason); return false; }
                fix.Apply(harmony);
                fix.Applied = true;
                return true;
            }
            catch (Exception ex)
            {
                // The innermost message goes to the window; the full exception goes to the log.
                fix.Error = ex.GetBaseException().Message;
                RefitLog.Error("Fix " + fix.Name + " could not be applied and was removed: " + ex);
                try { harmony.UnpatchAll(fix.HarmonyId); } catch (Exception cleanup) { RefitLog.Error("Fix " + fix.Name + " removal failed: " + cleanup.Message); }
                return false;
            }
        }

        /// <summary>
        /// Neither patches nor unpatches now; the saved value is read by ApplyAll at the next
        /// start.
        /// </summary>
        public static void SetWanted(RefitFix fix, bool wanted)
        {
            fix.WantedAtNextStart = wanted;
            RefitSettings.SaveFixEnabled(fix.Name, wanted);
        }

        /// <summary>
        /// Recounted on each read, which the window does on each GUI pass.
        /// </summary>
        public static int CountApplied { get { return all.Count(f => f.Applied); } }
    }
}
