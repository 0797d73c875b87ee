using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A planar area bounded by closed contours and filled with a named hatch pattern, placed by
    /// its pattern origin, angle and scale.
    /// </summary>
    [Serializable]
    public class Hatch : Region
    {
        /// <summary>
        /// Constructor requiring the pattern name, the boundaries (outer boundary first) and their plane.
        /// </summary>
        public Hatch(string patternName, IList<ICurve> boundaries, Plane plane) : base(boundaries, plane)
        {
            PatternName = patternName;
            PatternScale = 1;
            PatternOrigin = new Point2D();
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public Hatch(Hatch another) : base(another)
        {
            PatternName = another.PatternName;
            PatternScale = another.PatternScale;
            PatternAngle = another.PatternAngle;
            PatternOrigin = (Point2D)another.PatternOrigin.Clone();
            IsUserDefinedPattern = another.IsUserDefinedPattern;
        }

        /// <summary>
        /// Serialization constructor.
        /// </summary>
        public Hatch(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            PatternName = info.GetString("PatternName");
            PatternScale = info.GetSingle("PatternScale");
            PatternAngle = info.GetDouble("PatternAngle");
            PatternOrigin = (Point2D)info.GetValue("PatternOrigin", typeof(Point2D));
            IsUserDefinedPattern = info.GetBoolean("IsUserDefinedPattern");
        }

        /// <summary>
        /// Name of the hatch pattern, looked up in the document's hatch patterns.
        /// </summary>
        public string PatternName { get; set; }

        /// <summary>
        /// Scale of the pattern; user-defined patterns are drawn at scale 1.
        /// </summary>
        public float PatternScale { get; set; }

        /// <summary>
        /// Rotation of the pattern about the pattern origin, in radians.
        /// </summary>
        public double PatternAngle { get; set; }

        /// <summary>
        /// Base point of the pattern, in plane coordinates.
        /// </summary>
        public Point2D PatternOrigin { get; set; }

        /// <summary>
        /// True when the pattern is defined by the user rather than taken from a pattern file.
        /// </summary>
        public bool IsUserDefinedPattern { get; set; }

        /// <inheritdoc/>
        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            base.GetObjectData(info, ctxt);
            info.AddValue("PatternName", PatternName);
            info.AddValue("PatternScale", PatternScale);
            info.AddValue("PatternAngle", PatternAngle);
            info.AddValue("PatternOrigin", PatternOrigin, typeof(Point2D));
            info.AddValue("IsUserDefinedPattern", IsUserDefinedPattern);
        }

        /// <inheritdoc/>
        public override object Clone()
        {
            return new Hatch(this);
        }
    }
}
