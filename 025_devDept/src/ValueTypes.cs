/*
 * Three plain value types with public fields and no behaviour. Assigning one copies every field,
 * so changing a copy leaves the original untouched, though copies of SecretPayload still share the
 * same Payload array.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

internal struct KeySchedule
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Left;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Top;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Right;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Bottom;
}

internal struct SecretPayload
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public byte[] Payload;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public long IssuedTicks;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public long ExpiresTicks;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public char Delimiter;
}

/// <summary>
/// Nothing here keeps Low at or below High, so users of the pair must order the bounds themselves.
/// </summary>
internal struct IntPairRange
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Low;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int High;
}
