using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Represents an axis-aligned bounding box defined by two corner points.
	/// </summary>
	internal sealed class Box3D
	{
		Point3D min;
		Point3D max;

		/// <summary>
		/// Initializes a new instance of the <see cref="Box3D"/> class.
		/// </summary>
		/// <param name="a">Minimum corner.</param>
		/// <param name="b">Maximum corner.</param>
		public Box3D(Point3D a, Point3D b)
		{
			// Corners are stored as given: nothing checks or swaps them, so callers must pass the
			// component-wise smaller point as a.
			SetMinCorner(a);
			SetMaxCorner(b);
		}

		/// <summary>Gets the minimum corner.</summary>
		public Point3D GetMinCorner() { return min; }
		/// <summary>Sets the minimum corner.</summary>
		public void SetMinCorner(Point3D a) { min = a; }
		/// <summary>Gets the maximum corner.</summary>
		public Point3D GetMaxCorner() { return max; }
		/// <summary>Sets the maximum corner.</summary>
		public void SetMaxCorner(Point3D a) { max = a; }
	}
}
