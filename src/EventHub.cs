using System.Collections.Generic;

public enum EventGroup
{
    APP
}

/// <summary>
/// Receives the messages of a group it subscribed to on EventHub.
/// </summary>
public interface ILocalizable
{
    void HandleEvent(EventGroup group, AppMessage message, object data);
}

/// <summary>
/// Hands each message published for a group to every subscriber of that group, in the order they
/// subscribed.
/// </summary>
public class EventHub
{
    private static EventHub instance;
    public static EventHub Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new EventHub();
            }
            return instance;
        }
    }

    private readonly Dictionary<EventGroup, List<ILocalizable>> subscribers = new Dictionary<EventGroup, List<ILocalizable>>();

    public void Subscribe(EventGroup group, ILocalizable listener)
    {
        if (!subscribers.ContainsKey(group))
        {
            subscribers[group] = new List<ILocalizable>();
        }
        if (!subscribers[group].Contains(listener))
        {
            subscribers[group].Add(listener);
        }
    }

    public void Unsubscribe(EventGroup group, ILocalizable listener)
    {
        if (subscribers.ContainsKey(group))
        {
            subscribers[group].Remove(listener);
        }
    }

    public void Publish(EventGroup group, AppMessage message, object data)
    {
        if (!subscribers.ContainsKey(group))
        {
            return;
        }
        // A subscriber may unsubscribe while it handles the message.
        foreach (ILocalizable listener in subscribers[group].ToArray())
        {
            listener.HandleEvent(group, message, data);
        }
    }
}
