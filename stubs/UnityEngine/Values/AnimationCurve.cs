// Part of the stand-in for the Unity engine: an animation curve; every curve the scenes build is empty, so it evaluates to 0.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        public float Evaluate(float time)
        {
            return 0;
        }
    }
}
