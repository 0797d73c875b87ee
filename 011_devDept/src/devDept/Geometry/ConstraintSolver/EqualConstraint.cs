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
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal MeasureKind[] measures = new MeasureKind[2];

		protected EqualConstraint(EqualConstraint another) : base(another)
		{
			// Measures are copied into this instance's own array, not shared with the source.
			SetFirstMeasure(another.GetFirstMeasure());
			SetSecondMeasure(another.GetSecondMeasure());
		}

		internal EqualConstraint(SketchModel context)
			: base(context)
		{
			almv = true;
		}

		internal EqualConstraint(SketchModel context, SketchCurve sketchCurve1, SketchCurve sketchCurve2)
			: base(context)
		{
			akva(sketchCurve1);
			akva(sketchCurve2);
			// The ratio starts at 1.0 so the two measures are made equal, not proportional.
			almt.albx(1.0);
			almv = true;
		}

		protected EqualConstraint(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			SetFirstMeasure((MeasureKind)info.GetValue(StringTable.GetString(922896287), typeof(MeasureKind)));
			SetSecondMeasure((MeasureKind)info.GetValue(StringTable.GetString(922896265), typeof(MeasureKind)));
		}

		/// <summary>
		/// Only the first measure is checked.
		/// </summary>
		public bool IsEqualLength()
		{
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

		internal override IEnumerable<Scalar> GetResidualTerms()
		{
			Scalar[] array = new Scalar[2];
			for (int i = 0; i < 2; i++)
			{
				SketchCurve sketchCurve = akvc(i);
				// Each curve's term follows its own measure, so a length can be equated with a
				// radius or diameter; a value outside the enum leaves the slot null.
				switch (measures[i])
				{
					case MeasureKind.Length:
						array[i] = sketchCurve.__nb826355f5fa11af61b31f393();
						break;
					case MeasureKind.Radius:
						array[i] = sketchCurve.__ne9ad0d1b981601a2f72c7402();
						break;
					case MeasureKind.Diameter:
						// Diameter is built as twice the radius term, so radius 3 yields 6.
						array[i] = sketchCurve.__ne9ad0d1b981601a2f72c7402() * (Scalar)2.0;
						break;
				}
			}
			// Residual is first measure minus second times the ratio term; with ratio 1, lengths 5
			// and 5 give 0, so the solver drives this toward zero.
			var item = array[0] - array[1] * (Scalar)almt;
			yield return item;
		}

		private protected override Transformation BuildTransformation()
		{
			return TransformationFactory.hlr(__n7edf6051b93105024d46c80a().AuxiliaryData);
		}

		private protected override void WriteXmlAttributes(XmlTextWriter writer)
		{
			writer.WriteAttributeString(StringTable.GetString(922896242), measures[0].ToString());
			writer.WriteAttributeString(StringTable.GetString(922896224), measures[1].ToString());
		}

		private protected override void ReadXmlAttributes(XmlNode node)
		{
			// A missing attribute keeps the current measure, so older XML loads as Length.
			if (node.Attributes[StringTable.GetString(922896242)] != null)
			{
				NumberParser.ukl(node.Attributes[StringTable.GetString(922896242)].Value, ref measures[0]);
			}
			if (node.Attributes[StringTable.GetString(922896224)] != null)
			{
				NumberParser.ukl(node.Attributes[StringTable.GetString(922896224)].Value, ref measures[1]);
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
			// The copy keeps this constraint's measures but binds the new curves.
			EqualConstraint equalConstraint = new EqualConstraint(__n7edf6051b93105024d46c80a(), curve1, curve2);
			equalConstraint.SetFirstMeasure(GetFirstMeasure());
			equalConstraint.SetSecondMeasure(GetSecondMeasure());
			return equalConstraint;
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue(StringTable.GetString(922896287), GetFirstMeasure());
			info.AddValue(StringTable.GetString(922896265), GetSecondMeasure());
		}

		internal enum MeasureKind : byte
		{
			Length,
			Radius,
			Diameter
		}
	}
}
