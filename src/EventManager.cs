/*
 * Global publish-subscribe bus with two channels: typed events keyed by their payload type, and
 * payloadless events keyed by a SimpleEvents value. Handlers are kept as multicast delegates, run
 * in connection order, and stay registered until disconnected.
 */
using System;
using System.Collections.Generic;

public static class EventManager
{
	/// <summary>
	/// A separate static dictionary exists per T and only ever holds the key typeof(T). Dispatch
	/// uses the exact compile-time T, so a handler for a derived type never receives a base-typed
	/// event.
	/// </summary>
	private static class Holder<T>
	{
		public static Dictionary<Type, Action<T>> s_eventMap = new Dictionary<Type, Action<T>>();
	}

	public static void Connect<T>(Action<T> action)
	{
		if (Holder<T>.s_eventMap.ContainsKey(typeof(T)))
		{
			// Connecting the same action twice makes it run twice per event.
			Holder<T>.s_eventMap[typeof(T)] += action;
		}
		else
		{
			Holder<T>.s_eventMap.Add(typeof(T), action);
		}
	}

	public static void Disconnect<T>(Action<T> action)
	{
		if (Holder<T>.s_eventMap.ContainsKey(typeof(T)))
		{
			Holder<T>.s_eventMap[typeof(T)] -= action;
		}
		else
		{
			Holder<T>.s_eventMap.Remove(typeof(T));
		}
	}

	public static void SendEvent<T>(T eventData)
	{
		if (Holder<T>.s_eventMap.ContainsKey(typeof(T)))
		{
			var evt = Holder<T>.s_eventMap[typeof(T)];
			// Removing every handler leaves the entry with a null delegate, which this check
			// skips.
			if (evt != null)
			{
				evt(eventData);
			}
		}		
	}
    
    private static class HolderSimple
    {
        public static Dictionary<int, Action> s_eventMap = new Dictionary<int, Action>();
    }

    public static void Connect(SimpleEvents simpleEvent, Action action)
    {
        if (HolderSimple.s_eventMap.ContainsKey((int)simpleEvent))
        {
            HolderSimple.s_eventMap[(int)simpleEvent] += action;
        }
        else
        {
            HolderSimple.s_eventMap.Add((int)simpleEvent, action);
        }
    }

    public static void Disconnect(SimpleEvents simpleEvent, Action action)
    {
        if (HolderSimple.s_eventMap.ContainsKey((int)simpleEvent))
        {
            HolderSimple.s_eventMap[(int)simpleEvent] -= action;
        }
        else
        {
            HolderSimple.s_eventMap.Remove((int)simpleEvent);
        }
    }

    public static void SendSimpleEvent(SimpleEvents simpleEvent)
    {
        if (HolderSimple.s_eventMap.ContainsKey((int)simpleEvent))
        {
            var evt = HolderSimple.s_eventMap[(int)simpleEvent];
            if (evt != null)
            {
                evt.Invoke();
            }
        }
    }
}
