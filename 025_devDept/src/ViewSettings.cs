/*
 * Plain data holder with start and end stores, a minimum/maximum X and Y extent, flags, an
 * appearance header and an owner.
 */
using devDept.Geometry;
using devDept.Graphics;

internal sealed class ViewSettings
{
    public Vec3Store Start;
    public Vec3Store End;
    public double XMin;
    public double YMin;
    public double XMax;
    public double YMax;
    public uint Flags;
    public NativeFileHeader Appearance;
    public SceneNode2 Owner;
}
