// Stand-in for the game's application launcher (the toolbar in the top corner): it keeps the
// buttons mods add, and a button calls its mod's on/off callback when asked to.
using System.Collections.Generic;
using UnityEngine;

public delegate void Callback();

namespace KSP.UI.Screens
{
    public class ApplicationLauncher
    {
        [System.Flags]
        public enum AppScenes { NEVER = 0, SPACECENTER = 1, FLIGHT = 2, MAPVIEW = 4, VAB = 8, SPH = 16, TRACKSTATION = 32 }

        /// <summary>Set while a scene with a toolbar is up.</summary>
        public static ApplicationLauncher Instance { get; set; }

        public List<ApplicationLauncherButton> Buttons { get; } = new List<ApplicationLauncherButton>();

        public ApplicationLauncherButton AddModApplication(Callback onTrue, Callback onFalse, Callback onHover, Callback onHoverOut, Callback onEnable, Callback onDisable, AppScenes visibleInScenes, Texture texture)
        {
            ApplicationLauncherButton button = new ApplicationLauncherButton(onTrue, onFalse, visibleInScenes, texture);
            Buttons.Add(button);
            return button;
        }

        public void RemoveModApplication(ApplicationLauncherButton button)
        {
            Buttons.Remove(button);
        }
    }

    public class ApplicationLauncherButton
    {
        private readonly Callback onTrue;
        private readonly Callback onFalse;

        public ApplicationLauncher.AppScenes VisibleInScenes { get; }
        public Texture Texture { get; }
        public bool IsOn { get; private set; }

        internal ApplicationLauncherButton(Callback onTrue, Callback onFalse, ApplicationLauncher.AppScenes visibleInScenes, Texture texture)
        {
            this.onTrue = onTrue;
            this.onFalse = onFalse;
            VisibleInScenes = visibleInScenes;
            Texture = texture;
        }

        public void SetTrue(bool makeCall)
        {
            IsOn = true;
            if (makeCall) onTrue?.Invoke();
        }

        public void SetFalse(bool makeCall)
        {
            IsOn = false;
            if (makeCall) onFalse?.Invoke();
        }
    }
}
