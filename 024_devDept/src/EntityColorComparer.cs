using System.Drawing;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

#region EntityColorComparer

/// <summary>
/// Compares entities by the color they are drawn with on the active layers.
/// </summary>
/// <param name="viewPos"> camera position </param>
/// <param name="layers"> this.Layers </param>
/// <param name="materials"> this.Materials </param>
internal sealed class EntityColorComparer : EntityComparerBase
{
    /// <summary>
    /// Sorting only needs the camera position, layers and materials, which the base comparer keeps.
    /// </summary>
    public EntityColorComparer(Point3D viewPos, LayerKeyedCollection layers, MaterialKeyedCollection materials) : base(viewPos, layers, materials) { }

    public override int Compare(Entity x, Entity y)
    {
        // Colors are resolved through the layers alone, so an entity that takes its color from its
        // layer sorts by that layer's color.
        Color xColor = x.GetColor(null, Layers, null);
        Color yColor = y.GetColor(null, Layers, null);

        // The base comparer decides the order from the two colors.
        return CompareByDepth(x, y, xColor, yColor);
    }
}

#endregion
