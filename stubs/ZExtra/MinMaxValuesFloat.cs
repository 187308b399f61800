// Stands in for the ZExtra library's serializable float range.
using System;
using UnityEngine;

namespace ZExtra
{
    [Serializable]
    public class MinMaxValuesFloat
    {
        [SerializeField]
        private float m_min;
        [SerializeField]
        private float m_max;

        public MinMaxValuesFloat(float min, float max)
        {
            m_min = min;
            m_max = max;
        }

        public float Min { get { return m_min; } }
        public float Max { get { return m_max; } }
    }
}
