/*
 * Lets each input event drive a configurable list of reactions. HandleEvent runs every handler
 * whose event matches, in list order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class InputHandler : MonoBehaviour
{

    [Serializable]
    public class EventHandler
    {
        public UnityEvent m_callMethod = new UnityEvent();
        public InputEvent m_event;
        public MethodCall m_call;
        public bool m_sendEvent;
        public SimpleEvents m_simpleEvent;
    }

    public enum InputEvent
    {
        Press,
        Release,
        Click,
        DragStart,
        DragStop,
        DragDrop,
        ReleaseOutside,
        LongPress
    }

    public List<EventHandler> m_handlers;

    /// <summary>
    /// For each match, the MethodCall runs first if it is valid, then the simple event is sent if
    /// flagged, and the UnityEvent is always invoked last. The count is read once, when the loop
    /// begins.
    /// </summary>
    public void HandleEvent(InputEvent inEvent)
    {
        for (int i = 0, count = m_handlers.Count; i < count; ++i)
        {
            if (m_handlers[i].m_event == inEvent)
            {
                if (m_handlers[i].m_call.IsValid()) m_handlers[i].m_call.Run();
                if (m_handlers[i].m_sendEvent) EventManager.SendSimpleEvent(m_handlers[i].m_simpleEvent);
                m_handlers[i].m_callMethod.Invoke();
            }
        }
    }
}
