// Stand-in for the Unity engine (UnityEngine), not the engine: the scene's objects and components,
// with the members these scripts call. A destroyed object compares equal to null.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;

        public virtual string name { get; set; }

        internal virtual bool isDestroyed => _destroyed;

        public static void Destroy(Object obj, float t = 0f)
        {
            EngineLoop.destroyAfter(obj, t);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.isDestroyed, bNull = b is null || b.isDestroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        internal override bool isDestroyed => _destroyed || gameObject.isDestroyed;

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _started;

        public void StartCoroutine(IEnumerator routine) => EngineLoop.startCoroutine(this, routine);

        public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)EngineLoop.send(this, methodName));

        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _active = true;

        public int layer;
        public string tag = "Untagged";

        public Transform transform { get; }

        public bool activeSelf => _active;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            EngineLoop._scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            _components.Add(component);
            EngineLoop.send(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component component in _components)
            {
                if (component is T found && !component._destroyed)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the flag changes in this stub; Unity also sends OnDisable or OnEnable to the
        /// object's enabled scripts.
        /// </summary>
        public void SetActive(bool value)
        {
            _active = value;
        }

        /// <summary>
        /// With no receiver this stub does nothing, whereas Unity's SendMessage logs an error by
        /// default.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component component in _components.ToArray())
            {
                EngineLoop.send(component, methodName, value);
            }
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag gives an empty array here; Unity throws for a tag not defined in
            // the tag manager.
            return EngineLoop._scene.FindAll(g => g._active && g.tag == tag).ToArray();
        }
    }
}
