// Stand-in for the Unity engine: not Unity. The scene's objects, their components and the behaviours' messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string _name;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            var component = original as Component;
            var source = component != null ? component.gameObject : original as GameObject;
            var copy = Host.Copy(source, null);
            Host.AwakeAll(copy.transform.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject));
            if (component != null)
            {
                return (T)(Object)copy.Components[source.Components.IndexOf(component)];
            }
            return (T)(Object)copy;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Host.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.Components).OfType<T>().ToArray();
        }

        /// <summary>
        /// Only calls Release, which is empty here except in Texture2D, so a destroyed GameObject
        /// stays in the scene. Unity removes the object after the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.Release();
        }

        internal virtual void Release()
        {
        }
    }

    public class GameObject : Object
    {
        internal List<Component> Components = new List<Component>();
        internal bool Active = true;

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            Components.Add(transform);
            Host.Objects.Add(this);
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        public Transform transform { get; private set; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return Active; }
        }

        public bool activeInHierarchy
        {
            get { return Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            Active = value;
            if (value)
            {
                Host.AwakeAll(transform.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject));
            }
            else
            {
                Host.Routines.RemoveAll(r => !r.Owner.gameObject.activeInHierarchy);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            Components.Add(component);
            Host.AwakeAll(new[] { this });
            return component;
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            if (includeInactive || gameObject.activeInHierarchy)
            {
                found.AddRange(gameObject.Components.OfType<T>());
                foreach (Transform child in transform.Children)
                {
                    found.AddRange(child.GetComponentsInChildren<T>(includeInactive));
                }
            }
            return found.ToArray();
        }

        internal Component Clone()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.Start(new Coroutine(this, null, routine));
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return Host.Start(new Coroutine(this, methodName, (IEnumerator)Host.Send(this, methodName)));
        }

        public void StopCoroutine(string methodName)
        {
            Host.Routines.RemoveAll(r => r.Owner == this && r.Name == methodName);
        }

        public void Invoke(string methodName, float time)
        {
            Host.Invokes.Add(new Host.Pending { Owner = this, Name = methodName, Due = Time.time + time });
        }
    }

    public class Coroutine
    {
        internal Coroutine(MonoBehaviour owner, string name, IEnumerator routine)
        {
            Owner = owner;
            Name = name;
            Routine = routine;
        }

        internal MonoBehaviour Owner { get; private set; }
        internal string Name { get; private set; }
        internal IEnumerator Routine { get; private set; }
    }

    public class Transform : Component
    {
        internal List<Transform> Children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get; private set; }

        public Vector3 position
        {
            // Adds parent positions only, ignoring the parents' rotation and scale, which Unity
            // applies.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public Quaternion rotation
        {
            // Returns the local rotation without the parents' rotations, which Unity includes.
            get { return localRotation; }
            set { localRotation = value; }
        }

        public Transform FindChild(string name)
        {
            return Children.FirstOrDefault(c => c.name == name);
        }

        public void SetParent(Transform parent)
        {
            var world = position;
            if (this.parent != null)
            {
                this.parent.Children.Remove(this);
            }
            this.parent = parent;
            if (parent != null)
            {
                parent.Children.Add(this);
            }
            position = world;
        }

        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }
    }
}
