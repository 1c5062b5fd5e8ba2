using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Events between the parts of a table (chips, bets, chat), by type. Listeners get the sender and
/// a parameter.
/// </summary>
public class EventDispatcher
{
    private static EventDispatcher instance;

    public static EventDispatcher Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new EventDispatcher();
            }
            return instance;
        }
    }

    private readonly Dictionary<ChatEventType, List<Action<Component, object>>> listeners = new Dictionary<ChatEventType, List<Action<Component, object>>>();

    public void AddListener(ChatEventType eventType, Action<Component, object> handler)
    {
        if (!listeners.ContainsKey(eventType))
        {
            listeners[eventType] = new List<Action<Component, object>>();
        }
        listeners[eventType].Add(handler);
    }

    /// <summary>
    /// Calls every listener of the type. Listeners whose object was destroyed are dropped.
    /// </summary>
    public void RaiseEvent(ChatEventType eventType, Component sender, object param)
    {
        List<Action<Component, object>> list;
        if (!listeners.TryGetValue(eventType, out list))
        {
            return;
        }
        list.RemoveAll(h => h.Target is UnityEngine.Object o && o == null);
        foreach (Action<Component, object> handler in list.ToArray())
        {
            handler(sender, param);
        }
    }
}

public enum ChatEventType
{
    ON_CHAT,
    CREATE_BET_PANEL,
    CREATE_CHIP,
    DELETE_ALL_CHIP,
    DISPLAY_BORDER_CARD,
    HIDE_BET_PANEL,
    HIDE_STATUS,
    REMOVE_CHIP_FROM_HAND,
    RESET_BET_PANEL
}
