// Stand-in for the xBIM Xbim.ModelGeometry.Scene namespace: no geometry engine; the context meshes only items that are already faces (faceted breps and triangulated face sets).
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;

namespace Xbim.ModelGeometry.Scene
{
    public class Xbim3DModelContext
    {
        private readonly IfcStore model;

        public Xbim3DModelContext(IModel model)
        {
            this.model = (IfcStore)model;
        }

        /// <summary>
        /// Fills the model's geometry store with each product's triangles in world coordinates.
        /// Swept, boolean and mapped items need a geometry engine and give no triangles here, and
        /// world coordinates are not moved towards the origin.
        /// </summary>
        public bool CreateContext(ReportProgressDelegate progDelegate = null, bool adjustWcs = true)
        {
            foreach (var product in model.Instances.OfType<IIfcProduct>())
            {
                var triangles = new List<XbimVector3D>();
                var placement = Placement(product.ObjectPlacement as IIfcLocalPlacement);
                var items = product.Representation?.Representations.SelectMany(r => r.Items) ?? Enumerable.Empty<IIfcRepresentationItem>();
                foreach (var item in items)
                {
                    triangles.AddRange(Triangles(item).Select(placement.Transform));
                }
                if (triangles.Count > 0)
                {
                    model.GeometryStore.Triangles[product.EntityLabel] = triangles;
                }
            }
            return true;
        }

        private static IEnumerable<XbimVector3D> Triangles(IIfcRepresentationItem item)
        {
            if (item is IIfcFacetedBrep brep && brep.Outer != null)
            {
                foreach (var face in brep.Outer.CfsFaces)
                {
                    var bound = face.Bounds.OfType<IIfcFaceOuterBound>().FirstOrDefault() ?? face.Bounds.FirstOrDefault();
                    var points = (bound?.Bound as IIfcPolyLoop)?.Polygon.Select(Point).ToList() ?? new List<XbimVector3D>();
                    if (bound != null && !bound.Orientation)
                    {
                        points.Reverse();
                    }
                    for (var i = 1; i + 1 < points.Count; i++)
                    {
                        yield return points[0];
                        yield return points[i];
                        yield return points[i + 1];
                    }
                }
            }
            else if (item is IIfcTriangulatedFaceSet faceSet && faceSet.Coordinates != null)
            {
                var coordinates = faceSet.Coordinates.CoordList;
                foreach (var triangle in faceSet.CoordIndex)
                {
                    foreach (var index in triangle)
                    {
                        var c = coordinates[(int)index - 1];
                        yield return new XbimVector3D(c[0], c[1], c[2]);
                    }
                }
            }
        }

        private static XbimVector3D Point(IIfcCartesianPoint point)
        {
            return new XbimVector3D(point.X, point.Y, point.Coordinates.Count > 2 ? point.Z : 0);
        }

        /// <summary>The placement relative to the world: its own axes followed by those of its parents.</summary>
        private static XbimMatrix3D Placement(IIfcLocalPlacement placement)
        {
            if (placement == null)
            {
                return XbimMatrix3D.Identity;
            }
            var local = XbimMatrix3D.Identity;
            if (placement.RelativePlacement is IIfcAxis2Placement3D axes)
            {
                var z = axes.Axis == null ? new XbimVector3D(0, 0, 1) : new XbimVector3D(axes.Axis.X, axes.Axis.Y, axes.Axis.Z).Normalized();
                var x = axes.RefDirection == null ? new XbimVector3D(1, 0, 0) : new XbimVector3D(axes.RefDirection.X, axes.RefDirection.Y, axes.RefDirection.Z);
                var y = XbimVector3D.CrossProduct(z, x).Normalized();
                x = XbimVector3D.CrossProduct(y, z);
                var o = axes.Location == null ? new XbimVector3D(0, 0, 0) : Point(axes.Location);
                local = new XbimMatrix3D(x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, o.X, o.Y, o.Z, 1);
            }
            return XbimMatrix3D.Multiply(local, Placement(placement.PlacementRelTo as IIfcLocalPlacement));
        }
    }

    /// <summary>The models whose positions are taken together; the stand-in only keeps the list.</summary>
    public class XbimModelPositioningCollection
    {
        private readonly List<IModel> models = new List<IModel>();

        public void AddModel(IModel model)
        {
            models.Add(model);
        }
    }
}
