// Stand-in for UnityEngine.MonoBehaviour (Unity engine): coroutines and InvokeRepeating; messages are sent by Engine.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _enableSent;
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (_destroyed || _gameObject == null || !_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            Engine.Coroutines.Add(coroutine);
            Engine.Step(coroutine);
            return coroutine;
        }

        /// <summary>
        /// Repeat rates are not checked in this stub, whereas Unity throws a UnityException for a
        /// nonzero rate at or below 0.00001.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            MethodInfo method = null;
            for (Type t = GetType(); method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            if (method == null)
            {
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            Engine.Invokes.Add(new Engine.Invocation { Target = this, Method = method, Next = Engine.Time + time, Repeat = repeatRate });
        }

        public void CancelInvoke() => Engine.Invokes.RemoveAll(i => i.Target == this);
    }
}
