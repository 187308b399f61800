/*
 * Adds click and long-press events to a Unity UI element through the EventSystem pointer
 * callbacks. Update measures the hold time in unscaled time, so it keeps working while
 * Time.timeScale is zero. When pressure-keyed events are configured, one of them replaces
 * onLongPress.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;

public class LongPressEventTrigger : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerClickHandler
{
    [System.Serializable]
    public class PressureUnityEventPair : KeyValuePairClass<float, UnityEvent>
    {
    }

    [Tooltip("How long must pointer be down on this object to trigger a long press")]
    public float durationThreshold = 1.0f;

    public UnityEvent onLongPress = new UnityEvent();
    public UnityEvent onClick = new UnityEvent();

    [SerializeField]
    private PressureUnityEventPair[] m_pressuresAndLongPresses;
    /// <summary>
    /// Copy of m_pressuresAndLongPresses sorted by descending pressure, built once in Awake.
    /// </summary>
    private List<PressureUnityEventPair> m_pressuresAndLongPressesOrdered;

    [SerializeField]
    private bool m_longPressInterruptClick;

    private bool m_isPointerDown = false;
    private bool m_longPressTrigger = false;
    private float m_timePressStarted;

    protected override void Awake()
    {
        base.Awake();

        m_pressuresAndLongPressesOrdered = (m_pressuresAndLongPresses == null) ? new List<PressureUnityEventPair>() :
            new List<PressureUnityEventPair>(m_pressuresAndLongPresses.OrderByDescending(i => { return i.Key; }));
    }

    private void Update()
    {
        if (m_isPointerDown && !m_longPressTrigger)
        {
            if (Time.unscaledTime - m_timePressStarted >= durationThreshold)
            {
                m_longPressTrigger = true;

                if (m_pressuresAndLongPressesOrdered.Count > 0)
                {
                    // The list is sorted highest first, so this picks the highest threshold the
                    // current pressure reaches. With keys 0.8 and 0.3, a pressure of 0.5 fires the
                    // 0.3 event; below 0.3 nothing fires.
                    var longPress = m_pressuresAndLongPressesOrdered.Find(i => { return TouchManager.Instance.PressureCoef >= i.Key; });
                    if (longPress != null)
                    {
                        longPress.Value.Invoke();
                    }
                }
                else
                {
                    // Used only when no pressure pairs are configured.
                    onLongPress.Invoke();
                }
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        m_timePressStarted = Time.unscaledTime;
        m_isPointerDown = true;
        // Reset on every press so each press can fire one long press.
        m_longPressTrigger = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        m_isPointerDown = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving the element cancels a pending long press just like releasing it.
        m_isPointerDown = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (m_longPressInterruptClick && m_longPressTrigger)
        {
            return;
        }

        // A click also requires the press to have lasted less than durationThreshold, so a long
        // hold gives no click even without m_longPressInterruptClick.
        if ((Time.unscaledTime - m_timePressStarted) < durationThreshold)
        {
            onClick.Invoke();
        }
    }
}
