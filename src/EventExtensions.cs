/*
 * Extension methods let any MonoBehaviour subscribe to or raise ChatEventType events through the
 * shared EventDispatcher.Instance, with the publishing behaviour passed as the sender.
 */
using System;
using UnityEngine;

public static class EventExtensions
{
    public static void Subscribe(this MonoBehaviour b, ChatEventType eventType, Action<Component, object> handler)
    {
        EventDispatcher.Instance.AddListener(eventType, handler);
    }

    public static void Publish(this MonoBehaviour b, ChatEventType eventType, object param)
    {
        EventDispatcher.Instance.RaiseEvent(eventType, b, param);
    }
    /// <summary>
    /// This overload raises the event with a null parameter.
    /// </summary>
    public static void Publish(this MonoBehaviour b, ChatEventType eventType)
    {
        EventDispatcher.Instance.RaiseEvent(eventType, b, null);
    }
}
