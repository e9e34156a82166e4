// Stand-in for the Unity engine (UnityEngine), not the engine: its frame loop, time, input and log.
// EngineLoop is the host's side: Step runs one frame, Reset empties the scene and the engine's state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        class runningRoutine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public double due, realDue;
        }

        internal static readonly List<GameObject> _scene = new List<GameObject>();
        static readonly List<runningRoutine> _routines = new List<runningRoutine>();
        static readonly Dictionary<Object, double> _destroys = new Dictionary<Object, double>();
        static double _time, _realTime;
        static int _frame;

        public static void Step(float seconds)
        {
            _frame++;
            Time.deltaTime = seconds * Time.timeScale;
            _time += Time.deltaTime;
            _realTime += seconds;
            Input._keys.advance();
            cInput._buttons.advance();

            run("Start");
            // In this stub FixedUpdate runs exactly once per Step with the frame's deltaTime;
            // Unity runs it on a fixed timestep, zero or several times per frame.
            run("FixedUpdate");
            foreach (GameObject g in _scene.ToArray())
            {
                foreach (Component c in g._components)
                {
                    // Drag and angular velocity are not applied here, while Unity's physics step
                    // applies both.
                    if (g._active && c is Rigidbody body && !body.isKinematic)
                    {
                        g.transform.position += body.velocity * Time.deltaTime;
                    }
                }
            }
            run("Update");

            foreach (runningRoutine r in _routines.ToArray())
            {
                if (r.owner == null || !r.owner.gameObject._active)
                {
                    _routines.Remove(r);
                }
                else if (_frame > r.frame && _time >= r.due && _realTime >= r.realDue && !advance(r))
                {
                    _routines.Remove(r);
                }
            }

            foreach (KeyValuePair<Object, double> d in new List<KeyValuePair<Object, double>>(_destroys))
            {
                if (d.Value <= _time)
                {
                    _destroys.Remove(d.Key);
                    d.Key._destroyed = true;
                    if (d.Key is GameObject g)
                    {
                        _scene.Remove(g);
                    }
                }
            }
        }

        public static void Reset()
        {
            _scene.Clear();
            _routines.Clear();
            _destroys.Clear();
            _time = _realTime = 0;
            _frame = 0;
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Input._keys = new framePresses();
            cInput._buttons = new framePresses();
        }

        static void run(string message)
        {
            foreach (GameObject g in _scene.ToArray())
            {
                foreach (Component c in g._components.ToArray())
                {
                    if (g._active && c is MonoBehaviour b && b.enabled && b._started == (message != "Start"))
                    {
                        b._started = true;
                        send(b, message);
                    }
                }
            }
        }

        internal static void startCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            runningRoutine r = new runningRoutine { owner = owner, body = body };
            if (advance(r))
            {
                _routines.Add(r);
            }
        }

        static bool advance(runningRoutine r)
        {
            if (!r.body.MoveNext())
            {
                return false;
            }
            r.frame = _frame;
            r.due = r.body.Current is WaitForSeconds w ? _time + w._seconds : 0;
            r.realDue = r.body.Current is WaitForSecondsRealtime rw ? _realTime + rw._seconds : 0;
            return true;
        }

        internal static void destroyAfter(Object obj, float t)
        {
            _destroys[obj] = _time + t;
        }

        // Calls the method of that name and parameter count, private ones too, as the engine's messages do.
        internal static object send(object target, string methodName, params object[] args)
        {
            // Only a method with exactly args.Length parameters is found, so SendMessage with a
            // value skips a parameterless method that Unity would call without the value.
            MethodInfo method = find(target.GetType(), methodName, args.Length, false);
            return method?.Invoke(target, args);
        }

        internal static MethodInfo find(Type type, string methodName, int argCount, bool rpcOnly)
        {
            for (; type != null; type = type.BaseType)
            {
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == methodName && m.GetParameters().Length == argCount && (!rpcOnly || m.IsDefined(typeof(PunRPC))))
                    {
                        return m;
                    }
                }
            }
            return null;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1f;
    }

    public class WaitForSeconds
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float _seconds;

        public WaitForSecondsRealtime(float seconds) { _seconds = seconds; }
    }

    // Buttons pressed by the host, down during the next frame.
    internal class framePresses
    {
        HashSet<string> _next = new HashSet<string>(), _now = new HashSet<string>();

        public void press(string button) => _next.Add(button);

        public bool isDown(string button) => _now.Contains(button);

        public void advance()
        {
            _now = _next;
            _next = new HashSet<string>();
        }
    }

    public enum KeyCode { F4, F6, F7, F8 }

    public static class Input
    {
        internal static framePresses _keys = new framePresses();

        public static bool GetKeyDown(KeyCode key) => _keys.isDown(key.ToString());

        public static void PressKey(KeyCode key) => _keys.press(key.ToString());
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        /// <summary>
        /// This draws nothing in this stub; Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
