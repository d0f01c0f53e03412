// Stand-in for the ClickThroughFix mod: with no game behind the window there is no click to
// block, so the window is laid out as GUILayout's own.
using UnityEngine;

namespace ClickThroughFix
{
    public static class ClickThruBlocker
    {
        public static Rect GUILayoutWindow(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            return GUILayout.Window(id, screenRect, func, text);
        }
    }
}
