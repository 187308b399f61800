// Part of the stand-in for the Unity engine: UnityEvent and UnityAction.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Listeners wired as in the editor's inspector (the host's scene content adds them) are copied by Instantiate;
        // runtime listeners are kept outside the object, so a copy starts without them.
        private static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> s_calls = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();
        private List<Delegate> m_persistentCalls = new List<Delegate>();

        public int GetPersistentEventCount()
        {
            return m_persistentCalls.Count;
        }

        private List<Delegate> Calls
        {
            get { return s_calls.GetValue(this, x => new List<Delegate>()); }
        }

        protected void AddCall(Delegate call, bool persistent)
        {
            (persistent ? m_persistentCalls : Calls).Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            Calls.Remove(call);
        }

        protected List<Delegate> AllCalls()
        {
            var all = new List<Delegate>(m_persistentCalls);
            all.AddRange(Calls);
            return all;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call, false);
        }

        /// <summary>
        /// Unity's UnityEvent has no such method, since persistent listeners are added in the
        /// editor through UnityEventTools; here it just puts the delegate in the list that a copy
        /// keeps.
        /// </summary>
        public void AddPersistentListener(UnityAction call)
        {
            AddCall(call, true);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            foreach (var call in AllCalls())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call, false);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (var call in AllCalls())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
