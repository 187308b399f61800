// Part of the stand-in for the Unity engine: audio mixers keep their exposed parameters; snapshots change nothing; no output.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            m_values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) { return m_values.TryGetValue(name, out value); }
        public bool ClearFloat(string name) { return m_values.Remove(name); }
    }

    public class AudioMixerSnapshot : Object
    {
        public void TransitionTo(float timeToReach)
        {
        }
    }
}
