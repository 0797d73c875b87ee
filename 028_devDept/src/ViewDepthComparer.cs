/*
 * Orders two entities by resolving each one's color through the layer collection, then handing
 * both entities and both colors to the inherited CompareByDepth, whose result is returned
 * unchanged.
 */
using System.Drawing;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class ViewDepthComparer : EntityComparerBase
{
    public ViewDepthComparer(Point3D viewPoint, LayerKeyedCollection layers, MaterialKeyedCollection materials) : base(viewPoint, layers, materials)
    {
    }

    /// <summary>
    /// Colors are looked up afresh on every comparison, so layer changes made between sorts are
    /// picked up.
    /// </summary>
    public override int Compare(Entity first, Entity second)
    {
        Color firstColor = devDept.Eyeshot.Environment.GetEntityColor(first, null, Layers, null);
        Color secondColor = devDept.Eyeshot.Environment.GetEntityColor(second, null, Layers, null);
        return CompareByDepth(first, second, firstColor, secondColor);
    }
}
