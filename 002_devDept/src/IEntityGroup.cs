/*
 * Group contract that returns Lists of entities, child groups, layers and tags. It has get and set
 * pairs for visibility and locking, and two Insert overloads that place entities at an index.
 */
using System.Collections.Generic;

internal interface IEntityGroup
{
    List<ShapeElement> GetEntities();
    List<IVertexCounts> GetChildGroups();
    List<Point2D2> GetLayers();
    List<PointEntry> GetTags();
    bool IsVisible();
    void SetVisible(bool visible);
    bool IsLocked();
    void SetLocked(bool locked);
    void Insert(IEnumerable<ShapeElement> entities, int index, bool first, bool second);
    void Insert(IEnumerable<ShapeElement> entities, int index, Point2D2 point);
    EntityDefinition GetDefinition();
}
