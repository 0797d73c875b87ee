/*
 * Keeps one process-wide list of log messages recording entries that were added, moved or renamed,
 * in the order the calls were made. The static enabled flag is only stored and read here; none of
 * the adding methods checks it.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

sealed class MessageQueue : IEntityCollection<LogMessage>
{
    private List<LogMessage> messages = new List<LogMessage>();

    /// <summary>
    /// Created eagerly behind a private constructor, so GetInstance always returns this same
    /// object.
    /// </summary>
    private static readonly MessageQueue instance = new MessageQueue();

    static bool enabled;

    private EntityIdentity identity;

    private MessageQueue()
    {
    }

    public static bool IsEnabled()
    {
        return enabled;
    }

    public static void SetEnabled(bool value)
    {
        enabled =
            value;
    }

    public static IEntityCollection<LogMessage> GetInstance()
    {
        return
            MessageQueue.instance;
    }

    public void Add(LogMessage message)
    {
        this.messages.Add(
            message);
    }

    public void Clear()
    {
        this.messages.Clear();
    }

    public void AddEntry(string name)
    {
        this.messages.Add(
            new LogMessage(
                EntityIdentity.Added,
                name));
    }

    public void MoveEntry(string source, string target)
    {
        this.messages.Add(
            new LogMessage(
                EntityIdentity.Moved,
                source,
                target));
    }

    public void Rename(string source, string target)
    {
        this.messages.Add(
            new LogMessage(
                EntityIdentity.Renamed,
                source,
                target));
    }

    /// <summary>
    /// Returns the live list itself, so callers see later additions, and any changes they make
    /// reach the queue.
    /// </summary>
    [SpecialName]
    public IList<LogMessage> Items()
    {
        return this.messages;
    }

    [SpecialName]
    public EntityIdentity Identity()
    {
        return this.identity;
    }
}
