/*
 * Keeps a chosen measure of two sketch curves (length, radius or diameter) in a fixed ratio for
 * the constraint solver. Each curve's measure kind sits in a two-slot array indexed like the
 * entities. GetResiduals turns each kind into a solver term and yields one residual that is zero
 * when the ratio holds. The kinds are carried through cloning, binary serialization, XML
 * attributes and CreateConstraint copies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml;

namespace devDept.Geometry.ConstraintSolver
{
	[Serializable]
	public class EqualConstraint : ValueConstraint
	{
		/// <summary>
		/// Slot 0 applies to entity 0 and slot 1 to entity 1. Both start as Length, the enum's zero
		/// value, until a setter, deserializer or XML reader changes them.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal MeasureKind[] measures = new MeasureKind[2];

		protected EqualConstraint(EqualConstraint another) : base(another)
		{
			SetFirstMeasure(another.GetFirstMeasure());
			SetSecondMeasure(another.GetSecondMeasure());
		}

		internal EqualConstraint(Sketch context)
			: base(context)
		{
			isReferenceSet = true;
		}

		internal EqualConstraint(Sketch context, SketchCurve sketchCurve1, SketchCurve sketchCurve2)
			: base(context)
		{
			AddEntity(sketchCurve1);
			AddEntity(sketchCurve2);
			// A ratio of 1.0 makes the residual first minus second, so the two measures must be
			// equal.
			valueParam.SetValue(1.0);
			isReferenceSet = true;
		}

		protected EqualConstraint(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			SetFirstMeasure((MeasureKind)info.GetValue(StringResources.GetString(922896287), typeof(MeasureKind)));
			SetSecondMeasure((MeasureKind)info.GetValue(StringResources.GetString(922896265), typeof(MeasureKind)));
		}

		public bool IsEqualLength()
		{
			// Only the first slot is checked, so a Length/Radius pair still reports true.
			return GetFirstMeasure() == MeasureKind.Length;
		}

		internal MeasureKind GetFirstMeasure()
		{
			return measures[0];
		}

		internal void SetFirstMeasure(MeasureKind value)
		{
			measures[0] = value;
		}

		internal MeasureKind GetSecondMeasure()
		{
			return measures[1];
		}

		internal void SetSecondMeasure(MeasureKind value)
		{
			measures[1] = value;
		}

		internal override IEnumerable<Scalar> GetResiduals()
		{
			Scalar[] array = new Scalar[2];
			for (int i = 0; i < 2; i++)
			{
				SketchCurve sketchCurve = GetEntity(i);
				switch (measures[i])
				{
					case MeasureKind.Length:
						array[i] = sketchCurve.GetLengthTerm();
						break;
					case MeasureKind.Radius:
						array[i] = sketchCurve.GetRadiusTerm();
						break;
					case MeasureKind.Diameter:
						// Diameter is twice the radius term, so a circle of radius 3 contributes
						// 6.
						array[i] = sketchCurve.GetRadiusTerm() * (Scalar)2.0;
						break;
				}
			}
			// Lengths 10 and 4 with valueParam 2.5 give 10 - 4 * 2.5 = 0, so the constraint is
			// satisfied.
			var item = array[0] - array[1] * (Scalar)valueParam;
			yield return item;
		}

		private protected override Transformation BuildTransformation()
		{
			return TransformationFactory.FromOrientation(GetDocument().AuxiliaryData);
		}

		private protected override void WriteXmlAttributes(XmlTextWriter writer)
		{
			writer.WriteAttributeString(StringResources.GetString(922896242), measures[0].ToString());
			writer.WriteAttributeString(StringResources.GetString(922896224), measures[1].ToString());
		}

		private protected override void ReadXmlAttributes(XmlNode node)
		{
			// When an attribute is absent, its slot keeps its current value.
			if (node.Attributes[StringResources.GetString(922896242)] != null)
			{
				NumberParser.ParseEnumInto(node.Attributes[StringResources.GetString(922896242)].Value, ref measures[0]);
			}
			if (node.Attributes[StringResources.GetString(922896224)] != null)
			{
				NumberParser.ParseEnumInto(node.Attributes[StringResources.GetString(922896224)].Value, ref measures[1]);
			}
		}

		public override devDept.Serialization.SketchItemSurrogate ConvertToSurrogate()
		{
			return new devDept.Serialization.EqualConstraintSurrogate(this);
		}

		public override object Clone()
		{
			return new EqualConstraint(this);
		}

		internal override Constraint CreateConstraint(SketchCurve curve1, SketchCurve curve2 = null)
		{
			EqualConstraint equalConstraint = new EqualConstraint(GetDocument(), curve1, curve2);
			// Copying both kinds makes the new constraint compare the same quantities on the new
			// curves, with the ratio at 1.0 from the constructor.
			equalConstraint.SetFirstMeasure(GetFirstMeasure());
			equalConstraint.SetSecondMeasure(GetSecondMeasure());
			return equalConstraint;
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue(StringResources.GetString(922896287), GetFirstMeasure());
			info.AddValue(StringResources.GetString(922896265), GetSecondMeasure());
		}

		internal enum MeasureKind : byte
		{
			Length,
			Radius,
			Diameter
		}
	}
}
