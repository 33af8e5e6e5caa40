// Stand-in for the Unity engine: the player loop that Unity runs for the scripts (scenes, prefabs,
// frames, coroutines, Invoke, 2D triggers) and the host's side of it (registering scenes and
// prefabs, keys and cursor, running frames).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public const float Step = 1f / 60f;

        public static string scene;
        public static bool quit;
        public static int frameCount;

        internal static List<GameObject> objects = new List<GameObject>();
        internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static List<Routine> routines = new List<Routine>();
        internal static List<Call> invokes = new List<Call>();
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static string pending;

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public float until;
            public bool realtime;
        }

        internal class Call
        {
            public MonoBehaviour target;
            public string method;
            public float time;
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        // The prefab is kept out of the scene; Instantiate makes fresh copies of it.
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            objects.Remove(prefab);
            prefabs[path] = prefab;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (!down)
                Input.held.Remove(key);
            else if (Input.held.Add(key))
                Input.pressedAt[key] = frameCount + 1;
        }

        public static void SetMouse(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y, 0f);
        }

        public static IEnumerable<T> Active<T>()
        {
            return objects.Where(o => o.active).SelectMany(o => o.components).OfType<T>();
        }

        internal static void LoadScene(string name)
        {
            pending = name;
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Step); i > 0 && !quit; i--)
                Frame();
        }

        // One frame: Start for new scripts, triggers, Update, coroutines and Invoke, LateUpdate, then
        // the scene load asked for during the frame.
        public static void Frame()
        {
            // Every frame advances by the fixed Step of 1/60 s, scaled by timeScale for game time,
            // unlike Unity, where deltaTime follows the real frame time.
            frameCount++;
            Time.unscaledDeltaTime = Step;
            Time.deltaTime = Step * Time.timeScale;
            Time.unscaledTime += Step;
            Time.time += Time.deltaTime;

            foreach (MonoBehaviour b in Active<MonoBehaviour>().ToList())
                if (!b.started && b.gameObject.active)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            Triggers();
            Broadcast("Update");
            foreach (Routine r in routines.ToArray())
                if (routines.Contains(r) && (r.realtime ? Time.unscaledTime : Time.time) >= r.until)
                    Resume(r);
            foreach (Call c in invokes.ToArray())
                if (Time.time >= c.time)
                {
                    invokes.Remove(c);
                    Send(c.target, c.method);
                }
            Broadcast("LateUpdate");

            if (pending != null)
            {
                objects.Clear();
                routines.Clear();
                invokes.Clear();
                touching.Clear();
                scene = pending;
                pending = null;
                scenes[scene]();
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Active<MonoBehaviour>().ToList())
                if (b.started && b.gameObject.active)
                    Send(b, message);
        }

        // Runs the coroutine to its next yield and notes when that yield ends.
        internal static void Resume(Routine r)
        {
            routines.Remove(r);
            if (!r.routine.MoveNext())
                return;
            object wait = r.routine.Current;
            r.realtime = wait is WaitForSecondsRealtime;
            // Any other yield, including null or another IEnumerator, resumes on the next frame
            // here, unlike Unity, which first runs a yielded IEnumerator to its end.
            r.until = wait is WaitForSeconds scaled ? Time.time + scaled.seconds
                : wait is WaitForSecondsRealtime real ? Time.unscaledTime + real.seconds : Time.time;
            routines.Add(r);
        }

        internal static void Send(Component c, string message, params object[] args)
        {
            if (!messages.TryGetValue((c.GetType(), message), out MethodInfo m))
                messages[(c.GetType(), message)] = m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static void Enable(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (!b.awake)
                {
                    b.awake = true;
                    Send(b, "Awake");
                }
                Send(b, "OnEnable");
            }
        }

        internal static void Disable(GameObject o)
        {
            routines.RemoveAll(r => r.owner.gameObject == o);
            touching.RemoveWhere(p => p.Item1.gameObject == o || p.Item2.gameObject == o);
        }

        // Circles that begin to overlap call OnTriggerEnter2D on the scripts of both objects.
        static void Triggers()
        {
            List<CircleCollider2D> colliders = Active<CircleCollider2D>().ToList();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    CircleCollider2D a = colliders[i], b = colliders[j];
                    Vector3 d = a.transform.position - b.transform.position;
                    float r = a.WorldRadius() + b.WorldRadius();
                    if (d.x * d.x + d.y * d.y < r * r)
                        now.Add((a, b));
                }
            // Any two overlapping circles fire here, unlike Unity, which also needs a trigger
            // collider and a Rigidbody2D; there is also no OnTriggerStay2D or OnTriggerExit2D.
            foreach ((Collider2D a, Collider2D b) in now)
                if (!touching.Contains((a, b)) && a.gameObject.active && b.gameObject.active)
                    foreach ((Collider2D self, Collider2D other) in new[] { (a, b), (b, a) })
                        foreach (MonoBehaviour s in self.gameObject.components.OfType<MonoBehaviour>().ToList())
                            Send(s, "OnTriggerEnter2D", other);
            now.RemoveWhere(p => !p.Item1.gameObject.active || !p.Item2.gameObject.active);
            touching = now;
        }

        // A fresh copy of a prefab: every field of its components, with references inside the prefab
        // pointed at the copy's own parts.
        internal static GameObject Clone(GameObject original)
        {
            GameObject copy = new GameObject(original.name + "(Clone)") { tag = original.tag, active = original.active };
            Dictionary<object, object> map = new Dictionary<object, object> { [original] = copy, [original.transform] = copy.transform };
            foreach (Component c in original.components)
                if (c != original.transform)
                    map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
            // Every field is copied here, private unserialized ones too, unlike Unity's
            // Instantiate, which copies only serialized fields.
            foreach (KeyValuePair<object, object> pair in map)
                for (Type t = pair.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(GameObject); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = f.GetValue(pair.Key);
                        f.SetValue(pair.Value, value != null && map.TryGetValue(value, out object own) ? own : value);
                    }
            if (copy.active)
                foreach (Component c in copy.components)
                    Enable(c);
            return copy;
        }
    }
}
