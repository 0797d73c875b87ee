/*
 * Wraps a Tetra4 element for serialization. ConvertToObject rebuilds it from the saved Connection
 * and Material, then the base copies the remaining data onto it.
 */
using devDept.Eyeshot.Fem;
using devDept.Geometry;

namespace devDept.Serialization
{
	public class FemTetra4Surrogate : FemElement3DSurrogate
	{

		public FemTetra4Surrogate(Tetra4 tetra4) : base(tetra4) { }

		protected override Element ConvertToObject()
		{
			Tetra4 element = new Tetra4(Connection, Material);
			base.CopyDataToObject(element);

			return element;
		}



	}

}
