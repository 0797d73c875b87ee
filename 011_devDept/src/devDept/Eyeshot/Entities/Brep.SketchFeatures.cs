using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep
    {
        public bool ExtrudeIntersect(devDept.Geometry.ConstraintSolver.Sketch sketch, double amount)
        {
            // All regions of the sketch are extruded and merged into a single tool, so the solid
            // is intersected by one boolean operation.
            Brep tool = CombineSolids(sketch.ConvertToRegions(true).Select(r => r.ExtrudeAsBrep(amount, 0d, mergeTolerance)).ToArray(), mergeTolerance, false);
            return ReplaceByIntersection(tool);
        }

        public bool ExtrudeIntersect(devDept.Geometry.ConstraintSolver.Sketch sketch, double amount, double angleInRadians)
        {
            Brep tool = CombineSolids(sketch.ConvertToRegions(true).Select(r => r.ExtrudeAsBrep(r.Plane.AxisZ * amount, angleInRadians, mergeTolerance)).ToArray(), mergeTolerance, false);
            return ReplaceByIntersection(tool);
        }

        public bool ExtrudeIntersect(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval amount)
        {
            Brep tool = CombineSolids(sketch.ConvertToRegions(true).Select(r => r.ExtrudeAsBrep(amount, 0d, mergeTolerance)).ToArray(), mergeTolerance, false);
            return ReplaceByIntersection(tool);
        }

        /// <summary>
        /// Removes the regions of the sketch revolved by angle around the axis, starting at angle zero.
        /// </summary>
        public bool RevolveRemove(devDept.Geometry.ConstraintSolver.Sketch sketch, double angle, Vector3D axis, Point3D center)
        {
            return RevolveRemove(sketch, 0, angle, axis, center);
        }

        // On success the first intersection body replaces this solid's topology and a regeneration
        // is flagged; when the operation gives null the solid is left unchanged.
        private bool ReplaceByIntersection(Brep tool)
        {
            Brep[] result = Intersection(this, tool);
            if (result != null)
            {
                SetTopology(result[0]._vertices, result[0].edgeItems, result[0].faceArray, result[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }
    }
}
