/*
 * Stores a pair of 64-bit integers and compares pairs by value; two pairs are equal only when both
 * components match.
 */
using System.Diagnostics;

internal struct LongPair
    {
        /// <summary>
        /// Hidden from debugger variable windows, as is Y.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public long X;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public long Y;

    public LongPair(long x, long y)
        {
            X = x;
            Y = y;
        }

    /// <summary>
    /// The casts truncate toward zero, so (2.9, -2.9) becomes (2, -2).
    /// </summary>
    public LongPair(double x, double y): this((long)x, (long)y) { }
    public LongPair(LongPair other): this(other.X, other.Y) { }

    public static bool operator == (LongPair left, LongPair right) => left.X == right.X && left.Y == right.Y;
    public static bool operator != (LongPair left, LongPair right) => left.X != right.X || left.Y != right.Y;

    public override bool Equals(object obj)
        {
            if (obj is null)
                return false;

            // Only another LongPair can be equal; an object of any other type returns false.
            if (obj is LongPair other)
                return X == other.X && Y == other.Y;

            return false;
        }

        // override object.GetHashCode
        public override int GetHashCode() => base.GetHashCode();
    }
