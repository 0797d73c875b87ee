/*
 * Wraps an int that the constructor keeps at 1 or more. Zero or a negative throws, with the value
 * appended to the message.
 */
using System;
using System.Diagnostics;
using System.Globalization;

internal readonly struct PositiveInteger
{
    // Fields 
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly int value;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly PositiveInteger One = new PositiveInteger(1);

    // Constructors 
    public PositiveInteger(int value)
    {
        if (value <= 0)
        {
            throw new ArgumentOutOfRangeException(StringResolver.GetString(-436627474) + value.ToString());
        }

        this.value = value;
    }

    // Methods 
    public int GetValue() => value;

    /// <summary>
    /// Invariant culture keeps the text free of current-culture formatting.
    /// </summary>
    public override string ToString() => GetValue().ToString(CultureInfo.InvariantCulture);
}
