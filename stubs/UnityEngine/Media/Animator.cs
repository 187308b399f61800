// Part of the stand-in for the Unity engine: an animator without clips. It records its parameters; a trigger or Play
// makes the state of that name (or the state the trigger leads to) current, which reaches normalizedTime 1 after
// StateLength seconds and then goes back to the unnamed default state.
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

        public bool IsName(string name)
        {
            return name == m_name;
        }
    }

    public class Animator : Behaviour
    {
        public const float StateLength = 0.5f;

        private readonly Dictionary<int, object> m_parameters = new Dictionary<int, object>();
        private string m_state = "";
        private float m_stateStart;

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

        // The controller's transitions, as the scene content sets them: the state a trigger leads to, when not the state of its name.
        public Dictionary<string, string> TriggerStates = new Dictionary<string, string>();

        public void SetTrigger(string name) { Play(TriggerStates.TryGetValue(name, out string state) ? state : name); }

        public void SetBool(string name, bool value) { m_parameters[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { m_parameters[id] = value; }
        public void SetFloat(string name, float value) { m_parameters[StringToHash(name)] = value; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float t = (Time.time - m_stateStart) / StateLength;
            if (t >= 1 && m_state != "")
            {
                m_stateStart += StateLength;
                m_state = "";
                t -= 1;
            }
            return new AnimatorStateInfo(m_state, t, StateLength);
        }
    }
}
