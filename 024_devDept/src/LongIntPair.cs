/*
 * Pairs a 64-bit position with a non-negative 32-bit length, and can parse one from a line of text
 * read off a byte stream. The constructor enforces the length rule, and TryParse relies on that to
 * reject negative lengths through its catch block.
 */
using System;
using System.Diagnostics;

internal struct LongIntPair
{
    #region Members

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly long position;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly int length;

    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a <see cref="LongIntPair"/>.
    /// </summary>
    public LongIntPair(long position, int length) {
        // Zero is accepted; only negative lengths throw.
        if (length < 0) {
            throw new ArgumentOutOfRangeException(StringTable.lha(873956281), string.Format(StringTable.lha(873956260), length));
        }
        this.position = position;
        this.length = length;
    }

    #endregion

    #region Properties

    public readonly long GetPosition() {
        return this.position;
    }

    public readonly int GetLength() {
        return this.length;
    }

    #endregion

    #region Methods

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly char[] separators = {' '};

    /// <summary>
    /// The text from CharClass.klk is split on spaces with empty tokens dropped, and it must give
    /// exactly two tokens, e.g. "1024  16" gives position 1024 and length 16. A wrong token count
    /// returns false without logging.
    /// </summary>
    public static bool TryParse(ILogWriter log, IByteStream2 stream, out LongIntPair result) {
        result = default(LongIntPair);
        var l = CharClass.klk(stream);
        var parts = l.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length != 2) {
            return false;
        }

        // Format or overflow errors from Parse and a negative length rejected by the constructor
        // all land in the catch, which logs the raw line and returns false with result left at
        // default.
        try {
            var position = Int64.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
            var length = Int32.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
            result = new LongIntPair(position, length);
            return true;
        }
        catch (Exception ex) {
            log.__ncc3529c71fbaf853e7ecad34(StringTable.lha(873956351) + l + StringTable.lha(873896836), ex);
            return false;
        }
    }

    public override string ToString()
    {
        return string.Format(StringTable.lha(873896162), this.GetPosition(), this.GetLength());
    }

    #endregion
}
