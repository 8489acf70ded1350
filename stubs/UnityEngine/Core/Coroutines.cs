// Stand-in for the engine's coroutines and yield instructions: nested enumerators, waits on simulated time, fixed steps and loads.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_WaitTime;
        private double m_WaitUntil = -1;

        public WaitForSecondsRealtime(float time)
        {
            m_WaitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0)
                {
                    m_WaitUntil = Time.s_Realtime + m_WaitTime;
                }
                bool wait = Time.s_Realtime < m_WaitUntil - Time.Epsilon;
                if (!wait)
                {
                    m_WaitUntil = -1;
                }
                return wait;
            }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_Predicate(); }
        }
    }

    // A scene load in progress (SceneManager.LoadSceneAsync): progress rises over frames, then the load happens.
    public class AsyncOperation : YieldInstruction
    {
        internal float m_Progress;
        internal bool m_IsDone;
        internal int m_BuildIndex;
        internal SceneManagement.LoadSceneMode m_Mode;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public float progress
        {
            get { return m_Progress; }
        }
    }

    // A running coroutine: a stack of enumerators (yielding an IEnumerator nests it) and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> Running = new List<Coroutine>();

        private readonly MonoBehaviour m_Owner;
        private readonly List<IEnumerator> m_Stack = new List<IEnumerator>();
        private readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        private object m_Wait;
        private int m_WaitFrame;
        private double m_WaitUntil;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Add(routine);
        }

        // Runs the routine until it yields something to wait for, or ends.
        internal void Advance()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack[m_Stack.Count - 1];
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (m_Done)
                {
                    return;
                }
                if (!more)
                {
                    m_Stack.RemoveAt(m_Stack.Count - 1);
                    if (m_Stack.Count == 0)
                    {
                        Finish();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    m_Stack.Add(nested);
                    continue;
                }
                Coroutine other = current as Coroutine;
                if (other != null)
                {
                    if (other.m_Done)
                    {
                        continue;
                    }
                    other.m_Waiters.Add(this);
                }
                m_Wait = current;
                m_WaitFrame = Time.frameCount;
                WaitForSeconds seconds = current as WaitForSeconds;
                if (seconds != null)
                {
                    m_WaitUntil = Time.s_Time + seconds.m_Seconds;
                }
                return;
            }
        }

        private void Finish()
        {
            Remove();
            foreach (Coroutine waiter in m_Waiters.ToArray())
            {
                if (!waiter.m_Done && waiter.m_Wait == this)
                {
                    waiter.m_Wait = null;
                    waiter.Advance();
                }
            }
            m_Waiters.Clear();
        }

        // Stopped coroutines never resume; one waiting on a stopped coroutine keeps waiting, as in the engine.
        internal void Stop()
        {
            if (!m_Done)
            {
                Remove();
            }
        }

        private void Remove()
        {
            m_Done = true;
            Running.Remove(this);
            m_Owner.m_Coroutines.Remove(this);
        }

        // Resumes the coroutines whose wait is over; fixed = the pass after a fixed step, else the pass after Update.
        internal static void Resume(bool fixedPass)
        {
            foreach (Coroutine c in Running.ToArray())
            {
                if (c.m_Done)
                {
                    continue;
                }
                object wait = c.m_Wait;
                if (fixedPass)
                {
                    if (wait is WaitForFixedUpdate)
                    {
                        c.Advance();
                    }
                    continue;
                }
                if (wait is Coroutine || wait is WaitForFixedUpdate || c.m_WaitFrame >= Time.frameCount)
                {
                    continue;
                }
                if (wait is WaitForSeconds && Time.s_Time < c.m_WaitUntil - Time.Epsilon)
                {
                    continue;
                }
                AsyncOperation operation = wait as AsyncOperation;
                if (operation != null && !operation.m_IsDone)
                {
                    continue;
                }
                c.Advance();
            }
        }
    }
}
