/*
 * Two small standalone types. EmptyPayload is a single shared export item named "b". It writes
 * itself either to a visitor or to a stream. RangeStamp is an immutable pair of a long and a
 * non-negative int. It can be read from one space-separated token and shown as "(a, b)".
 */
using System;
using System.IO;

/// <summary>
/// The private constructor and the static Instance field together ensure that all callers share one
/// object.
/// </summary>
internal sealed class EmptyPayload : ExportBase
{
    public const string Symbol = "b";

    private EmptyPayload()
    {
    }

    public static readonly EmptyPayload Instance = new EmptyPayload();

    public string GetName() => "b";

    public void WriteTo(Visitor visitor)
    {
        visitor.Visit(PathKind.Relative, true);
    }

    /// <summary>
    /// Writes the symbol text and then a false byte. Anything reading this stream must expect them
    /// in that order.
    /// </summary>
    public void WriteToStream(Stream stream)
    {
        StreamWriterExtensions.WriteText(stream, "b", false);
        StreamWriterExtensions.WriteFalseByte(stream);
    }

    public override string ToString()
    {
        return "b";
    }
}

/// <summary>
/// An immutable pair. GetTicks returns the long and GetCount the int, both exactly as given to the
/// constructor.
/// </summary>
internal struct RangeStamp
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly long _height;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int _relative;

    public RangeStamp(long height, int relative)
    {
        // Only negative values are rejected. Zero and every positive value are stored unchanged.
        if (relative < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(relative), $@"Value must be an integer from 0 to 2. Instead got: {relative}");
        }

        _height = height;
        _relative = relative;
    }

    /// <summary>
    /// The single separator for TryParse. Splitting with RemoveEmptyEntries means runs of spaces
    /// count as one.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private static readonly char[] Symbol = {' '};

    public long GetTicks() => _height;
    public int GetCount() => _relative;

    /// <summary>
    /// Reads one token and expects exactly two space-separated numbers in the invariant culture.
    /// For example, "120  3" becomes ticks 120 and count 3. On any failure the method returns false
    /// and result stays default.
    /// </summary>
    public static bool TryParse(ILogSink log, ByteReader reader, out RangeStamp result)
    {
        result = default(RangeStamp);
        var text = TokenReader.ReadToken(reader);
        var parts = text.Split(Symbol, StringSplitOptions.RemoveEmptyEntries);

        // A wrong number of parts, such as "120" or "1 2 3", fails quietly without logging.
        if (parts.Length != 2) return false;

        // Any exception inside this block is logged and turned into false. That covers non-numeric
        // text, values out of range for long or int, and a negative count rejected by the
        // constructor.
        try
        {
            var ticks = long.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);

            var count = int.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);

            result = new RangeStamp(ticks, count);

            var parsed = true;

            return parsed;
        }
        catch (Exception exception)
        {
            log.Error("Could not parse text size " + text + " as valid values.", exception);

            var parsed = false;

            return parsed;
        }
    }

    public override string ToString()
    {
        // For example, ticks 120 with count 3 prints as "(120, 3)".
        return string.Format("({0}, {1})", GetTicks(), GetCount());
    }
}
