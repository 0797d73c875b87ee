/*
 * Pins one sketch point to the target coordinates X and YCoordinate; its residuals are the point's
 * x and y minus those targets. The targets start as the point's current coordinates and can be
 * replaced with UpdateCoordinate. Cloning copies them, and both binary serialization and the XML
 * attributes store them under "__x" and "__y".
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// Constraint type on a single SketchPoint that is used to define the initial coordinates (the initial point)
    /// of the sketching. Generally, the Sketch feature should have a pointFixed entity in the beginning of
    /// its definition.
    /// </summary>
    [Serializable]
    public class PointFixedConstraint : Constraint
    {
        /// <summary>
        /// Target values held as Scalars; UpdateCoordinate and ReadXmlAttributes replace them with
        /// new objects rather than editing them in place.
        /// </summary>
        internal Scalar X;
        internal Scalar YCoordinate;
        internal AxisKind2? FixedAxis;

        protected PointFixedConstraint(PointFixedConstraint another) : base(another)
        {
            // The Scalars are cloned, so the copy's targets are separate objects from the
            // source's.
            X = (Scalar)another.X.Clone();
            YCoordinate = (Scalar)another.YCoordinate.Clone();
        }

        internal PointFixedConstraint(Sketch model) : base(model)
        {
        }

        internal PointFixedConstraint(Sketch model, SketchPoint item) : base(model)
        {
            // Taking the point's current values makes both residuals zero when the constraint is
            // created.
            X = new Scalar(item.X.GetValue());
            YCoordinate = new Scalar(item.Y.GetValue());

            AddEntity(item);
        }

        protected PointFixedConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            X = (Scalar)info.GetValue("__x", typeof(Scalar));
            YCoordinate = (Scalar)info.GetValue("__y", typeof(Scalar));
        }

        /// <summary>
        /// The Port of the SketchPoint item
        /// </summary>
        public SketchCurve Point
        {
            get { return GetEntity(0); }
            set { SetEntity(0, value); }
        }

        internal override IEnumerable<Scalar> GetResiduals()
        {
            // v is the position of the constrained entity at index 0.
            ExpVector v = CurveEvaluator.VectorAtIndex(GetEntity(0), 0, GetDocument().AuxiliaryData);

            // Example: target (3,4) with the point solved at (3.5,4) gives residuals 0.5 and 0.
            yield return v.x - X;

            yield return v.y - YCoordinate;
        }

        private protected override void WriteXmlAttributes(XmlTextWriter writer)
        {
            writer.WriteAttributeString("__x", X.ToString());
            writer.WriteAttributeString("__y", YCoordinate.ToString());
        }

        private protected override void ReadXmlAttributes(System.Xml.XmlNode el)
        {
            // A missing "__x" or "__y" attribute makes the indexer return null, so reading .Value
            // fails.
            X = new Scalar(NumberParser.ParseDouble(el.Attributes["__x"].Value));
            YCoordinate = new Scalar(NumberParser.ParseDouble(el.Attributes["__y"].Value));
        }
        /// <summary>
        /// Updates the starting position
        /// </summary>
        public void UpdateCoordinate(double dx, double dy)
        {
            // The arguments become the targets directly rather than being added to the current
            // ones; for example, UpdateCoordinate(2,5) makes the targets (2,5).
            this.X = new Scalar(dx);
            this.YCoordinate = new Scalar(dy);
        }

        /// <inheritdoc />
        public override devDept.Serialization.SketchItemSurrogate ConvertToSurrogate()
        {
            return new devDept.Serialization.PointFixedConstraintSurrogate(this);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("__x", X);
            info.AddValue("__y", YCoordinate);
        }

        public override object Clone()
        {
            return new PointFixedConstraint(this);
        }
    }
}
