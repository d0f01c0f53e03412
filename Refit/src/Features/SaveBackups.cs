/*
 * Backs up the current save each time the game reports a save. Enable hooks OnGameStateSaved to
 * GameEvents.onGameStateSaved, Disable unhooks it, and ReadSettings sets how many backups to keep.
 * On each save the handler copies persistent.sfs from the save's folder into a RefitBackups
 * subfolder under a timestamped name. It then records that name for Status and deletes the oldest
 * copies beyond the keep count.
 */
using System;
using System.Globalization;
using System.IO;

namespace Refit.Features
{
    /// <summary>
    /// Each time the game saves, copies saves/&lt;folder&gt;/persistent.sfs to
    /// saves/&lt;folder&gt;/RefitBackups/persistent-&lt;yyyyMMdd-HHmmss&gt;.sfs and deletes
    /// the oldest backups beyond the number to keep.
    /// </summary>
    internal sealed class SaveBackups : RefitFeature
    {
        private const string BackupFolder = "RefitBackups";

        private int keep;
        /// <summary>
        /// Null until a copy succeeds; until then Status reports the keep count instead.
        /// </summary>
        private string lastBackup;

        public override string Name { get { return "SaveBackups"; } }
        public override string Title { get { return "Save backups"; } }
        public override string Description { get { return "Copies persistent.sfs into the save's RefitBackups folder at every save, keeping the newest few."; } }
        public override string Status { get { return lastBackup == null ? "Keeps " + keep + " backups; none made yet" : "Last backup: " + lastBackup; } }

        protected override void ReadSettings(ConfigNode node)
        {
            // Default 10, clamped to 1..100.
            keep = RefitSettings.GetInt(node, "keep", 10, 1, 100);
        }

        protected override void Enable()
        {
            GameEvents.onGameStateSaved.Add(OnGameStateSaved);
        }

        protected override void Disable()
        {
            GameEvents.onGameStateSaved.Remove(OnGameStateSaved);
        }

        private void OnGameStateSaved(Game game)
        {
            // Called by the game's save; a failure is logged and never thrown back into it.
            try
            {
                string saveDir = Path.Combine(KSPUtil.ApplicationRootPath, "saves", HighLogic.SaveFolder);
                string source = Path.Combine(saveDir, "persistent.sfs");
                if (!File.Exists(source)) { RefitLog.Warn("SaveBackups: no save file at " + source); return; }
                string backupDir = Path.Combine(saveDir, BackupFolder);
                Directory.CreateDirectory(backupDir);
                // The name resolves only to the second. A second save within the same second
                // reuses the name, and the copy below overwrites that file instead of failing.
                string backup = "persistent-" + DateTime.Now.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture) + ".sfs";
                File.Copy(source, Path.Combine(backupDir, backup), true);
                lastBackup = backup;
                RefitLog.Info("SaveBackups: copied " + source + " to " + BackupFolder + "/" + backup);
                // The timestamp sorts oldest first, so the first ones beyond keep are deleted.
                string[] backups = Directory.GetFiles(backupDir, "persistent-*.sfs");
                // All paths share backupDir as a prefix, so ordinal order follows the
                // yyyyMMdd-HHmmss part, which sorts the same way as the time.
                Array.Sort(backups, StringComparer.Ordinal);
                // With keep 2 and three files, Length - keep is 1, so only backups[0], the oldest,
                // is deleted. With keep or fewer files the loop does not run at all.
                for (int i = 0; i < backups.Length - keep; i++)
                {
                    File.Delete(backups[i]);
                    RefitLog.Info("SaveBackups: deleted old backup " + Path.GetFileName(backups[i]));
                }
            }
            catch (Exception ex) { RefitLog.Error("SaveBackups: backup failed: " + ex.Message); }
        }
    }
}
