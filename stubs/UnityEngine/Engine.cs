/*
 * Stand-in for the engine (not Unity itself): the player loop that a host drives. It builds scenes
 * and wakes them (every Awake and OnEnable, then every Start before the first Update), runs frames
 * (Start, Update, coroutines, the engine's components, LateUpdate, then the end-of-frame Destroy
 * and scene loads), copies hierarchies for Instantiate and calls the magic methods by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Component> engineComponents = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object target, float time)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int building;
        static int currentScene;
        static readonly Dictionary<int, Action> sceneBuilders = new Dictionary<int, Action>();
        static int pendingScene = -1;

        static int frameCount;

        /// <summary>Forgets every object, scene builder and frame count (for a fresh run in the same process).</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray())
                MarkDestroyed(go);
            objects.Clear();
            behaviours.Clear();
            engineComponents.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            sceneBuilders.Clear();
            building = 0;
            pendingScene = -1;
            frameCount = 0;
            Time.Reset();
            Input.Reset();
            Application.Reset();
            AudioSource.heard.Clear();
        }

        public static void RegisterScene(int buildIndex, Action builder) => sceneBuilders[buildIndex] = builder;

        public static IReadOnlyList<GameObject> Objects => objects;

        /// <summary>Unloads the current scene's objects, builds the scene of that index and wakes it.</summary>
        public static void LoadScene(int buildIndex)
        {
            foreach (var go in objects.ToArray())
                if (go.scene == currentScene && go.transform.parent is null)
                    DestroyNow(go);
            currentScene++;
            Build(sceneBuilders[buildIndex]);
        }

        internal static void LoadSceneAtEndOfFrame(int buildIndex) => pendingScene = buildIndex;

        /// <summary>Runs the builder with waking held back, then wakes what it made.</summary>
        public static void Build(Action builder)
        {
            int first = objects.Count;
            building++;
            try { builder(); }
            finally { building--; }
            if (building > 0)
                return;
            var made = objects.GetRange(first, objects.Count - first);
            foreach (var go in made)
                if (!go.destroyed && go.transform.parent is null)
                    Wake(go);
        }

        internal static void Register(GameObject go)
        {
            go.scene = currentScene;
            objects.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is Behaviour b)
            {
                behaviours.Add(b);
                if (building == 0 && c.gameObject.activeInHierarchy)
                    WakeBehaviour(b);
            }
            if (!(c is MonoBehaviour))
                engineComponents.Add(c);
        }

        static void Wake(GameObject go)
        {
            if (go.destroyed || !go.activeInHierarchy)
                return;
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b)
                    WakeBehaviour(b);
            foreach (var child in go.transform.children.ToArray())
                Wake(child.gameObject);
        }

        static void WakeBehaviour(Behaviour b)
        {
            if (b.destroyed || !b.gameObject.activeInHierarchy)
                return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.onEnableCalled && b.gameObject.activeInHierarchy)
            {
                b.onEnableCalled = true;
                Call(b, "OnEnable");
            }
        }

        static void Sleep(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b)
                    SleepBehaviour(b);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.active)
                    Sleep(child.gameObject);
        }

        static void SleepBehaviour(Behaviour b)
        {
            if (b is MonoBehaviour m)
                StopCoroutines(m);
            if (b.onEnableCalled)
            {
                b.onEnableCalled = false;
                Call(b, "OnDisable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (building > 0 || go.destroyed || wasActive == go.activeInHierarchy)
                return;
            if (wasActive)
                Sleep(go);
            else
                Wake(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (building > 0 || b.destroyed || !b.gameObject.activeInHierarchy)
                return;
            if (b.enabled)
                WakeBehaviour(b);
            else if (b.onEnableCalled)
            {
                b.onEnableCalled = false;
                Call(b, "OnDisable");
            }
        }

        /// <summary>Calls a magic method (private ones too) on every live, active and enabled behaviour.</summary>
        public static void Broadcast(string method, params object[] args)
        {
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed && b.isActiveAndEnabled)
                    Call(b, method, args);
        }

        static object Call(Behaviour b, string name, params object[] args)
        {
            var type = b.GetType();
            if (!methods.TryGetValue((type, name), out var m))
            {
                for (var t = type; m == null && t != null && t != typeof(Behaviour); t = t.BaseType)
                    foreach (var candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (candidate.Name == name && candidate.GetParameters().Length == args.Length)
                            m = candidate;
                methods[(type, name)] = m;
            }
            if (m == null)
                return null;
            try
            {
                return m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                // An exception from a magic method leaves the frame and stops it here, unlike
                // Unity, which logs the exception and carries on with the other scripts.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Frame()
        {
            frameCount++;
            Time.Advance();

            foreach (var b in behaviours.ToArray())
            {
                if (b.started || b.destroyed || !b.isActiveAndEnabled)
                    continue;
                b.started = true;
                if (Call(b, "Start") is IEnumerator routine && b is MonoBehaviour m)
                    StartCoroutine(m, routine);
            }

            foreach (var b in behaviours.ToArray())
                if (b.started && !b.destroyed && b.isActiveAndEnabled)
                    Call(b, "Update");

            foreach (var c in coroutines.ToArray())
                if (!c.done && c.stepFrame != frameCount && Ready(c))
                    Step(c);
            coroutines.RemoveAll(c => c.done);

            // The engine components, bodies included, advance after Update and the coroutines,
            // whereas Unity runs its physics step before Update. They also run whenever their
            // object is active, enabled or not, unlike Unity, which does not update a disabled
            // Animator.
            foreach (var c in engineComponents.ToArray())
                if (!c.destroyed && c.gameObject.activeInHierarchy)
                    c.EngineUpdate();

            foreach (var b in behaviours.ToArray())
                if (b.started && !b.destroyed && b.isActiveAndEnabled)
                    Call(b, "LateUpdate");

            foreach (var entry in destroyQueue.ToArray())
                if (entry.time <= Time.time)
                {
                    destroyQueue.Remove(entry);
                    DestroyNow(entry.target);
                }

            Input.EndFrame();

            // The load takes effect at the end of the same frame it was asked for, while Unity's
            // LoadSceneAsync completes over later frames.
            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                LoadScene(index);
            }
        }

        public static void Destroy(Object o, float t)
        {
            if (o)
                destroyQueue.Add((o, Time.time + t));
        }

        static void DestroyNow(Object o)
        {
            if (!o)
                return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy)
                    Sleep(go);
                CallOnDestroy(go);
                go.transform.parent?.children.Remove(go.transform);
                MarkDestroyed(go);
            }
            else if (o is Component c)
            {
                if (c is Behaviour b)
                {
                    SleepBehaviour(b);
                    if (b.awoken)
                        Call(b, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else
                o.destroyed = true;
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b && b.awoken)
                    Call(b, "OnDestroy");
            foreach (var child in go.transform.children.ToArray())
                CallOnDestroy(child.gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (var c in go.components)
            {
                c.destroyed = true;
                if (c is Behaviour b)
                    behaviours.Remove(b);
                engineComponents.Remove(c);
                if (c is MonoBehaviour m)
                    StopCoroutines(m);
            }
            foreach (var child in go.transform.children.ToArray())
                MarkDestroyed(child.gameObject);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            Step(c);
            if (!c.done)
                coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines)
                if (ReferenceEquals(c.owner, owner))
                    c.done = true;
        }

        static bool Ready(Coroutine c)
        {
            if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                return false;
            if (c.waitWhile != null)
                return !c.waitWhile();
            return Time.time >= c.resumeAt - 1e-5f;
        }

        static void Step(Coroutine c)
        {
            c.stepFrame = frameCount;
            c.waitWhile = null;
            c.resumeAt = 0f;
            if (!c.routine.MoveNext())
            {
                c.done = true;
                return;
            }
            // Only WaitForSeconds and WaitWhile hold a coroutine back. Any other yielded value, a
            // nested IEnumerator or Coroutine included, resumes it on the next frame, whereas
            // Unity waits for a nested routine to finish.
            if (c.routine.Current is WaitForSeconds w)
                c.resumeAt = Time.time + w.seconds;
            else if (c.routine.Current is WaitWhile ww)
                c.waitWhile = ww.predicate;
        }

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            building++;
            try
            {
                var pairs = new List<(Component from, Component to)>();
                root = CloneTree(source, map, pairs);
                foreach (var (from, to) in pairs)
                    CopyFields(from, to, map);
                root.name = source.name + "(Clone)";
                if (parent != null)
                    root.transform.SetParent(parent, false);
                else
                {
                    // Without a parent the clone takes the source's world position and lossy scale
                    // but only its z angle, whereas Unity copies the full rotation.
                    root.transform.localPos = source.transform.position;
                    root.transform.localAngle = source.transform.eulerAngles.z;
                    root.transform.localScl = source.transform.lossyScale;
                }
            }
            finally { building--; }
            // Inside a Build, the clone's Awake and OnEnable wait until the outermost Build ends,
            // whereas Unity calls them before Instantiate returns.
            if (building == 0)
                Wake(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name) { active = source.active, tag = source.tag };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPos = source.transform.localPos;
            go.transform.localAngle = source.transform.localAngle;
            go.transform.localScl = source.transform.localScl;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                ComponentAdded(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map, pairs);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        // As Unity's serializer does, a new script's serialized fields of [Serializable] classes
        // (such as its events) hold an instance rather than null.
        internal static void CreateSerializedObjects(Component c)
        {
            if (IsEngineType(c.GetType()))
                return;
            foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var t = f.FieldType;
                if ((f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && f.GetValue(c) == null && t.IsClass && t.IsSerializable
                    && t != typeof(string) && !t.IsArray && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t))
                    f.SetValue(c, Activator.CreateInstance(t, true));
            }
        }

        static bool IsEngineType(Type t) => t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace == "TMPro");

        // Copies what Unity serializes (public and [SerializeField] fields; all fields of the
        // engine's own types), pointing references into the copied hierarchy at the copies.
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            if (from is Behaviour b)
                ((Behaviour)to).enabled = b.enabled;
            for (var t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                        continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                case Delegate _:
                    return value;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                        listCopy.Add(CopyValue(item, map));
                    return listCopy;
            }
            var type = value.GetType();
            if (type.IsValueType || !type.IsSerializable)
                return value;
            var instance = Activator.CreateInstance(type, true);
            CopyFields(value, instance, map);
            return instance;
        }
    }
}
