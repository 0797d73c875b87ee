/*
 * Wraps a named message handler: the constructor requires both a name and a delegate, Dispatch
 * forwards each message to that delegate, and ToString returns the name.
 */
using System;

internal sealed class ActionRelay
{
    private readonly Action<Message> handler;

    private readonly string name;

    public ActionRelay(string name, Action<Message> handler)
    {
        this.name = name ?? throw new ArgumentNullException(StringResolver.GetString(-436585601));
        this.handler = handler ?? throw new ArgumentNullException(StringResolver.GetString(-436585624));
    }

    public string GetName()
    {
        return name;
    }

    [System.Diagnostics.DebuggerStepThrough]
    public void Dispatch(Message message)
    {
        // A null message is rejected here, so the handler never receives null.
        if (message == null)
        {
            throw new ArgumentNullException(StringResolver.GetString(-436585707));
        }
        handler(message);
    }

    public override string ToString()
    {
        return GetName();
    }
}
