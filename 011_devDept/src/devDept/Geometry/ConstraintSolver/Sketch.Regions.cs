using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry.ConstraintSolver
{
    public sealed partial class Sketch
    {
        /// <summary>
        /// The regions closed by the curves of the sketch on its plane (points left out), or null when there are none.
        /// </summary>
        /// <param name="skipConstruction">When true, construction curves are left out of the contours.</param>
        /// <param name="deviation">The chordal error the contours are tessellated with.</param>
        public Region[] ConvertToRegions(bool skipConstruction, double deviation = 1e-3)
        {
            List<ICurve> contours = Entities.Where(c => !(c is SketchPoint) && !(skipConstruction && c.Construction)).Select(c => c.ToEyeshotCurve()).Where(c => c != null).ToList();
            if (contours.Count == 0)
                return null;
            return UtilityEx.DetectRegionsFromContours(contours, deviation, WorkPlane);
        }
    }
}
