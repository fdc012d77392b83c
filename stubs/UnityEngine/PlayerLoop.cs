// Stand-in for the Unity engine's player loop, with the host hooks that the example and the tests
// drive it through: LoadScene, Step, Run, Contact, Pause and Clear. Messages (Awake, Start,
// Update, ...) are found by name through reflection, as the engine finds them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>Every line printed since the last Clear.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>Exceptions thrown by the game's scripts since the last Clear; the loop logs them and goes on, as the engine does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static bool Loading { get; private set; }
        public static bool QuitRequested { get; internal set; }

        internal static void Print(string line)
        {
            Log.Add(line);
            Console.WriteLine(line);
        }

        public static void LoadScene(Action build)
        {
            Loading = true;
            try { build(); }
            finally { Loading = false; }
            Wake(objects.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList());
        }

        public static void Step()
        {
            Time.Advance();
            Input.BeginFrame();
            var behaviours = Live();
            foreach (var b in behaviours.Where(b => !b.started && Runs(b)))
            {
                b.started = true;
                // A Start that returns IEnumerator is only called here, so its body never runs,
                // while Unity runs such a Start as a coroutine.
                Invoke(b, "Start", null, false);
            }
            foreach (var b in behaviours.Where(b => b.started && Runs(b))) Invoke(b, "Update", null, false);
            foreach (var c in coroutines.ToList()) Tick(c);
            coroutines.RemoveAll(c => c.done);
            foreach (var b in behaviours.Where(b => b.started && Runs(b))) Invoke(b, "LateUpdate", null, false);
            foreach (var o in toDestroy.ToList()) DestroyNow(o);
            toDestroy.Clear();
            Input.EndFrame();
        }

        /// <summary>Runs frames until that much game (scaled) time has passed.</summary>
        public static void Run(float seconds)
        {
            float end = Time.time + seconds - 0.0001f;
            for (int frames = 0; Time.time < end && frames < seconds * 6000 + 1; frames++) Step();
        }

        /// <summary>
        /// Trigger and collision messages go out here with no check for a Rigidbody2D, whereas
        /// Unity sends them only when at least one of the two colliders has one.
        /// </summary>
        public static void Contact(Collider2D a, Collider2D b, Vector2 relativeVelocity)
        {
            if (!a.isActiveAndEnabled || !b.isActiveAndEnabled) return;
            if (a.isTrigger || b.isTrigger)
            {
                Send(a.gameObject, "OnTriggerEnter2D", b);
                Send(b.gameObject, "OnTriggerEnter2D", a);
                return;
            }
            // The one contact point is the midpoint between the two colliders' centres, whereas
            // Unity reports points where the shapes actually touch.
            var point = new ContactPoint2D { point = (a.Center + b.Center) * 0.5f };
            Send(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = b, relativeVelocity = relativeVelocity, contacts = new[] { point } });
            Send(b.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a, relativeVelocity = relativeVelocity, contacts = new[] { point } });
        }

        public static void Pause(bool paused)
        {
            foreach (var b in Live().Where(b => b.isActiveAndEnabled)) Invoke(b, "OnApplicationPause", paused, true);
        }

        /// <summary>Destroys everything at once and resets time and input.</summary>
        public static void Clear()
        {
            foreach (var g in objects.ToList()) DestroyNow(g);
            objects.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            Log.Clear();
            Exceptions.Clear();
            QuitRequested = false;
            Time.Reset();
            Input.EndFrame();
        }

        static List<MonoBehaviour> Live() =>
            objects.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static bool Runs(Behaviour b) => b.Alive && b.isActiveAndEnabled;

        static void Send(GameObject target, string message, object value)
        {
            foreach (var b in target.components.OfType<MonoBehaviour>().ToList()) Invoke(b, message, value, true);
        }

        /// <summary>Calls the named method, of any visibility, with the value if it takes one and without it if it takes none.</summary>
        internal static void Invoke(MonoBehaviour target, string name, object value, bool withValue)
        {
            var type = target.GetType();
            if (!methods.TryGetValue((type, name), out var found))
            {
                var list = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1));
                methods[(type, name)] = found = list.ToArray();
            }
            var method = found.FirstOrDefault(m => m.GetParameters().Length == (withValue ? 1 : 0)) ?? found.FirstOrDefault();
            if (method == null) return;
            Guard(() => method.Invoke(target, method.GetParameters().Length == 1 ? new[] { value } : null));
        }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Exceptions.Add(e);
                Print($"Exception: {e.GetType().Name}: {e.Message}\n{e.StackTrace}");
            }
        }

        internal static void Wake(IList<Component> components)
        {
            if (Loading) return;
            foreach (var c in components.Where(c => !c.awoken && c.Alive && c.gameObject.activeInHierarchy))
            {
                c.awoken = true;
                if (c is MonoBehaviour b) Invoke(b, "Awake", null, false);
            }
            foreach (var b in components.OfType<Behaviour>().Where(b => b.awoken && b.enabled && b.Alive && b.gameObject.activeInHierarchy))
                SendEnable(b, true);
        }

        internal static void WakeTree(GameObject root) => Wake(root.Tree().SelectMany(g => g.components).ToList());

        internal static void SendEnable(Behaviour b, bool enable)
        {
            if (b.enableSent == enable || Loading) return;
            b.enableSent = enable;
            if (b is MonoBehaviour mb) Invoke(mb, enable ? "OnEnable" : "OnDisable", null, false);
        }

        internal static void ActivationChanged(GameObject root, bool wasActive)
        {
            if (Loading || wasActive == root.activeInHierarchy) return;
            var components = root.Tree().Where(g => g.activeInHierarchy == !wasActive).SelectMany(g => g.components).ToList();
            if (!wasActive) { Wake(components); return; }
            foreach (var b in components.OfType<Behaviour>()) SendEnable(b, false);
            foreach (var c in coroutines.Where(c => components.Contains(c.owner))) c.done = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        static void Tick(Coroutine c)
        {
            if (c.done) return;
            if (!c.owner.Alive || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
            switch (c.routine.Current)
            {
                case WaitForSeconds _:
                    c.waitLeft -= Time.deltaTime;
                    if (c.waitLeft > 0) return;
                    break;
                case WaitUntil w:
                    bool ready = false;
                    Guard(() => ready = w.predicate());
                    if (!ready) return;
                    break;
                case Coroutine inner:
                    if (!inner.done) return;
                    break;
            }
            Advance(c);
        }

        static void Advance(Coroutine c)
        {
            bool more = false;
            Guard(() => more = c.routine.MoveNext());
            if (!more) { c.done = true; return; }
            if (c.routine.Current is WaitForSeconds wait) c.waitLeft = wait.seconds;
        }

        internal static void DestroyLater(Object o)
        {
            if (!ReferenceEquals(o, null) && !toDestroy.Contains(o)) toDestroy.Add(o);
        }

        /// <summary>
        /// No OnDestroy message is ever sent here; a destroyed script gets at most OnDisable before
        /// it is marked destroyed, while Unity also calls OnDestroy on it.
        /// </summary>
        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is Component c)
            {
                if (c is Behaviour b && c.gameObject.activeInHierarchy) SendEnable(b, false);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            if (!(o is GameObject g)) { o.destroyed = true; return; }
            if (g.activeInHierarchy) g.SetActive(false);
            foreach (var each in g.Tree().ToList())
            {
                each.destroyed = true;
                objects.Remove(each);
            }
            g.transform.parentTransform?.children.Remove(g.transform);
            g.transform.parentTransform = null;
        }
    }
}
