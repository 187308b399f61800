// Part of the stand-in for the Unity engine: an animator without clips. It records its parameters; a trigger or Play
// makes the state of that name current, which reaches normalizedTime 1 after StateLength seconds and then goes back to
// the unnamed default state.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly string m_name;

        internal AnimatorStateInfo(string name, float normalizedTime, float length)
        {
            m_name = name;
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        public float normalizedTime { get; }
        public float length { get; }

        // A state named after the trigger that leads to it also answers to its longer name ("Unlock" -> "Unlocking").
        public bool IsName(string name)
        {
            return name == m_name || (!string.IsNullOrEmpty(m_name) && name != null && name.StartsWith(m_name));
        }
    }

    public class Animator : Behaviour
    {
        public const float StateLength = 0.5f;

        private readonly Dictionary<int, object> m_parameters = new Dictionary<int, object>();
        private string m_state = "";
        private float m_stateStart;

        public float speed { get; set; } = 1;

        public static int StringToHash(string name)
        {
            int hash = 5381;
            foreach (char c in name ?? "")
                hash = hash * 33 + c;
            return hash;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0)
        {
            m_state = stateName ?? "";
            m_stateStart = Time.time - normalizedTime * StateLength;
        }

        public void SetTrigger(string name) { Play(name); }

        public void SetBool(string name, bool value) { m_parameters[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { m_parameters[id] = value; }
        public bool GetBool(string name) { return m_parameters.TryGetValue(StringToHash(name), out object v) && v is bool b && b; }
        public void SetFloat(string name, float value) { m_parameters[StringToHash(name)] = value; }
        public float GetFloat(string name) { return m_parameters.TryGetValue(StringToHash(name), out object v) && v is float f ? f : 0; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float t = (Time.time - m_stateStart) * speed / StateLength;
            if (t >= 1 && m_state != "")
            {
                m_stateStart += StateLength / speed;
                m_state = "";
                t -= 1;
            }
            return new AnimatorStateInfo(m_state, t, StateLength);
        }
    }
}
