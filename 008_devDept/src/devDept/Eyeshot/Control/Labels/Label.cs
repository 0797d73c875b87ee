using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Control.Labels
{
	/// <summary>
	/// An item drawn at a point of a viewport, on top of the scene. A viewport keeps its labels in
	/// its <see cref="LabelList"/>; labels are picked and selected apart from the entities.
	/// </summary>
	public abstract partial class Label : ICloneable
	{
		/// <summary>
		/// How the width of a label is measured.
		/// </summary>
		public enum widthMethodType
		{
			/// <summary>In screen pixels, the same at every zoom.</summary>
			Pixels,
			/// <summary>In world units, scaling with the zoom.</summary>
			World
		}

		protected Label(Point3D position)
		{
			Position = position;
			Visible = true;
			Selectable = true;
		}

		/// <summary>
		/// Copies another label's point and states; the point is copied, not shared.
		/// </summary>
		protected Label(Label another)
		{
			Position = another.Position == null ? null : new Point3D(another.Position.X, another.Position.Y, another.Position.Z);
			Visible = another.Visible;
			Selectable = another.Selectable;
			Selected = another.Selected;
		}

		/// <summary>
		/// Gets or sets the world point the label is drawn at.
		/// </summary>
		public Point3D Position { get; set; }

		public bool Visible { get; set; }

		public bool Selected { get; set; }

		public bool Selectable { get; set; }

		public abstract object Clone();
	}
}
