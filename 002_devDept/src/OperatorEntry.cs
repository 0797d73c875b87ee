/*
 * Pairs a non-null string key with an action over a CharStringContext. Execute runs that action on
 * a non-null context, and ToString returns the key, so an entry prints as its key.
 */
using System;

internal sealed class OperatorEntry
{
    private readonly System.Action<CharStringContext> action;
    private readonly string key;
    public OperatorEntry(string? key, System.Action<CharStringContext> action)
    {
        // Both arguments are checked here, so GetKey and Execute can rely on non-null fields.
        this.key = key ?? throw new System.ArgumentNullException(StringTable.plg(-908917870));
        this.action = action ?? throw new System.ArgumentNullException(StringTable.plg(-908917883));
    }

    public string GetKey()
    {
        return key;
    }

    [System.Diagnostics.DebuggerStepThrough]
    public void Execute(CharStringContext context)
    {
        if (context == null)
        {
            throw new System.ArgumentNullException(StringTable.plg(-908917768));
        }

        this.action(context);
    }

    public override string ToString()
    {
        return GetKey();
    }
}
