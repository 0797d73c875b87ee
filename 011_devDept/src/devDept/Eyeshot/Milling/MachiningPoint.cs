using devDept.Geometry;

namespace devDept.Eyeshot.Milling
{
	/// <summary>
	/// An end point of a pass line with what it was made from: the key of the boundary it lies on,
	/// the angle there, whether it is an upper end, and the keys of the lines it links.
	/// </summary>
	internal sealed class MachiningPoint : Point3D
	{
		public readonly object mykey;

		public readonly double theta;

		public readonly bool upperL;

		public readonly int[] keyCopyL1;

		public readonly int[] keyCopyL2;

		public readonly int[] keyCopyL3;

		public MachiningPoint(Point3D point, object mykey, double theta, bool upperL, int[] keyCopyL1, int[] keyCopyL2, int[] keyCopyL3)
			: base(point.X, point.Y, point.Z)
		{
			this.mykey = mykey;
			this.theta = theta;
			this.upperL = upperL;
			this.keyCopyL1 = keyCopyL1;
			this.keyCopyL2 = keyCopyL2;
			this.keyCopyL3 = keyCopyL3;
		}
	}
}
