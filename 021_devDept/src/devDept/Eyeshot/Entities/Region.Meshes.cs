using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Region
    {
        /// <summary>
        /// A region bounded by a circle of the given radius, centred at the origin of the plane.
        /// </summary>
        public static Region CreateCircle(Plane plane, double radius)
        {
            return new Region(new Circle(plane, radius), plane);
        }

        /// <summary>
        /// The region extruded along a vector, as a mesh.
        /// </summary>
        public Mesh ExtrudeAsMesh(Vector3D amount, double tolerance, Mesh.natureType meshNature)
        {
            return ExtrudeAsBrep(amount, 0, tolerance)?.ConvertToMesh(tolerance, 0, meshNature, true);
        }

        /// <summary>
        /// The region extruded along a vector, as a solid.
        /// </summary>
        public Solid ExtrudeAsSolid(Vector3D amount, double tolerance)
        {
            return ExtrudeAsBrep(amount, 0, tolerance)?.ConvertToSolid(tolerance);
        }

        /// <summary>
        /// The region revolved about an axis, as a mesh with about the given number of slices along the turn.
        /// </summary>
        public Mesh RevolveAsMesh(double startAngle, double deltaAngle, Vector3D axis, Point3D center, int slices, double tolerance, Mesh.natureType meshNature)
        {
            Brep brep = RevolveAsBrep(startAngle, deltaAngle, axis, center, tolerance);
            return brep?.ConvertToMesh(tolerance, slices > 0 ? System.Math.Abs(deltaAngle) / slices : 0, meshNature, true);
        }

        /// <summary>
        /// The region swept along a rail, as a mesh.
        /// </summary>
        public Mesh SweepAsMesh(ICurve rail, double tolerance, sweepMethodType methodType, Mesh.natureType meshNature)
        {
            return SweepAsBrep(rail, tolerance, methodType)?.ConvertToMesh(tolerance, 0, meshNature, true);
        }

        /// <summary>
        /// The region swept along a rail, as meshes (one when merged: the sweep of a region is one piece).
        /// </summary>
        public Mesh[] SweepAsMesh(ICurve rail, double tolerance, bool merge, sweepMethodType methodType, Mesh.natureType meshNature)
        {
            Mesh mesh = SweepAsMesh(rail, tolerance, methodType, meshNature);
            return mesh == null ? null : new Mesh[] { mesh };
        }
    }
}
