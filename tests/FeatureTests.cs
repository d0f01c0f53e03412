/*
 * Runs Refit's features through TestGame. Each test sets a Unity or game static to a known value,
 * then calls Start, optionally with settings text in cfg form. It then drives scenes, focus,
 * frames or save events and checks the static or the feature's Status. Switching a feature off
 * with SetActive(false) must restore the earlier values, so most tests assert both the changed
 * value and the restored one.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Refit.Tests
{
    public class FeatureTests : TestGame
    {
        [Fact]
        public void LogStackTracesDropsInfoAndWarningTracesOnlyAndRestoresThem()
        {
            // Log is set to Full first so that the restore at the end can be told apart from the
            // feature's None.
            Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.Full);
            Start();
            Assert.Equal(StackTraceLogType.None, Application.GetStackTraceLogType(LogType.Log));
            Assert.Equal(StackTraceLogType.None, Application.GetStackTraceLogType(LogType.Warning));
            Assert.Equal(StackTraceLogType.ScriptOnly, Application.GetStackTraceLogType(LogType.Error));
            Feature("LogStackTraces").SetActive(false);
            Assert.Equal(StackTraceLogType.Full, Application.GetStackTraceLogType(LogType.Log));
            Assert.Equal(StackTraceLogType.ScriptOnly, Application.GetStackTraceLogType(LogType.Warning));
        }

        [Fact]
        public void CollisionReuseTurnsOnAndPutsBackUnitysValue()
        {
            // Starting from false lets the test see both the switch to true and the return to
            // false.
            Physics.reuseCollisionCallbacks = false;
            Start();
            Assert.True(Physics.reuseCollisionCallbacks);
            Feature("CollisionReuse").SetActive(false);
            Assert.False(Physics.reuseCollisionCallbacks);
        }

        [Fact]
        public void SceneSwitchBoostRaisesPriorityOnlyWhileLoading()
        {
            Application.backgroundLoadingPriority = ThreadPriority.Normal;
            Start();
            Assert.Equal(ThreadPriority.High, Application.backgroundLoadingPriority);
            HighLogic.LoadedScene = GameScenes.SPACECENTER;
            // Leaving LOADING restores Normal after one frame. A return to LOADING raises the
            // priority again, as the Status check shows.
            Frames(1);
            Assert.Equal(ThreadPriority.Normal, Application.backgroundLoadingPriority);
            HighLogic.LoadedScene = GameScenes.LOADING;
            Frames(1);
            Assert.Equal("Active: loading at high priority", Feature("SceneSwitchBoost").Status);
            Feature("SceneSwitchBoost").SetActive(false);
            Assert.Equal(ThreadPriority.Normal, Application.backgroundLoadingPriority);
        }

        [Fact]
        public void BackgroundThrottleCapsWhileUnfocusedAndRestores()
        {
            Application.targetFrameRate = 144;
            // vSync is on before Start. Unity ignores targetFrameRate while vSyncCount is above 0,
            // so the expected 0 while unfocused lets the cap of 30 take effect.
            QualitySettings.vSyncCount = 1;
            AudioListener.volume = 0.8f;
            Start("BackgroundThrottle\n{\nmuteAudio = True\n}");
            HighLogic.LoadedScene = GameScenes.FLIGHT;
            // Focus changes are sent straight to the game object, so no frame has to run.
            game.SendMessage("OnApplicationFocus", false);
            Assert.Equal(30, Application.targetFrameRate);
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.Equal(0f, AudioListener.volume);
            game.SendMessage("OnApplicationFocus", true);
            Assert.Equal(144, Application.targetFrameRate);
            Assert.Equal(1, QualitySettings.vSyncCount);
            Assert.Equal(0.8f, AudioListener.volume);
        }

        [Fact]
        public void BackgroundThrottleNeverCapsBelowPhysicsRateNorDuringLoading()
        {
            float maximumDeltaTime = Time.maximumDeltaTime;
            Application.targetFrameRate = -1;
            Start("BackgroundThrottle\n{\nbackgroundFps = 5\n}");
            try
            {
                // Still loading: a lost focus changes nothing.
                Application.isFocused = false;
                game.SendMessage("OnApplicationFocus", false);
                Assert.Equal(-1, Application.targetFrameRate);
                // Polled once a second, so the cap follows once loading has ended.
                HighLogic.LoadedScene = GameScenes.SPACECENTER;
                // 1 / 0.0625 is 16 frames a second. The expected cap of 17 lies above both that
                // and the configured 5.
                Time.maximumDeltaTime = 0.0625f;
                Frames(61);
                Assert.Equal(17, Application.targetFrameRate);
            }
            finally
            {
                // This test changes both statics, so they are restored even when an assertion
                // fails, keeping them correct for the tests that follow.
                Time.maximumDeltaTime = maximumDeltaTime;
                Application.isFocused = true;
            }
        }

        [Fact]
        public void SaveBackupsCopiesEachSaveAndKeepsTheNewest()
        {
            Start("SaveBackups\n{\nkeep = 2\n}");
            HighLogic.SaveFolder = "backups";
            string saveDir = Path.Combine(SaveRoot, "saves", "backups");
            string backupDir = Path.Combine(saveDir, "RefitBackups");
            // Backups left over from an earlier run would change the counts below.
            if (Directory.Exists(saveDir)) Directory.Delete(saveDir, true);

            // No save file yet: logged, nothing thrown, nothing copied.
            GameEvents.onGameStateSaved.Fire(new Game());
            // The handler returns before CreateDirectory when persistent.sfs is missing, so the
            // backup folder is never created.
            Assert.False(Directory.Exists(backupDir));

            Directory.CreateDirectory(backupDir);
            // Two older backups plus the new copy make three. keep = 2 deletes the 2020 file,
            // leaving the 2021 file first in sorted order and the new copy, dated now, second.
            File.WriteAllText(Path.Combine(backupDir, "persistent-20200101-000000.sfs"), "oldest");
            File.WriteAllText(Path.Combine(backupDir, "persistent-20210101-000000.sfs"), "older");
            File.WriteAllText(Path.Combine(saveDir, "persistent.sfs"), "GAME\n{\n}\n");
            GameEvents.onGameStateSaved.Fire(new Game());

            string[] kept = Directory.GetFiles(backupDir);
            System.Array.Sort(kept);
            Assert.Equal(2, kept.Length);
            Assert.EndsWith("persistent-20210101-000000.sfs", kept[0]);
            Assert.Equal("GAME\n{\n}\n", File.ReadAllText(kept[1]));
            Assert.Equal("Last backup: " + Path.GetFileName(kept[1]), Feature("SaveBackups").Status);

            // Switched off, a save makes no backup.
            Feature("SaveBackups").SetActive(false);
            // After the new copy is deleted one file remains, so a backup made while the feature
            // is off would show up as two.
            File.Delete(kept[1]);
            GameEvents.onGameStateSaved.Fire(new Game());
            Assert.Single(Directory.GetFiles(backupDir));
        }

        [Fact]
        public void MemoryGuardCleansUpOncePerLoadingScreenAboveTheLimit()
        {
            Start("MemoryGuard\n{\nlimitMB = 1\n}");
            // Two polling windows in the scene that Start leaves count only one cleanup. Leaving
            // for SPACECENTER adds none, and a new loading screen adds the second.
            Frames(61);
            Frames(61);
            Assert.EndsWith("limit 1 MB, 1 cleanups", Feature("MemoryGuard").Status);
            HighLogic.LoadedScene = GameScenes.SPACECENTER;
            Frames(61);
            Assert.EndsWith("1 cleanups", Feature("MemoryGuard").Status);
            HighLogic.LoadedScene = GameScenes.LOADING;
            Frames(61);
            Assert.EndsWith("2 cleanups", Feature("MemoryGuard").Status);
        }
    }
}
