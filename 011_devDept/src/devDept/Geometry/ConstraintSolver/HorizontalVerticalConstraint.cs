using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// Keeps a line, or the segment between two points, along one axis of the sketch plane.
    /// </summary>
    [Serializable]
    public abstract class AxisAlignedConstraint : HVConstraint
    {
        internal AxisAlignedConstraint(Sketch model, SketchLine line) : base(model)
        {
            AddEntity(line);
        }

        internal AxisAlignedConstraint(Sketch model, SketchPoint point1, SketchPoint point2) : base(model)
        {
            AddEntity(point1);
            AddEntity(point2);
        }

        protected AxisAlignedConstraint(AxisAlignedConstraint another) : base(another)
        {
        }

        protected AxisAlignedConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>The two end points: those of the line, or the two points.</summary>
        internal void GetEnds(out ExpVector start, out ExpVector end)
        {
            if (GetEntity(0) is SketchLine line)
            {
                start = line.StartPoint.ToExpVector();
                end = line.EndPoint.ToExpVector();
            }
            else
            {
                start = GetEntity<SketchPoint>(0).ToExpVector();
                end = GetEntity<SketchPoint>(1).ToExpVector();
            }
        }
    }

    /// <summary>Keeps a line, or two points, along the X axis of the sketch plane.</summary>
    [Serializable]
    public class HorizontalConstraint : AxisAlignedConstraint
    {
        internal HorizontalConstraint(Sketch model, SketchLine line) : base(model, line)
        {
        }

        internal HorizontalConstraint(Sketch model, SketchPoint point1, SketchPoint point2) : base(model, point1, point2)
        {
        }

        protected HorizontalConstraint(HorizontalConstraint another) : base(another)
        {
        }

        protected HorizontalConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        internal override IEnumerable<Scalar> GetResiduals()
        {
            GetEnds(out ExpVector start, out ExpVector end);
            yield return end.y - start.y;
        }

        public override object Clone()
        {
            return new HorizontalConstraint(this);
        }
    }

    /// <summary>Keeps a line, or two points, along the Y axis of the sketch plane.</summary>
    [Serializable]
    public class VerticalConstraint : AxisAlignedConstraint
    {
        internal VerticalConstraint(Sketch model, SketchLine line) : base(model, line)
        {
        }

        internal VerticalConstraint(Sketch model, SketchPoint point1, SketchPoint point2) : base(model, point1, point2)
        {
        }

        protected VerticalConstraint(VerticalConstraint another) : base(another)
        {
        }

        protected VerticalConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        internal override IEnumerable<Scalar> GetResiduals()
        {
            GetEnds(out ExpVector start, out ExpVector end);
            yield return end.x - start.x;
        }

        public override object Clone()
        {
            return new VerticalConstraint(this);
        }
    }

    /// <summary>
    /// Keeps the second curve the mirror image of the first across an axis line: each pair of
    /// matching points has its midpoint on the axis and its segment square to it, and two
    /// circles or arcs keep the same radius.
    /// </summary>
    [Serializable]
    public class MirrorConstraint : Constraint
    {
        internal MirrorConstraint(Sketch model, SketchCurve curve1, SketchCurve curve2, SketchLine axis) : base(model)
        {
            AddEntity(curve1);
            AddEntity(curve2);
            AddEntity(axis);
        }

        protected MirrorConstraint(MirrorConstraint another) : base(another)
        {
        }

        protected MirrorConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        internal override IEnumerable<Scalar> GetResiduals()
        {
            SketchCurve curve1 = GetEntity(0), curve2 = GetEntity(1);
            SketchLine axis = GetEntity<SketchLine>(2);
            ExpVector a = axis.StartPoint.ToExpVector();
            ExpVector direction = axis.EndPoint.ToExpVector() - a;

            SketchPoint[] points1 = curve1 is SketchPoint p1 ? new[] { p1 } : curve1.Vertices.ToArray();
            SketchPoint[] points2 = curve2 is SketchPoint p2 ? new[] { p2 } : curve2.Vertices.ToArray();

            for (int i = 0; i < Math.Min(points1.Length, points2.Length); i++)
            {
                ExpVector p = points1[i].ToExpVector(), q = points2[i].ToExpVector();
                ExpVector chord = q - p;
                // the segment between the two points is square to the axis
                yield return chord.x * direction.x + chord.y * direction.y;
                // its midpoint lies on the axis
                ExpVector mid = (Scalar)0.5 * (p + q) - a;
                yield return direction.x * mid.y - direction.y * mid.x;
            }

            if ((curve1 is SketchCircle || curve1 is SketchArc) && (curve2 is SketchCircle || curve2 is SketchArc))
                yield return curve1.GetRadiusTerm() - curve2.GetRadiusTerm();
        }

        public override object Clone()
        {
            return new MirrorConstraint(this);
        }
    }
}
