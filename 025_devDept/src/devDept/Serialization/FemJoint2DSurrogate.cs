using devDept.Eyeshot.Fem;

namespace devDept.Serialization
{
	/// <summary>
	/// Shared part of the surrogates of joints: the local axes and the stiffnesses along them.
	/// </summary>
	public abstract class FemJoint2DSurrogate : FemElementSurrogate
	{
		protected FemJoint2DSurrogate(Joint2D joint) : base(joint) { }

		public ProtoArray<double> Rotation { get; set; }

		public double[] Stiffness { get; set; }

		protected override void CopyDataFromObject(Element element)
		{
			Joint2D joint = (Joint2D)element;
			Rotation = joint.RotationMatrix?.ToProtoArray();
			Stiffness = joint.Stiffness;
			base.CopyDataFromObject(element);
		}
	}
}
