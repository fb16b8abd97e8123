// Stand-in for the Unity engine, not Unity's code: time, the keyboard and mouse that the host sets
// each frame, the screen and the camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { None, Return, Escape, BackQuote, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, F, K, L, R, F1, F2, Mouse0 }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get { return 0.02f; } }
        public static float fixedDeltaTime { get { return 0.02f; } }
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> thisFrame = new HashSet<KeyCode>();
        static HashSet<KeyCode> lastFrame = new HashSet<KeyCode>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; private set; }

        /// <summary>The device's state from the next frame on: the keys held, the axes and the mouse.</summary>
        public static void Set(IEnumerable<KeyCode> _keys, Dictionary<string, float> _axes, Vector3 _mousePosition)
        {
            held = new HashSet<KeyCode>(_keys);
            axes = new Dictionary<string, float>(_axes);
            mousePosition = _mousePosition;
        }

        internal static void NextFrame()
        {
            lastFrame = thisFrame;
            thisFrame = new HashSet<KeyCode>(held);
        }

        public static bool GetKey(KeyCode key) { return thisFrame.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return thisFrame.Contains(key) && !lastFrame.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !thisFrame.Contains(key) && lastFrame.Contains(key); }

        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out float value) ? value : 0f;
        }
    }

    public static class Screen
    {
        public static int width { get { return 1000; } }
        public static int height { get { return 1000; } }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return Engine.Live<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        /// <summary>A perspective ray through the pixel; (0, 0) is the bottom left of the screen.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = (float)Math.Tan(fieldOfView * Math.PI / 360);
            float aspect = (float)Screen.width / Screen.height;
            Vector3 local = new Vector3((pos.x / Screen.width * 2 - 1) * tan * aspect, (pos.y / Screen.height * 2 - 1) * tan, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
    }
}
