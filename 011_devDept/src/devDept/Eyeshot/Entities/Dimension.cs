using System;
using System.Globalization;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// The base of the dimension entities: the measured value written at the dimension line
    /// position, with the two extension lines starting at the measured points.
    /// </summary>
    [Serializable]
    public abstract partial class Dimension : Text
    {
        private Point3D extLine1, extLine2, dimLinePosition;

        protected Dimension(Plane plane, Point3D extLine1, Point3D extLine2, Point3D dimLinePosition, double textHeight)
            : base(plane, dimLinePosition, string.Empty, textHeight, alignmentType.BottomCenter)
        {
            // the dimension keeps the plane it is measured in (a text's plane starts at its insertion point)
            Plane = (Plane)plane.Clone();
            this.extLine1 = (Point3D)extLine1.Clone();
            this.extLine2 = (Point3D)extLine2.Clone();
            this.dimLinePosition = (Point3D)dimLinePosition.Clone();
            ArrowheadSize = textHeight;
        }

        protected Dimension(Dimension another) : base(another)
        {
            extLine1 = (Point3D)another.extLine1.Clone();
            extLine2 = (Point3D)another.extLine2.Clone();
            dimLinePosition = (Point3D)another.dimLinePosition.Clone();
            ArrowheadSize = another.ArrowheadSize;
            textOverride = another.textOverride;
            CopyStyle(another);
        }

        /// <summary>Start of the first extension line (the first measured point).</summary>
        public Point3D ExtLine1
        {
            get { return extLine1; }
            set { extLine1 = value; }
        }

        /// <summary>Start of the second extension line (the second measured point).</summary>
        public Point3D ExtLine2
        {
            get { return extLine2; }
            set { extLine2 = value; }
        }

        /// <summary>Where the dimension line and its text are placed.</summary>
        public Point3D DimLinePosition
        {
            get { return dimLinePosition; }
            set { dimLinePosition = value; }
        }

        /// <summary>Size of the arrowheads at the ends of the dimension line.</summary>
        public double ArrowheadSize { get; set; }

        /// <summary>The measured value.</summary>
        public abstract double Value { get; }

        private string textOverride;

        /// <summary>Text written in place of the measured value; null or empty shows the value.</summary>
        public string TextOverride
        {
            get { return textOverride; }
            set
            {
                textOverride = value;
                UpdateText();
            }
        }

        /// <summary>Writes the measured value (or the override) as the text.</summary>
        protected void UpdateText()
        {
            TextString = string.IsNullOrEmpty(textOverride) ? Value.ToString("0.###", CultureInfo.InvariantCulture) : textOverride;
        }

        public override void TransformBy(Transformation xform)
        {
            // the text height follows the plane's Y axis; the plane origin is not the insertion point here
            Vector3D up = xform * (Plane.AxisY * Height);
            base.TransformBy(xform);
            Height = up.Length;
            extLine1.TransformBy(xform);
            extLine2.TransformBy(xform);
            dimLinePosition.TransformBy(xform);
        }

        /// <summary>
        /// Adds the lines of the dimension: here the one from the first measured point to the dimension line position.
        /// </summary>
        protected virtual void AddLines(System.Collections.Generic.List<Point3D[]> pairs, bool includeExtensionLines)
        {
            pairs.Add(new[] { (Point3D)extLine1.Clone(), (Point3D)dimLinePosition.Clone() });
        }
    }

    /// <summary>The distance of two points measured along the X axis of the dimension plane.</summary>
    [Serializable]
    public class LinearDim : Dimension
    {
        public LinearDim(Plane plane, Point3D extLine1, Point3D extLine2, Point3D dimLinePosition, double textHeight)
            : base(plane, extLine1, extLine2, dimLinePosition, textHeight)
        {
            UpdateText();
        }

        protected LinearDim(LinearDim another) : base(another)
        {
        }

        public override double Value => Math.Abs(Vector3D.Dot(new Vector3D(ExtLine1, ExtLine2), Plane.AxisX));

        /// <summary>
        /// Adds the dimension line, along the X axis of the plane through the dimension line position, and the
        /// extension lines from the measured points to it.
        /// </summary>
        protected override void AddLines(System.Collections.Generic.List<Point3D[]> pairs, bool includeExtensionLines)
        {
            Point3D foot1 = DimLinePosition + Vector3D.Dot(new Vector3D(DimLinePosition, ExtLine1), Plane.AxisX) * Plane.AxisX;
            Point3D foot2 = DimLinePosition + Vector3D.Dot(new Vector3D(DimLinePosition, ExtLine2), Plane.AxisX) * Plane.AxisX;

            if (includeExtensionLines)
            {
                pairs.Add(new[] { (Point3D)ExtLine1.Clone(), foot1 });
                pairs.Add(new[] { (Point3D)ExtLine2.Clone(), foot2 });
            }

            pairs.Add(new[] { foot1, foot2 });
        }

        public override object Clone()
        {
            return new LinearDim(this);
        }
    }

    /// <summary>The radius of a circle or arc, measured from the center towards a point on the curve.</summary>
    [Serializable]
    public class RadialDim : Dimension
    {
        public RadialDim(Circle circle, Point3D dimLinePosition, double textHeight)
            : base(circle.Plane, circle.Center, PointOnCircle(circle, dimLinePosition, 1), dimLinePosition, textHeight)
        {
            Radius = circle.Radius;
            UpdateText();
        }

        protected RadialDim(RadialDim another) : base(another)
        {
            Radius = another.Radius;
        }

        /// <summary>The radius measured.</summary>
        public double Radius { get; set; }

        public override double Value => Radius;

        /// <summary>
        /// The point of the circle in the direction of position from the center (side 1) or
        /// opposite to it (side -1).
        /// </summary>
        internal static Point3D PointOnCircle(Circle circle, Point3D position, int side)
        {
            Vector3D direction = new Vector3D(circle.Center, position);
            direction.Normalize();
            return circle.Center + side * circle.Radius * direction;
        }

        public override object Clone()
        {
            return new RadialDim(this);
        }
    }

    /// <summary>The diameter of a circle, measured across it through the center.</summary>
    [Serializable]
    public class DiametricDim : Dimension
    {
        public DiametricDim(Circle circle, Point3D dimLinePosition, double textHeight)
            : base(circle.Plane, RadialDim.PointOnCircle(circle, dimLinePosition, -1), RadialDim.PointOnCircle(circle, dimLinePosition, 1), dimLinePosition, textHeight)
        {
            Radius = circle.Radius;
            UpdateText();
        }

        protected DiametricDim(DiametricDim another) : base(another)
        {
            Radius = another.Radius;
        }

        /// <summary>The radius of the circle measured.</summary>
        public double Radius { get; set; }

        public override double Value => 2 * Radius;

        public override object Clone()
        {
            return new DiametricDim(this);
        }
    }
}
