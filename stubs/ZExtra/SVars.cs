// Stands in for the ZExtra library's protected numbers (ZExtra.SVars): plain serializable value holders.
using System;
using System.Globalization;
using UnityEngine;

namespace ZExtra.SVars
{
    [Serializable]
    public struct SInt
    {
        [SerializeField]
        private int m_value;

        public SInt(int value)
        {
            m_value = value;
        }

        public int Value { get { return m_value; } }

        public static implicit operator int(SInt value) { return value.m_value; }
        public static implicit operator SInt(int value) { return new SInt(value); }

        public override string ToString()
        {
            return m_value.ToString(CultureInfo.InvariantCulture);
        }

        public string ToString(IFormatProvider provider)
        {
            return m_value.ToString(provider);
        }
    }

    [Serializable]
    public struct SFloat
    {
        [SerializeField]
        private float m_value;

        public SFloat(float value)
        {
            m_value = value;
        }

        public float Value { get { return m_value; } }

        public static implicit operator float(SFloat value) { return value.m_value; }
        public static implicit operator SFloat(float value) { return new SFloat(value); }

        public override string ToString()
        {
            return m_value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
