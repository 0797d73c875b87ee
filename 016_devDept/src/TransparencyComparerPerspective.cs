/*
 * An entity comparer for ordering by depth from a given point. Compare obtains a value for each
 * entity from Workspace.hmi, using the comparer's layer and material collections, and passes both
 * entities and both values to CompareByDepth for the final ordering.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class TransparencyComparerPerspective : EntityComparerBase
{
    public TransparencyComparerPerspective(Point3D point3D, LayerKeyedCollection layers, MaterialKeyedCollection materials) : base(point3D, layers, materials)
    {
    }

    public override int Compare(Entity ex, Entity ey)
    {
        var xMarkup = Workspace.hmi(ex, Layers, Materials, null);
        var yMarkup = Workspace.hmi(ey, Layers, Materials, null);

        return CompareByDepth(ex, ey, xMarkup, yMarkup);
    }
}
