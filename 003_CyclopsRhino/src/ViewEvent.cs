/*
 * Static events let any code request a scene or view redraw without holding a reference to the
 * code that redraws; raising an event with no subscribers does nothing.
 */
using System;

namespace Cyclops.Rhino3d
{
    public static class ViewEvent
    {
        public static event EventHandler QueRedrawSceneEvent;
        public static event EventHandler QueRedrawEvent;
        public static event EventHandler RedrawEvent;

        public class StringEventArgs : EventArgs
        {
            public readonly string SceneName;

            public StringEventArgs(string sceneName)
            {
                SceneName = sceneName;
            }
        }

        public static void QueRedrawScene(string sceneName)
        {
            // The sender is null because the class is static, so handlers read the scene name from
            // StringEventArgs.
            QueRedrawSceneEvent?.Invoke(null, new StringEventArgs(sceneName));
        }

        public static void QueRedraw()
        {
            QueRedrawEvent?.Invoke(null, EventArgs.Empty);
        }

        public static void Redraw()
        {
            RedrawEvent?.Invoke(null, EventArgs.Empty);
        }
    }
}
