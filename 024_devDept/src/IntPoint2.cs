/// <summary>
/// A pair of ints with value equality: ==, != and both Equals overloads go through ValuesEqual, and
/// the hash is X * 397 XOR Y. The explicit conversion from Float4Block casts its X and Y to int,
/// and the implicit conversion to Float4Block passes both coordinates to its two-argument
/// constructor. The conversions to and from Alignment reinterpret the struct's memory as the other
/// type through pointers. So their result depends on how the two types are laid out, not on any
/// mapping between fields.
/// </summary>
internal struct IntPoint2 : System.IEquatable<IntPoint2>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int X;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Y;

    public IntPoint2(int a, int b)
    {
        X = a;
        Y = b;
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public static readonly IntPoint2 Zero = new IntPoint2(0, 0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public bool ValuesEqual(ref IntPoint2 a)
    {
        return a.X == X && a.Y == Y;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public bool Equals(
        IntPoint2
        a)
    {
        return ValuesEqual(ref a);
    }

    public override bool Equals(
        object a)
    {
        if (!(a is IntPoint2))
        {
            return false;
        }

        IntPoint2 b = (IntPoint2)a;
        return ValuesEqual(ref b);
    }

    public override int GetHashCode()
    {
        return X * 397 ^ Y;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static bool
        operator ==(
        IntPoint2
        a,
        IntPoint2
        b)
    {
        return a.ValuesEqual(ref b);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static bool
        operator !=(
        IntPoint2
        a,
        IntPoint2
        b)
    {
        return !a.ValuesEqual(ref b);
    }

    public override string ToString()
    {
        return string.Format(StringTable.GetString(873910696), X, Y);
    }

    public static
        explicit
        operator IntPoint2(
        Float4Block
        a)
    {
        return new IntPoint2((int)a.X, (int)a.Y);
    }

    public static implicit operator
        Float4Block(
        IntPoint2
        a)
    {
        return new Float4Block(a.X, a.Y);
    }

    public unsafe static implicit operator
        Alignment(
        IntPoint2
        a)
    {
        return *(Alignment*)&a;
    }

    public unsafe static implicit operator
        IntPoint2(
        Alignment
        a)
    {
        return *(IntPoint2*)&a;
    }
}
