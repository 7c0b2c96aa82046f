// Plain stand-in for the Unity engine: the frame loop, scenes, messages, and the host's controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Each frame advances time by exactly this much times timeScale, unlike Unity, where
        /// deltaTime follows the real duration of the frame.
        /// </summary>
        public static float frameTime = 0.02f;
        public static bool quit;
        public static List<(Color color, Vector3 from, Vector3 to)> gizmoLines = new();
        public static List<(Color color, Vector3 center, Vector3 size)> gizmoCubes = new();

        public static void Reset()
        {
            Engine.Clear();
            Engine.scenes.Clear();
            Engine.loads.Clear();
            Engine.pendingLoad = -1;
            Engine.scene = new Scene(-1, "");
            Engine.axes.Clear();
            Engine.keys.Clear();
            Engine.time = Engine.frame = 0;
            Time.deltaTime = 0;
            Time.timeScale = 1;
            quit = false;
            gizmoLines.Clear();
            gizmoCubes.Clear();
        }

        public static void AddScene(string name, Action build) => Engine.scenes.Add((name, build));

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
                Engine.Frame();
        }

        public static void SetAxis(string name, float value) => Engine.axes[name] = value;

        public static void PressKey(KeyCode key) => Engine.keys.Add(key);

        // As the editor does: OnDrawGizmos on every behaviour of active objects.
        public static void DrawGizmos()
        {
            gizmoLines.Clear();
            gizmoCubes.Clear();
            foreach (MonoBehaviour b in Engine.Behaviours())
            {
                if (Engine.Live(b) && Engine.Find(b.GetType(), "OnDrawGizmos") != null)
                {
                    Gizmos.color = new Color(1, 1, 1, 1);
                    Engine.Call(b, "OnDrawGizmos");
                }
            }
        }
    }

    public sealed class AsyncOperation
    {
        internal int sceneIndex;
        internal long loadFrame;

        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    internal sealed class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator body;
        public object wait;
        public long frame;
        public double until;
        public bool stopped;
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<Component> components = new();
        internal static readonly List<MonoBehaviour> pendingStart = new();
        internal static readonly List<Routine> routines = new();
        internal static readonly List<Object> doomed = new();
        internal static HashSet<(Collider2D, Collider2D)> touching = new();
        internal static readonly List<(string name, Action build)> scenes = new();
        internal static readonly List<AsyncOperation> loads = new();
        internal static readonly Dictionary<string, float> axes = new();
        internal static readonly HashSet<KeyCode> keys = new();
        internal static Scene scene = new Scene(-1, "");
        internal static int pendingLoad = -1;
        internal static bool building, inFrame, endPhase;
        internal static long frame, nextId;
        internal static double time;

        static readonly Dictionary<(Type, string), MethodInfo> messages = new();

        internal static bool Live(Component c) => !c.destroyed && c.gameObject.activeInHierarchy;

        internal static MonoBehaviour[] Behaviours() => components.OfType<MonoBehaviour>().ToArray();

        // A message is found by name on the class or its bases, public or not.
        internal static MethodInfo Find(Type type, string name)
        {
            if (!messages.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                }
                messages[(type, name)] = m;
            }
            return m;
        }

        // Invoking through the MethodInfo dispatches virtually; script exceptions reach the host.
        internal static void Call(MonoBehaviour b, string name, object arg = null)
        {
            MethodInfo m = Find(b.GetType(), name);
            m?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
        }

        // Gives b its Start if it has not had it; tells whether b may get a message.
        static bool Ready(MonoBehaviour b)
        {
            if (!b.awoken || !Live(b))
                return false;
            if (!b.started)
            {
                b.started = true;
                Call(b, "Start");
            }
            return Live(b);
        }

        static void Broadcast(string name)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (Find(b.GetType(), name) != null && Ready(b))
                    Call(b, name);
            }
        }

        static void Wake(MonoBehaviour b)
        {
            b.awoken = true;
            pendingStart.Add(b);
            Call(b, "Awake");
        }

        // Awake for the behaviours of g and its children that are active and have not had it.
        internal static void Awaken(GameObject g)
        {
            if (building || g.destroyed || !g.activeInHierarchy)
                return;
            foreach (Component c in g.comps.ToArray())
            {
                if (c is MonoBehaviour b && !b.awoken && Live(b))
                    Wake(b);
            }
            foreach (Transform child in g.transform.children.ToArray())
                Awaken(child.gameObject);
        }

        // After g's activeInHierarchy may have changed from was.
        internal static void Changed(GameObject g, bool was)
        {
            if (was && !g.activeInHierarchy)
                StopAll(g);
            else if (!was)
                Awaken(g);
        }

        static void StopAll(GameObject g)
        {
            foreach (Component c in g.comps)
            {
                if (c is MonoBehaviour b)
                    StopRoutines(b);
            }
            foreach (Transform child in g.transform.children)
                StopAll(child.gameObject);
        }

        internal static void Attach(GameObject g, Component c)
        {
            c.gameObject = g;
            c.id = nextId++;
            components.Add(c);
            Transform old = g.transform;
            if (c is Transform t && old is object)
            {
                // A RectTransform takes the place of the plain Transform.
                g.comps[g.comps.IndexOf(old)] = t;
                t.localPosition = old.localPosition;
                t.localScale = old.localScale;
                t.rotation = old.rotation;
                t.parentT = old.parentT;
                t.children = old.children;
                if (t.parentT is object)
                    t.parentT.children[t.parentT.children.IndexOf(old)] = t;
                t.children.ForEach(child => child.parentT = t);
                old.destroyed = true;
            }
            else
            {
                g.comps.Add(c);
            }
            if (c is Transform replacement)
                g.transform = replacement;
        }

        internal static Component Add(GameObject g, Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!g.comps.Any(c => required.type.IsInstanceOfType(c)))
                    Add(g, required.type);
            }
            Component added = (Component)Activator.CreateInstance(type, true);
            Attach(g, added);
            if (added is MonoBehaviour b && !building && g.activeInHierarchy)
                Wake(b);
            return added;
        }

        internal static void Destroy(Object obj, bool deferred)
        {
            if (deferred)
                doomed.Add(obj);
            else
                Kill(obj);
        }

        static void Kill(Object obj)
        {
            // Destroying a Transform is silently ignored in this stub; Unity refuses it with an
            // error.
            if (obj is null || obj.destroyed || obj is Transform)
                return;
            if (obj is GameObject g)
            {
                StopAll(g);
                foreach (Transform child in g.transform.children.ToArray())
                    Kill(child.gameObject);
                g.comps.ForEach(c => c.destroyed = true);
                g.transform.parentT?.children.Remove(g.transform);
            }
            else if (obj is Component c)
            {
                c.gameObject.comps.Remove(c);
                if (c is MonoBehaviour b)
                    StopRoutines(b);
            }
            obj.destroyed = true;
        }

        // Destroys every object and forgets what the frame loop held for them.
        internal static void Clear()
        {
            objects.ToList().ForEach(Kill);
            objects.Clear();
            components.Clear();
            pendingStart.Clear();
            routines.Clear();
            doomed.Clear();
            touching.Clear();
        }

        internal static bool CanLoad(int index)
        {
            if (index >= 0 && index < scenes.Count)
                return true;
            Debug.LogError("Scene " + index + " couldn't be loaded because it has not been added to the build.");
            return false;
        }

        /// <summary>
        /// Outside a frame this stub builds the scene at once, while Unity's SceneManager.LoadScene
        /// completes only in a later frame.
        /// </summary>
        internal static void RequestLoad(int index)
        {
            if (inFrame && CanLoad(index))
                pendingLoad = index;
            else if (!inFrame && CanLoad(index))
                Load(index);
        }

        internal static AsyncOperation RequestLoadAsync(int index)
        {
            if (!CanLoad(index))
                return null;
            // This stub completes an asynchronous load at the end of the next frame whatever the
            // scene, with progress going to 0.9 and then 1, while Unity loads in the background
            // over as many frames as it needs.
            AsyncOperation op = new AsyncOperation { sceneIndex = index, loadFrame = frame + 1, progress = inFrame ? 0 : 0.9f };
            loads.Add(op);
            return op;
        }

        // Destroys the objects, builds the scene, then Awake on its active behaviours in creation order.
        static void Load(int index)
        {
            Clear();
            scene = new Scene(index, scenes[index].name);
            building = true;
            try
            {
                scenes[index].build();
            }
            finally
            {
                building = false;
            }
            foreach (MonoBehaviour b in Behaviours())
            {
                if (!b.awoken && Live(b))
                    Wake(b);
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour b, IEnumerator body)
        {
            if (!Live(b))
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
                return null;
            }
            Routine r = new Routine { owner = b, body = body };
            routines.Add(r);
            Advance(r);
            return new Coroutine();
        }

        internal static void StopRoutines(MonoBehaviour b)
        {
            routines.ForEach(r => r.stopped |= ReferenceEquals(r.owner, b));
            routines.RemoveAll(r => r.stopped);
        }

        // Runs r to its next yield; drops it when it ends or was stopped meanwhile.
        static void Advance(Routine r)
        {
            bool more = false;
            try
            {
                more = r.body.MoveNext();
            }
            finally
            {
                r.stopped |= !more;
                if (r.stopped)
                    routines.Remove(r);
            }
            if (r.stopped)
                return;
            r.wait = r.body.Current;
            r.frame = r.wait is WaitForEndOfFrame && inFrame && !endPhase ? frame : frame + 1;
            if (r.wait is WaitForSeconds w)
                r.until = time + w.seconds;
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Routine r in routines.ToArray())
            {
                // The small margin absorbs float frame times summed in double.
                if (!r.stopped && r.frame <= frame && (r.wait is WaitForEndOfFrame) == endOfFrame
                    && !(r.wait is WaitForSeconds && time < r.until - 1e-4))
                    Advance(r);
            }
        }

        static void RunStarts()
        {
            MonoBehaviour[] due;
            while ((due = pendingStart.Where(b => !b.started && Live(b)).OrderBy(b => b.id).ToArray()).Length > 0)
            {
                foreach (MonoBehaviour b in due)
                    Ready(b);
            }
            pendingStart.RemoveAll(b => b.started || b.destroyed);
        }

        static bool Overlap(Bounds a, Bounds b) =>
            a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;

        internal static bool Touching(Collider2D self, int layerMask) =>
            Live(self) && components.OfType<Collider2D>().Any(other => other.gameObject != self.gameObject && Live(other)
                && (layerMask & (1 << other.gameObject.layer)) != 0 && Overlap(self.bounds, other.bounds));

        // Pairs are found first, then the messages delivered to both sides.
        static void Triggers()
        {
            Collider2D[] cols = components.OfType<Collider2D>().Where(Live).ToArray();
            Bounds[] bounds = cols.Select(c => c.bounds).ToArray();
            List<(Collider2D, Collider2D)> now = new();
            for (int i = 0; i < cols.Length; i++)
            {
                for (int j = i + 1; j < cols.Length; j++)
                {
                    // Any overlapping pair with a trigger on either side counts here, judged by
                    // axis-aligned bounds alone; Unity also needs a Rigidbody2D on one side and
                    // honours the layer collision matrix.
                    if ((cols[i].isTrigger || cols[j].isTrigger) && cols[i].gameObject != cols[j].gameObject && Overlap(bounds[i], bounds[j]))
                        now.Add((cols[i], cols[j]));
                }
            }
            HashSet<(Collider2D, Collider2D)> next = new();
            foreach ((Collider2D a, Collider2D b) in now)
            {
                // A message earlier in the step may have deactivated one of them.
                if (Live(a) && Live(b))
                {
                    next.Add((a, b));
                    Tell(a, b, touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
                }
            }
            foreach ((Collider2D a, Collider2D b) in touching.Where(p => !next.Contains(p)).ToArray())
                Tell(a, b, "OnTriggerExit2D");
            touching = next;
        }

        // Both sides, skipping one whose object is no longer active.
        static void Tell(Collider2D a, Collider2D b, string message)
        {
            foreach ((Collider2D self, Collider2D other) in new[] { (a, b), (b, a) })
            {
                foreach (Component c in self.gameObject.comps.ToArray())
                {
                    if (c is MonoBehaviour m && Find(m.GetType(), message) != null && Ready(m))
                        Call(m, message, other);
                }
            }
        }

        internal static void Frame()
        {
            frame++;
            inFrame = true;
            try
            {
                Time.deltaTime = Host.frameTime * Time.timeScale;
                time += Time.deltaTime;
                RunStarts();
                // No fixed step while time is stopped.
                if (Time.deltaTime > 0)
                {
                    Broadcast("FixedUpdate");
                    Triggers();
                }
                Broadcast("Update");
                Resume(false);
                Broadcast("LateUpdate");
                endPhase = true;
                Resume(true);
            }
            finally
            {
                inFrame = endPhase = false;
            }
            while (doomed.Count > 0)
            {
                Object[] dying = doomed.ToArray();
                doomed.Clear();
                Array.ForEach(dying, Kill);
            }
            if (pendingLoad >= 0)
            {
                int index = pendingLoad;
                pendingLoad = -1;
                Load(index);
            }
            foreach (AsyncOperation op in loads.ToArray())
            {
                op.progress = 0.9f;
                if (op.loadFrame <= frame)
                {
                    loads.Remove(op);
                    Load(op.sceneIndex);
                    op.progress = 1;
                    op.isDone = true;
                }
            }
            keys.Clear();
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
        }
    }
}
