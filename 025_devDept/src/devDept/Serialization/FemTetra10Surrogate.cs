/*
 * Wraps a Tetra10 element for serialization. ConvertToObject rebuilds it from the saved Connection
 * and Material, then the base copies the remaining data onto it.
 */
using devDept.Eyeshot.Fem;
using devDept.Geometry;

namespace devDept.Serialization
{
	public class FemTetra10Surrogate : FemElement3DSurrogate
	{

		public FemTetra10Surrogate(Tetra10 tetra10) : base(tetra10) { }

		protected override Element ConvertToObject()
		{
			Tetra10 element = new Tetra10(Connection, Material);
			base.CopyDataToObject(element);
			return element;
		}

	}



}
