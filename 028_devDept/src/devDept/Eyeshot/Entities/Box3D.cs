namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Class Box3D, represents a 3D box.
	/// </summary>
	internal sealed class Box3D
	{

		/// <summary>
		/// Stores a as the minimum corner and b as the maximum exactly as passed; nothing swaps or
		/// checks them, so callers must pass min first.
		/// </summary>
		public Box3D(Geometry.Point3D a, Geometry.Point3D b)
		{
			SetMinCorner(a);
			SetMaxCorner(b);
		}

		public Geometry.Point3D GetMinCorner()
		{

			return MinCorner;
		}

		/// <summary>
		/// Replaces the corner without comparing it to the maximum.
		/// </summary>
		public void SetMinCorner(Geometry.Point3D value)
		{

			MinCorner = value;
		}

		public Geometry.Point3D GetMaxCorner()
		{

			return MaxCorner;
		}

		public void SetMaxCorner(Geometry.Point3D value)
		{

			MaxCorner = value;
		}

		#region Fields

		/// <summary>
		/// The minimum corner of the box.
		/// </summary>
		private Geometry.Point3D MinCorner;
		
		/// <summary>
		/// The maximum corner of the box.
		/// </summary>
		private Geometry.Point3D MaxCorner;

		#endregion Fields

	} // End of class
} // End of namespace
