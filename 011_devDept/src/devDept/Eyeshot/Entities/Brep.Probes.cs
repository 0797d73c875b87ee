using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep
    {
        /// <summary>
        /// Finds the curves of a loop that stand for the same edge as TargetCurve (a seam edge is
        /// run twice by the loop of its face).
        /// </summary>
        private sealed class EdgeCurveProbe
        {
            public ICurve TargetCurve;

            public bool MatchesEdgeIndex(ICurve curve)
            {
                return curve.EdgeIndex == TargetCurve.EdgeIndex;
            }
        }

        /// <summary>
        /// The unit normal of a NURBS face at a point of it, evaluated through the plain surface
        /// copy of the face; dirU and dirV are the first derivatives there.
        /// </summary>
        private static Vector3D NormalOnNurbsCopy(Point3D point, Surface nurbsSurface, out Vector3D dirU, out Vector3D dirV)
        {
            nurbsSurface.Project(point, Utility.alsm, false, out double u, out double v);
            Vector3D[,] ders = nurbsSurface.Evaluate(u, v, 1);
            dirU = ders[1, 0];
            dirV = ders[0, 1];
            Vector3D normal = Vector3D.Cross(dirU, dirV);
            normal.Normalize();
            return normal;
        }
    }

    /// <summary>Where a seed point of a surface intersection lies with respect to the face it is on.</summary>
    public enum PointClassification
    {
        Inside,
        OnBoundary,
        Outside
    }
}
