// Stand-in for the Unity engine (not Unity itself). Engine is the host-facing part, not Unity API: it holds the
// scene's root objects, runs frames (Start, Update, coroutines, layout, LateUpdate, end of frame) at a fixed time
// step, loads scenes and quits. Time, Screen, Input, Application, PlayerPrefs and Debug are the Unity API on top.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        // Where Resources.Load and SceneManager.LoadScene read from: the build output by default.
        internal static readonly string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static readonly string ScenesFolder = Path.Combine(AppContext.BaseDirectory, "Scenes");

        internal static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        internal static int frameCount;
        internal static float time;
        private static bool inFrame;
        private static bool inEndOfFrame;
        internal static string activeScene = string.Empty;
        internal static string pendingScene;

        public static bool HasQuit { get; private set; }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !HasQuit; i++) RunFrame();
        }

        private static void RunFrame()
        {
            if (pendingScene != null) LoadPendingScene();
            inFrame = true;
            time += Time.deltaTime;
            List<MonoBehaviour> behaviours = ActiveBehaviours();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.started && IsRunning(behaviour))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.started && IsRunning(behaviour)) Send(behaviour, "Update");
            }
            RunCoroutines(false);
            foreach (GameObject root in roots.ToArray()) HorizontalOrVerticalLayoutGroup.LayOut(root);
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.started && IsRunning(behaviour)) Send(behaviour, "LateUpdate");
            }
            inEndOfFrame = true;
            RunCoroutines(true);
            inEndOfFrame = false;
            Input.EndFrame();
            frameCount++;
            inFrame = false;
        }

        // Sends OnApplicationQuit to every running script; no frame runs after it.
        internal static void Quit()
        {
            foreach (MonoBehaviour behaviour in ActiveBehaviours()) Send(behaviour, "OnApplicationQuit");
            HasQuit = true;
        }

        // Starts over with no objects, for a new run in the same process.
        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray()) Object.Destroy(root);
            coroutines.Clear();
            frameCount = 0;
            time = 0;
            activeScene = string.Empty;
            pendingScene = null;
            HasQuit = false;
            Input.SetTouches();
            Input.EndFrame();
        }

        private static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject root in roots.ToArray())
            {
                if (!root.keepOnLoad) Object.Destroy(root);
            }
            activeScene = name;
            List<GameObject> loaded = Layout.Load(Path.Combine(ScenesFolder, name + ".scene"));
            roots.AddRange(loaded);
            foreach (GameObject root in loaded) AwakeHierarchy(root);
        }

        // The frame from which something started now counts as done or ready.
        internal static int NextFrame()
        {
            return inFrame ? frameCount + 1 : frameCount;
        }

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject root in roots.ToArray()) Collect(root, list);
            return list;
        }

        private static void Collect(GameObject go, List<MonoBehaviour> list)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component component in go.components)
            {
                if (component is MonoBehaviour behaviour) list.Add(behaviour);
            }
            foreach (Transform child in go.transform.children) Collect(child.gameObject, list);
        }

        private static bool IsRunning(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        internal static void AwakeHierarchy(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component component in go.components.ToArray())
            {
                if (component is MonoBehaviour behaviour) Awake(behaviour);
            }
            foreach (Transform child in go.transform.children.ToArray()) AwakeHierarchy(child.gameObject);
        }

        internal static void Awake(MonoBehaviour behaviour)
        {
            if (behaviour.awoken) return;
            behaviour.awoken = true;
            Send(behaviour, "Awake");
        }

        // Unity finds its messages by name, whatever their access, on the class or its bases.
        internal static MethodInfo FindMessage(Type type, string name)
        {
            string key = type.FullName + "." + name;
            if (messages.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            messages[key] = found;
            return found;
        }

        private static void Send(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = FindMessage(behaviour.GetType(), message);
            if (method == null) return;
            try
            {
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            Step(coroutine);
            if (!coroutine.done) coroutines.Add(coroutine);
            return coroutine;
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested in it.
        private static void Step(Coroutine coroutine)
        {
            while (!coroutine.stopped)
            {
                if (coroutine.stack.Count == 0)
                {
                    coroutine.done = true;
                    return;
                }
                IEnumerator top = coroutine.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine.done = true;
                    return;
                }
                if (!more)
                {
                    coroutine.stack.Pop();
                    continue;
                }
                object value = top.Current;
                if (value is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                coroutine.waitingFor = value;
                coroutine.readyFrame = value is WaitForEndOfFrame ? (inEndOfFrame ? frameCount + 1 : frameCount) : NextFrame();
                if (value is WaitForSeconds wait) coroutine.readyTime = time + wait.seconds;
                return;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.done || coroutine.stopped) continue;
                if (!coroutine.owner.gameObject.activeInHierarchy) coroutine.stopped = true;
                else if (IsReady(coroutine, endOfFrame)) Step(coroutine);
            }
            coroutines.RemoveAll(c => c.done || c.stopped);
        }

        private static bool IsReady(Coroutine coroutine, bool endOfFrame)
        {
            object value = coroutine.waitingFor;
            if (value is WaitForEndOfFrame) return endOfFrame && frameCount >= coroutine.readyFrame;
            if (endOfFrame) return false;
            if (value is WaitForSeconds) return time >= coroutine.readyTime;
            if (value is Coroutine other) return other.done || other.stopped;
            if (value is AsyncOperation operation) return operation.isDone;
            return frameCount >= coroutine.readyFrame;
        }
    }

    public static class Time
    {
        /// <summary>
        /// This stub fixes every frame at one thirtieth of a second; Unity reports how long the
        /// last frame actually took.
        /// </summary>
        public static float deltaTime { get { return 1f / 30f; } }
    }

    // A phone's screen, upright.
    public static class Screen
    {
        /// <summary>
        /// This stub fixes the size at 1080 by 1920; Unity reports the actual screen or window
        /// size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    // The pointer, touches and keys are the host's: it sets them before the frames that read them.
    public static class Input
    {
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }

        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static void SetTouches(params Touch[] value)
        {
            touches = value;
        }

        // Down for the next frame only.
        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
        }
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        // The setting UNITY_PERSISTENT_DATA_PATH, else PersistentData in the working folder.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                // This stub uses an environment variable or a PersistentData folder in the working
                // directory; Unity picks a platform-specific folder itself.
                return Path.GetFullPath(string.IsNullOrEmpty(path) ? "PersistentData" : path).TrimEnd('/');
            }
        }

        /// <summary>
        /// This stub always returns LinuxPlayer; Unity returns the platform the game is actually
        /// running on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static bool isPlaying { get { return true; } }

        public static void Quit()
        {
            Engine.Quit();
        }
    }

    // Kept in PlayerPrefs.json under persistentDataPath, written on every change.
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out string value) ? value : string.Empty;
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            // This stub writes the whole table to a JSON file on every set; Unity keeps changes in
            // memory and writes them on PlayerPrefs.Save or when the application quits.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        internal static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }
}
