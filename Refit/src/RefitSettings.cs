/*
 * Reads and writes Refit's ConfigNode settings kept in two files under the mod folder. Each load
 * rereads both files into a fresh node named after the feature, copying values first from the
 * defaults file and then from the user file, so a user value replaces a default of the same name.
 * Saving rereads the user file's REFIT root, sets one value and writes the whole file back. The
 * typed getters fall back on missing or unparsable values.
 */
using System;
using System.IO;
using System.Reflection;

namespace Refit
{
    /// <summary>
    /// Loads feature settings from two files, later one wins: the mod's
    /// Refit.cfg, then PluginData/Refit.user.cfg, which the window writes.
    /// </summary>
    internal static class RefitSettings
    {
        public const string RootNodeName = "REFIT";
        public const string FixesNodeName = "FIXES";

        /// <summary>Refit.dll sits in its Plugins folder, so the mod folder is two levels up.</summary>
        public static string ModDir { get; } = Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
        private static string DefaultsPath { get { return Path.Combine(ModDir, "Refit.cfg"); } }
        private static string UserPath { get { return Path.Combine(ModDir, "PluginData", "Refit.user.cfg"); } }

        /// <summary>Defaults plus user overrides for one feature, in a node named after it.</summary>
        public static ConfigNode LoadFeatureNode(string featureName)
        {
            // Only values are merged, not subnodes. Example: Refit.cfg has backgroundFps = 30 and
            // the user file backgroundFps = 60, so the merged node holds 60.
            ConfigNode merged = new ConfigNode(featureName);
            MergeInto(merged, ReadRoot(DefaultsPath)?.GetNode(featureName));
            MergeInto(merged, ReadRoot(UserPath)?.GetNode(featureName));
            return merged;
        }

        /// <summary>Merged fix switches: Refit.cfg, then user overrides.</summary>
        public static ConfigNode LoadFixesNode()
        {
            return LoadFeatureNode(FixesNodeName);
        }

        public static void SaveFixEnabled(string fixName, bool enabled)
        {
            SaveValue(FixesNodeName, fixName, enabled);
        }

        public static void SaveEnabled(string featureName, bool enabled)
        {
            SaveValue(featureName, "enabled", enabled);
        }

        private static void SaveValue(string nodeName, string valueName, bool value)
        {
            try
            {
                // When the user file is missing or unreadable, saving starts from an empty REFIT
                // root.
                ConfigNode root = ReadRoot(UserPath) ?? new ConfigNode(RootNodeName);
                ConfigNode feature = root.GetNode(nodeName) ?? root.AddNode(nodeName);
                feature.SetValue(valueName, value.ToString(), createIfNotFound: true);
                Directory.CreateDirectory(Path.GetDirectoryName(UserPath));
                // The root is wrapped in an unnamed node because ConfigNode.Save writes a node's
                // contents, so the file holds a REFIT block that ReadRoot finds with GetNode.
                ConfigNode file = new ConfigNode();
                file.AddNode(root);
                file.Save(UserPath, "KSP Refit user settings (written by the Refit window; safe to edit or delete)");
            }
            catch (Exception ex) { RefitLog.Error("Could not save user settings: " + ex.Message); }
        }

        private static ConfigNode ReadRoot(string path)
        {
            // A missing file is normal, since the user file exists only after the first save, and
            // returns null without logging; read errors are logged and also return null.
            if (!File.Exists(path)) return null;
            try { return ConfigNode.Load(path)?.GetNode(RootNodeName); }
            catch (Exception ex) { RefitLog.Error("Could not read " + path + ": " + ex.Message); return null; }
        }

        private static void MergeInto(ConfigNode target, ConfigNode source)
        {
            if (source == null) return;
            foreach (ConfigNode.Value value in source.values) target.SetValue(value.name, value.value, createIfNotFound: true);
        }

        // -- typed getters (config files are hand-edited; never trust them) --
        public static bool GetBool(this ConfigNode node, string name, bool fallback)
        {
            string raw = node.GetValue(name);
            // bool.TryParse ignores case, so the "True" or "False" written by SaveValue reads back
            // correctly.
            return raw != null && bool.TryParse(raw, out bool value) ? value : fallback;
        }
        public static int GetInt(this ConfigNode node, string name, int fallback, int min, int max)
        {
            string raw = node.GetValue(name);
            // Parsed values are clamped, the fallback is not. Example with fallback 30 and range 5
            // to 240: "1000" gives 240, "2" gives 5, "abc" gives 30.
            return raw != null && int.TryParse(raw, out int value) ? Math.Max(min, Math.Min(max, value)) : fallback;
        }
    }
}
