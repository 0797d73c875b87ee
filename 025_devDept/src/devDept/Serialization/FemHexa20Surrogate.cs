/*
 * Wraps a Hexa20 element for serialization. ConvertToObject rebuilds it from the saved Connection
 * and Material, then the base copies the remaining data onto it.
 */
using devDept.Eyeshot.Fem;
using devDept.Geometry;

namespace devDept.Serialization
{
	public class FemHexa20Surrogate : FemElement3DSurrogate
	{

		public FemHexa20Surrogate(Hexa20 hexa20) : base(hexa20) { }


		protected override Element ConvertToObject()
		{
			Hexa20 element = new Hexa20(Connection, Material);
			base.CopyDataToObject(element);
			return element;
		}


	}



}
