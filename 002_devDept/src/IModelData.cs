/*
 * Model contract that exposes bodies, items, surfaces, curves and points, plus refreshing and
 * attaching to a ConversionContext.
 */
using System.Collections.Generic;

internal interface IModelData
{
    ICollection<ShapeElement> GetBodies();
    IEnumerable<ModelItem> GetItems();
    ICollection<TreeOwner2> GetSurfaces();
    ICollection<TreeNode> GetCurves();
    IList<Point2D2> GetPoints();
    EntityDefinition GetInfo();
    void Refresh();
    void Attach(ConversionContext context);
}
