/*
 * Describes a viewport as an integer rectangle plus a depth range, and maps points between
 * normalized coordinates and viewport pixels. Project combines the world, view and projection
 * matrices, transforms a point, divides by w and scales the result into the rectangle. Unproject
 * runs the inverse pixel mapping before its matrix step. Equality compares the rectangle exactly
 * and the depths approximately. Three conversions reinterpret the struct's raw bytes, so field
 * order and packing are part of its contract.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Four ints and two floats with 4-byte packing make 24 bytes with no padding, which the pointer
/// conversions depend on.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct Viewport2 : IEquatable<Viewport2>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int X;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Y;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Width;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Height;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float MinDepth;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float MaxDepth;

    /// <summary>
    /// The depth range defaults to 0 to 1; the rectangle constructor uses the same default.
    /// </summary>
    public Viewport2(int x, int y, int width, int height)
    {
        X = x;
        Y = y;
        Width = width;
        Height = height;
        MinDepth = 0f;
        MaxDepth = 1f;
    }

    public Viewport2(int x, int y, int width, int height, float minDepth, float maxDepth)
    {
        X = x;
        Y = y;
        Width = width;
        Height = height;
        MinDepth = minDepth;
        MaxDepth = maxDepth;
    }

    public Viewport2(abc rectangle)
    {
        X = rectangle.jwz();
        Y = rectangle.jxb();
        Width = rectangle.jxd();
        Height = rectangle.jxf();
        MinDepth = 0f;
        MaxDepth = 1f;
    }

    public abc ToRectangle()
    {
        return new abc(X, Y, Width, Height);
    }

    /// <summary>
    /// Replaces the rectangle only; MinDepth and MaxDepth keep their values.
    /// </summary>
    public void SetRectangle(abc rectangle)
    {
        X = rectangle.jwz();
        Y = rectangle.jxb();
        Width = rectangle.jxd();
        Height = rectangle.jxf();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool ValueEquals(ref Viewport2 other)
    {
        if (X == other.X && Y == other.Y && Width == other.Width && Height == other.Height && MathHelpers.ApproximatelyEqual(MinDepth, other.MinDepth))
        {
            return MathHelpers.ApproximatelyEqual(MaxDepth, other.MaxDepth);
        }
        return false;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool Equals(Viewport2 other)
    {
        return ValueEquals(ref other);
    }

    public override bool Equals(object obj)
    {
        if (!(obj is Viewport2))
        {
            return false;
        }
        Viewport2 other = (Viewport2)obj;
        return ValueEquals(ref other);
    }

    public override int GetHashCode()
    {
        return ((((((X * 397) ^ Y) * 397 ^ Width) * 397 ^ Height) * 397 ^ MinDepth.GetHashCode()) * 397) ^ MaxDepth.GetHashCode();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator ==(Viewport2 left, Viewport2 right)
    {
        return left.ValueEquals(ref right);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator !=(Viewport2 left, Viewport2 right)
    {
        return !left.ValueEquals(ref right);
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.CurrentCulture, StringTable.lha(873908615), X, Y, Width, Height, MinDepth, MaxDepth);
    }

    public FloatVector3 Project(FloatVector3 source, Float2Block world, Float2Block view, Float2Block projection)
    {
        Float2Block matrix;
        // ajbs is applied twice, first to projection and view and then to that result and world.
        // This gives one matrix for the single transform in the ref overload.
        Float2Block.ajbs(ref projection, ref view, out matrix);
        Float2Block.ajbs(ref matrix, ref world, out matrix);
        FloatVector3 result;
        Project(ref source, ref matrix, out result);
        return result;
    }

    public void Project(ref FloatVector3 source, ref Float2Block matrix, out FloatVector3 result)
    {
        FloatVector3.aiwr(ref source, ref matrix, out result);
        // w is computed from the untransformed source and four matrix fields. When w is near one
        // the division is skipped, and the transformed result is kept as it is.
        float w = source.dje_zP8MFKSSY_ejd * matrix.dje_zVNNRJ2UW_ejd + source.dje_z39QLZFY4_ejd * matrix.dje_zYNMM4WGU_ejd + source.dje_zJM9UTCX6_ejd * matrix.dje_zEFGAABNW_ejd + matrix.dje_z7W9RXMEH_ejd;
        if (!MathHelpers.IsNearOne(w))
        {
            result /= w;
        }
        // Maps the range -1 to 1 onto pixels and flips the second axis. With X 0, Width 800, Y 0
        // and Height 600, a first component of 0 gives 400, and a second component of 0.5 gives
        // (-0.5 + 1) * 0.5 * 600 = 150. The third component is scaled into the range MinDepth to
        // MaxDepth.
        result.dje_zP8MFKSSY_ejd = (result.dje_zP8MFKSSY_ejd + 1f) * 0.5f * (float)Width + (float)X;
        result.dje_z39QLZFY4_ejd = (0f - result.dje_z39QLZFY4_ejd + 1f) * 0.5f * (float)Height + (float)Y;
        result.dje_zJM9UTCX6_ejd = result.dje_zJM9UTCX6_ejd * (MaxDepth - MinDepth) + MinDepth;
    }

    public FloatVector3 Unproject(FloatVector3 source, Float2Block world, Float2Block view, Float2Block projection)
    {
        Float2Block matrix;
        Float2Block.ajbs(ref projection, ref view, out matrix);
        Float2Block.ajbs(ref matrix, ref world, out matrix);
        Float2Block.ajbf(ref matrix, out matrix);
        FloatVector3 result;
        Unproject(ref source, ref matrix, out result);
        return result;
    }

    public void Unproject(ref FloatVector3 source, ref Float2Block matrix, out FloatVector3 result)
    {
        // Inverts the pixel mapping in Project, so a point at X + Width / 2 gives 0. A zero Width
        // or Height, or equal depths, divides by zero and produces infinity or NaN rather than an
        // exception.
        result.dje_zP8MFKSSY_ejd = (source.dje_zP8MFKSSY_ejd - (float)X) / (float)Width * 2f - 1f;
        result.dje_z39QLZFY4_ejd = 0f - ((source.dje_z39QLZFY4_ejd - (float)Y) / (float)Height * 2f - 1f);
        result.dje_zJM9UTCX6_ejd = (source.dje_zJM9UTCX6_ejd - MinDepth) / (MaxDepth - MinDepth);
        // w must be computed from the normalized values before the transform, because result is
        // both the input and the output of aiwr and is overwritten by it.
        float w = result.dje_zP8MFKSSY_ejd * matrix.dje_zVNNRJ2UW_ejd + result.dje_z39QLZFY4_ejd * matrix.dje_zYNMM4WGU_ejd + result.dje_zJM9UTCX6_ejd * matrix.dje_zEFGAABNW_ejd + matrix.dje_z7W9RXMEH_ejd;
        FloatVector3.aiwr(ref result, ref matrix, out result);
        if (!MathHelpers.IsNearOne(w))
        {
            result /= w;
        }
    }

    public float GetAspectRatio()
    {
        // A zero Height returns 0 instead of dividing; 1920 by 1080 gives about 1.778.
        if (Height != 0)
        {
            return (float)Width / (float)Height;
        }
        return 0f;
    }

    /// <summary>
    /// Reinterprets the raw bytes, so SharpDX.Mathematics.Interop.RawViewport must share this exact layout.
    /// </summary>
    public unsafe static implicit operator SharpDX.Mathematics.Interop.RawViewport(Viewport2 viewport)
    {
        return *(SharpDX.Mathematics.Interop.RawViewport*)(&viewport);
    }

    public unsafe static implicit operator AffineMatrix2(Viewport2 viewport)
    {
        // Applies the explicit conversion to bpf first, then reads that value's bytes as
        // AffineMatrix2, so bpf and AffineMatrix2 must share a layout.
        bpf record = (bpf)viewport;
        return *(AffineMatrix2*)(&record);
    }

    public unsafe static implicit operator Viewport2(SharpDX.Mathematics.Interop.RawViewport record)
    {
        // Reads the raw viewport's bytes as Viewport2, which relies on the same 24-byte layout
        // that the opposite conversion needs.
        return *(Viewport2*)(&record);
    }
}
