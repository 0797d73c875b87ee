/*
 * Rebuilds a Joint3D from the fields it inherits through the 2D joint surrogate.
 */
using devDept.Eyeshot.Fem;
using devDept.Geometry;

namespace devDept.Serialization
{
	public class FemJoint3DSurrogate : FemJoint2DSurrogate
	{
		public FemJoint3DSurrogate(Joint3D joint3D) : base(joint3D) { }

		protected override Element ConvertToObject()
		{
            // Converts Rotation to a two-dimensional double array; if ToArray returns any other
            // shape, the as cast yields null.
            double[,] rotation = Extensions.ToArray<double>(Rotation) as double[,];
			// Reads Connection[0] and Connection[1], so Connection must hold at least two entries.
			var joint3D = new Joint3D(Connection[0], Connection[1], rotation, Stiffness);
			CopyDataToObject(joint3D);
			return joint3D;
		}
	}
}
