using System;
using System.Globalization;

/// <summary>
/// An immutable pair of a start offset and a length.
/// </summary>
[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames")]
internal struct ByteRange
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private static readonly char[] Separators = { ' ' };
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly long start;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int length;

    /// <summary>
    /// Initializes a new instance of the <see cref="ByteRange"/> struct.
    /// </summary>
    /// <param name="start">Start offset.</param>
    /// <param name="length">Length; must not be negative.</param>
    public ByteRange(long start, int length)
    {
        // Only the length is checked; a negative start is accepted.
        if (length < 0)
            throw new ArgumentOutOfRangeException(nameof(length), string.Format(CultureInfo.CurrentCulture, "The value {0} must not be negative.", length));

        this.start = start;
        this.length = length;
    }

    /// <summary>
    /// Gets the start offset.
    /// </summary>
    public long GetStartOffset()
    {
        return start;
    }

    /// <summary>
    /// Gets the length.
    /// </summary>
    public int GetLength()
    {
        return length;
    }

    /// <summary>
    /// Determines if the expression intended to represent a range can be instantiated.
    /// </summary>
    /// <param name="diagnostics">Diagnostic stream.</param>
    /// <param name="expression">String value.</param>
    /// <param name="handle">Range being instantiated from the given expression; default otherwise.</param>
    /// <returns>
    /// <b>true</b> if the expression could be parse and <paramref name="handle"/> is valid; <b>false</b> otherwise.
    /// </returns>
    public static bool TryParse(ILogger diagnostics, IStreamReader expression, out ByteRange handle)
    {
        handle = default(ByteRange);

        string text = CharUtil.ReadLine(expression);

        // The text must hold exactly two tokens, a start that fits a long and a length that fits
        // an int. For example, "120  16" gives start 120 and length 16, and repeated spaces are
        // ignored.
        string[] tokens = text.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
        if (tokens.Length != 2)
            return false;

        try
        {
            long handleValue = long.Parse(tokens[0], CultureInfo.InvariantCulture);
            int numberOfValues = int.Parse(tokens[1], CultureInfo.InvariantCulture);
            handle = new ByteRange(handleValue, numberOfValues);
            return true;
        }
        catch (Exception exception)
        {
            // Bad format, overflow and a negative length all end here: a warning is logged, false
            // is returned, and handle stays default.
            diagnostics.LogWarning("The Handle expression \"" + text +
                                   "\" is not valid", exception);
            return false;
        }
    }

    /// <summary>
    /// Gets a string that represents this <see cref="ByteRange"/> instance.
    /// </summary>
    /// <returns>A string that represents this <see cref="ByteRange"/> instance.</returns>
    public override string ToString()
    {
        return string.Format(CultureInfo.CurrentCulture, "{0} {1}", GetStartOffset(), GetLength());
    }
}
