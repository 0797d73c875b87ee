using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A parametric curve: lines, arcs, circles, polylines, composite curves and NURBS curves.
    /// The parameter runs over <see cref="Domain"/>; its meaning (length, angle, knot value)
    /// belongs to each curve type.
    /// </summary>
    public interface ICurve
    {
        /// <summary>The point at the start of the domain.</summary>
        Point3D StartPoint { get; }

        /// <summary>The point at the end of the domain.</summary>
        Point3D EndPoint { get; }

        /// <summary>The unit tangent at the start point.</summary>
        Vector3D StartTangent { get; }

        /// <summary>The unit tangent at the end point.</summary>
        Vector3D EndTangent { get; }

        /// <summary>The parameter range of the curve.</summary>
        Interval Domain { get; }

        /// <summary>True when the end point comes back to the start point.</summary>
        bool IsClosed { get; }

        /// <summary>True when the curve has shrunk to a single point.</summary>
        bool IsPoint { get; }

        /// <summary>Index of the edge this curve stands for in a solid, -1 when it stands for none.</summary>
        int EdgeIndex { get; set; }

        /// <summary>True when the curve was made by the intersection of a boolean operation.</summary>
        bool FromBooleanIntersection { get; set; }

        /// <summary>The length of the curve.</summary>
        double Length();

        /// <summary>The point at parameter t.</summary>
        Point3D PointAt(double t);

        /// <summary>The unit tangent at parameter t.</summary>
        Vector3D TangentAt(double t);

        /// <summary>Reverses the direction of the curve; the domain stays the same.</summary>
        void Reverse();

        /// <summary>Finds the parameter of the curve point closest to the given point.</summary>
        void ClosestPointTo(Point3D point, out double t);

        /// <summary>
        /// Projects a point on the curve. Returns false when the closest point is not a
        /// perpendicular foot inside the domain.
        /// </summary>
        bool Project(Point3D point, out double t);

        /// <summary>The part of the curve between two parameters; false if they don't make one.</summary>
        bool SubCurve(double t0, double t1, out ICurve sub);

        /// <summary>
        /// Trims the curve at a parameter, keeping the part before it (or after it when flipSide
        /// is true). Returns false if the parameter is outside the domain.
        /// </summary>
        bool TrimAt(double t, bool flipSide);

        /// <summary>
        /// Trims the curve at the point of it closest to the given point, keeping the part before
        /// it (or after it when flipSide is true).
        /// </summary>
        bool TrimBy(Point3D limit, bool flipSide);

        /// <summary>The parameter at the given arc length from the start; false when outside the curve.</summary>
        bool GetParamFromLength(double length, out double t);

        /// <summary>Like <see cref="GetParamFromLength(double, out double)"/>, with the curve length given.</summary>
        bool GetParamFromLength(double length, double curveLength, out double t);

        /// <summary>Tells if the curve lies in a plane and gives that plane.</summary>
        bool IsPlanar(double tol, out Plane plane);

        /// <summary>Tells if every point of the curve is within tol of the plane.</summary>
        bool IsInPlane(Plane plane, double tol);

        /// <summary>
        /// Tells if the curve is a straight segment within tol and gives the segment from its
        /// start to its end.
        /// </summary>
        bool IsLinear(double tol, out Segment3D line);

        /// <summary>
        /// Splits the curve at the point of it closest to the given point. Returns false when
        /// that point is an end, so that one side would be empty.
        /// </summary>
        bool SplitBy(Point3D point, out ICurve lower, out ICurve upper);

        /// <summary>The simple curves this curve is made of (itself for a simple curve).</summary>
        ICurve[] GetIndividualCurves();

        /// <summary>Makes a copy of the curve.</summary>
        object Clone();
    }
}
