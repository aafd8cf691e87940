// Stand-in for the Unity engine: not Unity. Time, input, the application, the console and the saved prefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime
        {
            // Fixed at 1/targetFrameRate, 1/30 s unless changed; Unity measures the time the last
            // frame really took.
            get { return 1f / Application.targetFrameRate; }
        }

        public static float smoothDeltaTime
        {
            get { return deltaTime; }
        }
    }

    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        RightArrow = 275,
        LeftArrow = 276
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static Touch[] touches
        {
            // Always empty here, so no touch is ever seen; Unity lists the touches on the screen.
            get { return new Touch[0]; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Host.Down.Contains(key);
        }

        public static float GetAxisRaw(string axisName)
        {
            if (axisName != "Horizontal")
            {
                // Any other axis reads 0 here; Unity reads the axes set in its input settings.
                return 0;
            }
            return (Host.Held.Contains(KeyCode.RightArrow) ? 1 : 0) - (Host.Held.Contains(KeyCode.LeftArrow) ? 1 : 0);
        }
    }

    public static class Screen
    {
        public static int width
        {
            // Fixed at 480 pixels; Unity gives the real screen width.
            get { return 480; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        private static int _targetFrameRate = 30;

        public static int targetFrameRate
        {
            get { return _targetFrameRate; }
            set { _targetFrameRate = value; }
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return Host.LoadAsync(name);
        }

        public static void OpenURL(string url)
        {
            // Only prints the address; Unity opens it.
            Console.WriteLine("OpenURL " + url);
        }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return Object.FindObjectOfType<Camera>(); }
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values = new Dictionary<string, object>();
        private static string _path;

        public static bool HasKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            object value;
            return _values.TryGetValue(key, out value) && value is int ? (int)value : 0;
        }

        public static void SetInt(string key, int value)
        {
            _values[key] = value;
        }

        public static string GetString(string key)
        {
            object value;
            return _values.TryGetValue(key, out value) && value is string ? (string)value : "";
        }

        public static void SetString(string key, string value)
        {
            _values[key] = value;
        }

        public static void Save()
        {
            if (_path != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
                File.WriteAllLines(_path, _values.Select(v => (v.Value is int ? "int" : "string") + "\t" + v.Key + "\t" + v.Value));
            }
        }

        internal static void Load(string path)
        {
            _path = path;
            _values.Clear();
            if (path != null && File.Exists(path))
            {
                foreach (string[] line in File.ReadAllLines(path).Select(l => l.Split('\t')).Where(l => l.Length == 3))
                {
                    _values[line[1]] = line[0] == "int" ? (object)int.Parse(line[2]) : line[2];
                }
            }
        }
    }

    public sealed class ExecuteInEditMode : Attribute
    {
    }

    public sealed class SerializeField : Attribute
    {
    }

    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
        }
    }
}
