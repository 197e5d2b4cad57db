// Stand-in for the Unity engine: the player loop (Start, Update, Invoke, end-of-frame destroy and
// layout, OnApplicationPause) with time, keys, screen, application and console. Not Unity's code.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // The host's side of the engine: it runs the frames, sends pause and resume, and sees a quit.
    public static class EngineLoop
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static float clock;
        public static bool QuitRequested { get; internal set; }

        public static void RunFrame(float deltaTime, params KeyCode[] keys)
        {
            Time.deltaTime = deltaTime;
            clock += deltaTime;
            Input.keysDown = keys;
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.started && b.isLive)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.isLive) Send(b, "Update");
            foreach (var call in invokes.Where(i => i.due <= clock).ToArray())
            {
                invokes.Remove(call);
                if (!call.target.gameObject.destroyed) Send(call.target, call.method);
            }
            foreach (GameObject go in doomed.ToArray()) DestroyNow(go);
            doomed.Clear();
            Canvas.ForceUpdateCanvases();
            Input.keysDown = new KeyCode[0];
        }

        public static void SendPause(bool paused)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.isLive) Send(b, "OnApplicationPause", paused);
        }

        // A new start: forgets every object, pending call, saved-prefs cache and the clipboard.
        public static void Reset()
        {
            behaviours.Clear();
            doomed.Clear();
            invokes.Clear();
            clock = 0;
            QuitRequested = false;
            PlayerPrefs.values = null;
            GUIUtility.systemCopyBuffer = "";
        }

        static void DestroyNow(GameObject go)
        {
            go.transform.SetParent(null);
            MarkDestroyed(go);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            behaviours.RemoveAll(b => b.gameObject == go);
            foreach (Transform child in go.transform) MarkDestroyed(child.gameObject);
        }

        static void Send(MonoBehaviour target, string method, params object[] args)
        {
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, args.Select(a => a.GetType()).ToArray(), null);
            try { m?.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { Return = 13, KeypadEnter = 271 }

    public static class Input
    {
        internal static KeyCode[] keysDown = new KeyCode[0];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Application
    {
        /// <summary>
        /// Unity's ends the player; this only sets the flag the host's input loop checks.
        /// </summary>
        public static void Quit() => EngineLoop.QuitRequested = true;
    }

    // There is no window here, so a requested size has nothing to act on.
    public static class Screen
    {
        public static void SetResolution(int width, int height, bool fullscreen) { }
    }

    public static class Debug
    {
        /// <summary>
        /// Unity sends these to its console and log file; here all three go to standard error, with
        /// a prefix for warnings and errors.
        /// </summary>
        public static void Log(object message) => System.Console.Error.WriteLine(message);
        public static void LogWarning(object message) => System.Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => System.Console.Error.WriteLine("Error: " + message);
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)System.Math.Floor(f);
    }
}
