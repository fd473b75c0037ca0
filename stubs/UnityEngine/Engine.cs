// A stand-in for the game engine, written for this project from its callers: not the engine's code.
// The host side: lifecycle messages, frames, coroutines, prefabs, scenes, destroy and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static float frameTime = 1f / 60f;
        public static bool quit;

        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<Component> sceneComponents = new List<Component>();
        static readonly List<GameObject> prefabs = new List<GameObject>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Action> scenes = new List<Action>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        internal static int activeScene = -1;
        static int pendingScene = -1;
        static bool initializersRan;
        static bool inFrame;
        static long frameCount;
        static double fixedTimeLeft;

        public static GameObject CreatePrefab(string name)
        {
            GameObject prefab = new GameObject(name, true);
            prefabs.Add(prefab);
            return prefab;
        }

        public static int AddScene(Action build)
        {
            scenes.Add(build);
            return scenes.Count - 1;
        }

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++) { Step(); }
        }

        public static void Step()
        {
            inFrame = true;
            try
            {
                frameCount++;
                Time.Advance(frameTime);
                Input.TakeEdges();
                RunStarts();
                fixedTimeLeft += frameTime * Time.timeScale;
                // Fixed steps catch up with no upper limit: this loop runs as many FixedUpdate and
                // physics steps as the accumulated time holds, where Unity caps the catch-up in
                // one frame by Time.maximumDeltaTime.
                while (Time.fixedDeltaTime > 0 && fixedTimeLeft >= Time.fixedDeltaTime - 1e-7)
                {
                    fixedTimeLeft -= Time.fixedDeltaTime;
                    Time.inFixedStep = true;
                    Broadcast("FixedUpdate");
                    Physics2D.Simulate(Time.fixedDeltaTime);
                    Time.inFixedStep = false;
                }
                Broadcast("Update");
                RunCoroutines();
                Broadcast("LateUpdate");
                ProcessDestroys();
            }
            finally
            {
                Time.inFixedStep = false;
                inFrame = false;
            }
            if (pendingScene >= 0)
            {
                int scene = pendingScene;
                pendingScene = -1;
                LoadSceneNow(scene);
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in sceneObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null) { DestroyNow(go); }
            }
            foreach (GameObject prefab in prefabs) { MarkDestroyed(prefab); }
            sceneObjects.Clear();
            sceneComponents.Clear();
            prefabs.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            scenes.Clear();
            activeScene = -1;
            pendingScene = -1;
            initializersRan = false;
            quit = false;
            frameCount = 0;
            fixedTimeLeft = 0;
            frameTime = 1f / 60f;
            SceneManager.ClearListeners();
            Time.Reset();
            Input.Reset();
            Screen.SetResolution(1280, 720, true);
            Physics2D.Reset();
        }

        // ---- scenes ----

        internal static void LoadScene(int index)
        {
            // Outside Step the scene is built before this call returns, while inside Step it is
            // built after that frame's destroys. Unity's SceneManager.LoadScene never completes
            // within the call; the load finishes in a later frame.
            if (inFrame) { pendingScene = index; }
            else { LoadSceneNow(index); }
        }

        static void LoadSceneNow(int index)
        {
            if (!initializersRan)
            {
                initializersRan = true;
                RunInitializers();
            }
            foreach (GameObject go in sceneObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.kept) { DestroyNow(go); }
            }
            Time.timeSinceLevelLoad = 0;
            activeScene = index;
            scenes[index]();
            SceneManager.RaiseLoaded(new Scene(index));
        }

        // The [RuntimeInitializeOnLoadMethod(BeforeSceneLoad)] methods of the app's assemblies.
        static void RunInitializers()
        {
            List<Assembly> app = new List<Assembly>();
            Queue<Assembly> queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry != null) { queue.Enqueue(entry); }
            while (queue.Count > 0)
            {
                Assembly a = queue.Dequeue();
                if (app.Contains(a) || a == typeof(Engine).Assembly) { continue; }
                AssemblyName[] refs = a.GetReferencedAssemblies();
                if (a != entry && !refs.Any(r => r.Name == "UnityEngine")) { continue; }
                app.Add(a);
                foreach (AssemblyName r in refs)
                {
                    try { queue.Enqueue(Assembly.Load(r)); }
                    catch (Exception) { }
                }
            }
            foreach (Assembly a in app)
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        RuntimeInitializeOnLoadMethodAttribute at = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        // Only BeforeSceneLoad methods run here. Methods marked with any other
                        // load type, including AfterSceneLoad (the attribute's default), are never
                        // called, while Unity calls them at their own points of startup.
                        if (at != null && at.loadType == RuntimeInitializeLoadType.BeforeSceneLoad) { Invoke(m, null, null); }
                    }
                }
            }
        }

        // ---- registry ----

        internal static void Attach(GameObject go, Component c)
        {
            c.owner = go;
            go.components.Add(c);
            if (!go.isPrefab) { sceneComponents.Add(c); }
        }

        internal static IEnumerable<Component> SceneComponents(Type type)
        {
            foreach (Component c in sceneComponents.ToArray())
            {
                if (!c.destroyed && type.IsInstanceOfType(c) && c.owner.activeInHierarchy) { yield return c; }
            }
        }

        // An object parented under a prefab becomes part of that prefab.
        internal static void MakePrefab(GameObject go)
        {
            if (go.isPrefab) { return; }
            go.isPrefab = true;
            sceneObjects.Remove(go);
            foreach (Component c in go.components) { sceneComponents.Remove(c); }
            foreach (Transform child in go.transform.children) { MakePrefab(child.gameObject); }
        }

        // ---- messages ----

        static MethodInfo FindMessage(Type type, string name, int args)
        {
            string key = type.FullName + ":" + name + args;
            MethodInfo found;
            if (messages.TryGetValue(key, out found)) { return found; }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
            }
            messages[key] = found;
            return found;
        }

        internal static void Send(Component c, string name, params object[] args)
        {
            if (!(c is MonoBehaviour)) { return; }
            MethodInfo m = FindMessage(c.GetType(), name, args.Length);
            if (m != null) { Invoke(m, c, args); }
        }

        // A script's exception is written to the log (standard error) and the frame goes on.
        static void Invoke(MethodInfo m, object target, object[] args)
        {
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
        }

        static void Broadcast(string name)
        {
            foreach (Component c in sceneComponents.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && !b.destroyed && b.started && b.enabled && b.owner.activeInHierarchy) { Send(b, name); }
            }
        }

        internal static void SendToAll(string name)
        {
            foreach (Component c in sceneComponents.ToArray())
            {
                if (!c.destroyed && c.awoken && c.owner.activeInHierarchy) { Send(c, name); }
            }
        }

        static void RunStarts()
        {
            while (true)
            {
                List<Behaviour> ready = sceneComponents.OfType<Behaviour>()
                    .Where(b => !b.destroyed && b.awoken && !b.started && b.enabled && b.owner.activeInHierarchy).ToList();
                if (ready.Count == 0) { return; }
                foreach (Behaviour b in ready)
                {
                    if (b.started || b.destroyed || !b.isActiveAndEnabled) { continue; }
                    b.started = true;
                    Send(b, "Start");
                }
            }
        }

        // ---- activation ----

        internal static void Awaken(Component c)
        {
            if (c.destroyed) { return; }
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            Behaviour b = c as Behaviour;
            if (b != null && !b.destroyed && b.enabled && !b.enableSent && b.owner.activeInHierarchy)
            {
                b.enableSent = true;
                Send(b, "OnEnable");
            }
        }

        static void Disable(Component c)
        {
            if (c.enableSent)
            {
                c.enableSent = false;
                Send(c, "OnDisable");
            }
            StopCoroutines(c);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (go.isPrefab || go.destroyed || now == wasActive) { return; }
            if (now) { ActivateTree(go); }
            else { DeactivateTree(go); }
        }

        static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) { return; }
                Awaken(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf && go.activeInHierarchy) { ActivateTree(child.gameObject); }
            }
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) { Disable(c); }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) { DeactivateTree(child.gameObject); }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.awoken || b.destroyed || !b.owner.activeInHierarchy) { return; }
            if (b.enabled) { Awaken(b); }
            else if (b.enableSent)
            {
                b.enableSent = false;
                Send(b, "OnDisable");
            }
        }

        // ---- destroy ----

        internal static void Destroy(Object obj)
        {
            if (obj == null || pendingDestroy.Contains(obj)) { return; }
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            // Destroying an object that belongs to a prefab is ignored silently, where Unity
            // refuses to destroy an asset and logs an error.
            if (go != null && go.isPrefab) { return; }
            pendingDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object obj in batch)
                {
                    if (obj.destroyed) { continue; }
                    if (obj is GameObject) { DestroyNow((GameObject)obj); }
                    else if (obj is Component) { DestroyComponent((Component)obj); }
                    else { obj.destroyed = true; }
                }
            }
        }

        static void DestroyNow(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) { DestroyComponent(c); }
            foreach (Transform child in go.transform.children.ToArray()) { DestroyNow(child.gameObject); }
            go.destroyed = true;
            sceneObjects.Remove(go);
            Transform parent = go.transform.parent;
            if (parent != null && !parent.destroyed) { parent.children.Remove(go.transform); }
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) { return; }
            Disable(c);
            if (c.awoken) { Send(c, "OnDestroy"); }
            c.destroyed = true;
            sceneComponents.Remove(c);
            if (!(c is Transform)) { c.owner.components.Remove(c); }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) { c.destroyed = true; }
            foreach (Transform child in go.transform.children) { MarkDestroyed(child.gameObject); }
        }

        // ---- cloning ----

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(source, null, map);
            root.name = source.name + "(Clone)";
            if (position.HasValue) { root.transform.position = position.Value; }
            if (rotation.HasValue) { root.transform.rotation = rotation.Value; }
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component && !(pair.Key is Transform)) { Serialization.Copy(pair.Key, pair.Value, map); }
            }
            if (root.activeSelf) { ActivateTree(root); }
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.SetActiveQuiet(source.activeSelf);
            go.layer = source.layer;
            go.tag = source.tag;
            go.transform.CopyLocal(source.transform, parent);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) { continue; }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(go, copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children) { CloneTree(child.gameObject, go.transform, map); }
            return go;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // A coroutine started on an inactive object still runs up to its first yield here, and
            // RunCoroutines drops it in the next frame. Unity refuses to start it and logs an
            // error.
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(Component owner)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == (object)owner) { co.stopped = true; coroutines.Remove(co); }
            }
        }

        static void Advance(Coroutine co)
        {
            if (co.stopped || co.finished) { return; }
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                Finish(co);
                return;
            }
            if (!more)
            {
                Finish(co);
                return;
            }
            object yielded = co.routine.Current;
            co.resumeFrame = frameCount + 1;
            co.resumeTime = 0;
            co.waitFor = yielded as Coroutine;
            WaitForSeconds wait = yielded as WaitForSeconds;
            if (wait != null) { co.resumeTime = Time.timeExact + wait.seconds; }
        }

        static void Finish(Coroutine co)
        {
            co.finished = true;
            coroutines.Remove(co);
            foreach (Coroutine waiting in coroutines.ToArray())
            {
                if (waiting.waitFor == co)
                {
                    waiting.waitFor = null;
                    Advance(waiting);
                }
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.stopped || co.finished) { continue; }
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.stopped = true;
                    coroutines.Remove(co);
                    continue;
                }
                if (frameCount >= co.resumeFrame && Time.timeExact >= co.resumeTime - 1e-6 && (co.waitFor == null || co.waitFor.finished))
                {
                    Advance(co);
                }
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool finished, stopped;
        internal long resumeFrame;
        internal double resumeTime;
        internal Coroutine waitFor;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
