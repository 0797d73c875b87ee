/*
 * Builds a planar region bounded by a circular-slot outline: every constructor creates a
 * CircularSlotShapedCompositeCurve from its own arguments, in the same order, and hands it to the
 * Region base constructor. The region's plane is Plane.XY unless a sketch plane is given, and the
 * constructors add no state or behaviour of their own.
 */
using System;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Code that uses this class still compiles and runs, but with a warning that points to
    /// Region.CreateCircularSlot.
    /// </summary>
    [Obsolete("Use Region.CreateCircularSlot instead.")]
    public class CircularSlotShapedRegion : Region
    {
        /// <summary>
        /// These first four overloads describe the slot with a single angle.
        /// </summary>
        public CircularSlotShapedRegion(double angle, double radius, double slotRadius) : base(new CircularSlotShapedCompositeCurve(angle, radius, slotRadius), devDept.Geometry.Plane.XY, false)
        {
        }

        public CircularSlotShapedRegion(double x, double y, double angle, double radius, double slotRadius) : base(new CircularSlotShapedCompositeCurve(x, y, angle, radius, slotRadius), devDept.Geometry.Plane.XY, false)
        {
        }

        /// <summary>
        /// The same sketchPlane is passed to both the curve and the base, so the outline and the
        /// region lie in one plane.
        /// </summary>
        public CircularSlotShapedRegion(devDept.Geometry.Plane sketchPlane, double angle, double radius, double slotRadius) : base(new CircularSlotShapedCompositeCurve(sketchPlane, angle, radius, slotRadius), sketchPlane, false)
        {
        }

        public CircularSlotShapedRegion(devDept.Geometry.Plane sketchPlane, double x, double y, double angle, double radius, double slotRadius) : base(new CircularSlotShapedCompositeCurve(sketchPlane, x, y, angle, radius, slotRadius), sketchPlane, false)
        {
        }

        /// <summary>
        /// These last four overloads take startAngle and deltaAngle in place of angle and otherwise
        /// mirror the first four.
        /// </summary>
        public CircularSlotShapedRegion(double startAngle, double deltaAngle, double radius, double slotRadius) : base(new CircularSlotShapedCompositeCurve(startAngle, deltaAngle, radius, slotRadius), devDept.Geometry.Plane.XY, false)
        {
        }

        public CircularSlotShapedRegion(double x, double y, double startAngle, double deltaAngle, double radius, double slotRadius) : base(new CircularSlotShapedCompositeCurve(x, y, startAngle, deltaAngle, radius, slotRadius), devDept.Geometry.Plane.XY, false)
        {
        }

        public CircularSlotShapedRegion(devDept.Geometry.Plane sketchPlane, double startAngle, double deltaAngle, double radius, double slotRadius) : base(new CircularSlotShapedCompositeCurve(sketchPlane, startAngle, deltaAngle, radius, slotRadius), sketchPlane, false)
        {
        }

        public CircularSlotShapedRegion(devDept.Geometry.Plane sketchPlane, double x, double y, double startAngle, double deltaAngle, double radius, double slotRadius) : base(new CircularSlotShapedCompositeCurve(sketchPlane, x, y, startAngle, deltaAngle, radius, slotRadius), sketchPlane, false)
        {
        }
    }
}
