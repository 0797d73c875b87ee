/*
 * Holds a 2D affine transform as six floats: a 2x2 linear part (M11, M12, M21, M22) plus a
 * translation row (M31, M32). Points are treated as row vectors, so `x' = x*M11 + y*M21 + M31`,
 * and `a * b` applies `a` first and then `b`. Most operations come in two forms: a ref/out static
 * that does the arithmetic, and a by-value overload or operator that forwards to it. Factory
 * methods build scale, rotation, translation and skew matrices, and combine them by
 * multiplication. Equality uses FloatMath tolerances rather than exact float comparison.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Sequential layout keeps the six floats in declared order, and the ColorValue2 pointer
/// conversions at the end of the struct depend on that order.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct Matrix3x2 {
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float M11;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float M12;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float M21;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float M22;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float M31;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float M32;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Matrix3x2 Identity = new Matrix3x2( 1f,  0f,  0f,  1f, 0f, 0f );
	/// <summary>
	/// Sets all six fields to a, translation included, so Matrix3x2(0) is the zero matrix and
	/// Matrix3x2(1) is not the identity.
	/// </summary>
	public Matrix3x2(float a) {
		M11 = M12 = M21 = M22 = M31 = M32 = a;
	}
	public Matrix3x2(float a, float b, float c, float d, float e, float f) {
		M11 = a;
		M12 = b;
		M21 = c;
		M22 = d;
		M31 = e;
		M32 = f;
	}
	/// <summary>
	/// Expects exactly six values in the same order ToArray writes them and the flat indexer reads
	/// them, so ToArray output round-trips through this constructor.
	/// </summary>
	public Matrix3x2(float[] a) {
		if (a == null)
			throw new System.ArgumentNullException( ResourceStrings.GetString( 984738867 ) );
		if (a.Length != 6)
			throw new System.ArgumentOutOfRangeException( ResourceStrings.GetString( 984738852 ), ResourceStrings.GetString( 984739033 ) );
		M11 = a[ 0 ];
		M12 = a[ 1 ];
		M21 = a[ 2 ];
		M22 = a[ 3 ];
		M31 = a[ 4 ];
		M32 = a[ 5 ];
	}
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float this[int a] {
		get {
			switch (a) {
				case 0: return M11;
				case 1: return M12;
				case 2: return M21;
				case 3: return M22;
				case 4: return M31;
				case 5: return M32;
				default: throw new ArgumentOutOfRangeException( ResourceStrings.GetString( 984739045 ), ResourceStrings.GetString( 984738974 ) );
			}
		}
		set {
			switch (a) {
				case 0:
					M11 = value;
					break;
				case 1:
					M12 = value;
					break;
				case 2:
					M21 = value;
					break;
				case 3:
					M22 = value;
					break;
				case 4:
					M31 = value;
					break;
				case 5:
					M32 = value;
					break;
				default:
					throw new ArgumentOutOfRangeException( ResourceStrings.GetString( 984738982 ), ResourceStrings.GetString( 984738974 ) );
			}
		}
	}
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float this[int a, int b] {
		get {
			if (a < 0 || 2 < a)
				throw new ArgumentOutOfRangeException( ResourceStrings.GetString( 984739163 ), ResourceStrings.GetString( 984739148 ) );
			if (b < 0 || 1 < b)
				throw new ArgumentOutOfRangeException( ResourceStrings.GetString( 984739084 ), ResourceStrings.GetString( 984739073 ) );
			return this[ a * 2 + b ];
		}
		set {
			if (a < 0 || 2 < a)
				throw new ArgumentOutOfRangeException( ResourceStrings.GetString( 984739265 ), ResourceStrings.GetString( 984739148 ) );
			if (b < 0 || 1 < b)
				throw new ArgumentOutOfRangeException( ResourceStrings.GetString( 984739322 ), ResourceStrings.GetString( 984739073 ) );
			this[ a * 2 + b ] = value;
		}
	}
	public RenderMode GetRow0() {
		return new RenderMode( M11, M12 );
	}
	public void SetRow0(RenderMode a) {
		M11 = a.X;
		M12 = a.Y;
	}
	public RenderMode GetRow1() {
		return new RenderMode( M21, M22 );
	}
	public void SetRow1(RenderMode a) {
		M21 = a.X;
		M22 = a.Y;
	}
	public RenderMode GetRow2() {
		return new RenderMode( M31, M32 );
	}
	public void SetRow2(RenderMode a) {
		M31 = a.X;
		M32 = a.Y;
	}
	/// <summary>
	/// Columns have three components, so the translation entry of that column comes back as Z.
	/// </summary>
	public Vector3 GetColumn0() {
		return new Vector3( M11, M21, M31 );
	}
	public void SetColumn0(Vector3 a) {
		M11 = a.X;
		M21 = a.Y;
		M31 = a.Z;
	}
	public Vector3 GetColumn1() {
		return new Vector3( M12, M22, M32 );
	}
	public void SetColumn1(Vector3 a) {
		M12 = a.X;
		M22 = a.Y;
		M32 = a.Z;
	}
	/// <summary>
	/// Reads the same two fields as GetRow2.
	/// </summary>
	public RenderMode GetTranslation() {
		return new RenderMode( M31, M32 );
	}
	public void SetTranslation(RenderMode a) {
		M31 = a.X;
		M32 = a.Y;
	}
	public RenderMode GetDiagonal() {
		return new RenderMode( M11, M22 );
	}
	public void SetDiagonal(RenderMode a) {
		M11 = a.X;
		M22 = a.Y;
	}
	public float[] ToArray() {
		return new[] {
			M11,
			M12,
			M21,
			M22,
			M31,
			M32
		};
	}
	public static void Add(ref Matrix3x2 a, ref Matrix3x2 b, out Matrix3x2 c) {
		c.M11 = a.M11 + b.M11;
		c.M12 = a.M12 + b.M12;
		c.M21 = a.M21 + b.M21;
		c.M22 = a.M22 + b.M22;
		c.M31 = a.M31 + b.M31;
		c.M32 = a.M32 + b.M32;
	}
	public static Matrix3x2 Add(Matrix3x2 a, Matrix3x2 b) {
		Add( ref a, ref b, out Matrix3x2 result );
		return result;
	}
	public static void Subtract(ref Matrix3x2 a, ref Matrix3x2 b, out Matrix3x2 c) {
		c.M11 = a.M11 - b.M11;
		c.M12 = a.M12 - b.M12;
		c.M21 = a.M21 - b.M21;
		c.M22 = a.M22 - b.M22;
		c.M31 = a.M31 - b.M31;
		c.M32 = a.M32 - b.M32;
	}
	public static Matrix3x2 Subtract(Matrix3x2 a, Matrix3x2 b) {
		Subtract( ref a, ref b, out Matrix3x2 result );
		return result;
	}
	public static void Multiply(ref Matrix3x2 a, float b, out Matrix3x2 c) {
		c.M11 = a.M11 * b;
		c.M12 = a.M12 * b;
		c.M21 = a.M21 * b;
		c.M22 = a.M22 * b;
		c.M31 = a.M31 * b;
		c.M32 = a.M32 * b;
	}
	public static Matrix3x2 Multiply(Matrix3x2 a, float b) {
		Multiply( ref a, b, out Matrix3x2 result );
		return result;
	}
	/// <summary>
	/// The 2x2 parts multiply normally, and a's translation is carried through b's linear part
	/// before b's translation is added. For example, with a translating by (1,0) and b scaling by
	/// 2, c.M31 = 1*2 + 0 + 0 = 2, so the origin moves to (1,0) and then to (2,0).
	/// </summary>
	public static void Multiply(ref Matrix3x2 a, ref Matrix3x2 b, out Matrix3x2 c) {
		c = default;
		c.M11 = a.M11 * b.M11 + a.M12 * b.M21;
		c.M12 = a.M11 * b.M12 + a.M12 * b.M22;
		c.M21 = a.M21 * b.M11 + a.M22 * b.M21;
		c.M22 = a.M21 * b.M12 + a.M22 * b.M22;
		c.M31 = a.M31 * b.M11 + a.M32 * b.M21 + b.M31;
		c.M32 = a.M31 * b.M12 + a.M32 * b.M22 + b.M32;
	}
	public static Matrix3x2 Multiply(Matrix3x2 a, Matrix3x2 b) {
		Multiply( ref a, ref b, out Matrix3x2 result );
		return result;
	}
	/// <summary>
	/// Computes the reciprocal once and multiplies by it; with b = 0, IEEE float rules give
	/// infinities or NaN instead of an exception.
	/// </summary>
	public static void Divide(ref Matrix3x2 a, float b, out Matrix3x2 c) {
		var inverse = 1f / b;
		c.M11 = a.M11 * inverse;
		c.M12 = a.M12 * inverse;
		c.M21 = a.M21 * inverse;
		c.M22 = a.M22 * inverse;
		c.M31 = a.M31 * inverse;
		c.M32 = a.M32 * inverse;
	}
	/// <summary>
	/// Divides element by element; this is not multiplication by b's inverse.
	/// </summary>
	public static void Divide(ref Matrix3x2 a, ref Matrix3x2 b, out Matrix3x2 c) {
		c.M11 = a.M11 / b.M11;
		c.M12 = a.M12 / b.M12;
		c.M21 = a.M21 / b.M21;
		c.M22 = a.M22 / b.M22;
		c.M31 = a.M31 / b.M31;
		c.M32 = a.M32 / b.M32;
	}
	public static void Negate(ref Matrix3x2 a, out Matrix3x2 b) {
		b.M11 = -a.M11;
		b.M12 = -a.M12;
		b.M21 = -a.M21;
		b.M22 = -a.M22;
		b.M31 = -a.M31;
		b.M32 = -a.M32;
	}
	public static Matrix3x2 Negate(Matrix3x2 a) {
		Negate( ref a, out Matrix3x2 result );
		return result;
	}
	public static void Lerp(ref Matrix3x2 a, ref Matrix3x2 b, float c, out Matrix3x2 d) {
		d.M11 = FloatMath.Lerp( a.M11, b.M11, c );
		d.M12 = FloatMath.Lerp( a.M12, b.M12, c );
		d.M21 = FloatMath.Lerp( a.M21, b.M21, c );
		d.M22 = FloatMath.Lerp( a.M22, b.M22, c );
		d.M31 = FloatMath.Lerp( a.M31, b.M31, c );
		d.M32 = FloatMath.Lerp( a.M32, b.M32, c );
	}
	public static Matrix3x2 Lerp(Matrix3x2 a, Matrix3x2 b, float c) {
		Lerp( ref a, ref b, c, out var result );
		return result;
	}
	/// <summary>
	/// Runs c through FloatMath.SmoothStep first, then does the same per-element Lerp.
	/// </summary>
	public static void LerpClamped(ref Matrix3x2 a, ref Matrix3x2 b, float c, out Matrix3x2 d) {
		Lerp( ref a, ref b, FloatMath.SmoothStep( c ), out d );
	}
	public static Matrix3x2 LerpClamped(Matrix3x2 a, Matrix3x2 b, float c) {
		LerpClamped( ref a, ref b, c, out var result );
		return result;
	}
	/// <summary>
	/// Builds a pure scale matrix from X and Y, with no rotation and no translation.
	/// </summary>
	public static void Create(ref RenderMode a, out Matrix3x2 b) {
		b = Identity;
		b.M11 = a.X;
		b.M22 = a.Y;
	}
	public static Matrix3x2 Create(RenderMode a) {
		Create( ref a, out Matrix3x2 result );
		return result;
	}
	public static void Create(float a, float b, out Matrix3x2 c) {
		c = Identity;
		c.M11 = a;
		c.M22 = b;
	}
	public static Matrix3x2 Create(float a, float b) {
		Create( a, b, out var result );
		return result;
	}
	public static void Create(float a, out Matrix3x2 b) {
		b = Identity;
		b.M11 = b.M22 = a;
	}
	public static Matrix3x2 Create(float a) {
		Create( a, out var result );
		return result;
	}
	/// <summary>
	/// Scales about point c instead of the origin: the translation c - scale*c keeps c fixed. For
	/// example, a = 2 and c.X = 3 give M31 = 3 - 6 = -3, so x = 3 maps to 3*2 - 3 = 3.
	/// </summary>
	public static Matrix3x2 Create(float a, float b, RenderMode c) {
		Matrix3x2 result;
		result.M11 = a;
		result.M12 = 0f;
		result.M21 = 0f;
		result.M22 = b;
		result.M31 = c.X - a * c.X;
		result.M32 = c.Y - b * c.Y;
		return result;
	}
	public static void Create(float a, float b, ref RenderMode c, out Matrix3x2 d) {
		Matrix3x2 result;
		result.M11 = a;
		result.M12 = 0f;
		result.M21 = 0f;
		result.M22 = b;
		result.M31 = c.X - a * c.X;
		result.M32 = c.Y - b * c.Y;
		d = result;
	}
	/// <summary>
	/// Uses only the 2x2 part; translation never affects invertibility.
	/// </summary>
	public float Determinant() {
		return M11 * M22 - M12 * M21;
	}
	/// <summary>
	/// The angle is in radians, as Math.Cos and Math.Sin expect. Under the row-vector convention, a
	/// = π/2 sends (1,0) to (cos, sin) = (0,1).
	/// </summary>
	public static void CreateRotation(float a, out Matrix3x2 b) {
		var cos = (float)Math.Cos( a );
		var sin = (float)Math.Sin( a );
		b = Identity;
		b.M11 = cos;
		b.M12 = sin;
		b.M21 = -sin;
		b.M22 = cos;
	}
	public static Matrix3x2 CreateRotation(float a) {
		CreateRotation( a, out var result );
		return result;
	}
	public static Matrix3x2 CreateRotation(float a, RenderMode b) {
		CreateRotation( a, b, out var result );
		return result;
	}
	/// <summary>
	/// Moves b to the origin, rotates, then moves it back, giving a rotation about point b.
	/// </summary>
	public static void CreateRotation(float a, RenderMode b, out Matrix3x2 c) {
		c = CreateTranslation( -b ) * CreateRotation( a ) * CreateTranslation( b );
	}
	/// <summary>
	/// Because products apply left to right, the result scales by (a,b) first, then rotates by c,
	/// then translates by (d,e).
	/// </summary>
	public static void CreateTransform(float a, float b, float c, float d, float e, out Matrix3x2 f) {
		f = Create( a, b ) * CreateRotation( c ) * CreateTranslation( d, e );
	}
	public static Matrix3x2 CreateTransform(float a, float b, float c, float d, float e) {
		CreateTransform( a, b, c, d, e, out var result );
		return result;
	}
	public static void CreateTranslation(ref RenderMode a, out Matrix3x2 b) {
		b = Identity;
		b.M31 = a.X;
		b.M32 = a.Y;
	}
	public static Matrix3x2 CreateTranslation(RenderMode a) {
		CreateTranslation( ref a, out var result );
		return result;
	}
	public static void CreateTranslation(float a, float b, out Matrix3x2 c) {
		c = Identity;
		c.M31 = a;
		c.M32 = b;
	}
	public static Matrix3x2 CreateTranslation(float a, float b) {
		CreateTranslation( a, b, out var result );
		return result;
	}
	/// <summary>
	/// Multiplies the point as a row vector (x, y, 1) by the matrix, so the translation row is
	/// always added.
	/// </summary>
	public static RenderMode TransformPoint(Matrix3x2 a, RenderMode b) {
		RenderMode result;
		result.X = b.X * a.M11 + b.Y * a.M21 + a.M31;
		result.Y = b.X * a.M12 + b.Y * a.M22 + a.M32;
		return result;
	}
	public static void TransformPoint(ref Matrix3x2 a, ref RenderMode b, out RenderMode c) {
		RenderMode result;
		result.X = b.X * a.M11 + b.Y * a.M21 + a.M31;
		result.Y = b.X * a.M12 + b.Y * a.M22 + a.M32;
		c = result;
	}
	/// <summary>
	/// Passing this as both input and output still works, because the static overload reads every
	/// field into its arguments before it assigns b.
	/// </summary>
	public void Invert() {
		Invert( ref this, out this );
	}
	public static Matrix3x2 Invert(Matrix3x2 a) {
		Invert( ref a, out Matrix3x2 result );
		return result;
	}
	/// <summary>
	/// A determinant FloatMath counts as near zero gives Identity instead of throwing. Otherwise
	/// the 2x2 part is inverted and the translation is mapped back through it. Example: scale (2,4)
	/// with translation (6,8) has det 8, giving M11 0.5, M22 0.25, M31 -3 and M32 -2, which sends
	/// (8,12) back to (1,1).
	/// </summary>
	public static void Invert(ref Matrix3x2 a, out Matrix3x2 b) {
		var determinant = a.Determinant();
		if (FloatMath.IsNearZero( determinant )) {
			b = Identity;
			return;
		}
		float inverse = 1f / determinant;
		var offsetX = a.M31;
		var offsetY = a.M32;
		b = new Matrix3x2( a.M22 * inverse, -a.M12 * inverse, -a.M21 * inverse, a.M11 * inverse, (a.M21 * offsetY - offsetX * a.M22) * inverse, (offsetX * a.M12 - a.M11 * offsetY) * inverse );
	}
	public static Matrix3x2 CreateSkew(float a, float b) {
		CreateSkew( a, b, out var result );
		return result;
	}
	/// <summary>
	/// Starts from Matrix4.Identity through the implicit conversion below, then stores the tangents
	/// of angles a and b in M12 and M21.
	/// </summary>
	public static void CreateSkew(float a, float b, out Matrix3x2 c) {
		c = (Matrix3x2)Matrix4.Identity;
		c.M12 = (float)Math.Tan( a );
		c.M21 = (float)Math.Tan( b );
	}
	public static Matrix3x2 operator +(Matrix3x2 a, Matrix3x2 b) {
		Add( ref a, ref b, out Matrix3x2 result );
		return result;
	}
	public static Matrix3x2 operator +(Matrix3x2 a) {
		return a;
	}
	public static Matrix3x2 operator -(Matrix3x2 a, Matrix3x2 b) {
		Subtract( ref a, ref b, out Matrix3x2 result );
		return result;
	}
	public static Matrix3x2 operator -(Matrix3x2 a) {
		Negate( ref a, out Matrix3x2 result );
		return result;
	}
	public static Matrix3x2 operator *(float a, Matrix3x2 b) {
		Multiply( ref b, a, out Matrix3x2 result );
		return result;
	}
	public static Matrix3x2 operator *(Matrix3x2 a, float b) {
		Multiply( ref a, b, out Matrix3x2 result );
		return result;
	}
	public static Matrix3x2 operator *(Matrix3x2 a, Matrix3x2 b) {
		Multiply( ref a, ref b, out Matrix3x2 result );
		return result;
	}
	public static Matrix3x2 operator /(Matrix3x2 a, float b) {
		Divide( ref a, b, out Matrix3x2 result );
		return result;
	}
	public static Matrix3x2 operator /(Matrix3x2 a, Matrix3x2 b) {
		Divide( ref a, ref b, out Matrix3x2 result );
		return result;
	}
	/// <summary>
	/// Equality is approximate, via IsEqualTo, so two matrices that differ only by float noise
	/// compare equal.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool operator ==(Matrix3x2 a, Matrix3x2 b) {
		return a.IsEqualTo( ref b );
	}
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool operator !=(Matrix3x2 a, Matrix3x2 b) {
		return !a.IsEqualTo( ref b );
	}
	/// <summary>
	/// The resource format string receives the six fields in storage order and is formatted with
	/// the current culture.
	/// </summary>
	public override string ToString() {
		return string.Format( System.Globalization.CultureInfo.CurrentCulture, ResourceStrings.GetString( 984739311 ), M11, M12, M21, M22,
			M31, M32 );
	}
	/// <summary>
	/// A null format string falls back to ToString; otherwise each element is formatted with a
	/// under the current culture.
	/// </summary>
	public string Format(string a) {
		if (a == null)
			return ToString();
		return string.Format( System.Globalization.CultureInfo.CurrentCulture, ResourceStrings.GetString( 984739311 ),
			M11.ToString( a, System.Globalization.CultureInfo.CurrentCulture ),
			M12.ToString( a, System.Globalization.CultureInfo.CurrentCulture ),
			M21.ToString( a, System.Globalization.CultureInfo.CurrentCulture ),
			M22.ToString( a, System.Globalization.CultureInfo.CurrentCulture ),
			M31.ToString( a, System.Globalization.CultureInfo.CurrentCulture ),
			M32.ToString( a, System.Globalization.CultureInfo.CurrentCulture ) );
	}
	public string Format(IFormatProvider a) {
		return string.Format( a, ResourceStrings.GetString( 984739311 ), M11.ToString( a ), M12.ToString( a ), M21.ToString( a ),
			M22.ToString( a ), M31.ToString( a ), M32.ToString( a ) );
	}
	/// <summary>
	/// A null format string falls back to Format(b), so only the provider applies.
	/// </summary>
	public string Format(string a, IFormatProvider b) {
		if (a == null)
			return Format( b );
		return string.Format( b, ResourceStrings.GetString( 984739311 ), M11.ToString( a, b ), M12.ToString( a, b ),
			M21.ToString( a, b ), M22.ToString( a, b ), M31.ToString( a, b ), M32.ToString( a, b ) );
	}
	/// <summary>
	/// Folds the six element hashes in storage order, multiplying by 397 and XOR-ing in the next
	/// one.
	/// </summary>
	public override int GetHashCode() {
		var hashCode = M11.GetHashCode();
		hashCode = hashCode * 397 ^ M12.GetHashCode();
		hashCode = hashCode * 397 ^ M21.GetHashCode();
		hashCode = hashCode * 397 ^ M22.GetHashCode();
		hashCode = hashCode * 397 ^ M31.GetHashCode();
		hashCode = hashCode * 397 ^ M32.GetHashCode();
		return hashCode;
	}
	public bool IsEqualTo(ref Matrix3x2 a) {
		return FloatMath.NearlyEquals( a.M11, M11 ) && FloatMath.NearlyEquals( a.M12, M12 ) && FloatMath.NearlyEquals( a.M21, M21 ) &&
		       FloatMath.NearlyEquals( a.M22, M22 ) && FloatMath.NearlyEquals( a.M31, M31 ) && FloatMath.NearlyEquals( a.M32, M32 );
	}
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool IsEqualTo(Matrix3x2 a) {
		return IsEqualTo( ref a );
	}
	/// <summary>
	/// Returns false for null or any other type; a boxed Matrix3x2 is unboxed and compared with the
	/// same tolerance as ==.
	/// </summary>
	public override bool Equals(object a) {
		if (!(a is Matrix3x2))
			return false;
		Matrix3x2 other = (Matrix3x2)a;
		return IsEqualTo( ref other );
	}
	public bool IsIdentity() {
		return IsEqualTo( Identity );
	}
	/// <summary>
	/// Keeps the upper-left 2x2 of the Matrix4 and takes its M41/M42 as the translation; all other
	/// Matrix4 elements are dropped.
	/// </summary>
	public static implicit operator Matrix3x2(Matrix4 a) {
		return new Matrix3x2 { M11 = a.M11, M12 = a.M12, M21 = a.M21, M22 = a.M22, M31 = a.M41, M32 = a.M42 };
	}
	/// <summary>
	/// Reinterprets the struct's memory as a ColorValue2 through a pointer cast, relying on the
	/// sequential float layout declared above.
	/// </summary>
	public static implicit operator ColorValue2(Matrix3x2 a) {
		unsafe {
			return *(ColorValue2*)&a;
		}
	}
	public static implicit operator Matrix3x2(ColorValue2 a) {
		unsafe {
			return *(Matrix3x2*)&a;
		}
	}
}
