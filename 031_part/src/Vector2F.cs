using System;
using System.Diagnostics;

/// <summary>
/// Two-float value type whose equality compares components exactly, with no tolerance.
/// </summary>
internal struct Vector2F: IEquatable<Vector2F>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Single X;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Single Y;
    public Vector2F (Single a, Single b)
    {
        this.X = a;
        this.Y = b;
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly Vector2F Zero = new Vector2F(0, 0);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly Vector2F Default = Zero;
    /// <summary>
    /// Uses float ==, so 0f and -0f compare equal, and a NaN in either component makes the result
    /// false, even against itself.
    /// </summary>
    public Boolean Equals(Vector2F a) { return this.X == a.X && this.Y == a.Y; }
    public override Boolean Equals(Object a) 
    {
        if (ReferenceEquals(a, null))
            return false;
        // An exact type check makes a boxed value of any other type return false instead of
        // failing the cast below.
        if (a.GetType() != typeof(Vector2F))
            return false;
        return this.Equals((Vector2F)a);
    }
    /// <summary>
    /// Scaling X's hash by 397 before the XOR usually gives swapped vectors such as (1, 2) and (2,
    /// 1) different hashes, which a plain XOR would not.
    /// </summary>
    public override int GetHashCode() { return (this.X.GetHashCode() * 397) ^ this.Y.GetHashCode(); }
    public static Boolean operator == (Vector2F a, Vector2F b) { return a.Equals(b); }
    public static Boolean operator != (Vector2F a, Vector2F b) { return !a.Equals(b); }
    public override string ToString() { return string.Format(tf.jbz(1265113681),this.X,this.Y); }
}
