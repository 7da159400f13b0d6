// Stand-in for the Unity engine (no registry serves it): objects, components and their lifecycle, as Unity runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        internal bool destroyed;

        public static Object Instantiate(Object original)
        {
            var go = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            // The copy keeps the original's name, whereas Unity appends (Clone) to an instantiated
            // object's name.
            var copy = go.Clone(map);
            foreach (var pair in map)
            {
                if (pair.Value is Component component)
                {
                    Remap(component, map);
                }
            }
            copy.AwakeIfActive();
            return map[original];
        }

        static void Remap(Component component, Dictionary<Object, Object> map)
        {
            for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(component) is Object value && map.TryGetValue(value, out var copy))
                    {
                        field.SetValue(component, copy);
                    }
                }
            }
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                Engine.destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
        }

        internal static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
            AwakeIfActive();
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy)
            {
                // Only Awake runs: this stub never calls OnEnable or OnDisable, which Unity sends
                // as a component or its object becomes active or inactive.
                component.CallAwake();
            }
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (var component in components)
            {
                if (component is T result && !component.destroyed)
                {
                    return result;
                }
            }
            return null;
        }

        public void SendMessage(string methodName)
        {
            var received = false;
            foreach (var component in components.ToArray())
            {
                received |= component.Call(methodName);
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        internal void AwakeIfActive()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (var component in components.ToArray())
            {
                component.CallAwake();
            }
            foreach (var child in transform.children.ToArray())
            {
                child.gameObject.AwakeIfActive();
            }
        }

        internal GameObject Clone(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name);
            copy.active = active;
            copy.components.Clear();
            map[this] = copy;
            foreach (var component in components)
            {
                var clone = component.CloneTo(copy);
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in transform.children)
            {
                var childCopy = child.gameObject.Clone(map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        internal void MarkDestroyed()
        {
            // No OnDestroy is called here, whereas Unity sends OnDestroy to the scripts of a
            // destroyed object.
            destroyed = true;
            foreach (var component in components)
            {
                component.destroyed = true;
            }
            foreach (var child in transform.children)
            {
                child.gameObject.MarkDestroyed();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        public void SendMessage(string methodName)
        {
            gameObject.SendMessage(methodName);
        }

        internal bool awoken;
        internal bool started;

        internal virtual Component CloneTo(GameObject owner)
        {
            // MemberwiseClone is shallow, so the copy shares arrays and lists with the original,
            // whereas Unity's Instantiate gives it separate copies of serialized collections.
            var clone = (Component)MemberwiseClone();
            clone.gameObject = owner;
            clone.awoken = false;
            clone.started = false;
            return clone;
        }

        internal void CallAwake()
        {
            if (!awoken)
            {
                awoken = true;
                Call("Awake");
            }
        }

        internal bool Call(string methodName)
        {
            var method = Find(GetType(), methodName);
            if (method == null)
            {
                return false;
            }
            method.Invoke(this, null);
            return true;
        }

        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        internal static MethodInfo Find(Type type, string methodName)
        {
            var key = new KeyValuePair<Type, string>(type, methodName);
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (var t = type; method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[key] = method;
            }
            return method;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, time = Time.time + time });
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                var world = position;
                if (parentTransform != null)
                {
                    parentTransform.children.Remove(this);
                }
                parentTransform = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
                position = world;
                gameObject.AwakeIfActive();
            }
        }

        public Vector3 position
        {
            // Only parent positions are added here; Unity also applies parent rotation and scale,
            // so results differ under rotated or scaled parents.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            return point - position;
        }

        internal override Component CloneTo(GameObject owner)
        {
            var clone = (Transform)base.CloneTo(owner);
            clone.parentTransform = null;
            clone.children = new List<Transform>();
            return clone;
        }
    }

    public sealed class Coroutine
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        object waitFor;
        int frame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            routines.Push(routine);
        }

        internal void Step()
        {
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                done = true;
                return;
            }
            if (frame == Time.frameCount
                || waitFor is WaitForSeconds wait && Time.time < wait.until
                || waitFor is Coroutine inner && !inner.done)
            {
                return;
            }
            frame = Time.frameCount;
            while (routines.Count > 0)
            {
                var routine = routines.Peek();
                if (!routine.MoveNext())
                {
                    routines.Pop();
                    continue;
                }
                waitFor = routine.Current;
                if (waitFor is IEnumerator nested)
                {
                    routines.Push(nested);
                    continue;
                }
                if (waitFor is WaitForSeconds seconds)
                {
                    seconds.until = Time.time + seconds.seconds;
                }
                return;
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        internal float until;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
