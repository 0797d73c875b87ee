using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using devDept.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// Fixes a point location (x,y) in a sketch.
    /// </summary>
    [Serializable]
	public class PointFixedConstraint : Constraint
	{
		internal Exp x;
		internal Exp y;
	    internal hvOrientation? orientation;

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="another">Another instance of a Constraint</param>
		protected PointFixedConstraint(PointFixedConstraint another) : base(another)
		{
			x = (Exp)another.x.Clone();
			y = (Exp)another.y.Clone();
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ss">The sketch instance to which the constraint is associated.</param>
		internal PointFixedConstraint(SketchInternal ss) : base(ss)
		{
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ss">The sketch instance to which the constraint is associated.</param>
        /// <param name="point">Point</param>
        internal PointFixedConstraint(SketchInternal ss,SketchPoint point) : base(ss)
		{
			this.x = new Exp(point.x.GetValue());
			this.y = new Exp(point.y.GetValue());

			this.AddSketchItem(point);
		}

#if (NETFRAMEWORK || SERIALIZABLE) && !NO_SERIALIZATION
        /// <summary>
        /// Constructor used for deserialization
        /// </summary>
        protected PointFixedConstraint(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) 
        {
            this.x = (Exp)info.GetValue("x", typeof(Exp));
            this.y = (Exp)info.GetValue("y", typeof(Exp));
        }
#endif

        /// <summary>
        /// Gets or sets SketchCurve and adjust the constraint links.
        /// </summary>
        public SketchCurve Point
        {
            get { return GetSketchItem(0); }
            set { ReplaceSketchItem(0, value); }
        }

        /// <summary>
        /// Returns the differences between the point coordinates and the fixed coordinates.
        /// </summary>
        internal override IEnumerable<Exp> GetResiduals()
        {
            ExpVector curveStart = SketchPointVectors.GetPointAt(GetSketchItem(0), 0, SketchInternal.plane);

            yield return curveStart.x - x;
            yield return curveStart.y - y;
        }

        private protected override void WriteXmlData(XmlTextWriter writer)
        {
            writer.WriteAttributeString("fixed_x", this.x.ToString());
            writer.WriteAttributeString("fixed_y", this.y.ToString());
        }

        private protected override void ReadXmlData(XmlNode node)
        {
            this.x = new Exp(InvariantNumberExtensions.ParseDouble(node.Attributes["fixed_x"].Value));
            this.y = new Exp(InvariantNumberExtensions.ParseDouble(node.Attributes["fixed_y"].Value));
        }

		#region IConstraint Members
        /// <summary>
        /// Specifies which coordinates must be used to fix the position.
        /// </summary>
        /// <param name="dx">x coordinate.</param>
        /// <param name="dy">y coordinate.</param>
		public void UpdateCoordinate(double dx, double dy)
		{
			x = new Exp(dx);
			y = new Exp(dy);
		}
		#endregion

		#region ISerializable Members

        /// <summary>
        /// Creates a serialization surrogate object for PointFixedConstraint.
        /// </summary>
        /// <returns></returns>
        public override SketchItemSurrogate ConvertToSurrogate() { return new PointFixedConstraintSurrogate(this); }

#if (NETFRAMEWORK || SERIALIZABLE) && !NO_SERIALIZATION
        /// <summary>
        /// This method is executed when serializing PointFixedConstraint.
        /// </summary>
        /// <param name="info">Structure to populate with the relevant serialization information.</param>
        /// <param name="context">Serialization stream destination.</param>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("x", x);
            info.AddValue("y", y);
        }
#endif
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public override object Clone()
        {
            return new PointFixedConstraint(this);
        }

        #endregion
	}

    /// <summary>
    /// This constraint imposes the distance between a point and a line.
    /// </summary>
    [Serializable]
	public class PointLineDistanceConstraint : ValueConstraint
	{
	    private Constraint.option option_;

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="another">Another instance of a Constraint</param>
	    protected PointLineDistanceConstraint(PointLineDistanceConstraint another) : base(another) { SetOption(another.GetOption()); }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ss">The sketch instance to which the constraint is associated.</param>
		internal PointLineDistanceConstraint(SketchInternal ss) : base(ss)
		{
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ss">The sketch instance to which the constraint is associated.</param>
        /// <param name="point">Point</param>
        /// <param name="line">Line</param>
        internal PointLineDistanceConstraint(SketchInternal ss, SketchCurve point, SketchCurve line)
            : base(ss)
		{
			this.AddSketchItem(point);
			this.AddSketchItem(line);

			SetValue(1.0);
			ComputeOption();
            VerifyLinksIntegrity();
		}

#if (NETFRAMEWORK || SERIALIZABLE) && !NO_SERIALIZATION
        /// <summary>
        /// Constructor used for deserialization
        /// </summary>
        protected PointLineDistanceConstraint(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) 
        {
            SetOption((Constraint.option)info.GetValue("option_", typeof(Constraint.option)));
        }
#endif

        internal Constraint.option GetOption()
        {
            return option_;
        }

        internal void SetOption(Constraint.option option)
        {
            option_ = option;
        }

        internal override Enum GetOptionEnum()
        {
            return GetOption();
        }
        internal override void SetOptionEnum(Enum value)
        {
            SetOption((Constraint.option)value);
        }

        /// <summary>
        /// Gets or sets SketchCurve and adjust the constraint links.
        /// </summary>
        public SketchCurve Point
        {
            get { return GetSketchItem(0); }
            set { ReplaceSketchItem(0, value); }
        }

        /// <summary>
        /// Gets or sets SketchCurve and adjust the constraint links.
        /// </summary>
        public SketchCurve Line
        {
            get { return GetSketchItem(1); }
            set { ReplaceSketchItem(1, value); }
        }

        internal ExpVector GetPointVector() { return SketchPointVectors.GetSymbols(Point, SketchInternal.plane); }
        internal ExpVector GetLineStartVector() { return SketchPointVectors.GetCurveSymbols(Line, SketchInternal.plane).ToArray()[0]; }
        internal ExpVector GetLineEndVector() { return SketchPointVectors.GetCurveSymbols(Line, SketchInternal.plane).ToArray()[1]; }

        private Vector3D GetPointPosition() { return SketchPointVectors.GetSymbols(Point, null).ToVector3D(); }
        private Vector3D GetLineStartPosition() { return SketchPointVectors.GetCurveSymbols(Line, null).ToArray()[0].ToVector3D(); }
        private Vector3D GetLineEndPosition() { return SketchPointVectors.GetCurveSymbols(Line, null).ToArray()[1].ToVector3D(); }

        /// <summary>
        /// Returns the expression that must equal zero to verify the constraint.
        /// </summary>
        internal override IEnumerable<Exp> GetResiduals()
        {
            Exp result = ConstraintExpressions.PointLineDistance(GetPointVector(), GetLineStartVector(), GetLineEndVector(), SketchInternal.is3d)
                - (Exp)value;

            yield return result;
        }

        private protected override Transformation GetTransformation()
        {
            Vector3D line0 = GetLineStartPosition();
            Vector3D line1 = GetLineEndPosition();
            Vector3D point = GetPointPosition();

            return CalculateTransformation(line0, line1, point, CalculateOrientation());
        }

        #region ICloneable Members
        /// <summary>
        /// Creates a serialization surrogate object for PointLineDistanceConstraint.
        /// </summary>
        /// <returns></returns>
        public override SketchItemSurrogate ConvertToSurrogate() { return new PointLineDistanceConstraintSurrogate(this); }
        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public override object Clone()
        {
            return new PointLineDistanceConstraint(this);
        }

        #endregion

        internal override Constraint CreateCounterpart(SketchCurve other, SketchCurve other2 = null)
        {
            if (other is SketchPoint)
            {
                return new PointLineDistanceConstraint(this.SketchInternal, other, other2);
            }
            else
            {
                return new PointLineDistanceConstraint(this.SketchInternal, other2, other);
            }
        }

        #region ISerializable Members
#if (NETFRAMEWORK || SERIALIZABLE) && !NO_SERIALIZATION
        /// <summary>
        /// This method is executed when serializing PointLineDistanceConstraint.
        /// </summary>
        /// <param name="info">Structure to populate with the relevant serialization information.</param>
        /// <param name="context">Serialization stream destination.</param>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("option_", GetOption());
        }
#endif
        #endregion
	}

    /// <summary>
    /// This constraint imposes that a point lies on a wire.
    /// </summary>
    [Serializable]
	public class PointOnConstraint : ValueConstraint
	{
        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="another">Another instance of a Constraint</param>
	    protected PointOnConstraint(PointOnConstraint another) : base(another) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ss">The sketch instance to which the constraint is associated.</param>
        internal PointOnConstraint(SketchInternal ss) : base(ss) { _selectByRefPoints = true; }

        internal PointOnConstraint(SketchInternal ss,SketchCurve point, SketchCurve curve, bool reference = true)
            : base(ss)
        {
            Reference = reference;
			this.AddSketchItem(point);
			this.AddSketchItem(curve);

        	SetValue(0.51);

            VerifyLinksIntegrity();

            _selectByRefPoints = true;
        }

#if (NETFRAMEWORK || SERIALIZABLE) && !NO_SERIALIZATION
        /// <summary>
        /// Constructor used for deserialization
        /// </summary>
        protected PointOnConstraint(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
#endif

        /// <summary>
        /// Gets or sets SketchCurve and adjust the constraint links.
        /// </summary>
        public SketchCurve Point
        {
            get { return GetSketchItem(0); }
            set { ReplaceSketchItem(0, value); }
        }

        /// <summary>
        /// Gets or sets SketchCurve and adjust the constraint links.
        /// </summary>
        public SketchCurve Curve
        {
            get { return GetSketchItem(1); }
            set { ReplaceSketchItem(1, value); }
        }

        internal ExpVector GetPointVector()
        {
            return SketchPointVectors.GetSymbols(Point, SketchInternal.plane);
        }

        private Vector3D GetPointPosition()
        {
            return SketchPointVectors.GetSymbols(Point, null).ToVector3D();
        }

        internal override bool IsDriving() { return !Reference; }

        ///<inheritdoc/>
        ///<remarks>Point on curve constraint is always reference</remarks>
        public override bool Reference
        {
            get { return true; }
            set
            {
                base.Reference = true;
            }
        }

        private protected override bool SearchBestParameter()
        {
            double span;
            ValueSolver solver = new ValueSolver();
            solver.SetParameters(GetParameters());
            double minimum, valueAtMinimum, sum;
            List<Exp> residuals = GetResiduals().ToList();
            solver.AddEquations(GetResiduals());

            valueAtMinimum = 0;
            minimum = -1;
            for (span = 0; span < 1; span += 0.125)
            {
                value.SetOptimized(span);
                solver.Solve();

                sum = residuals.Sum(x => Math.Abs(x.Numerize()));
                if (!(minimum >= 0) || !(minimum < sum))
                {
                    valueAtMinimum = value.GetValue();
                    minimum = sum;
                }
            }

            value.SetOptimized(valueAtMinimum);

            return true;
        }

        /// <summary>
        /// Returns the differences between the curve point at the parameter value and the point.
        /// </summary>
        internal override IEnumerable<Exp> GetResiduals()
        {
            ExpVector point = GetPointVector();
            ExpVector diff = SketchPointVectors.GetSymbolsAtValue(Curve, (Exp)value, SketchInternal.plane) - point;

            yield return diff.x;
            yield return diff.y;

            if (SketchInternal.is3d)
                yield return diff.z;
        }

        private protected override Transformation GetTransformation()
        {
            Vector3D curvePointAtValue = SketchPointVectors.GetSymbols(Point, SketchInternal.plane).ToVector3D();
            if (!SketchInternal.is3d) curvePointAtValue.Z = 0;

            return VectorMath.ToTransformation(CalculateOrientation()) * new Translation(curvePointAtValue);
        }

        #region ICloneable Members
        /// <summary>
        /// Creates a serialization surrogate object for PointOnConstraint.
        /// </summary>
        /// <returns></returns>
        public override SketchItemSurrogate ConvertToSurrogate() { return new PointOnConstraintSurrogate(this); }
        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public override object Clone()
        {
            return new PointOnConstraint(this);
        }
        #endregion

        internal override Constraint CreateCounterpart(SketchCurve other, SketchCurve other2 = null)
        {
            SketchPoint point;
            SketchCurve curve;

            if (other is SketchPoint)
            {
                point = other as SketchPoint;
                curve = other2;
            }
            else
            {
                point = other2 as SketchPoint;
                curve = other;
            }

            return new PointOnConstraint(this.SketchInternal, point, curve);
        }
    }

    /// <summary>
    /// This constraint imposes the distance between two points.
    /// </summary>
    [Serializable]
	public class PointsDistanceConstraint : ValueConstraint
	{
	    internal hvOrientation? orientation;

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="another">Another instance of a Constraint</param>
	    protected PointsDistanceConstraint(PointsDistanceConstraint another) : base(another) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ss">The sketch instance to which the constraint is associated.</param>
		internal PointsDistanceConstraint(SketchInternal ss) : base(ss)
		{
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ss">The sketch instance to which the constraint is associated.</param>
        /// <param name="first">First point</param>
        /// <param name="second">Second point</param>
        internal PointsDistanceConstraint(SketchInternal ss, SketchCurve first, SketchCurve second) : base(ss)
		{
			this.AddSketchItem(first);
			this.AddSketchItem(second);

			ComputeInitialValue();
            VerifyLinksIntegrity();
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ss">The sketch instance to which the constraint is associated.</param>
        /// <param name="line">The line from which extract the two points.</param>
        internal PointsDistanceConstraint(SketchInternal ss, SketchCurve line)
            : base(ss)
        {
            this.AddSketchItem(line);

            VerifyLinksIntegrity();
        }

#if (NETFRAMEWORK || SERIALIZABLE) && !NO_SERIALIZATION
        /// <summary>
        /// Constructor used for deserialization
        /// </summary>
        protected PointsDistanceConstraint(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
#endif

        internal ExpVector GetStartVector()
        {
            return GetSymbols(0, SketchInternal.plane);
        }

        internal ExpVector GetEndVector()
        {
            return GetSymbols(1, SketchInternal.plane);
        }

        /// <summary>
        /// Returns the expression that must equal zero to verify the constraint.
        /// </summary>
        internal override IEnumerable<Exp> GetResiduals()
        {
            Exp result = (GetEndVector() - GetStartVector()).Magnitude() - (Exp)value;

            yield return result;
        }

        private ExpVector GetSymbols(int index, IGeometryFrame plane)
        {
            if (this.IsOfType<SketchLine>(1))
            {
                return SketchPointVectors.GetPointAt(this.GetItemAt<SketchLine>(0), index, plane);
            }
            else if (this.IsOfType<SketchPoint>(2))
            {
                return SketchPointVectors.GetPointAt(this.GetItemAt<SketchPoint>(index), 0, plane);
            }
            else return null;
        }

        private Vector3D GetNumerics(int index, IGeometryFrame plane)
        {
            if (this.IsOfType<SketchLine>(1))
            {
                return SketchPointVectors.GetNumericsAt(this.GetItemAt<SketchLine>(0), index, plane);
            }
            else if (this.IsOfType<SketchPoint>(2))
            {
                return SketchPointVectors.GetNumericsAt(this.GetItemAt<SketchPoint>(index), 0, plane);
            }
            else return new Vector3D();
        }

        private protected override Transformation GetTransformation()
        {
            var first = GetNumerics(0, null);
            var second = GetNumerics(1, null);

            return CalculateOrientation(first, second, SketchInternal.plane);
        }

        #region ICloneable Members
        /// <summary>
        /// Creates a serialization surrogate object for PointsDistanceConstraint.
        /// </summary>
        /// <returns></returns>
        public override SketchItemSurrogate ConvertToSurrogate() { return new PointsDistanceConstraintSurrogate(this); }
        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public override object Clone()
        {
            return new PointsDistanceConstraint(this);
        }

        #endregion
    }
}
