// Part of the plain stand-in of the Unity engine: the host. It holds the scene, runs the frame loop that Unity runs
// (Start, FixedUpdate and physics, Update, coroutines, LateUpdate, OnGUI, destroys, level loads), and takes the input
// and resources that a real player and project would provide. Only the stand-in has this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        public static float FrameTime = 1f / 60f;
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static bool isPlaying = true;
        internal static bool quitRequested;
        internal static bool creatingAsset;
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static string pendingLevel;
        static AsyncOperation pendingLoad;
        static float fixedAccumulator;

        static partial void StepPhysics();
        static partial void SendMouseEvents();
        static partial void ResetModules();

        // --- what a test or the start uses --------------------------------------------------------------

        /// Empties the scene and puts time, input, levels and preferences back as at start-up.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear(); resources.Clear();
            Exceptions.Clear();
            Time.time = 0; Time.deltaTime = 0; Time.unscaledDeltaTime = 0; Time.frameCount = 0; Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f;
            fixedAccumulator = 0;
            Input.keys.Clear(); Input.lastKeys.Clear(); Input.buttons.Clear(); Input.lastButtons.Clear(); Input.axes.Clear();
            Input.mousePosition = Vector3.zero;
            Event.current = null;
            PlayerPrefs.ints.Clear();
            Random.Reset(0);
            pendingLevel = null; pendingLoad = null; quitRequested = false; isPlaying = true;
            Application.loadedLevelName = "";
            ResetModules();
        }

        /// Plays in the editor's edit mode when false: only [ExecuteInEditMode] scripts get their messages.
        public static bool IsPlaying { get { return isPlaying; } set { isPlaying = value; } }

        public static bool QuitRequested { get { return quitRequested; } }

        /// A GameObject that lives as an asset (a prefab): not in the scene, no messages until it is instantiated.
        public static GameObject CreatePrefab(string name) { return new GameObject(name, true); }

        /// A blank asset of a project (a texture, a clip, a mixer...), as a scene or a prefab refers to it.
        public static T CreateAsset<T>(string name) where T : Object
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = name;
            return asset;
        }

        /// What Resources.Load(path) answers.
        public static void AddResource(string path, Object asset) { resources[path] = asset; }

        public static void SetKey(KeyCode key, bool down) { if (down) Input.keys.Add(key); else Input.keys.Remove(key); }

        public static void SetButton(string name, bool down) { if (down) Input.buttons.Add(name); else Input.buttons.Remove(name); }

        public static void SetAxis(string name, float value) { Input.axes[name] = value; }

        public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }

        /// Runs frames until the game quits or maxFrames have run; returns the number run.
        public static int Run(int maxFrames)
        {
            int n = 0;
            while (n < maxFrames && !quitRequested) { Step(); n++; }
            return n;
        }

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++) Step();
        }

        /// One frame, in Unity's order.
        public static void Step()
        {
            if (quitRequested) return;
            Time.frameCount++;
            // Each frame lasts exactly FrameTime of unscaled time, however long it took to run,
            // while Unity measures the real time between frames.
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;

            RunStarts();
            fixedAccumulator += Time.deltaTime;
            // Nothing caps how many fixed steps one frame catches up on. A FrameTime of one second
            // runs about fifty FixedUpdates at the default 0.02, while Unity would first clamp the
            // frame to Time.maximumDeltaTime.
            while (Time.fixedDeltaTime > 0 && fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Broadcast("FixedUpdate");
                StepPhysics();
                Time.inFixedStep = false;
            }
            SendMouseEvents();
            RunStarts();
            Broadcast("Update");
            foreach (Component c in SceneObjects().SelectMany(g => g.components).ToArray())
                if (!c.destroyed && c.gameObject.activeInHierarchy) c.EngineUpdate();
            RunCoroutines(false);
            Broadcast("LateUpdate");
            // OnGUI gets one key or mouse event for each key newly down this frame, then one blank
            // event. Unity also sends Layout and Repaint events, so script code that acts only on
            // those event types sees none here.
            foreach (Event e in GuiEvents())
            {
                Event.current = e;
                Broadcast("OnGUI");
            }
            Event.current = null;
            RunCoroutines(true);

            foreach (var d in destroyQueue.ToArray())
                if (d.Value <= Time.time) { destroyQueue.Remove(d); if (!d.Key.destroyed) DestroyNow(d.Key); }
            Input.lastKeys.Clear(); Input.lastKeys.UnionWith(Input.keys);
            Input.lastButtons.Clear(); Input.lastButtons.UnionWith(Input.buttons);
            LoadPendingLevel();
            if (quitRequested) Broadcast("OnApplicationQuit");
        }

        // --- the scene ------------------------------------------------------------------------------------

        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed).ToArray(); }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void Added(Component c)
        {
            GameObject go = c.gameObject;
            FillSerialized(c, 0);
            if (go.isAsset) return;
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (go.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                c.EngineAwake();
                Send(c, "Awake");
            }
            if (!c.destroyed) c.EngineEnable(true);
            if (c is Behaviour b && b.enabled && !c.destroyed) Send(c, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (GameObject g in go.transform.Walk(false).ToArray())
                foreach (Component c in g.components.ToArray())
                    if (!c.destroyed) Wake(c);
        }

        internal static void Deactivate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (GameObject g in go.transform.Walk(false).ToArray())
                foreach (Component c in g.components.ToArray())
                {
                    c.EngineEnable(false);
                    if (c is Behaviour b && b.enabled) Send(c, "OnDisable");
                    if (c is MonoBehaviour mb) StopCoroutines(co => co.owner == mb);
                }
        }

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            if (go.isAsset || wasActive == go.activeInHierarchy) return;
            if (wasActive) { go.active = true; Deactivate(go); }
            else Activate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject.isAsset || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(b);
            else Send(b, "OnDisable");
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.started && mb.awoken && !mb.destroyed && mb.isActiveAndEnabled && (isPlaying || EditMode(mb.GetType())))
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
        }

        static void Broadcast(string message)
        {
            // Behaviours get each message in the order they were added to the scene or cloned. No
            // script execution order is applied here, while Unity honours DefaultExecutionOrder
            // and the project's ordering settings.
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Send(mb, message);
        }

        static void Send(Component c, string message, params object[] args)
        {
            if (!(c is MonoBehaviour mb) || (!isPlaying && !EditMode(c.GetType()))) return;
            MethodInfo m = FindMessage(c.GetType(), message);
            if (m == null) return;
            try
            {
                object r = m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
                if (r is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { LogException(ex.InnerException); }
        }

        /// Sends a message with arguments (OnTriggerEnter and the like) to every behaviour on the object, disabled ones too.
        internal static void SendToObject(GameObject go, string message, params object[] args)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken && go.activeInHierarchy) Send(c, message, args);
        }

        static MethodInfo FindMessage(Type type, string message)
        {
            string key = type.FullName + "." + message;
            if (!messages.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(x => x.Name == message);
                messages[key] = m;
            }
            return m;
        }

        static bool EditMode(Type t) { return t.IsDefined(typeof(ExecuteInEditMode), true); }

        static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine(e);
        }

        // --- destroying ----------------------------------------------------------------------------------

        internal static void ScheduleDestroy(Object obj, float t) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        /// <summary>
        /// A Transform passed here is left alone with no message, while Unity logs an error when a
        /// Transform is destroyed.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (!go.isAsset) Deactivate(go);
                foreach (GameObject g in go.transform.Walk(true).Reverse().ToArray())
                {
                    foreach (Component c in g.components.ToArray()) Remove(c);
                    g.destroyed = true;
                }
                go.transform.m_Parent?.children.Remove(go.transform);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Send(c, "OnDisable");
                Remove(c);
                c.gameObject.components.Remove(c);
            }
            else if (!(obj is Component)) obj.destroyed = true;
        }

        static void Remove(Component c)
        {
            if (c.awoken) Send(c, "OnDestroy");
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                StopCoroutines(co => co.owner == mb);
            }
        }

        // --- coroutines ----------------------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines.Where(which).ToArray())
            {
                co.done = true;
                coroutines.Remove(co);
                if (co.wait is Coroutine child) StopCoroutines(x => x == child);
            }
        }

        static void Advance(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            try
            {
                if (!co.routine.MoveNext()) { Finish(co); return; }
            }
            catch (Exception e) { LogException(e); Finish(co); return; }
            co.wait = co.routine.Current;
            if (co.wait is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
            else if (co.wait is IEnumerator sub) co.wait = StartCoroutine(co.owner, sub);
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                object w = co.wait;
                bool ready = endOfFrame ? w is WaitForEndOfFrame
                    : co.lastFrame != Time.frameCount && !(w is WaitForEndOfFrame)
                      && (!(w is WaitForSeconds) || Time.time >= co.resumeTime)
                      && (!(w is Coroutine c) || c.done)
                      && (!(w is AsyncOperation a) || a.isDone);
                if (ready) Advance(co);
            }
        }

        // --- levels and GUI events -----------------------------------------------------------------------

        internal static AsyncOperation RequestLevel(string name)
        {
            // The level loads at the end of the frame that asked for it, and the returned
            // operation reports done from then on. Unity's asynchronous loads run in the
            // background and can take several frames.
            pendingLevel = name;
            return pendingLoad = new AsyncOperation();
        }

        static void LoadPendingLevel()
        {
            if (pendingLevel == null) return;
            foreach (GameObject go in SceneObjects())
                if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            objects.RemoveAll(g => g.destroyed);
            Application.loadedLevelName = pendingLevel;
            pendingLoad.done = true;
            pendingLevel = null;
        }

        static IEnumerable<Event> GuiEvents()
        {
            bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            foreach (KeyCode k in Input.keys.Except(Input.lastKeys).ToArray())
                yield return k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6
                    ? new Event { isMouse = true, button = k - KeyCode.Mouse0, shift = shift }
                    : new Event { isKey = true, keyCode = k, shift = shift };
            yield return new Event { shift = shift };
        }

        // --- instantiating -------------------------------------------------------------------------------

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)CopyValue(original, new Dictionary<Object, Object>(), 0, true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component) { CopyFields(pair.Key, pair.Value, map); FillSerialized(pair.Value, 0); }
            if (position.HasValue) root.transform.localPosition = position.Value;
            if (rotation.HasValue) root.transform.localRotation = rotation.Value;
            if (root.activeInHierarchy)
                foreach (GameObject g in root.transform.Walk(false).ToArray())
                    foreach (Component c in g.components.ToArray())
                        if (!c.destroyed && !c.awoken && g.activeInHierarchy) Wake(c);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false) { tag = source.tag, layer = source.layer, isStatic = source.isStatic, active = source.active };
            map[source] = go;
            foreach (Component c in source.components)
            {
                Component copy = c is Transform ? go.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is RectTransform) { copy = (Component)Activator.CreateInstance(c.GetType()); go.transform.CopyTo((Transform)copy); go.components[0] = copy; }
                copy.gameObject = go;
                if (!(c is Transform)) go.components.Add(copy);
                map[c] = copy;
                if (c is MonoBehaviour mb) behaviours.Add((MonoBehaviour)copy);
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.m_Parent = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // The fields that Unity serializes: public or [SerializeField], not [NonSerialized]; the engine's own fields all.
        static FieldInfo[] SerializedFields(Type type)
        {
            if (!fieldCache.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsNotSerialized && (t.Assembly == typeof(Object).Assembly
                            || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))))
                            list.Add(f);
                fieldCache[type] = fields = list.ToArray();
            }
            return fields;
        }

        static bool IsSerializable(Type t)
        {
            // Arrays of arrays and lists of lists pass this test, though Unity's serializer does
            // not serialize nested containers.
            if (t.IsArray) return IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(Object).Assembly
                || (t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType);
        }

        // Unity's serializer leaves no serialized string, array, list or plain serializable object null.
        internal static void FillSerialized(object target, int depth)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(t) || t.IsValueType) continue;
                object v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0)
                    : t == typeof(AnimationCurve) ? new AnimationCurve() : t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : null;
                if (v == null) continue;
                f.SetValue(target, v);
                if (!t.IsArray && !(v is IList) && v.GetType().Assembly != typeof(Object).Assembly) FillSerialized(v, depth + 1);
            }
        }

        internal static void CopyInto(Object from, Object to) { CopyFields(from, to, new Dictionary<Object, Object>()); }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, 0, false));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth, bool top)
        {
            if (v == null || depth > 10) return v;
            if (v is Object o && !top) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array arr)
            {
                Array copy = (Array)arr.Clone();
                if (!t.GetElementType().IsPrimitive)
                    for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1, false), i);
                return copy;
            }
            if (v is IDictionary dict)
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) copy[e.Key] = CopyValue(e.Value, map, depth + 1, false);
                return copy;
            }
            if (v is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1, false));
                return copy;
            }
            object clone = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            foreach (FieldInfo f in SerializedFields(t))
                f.SetValue(clone, CopyValue(f.GetValue(v), map, depth + 1, false));
            return clone;
        }
    }
}
