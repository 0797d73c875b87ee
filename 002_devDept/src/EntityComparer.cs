/*
 * Orders two entities by resolving each one's display color through the layer collection, then
 * passing both entities and both colors to the base class's CompareByAlphaThenDistance, which
 * decides the result.
 */
using System.Drawing;
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;

internal sealed class EntityComparer: DistanceComparerBase
    {
    public EntityComparer(Point3D viewPoint, LayerKeyedCollection layers, MaterialKeyedCollection materials): base(viewPoint, layers, materials) { }

    public override int Compare(Entity x, Entity y)
        {
        Color colorX = devDept.Eyeshot.Environment.GetEntityColor(x, null, LayerCollection, null);
        Color colorY = devDept.Eyeshot.Environment.GetEntityColor(y, null, LayerCollection, null);

        return CompareByAlphaThenDistance(x, y, colorX, colorY);
        }
    }
