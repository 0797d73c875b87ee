using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Region
    {
        /// <summary>
        /// The contours, outer boundary first (the same list as <see cref="ContourList"/>).
        /// </summary>
        public List<ICurve> CurveList
        {
            get { return ContourList; }
        }

        /// <summary>
        /// The outer contour and the holes, as the contours themselves.
        /// </summary>
        public void Compact(out ICurve outer, out IList<ICurve> inners)
        {
            outer = contourList[0];
            inners = contourList.Count > 1 ? contourList.GetRange(1, contourList.Count - 1) : null;
        }

        /// <summary>
        /// Tells if a point, projected on the region plane, lies within tol of a contour.
        /// </summary>
        public bool IsPointOnContour(Point3D point, double tol)
        {
            Point2D p = plane.Project(point);
            foreach (ICurve contour in contourList)
            {
                List<Point2D> polygon = Sample(contour);
                for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
                {
                    Point2D a = polygon[j], b = polygon[i];
                    double dx = b.X - a.X, dy = b.Y - a.Y, len2 = dx * dx + dy * dy;
                    double r = len2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len2));
                    double ex = a.X + r * dx - p.X, ey = a.Y + r * dy - p.Y;
                    if (ex * ex + ey * ey <= tol * tol)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The planar surface of the region: a bilinear patch on the region plane over the box of
        /// the contours, trimmed by them. Each trim is the contour piece in NURBS form mapped
        /// exactly (the map is affine) into the [0, 1] x [0, 1] parameter square, with the piece as
        /// its edge.
        /// </summary>
        public PlanarSurface ConvertToSurface()
        {
            UpdateBoundingBox();
            PlanarSurface surface = Surface.CreatePlanarSurface(plane, BoxMin, BoxMax);
            Point3D origin = surface.PointAt(0, 0);
            Vector3D alongU = new Vector3D(origin, surface.PointAt(1, 0)), alongV = new Vector3D(origin, surface.PointAt(0, 1));
            double lengthU2 = alongU * alongU, lengthV2 = alongV * alongV;

            List<ICurve> trims = new List<ICurve>(contourList.Count);
            foreach (ICurve contour in contourList)
            {
                List<ICurve> pieces = new List<ICurve>();
                foreach (ICurve piece in contour.GetIndividualCurves())
                {
                    Curve nurbs = piece.GetNurbsForm();
                    Point4D[] cps = new Point4D[nurbs.ControlPoints.Length];
                    for (int i = 0; i < cps.Length; i++)
                    {
                        Point4D cp = nurbs.ControlPoints[i];
                        Vector3D d = new Vector3D(origin, cp.Euclid);
                        cps[i] = new Point4D(d * alongU / lengthU2 * cp.W, d * alongV / lengthV2 * cp.W, 0, cp.W);
                    }
                    TrimCurve trim = new Curve(nurbs.Degree, (double[])nurbs.KnotVector.Clone(), cps).CreateTrimCurve((ICurve)((Entity)piece).Clone());
                    trim.OwnerSurface = surface;
                    pieces.Add(trim);
                }
                trims.Add(pieces.Count == 1 ? pieces[0] : new CompositeCurve(pieces));
            }
            surface.Trimming = new Region(trims, Plane.XY);
            return surface;
        }

        /// <summary>
        /// The solid of the region extruded along its plane normal by amount, with the sides drawn
        /// in by draftAngle (0 for straight sides).
        /// </summary>
        public Brep ExtrudeAsBrep(double amount, double draftAngle, double tolerance)
        {
            return ExtrudeAsBrep(plane.AxisZ * amount, draftAngle, tolerance);
        }

        /// <summary>
        /// The solid of the region extruded along its plane normal from distance.Low to
        /// distance.High, with the sides drawn in by draftAngle (0 for straight sides).
        /// </summary>
        public Brep ExtrudeAsBrep(Interval distance, double draftAngle, double tolerance)
        {
            Region start = (Region)Clone();
            start.TransformBy(new Translation(plane.AxisZ * distance.Low));
            return start.ExtrudeAsBrep(plane.AxisZ * distance.Length, draftAngle, tolerance);
        }

        /// <summary>
        /// The solid of the region extruded along direction. With a draft angle the far cap holds
        /// the contours offset towards the material by |direction| tan(draftAngle), and the sides
        /// are ruled between the two caps.
        /// </summary>
        public Brep ExtrudeAsBrep(Vector3D direction, double draftAngle, double tolerance)
        {
            if (draftAngle == 0)
                return Brep.ExtrudeRegion(this, direction, true, true, tolerance);

            double inset = direction.Length * Math.Tan(draftAngle);
            List<ICurve> bottom = new List<ICurve>(contourList.Count), top = new List<ICurve>(contourList.Count);
            foreach (ICurve contour in contourList)
            {
                Curve nurbs = contour.GetNurbsForm();
                ICurve[] offset = nurbs.Offset(inset, plane.AxisZ);
                // The offset side is the one inside the material of the region.
                if (offset == null || offset.Length == 0 || !IsPointInside(offset[0].PointAt(offset[0].Domain.Mid)))
                    offset = nurbs.Offset(-inset, plane.AxisZ);
                ICurve moved = offset.Length == 1 ? offset[0] : new CompositeCurve(offset).GetNurbsForm();
                ((Entity)moved).TransformBy(new Translation(direction));
                bottom.Add(nurbs);
                top.Add(moved);
            }
            Plane topPlane = (Plane)plane.Clone();
            topPlane.TransformBy(new Translation(direction));
            return Brep.Ruled(new Region(bottom, plane).ConvertToSurface(), new Region(top, topPlane).ConvertToSurface(), tolerance);
        }

        /// <summary>
        /// The solid of the region revolved by deltaAngle from startAngle about axis through center.
        /// </summary>
        public Brep RevolveAsBrep(double startAngle, double deltaAngle, Vector3D axis, Point3D center, double tolerance)
        {
            return Brep.Revolve(this, startAngle, deltaAngle, axis, center, tolerance);
        }

        /// <summary>
        /// The solid of the region revolved over an interval of angles about axis through center.
        /// </summary>
        public Brep RevolveAsBrep(Interval angle, Vector3D axis, Point3D center, double tolerance)
        {
            return Brep.Revolve(this, angle, axis, center, tolerance);
        }

        /// <summary>
        /// The solid of the region swept along rail, the pieces of a tangent-continuous rail merged.
        /// </summary>
        public Brep SweepAsBrep(ICurve rail, double tolerance, sweepMethodType method)
        {
            Brep[] pieces = Brep.SweepRegion(rail, this, tolerance, true, method);
            return pieces != null && pieces.Length > 0 ? pieces[0] : null;
        }
    }
}
