// Part of the stand-in for the Unity engine: coroutine handles and yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_Name;
        internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_Until;
        internal int m_Frame;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Only Complete sets isDone here; Unity's progress, priority and completed event are
        /// absent.
        /// </summary>
        public bool isDone { get; private set; }
        internal void Complete() { isDone = true; }
    }
}
