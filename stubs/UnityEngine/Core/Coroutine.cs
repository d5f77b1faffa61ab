// Stand-in for Unity's coroutines (UnityEngine.Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame):
// run by the Engine's frame loop on the simulated clock.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal string MethodName;
        internal bool Done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly List<Coroutine> waiters = new List<Coroutine>();
        object wait;
        int yieldFrame;
        double resumeAt;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            Coroutine c = new Coroutine { Owner = owner, MethodName = methodName };
            c.stack.Push(routine);
            owner.routines.Add(c);
            Engine.routines.Add(c);
            c.Advance();
            return c;
        }

        internal void Stop()
        {
            Done = true;
            Owner.routines.Remove(this);
            Engine.routines.Remove(this);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (Done || wait is Coroutine)
            {
                return false;
            }
            if (wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || Engine.Frame <= yieldFrame)
            {
                return false;
            }
            if (wait is WaitForSeconds)
            {
                return Engine.Clock + 1e-6 >= resumeAt;
            }
            if (wait != null)
            {
                var done = wait.GetType().GetProperty("isDone");
                return done == null || (bool)done.GetValue(wait);
            }
            return true;
        }

        internal void Advance()
        {
            while (!Done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                    Stop();
                    return;
                }
                if (Done)
                {
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                wait = top.Current;
                if (wait is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                yieldFrame = Engine.Frame;
                if (wait is WaitForSeconds w)
                {
                    resumeAt = Engine.Clock + w.seconds;
                }
                if (wait is Coroutine child && !child.Done)
                {
                    child.waiters.Add(this);
                }
                else if (wait is Coroutine)
                {
                    continue;
                }
                return;
            }
            if (!Done)
            {
                Stop();
                foreach (Coroutine c in waiters)
                {
                    c.wait = null;
                    c.Advance();
                }
            }
        }
    }
}
