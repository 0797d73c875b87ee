/*
 * Readonly value that pairs an InternedString with an optional Expression2. The one-argument
 * constructor leaves the second part null. Both fields are hidden from the debugger's variable
 * view.
 */
using System.Diagnostics;

internal struct ParsedResult
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly InternedString _primary;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Expression2 _secondary;

    public ParsedResult(InternedString primary, Expression2 secondary)
    {
        _primary = primary;
        _secondary = secondary;
    }

    public ParsedResult(InternedString primary)
        : this(primary, null)
    {
    }

    public readonly InternedString Primary()
    {
        return _primary;
    }

    public readonly Expression2 Secondary()
    {
        return _secondary;
    }
}
