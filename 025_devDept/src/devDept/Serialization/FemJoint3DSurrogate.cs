/*
 * Wraps a Joint3D for serialization on top of the two-dimensional joint surrogate. ConvertToObject
 * rebuilds the joint from the first two Connection entries, Rotation as a matrix and Stiffness.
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
			object tmpRotation = Rotation.ToArray();
			// The as-cast gives a two-dimensional double array only when ToArray returned one; any
			// other result becomes null.
			var rotationMatrix = (tmpRotation as double[,]);
			
			Joint3D element=new Joint3D(Connection[0], Connection[1], rotationMatrix,Stiffness);
			base.CopyDataToObject(element);

			return element;
		}
	}



}
