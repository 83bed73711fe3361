// Stand-in for Unity's coroutine types: Coroutine, YieldInstruction, CustomYieldInstruction and the Wait* instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        /// <summary>
        /// Unity's Coroutine exposes no state, but this stub keeps it in internal fields: the
        /// owner, the routine, a stack of nested routines, the wait kind and deadline, and the
        /// coroutines waiting on this one.
        /// </summary>
        internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Coroutine }
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done, m_Running;
        internal Wait m_Wait;
        internal float m_Until;
        internal int m_YieldFrame;
        internal Coroutine m_WaitingOn;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Unity runs it as a nested routine: MoveNext is keepWaiting, checked once a frame.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_Until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0) m_Until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_Until) return true;
                m_Until = -1;
                return false;
            }
        }
    }
}
