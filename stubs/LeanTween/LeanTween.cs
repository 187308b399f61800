// Stands in for the LeanTween tween library: tweens moved each frame by the engine stand-in's loop (linear easing).
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear, easeOutCubic, easeInSine, easeOutSine, easeInOutSine, easeInBack, easeOutBack, easeInOutBack,
    easeInElastic, easeOutElastic, easeInOutElastic
}

public class LTDescr
{
    internal GameObject m_target;
    internal bool m_hasTarget;
    internal float m_time;
    internal float m_delay;
    internal float m_passed;
    internal bool m_started;
    internal bool m_done;
    internal bool m_paused;
    internal bool m_useEstimatedTime;
    internal bool m_pingPong;
    internal int m_loopCount;
    internal int m_direction = 1;
    internal bool m_hasFrom;
    internal Vector3 m_from;
    internal Vector3 m_to;
    internal Func<Vector3> m_get;
    internal Action<Vector3> m_set;
    internal AnimationCurve m_curve;
    private Action m_onComplete;
    private Action<object> m_onCompleteParam;

    /// <summary>
    /// The ease type is ignored, so every tween without an AnimationCurve runs linearly; LeanTween
    /// applies the chosen easing.
    /// </summary>
    public LTDescr setEase(LeanTweenType easeType) { return this; }
    public LTDescr setEase(AnimationCurve curve) { m_curve = curve; return this; }
    public LTDescr setDelay(float delay) { m_delay = delay; return this; }
    public LTDescr setFrom(Vector3 from) { m_from = from; m_hasFrom = true; return this; }
    public LTDescr setUseEstimatedTime(bool useEstimatedTime) { m_useEstimatedTime = useEstimatedTime; return this; }
    public LTDescr setOnComplete(Action onComplete) { m_onComplete = onComplete; return this; }
    public LTDescr setOnComplete(Action<object> onComplete) { m_onCompleteParam = onComplete; return this; }
    public LTDescr setRepeat(int repeat) { m_loopCount = repeat; return this; }
    public LTDescr setLoopCount(int loopCount) { m_loopCount = loopCount; return this; }
    public LTDescr pause() { m_paused = true; return this; }
    public LTDescr resume() { m_paused = false; return this; }

    public LTDescr setLoopPingPong()
    {
        m_pingPong = true;
        if (m_loopCount == 0)
            m_loopCount = -1;
        return this;
    }

    internal void Step()
    {
        float dt = m_useEstimatedTime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (m_delay > 0f)
        {
            m_delay -= dt;
            if (m_delay > 0f)
                return;
            dt = -m_delay;
        }
        if (!m_started)
        {
            m_started = true;
            if (!m_hasFrom && m_get != null)
                m_from = m_get();
        }
        m_passed += dt;
        float ratio = m_time > 0f ? Mathf.Clamp01(m_passed / m_time) : 1f;
        Apply(m_direction > 0 ? ratio : 1f - ratio);
        if (ratio < 1f)
            return;
        if (m_loopCount == 0 || m_loopCount == 1)
        {
            m_done = true;
            if (m_onComplete != null)
                m_onComplete();
            if (m_onCompleteParam != null)
                m_onCompleteParam(null);
            return;
        }
        if (m_loopCount > 1)
            m_loopCount--;
        m_passed = 0f;
        if (m_pingPong)
            m_direction = -m_direction;
    }

    private void Apply(float ratio)
    {
        if (m_set == null)
            return;
        float t = m_curve != null ? m_curve.Evaluate(ratio) : ratio;
        m_set(m_from + (m_to - m_from) * t);
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> s_tweens = new List<LTDescr>();
    private static int s_lastFrame;
    private static bool s_hooked;

    private static void Update()
    {
        CheckReset();
        foreach (var tween in s_tweens.ToArray())
        {
            if (tween.m_done)
                continue;
            if (tween.m_hasTarget && tween.m_target == null)
                tween.m_done = true;
            else if (!tween.m_paused)
                tween.Step();
        }
        s_tweens.RemoveAll(t => t.m_done);
    }

    // Engine.Reset starts the frame count again: tweens of the world before are dropped.
    private static void CheckReset()
    {
        if (Time.frameCount < s_lastFrame)
            s_tweens.Clear();
        s_lastFrame = Time.frameCount;
    }

    private static LTDescr Add(GameObject target, float time, Func<Vector3> get, Action<Vector3> set, Vector3 to)
    {
        if (!s_hooked)
        {
            s_hooked = true;
            Engine.Tweens += Update;
        }
        CheckReset();
        var tween = new LTDescr { m_target = target, m_hasTarget = target != null, m_time = time, m_get = get, m_set = set, m_to = to };
        s_tweens.Add(tween);
        return tween;
    }

    public static void cancel(GameObject target)
    {
        foreach (var tween in s_tweens)
        {
            if (tween.m_hasTarget && ReferenceEquals(tween.m_target, target))
                tween.m_done = true;
        }
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return delayedCall(null, delayTime, callback);
    }

    public static LTDescr delayedCall(GameObject target, float delayTime, Action callback)
    {
        return Add(target, delayTime, null, null, Vector3.zero).setOnComplete(callback);
    }

    public static LTDescr value(GameObject target, Action<float> callback, float from, float to, float time)
    {
        return Add(target, time, null, v => callback(v.x), new Vector3(to, 0f, 0f)).setFrom(new Vector3(from, 0f, 0f));
    }

    public static LTDescr move(GameObject target, Vector3 to, float time)
    {
        Transform t = target.transform;
        return Add(target, time, () => t.position, v => t.position = v, to);
    }

    public static LTDescr moveLocal(GameObject target, Vector3 to, float time)
    {
        Transform t = target.transform;
        return Add(target, time, () => t.localPosition, v => t.localPosition = v, to);
    }

    public static LTDescr moveLocalY(GameObject target, float to, float time)
    {
        Transform t = target.transform;
        return Add(target, time, () => new Vector3(t.localPosition.y, 0f, 0f),
            v => t.localPosition = new Vector3(t.localPosition.x, v.x, t.localPosition.z), new Vector3(to, 0f, 0f));
    }

    public static LTDescr scale(GameObject target, Vector3 to, float time)
    {
        Transform t = target.transform;
        return Add(target, time, () => t.localScale, v => t.localScale = v, to);
    }

    public static LTDescr rotateZ(GameObject target, float to, float time)
    {
        Transform t = target.transform;
        // The start angle is read here, when the call is made, and the setter zeroes the x and y
        // angles; LeanTween reads the angle when the tween starts and keeps x and y as they are.
        float z = t.localRotation.eulerAngles.z;
        return Add(target, time, null, v => t.localRotation = Quaternion.Euler(0f, 0f, v.x), new Vector3(to, 0f, 0f))
            .setFrom(new Vector3(z, 0f, 0f));
    }

    public static LTDescr rotateAroundLocal(GameObject target, Vector3 axis, float degrees, float time)
    {
        Transform t = target.transform;
        Quaternion start = t.localRotation;
        return Add(target, time, null, v => t.localRotation = start * Quaternion.Euler(axis * v.x), new Vector3(degrees, 0f, 0f))
            .setFrom(Vector3.zero);
    }

    public static LTDescr alpha(GameObject target, float to, float time)
    {
        var sprite = target.GetComponent<SpriteRenderer>();
        var graphic = target.GetComponent<UnityEngine.UI.Graphic>();
        Func<Color> get = () => sprite != null ? sprite.color : graphic != null ? graphic.color : Color.white;
        return Add(target, time, () => new Vector3(get().a, 0f, 0f), v =>
        {
            Color c = get();
            c.a = v.x;
            if (sprite != null)
                sprite.color = c;
            else if (graphic != null)
                graphic.color = c;
        }, new Vector3(to, 0f, 0f));
    }
}
