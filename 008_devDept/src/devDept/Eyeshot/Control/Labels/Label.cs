using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Control.Labels
{
	/// <summary>
	/// An item drawn at a point of a viewport, on top of the scene. A viewport keeps its labels in
	/// its <see cref="LabelList"/>; labels are picked and selected apart from the entities, but the
	/// selection code treats a picked label as an entity, so a label is one, with its point as its
	/// only vertex.
	/// </summary>
	public abstract partial class Label : Entity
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
			_vertices = new Point3D[] { position };
			UpdateBoundingBox();
		}

		/// <summary>
		/// Copies another label: its point (a copy, not shared) and its attributes and states.
		/// </summary>
		protected Label(Label another) : base(another)
		{
			Selected = another.Selected;
		}

		/// <summary>
		/// Gets or sets the world point the label is drawn at; transforming the label moves it.
		/// </summary>
		public Point3D Position
		{
			get { return _vertices[0]; }
			set { _vertices[0] = value; UpdateBoundingBox(); }
		}
	}
}
