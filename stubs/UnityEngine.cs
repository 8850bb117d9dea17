// Stand-in for the Unity engine: the objects, components and maths that the mod calls, with a
// list of live objects in place of the engine's scene. The host advances Time.time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Each Object joins the static live list when constructed; Destroy removes it and marks it
    /// destroyed, and FindObjectsOfType and FindObjectOfType search only that list, which stands in
    /// for the scene.
    /// </summary>
    public class Object
    {
        private static readonly List<Object> live = new List<Object>();
        private bool destroyed;

        public Object() => live.Add(this);

        public virtual string name { get; set; }

        public static T[] FindObjectsOfType<T>() where T : Object => live.OfType<T>().ToArray();

        public static Object FindObjectOfType(Type type) => live.FirstOrDefault(type.IsInstanceOfType);

        /// <summary>Destroys at once; a GameObject takes its components with it.</summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            live.Remove(obj);
            if (obj is GameObject go)
                go.components.ForEach(Destroy);
        }

        public T Cast<T>() where T : Object => (T)this;

        /// <summary>A destroyed object equals null, as in the engine.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() where T : Component => gameObject.components.OfType<T>().FirstOrDefault();

        /// <summary>Looks at this object first, then up the parents.</summary>
        public T GetComponentInParent<T>() where T : Component
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.GetComponent<T>();
                if (found != null) return found;
            }
            return null;
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        /// <summary>
        /// Position is a plain stored value here: moving a parent does not move its children,
        /// unlike Unity, where a child's world position follows its parent.
        /// </summary>
        public Vector3 position { get; set; }
        /// <summary>
        /// Setting forward only stores the vector, unlike Unity, where it rotates the transform.
        /// </summary>
        public Vector3 forward { get; set; } = new Vector3(0, 0, 1);
        public Transform parent { get; set; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float magnitude => MathF.Sqrt(Dot(this, this));

        public Vector3 normalized
        {
            get
            {
                float m = magnitude;
                return m > 0 ? new Vector3(x / m, y / m, z / m) : new Vector3();
            }
        }

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    }

    public static class Time
    {
        /// <summary>
        /// Settable here so the host can advance the clock; in Unity, Time.time is read-only and
        /// the engine advances it.
        /// </summary>
        public static float time { get; set; }
    }

    /// <summary>A running operation; MelonCoroutines waits for its task.</summary>
    public class AsyncOperation
    {
        internal Task Task;

        public bool isDone => Task.IsCompleted;
    }
}
