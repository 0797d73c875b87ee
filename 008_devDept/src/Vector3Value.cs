/// <summary>
/// Stores a three-component vector as HalfFloat values, with conversions to and from Vector3 and a
/// two-component RenderMode, and component-wise value equality. Converting from Vector3 narrows
/// each float to half precision, so a round trip can lose precision. The RenderMode conversions
/// either add a zero Z or drop Z.
/// </summary>
internal struct Vector3Value : System.IEquatable<Vector3Value> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public HalfFloat X;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public HalfFloat Y;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public HalfFloat Z;
    public Vector3Value(HalfFloat x, HalfFloat y, HalfFloat z) {
        X = x;
        Y = y;
        Z = z;
    }
    public Vector3Value(float x, float y, float z) {
        X = new HalfFloat(x);
        Y = new HalfFloat(y);
        Z = new HalfFloat(z);
    }
    /// <summary>
    /// The ushort arguments go to the HalfFloat ushort constructor, not through the float overload.
    /// </summary>
    public Vector3Value(ushort x, ushort y, ushort z) {
        X = new HalfFloat(x);
        Y = new HalfFloat(y);
        Z = new HalfFloat(z);
    }
    public Vector3Value(HalfFloat value) {
        X = value;
        Y = value;
        Z = value;
    }
    public static implicit operator Vector3Value(Vector3 vector) {
        return new Vector3Value(vector.X, vector.Y, vector.Z);
    }
    public static implicit operator Vector3(Vector3Value value) {
        return new Vector3((float)value.X, (float)value.Y, (float)value.Z);
    }
    public static explicit operator Vector3Value(RenderMode vector) {
        return new Vector3Value(vector.X, vector.Y, 0f);
    }
    public static explicit operator RenderMode(Vector3Value value) {
        return new RenderMode((float)value.X, (float)value.Y);
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static bool operator ==(Vector3Value left, Vector3Value right) {
        return AreEqual(ref left, ref right);
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static bool operator !=(Vector3Value left, Vector3Value right) {
        return !AreEqual(ref left, ref right);
    }
    public override int GetHashCode() {
        // Combines component hashes as (hash * 397) ^ next, since * binds tighter than ^. With
        // component hashes 1, 2 and 3 the steps give 397 ^ 2 = 399, then 399 * 397 = 158403, and
        // 158403 ^ 3 = 158400. Overflow wraps in the default unchecked context.
        int hash = X.GetHashCode();
        hash = hash * 397 ^ Y.GetHashCode();
        hash = hash * 397 ^ Z.GetHashCode();
        return hash;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static bool AreEqual(ref Vector3Value left, ref Vector3Value right) {
        // Uses the HalfFloat == operator on each component, so two values are equal only when all
        // three components match.
        return left.X == right.X && left.Y == right.Y && left.Z == right.Z;
    }
    public bool Equals(Vector3Value other) {
        return X == other.X && Y == other.Y && Z == other.Z;
    }
    public override bool Equals(object obj) {
        // Returns false for null or any other type, including a boxed Vector3.
        if (!(obj is Vector3Value)) {
            return false;
        }
        return Equals((Vector3Value)obj);
    }
}
