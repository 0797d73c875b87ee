using System;
using System.Linq;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a sketch item (point, curve or constraint); each item kind has its own
	/// subclass, made by the item's ConvertToSurrogate.
	/// </summary>
	public abstract class SketchItemSurrogate : Surrogate<SketchItem>
	{
		/// <summary>The id of the item within its sketch.</summary>
		public int Id;

		protected SketchItemSurrogate()
		{
		}

		protected SketchItemSurrogate(SketchItem item) : base(item)
		{
		}

		protected override void CopyDataFromObject(SketchItem item)
		{
			Id = item.GetId() != null ? item.GetId().value : 0;
		}

		/// <summary>
		/// A new item of the kind this surrogate is named after (its name less "Surrogate"), outside
		/// any sketch, with the stored data.
		/// </summary>
		protected override SketchItem ConvertToObject()
		{
			Type type = typeof(SketchItem).Assembly.GetType(typeof(SketchItem).Namespace + "." + GetType().Name.Substring(0, GetType().Name.Length - "Surrogate".Length), true);
			SketchItem item = (SketchItem)Activator.CreateInstance(type, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public, null, new object[] { null }, null);
			CopyDataToObject(item);
			return item;
		}

		protected override void CopyDataToObject(SketchItem item)
		{
			item.SetId(new Geometry.ConstraintSolver.Id(Id));
		}

		/// <summary>
		/// A null surrogate gives a null item.
		/// </summary>
		public static implicit operator SketchItem(SketchItemSurrogate surrogate)
		{
			return (object)surrogate == null ? null : surrogate.ConvertToObject();
		}

		public static implicit operator SketchItemSurrogate(SketchItem source)
		{
			return (object)source == null ? null : source.ConvertToSurrogate();
		}
	}

	/// <summary>A constraint's copy: its item data and the ids of the curves it binds.</summary>
	public abstract class ConstraintSurrogate : SketchItemSurrogate
	{
		public int[] EntityIds;

		protected ConstraintSurrogate(Constraint constraint) : base(constraint)
		{
			EntityIds = constraint.GetEntities().Select(e => e.GetId() != null ? e.GetId().value : 0).ToArray();
		}
	}

	/// <summary>A value constraint's copy: also its value and whether it is a reference.</summary>
	public abstract class ValueConstraintSurrogate : ConstraintSurrogate
	{
		public double Value;

		public bool Reference;

		protected ValueConstraintSurrogate(ValueConstraint constraint) : base(constraint)
		{
			Value = constraint.GetValue();
			Reference = constraint.Reference;
		}

		protected override void CopyDataToObject(SketchItem item)
		{
			base.CopyDataToObject(item);
			ValueConstraint constraint = (ValueConstraint)item;
			constraint.SetValue(Value);
			constraint.Reference = Reference;
		}
	}

	/// <summary>A curve's copy: its item data and whether it is fixed or for construction.</summary>
	public abstract class SketchCurveSurrogate : SketchItemSurrogate
	{
		public bool Fixed, Construction;

		protected SketchCurveSurrogate(SketchCurve curve) : base(curve)
		{
			Fixed = curve.Fixed;
			Construction = curve.Construction;
		}
	}
}
