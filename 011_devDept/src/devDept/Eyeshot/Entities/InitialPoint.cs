using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// A point where the intersection of two surfaces starts or ends: its 3D position, its
	/// parameters (u, v) on the first surface and (s, t) on the second, and the edge it lies on, if any.
	/// </summary>
	public class InitialPoint : Point3D
	{
		public double u, v, s, t;

		/// <summary>
		/// Index of the edge the point lies on; -1 for none.
		/// </summary>
		public int EdgeIndex = -1;

		/// <summary>
		/// Whether an intersection branch has already been traced from this point.
		/// </summary>
		public bool Processed;

		/// <summary>
		/// Whether the point lies on an edge between tangent faces.
		/// </summary>
		public bool OnTangentEdge;

		/// <summary>
		/// Whether the point lies on the boundary of a face.
		/// </summary>
		internal bool onFaceBoundary;

		/// <summary>
		/// Classification code the intersection tracer gives the point (negative codes mark points to skip).
		/// </summary>
		internal int Status;

		/// <summary>
		/// Surface whose trim curve the point starts, and whether that is the first surface of the pair.
		/// </summary>
		internal Surface startPointCurveOwner;
		internal bool ownerIsFirstSurface;

		/// <summary>
		/// Index of the trim curve the point was found on, and that trim curve.
		/// </summary>
		internal int trimCurveIndex;
		internal TrimCurve trimCurve;

		/// <summary>
		/// Whether the trim the point lies on runs along V, so that the branch is traced along V unless the caller says otherwise.
		/// </summary>
		internal bool isoDirOfTrim;

		/// <summary>
		/// Direction of the crossing at the point (set with its parameters from the point matched across an edge); null when not known.
		/// </summary>
		internal Vector3D Tangent;

		public InitialPoint(double x, double y, double z, double u, double v, double s, double t) : base(x, y, z)
		{
			this.u = u;
			this.v = v;
			this.s = s;
			this.t = t;
		}

		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
