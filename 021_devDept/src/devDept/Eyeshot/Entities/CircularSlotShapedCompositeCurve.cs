using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// The outline of a slot bent along an arc: the arc of the given radius, centred at (x, y) in
    /// the plane, is widened by slotRadius on both sides and closed by half circles at its ends.
    /// The outline runs counter-clockwise: outer arc, end cap, inner arc backwards, start cap.
    /// Overloads without a start angle start at the plane X axis; those without x and y are
    /// centred on the plane origin; those without a plane lie in the XY plane.
    /// </summary>
    public class CircularSlotShapedCompositeCurve : CompositeCurve
    {
        public CircularSlotShapedCompositeCurve(double angle, double radius, double slotRadius) : this(Plane.XY, 0, 0, 0, angle, radius, slotRadius)
        {
        }

        public CircularSlotShapedCompositeCurve(double x, double y, double angle, double radius, double slotRadius) : this(Plane.XY, x, y, 0, angle, radius, slotRadius)
        {
        }

        public CircularSlotShapedCompositeCurve(Plane sketchPlane, double angle, double radius, double slotRadius) : this(sketchPlane, 0, 0, 0, angle, radius, slotRadius)
        {
        }

        public CircularSlotShapedCompositeCurve(Plane sketchPlane, double x, double y, double angle, double radius, double slotRadius) : this(sketchPlane, x, y, 0, angle, radius, slotRadius)
        {
        }

        public CircularSlotShapedCompositeCurve(double startAngle, double deltaAngle, double radius, double slotRadius) : this(Plane.XY, 0, 0, startAngle, deltaAngle, radius, slotRadius)
        {
        }

        public CircularSlotShapedCompositeCurve(double x, double y, double startAngle, double deltaAngle, double radius, double slotRadius) : this(Plane.XY, x, y, startAngle, deltaAngle, radius, slotRadius)
        {
        }

        public CircularSlotShapedCompositeCurve(Plane sketchPlane, double startAngle, double deltaAngle, double radius, double slotRadius) : this(sketchPlane, 0, 0, startAngle, deltaAngle, radius, slotRadius)
        {
        }

        public CircularSlotShapedCompositeCurve(Plane sketchPlane, double x, double y, double startAngle, double deltaAngle, double radius, double slotRadius)
            : base(Outline(sketchPlane, x, y, startAngle, startAngle + deltaAngle, radius, slotRadius))
        {
        }

        private static ICurve[] Outline(Plane plane, double x, double y, double start, double end, double radius, double slotRadius)
        {
            Point3D center = plane.PointAt(x, y);
            Point3D startCenter = plane.PointAt(x + radius * Math.Cos(start), y + radius * Math.Sin(start));
            Point3D endCenter = plane.PointAt(x + radius * Math.Cos(end), y + radius * Math.Sin(end));

            Arc inner = new Arc(plane, center, radius - slotRadius, start, end);
            inner.Reverse();

            return new ICurve[]
            {
                new Arc(plane, center, radius + slotRadius, start, end),
                new Arc(plane, endCenter, slotRadius, end, end + Math.PI),
                inner,
                new Arc(plane, startCenter, slotRadius, start + Math.PI, start + 2 * Math.PI)
            };
        }
    }
}
