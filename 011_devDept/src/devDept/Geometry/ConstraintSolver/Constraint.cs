using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// A relation between sketch curves, given to the solver as residual equations that are zero
    /// when the relation holds.
    /// </summary>
    [Serializable]
    public abstract class Constraint : SketchItem
    {
        /// <summary>The side of a line a measure is taken on.</summary>
        internal enum ConstraintVariant : byte
        {
            PlusDirection,
            MinusDirection
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<SketchCurve> entities = new List<SketchCurve>();

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string name, description;

        /// <summary>The copy names the source's curves; they are swapped for the curves of the copy's sketch when read.</summary>
        protected Constraint(Constraint another) : base(another)
        {
            entities = new List<SketchCurve>(another.entities);
            name = another.name;
            description = another.description;
        }

        /// <summary>The new constraint is added to the sketch it is made in.</summary>
        internal Constraint(Sketch model) : base(model)
        {
            if (model != null)
                model.AddConstraint(this);
        }

        protected Constraint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            entities = (List<SketchCurve>)info.GetValue("entities", typeof(List<SketchCurve>));
            name = info.GetString("name");
            description = info.GetString("description");
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>Whether the sketch editor shows the constraint (a dimension or label); hidden ones get none.</summary>
        public bool Visible { get; set; } = true;

        /// <summary>Names the constraint after its kind and id, e.g. "PointsDistance 12".</summary>
        internal void SetDefaultName()
        {
            string kind = GetType().Name;
            if (kind.EndsWith("Constraint", StringComparison.Ordinal))
                kind = kind.Substring(0, kind.Length - "Constraint".Length);
            name = GetId() != null ? kind + " " + GetId() : kind;
        }

        /// <summary>Describes the constraint by its kind and the curves it binds.</summary>
        internal void SetDescription()
        {
            description = GetType().Name + "(" + string.Join(", ", entities.Select(e => e.GetType().Name + (e.GetId() != null ? " " + e.GetId() : ""))) + ")";
        }

        /// <summary>Binds one more curve; the curve lists this constraint from now on.</summary>
        internal void AddEntity(SketchCurve curve)
        {
            entities.Add(curve);
            if (curve != null && !curve.constraints.Contains(this))
                curve.constraints.Add(this);
        }

        /// <summary>The i-th curve, taken from this constraint's own sketch when it was copied from another.</summary>
        internal SketchCurve GetEntity(int i)
        {
            SketchCurve curve = entities[i];
            Sketch model = GetDocument();
            if (curve != null && model != null && !ReferenceEquals(curve.GetDocument(), model))
            {
                SketchCurve own = model.FindCurve(curve.GetId());
                if (own != null)
                    entities[i] = curve = own;
            }
            return curve;
        }

        internal T GetEntity<T>(int i) where T : SketchCurve
        {
            return (T)GetEntity(i);
        }

        internal void SetEntity(int i, SketchCurve curve)
        {
            SketchCurve old = entities[i];
            entities[i] = curve;
            if (old != null && !entities.Contains(old))
                old.constraints.Remove(this);
            if (curve != null && !curve.constraints.Contains(this))
                curve.constraints.Add(this);
        }

        internal SketchCurve[] GetEntities()
        {
            SketchCurve[] result = new SketchCurve[entities.Count];
            for (int i = 0; i < result.Length; i++)
                result[i] = GetEntity(i);
            return result;
        }

        /// <summary>The number of curves bound.</summary>
        internal int CurvesIndex()
        {
            return entities.Count;
        }

        /// <summary>True when exactly count curves are bound and all are of type T.</summary>
        internal bool Is<T>(int count) where T : SketchCurve
        {
            return entities.Count == count && entities.All(e => e is T);
        }

        /// <summary>The equations the solver drives to zero.</summary>
        internal abstract IEnumerable<Scalar> GetResiduals();

        internal override IEnumerable<Scalar> EnumerateBasisValues()
        {
            return GetResiduals();
        }

        /// <summary>The variant of a constraint that can hold in more than one way (side, handedness), or null.</summary>
        internal virtual Enum GetEnumValue()
        {
            return null;
        }

        internal virtual void SetEnumValue(Enum value)
        {
        }

        /// <summary>
        /// Picks the variant that holds best for the curves as they are now, so adding the
        /// constraint moves them as little as possible.
        /// </summary>
        internal void Check()
        {
            Enum current = GetEnumValue();
            if (current == null)
                return;
            Enum best = current;
            double bestError = double.MaxValue;
            foreach (Enum value in Enum.GetValues(current.GetType()))
            {
                SetEnumValue(value);
                double error = GetResiduals().Sum(r => Math.Abs(r.Evaluate()));
                if (error < bestError)
                {
                    bestError = error;
                    best = value;
                }
            }
            SetEnumValue(best);
        }

        /// <summary>The same kind of constraint on other curves, or null for a kind that cannot be made so.</summary>
        internal virtual Constraint CreateConstraint(SketchCurve a, SketchCurve b = null)
        {
            return null;
        }

        /// <summary>Finds a starting value for an unknown of the constraint itself; false when there is none.</summary>
        private protected virtual bool SolveClosestParameter()
        {
            return false;
        }

        /// <summary>The frame the constraint is drawn in.</summary>
        internal IVectorSet GetOrientation()
        {
            return GetDocument()?.AuxiliaryData;
        }

        /// <summary>Where the constraint's label stands (identity when the kind does not say).</summary>
        private protected virtual Transformation BuildTransformation()
        {
            return new Identity();
        }

        internal Transformation GetTransformation()
        {
            return BuildTransformation();
        }

        /// <summary>The frame of the sketch moved to the middle of p1-p2 and turned along it.</summary>
        internal static Transformation PointsTransformation(Vector3D p1, Vector3D p2, IVectorSet orientation)
        {
            Vector3D dir = p2 - p1;
            Transformation rotation = Math.Abs(dir.X) + Math.Abs(dir.Y) > 0 ? new Rotation(Math.Atan2(dir.Y, dir.X), Vector3D.AxisZ) : (Transformation)new Identity();
            Vector3D mid = (p1 + p2) / 2;
            return TransformationFactory.FromOrientation(orientation) * new Translation(mid) * rotation;
        }

        /// <summary>Placed between p and its foot on the line l1-l2, turned along the perpendicular.</summary>
        internal static Transformation PointLineTransformation(Vector3D l1, Vector3D l2, Vector3D p, IVectorSet orientation)
        {
            Vector3D dir = l2 - l1;
            double length2 = dir.X * dir.X + dir.Y * dir.Y + dir.Z * dir.Z;
            Vector3D foot = length2 > 0 ? l1 + dir * (((p.X - l1.X) * dir.X + (p.Y - l1.Y) * dir.Y + (p.Z - l1.Z) * dir.Z) / length2) : l1;
            return PointsTransformation(foot, p, orientation);
        }

        /// <summary>Unbinds the curves when the constraint goes.</summary>
        private protected override void OnDestroyed()
        {
            foreach (SketchCurve curve in entities)
                curve?.constraints.Remove(this);
        }

        /// <summary>A constraint of the given type name (as WriteXml writes it; kinds outside this namespace by full name), made in model.</summary>
        internal static Constraint FromId(string type, Sketch model)
        {
            Type constraintType = typeof(Constraint).Assembly.GetType(typeof(Constraint).Namespace + "." + type) ?? typeof(Constraint).Assembly.GetType(type, true);
            return (Constraint)Activator.CreateInstance(constraintType, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public, null, new object[] { model }, null);
        }

        internal override void WriteXml(XmlTextWriter writer)
        {
            writer.WriteStartElement("constraint");
            writer.WriteAttributeString("type", GetType().Namespace == typeof(Constraint).Namespace ? GetType().Name : GetType().FullName);
            Enum variant = GetEnumValue();
            if (variant != null)
                writer.WriteAttributeString("variant", variant.ToString());
            base.WriteXml(writer);
            foreach (SketchCurve curve in GetEntities())
            {
                writer.WriteStartElement("entity");
                writer.WriteAttributeString("id", curve.GetId().ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>The curves are found by the ids written, through the sketch's id aliases when it keeps them.</summary>
        internal override void ReadXml(XmlNode node)
        {
            base.ReadXml(node);
            Enum variant = GetEnumValue();
            if (variant != null && node.Attributes["variant"] != null)
                SetEnumValue((Enum)Enum.Parse(variant.GetType(), node.Attributes["variant"].Value));
            Sketch model = GetDocument();
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name != "entity")
                    continue;
                Id id = new Id(int.Parse(child.Attributes["id"].Value, System.Globalization.CultureInfo.InvariantCulture));
                Id alias;
                if (model.IdAliases != null && model.IdAliases.TryGetValue(id, out alias))
                    id = alias;
                AddEntity(model.FindCurve(id));
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("entities", entities);
            info.AddValue("name", name);
            info.AddValue("description", description);
        }
    }

    /// <summary>A constraint with a value: a driving dimension, or a measured one when it is a reference.</summary>
    [Serializable]
    public abstract class ValueConstraint : Constraint
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal Param valueParam = new Param("value");

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool reference;

        /// <summary>Set once the reference state was chosen, so it is not chosen again.</summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool isReferenceSet;

        protected ValueConstraint(ValueConstraint another) : base(another)
        {
            valueParam = another.valueParam.ToContext();
            reference = another.reference;
            isReferenceSet = another.isReferenceSet;
            DimPos = another.DimPos;
        }

        internal ValueConstraint(Sketch model) : base(model)
        {
        }

        protected ValueConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            valueParam = new Param("value", info.GetDouble("value"));
            reference = info.GetBoolean("reference");
            isReferenceSet = true;
        }

        /// <summary>Where the dimension line of the constraint's dimension is placed.</summary>
        public Point3D DimPos { get; set; }

        /// <summary>A reference constraint measures: its value follows the curves instead of moving them.</summary>
        public virtual bool Reference
        {
            get { return reference; }
            set { reference = value; }
        }

        internal virtual bool IsUnreferenced()
        {
            return !Reference;
        }

        public double GetValue()
        {
            return valueParam.GetValue();
        }

        public virtual void SetValue(double value)
        {
            valueParam.SetValue(value);
        }

        /// <summary>Takes the value the curves have now, read from the first residual with a zero value.</summary>
        internal void SetCurrentValue()
        {
            valueParam.SetValue(0);
            Scalar residual = GetResiduals().FirstOrDefault();
            if (residual != null)
                valueParam.SetValue(residual.Evaluate());
        }

        /// <summary>The value of a reference constraint is one more unknown.</summary>
        internal override IEnumerable<Param> EnumerateParams()
        {
            if (Reference)
                yield return valueParam;
        }

        private protected override void WriteXmlAttributes(XmlTextWriter writer)
        {
            writer.WriteAttributeString("value", NumberParser.ToInvariantString(GetValue()));
            writer.WriteAttributeString("reference", Reference.ToString());
        }

        private protected override void ReadXmlAttributes(XmlNode node)
        {
            SetValue(NumberParser.ParseDouble(node.Attributes["value"].Value));
            Reference = bool.Parse(node.Attributes["reference"].Value);
            isReferenceSet = true;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("value", GetValue());
            info.AddValue("reference", reference);
        }
    }

    /// <summary>A constraint on the positions of its points, measured in the sketch's frame.</summary>
    [Serializable]
    public abstract class HVConstraint : Constraint
    {
        protected HVConstraint(HVConstraint another) : base(another)
        {
        }

        internal HVConstraint(Sketch model) : base(model)
        {
        }

        protected HVConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>True for a horizontal constraint, false for a vertical one.</summary>
        public bool IsHorizontal => this is HorizontalConstraint;

        /// <summary>The i-th bound curve as a point expression in frame.</summary>
        internal virtual ExpVector EvaluateAt(int i, IVectorSet frame)
        {
            return CurveEvaluator.FirstVector(GetEntity(i), frame);
        }

        internal ExpVector GetStartPoint()
        {
            return EvaluateAt(0, GetDocument().AuxiliaryData);
        }

        internal ExpVector GetMidPoint()
        {
            return EvaluateAt(1, GetDocument().AuxiliaryData);
        }

        internal IVectorSet GetLocalPlane()
        {
            return GetDocument().AuxiliaryData;
        }
    }
}
