// The engine stand-in's own frame loop (no Unity type): drives the lifecycle calls, coroutines, Destroy and scene loads as Unity's player loop does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
        static bool inEndOfFrame;
        internal static string sceneToLoad;

        public static bool QuitRequested { get; internal set; }

        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            int frame = Time.frameCount;

            for (bool pending = true; pending;)
            {
                pending = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (!mb.started && mb.awoken && mb.isActiveAndEnabled)
                    {
                        mb.started = pending = true;
                        Call(mb, "Start");
                    }
            }

            // Only Update and LateUpdate run each frame; there is no FixedUpdate or OnGUI pass,
            // unlike Unity's player loop.
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled) Resolve(mb).updateCall?.Invoke();

            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && !co.atEndOfFrame && frame >= co.wakeFrame && Time.time >= co.wakeTime && (co.waitFor == null || co.waitFor.done))
                    Step(co);

            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled) Resolve(mb).lateUpdateCall?.Invoke();

            inEndOfFrame = true;
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && co.atEndOfFrame && frame >= co.wakeFrame) Step(co);
            inEndOfFrame = false;

            // Queued destruction happens only here, after the end-of-frame coroutines. In Unity it
            // happens before rendering, so a WaitForEndOfFrame coroutine there no longer sees an
            // object destroyed that frame, while here it still does.
            KeyValuePair<Object, float>[] due = destroyQueue.Where(d => d.Value <= Time.time).ToArray();
            destroyQueue.RemoveAll(d => d.Value <= Time.time);
            foreach (KeyValuePair<Object, float> d in due) DestroyNow(d.Key);

            if (sceneToLoad != null)
            {
                string scene = sceneToLoad;
                sceneToLoad = null;
                foreach (GameObject go in gameObjects.ToArray())
                    if (!go.destroyed && go.transform.parentTransform == null && !go.keptOnLoad) DestroyNow(go);
                SceneManager.Loaded(scene);
            }

            gameObjects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (go.transform.parentTransform == null) DestroyNow(go);
            gameObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            sceneToLoad = null;
            SceneManager.Loaded(null);
            QuitRequested = false;
            Time.ResetClock();
        }

        // Sends OnApplicationPause(paused) and OnApplicationFocus(!paused) to the active scripts, as the device does when the app goes to the background and back.
        public static void SetPaused(bool paused)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.isActiveAndEnabled)
                {
                    Call(mb, "OnApplicationPause", paused);
                    Call(mb, "OnApplicationFocus", !paused);
                }
        }

        static MonoBehaviour Resolve(MonoBehaviour mb)
        {
            if (!mb.callsResolved)
            {
                mb.callsResolved = true;
                mb.updateCall = Bind(mb, "Update");
                mb.lateUpdateCall = Bind(mb, "LateUpdate");
            }
            return mb;
        }

        static Action Bind(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, null);
            if (m == null || m.GetParameters().Length != 0) return null;
            if (m.ReturnType != typeof(void)) return () => Call(mb, m, null);
            Action call = (Action)Delegate.CreateDelegate(typeof(Action), mb, m);
            return () =>
            {
                try { call(); }
                catch (Exception e) { Debug.LogException(e); }
            };
        }

        // Finds the method Unity would call by name: any visibility, declared on the type or a base, taking no argument or one that fits the value.
        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            (Type, string, Type) key = (type, name, value?.GetType());
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 || (value != null && ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value)))
                    {
                        found = m;
                        if (ps.Length == (value == null ? 0 : 1)) break;
                    }
                }
            methods[key] = found;
            return found;
        }

        internal static void Call(MonoBehaviour mb, string name, object value = null)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, value);
            if (m != null) Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
        }

        internal static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try { m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // A component joins an object that is active in the hierarchy: Awake, then OnEnable.
        internal static void Awaken(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.live = true;
                Call(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.live) return;
            mb.live = false;
            Call(mb, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !mb.awoken) return;
            if (mb.enabled) Awaken(mb);
            else Disable(mb);
        }

        // The object's activeInHierarchy may have changed (SetActive, SetParent): wake or disable its subtree.
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool active = go.activeInHierarchy;
            if (active == wasActive) return;
            Propagate(go, active);
        }

        static void Propagate(GameObject go, bool active)
        {
            if (go.destroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                if (active) Awaken(c);
                else if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    StopCoroutines(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelfFlag) Propagate(child.gameObject, active);
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == mb) co.done = true;
        }

        // Runs a coroutine on until it yields something to wait for, or ends.
        internal static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; return; }
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                // Any other yielded value, such as an AsyncOperation, simply waits one frame here.
                // Unity instead waits until that operation finishes.
                co.wakeFrame = Time.frameCount + 1;
                co.wakeTime = 0f;
                co.atEndOfFrame = false;
                co.waitFor = y as Coroutine;
                if (y is WaitForSeconds w) co.wakeTime = Time.time + w.seconds;
                else if (y is WaitForEndOfFrame)
                {
                    co.atEndOfFrame = true;
                    co.wakeFrame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                }
                return;
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Propagate(go, false);
                DestroyTree(go);
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    StopCoroutines(mb);
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            if (go.destroyed || go.dying) return;
            go.dying = true;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    StopCoroutines(mb);
                    Call(mb, "OnDestroy");
                }
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components) c.destroyed = true;
            go.destroyed = true;
        }
    }
}
