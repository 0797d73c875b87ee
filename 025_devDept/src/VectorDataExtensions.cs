/*
 * Holds a scene-state record (anchor kind, X and Y offsets, a byte buffer) and extension methods
 * that shift a vector by an offset and copy four components into a point.
 */
using System;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;

internal sealed class SceneState
{
    public IntersectionKind2 Anchor;

    public double OffsetX;

    public double OffsetY;

    public ByteBuffer2 Buffer = new ByteBuffer2(2);
}

internal static class VectorDataExtensions
{
    public static void Translate(this Vector3D a, in Offset3D b)
    {
        a.X += b.X;
        a.Y += b.Y;
        a.Z += b.Z;
    }

    public static void SetPoint(this Point4D a, in Vector4Data b)
    {
        a.X = b.X;
        a.Y = b.Y;
        a.Z = b.Z;
        a.W = b.W;
    }
}
