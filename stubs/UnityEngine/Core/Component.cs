// Part of the stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (GetComponent, enabling, coroutines, Invoke).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        /// <summary>
        /// Not in Unity: the text this component adds to the screen dump from Engine.Dump; null
        /// adds nothing, and disabled behaviours are skipped.
        /// </summary>
        public virtual string DumpInfo() { return null; }

        internal virtual void ResetClone() { m_Awoken = false; m_Destroyed = false; }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_EnabledNotified;
        internal bool m_Started;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_Destroyed || !m_GameObject.activeInHierarchy || (value && Engine.s_Deferring > 0)) return;
                if (value && !m_EnabledNotified) NotifyEnable(true);
                else if (!value && m_EnabledNotified) NotifyEnable(false);
            }
        }

        internal void NotifyEnable(bool on)
        {
            m_EnabledNotified = on;
            Engine.Send(this, on ? "OnEnable" : "OnDisable");
            if (on && !m_Started) Engine.QueueStart(this);
        }

        internal override void ResetClone() { base.ResetClone(); m_EnabledNotified = false; m_Started = false; }
    }

    public class MonoBehaviour : Behaviour
    {


        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = Engine.CallRoutine(this, methodName, value);
            if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return Engine.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(IEnumerator routine) { if (routine != null) Engine.StopCoroutines(this, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Engine.StopCoroutines(this, routine); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }
    }
}
