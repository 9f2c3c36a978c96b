// Stands in for Unity's MonoBehaviour: coroutines; EngineLoop calls its Awake, OnEnable, Start, Update, LateUpdate, OnDisable and OnDestroy.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal Action updateCall, lateUpdateCall;
        internal bool callsResolved;

        public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = EngineLoop.FindMethod(GetType(), methodName, value);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Begin((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
        }

        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine, methodName);
            EngineLoop.coroutines.Add(co);
            EngineLoop.Step(co);
            return co;
        }

        /// <summary>
        /// Only the string overload exists. Unity also accepts the IEnumerator or the Coroutine
        /// that StartCoroutine returned.
        /// </summary>
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in EngineLoop.coroutines)
                if (co.owner == this && co.methodName == methodName) co.done = true;
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine co in EngineLoop.coroutines)
                if (co.owner == this) co.done = true;
        }
    }
}
