/*
 * Models an ellipse in a sketch as a center point, two radius parameters and a 2D basis that holds
 * its orientation. EvaluateAt moves the basis origin onto the center and maps a parameter measured
 * in full turns to a point on the ellipse. The radii and basis values are handed to the sketch
 * through the enumeration overrides. State persists both through SerializationInfo and as XML
 * attributes. ApplyToEntity and ToEyeshotCurve turn the ellipse into an Eyeshot Ellipse on the
 * document work plane, using the absolute values of the radii.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using devDept.Eyeshot.Entities;
using curve = devDept.Eyeshot.Entities.ICurve;


namespace devDept.Geometry.ConstraintSolver {
	[Serializable]
	public class SketchEllipse : SketchCurve {
        #region Fields
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal SketchPoint center;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal Param radiusX = new(StringResources.GetString(922894458), true), radiusY = new(StringResources.GetString(922894449), true);
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal ExpBasis2d basis = new();
        #endregion
        #region Constructors
        // for cloning
        protected SketchEllipse(SketchEllipse another) : base(another) {
            // The center is cloned and registered as a child of the copy, so the copy does not
            // share the source's point.
            center = AddChild(another.center.Clone() as SketchPoint);
            radiusX = another.radiusX.ToContext();
            radiusY = another.radiusY.ToContext();
            basis = another.basis.Clone() as ExpBasis2d;
        }
        internal SketchEllipse(Sketch sketch) : base(sketch) {
            center = AddChild(new SketchPoint(sketch));
            // The constructor that takes an existing point skips this step, but EvaluateAt sets
            // the origin again before each use.
            basis.SetOrigin(center.X, center.Y);
        }
        internal SketchEllipse(Sketch sketch, SketchPoint that) : base(sketch) {
            center = AddChild(that);
        }
        #endregion
        #region Serialization
        /// <summary>
        /// The keys must match those written in GetObjectData.
        /// </summary>
        protected SketchEllipse(SerializationInfo info, StreamingContext context) : base(info, context) {
            basis = (ExpBasis2d)info.GetValue("basis", typeof(ExpBasis2d));
            center = (SketchPoint)info.GetValue("center", typeof(SketchPoint));
            radiusX = (Param)info.GetValue("radiusX", typeof(Param));
            radiusY = (Param)info.GetValue("radiusY", typeof(Param));
        }
        #endregion
        #region Properties
        // The plane in which the ellipse lies.
        public Plane Plane => new(basis.Origin.AsVector.AsPoint, basis.Ex.AsVector, basis.Ey.AsVector);
        /// <summary>
        /// Radii are rescaled only when the scale is uniform, or uniform within the XY plane; for
        /// example, a factor of 2 turns radii 3 and 1 into 6 and 2. A reflection flips the basis X
        /// axis through Reverse.
        /// </summary>
        internal override void TransformBy(Transformation transf) {
            double factor = Math.Abs(transf.ScaleFactorX);
            if(transf.IsScaleFactorUniform() || transf.IsScaleFactorUniformForPlanar(Plane.XY, ref factor)) {
                RadiusX *= factor;
                RadiusY *= factor;
            }
            if(transf.HasReflection)
                Reverse();
        }

        /// <summary>
        /// The setter does not restrict the sign, so a radius can hold a negative value; exporters
        /// take its absolute value.
        /// </summary>
        public double RadiusX {
            get => radiusX.GetValue();
            set => radiusX.SetValue(value);
        }
        public double RadiusY {
            get => radiusY.GetValue();
            set => radiusY.SetValue(value);
        }

        internal override IEnumerable<SketchPoint> EnumeratePoints() {
            yield return center;
        }
        /// <summary>
        /// Reports a change when the center or either radius has changed; the basis parameters are
        /// not checked here.
        /// </summary>
        internal override bool HasChanges() => center.HasChanges()
                                               || radiusX.changed
                                               || radiusY.changed;

        public override Serialization.SketchItemSurrogate ConvertToSurrogate() {
            return new Serialization.SketchEllipseSurrogate(this);
        }

        /// <summary>
        /// Yields the radii first and then each basis parameter.
        /// </summary>
        internal override IEnumerable<Param> EnumerateParams() {
            yield return radiusX;
            yield return radiusY;
            foreach(var p in basis.Params) yield return p;
        }
        internal override IEnumerable<Scalar> EnumerateBasisValues() {
            foreach(var v in basis.Values) yield return v;
        }
        public SketchPoint Center => center;
        #endregion
        #region Methods
        // exactly four samples, at $q=k/4$ for integer $k in [0,4)$, which are equally spaced.
        internal ExpVector[] SampleQuadrants() {
            const int n = 4;
            ExpVector[] result = new ExpVector[n];
            for(int i = 0; i < n; i++) {
                Param parameterValue = new(StringResources.GetString(922895066), true);
                ExpVector x = EvaluateAt(parameterValue);
                parameterValue.SetValue((double)i / n);
                result[i] = x;
            }
            return result;
        }
        private protected override void WriteXmlAttributes(XmlTextWriter writer) {
            // Absolute radii are written, so a negative radius is stored as positive.
            writer.WriteAttributeString(StringResources.GetString(922894458), NumberParser.ToInvariantString(Math.Abs(RadiusX)));
            writer.WriteAttributeString(StringResources.GetString(922894449), NumberParser.ToInvariantString(Math.Abs(RadiusY)));
            writer.WriteAttributeString(StringResources.GetString(922894410), basis.ToString());
        }
        private protected override void ReadXmlAttributes(XmlNode node) {
            // Throws if an attribute is absent, because the indexer returns null and .Value is
            // then read on it.
            RadiusX = NumberParser.ParseDouble(node.Attributes[StringResources.GetString(922894458)].Value);
            RadiusY = NumberParser.ParseDouble(node.Attributes[StringResources.GetString(922894449)].Value);
            basis.Parse(node.Attributes[StringResources.GetString(922894410)].Value);
        }

        /// <summary>
        /// The sine goes with radiusX and the cosine with radiusY. Parameter 0 gives the local
        /// point (0, radiusY) and parameter 0.25 gives (radiusX, 0); basis.Value then maps the
        /// local point into sketch coordinates.
        /// </summary>
        internal override ExpVector EvaluateAt(Scalar parameter) {
            Scalar angle = parameter * 2d * Math.PI;
            basis.SetOrigin(center.X, center.Y);
            return basis.Value(new ExpVector(Scalar.Sin(angle) * radiusX, Scalar.Cos(angle) * radiusY, 0));
        }
        internal override Scalar GetStartParameter() => null;
        internal override Scalar GetEndParameter() => null;
        internal override ExpVector GetStartPoint() => null;
        public override object Clone() => new SketchEllipse(this);

        internal override void ApplyToEntity() {
            // The cast throws if the linked entity is not an Ellipse.
            Ellipse another = (Ellipse)GetEntity();
            Align3D align3D = new(Geometry.Plane.XY, GetDocument().WorkPlane);
            // The plane is built in sketch coordinates on XY, then aligned to the document work
            // plane.
            another.Plane = Plane;
            another.Plane.TransformBy(align3D);
            another.RadiusX = Math.Abs(RadiusX);
            another.RadiusY = Math.Abs(RadiusY);
        }
        internal override curve ToEyeshotCurve() {
            // The ellipse is first created axis-aligned in the work plane, then rotated about the
            // work-plane Z axis through the center by the signed angle of the basis X axis.
            Ellipse result = new(GetDocument().WorkPlane, Center.Position, Math.Abs(RadiusX), Math.Abs(RadiusY));
            double rot = Vector2D.SignedAngleBetween(Vector2D.AxisX, Plane.AxisX);
            result.Rotate(rot, GetDocument().WorkPlane.AxisZ, Center.Position);
            return result;
        }
        /// <summary>
        /// Negating Ex mirrors the local X direction, which reverses the direction in which
        /// increasing parameters travel around the ellipse.
        /// </summary>
        public override void Reverse() => basis.Ex *= -1;
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
            info.AddValue("basis", basis);
            info.AddValue("center", center);
            info.AddValue("radiusX", radiusX);
            info.AddValue("radiusY", radiusY);
        }
        #endregion
    }
}
