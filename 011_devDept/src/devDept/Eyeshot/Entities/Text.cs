using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A single line of text lying in a plane, placed by its insertion point and alignment.
    /// </summary>
    [Serializable]
    public partial class Text : Entity
    {
        /// <summary>
        /// Which point of the text box the insertion point stands for.
        /// </summary>
        public enum alignmentType
        {
            /// <summary>Top left corner.</summary>
            TopLeft,
            /// <summary>Middle of the top side.</summary>
            TopCenter,
            /// <summary>Top right corner.</summary>
            TopRight,
            /// <summary>Middle of the left side.</summary>
            MiddleLeft,
            /// <summary>Centre of the box.</summary>
            MiddleCenter,
            /// <summary>Middle of the right side.</summary>
            MiddleRight,
            /// <summary>Bottom left corner.</summary>
            BottomLeft,
            /// <summary>Middle of the bottom side.</summary>
            BottomCenter,
            /// <summary>Bottom right corner.</summary>
            BottomRight
        }

        private Plane plane;

        /// <summary>
        /// Constructor requiring plane, insertion point, text, height, alignment and style name.
        /// </summary>
        public Text(Plane plane, Point3D insertionPoint, string textString, double height, alignmentType alignment, string styleName)
        {
            this.plane = new Plane(insertionPoint, plane.AxisX, plane.AxisY);
            _vertices = new Point3D[] { new Point3D(insertionPoint) };
            TextString = textString;
            Height = height;
            Alignment = alignment;
            StyleName = styleName;
            UpdateBoundingBox();
        }

        /// <summary>
        /// Constructor requiring plane, insertion point, text, height and alignment.
        /// </summary>
        public Text(Plane plane, Point3D insertionPoint, string textString, double height, alignmentType alignment) : this(plane, insertionPoint, textString, height, alignment, string.Empty)
        {
        }

        /// <summary>
        /// Constructor requiring plane, insertion point, text and height; the text starts at the
        /// insertion point.
        /// </summary>
        public Text(Plane plane, Point3D insertionPoint, string textString, double height) : this(plane, insertionPoint, textString, height, alignmentType.BottomLeft)
        {
        }

        /// <summary>
        /// Constructor requiring plane, text, height and alignment; the insertion point is the
        /// plane origin.
        /// </summary>
        public Text(Plane plane, string textString, double height, alignmentType alignment) : this(plane, plane.Origin, textString, height, alignment)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public Text(Text another) : base(another)
        {
            plane = (Plane)another.plane.Clone();
            TextString = another.TextString;
            Height = another.Height;
            Alignment = another.Alignment;
            StyleName = another.StyleName;
            WidthFactor = another.WidthFactor;
            Backward = another.Backward;
            UpsideDown = another.UpsideDown;
        }

        /// <summary>The text shown.</summary>
        public string TextString { get; set; }

        /// <summary>The height of the characters.</summary>
        public double Height { get; set; }

        /// <summary>Which point of the text box the insertion point stands for.</summary>
        public alignmentType Alignment { get; set; }

        /// <summary>Width of the characters relative to their height (1 keeps the font's own width).</summary>
        public double WidthFactor { get; set; } = 1;

        /// <summary>Name of the text style; empty for the default one.</summary>
        public string StyleName { get; set; }

        /// <summary>The plane the text lies in; its origin is the insertion point.</summary>
        public Plane Plane
        {
            get { return plane; }
            set { plane = value; }
        }

        /// <summary>The point the text is placed by; setting it moves the text.</summary>
        public Point3D InsertionPoint
        {
            get { return _vertices[0]; }
            set
            {
                Point3D p = _vertices[0];
                TransformBy(new Translation(value.X - p.X, value.Y - p.Y, value.Z - p.Z));
            }
        }

        /// <summary>
        /// Moves plane and insertion point; the height follows the scale of the plane Y axis.
        /// </summary>
        public override void TransformBy(Transformation xform)
        {
            Point3D top = plane.PointAt(0, Height);
            top.TransformBy(xform);
            plane.TransformBy(xform);
            base.TransformBy(xform);
            Height = Point3D.Distance(_vertices[0], top);
        }

        /// <inheritdoc/>
        public override object Clone()
        {
            return new Text(this);
        }

        /// <summary>
        /// Splits <paramref name="text"/> into the characters whose glyphs drawing it needs (a
        /// surrogate pair or a base character with its combining marks stays one token); for
        /// <paramref name="formatted"/> text the line breaks and other control characters, which
        /// are not drawn, give no token.
        /// </summary>
        internal static string[] GetTokens(string text, bool formatted)
        {
            var tokens = new System.Collections.Generic.List<string>();
            var elements = System.Globalization.StringInfo.GetTextElementEnumerator(text);
            while (elements.MoveNext())
            {
                string token = elements.GetTextElement();
                if (formatted && char.IsControl(token[0]))
                    continue;
                tokens.Add(token);
            }
            return tokens.ToArray();
        }
    }
}
