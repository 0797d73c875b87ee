/*
 * Wraps one required ClipState, rejecting null with ArgumentNullException at construction.
 */
using System;

internal sealed class SourceHolder
{
    private readonly ClipState source;

    public SourceHolder(ClipState source)
    {
        this.source = source ?? throw new ArgumentNullException(ResourceStrings.GetString(984658432));
    }

    public ClipState GetSource()
    {
        return source;
    }
}
