using System;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Curve
    {
        // The solids of a curve are its boundary representations, tessellated. A closed curve
        // gives a closed volume (capped), an open one a sheet.

        /// <summary>The extrusion of the curve along amount, as a solid.</summary>
        private Solid ExtrudeToSolid(Vector3D amount, double tolerance)
        {
            return Brep.ExtrudeCurves(this, null, amount, IsClosed, false, tolerance)?.ConvertToSolid();
        }

        /// <summary>
        /// The revolution of the curve about the axis, as a solid with about the given number of
        /// slices along the sweep.
        /// </summary>
        private Solid RevolveToSolid(double startAngle, double deltaAngle, Vector3D axis, Point3D center, int slices, double tolerance)
        {
            Brep brep = Brep.RevolveCurves(this, null, startAngle, deltaAngle, axis, center, IsClosed, tolerance);
            return brep?.ConvertToSolid(0, slices > 0 ? Math.Abs(deltaAngle) / slices : 0);
        }

        /// <summary>The surfaces of the sweep of the curve along the rail.</summary>
        private Surface[] SweepToSurfaces(ICurve rail, double tolerance, sweepMethodType methodType)
        {
            Brep[] breps = Brep.SweepCurves(rail, this, null, tolerance, false, true, methodType);
            return breps?.SelectMany(b => b.ConvertToSurfaces()).ToArray();
        }

        /// <summary>The sweep of the curve along the rail, as solids (one when merged).</summary>
        private Solid[] SweepToSolids(ICurve rail, double tolerance, bool merge, sweepMethodType methodType)
        {
            Brep[] breps = Brep.SweepCurves(rail, this, null, tolerance, IsClosed, merge, methodType);
            return breps?.Select(b => b.ConvertToSolid()).ToArray();
        }
    }
}
