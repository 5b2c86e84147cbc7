// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
// The frame loop: the host (Program.Main, the tests) steps frames; each frame sends the
// MonoBehaviour messages by name (public or private, found by reflection, cached per type)
// and runs coroutines and delayed destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        /// <summary>Unscaled seconds per frame; Time.deltaTime is FrameTime * Time.timeScale.</summary>
        public const float FrameTime = 1f / 60f;

        /// <summary>True while Frame() runs (Destroy then waits for the end of the frame).</summary>
        public static bool InFrame { get; private set; }

        /// <summary>Set by Quit() / Application.Quit(); a host stops stepping when it sees it.</summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>Exceptions thrown by messages and coroutines; like Unity they are logged and the frame goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<(Type, string, Type), Receiver> s_Receivers = new Dictionary<(Type, string, Type), Receiver>();

        // ---------------------------------------------------------------- host entry

        /// <summary>
        /// One frame: a pending scene load, Start of newly enabled components, the fixed steps that are
        /// due (FixedUpdate, Physics.Simulate(fixedDeltaTime)), Start again for anything new, the
        /// OnMouse* messages, Update,
        /// coroutines, LateUpdate, OnGUI, WaitForEndOfFrame, delayed destroys.
        /// </summary>
        public static void Frame()
        {
            if (InFrame) throw new InvalidOperationException("PlayerLoop.Frame called from inside a frame.");
            InFrame = true;
            try
            {
                Time.s_FrameCount++;
                Time.s_UnscaledDeltaTime = FrameTime;
                Time.s_UnscaledTime += FrameTime;
                Time.s_DeltaTime = FrameTime * Time.timeScale;
                Time.s_Time += Time.s_DeltaTime;

                SceneManager.ProcessPendingLoad();
                StartPass();

                float step = Time.fixedDeltaTime;
                while (step > 0f && Time.s_FixedTime + step <= Time.s_Time + 1e-6)
                {
                    Time.s_FixedTime += step;
                    Time.s_InFixedStep = true;
                    try
                    {
                        MessagePass("FixedUpdate");
                        Simulate(step);
                    }
                    finally { Time.s_InFixedStep = false; }
                }

                StartPass();
                MousePass();
                MessagePass("Update");
                CoroutinePass(false);
                MessagePass("LateUpdate");
                Event.Dispatch(() => MessagePass("OnGUI"));
                CoroutinePass(true);
                DestroyPass();
            }
            finally { InFrame = false; }
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>
        /// Steps ceil(seconds / FrameTime) frames: seconds of the loop's own (unscaled) clock, which
        /// is game time while Time.timeScale is 1. Ends even when the game is paused.
        /// </summary>
        public static void RunFor(float seconds)
        {
            Run(Mathf.CeilToInt(seconds / FrameTime - 1e-4f));
        }

        /// <summary>Steps frames until done() is true (checked before each frame); false if maxFrames ran out first.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Frame();
            }
            return done();
        }

        /// <summary>
        /// A fresh start of the program: destroys every object (kept ones too, with their OnDisable and
        /// OnDestroy), drops coroutines, the scene registry and sceneLoaded handlers, resets
        /// Time, input, physics settings and the cursor, and reloads PlayerPrefs from its file. Tests call it first.
        /// </summary>
        public static void Reset()
        {
            InFrame = false;
            foreach (GameObject go in AllGameObjects())
                if ((object)go.transform.parent == null) DestroyNow(go);
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_Destroys.Clear();
            Time.Reset();
            SceneManager.Reset();
            Physics.ResetState();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Application.targetFrameRate = -1;
            PlayerPrefs.Load();
            Input.Reset();
            QuitRequested = false;
            s_MouseOver = s_MouseDown = null;
            Errors.Clear();
        }

        /// <summary>Sends OnApplicationQuit to every active object and sets QuitRequested.</summary>
        public static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            EachActive(c => true, c => Send(c, "OnApplicationQuit", null));
            PlayerPrefs.Save();
        }

        // ---------------------------------------------------------------- objects

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        internal static GameObject[] AllGameObjects() { return s_Objects.ToArray(); }

        private static bool IsEnabled(Component c) { return !(c is Behaviour b) || b.enabled; }

        // Awake once, then OnEnable if enabled; only for an object active in the hierarchy.
        internal static void Wake(Component c)
        {
            GameObject go = c.m_GameObject;
            if (c.m_Destroyed || !go.activeInHierarchy) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, "Awake", null);
            }
            if (!c.m_Destroyed && !c.m_OnEnableSent && IsEnabled(c) && go.activeInHierarchy)
            {
                c.m_OnEnableSent = true;
                Send(c, "OnEnable", null);
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now) ActivateTree(go);
            else if (wasActive && !now) DeactivateTree(go);
        }

        internal static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Wake(c);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf && go.activeInHierarchy) ActivateTree(child.m_GameObject);
        }

        // Coroutines stop when the object goes inactive, as in Unity.
        private static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) StopCoroutines(mb, null);
                if (c.m_OnEnableSent && !c.m_Destroyed)
                {
                    c.m_OnEnableSent = false;
                    Send(c, "OnDisable", null);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) DeactivateTree(child.m_GameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_Destroyed || (object)b.m_GameObject == null || !b.m_GameObject.activeInHierarchy) return;
            if (b.enabled) Wake(b);
            else if (b.m_OnEnableSent)
            {
                b.m_OnEnableSent = false;
                Send(b, "OnDisable", null);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_Destroys.Add(new KeyValuePair<Object, double>(obj, Time.Now + Math.Max(0f, delay)));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform)
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the game object instead.");
            else if (obj is Component c) DestroyComponent(c);
            else obj.m_Destroyed = true;
        }

        private static void CollectTree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.m_Children) CollectTree(child.m_GameObject, into);
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroying) return;
            var tree = new List<GameObject>();
            CollectTree(go, tree);
            foreach (GameObject g in tree) g.m_Destroying = true;
            foreach (GameObject g in tree)
                foreach (Component c in g.m_Components.ToArray())
                    if (c.m_OnEnableSent)
                    {
                        c.m_OnEnableSent = false;
                        Send(c, "OnDisable", null);
                    }
            foreach (GameObject g in tree)
                foreach (Component c in g.m_Components.ToArray())
                    if (c.m_Awoken && !c.m_Destroyed) Send(c, "OnDestroy", null);
            Transform parent = go.transform.m_Parent;
            if ((object)parent != null) parent.m_Children.Remove(go.transform);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb) StopCoroutines(mb, null);
                }
                g.m_Destroyed = true;
                s_Objects.Remove(g);
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.m_OnEnableSent)
            {
                c.m_OnEnableSent = false;
                Send(c, "OnDisable", null);
            }
            if (c.m_Awoken && !c.m_Destroyed) Send(c, "OnDestroy", null);
            c.m_GameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb) StopCoroutines(mb, null);
        }

        private static void DestroyPass()
        {
            if (s_Destroys.Count == 0) return;
            double now = Time.s_Time;
            var due = new List<Object>();
            s_Destroys.RemoveAll(kv =>
            {
                if (kv.Value > now + 1e-9) return false;
                due.Add(kv.Key);
                return true;
            });
            foreach (Object o in due) DestroyNow(o);
        }

        // ---------------------------------------------------------------- messages

        // Each live component of the active objects that is wanted, over a snapshot; every one is
        // checked again when its turn comes, as the ones before may have destroyed or deactivated it.
        private static void EachActive(Func<Component, bool> wanted, Action<Component> act)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && go.activeInHierarchy && wanted(c)) act(c);
            }
        }

        private static void StartPass()
        {
            EachActive(c => !c.m_Started && c.m_Awoken && IsEnabled(c), c =>
            {
                c.m_Started = true;
                Send(c, "Start", null);
            });
        }

        private static void MessagePass(string message)
        {
            EachActive(c => c.m_Started && IsEnabled(c), c => Send(c, message, null));
        }

        // To every enabled component of the active objects (OnLevelWasLoaded).
        internal static void Broadcast(string message, object arg)
        {
            EachActive(IsEnabled, c => Send(c, message, arg));
        }

        private static void Simulate(float step)
        {
            try { Physics.Simulate(step); }
            catch (Exception e) { Report(e, "Physics.Simulate"); }
        }

        // A message method found for a receiver type, and whether it takes the argument.
        private sealed class Receiver
        {
            public MethodInfo method;
            public bool takesArg;
        }

        /// <summary>
        /// Calls the named method (public or private, declared anywhere up the class chain) on c.
        /// With an argument a one-parameter method is preferred, a parameterless one is taken too.
        /// A method returning IEnumerator runs as a coroutine. False when c has no such method.
        /// </summary>
        internal static bool Send(Component c, string method, object arg)
        {
            Receiver r = FindReceiver(c.GetType(), method, arg == null ? null : arg.GetType());
            if (r == null) return false;
            try
            {
                object result = r.method.Invoke(c, r.takesArg ? new[] { arg } : null);
                if (result is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e, c.GetType().Name + "." + method);
            }
            return true;
        }

        // argType is null when there is no argument; the answer, none included, is kept per key.
        private static Receiver FindReceiver(Type type, string name, Type argType)
        {
            var key = (type, name, argType);
            Receiver found;
            if (s_Receivers.TryGetValue(key, out found)) return found;
            MethodInfo fallback = null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 && argType == null)
                    {
                        found = new Receiver { method = m };
                        break;
                    }
                    if (ps.Length == 1 && argType != null && ps[0].ParameterType.IsAssignableFrom(argType))
                    {
                        found = new Receiver { method = m, takesArg = true };
                        break;
                    }
                    if (ps.Length == 0 && fallback == null) fallback = m;
                }
            }
            if (found == null && fallback != null) found = new Receiver { method = fallback };
            s_Receivers[key] = found;
            return found;
        }

        private static void Report(Exception e, string where)
        {
            Errors.Add(e);
            Console.Error.WriteLine("Exception in " + where + ": " + e);
        }

        // ---------------------------------------------------------------- mouse

        private static GameObject s_MouseOver, s_MouseDown;

        // The OnMouse* messages the game declares, as the engine sends them: to the object of the
        // nearest collider under the mouse, seen from the main camera; Up and Drag go to the object
        // that got the Down.
        private static void MousePass()
        {
            Camera cam = Camera.main;
            RaycastHit hit;
            GameObject over = cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, cam.farClipPlane)
                ? hit.collider.gameObject : null;
            if (over != s_MouseOver)
            {
                if (s_MouseOver) SendMouse(s_MouseOver, "OnMouseExit");
                s_MouseOver = over;
                if (over) SendMouse(over, "OnMouseEnter");
            }
            if (over) SendMouse(over, "OnMouseOver");

            bool down = false, held = false, up = false;
            for (int b = 0; b < 3; b++)
            {
                down |= Input.GetMouseButtonDown(b);
                held |= Input.GetMouseButton(b);
                up |= Input.GetMouseButtonUp(b);
            }
            if (down && over)
            {
                s_MouseDown = over;
                SendMouse(over, "OnMouseDown");
            }
            else if (held && s_MouseDown) SendMouse(s_MouseDown, "OnMouseDrag");
            if (up && !held && s_MouseDown)
            {
                SendMouse(s_MouseDown, "OnMouseUp");
                s_MouseDown = null;
            }
        }

        private static void SendMouse(GameObject go, string message)
        {
            go.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator (and so a CustomYieldInstruction) runs nested.
        private static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0)
                {
                    co.m_Done = true;
                    // Whoever waits on this coroutine goes on at once, as in Unity.
                    foreach (Coroutine waiter in s_Coroutines.ToArray())
                        if (!waiter.m_Done && waiter.m_Wait == (object)co) Step(waiter);
                    return;
                }
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Report(e, co.m_Owner.GetType().Name + " coroutine");
                    co.m_Done = true;
                    return;
                }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Wait = y;
                co.m_YieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.m_WaitUntil = Time.Now + w.seconds;
                return;
            }
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            object y = co.m_Wait;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (y is Coroutine other) return other.m_Done;
            if (y is AsyncOperation op) return op.isDone;
            if (co.m_YieldFrame >= Time.frameCount) return false;
            if (y is WaitForSeconds) return Time.s_Time >= co.m_WaitUntil - 1e-7;
            return true;
        }

        private static void CoroutinePass(bool endOfFrame)
        {
            if (s_Coroutines.Count == 0) return;
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy)
                {
                    co.m_Done = true;
                    continue;
                }
                if (Ready(co, endOfFrame)) Step(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in s_Coroutines)
                if ((object)co.m_Owner == owner && (which == null || which(co))) co.m_Done = true;
        }
    }
}
