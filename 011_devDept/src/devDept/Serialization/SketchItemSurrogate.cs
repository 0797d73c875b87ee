using System;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a sketch item (point, curve or constraint); each item kind has its own
	/// subclass, made by the item's ConvertToSurrogate.
	/// </summary>
	public abstract class SketchItemSurrogate : Surrogate<SketchItem>
	{
		protected SketchItemSurrogate()
		{
		}

		protected SketchItemSurrogate(SketchItem item) : base(item)
		{
		}

		/// <summary>
		/// Nothing at this level: the id and the owning sketch are given by the sketch the item is
		/// added to, not read back from the file.
		/// </summary>
		protected override void CopyDataToObject(SketchItem item)
		{
		}

		protected override void CopyDataFromObject(SketchItem item)
		{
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
}
