namespace devDept.Geometry.ConstraintSolver
{
    public sealed partial class Sketch
    {
        /// <summary>An arc of the given ellipse: same centre, radii and axes.</summary>
        public SketchEllipticalArc AddEllipticalArc(SketchEllipse ellipse, Point2D start, Point2D end)
        {
            return CopyShape(new SketchEllipticalArc(this, ellipse.Center, start, end), ellipse);
        }

        public SketchEllipticalArc AddEllipticalArc(SketchEllipse ellipse, SketchPoint start, Point2D end)
        {
            return CopyShape(new SketchEllipticalArc(this, ellipse.Center, start, end), ellipse);
        }

        public SketchEllipticalArc AddEllipticalArc(SketchEllipse ellipse, Point2D start, Point2D end, SketchPoint center)
        {
            return CopyShape(new SketchEllipticalArc(this, center, start, end), ellipse);
        }

        /// <summary>An elliptical arc about center with the given radii along axisX and axisY (plane directions).</summary>
        public SketchEllipticalArc AddEllipticalArc(Point2D center, Point2D start, Point2D end, double radiusX, double radiusY, Point2D axisX, Point2D axisY)
        {
            SketchEllipticalArc arc = new SketchEllipticalArc(this, NewPoint(center), start, end);
            arc.RadiusX = radiusX;
            arc.RadiusY = radiusY;
            arc.basis.Ex = new ExpBasis2d.ParamVector(axisX.X, axisX.Y);
            arc.basis.Ey = new ExpBasis2d.ParamVector(axisY.X, axisY.Y);
            return arc;
        }

        static SketchEllipticalArc CopyShape(SketchEllipticalArc arc, SketchEllipse ellipse)
        {
            arc.RadiusX = ellipse.RadiusX;
            arc.RadiusY = ellipse.RadiusY;
            arc.basis.Ex = new ExpBasis2d.ParamVector(ellipse.basis.Ex.x.GetValue(), ellipse.basis.Ex.y.GetValue());
            arc.basis.Ey = new ExpBasis2d.ParamVector(ellipse.basis.Ey.x.GetValue(), ellipse.basis.Ey.y.GetValue());
            return arc;
        }
    }
}
