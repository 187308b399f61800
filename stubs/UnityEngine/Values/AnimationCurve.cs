// Part of the stand-in for the Unity engine: a curve of keyframes, evaluated by cubic Hermite interpolation.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        public float Evaluate(float time)
        {
            if (keys.Length == 0)
                return 0;
            if (time <= keys[0].time)
                return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (time > b.time)
                    continue;
                float dt = b.time - a.time;
                if (dt <= 0)
                    return b.value;
                float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent
                    + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }
}
