// Stand-in for Unity (UnityEngine): coroutines - Coroutine and what a coroutine can yield (null, numbers, WaitForSeconds, WaitForEndOfFrame, WaitUntil, a nested IEnumerator or Coroutine). Written from what the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity also offers WaitForFixedUpdate, WaitForSecondsRealtime and WaitWhile as things to
    /// yield. This stub defines none of them.
    /// </summary>
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // Unity's is a CustomYieldInstruction: an IEnumerator that keeps the coroutine waiting while the predicate is false.
    public sealed class WaitUntil : IEnumerator
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public object Current => null;

        public bool MoveNext() => !_predicate();

        public void Reset()
        {
        }
    }

    // A running coroutine: a stack of IEnumerators (nested ones run inside it) and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        private enum Wait
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            Other
        }

        private readonly List<IEnumerator> _stack = new List<IEnumerator>();
        private readonly List<bool> _yielded = new List<bool>();
        private Wait _wait;
        private int _yieldFrame;
        private float _resumeTime;
        private Coroutine _other;
        private bool _running;

        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly string MethodName;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner;
            Routine = routine;
            MethodName = methodName;
            _stack.Add(routine);
            _yielded.Add(false);
        }

        internal void Stop() => Done = true;

        internal bool Ready(bool endOfFrame, int frame, float time)
        {
            switch (_wait)
            {
                case Wait.EndOfFrame:
                    return endOfFrame;
                case Wait.Seconds:
                    return !endOfFrame && frame > _yieldFrame && time >= _resumeTime;
                case Wait.Other:
                    return !endOfFrame && frame > _yieldFrame && _other.Done;
                default:
                    return !endOfFrame && frame > _yieldFrame;
            }
        }

        internal bool WaitsOnEnded(int frame) => _wait == Wait.Other && frame > _yieldFrame && _other.Done;

        // Runs the coroutine until it yields something to wait for, or ends. An exception ends it and is logged.
        internal void Advance()
        {
            if (_running || Done)
            {
                return;
            }
            _running = true;
            try
            {
                while (!Done)
                {
                    int top = _stack.Count - 1;
                    if (!_stack[top].MoveNext())
                    {
                        if (Done)
                        {
                            return;
                        }
                        bool childYielded = _yielded[top];
                        _stack.RemoveAt(top);
                        _yielded.RemoveAt(top);
                        if (_stack.Count == 0)
                        {
                            Done = true;
                        }
                        else if (!childYielded)
                        {
                            // A nested routine that ended without waiting: its caller goes on next frame.
                            SetWait(null);
                            return;
                        }
                        continue;
                    }
                    if (Done)
                    {
                        return;
                    }
                    object current = _stack[top].Current;
                    if (current is IEnumerator nested)
                    {
                        _stack.Add(nested);
                        _yielded.Add(false);
                        continue;
                    }
                    SetWait(current);
                    return;
                }
            }
            catch (Exception e)
            {
                Done = true;
                Debug.LogException(e);
            }
            finally
            {
                _running = false;
            }
        }

        private void SetWait(object instruction)
        {
            for (int i = 0; i < _yielded.Count; i++)
            {
                _yielded[i] = true;
            }
            _yieldFrame = Time.FrameCount;
            _other = instruction as Coroutine;
            switch (instruction)
            {
                case WaitForSeconds seconds:
                    _wait = Wait.Seconds;
                    _resumeTime = Time.time + seconds.Seconds;
                    break;
                case WaitForEndOfFrame _:
                    _wait = Wait.EndOfFrame;
                    break;
                case Coroutine _:
                    _wait = Wait.Other;
                    break;
                default:
                    _wait = Wait.NextFrame;
                    break;
            }
        }
    }
}
