// Part of the UnityEngine stand-in (not Unity's code): the frame loop that the engine runs, written from the
// project's calls. Stand-in API used by the host and the tests.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Scenes, the frame loop and the messages sent by name. A frame: Start for new behaviours, FixedUpdate and
    /// Physics.Step, Update, coroutines, LateUpdate, the OnGUI passes, Input.EndFrame, the pending destroys and then
    /// a pending level load; then time advances. Messages go to enabled behaviours on active, non-template objects;
    /// an exception thrown by one is logged (LogType.Exception) and the loop goes on.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        /// <summary>Components made while a scene is built: they get Awake when the build is done.</summary>
        private static List<Component> deferred;
        private static string pendingLoad;
        private static bool inFrame;
        internal static bool quit;

        /// <summary>Every Debug.Log* line and every exception caught from a message: condition, stack trace, type.</summary>
        public static event Action<string, string, LogType> Log;

        public static bool QuitRequested
        {
            get { return quit; }
        }

        /// <summary>Frames run so far; also the number of the frame that runs next.</summary>
        public static int FrameCount { get; private set; }

        /// <summary>The frame in which something yielded now resumes.</summary>
        internal static int NextFrame
        {
            get { return inFrame ? FrameCount + 1 : FrameCount; }
        }

        /// <summary>For tests: destroys every object (kept ones too) and resets time, frames, Random.seed, pending
        /// loads, the quit flag, the log handlers and the other parts' state; the scenes stay registered.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            deferred = null;
            pendingLoad = null;
            inFrame = false;
            quit = false;
            FrameCount = 0;
            Time.Reset();
            Random.seed = 0;
            Log = null;
            Application.logHandler = null;
            PlayerPrefs.Forget();
            Input.ResetState();
            GUIFrame.ResetState();
            Physics.ResetState();
            Steamworks.SteamAPI.ResetState();
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>Destroys every object not kept with DontDestroyOnLoad and builds the scene; between frames at once,
        /// inside a frame at its end. Awake and OnEnable of what the build makes run after the build.</summary>
        public static void LoadScene(string name)
        {
            if (inFrame)
            {
                pendingLoad = name;
                return;
            }
            if (!scenes.TryGetValue(name, out Action build))
            {
                Emit("Level '" + name + "' is not registered", string.Empty, LogType.Error);
                return;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            Time.LevelLoaded();
            List<Component> made = deferred = new List<Component>();
            try
            {
                build();
            }
            finally
            {
                deferred = null;
            }
            foreach (Component c in made)
            {
                if (c is MonoBehaviour mb)
                {
                    mb.awakePending = false;
                }
            }
            Activate(made);
        }

        /// <summary>Marks root as a template: it is deactivated, it and its children get no messages and are not
        /// found; Instantiate of it gives an active copy that is no template.</summary>
        public static void MakePrefab(GameObject root)
        {
            root.SetActive(false);
            root.template = true;
        }

        /// <summary>Step() n times; stops early once Application.Quit was called.</summary>
        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !quit; i++)
            {
                Step();
            }
        }

        /// <summary>One frame.</summary>
        public static void Step()
        {
            inFrame = true;
            try
            {
                bool startedAny = true;
                while (startedAny)
                {
                    startedAny = false;
                    foreach (MonoBehaviour mb in Behaviours(false))
                    {
                        if (!mb.started && mb.awake && Receives(mb))
                        {
                            mb.started = startedAny = true;
                            Call(mb, "Start");
                        }
                    }
                }
                Send("FixedUpdate");
                Physics.Step();
                Send("Update");
                foreach (Coroutine co in coroutines.ToArray())
                {
                    if (!co.done && co.Ready)
                    {
                        co.Advance();
                    }
                }
                coroutines.RemoveAll(co => co.done);
                Send("LateUpdate");
                GUIFrame.Run(Behaviours(true), mb =>
                {
                    if (mb.started && Receives(mb))
                    {
                        Call(mb, "OnGUI");
                    }
                });
                Input.EndFrame();
                while (pendingDestroys.Count > 0)
                {
                    Object next = pendingDestroys[0];
                    pendingDestroys.RemoveAt(0);
                    DestroyNow(next);
                }
            }
            finally
            {
                inFrame = false;
            }
            if (pendingLoad != null)
            {
                string name = pendingLoad;
                pendingLoad = null;
                LoadScene(name);
            }
            FrameCount++;
            Time.Advance();
        }

        /// <summary>The behaviours in creation order; withOnGUI: only started ones that receive messages and
        /// have OnGUI.</summary>
        private static List<MonoBehaviour> Behaviours(bool withOnGUI)
        {
            var list = new List<MonoBehaviour>();
            foreach (Component c in components)
            {
                if (c is MonoBehaviour mb && (!withOnGUI || (mb.started && Receives(mb) && Find(mb.GetType(), "OnGUI", 0) != null)))
                {
                    list.Add(mb);
                }
            }
            return list;
        }

        private static bool Receives(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.gameObject.Live;
        }

        private static void Send(string message)
        {
            foreach (MonoBehaviour mb in Behaviours(false))
            {
                if (mb.started && Receives(mb))
                {
                    Call(mb, message);
                }
            }
        }

        /// <summary>Calls message(arg) (or message() when arg is null and the method has no parameter) on every
        /// MonoBehaviour of go, enabled or not; exceptions are caught and logged.</summary>
        internal static void SendMessage(GameObject go, string message, object arg)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    Type type = mb.GetType();
                    MethodInfo method = arg != null
                        ? Find(type, message, 1) ?? Find(type, message, 0)
                        : Find(type, message, 0) ?? Find(type, message, 1);
                    Invoke(mb, method, method?.GetParameters().Length == 1 ? new[] { arg } : null);
                }
            }
        }

        private static void Call(MonoBehaviour mb, string message)
        {
            Invoke(mb, Find(mb.GetType(), message, 0), null);
        }

        private static void Invoke(MonoBehaviour mb, MethodInfo method, object[] args)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                LogException(e);
            }
        }

        /// <summary>The method of that name and parameter count on the class or a base class, private included.</summary>
        private static MethodInfo Find(Type type, string name, int parameters)
        {
            if (methods.TryGetValue((type, name, parameters), out MethodInfo found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = Array.Find(t.GetMethods(flags), m => m.Name == name && m.GetParameters().Length == parameters);
            }
            methods[(type, name, parameters)] = found;
            return found;
        }

        internal static void LogException(Exception e)
        {
            Emit(e.GetType().Name + ": " + e.Message, e.StackTrace ?? string.Empty, LogType.Exception);
        }

        /// <summary>To the RegisterLogCallback handler and the Log event; an exception in a handler is printed on
        /// stderr, not passed on.</summary>
        internal static void Emit(string condition, string stackTrace, LogType type)
        {
            try
            {
                Application.logHandler?.Invoke(condition, stackTrace, type);
                Log?.Invoke(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("log handler failed: " + e);
            }
        }

        /// <summary>Awake for the new components on active objects, then OnEnable; while a scene is built both wait
        /// until the build is done.</summary>
        internal static void Activate(List<Component> made)
        {
            if (deferred != null)
            {
                foreach (Component c in made)
                {
                    if (c is MonoBehaviour mb)
                    {
                        mb.awakePending = true;
                    }
                }
                deferred.AddRange(made);
                return;
            }
            foreach (Component c in made)
            {
                if (c is MonoBehaviour mb && !mb.awake && !mb.destroyed && mb.gameObject.Live)
                {
                    Awake(mb);
                }
            }
            foreach (Component c in made)
            {
                if (c is MonoBehaviour mb)
                {
                    Refresh(mb);
                }
            }
        }

        private static void Awake(MonoBehaviour mb)
        {
            mb.awake = true;
            Call(mb, "Awake");
        }

        /// <summary>Sends OnEnable or OnDisable when "awake, enabled, on a live object" has changed.</summary>
        internal static void Refresh(MonoBehaviour mb)
        {
            bool on = mb.awake && Receives(mb);
            if (on != mb.enableSent)
            {
                mb.enableSent = on;
                Call(mb, on ? "OnEnable" : "OnDisable");
            }
        }

        /// <summary>Runs change (activation, parent) on go and sends what follows to its subtree: Awake on first
        /// activation, OnEnable/OnDisable, and the coroutines of what is no longer live stop.</summary>
        internal static void ChangeHierarchy(GameObject go, Action change)
        {
            var subtree = new List<GameObject>();
            Collect(go, subtree);
            bool[] before = subtree.ConvertAll(g => g.Live).ToArray();
            change();
            for (int i = 0; i < subtree.Count; i++)
            {
                bool now = subtree[i].Live;
                if (now == before[i])
                {
                    continue;
                }
                foreach (Component c in subtree[i].components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.destroyed)
                    {
                        if (now && !mb.awake && !mb.awakePending)
                        {
                            Awake(mb);
                        }
                        Refresh(mb);
                        if (!now)
                        {
                            StopCoroutines(mb);
                        }
                    }
                }
            }
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, into);
            }
        }

        private static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == mb)
                {
                    co.Stop();
                }
            }
        }

        internal static void DestroyLater(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !obj.destroyed && !pendingDestroys.Contains(obj))
            {
                pendingDestroys.Add(obj);
            }
        }

        /// <summary>OnDisable and OnDestroy (for what was awake), then the object, its components and, for a
        /// GameObject, its children are gone. A Transform is destroyed only with its GameObject.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed || obj is Transform)
            {
                return;
            }
            var gone = new List<Component>();
            var goneObjects = new List<GameObject>();
            if (obj is GameObject go)
            {
                Collect(go, goneObjects);
                goneObjects.ForEach(g => gone.AddRange(g.components));
            }
            else if (obj is Component c)
            {
                gone.Add(c);
            }
            foreach (Component c in gone)
            {
                if (c is MonoBehaviour mb && mb.enableSent)
                {
                    mb.enableSent = false;
                    Call(mb, "OnDisable");
                }
            }
            foreach (Component c in gone)
            {
                if (c is MonoBehaviour mb && mb.awake)
                {
                    Call(mb, "OnDestroy");
                }
            }
            obj.destroyed = true;
            foreach (Component c in gone)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                components.Remove(c);
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                }
            }
            foreach (GameObject g in goneObjects)
            {
                g.destroyed = true;
                objects.Remove(g);
            }
            (obj as GameObject)?.transform.Detach();
            pendingDestroys.Remove(obj);
        }
    }
}
