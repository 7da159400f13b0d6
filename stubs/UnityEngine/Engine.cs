// Stand-in for the Unity engine's player loop: the host's side runs frames and feeds input; Time, Input and Application read it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float time;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();

        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static bool mouseDown, mouseUp;
        static List<KeyCode> nextKeys = new List<KeyCode>();
        static GameObject nextClick, clicked;
        static bool clickQueued;
        static Vector3 nextMousePosition;

        /// <summary>Forgets every object, coroutine, input and clock: a new, empty scene.</summary>
        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            held.Clear();
            down.Clear();
            up.Clear();
            nextKeys.Clear();
            mouseDown = mouseUp = clickQueued = false;
            nextClick = clicked = null;
            Time.time = Time.deltaTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Application.loadedLevel = 0;
        }

        /// <summary>Holds these keys down during the next frame; they are released on the frame after.</summary>
        public static void PressKeys(params KeyCode[] keys)
        {
            nextKeys.AddRange(keys);
        }

        /// <summary>Presses the mouse on the next frame at the position (OnMouseDown on the target, if any) and releases it on the frame after.</summary>
        public static void Click(GameObject target, Vector3 position)
        {
            // Unity picks the OnMouseDown target by raycasting colliders under the pointer; here
            // the given object is the target whatever the position.
            nextClick = target;
            nextMousePosition = position;
            clickQueued = true;
        }

        /// <summary>Runs one frame of the given length in seconds, as Unity's player loop does.</summary>
        public static void Frame(float seconds)
        {
            Time.frameCount++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            UpdateInput();

            foreach (var component in Live())
            {
                if (!component.started)
                {
                    component.started = true;
                    component.Call("Start");
                }
            }
            if (mouseDown && clicked)
            {
                // This SendMessage logs an error when the clicked object has no OnMouseDown; Unity
                // sends mouse events without requiring a receiver.
                clicked.SendMessage("OnMouseDown");
            }
            if (mouseUp && clicked)
            {
                clicked.SendMessage("OnMouseUp");
            }
            foreach (var component in Live())
            {
                if (component.started)
                {
                    component.Call("Update");
                }
            }
            foreach (var coroutine in coroutines.ToArray())
            {
                coroutine.Step();
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var invocation in invokes.Where(i => i.time <= Time.time).ToArray())
            {
                invokes.Remove(invocation);
                if (!invocation.owner.destroyed && invocation.owner.gameObject.activeInHierarchy)
                {
                    invocation.owner.Call(invocation.method);
                }
            }
            foreach (var component in Live())
            {
                component.Call("OnGUI");
            }
            DestroyDue();
        }

        static void UpdateInput()
        {
            up = new HashSet<KeyCode>(held);
            down = new HashSet<KeyCode>(nextKeys);
            held = new HashSet<KeyCode>(nextKeys);
            nextKeys.Clear();
            mouseUp = mouseDown;
            mouseDown = clickQueued;
            if (mouseDown)
            {
                clicked = nextClick;
                Input.mousePosition = nextMousePosition;
            }
            clickQueued = false;
        }

        static List<MonoBehaviour> Live()
        {
            var result = new List<MonoBehaviour>();
            foreach (var go in objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    result.AddRange(go.components.OfType<MonoBehaviour>().Where(c => c.enabled));
                }
            }
            return result.Where(c => !c.destroyed).ToList();
        }

        static void DestroyDue()
        {
            foreach (var pair in destroys.Where(p => p.Value <= Time.time).ToArray())
            {
                destroys.Remove(pair);
                if (pair.Key is GameObject go)
                {
                    go.transform.parent?.children.Remove(go.transform);
                    go.MarkDestroyed();
                }
                else if (pair.Key is Component component)
                {
                    component.destroyed = true;
                    component.gameObject.components.Remove(component);
                }
            }
            objects.RemoveAll(o => o.destroyed);
            invokes.RemoveAll(i => i.owner.destroyed);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key)
        {
            return Engine.held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return Engine.up.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            // Only button 0 is simulated here, and other buttons always give false; Unity also
            // reports the right and middle buttons.
            return button == 0 && Engine.mouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && Engine.mouseUp;
        }
    }

    /// <summary>
    /// Holds only a few of Unity's key codes, numbered differently from Unity's.
    /// </summary>
    public enum KeyCode
    {
        None, LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt, KeypadPlus, KeypadMinus,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }

        /// <summary>
        /// Unlike Unity, no new scene content loads: this stub records the index and queues every
        /// root object for destruction, which takes effect at the end of the next Frame.
        /// </summary>
        public static void LoadLevel(int index)
        {
            loadedLevel = index;
            foreach (var go in Engine.objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    Object.Destroy(go);
                }
            }
        }
    }
}
