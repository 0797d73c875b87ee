// Stand-in for the xBIM Xbim.Presentation namespace: the WPF mesh of one entity, built from the triangles in its model's geometry store (needs WPF's PresentationCore).
using System.Windows.Media.Media3D;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Ifc;

namespace Xbim.Presentation
{
    public class WpfMeshGeometry3D
    {
        public MeshGeometry3D Mesh { get; } = new MeshGeometry3D();

        /// <summary>
        /// The entity's triangles moved by the transform, each vertex with its triangle's normal. An
        /// entity without triangles gives an empty mesh. The material is not kept.
        /// </summary>
        public static WpfMeshGeometry3D GetGeometry(IPersistEntity entity, XbimMatrix3D transform, Material material)
        {
            var geometry = new WpfMeshGeometry3D();
            if (((IfcStore)entity.Model).GeometryStore.Triangles.TryGetValue(entity.EntityLabel, out var triangles))
            {
                for (var i = 0; i + 2 < triangles.Count; i += 3)
                {
                    var a = transform.Transform(triangles[i]);
                    var b = transform.Transform(triangles[i + 1]);
                    var c = transform.Transform(triangles[i + 2]);
                    var normal = XbimVector3D.CrossProduct(b - a, c - a).Normalized();
                    foreach (var p in new[] { a, b, c })
                    {
                        geometry.Mesh.TriangleIndices.Add(geometry.Mesh.Positions.Count);
                        geometry.Mesh.Positions.Add(new Point3D(p.X, p.Y, p.Z));
                        geometry.Mesh.Normals.Add(new Vector3D(normal.X, normal.Y, normal.Z));
                    }
                }
            }
            return geometry;
        }
    }
}
