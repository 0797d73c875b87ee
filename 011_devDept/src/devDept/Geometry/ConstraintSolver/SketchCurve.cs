using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// A curve of a sketch: it lists the constraints that bind it and the child curves (its points)
    /// it is built from, and gives its points as solver expressions.
    /// </summary>
    [Serializable]
    public abstract class SketchCurve : SketchItem
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal List<Constraint> constraints = new List<Constraint>();

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<SketchCurve> subCurves = new List<SketchCurve>();

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private SketchCurve parentCurve;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool isFixed, construction;

        /// <summary>The copy takes no constraints and no children: the sketch and the subclass add them.</summary>
        protected SketchCurve(SketchCurve another) : base(another)
        {
            isFixed = another.isFixed;
            construction = another.construction;
        }

        /// <summary>The new curve is added to the sketch it is made in.</summary>
        internal SketchCurve(Sketch model) : base(model)
        {
            if (model != null)
                model.AddCurve(this);
        }

        protected SketchCurve(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            constraints = (List<Constraint>)info.GetValue("constraints", typeof(List<Constraint>));
            subCurves = (List<SketchCurve>)info.GetValue("subCurves", typeof(List<SketchCurve>));
            parentCurve = (SketchCurve)info.GetValue("parentCurve", typeof(SketchCurve));
            isFixed = info.GetBoolean("fixed");
            construction = info.GetBoolean("construction");
        }

        /// <summary>The curve this one is a part of (a line for its end points), or null.</summary>
        public SketchCurve ParentCurve { get { return parentCurve; } }

        /// <summary>The curves this one is made of, in the order they were added.</summary>
        public IEnumerable<SketchCurve> SubCurves { get { return subCurves; } }

        /// <summary>The constraints that bind this curve.</summary>
        public IEnumerable<Constraint> Constraints { get { return constraints; } }

        /// <summary>A fixed curve keeps its place: the solver takes none of its unknowns.</summary>
        public bool Fixed
        {
            get { return isFixed; }
            set { isFixed = value; }
        }

        /// <summary>A construction curve helps to place others and gives no geometry of its own.</summary>
        public bool Construction
        {
            get { return construction; }
            set { construction = value; }
        }

        /// <summary>Makes child a part of this curve and returns it.</summary>
        internal T AddChild<T>(T child) where T : SketchCurve
        {
            child.parentCurve = this;
            subCurves.Add(child);
            return child;
        }

        /// <summary>The entity drawn for this curve (the one being synchronized, while Synch runs), or null.</summary>
        internal Eyeshot.Entities.Entity GetEntity()
        {
            return synchTarget ?? entityLink.GetPartnerValue();
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [NonSerialized]
        private Eyeshot.Entities.Entity synchTarget;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<SketchCurve> linkedCurves = new List<SketchCurve>();

        /// <summary>Writes the solved geometry of this curve to the given entity, drawn on the sketch plane.</summary>
        public void Synch(Eyeshot.Entities.ICurve curve, Plane plane)
        {
            synchTarget = (Eyeshot.Entities.Entity)curve;
            try
            {
                ApplyToEntity();
            }
            finally
            {
                synchTarget = null;
            }
        }

        /// <summary>Unbinds the curve from every constraint it lists.</summary>
        public void ClearConstraints()
        {
            constraints.Clear();
        }

        /// <summary>The curves linked to this one.</summary>
        public SketchCurve[] GetLinkedCurves()
        {
            return linkedCurves.ToArray();
        }

        /// <summary>Links curve to this one (once).</summary>
        public void AddLinkedCurve(SketchCurve curve)
        {
            if (!linkedCurves.Contains(curve))
                linkedCurves.Add(curve);
        }

        /// <summary>Unlinks curve; false when it was not linked.</summary>
        public bool DeleteLinkedCurve(SketchCurve curve)
        {
            return linkedCurves.Remove(curve);
        }

        /// <summary>The points of the curve (its ends, centre or control points).</summary>
        public IEnumerable<SketchPoint> Vertices => EnumeratePoints();

        /// <summary>The points the solver walks from this curve.</summary>
        internal virtual IEnumerable<SketchPoint> EnumeratePoints()
        {
            yield break;
        }

        /// <summary>The characteristic points of the curve (start and end, or centre) as expressions.</summary>
        internal virtual IEnumerable<ExpVector> YieldCurveNTuple()
        {
            foreach (SketchPoint point in EnumeratePoints())
                yield return point.ToExpVector();
        }

        /// <summary>The frame the curve's expressions are written in; null for the sketch plane.</summary>
        internal virtual IVectorSet GetAxesType()
        {
            return null;
        }

        /// <summary>The point at parameter t (0 at the start, 1 at the end).</summary>
        internal virtual ExpVector EvaluateAt(Scalar t)
        {
            return null;
        }

        /// <summary>The derivative of EvaluateAt at t.</summary>
        internal virtual ExpVector TangentAt(Scalar t)
        {
            return null;
        }

        /// <summary>The centre of a round curve, or null.</summary>
        internal virtual ExpVector GetEvaluation()
        {
            return null;
        }

        /// <summary>The radius of a round curve as an expression, or null.</summary>
        internal virtual Scalar GetInverseLookup()
        {
            return GetRadiusTerm();
        }

        internal virtual Scalar GetRadiusTerm()
        {
            return null;
        }

        internal virtual Scalar GetLengthTerm()
        {
            return null;
        }

        internal virtual Scalar GetStartParameter() => 0.0;

        internal virtual Scalar GetEndParameter() => 1.0;

        internal virtual ExpVector GetStartPoint() => EvaluateAt(GetStartParameter());

        internal virtual void TransformBy(Transformation transf)
        {
        }

        public virtual void Reverse()
        {
        }

        /// <summary>Writes the solved geometry back to the linked entity.</summary>
        internal virtual void ApplyToEntity()
        {
        }

        internal virtual Eyeshot.Entities.ICurve ToEyeshotCurve()
        {
            return null;
        }

        internal override bool HasChanges()
        {
            foreach (SketchCurve child in subCurves)
                if (child.HasChanges())
                    return true;
            return base.HasChanges();
        }

        /// <summary>Destroying a curve destroys its constraints and its parts.</summary>
        private protected override void OnDestroyed()
        {
            foreach (Constraint constraint in constraints.ToArray())
                constraint.Destroy();
            foreach (SketchCurve child in subCurves)
                child.Destroy();
        }

        /// <summary>A curve of the given type name (as WriteXml writes it), made in model.</summary>
        internal static SketchCurve FromId(string type, Sketch model)
        {
            Type curveType = typeof(SketchCurve).Assembly.GetType(typeof(SketchCurve).Namespace + "." + type, true);
            return (SketchCurve)Activator.CreateInstance(curveType, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { model }, null);
        }

        internal override void WriteXml(XmlTextWriter writer)
        {
            writer.WriteStartElement("curve");
            writer.WriteAttributeString("type", GetType().Name);
            if (construction)
                writer.WriteAttributeString("construction", construction.ToString());
            base.WriteXml(writer);
            foreach (SketchCurve child in subCurves)
                child.WriteXml(writer);
            writer.WriteEndElement();
        }

        /// <summary>Reads the id and attributes, then the children in the order WriteXml wrote them.</summary>
        internal override void ReadXml(XmlNode node)
        {
            base.ReadXml(node);
            int i = 0;
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name != "curve" || i >= subCurves.Count)
                    continue;
                subCurves[i++].ReadXml(child);
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("constraints", constraints);
            info.AddValue("subCurves", subCurves);
            info.AddValue("parentCurve", parentCurve);
            info.AddValue("fixed", isFixed);
            info.AddValue("construction", construction);
        }
    }

    /// <summary>A point of a sketch; its two coordinates are solver unknowns.</summary>
    [Serializable]
    public class SketchPoint : SketchCurve
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal Param X = new Param("x"), Y = new Param("y");

        protected SketchPoint(SketchPoint another) : base(another)
        {
            X = another.X.ToContext();
            Y = another.Y.ToContext();
        }

        internal SketchPoint(Sketch model) : base(model)
        {
        }

        protected SketchPoint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            X = new Param("x", info.GetDouble("x"));
            Y = new Param("y", info.GetDouble("y"));
        }

        internal void SetPosition(double x, double y)
        {
            X.SetValue(x);
            Y.SetValue(y);
        }

        /// <summary>Moves the point to the projection of p on the sketch's work plane.</summary>
        internal void SetPosition(Point3D p)
        {
            Sketch model = GetDocument();
            Point2D q = model != null ? model.WorkPlane.Project(p) : new Point2D(p.X, p.Y);
            SetPosition(q.X, q.Y);
        }

        /// <summary>Moves the point to the origin of the sketch plane and fixes it there.</summary>
        public void FixToOrigin(out PointFixedConstraint fix)
        {
            SetPosition(0, 0);
            fix = new PointFixedConstraint(GetDocument(), this);
        }

        /// <summary>The point in the coordinates of the sketch plane.</summary>
        public Point2D PlanePosition => new Point2D(X.GetValue(), Y.GetValue());

        /// <summary>The point on the sketch's work plane (on XY when it has no sketch).</summary>
        public Point3D Position
        {
            get
            {
                Sketch model = GetDocument();
                return model != null ? model.WorkPlane.PointAt(X.GetValue(), Y.GetValue()) : new Point3D(X.GetValue(), Y.GetValue(), 0);
            }
            set { SetPosition(value); }
        }

        internal ExpVector ToExpVector()
        {
            return new ExpVector(X, Y, 0.0);
        }

        /// <summary>True when both points stand at the same place, within the geometry tolerance.</summary>
        internal bool IsCoincident(SketchPoint other)
        {
            return ReferenceEquals(this, other) || Math.Abs(X.GetValue() - other.X.GetValue()) <= Utility.ZeroTolerance && Math.Abs(Y.GetValue() - other.Y.GetValue()) <= Utility.ZeroTolerance;
        }

        internal override IEnumerable<Param> EnumerateParams()
        {
            yield return X;
            yield return Y;
        }

        internal override IEnumerable<ExpVector> YieldCurveNTuple()
        {
            yield return ToExpVector();
        }

        internal override ExpVector EvaluateAt(Scalar t) => ToExpVector();

        internal override ExpVector TangentAt(Scalar t) => new ExpVector(0.0, 0.0, 0.0);

        internal override ExpVector GetStartPoint() => ToExpVector();

        internal override bool HasChanges() => X.changed || Y.changed;

        internal override void TransformBy(Transformation transf)
        {
            Point3D p = transf * new Point3D(X.GetValue(), Y.GetValue(), 0);
            SetPosition(p.X, p.Y);
        }

        internal override void ApplyToEntity()
        {
            if (GetEntity() is Eyeshot.Entities.Point point)
                point.Position = Position;
        }

        private protected override void WriteXmlAttributes(XmlTextWriter writer)
        {
            writer.WriteAttributeString("x", NumberParser.ToInvariantString(X.GetValue()));
            writer.WriteAttributeString("y", NumberParser.ToInvariantString(Y.GetValue()));
        }

        private protected override void ReadXmlAttributes(XmlNode node)
        {
            SetPosition(NumberParser.ParseDouble(node.Attributes["x"].Value), NumberParser.ParseDouble(node.Attributes["y"].Value));
        }

        public override object Clone() => new SketchPoint(this);

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("x", X.GetValue());
            info.AddValue("y", Y.GetValue());
        }
    }

    /// <summary>A straight segment between two sketch points.</summary>
    [Serializable]
    public class SketchLine : SketchCurve, ISketchCurve
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private SketchPoint startPoint, endPoint;

        protected SketchLine(SketchLine another) : base(another)
        {
            startPoint = AddChild((SketchPoint)another.startPoint.Clone());
            endPoint = AddChild((SketchPoint)another.endPoint.Clone());
        }

        internal SketchLine(Sketch model) : base(model)
        {
            startPoint = AddChild(new SketchPoint(model));
            endPoint = AddChild(new SketchPoint(model));
        }

        internal SketchLine(Sketch model, SketchPoint start, SketchPoint end) : base(model)
        {
            startPoint = AddChild(start);
            endPoint = AddChild(end);
        }

        protected SketchLine(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            startPoint = (SketchPoint)info.GetValue("start", typeof(SketchPoint));
            endPoint = (SketchPoint)info.GetValue("end", typeof(SketchPoint));
        }

        public SketchPoint StartPoint => startPoint;

        public SketchPoint EndPoint => endPoint;

        internal override IEnumerable<SketchPoint> EnumeratePoints()
        {
            yield return startPoint;
            yield return endPoint;
        }

        internal override ExpVector EvaluateAt(Scalar t)
        {
            ExpVector start = startPoint.ToExpVector();
            return start + (endPoint.ToExpVector() - start) * t;
        }

        internal override ExpVector TangentAt(Scalar t) => endPoint.ToExpVector() - startPoint.ToExpVector();

        internal override Scalar GetLengthTerm() => (endPoint.ToExpVector() - startPoint.ToExpVector()).Magnitude();

        public override void Reverse()
        {
            SketchPoint start = startPoint;
            startPoint = endPoint;
            endPoint = start;
        }

        internal override void ApplyToEntity()
        {
            if (GetEntity() is Eyeshot.Entities.Line line)
            {
                line.StartPoint = startPoint.Position;
                line.EndPoint = endPoint.Position;
            }
        }

        internal override Eyeshot.Entities.ICurve ToEyeshotCurve() => new Eyeshot.Entities.Line(startPoint.Position, endPoint.Position);

        public override object Clone() => new SketchLine(this);

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("start", startPoint);
            info.AddValue("end", endPoint);
        }
    }

    /// <summary>A circle of a sketch: a centre point and a radius unknown.</summary>
    [Serializable]
    public class SketchCircle : SketchCurve
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private SketchPoint center;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal Param radius = new Param("radius");

        protected SketchCircle(SketchCircle another) : base(another)
        {
            center = AddChild((SketchPoint)another.center.Clone());
            radius = another.radius.ToContext();
        }

        internal SketchCircle(Sketch model) : base(model)
        {
            center = AddChild(new SketchPoint(model));
        }

        protected SketchCircle(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            center = (SketchPoint)info.GetValue("center", typeof(SketchPoint));
            radius = new Param("radius", info.GetDouble("radius"));
        }

        public SketchPoint Center => center;

        public double Radius
        {
            get => radius.GetValue();
            set => radius.SetValue(value);
        }

        internal override IEnumerable<SketchPoint> EnumeratePoints()
        {
            yield return center;
        }

        internal override IEnumerable<Param> EnumerateParams()
        {
            yield return radius;
        }

        internal override bool HasChanges() => radius.changed || base.HasChanges();

        /// <summary>One turn per unit parameter, starting on the sketch's X axis.</summary>
        internal override ExpVector EvaluateAt(Scalar t)
        {
            Scalar angle = t * (2 * Math.PI);
            return center.ToExpVector() + new ExpVector(Scalar.Cos(angle) * radius, Scalar.Sin(angle) * radius, 0.0);
        }

        internal override ExpVector TangentAt(Scalar t)
        {
            Scalar angle = t * (2 * Math.PI);
            Scalar speed = (Scalar)radius * (2 * Math.PI);
            return new ExpVector(-Scalar.Sin(angle) * speed, Scalar.Cos(angle) * speed, 0.0);
        }

        internal override ExpVector GetEvaluation() => center.ToExpVector();

        internal override Scalar GetRadiusTerm() => radius;

        internal override Scalar GetLengthTerm() => (Scalar)radius * (2 * Math.PI);

        internal override void TransformBy(Transformation transf)
        {
            double factor = Math.Abs(transf.ScaleFactorX);
            if (transf.IsScaleFactorUniform())
                Radius *= factor;
        }

        internal override void ApplyToEntity()
        {
            if (GetEntity() is Eyeshot.Entities.Circle circle)
            {
                circle.Center = center.Position;
                circle.Radius = Math.Abs(Radius);
            }
        }

        internal override Eyeshot.Entities.ICurve ToEyeshotCurve() => new Eyeshot.Entities.Circle(GetDocument().WorkPlane, center.Position, Math.Abs(Radius));

        private protected override void WriteXmlAttributes(XmlTextWriter writer)
        {
            writer.WriteAttributeString("radius", NumberParser.ToInvariantString(Radius));
        }

        private protected override void ReadXmlAttributes(XmlNode node)
        {
            Radius = NumberParser.ParseDouble(node.Attributes["radius"].Value);
        }

        public override object Clone() => new SketchCircle(this);

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("center", center);
            info.AddValue("radius", Radius);
        }
    }

    /// <summary>
    /// A circular arc of a sketch from its start point to its end point, counterclockwise about its
    /// centre; the end point is held at the start point's distance from the centre.
    /// </summary>
    [Serializable]
    public class SketchArc : SketchCurve, ISketchCurve
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private SketchPoint center, startPoint, endPoint;

        protected SketchArc(SketchArc another) : base(another)
        {
            center = AddChild((SketchPoint)another.center.Clone());
            startPoint = AddChild((SketchPoint)another.startPoint.Clone());
            endPoint = AddChild((SketchPoint)another.endPoint.Clone());
        }

        internal SketchArc(Sketch model) : base(model)
        {
            center = AddChild(new SketchPoint(model));
            startPoint = AddChild(new SketchPoint(model));
            endPoint = AddChild(new SketchPoint(model));
        }

        internal SketchArc(Sketch model, SketchPoint center, SketchPoint start, SketchPoint end) : base(model)
        {
            this.center = AddChild(center);
            startPoint = AddChild(start);
            endPoint = AddChild(end);
        }

        protected SketchArc(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            center = (SketchPoint)info.GetValue("center", typeof(SketchPoint));
            startPoint = (SketchPoint)info.GetValue("start", typeof(SketchPoint));
            endPoint = (SketchPoint)info.GetValue("end", typeof(SketchPoint));
        }

        public SketchPoint Center => center;

        public SketchPoint StartPoint => startPoint;

        public SketchPoint EndPoint => endPoint;

        internal override IEnumerable<SketchPoint> EnumeratePoints()
        {
            yield return startPoint;
            yield return endPoint;
            yield return center;
        }

        /// <summary>Zero when the end point lies on the circle through the start point.</summary>
        internal override IEnumerable<Scalar> EnumerateBasisValues()
        {
            yield return (endPoint.ToExpVector() - center.ToExpVector()).Magnitude() - GetRadiusTerm();
        }

        internal override ExpVector GetEvaluation() => center.ToExpVector();

        internal override Scalar GetRadiusTerm() => (startPoint.ToExpVector() - center.ToExpVector()).Magnitude();

        private Scalar StartAngle()
        {
            ExpVector start = startPoint.ToExpVector() - center.ToExpVector();
            return Scalar.Atan2(start.y, start.x);
        }

        /// <summary>The counterclockwise angle from the start point to the end point, in (0, 2pi].</summary>
        private double SweepAngle()
        {
            double start = Math.Atan2(startPoint.Y.GetValue() - center.Y.GetValue(), startPoint.X.GetValue() - center.X.GetValue());
            double end = Math.Atan2(endPoint.Y.GetValue() - center.Y.GetValue(), endPoint.X.GetValue() - center.X.GetValue());
            double sweep = end - start;
            while (sweep <= 0)
                sweep += 2 * Math.PI;
            return sweep;
        }

        internal override ExpVector EvaluateAt(Scalar t)
        {
            Scalar angle = StartAngle() + t * SweepAngle();
            Scalar r = GetRadiusTerm();
            return center.ToExpVector() + new ExpVector(Scalar.Cos(angle) * r, Scalar.Sin(angle) * r, 0.0);
        }

        internal override ExpVector TangentAt(Scalar t)
        {
            Scalar angle = StartAngle() + t * SweepAngle();
            Scalar speed = GetRadiusTerm() * SweepAngle();
            return new ExpVector(-Scalar.Sin(angle) * speed, Scalar.Cos(angle) * speed, 0.0);
        }

        internal override Scalar GetLengthTerm() => GetRadiusTerm() * SweepAngle();

        internal override ExpVector GetStartPoint() => startPoint.ToExpVector();

        public override void Reverse()
        {
            SketchPoint start = startPoint;
            startPoint = endPoint;
            endPoint = start;
        }

        internal override Eyeshot.Entities.ICurve ToEyeshotCurve()
        {
            double start = Math.Atan2(startPoint.Y.GetValue() - center.Y.GetValue(), startPoint.X.GetValue() - center.X.GetValue());
            return new Eyeshot.Entities.Arc(GetDocument().WorkPlane, center.Position, GetRadiusTerm().Evaluate(), start, start + SweepAngle());
        }

        public override object Clone() => new SketchArc(this);

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("center", center);
            info.AddValue("start", startPoint);
            info.AddValue("end", endPoint);
        }
    }
}
