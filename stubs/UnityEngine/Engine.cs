// Stand-in for the Unity engine's player loop (internal): messages, coroutines, invokes, deferred destruction, scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> Invokes = new List<Invocation>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        internal static readonly List<MonoBehaviour> PendingActivation = new List<MonoBehaviour>();
        internal static readonly List<Rigidbody> PendingMoves = new List<Rigidbody>();
        internal static readonly Dictionary<int, KeyValuePair<string, Action<Scene>>> Scenes = new Dictionary<int, KeyValuePair<string, Action<Scene>>>();
        internal static readonly Queue<Action> Posted = new Queue<Action>();
        internal static int Loading;
        internal static int Frame;
        internal static int FixedSteps;
        internal static double Time;

        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> MessageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static readonly string[] MessageNames = { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnDisable", "OnDestroy" };

        internal sealed class Invocation
        {
            public MonoBehaviour Target;
            public MethodInfo Method;
            public double Next;
            public float Repeat;
        }

        internal static object Send(MonoBehaviour m, string message)
        {
            Type type = m.GetType();
            if (!MessageCache.TryGetValue(type, out Dictionary<string, MethodInfo> methods))
            {
                methods = new Dictionary<string, MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (string n in MessageNames)
                    {
                        MethodInfo mi = t.GetMethod(n, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                        if (mi != null && !methods.ContainsKey(n))
                        {
                            methods[n] = mi;
                        }
                    }
                }
                MessageCache[type] = methods;
            }
            if (!methods.TryGetValue(message, out MethodInfo method))
            {
                return null;
            }
            try
            {
                return method.Invoke(m, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void Activate(MonoBehaviour m)
        {
            if (Loading > 0)
            {
                PendingActivation.Add(m);
            }
            else
            {
                Refresh(m);
            }
        }

        internal static void Refresh(MonoBehaviour m)
        {
            if (m._destroyed || m._gameObject == null)
            {
                return;
            }
            if (!m._gameObject.activeInHierarchy || !m._gameObject.InScene)
            {
                StopAll(m);
                if (m._enableSent)
                {
                    m._enableSent = false;
                    Send(m, "OnDisable");
                }
                return;
            }
            if (Loading > 0)
            {
                return;
            }
            if (!m._awoken)
            {
                m._awoken = true;
                Send(m, "Awake");
                if (m._destroyed)
                {
                    return;
                }
            }
            bool wanted = m._enabled && m._gameObject.activeInHierarchy;
            if (wanted && !m._enableSent)
            {
                m._enableSent = true;
                Send(m, "OnEnable");
            }
            else if (!wanted && m._enableSent)
            {
                m._enableSent = false;
                Send(m, "OnDisable");
            }
        }

        internal static void RefreshHierarchy(GameObject root)
        {
            foreach (MonoBehaviour m in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                Refresh(m);
            }
        }

        /// <summary>
        /// Unlike Unity, where SceneManager.LoadScene finishes in the next frame and Single mode
        /// unloads the current scene's objects, the build callback runs right away and no existing
        /// object is destroyed.
        /// </summary>
        internal static void LoadScene(int index, LoadSceneMode mode)
        {
            if (!Scenes.TryGetValue(index, out KeyValuePair<string, Action<Scene>> entry))
            {
                Debug.LogError("Scene with build index: " + index + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            var scene = new Scene(index, entry.Key);
            Loading++;
            try
            {
                entry.Value(scene);
            }
            finally
            {
                Loading--;
            }
            if (Loading == 0)
            {
                MonoBehaviour[] pending = PendingActivation.ToArray();
                PendingActivation.Clear();
                foreach (MonoBehaviour m in pending)
                {
                    Refresh(m);
                }
            }
            SceneManager.RaiseSceneLoaded(scene, mode);
        }

        internal static void Step(Coroutine c)
        {
            while (true)
            {
                if (c._done)
                {
                    return;
                }
                bool more;
                try
                {
                    more = c._routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (c._done)
                {
                    return;
                }
                if (!more)
                {
                    Finish(c);
                    return;
                }
                object yielded = c._routine.Current;
                if (yielded is IEnumerator nested && !(yielded is CustomYieldInstruction))
                {
                    yielded = c._host.StartCoroutine(nested);
                }
                if (yielded is Coroutine child)
                {
                    if (child._done)
                    {
                        continue;
                    }
                    child._waiters.Add(c);
                }
                c._wait = yielded;
                c._readyFrame = Frame + 1;
                if (yielded is WaitForSeconds seconds)
                {
                    c._resumeTime = Time + seconds._seconds;
                }
                c._fixedMark = FixedSteps;
                return;
            }
        }

        private static void Finish(Coroutine c)
        {
            c._done = true;
            Coroutines.RemoveAll(x => ReferenceEquals(x, c));
            foreach (Coroutine waiter in c._waiters.ToArray())
            {
                if (!waiter._done && ReferenceEquals(waiter._wait, c))
                {
                    Step(waiter);
                }
            }
        }

        internal static void Stop(Coroutine c)
        {
            c._done = true;
            Coroutines.RemoveAll(x => ReferenceEquals(x, c));
        }

        internal static void StopAll(MonoBehaviour host)
        {
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (ReferenceEquals(c._host, host))
                {
                    Stop(c);
                }
            }
        }

        private static bool IsReady(Coroutine c)
        {
            switch (c._wait)
            {
                case Coroutine _:
                case WaitForFixedUpdate _:
                    return false;
                case WaitForSeconds _:
                    return Time + 1e-6 >= c._resumeTime;
                case CustomYieldInstruction custom:
                    return Frame >= c._readyFrame && !custom.keepWaiting;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return Frame >= c._readyFrame;
            }
        }

        internal static void RunFrame()
        {
            Frame++;
            // Time advances by the fixed Host.FrameTime every frame, whereas Unity's deltaTime
            // follows the real time each frame took.
            Time += Host.FrameTime;
            Input.BeginFrame();

            Action[] actions;
            lock (Posted)
            {
                actions = Posted.ToArray();
                Posted.Clear();
            }
            foreach (Action action in actions)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            foreach (MonoBehaviour m in Behaviours.ToArray())
            {
                StartIfDue(m);
            }

            // Each frame runs exactly one FixedUpdate pass, whereas Unity runs zero or more fixed
            // steps per frame depending on Time.fixedDeltaTime and elapsed time.
            foreach (MonoBehaviour m in Behaviours.ToArray())
            {
                if (m._enableSent && !m._destroyed)
                {
                    StartIfDue(m);
                    Send(m, "FixedUpdate");
                }
            }
            FixedSteps++;
            foreach (Rigidbody body in PendingMoves.ToArray())
            {
                body.ApplyMove();
            }
            PendingMoves.Clear();
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (!c._done && c._wait is WaitForFixedUpdate && FixedSteps > c._fixedMark)
                {
                    Step(c);
                }
            }

            foreach (MonoBehaviour m in Behaviours.ToArray())
            {
                if (m._enableSent && !m._destroyed)
                {
                    StartIfDue(m);
                    Send(m, "Update");
                }
            }

            foreach (Invocation invocation in Invokes.ToArray())
            {
                while (Invokes.Contains(invocation) && Time + 1e-6 >= invocation.Next)
                {
                    if (invocation.Target._destroyed)
                    {
                        Invokes.Remove(invocation);
                        break;
                    }
                    if (invocation.Repeat > 0f)
                    {
                        invocation.Next += invocation.Repeat;
                    }
                    else
                    {
                        Invokes.Remove(invocation);
                    }
                    try
                    {
                        invocation.Method.Invoke(invocation.Target, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException);
                    }
                }
            }

            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (!c._done && IsReady(c))
                {
                    Step(c);
                }
            }

            foreach (MonoBehaviour m in Behaviours.ToArray())
            {
                if (m._enableSent && m._started && !m._destroyed)
                {
                    Send(m, "LateUpdate");
                }
            }

            while (PendingDestroy.Count > 0)
            {
                Object[] batch = PendingDestroy.ToArray();
                PendingDestroy.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o, true);
                }
            }
            Behaviours.RemoveAll(m => m._destroyed);
            Input.EndFrame();
        }

        private static void StartIfDue(MonoBehaviour m)
        {
            if (m._enableSent && !m._started && !m._destroyed)
            {
                m._started = true;
                if (Send(m, "Start") is IEnumerator routine)
                {
                    m.StartCoroutine(routine);
                }
            }
        }

        internal static void DestroyLater(Object o)
        {
            if (!o._destroyPending)
            {
                o._destroyPending = true;
                PendingDestroy.Add(o);
            }
        }

        internal static void DestroyNow(Object o, bool messages)
        {
            if (o._destroyed)
            {
                return;
            }
            if (o is Component component && component._gameObject != null && !(o is Transform))
            {
                if (component is MonoBehaviour m && messages)
                {
                    Shutdown(m);
                    if (m._awoken)
                    {
                        Send(m, "OnDestroy");
                    }
                }
                component._gameObject._components.RemoveAll(c => ReferenceEquals(c, component));
                o._destroyed = true;
                return;
            }
            // Destroying a Transform here destroys its whole GameObject; Unity refuses to destroy
            // a Transform component and logs an error instead.
            if (o is Transform transform)
            {
                o = transform.gameObject;
            }
            if (!(o is GameObject go))
            {
                o._destroyed = true;
                return;
            }
            MonoBehaviour[] behaviours = go.GetComponentsInChildren<MonoBehaviour>(true);
            if (messages)
            {
                foreach (MonoBehaviour m in behaviours)
                {
                    Shutdown(m);
                }
                foreach (MonoBehaviour m in behaviours)
                {
                    if (m._awoken && !m._destroyed)
                    {
                        Send(m, "OnDestroy");
                    }
                }
            }
            if (go._destroyed)
            {
                return;
            }
            go.transform._parent?._children.RemoveAll(c => ReferenceEquals(c, go.transform));
            go.transform._parent = null;
            MarkDestroyed(go);
        }

        private static void Shutdown(MonoBehaviour m)
        {
            StopAll(m);
            Invokes.RemoveAll(i => ReferenceEquals(i.Target, m));
            if (m._enableSent)
            {
                m._enableSent = false;
                Send(m, "OnDisable");
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go._destroyed = true;
            Objects.RemoveAll(x => ReferenceEquals(x, go));
            foreach (Component c in go._components)
            {
                c._destroyed = true;
            }
            foreach (Transform child in go.transform._children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        internal static void Reset()
        {
            foreach (GameObject go in Objects.ToArray())
            {
                MarkDestroyed(go);
            }
            foreach (Coroutine c in Coroutines)
            {
                c._done = true;
            }
            Objects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            PendingDestroy.Clear();
            PendingActivation.Clear();
            PendingMoves.Clear();
            Scenes.Clear();
            lock (Posted)
            {
                Posted.Clear();
            }
            Loading = 0;
            Frame = 0;
            FixedSteps = 0;
            Time = 0;
        }
    }
}
