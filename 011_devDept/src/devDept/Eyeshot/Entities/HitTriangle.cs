using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Where a ray or segment meets a triangle of an entity tessellation: the point met and the
    /// indices that locate the triangle (triangle, face, shell or element, parametric surface).
    /// </summary>
    public class HitTriangle
    {
        /// <summary>
        /// Constructor requiring the point met and the indices of triangle, face, shell (or
        /// element) and, where there is one, parametric surface.
        /// </summary>
        public HitTriangle(Point3D intersectionPoint, int triangleIndex, int faceIndex, int shellOrElementIndex, int paramSurfaceIndex = -1)
        {
            IntersectionPoint = intersectionPoint;
            TriangleIndex = triangleIndex;
            FaceIndex = faceIndex;
            ShellOrElementIndex = shellOrElementIndex;
            ParamSurfaceIndex = paramSurfaceIndex;
        }

        /// <summary>The point where the triangle is met.</summary>
        public Point3D IntersectionPoint { get; set; }

        /// <summary>Index of the triangle in its tessellation.</summary>
        public int TriangleIndex { get; set; }

        /// <summary>Index of the face holding the triangle.</summary>
        public int FaceIndex { get; set; }

        /// <summary>Index of the shell or element holding the face, -1 for none.</summary>
        public int ShellOrElementIndex { get; set; }

        /// <summary>Index of the parametric surface holding the face, -1 for none.</summary>
        public int ParamSurfaceIndex { get; set; }
    }
}
