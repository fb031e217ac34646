/*
 * A static registry of observers: objects that implement EventObserver register for an EventID,
 * and Dispatch hands each of them a fresh EventData for that id. A registration lasts until Remove
 * is called. NetWorkMgr.SetUserInfo dispatches EVENT_CHANG_USER_INFO after each user-info answer
 * it stores.
 */
using System.Collections.Generic;

public interface EventObserver
{
    void HandleEvent(EventData resp);
}

public enum EventID
{
    EVENT_CHANG_USER_INFO,
}

public class EventData
{
    public EventID id;
}

/// <summary>
/// Hands each dispatched event to the observers registered for it.
/// </summary>
public static class EventManager
{
    private static readonly Dictionary<EventID, List<EventObserver>> observers = new Dictionary<EventID, List<EventObserver>>();

    public static void Register(EventObserver observer, EventID id)
    {
        List<EventObserver> list;
        if (!observers.TryGetValue(id, out list))
        {
            observers[id] = list = new List<EventObserver>();
        }
        // An observer that registers twice is still called once per dispatch.
        if (!list.Contains(observer))
        {
            list.Add(observer);
        }
    }

    public static void Remove(EventObserver observer)
    {
        // Takes the observer out of every id's list. Lists that end up empty stay in the
        // dictionary.
        foreach (List<EventObserver> list in observers.Values)
        {
            list.Remove(observer);
        }
    }

    public static void Dispatch(EventID id)
    {
        List<EventObserver> list;
        if (!observers.TryGetValue(id, out list))
        {
            return;
        }
        // The snapshot lets an observer register or remove itself during a dispatch without
        // breaking the loop.
        foreach (EventObserver observer in list.ToArray())
        {
            observer.HandleEvent(new EventData { id = id });
        }
    }
}
