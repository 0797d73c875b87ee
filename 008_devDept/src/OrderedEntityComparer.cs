/// <summary>
/// Compares two entities through the base class's CompareByDepth. It first resolves each entity's
/// color via GetColor, using the Layers collection with a null block reference and a null document.
/// </summary>
internal sealed class OrderedEntityComparer : EntityComparerBase {
    public OrderedEntityComparer(devDept.Geometry.Point3D viewPoint, devDept.Eyeshot.LayerKeyedCollection layers, devDept.Eyeshot.MaterialKeyedCollection materials) : base(viewPoint, layers, materials) {
    }
    public override int Compare(devDept.Eyeshot.Entities.Entity a, devDept.Eyeshot.Entities.Entity b) {
        System.Drawing.Color colorA = a.GetColor((devDept.Eyeshot.Entities.BlockReference)null, Layers, (devDept.Eyeshot.Document)null);
        System.Drawing.Color colorB = b.GetColor((devDept.Eyeshot.Entities.BlockReference)null, Layers, (devDept.Eyeshot.Document)null);
        return CompareByDepth(a, b, colorA, colorB);
    }
}
