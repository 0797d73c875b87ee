using devDept.Geometry;

namespace devDept.Eyeshot.Milling
{
	/// <summary>
	/// Where and in what units a part is machined: the part geometry and the setup plane whose
	/// frame the toolpaths are computed in.
	/// </summary>
	public class Setup
	{
		private Plane plane = Plane.XY;

		/// <summary>
		/// Gets or sets the part geometry.
		/// </summary>
		public GeometryBase Geometry { get; set; }

		/// <summary>
		/// Gets or sets the setup plane.
		/// </summary>
		public Plane Plane
		{
			get { return plane; }
			set { plane = value; }
		}

		/// <summary>
		/// Gets or sets the raw material; null when not known.
		/// </summary>
		public Stock Stock { get; set; }

		/// <summary>
		/// Gets or sets the units of the geometry.
		/// </summary>
		public linearUnitsType Units { get; set; }

		/// <summary>
		/// Gets the transformation from the setup frame to the model: world XY onto the setup plane.
		/// </summary>
		public Transformation Transformation
		{
			get { return new Align3D(Plane.XY, plane); }
		}

		/// <summary>
		/// Gets the transformation from the model into the setup frame, the inverse of <see cref="Transformation"/>.
		/// </summary>
		internal Transformation toSetupCSTransformation
		{
			get { return new Align3D(plane, Plane.XY); }
		}
	}
}
