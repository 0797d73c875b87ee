using System;
using System.Runtime.Serialization;
using devDept.Geometry;

namespace devDept.Eyeshot
{
	/// <summary>
	/// A sheet of paper of a drawing: a block whose entities are drawn on a page of the given
	/// width and height, in the block's units.
	/// </summary>
	[Serializable]
	public class Sheet : Block, devDept.Graphics.IKeyedCollectionDisposableItem<Sheet>
	{
		public Sheet(linearUnitsType units, double width, double height, string name) : this(units, width, height, name, angleProjectionType.First)
		{
		}

		public Sheet(linearUnitsType units, double width, double height, string name, angleProjectionType angleProjection) : base(name)
		{
			Units = units;
			Width = width;
			Height = height;
			AngleProjection = angleProjection;
		}

		/// <summary>
		/// Copies <paramref name="another"/> with copies of its entities, which keep their
		/// tessellation when <paramref name="cloneTessellation"/> is set.
		/// </summary>
		protected Sheet(Sheet another, bool cloneTessellation) : base(another, false)
		{
			Width = another.Width;
			Height = another.Height;
			AngleProjection = another.AngleProjection;

			Entities.Clear();
			foreach (Entities.Entity entity in another.Entities)
				Entities.Add((Entities.Entity)(cloneTessellation ? entity.CloneWithTessellation() : entity.Clone()));
		}

		protected Sheet(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			Width = info.GetDouble(nameof(Width));
			Height = info.GetDouble(nameof(Height));
			AngleProjection = (angleProjectionType)info.GetValue(nameof(AngleProjection), typeof(angleProjectionType));
		}

		/// <summary>
		/// Gets or sets the width of the paper, in <see cref="Block.Units"/>.
		/// </summary>
		public double Width { get; set; }

		/// <summary>
		/// Gets or sets the height of the paper, in <see cref="Block.Units"/>.
		/// </summary>
		public double Height { get; set; }

		/// <summary>
		/// Gets or sets how the views of the sheet are arranged around the front view.
		/// </summary>
		public angleProjectionType AngleProjection { get; set; }

		public override object Clone()
		{
			return new Sheet(this, false);
		}

		/// <summary>
		/// Same as <see cref="Clone"/>, with the tessellation of the entities copied too.
		/// </summary>
		public virtual object CloneWithTessellation()
		{
			return new Sheet(this, true);
		}

		/// <summary>
		/// The sheet's serializable copy, which keeps the paper size and angle projection.
		/// </summary>
		public new virtual devDept.Serialization.SheetSurrogate ConvertToSurrogate()
		{
			return new devDept.Serialization.SheetSurrogate(this);
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue(nameof(Width), Width);
			info.AddValue(nameof(Height), Height);
			info.AddValue(nameof(AngleProjection), AngleProjection);
		}
	}

	/// <summary>
	/// How the views of a sheet are placed around the front view: first angle (the view from the
	/// left drawn on the right) or third angle (the view from the left drawn on the left).
	/// </summary>
	public enum angleProjectionType
	{
		First,
		Third
	}
}
