// Stand-in for NGUI's EventDelegate: a callback kept in a list (onClick, onFinished, ...) and run by Execute.
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    Callback m_callback;

    public EventDelegate(Callback call)
    {
        m_callback = call;
    }

    // Replaces everything in the list with the one callback.
    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        list.Clear();
        var del = new EventDelegate(callback);
        list.Add(del);
        return del;
    }

    // Adds the callback unless the same one is already there.
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        foreach (EventDelegate d in list)
        {
            if (d.m_callback == callback)
            {
                return d;
            }
        }
        var del = new EventDelegate(callback);
        list.Add(del);
        return del;
    }

    // Runs a copy of the list, so callbacks may change it.
    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray())
        {
            d.m_callback();
        }
    }
}
