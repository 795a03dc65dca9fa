// Stand-in for UnityEngine.Events.UnityEvent and UnityEvent<T0> (Unity engine).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent
    {
        /// <summary>
        /// Only listeners added at runtime exist here; Unity's UnityEvent also invokes persistent
        /// listeners set up in the Inspector.
        /// </summary>
        [NonSerialized] private readonly List<UnityAction> _listeners;

        public UnityEvent()
        {
            _listeners = new List<UnityAction>();
        }

        public void AddListener(UnityAction call) => _listeners.Add(call);

        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0>
    {
        [NonSerialized] private readonly List<UnityAction<T0>> _listeners;

        protected UnityEvent()
        {
            _listeners = new List<UnityAction<T0>>();
        }

        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}
