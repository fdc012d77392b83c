/*
 * Keeps a static map from event names to subscribed components and delivers each event by calling
 * SendMessage with the event name as the method name. A subscriber therefore needs a method named
 * exactly like the event that takes the fired value. An event name exists only after something
 * subscribes to it; firing it before then only logs a warning. The map is static, so subscriptions
 * last until they are unsubscribed, removed or cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public static class NotificationManager
{
    private static Dictionary<string, List<Component>> events = new Dictionary<string, List<Component>> ();

    public static void Subscribe (Component comp, string eventName)
    {
        if (!events.ContainsKey (eventName))
            events.Add (eventName, new List<Component> ());

        // Subscribing the same component twice to one event is ignored, so it gets each message
        // once.
        if (!events[eventName].Contains (comp))
            events[eventName].Add (comp);
    }

    public static void FireEvent (string eventName, object value = null)
    {
        if (!events.ContainsKey (eventName))
        {
            Debug.LogWarning (string.Format ("Unable to fire {0} event. The event has not been registered before.", eventName));
            return;
        }

        // A copy, so a subscriber removed during delivery does not make the next one be skipped.
        List<Component> subscribedObjects = events[eventName].ToList ();
        for (int i = 0; i < subscribedObjects.Count; i++)
            subscribedObjects[i].SendMessage (eventName, value);
    }

    public static void UnsubscribeFromAllEvents (Component comp)
    {
        // Only the value lists change, not the dictionary's keys, so removing entries while
        // iterating Keys is allowed.
        foreach (string eventName in events.Keys)
        {
            if (!events[eventName].Contains (comp))
                continue;

            events[eventName].Remove (comp);
        }
    }

    public static void Unsubscribe (Component comp, string eventName)
    {
        if (!events.ContainsKey (eventName) || !events[eventName].Contains (comp))
        {
            Debug.LogWarning (string.Format ("The {0} object has not been subscribed to {1} event.", comp, eventName));
            return;
        }

        events[eventName].Remove (comp);
    }

    public static void RemoveEvent (string eventName)
    {
        if (events.ContainsKey (eventName))
            events.Remove (eventName);
        else
            Debug.LogWarning (string.Format ("Unable to remove {0} event. The event has not been registered before.", eventName));
    }

    public static void ClearEvents ()
    {
        events.Clear ();
    }
}
