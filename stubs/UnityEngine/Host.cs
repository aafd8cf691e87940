// Stand-in for the Unity engine: not Unity. What the host does, run by DigDig's player and tests: scenes, frames, keys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<GameObject> Objects = new List<GameObject>();
        internal static List<Coroutine> Routines = new List<Coroutine>();
        internal static List<Pending> Invokes = new List<Pending>();
        internal static HashSet<KeyCode> Held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> Down = new HashSet<KeyCode>();
        private static Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static AsyncOperation _loading;
        private static string _loadingScene;
        private static bool _building;

        public static string SceneName { get; private set; }

        public static void RegisterScene(string name, Action build)
        {
            _scenes[name] = build;
        }

        public static void LoadScene(string name)
        {
            Objects.Clear();
            Routines.Clear();
            Invokes.Clear();
            _loading = null;
            _building = true;
            try
            {
                _scenes[name]();
            }
            finally
            {
                _building = false;
            }
            SceneName = name;
            AwakeAll(Objects.ToList());
        }

        public static void MakePrefab(GameObject prefab)
        {
            foreach (Transform part in prefab.transform.GetComponentsInChildren<Transform>(true))
            {
                Objects.Remove(part.gameObject);
            }
        }

        public static void AddBehaviour(Animator animator, StateMachineBehaviour behaviour)
        {
            animator.Behaviours.Add(behaviour);
        }

        public static void PressKey(KeyCode key)
        {
            Down.Add(key);
            Held.Add(key);
        }

        public static void ReleaseKey(KeyCode key)
        {
            Held.Remove(key);
        }

        public static void Run(float seconds)
        {
            float end = Time.time + seconds - Time.deltaTime / 2;
            while (Time.time < end)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.isActiveAndEnabled && behaviour.Awoken)
                {
                    if (!behaviour.Started)
                    {
                        behaviour.Started = true;
                        // A Start written as an IEnumerator is called but its iterator is dropped,
                        // so none of its body runs; Unity runs such a Start as a coroutine.
                        Send(behaviour, "Start");
                    }
                    Send(behaviour, "Update");
                }
            }
            // The list is taken after the Updates, so a coroutine started in this frame's Update
            // is stepped once by Start and again here, two steps in its first frame; in Unity a
            // yield null resumes only on the next frame.
            foreach (Coroutine routine in Routines.ToList())
            {
                if (Routines.Contains(routine))
                {
                    Step(routine);
                }
            }
            foreach (Pending due in Invokes.Where(p => p.Due <= Time.time + 0.001f).ToList())
            {
                Invokes.Remove(due);
                Send(due.Owner, due.Name);
            }
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.isActiveAndEnabled && behaviour.Started)
                {
                    Send(behaviour, "LateUpdate");
                }
            }
            Down.Clear();
            if (_loading != null)
            {
                if (_loading.isDone)
                {
                    LoadScene(_loadingScene);
                }
                else if (_loading.progress >= 1f)
                {
                    _loading.isDone = true;
                }
                else
                {
                    // Progress climbs 0.25 at the end of each frame (0.25, 0.5, 0.75, 1), isDone
                    // turns true at the end of the fifth frame, and the scene is built at the end
                    // of the sixth; Unity loads in the background at its own pace.
                    _loading.progress += 0.25f;
                }
            }
        }

        public static void UsePrefs(string path)
        {
            PlayerPrefs.Load(path);
        }

        public static void Reset()
        {
            Objects.Clear();
            Routines.Clear();
            Invokes.Clear();
            Held.Clear();
            Down.Clear();
            _loading = null;
            SceneName = null;
            Time.time = 0;
            Application.targetFrameRate = 30;
            PlayerPrefs.Load(null);
            UnityEngine.Advertisements.Advertisement.Reset();
        }

        internal static AsyncOperation LoadAsync(string name)
        {
            _loadingScene = name;
            _loading = new AsyncOperation();
            return _loading;
        }

        internal static void AwakeAll(IEnumerable<GameObject> objects)
        {
            if (_building)
            {
                return;
            }
            foreach (GameObject gameObject in objects.ToList())
            {
                if (gameObject.activeInHierarchy && Objects.Contains(gameObject))
                {
                    foreach (MonoBehaviour behaviour in gameObject.Components.OfType<MonoBehaviour>().Where(b => !b.Awoken).ToList())
                    {
                        behaviour.Awoken = true;
                        Send(behaviour, "Awake");
                    }
                }
            }
        }

        internal static GameObject Copy(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name, original.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.Active = original.Active;
            copy.transform.SetParent(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.Components.Where(c => !(c is Transform)))
            {
                var clone = component.Clone();
                clone.gameObject = copy;
                var behaviour = clone as MonoBehaviour;
                if (behaviour != null)
                {
                    behaviour.Awoken = false;
                    behaviour.Started = false;
                }
                copy.Components.Add(clone);
            }
            foreach (Transform child in original.transform.Children.ToList())
            {
                Copy(child.gameObject, copy.transform);
            }
            return copy;
        }

        internal static Coroutine Start(Coroutine routine)
        {
            Routines.Add(routine);
            Step(routine);
            return routine;
        }

        internal static object Send(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = null;
            for (Type type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        private static void Step(Coroutine routine)
        {
            try
            {
                // The yielded value is never looked at, so each yield, a WaitForSeconds too,
                // resumes on the next frame; Unity waits as the yielded object asks.
                if (routine.Routine == null || !routine.Routine.MoveNext())
                {
                    Routines.Remove(routine);
                }
            }
            catch (Exception e)
            {
                Routines.Remove(routine);
                Report(e);
            }
        }

        private static void Report(Exception e)
        {
            Console.Error.WriteLine(e);
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return Objects.ToList().SelectMany(o => o.Components.OfType<MonoBehaviour>()).ToList();
        }

        internal class Pending
        {
            public MonoBehaviour Owner;
            public string Name;
            public float Due;
        }
    }
}
