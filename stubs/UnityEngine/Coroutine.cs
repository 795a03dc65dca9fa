// Stand-in for UnityEngine.YieldInstruction, Coroutine, WaitForSeconds, WaitForFixedUpdate and CustomYieldInstruction (Unity engine).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _host;
        internal readonly IEnumerator _routine;
        internal readonly List<Coroutine> _waiters = new List<Coroutine>();
        internal object _wait;
        internal int _readyFrame;
        internal double _resumeTime;
        internal int _fixedMark;
        internal bool _done;

        internal Coroutine(MonoBehaviour host, IEnumerator routine)
        {
            _host = host;
            _routine = routine;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }
}
