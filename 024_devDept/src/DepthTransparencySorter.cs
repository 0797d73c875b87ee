/*
 * Entity comparer that first asks the workspace whether each entity is transparent, using this
 * sorter's layers and materials. It then leaves the ordering to the base class's CompareByDepth.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class DepthTransparencySorter : EntityComparerBase
{
    public DepthTransparencySorter(Point3D viewPoint, LayerKeyedCollection layerCollection, MaterialKeyedCollection materialCollection)
        : base(viewPoint, layerCollection, materialCollection)
    {
    }

    public override int Compare(Entity first, Entity second)
    {
        bool firstTransparent = devDept.Eyeshot.Control.Workspace.IsEntityTransparent(first, null, Layers, Materials, null);
        bool secondTransparent = devDept.Eyeshot.Control.Workspace.IsEntityTransparent(second, null, Layers, Materials, null);
        // Both transparency flags are passed in, so the base decides how transparency and depth
        // combine.
        return CompareByDepth(first, second, firstTransparent, secondTransparent);
    }
}
