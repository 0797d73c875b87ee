/// <summary>
/// Compares two entities for sorting by computing a flag for each with Environment.afgr and passing
/// both entities and flags to the base class's CompareByFlagThenDistance.
/// </summary>
internal sealed class DepthEntityComparer : DistanceComparerBase
{
    public DepthEntityComparer(devDept.Geometry.Point3D viewPoint, devDept.Eyeshot.LayerKeyedCollection layers, devDept.Eyeshot.MaterialKeyedCollection materials) : base(viewPoint, layers, materials)
    {
    }
    public override int Compare(devDept.Eyeshot.Entities.Entity first, devDept.Eyeshot.Entities.Entity second)
    {
        // Both calls pass the same layer and material collections, so the two flags are computed
        // alike.
        bool firstFlag = devDept.Eyeshot.Environment.afgr(first, null, LayerCollection, MaterialCollection, null);
        bool secondFlag = devDept.Eyeshot.Environment.afgr(second, null, LayerCollection, MaterialCollection, null);
        return CompareByFlagThenDistance(first, second, firstFlag, secondFlag);
    }
}
