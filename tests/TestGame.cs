using System;
using System.IO;
using System.Linq;
using KSP.UI.Screens;
using Refit;
using UnityEngine;
using Xunit;

namespace Refit.Tests
{
    /// <summary>The mod keeps static state (one core, fixes patched once), so its tests run one at a time.</summary>
    [CollectionDefinition("Game", DisableParallelization = true)]
    public class GameCollection { }

    /// <summary>Starts the mod as the game does, on a fresh mod folder and save root, and runs its frames.</summary>
    [Collection("Game")]
    public abstract class TestGame : IDisposable
    {
        protected static readonly string SaveRoot = Path.Combine(AppContext.BaseDirectory, "game");
        protected GameObject game;

        /// <param name="userCfg">Contents of the REFIT node in PluginData/Refit.user.cfg, or null for none.</param>
        protected void Start(string userCfg = null)
        {
            string pluginData = Path.Combine(RefitSettings.ModDir, "PluginData");
            if (Directory.Exists(pluginData)) Directory.Delete(pluginData, true);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Refit.cfg"), Path.Combine(RefitSettings.ModDir, "Refit.cfg"), true);
            if (userCfg != null)
            {
                Directory.CreateDirectory(pluginData);
                File.WriteAllText(Path.Combine(pluginData, "Refit.user.cfg"), "REFIT\n{\n" + userCfg + "\n}\n");
            }
            KSPUtil.ApplicationRootPath = SaveRoot;
            HighLogic.LoadedScene = GameScenes.LOADING;
            ApplicationLauncher.Instance = null;
            game = new GameObject("RefitCore");
            game.AddComponent<RefitCore>();
        }

        protected void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Time.unscaledTime += Time.unscaledDeltaTime;
                game.SendMessage("Update");
                GUI.BeginPass();
                game.SendMessage("OnGUI");
            }
        }

        internal static RefitFeature Feature(string name)
        {
            return RefitCore.Instance.Features.Single(feature => feature.Name == name);
        }

        public void Dispose()
        {
            if (game != null) UnityEngine.Object.Destroy(game);
            HighLogic.LoadedScene = GameScenes.LOADING;
        }
    }
}
