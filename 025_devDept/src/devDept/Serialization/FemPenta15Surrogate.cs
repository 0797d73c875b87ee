/*
 * Wraps a Penta15 element for serialization. ConvertToObject rebuilds it from the saved Connection
 * and Material, then the base copies the remaining data onto it.
 */
using devDept.Eyeshot.Fem;
using devDept.Geometry;

namespace devDept.Serialization
{
	public class FemPenta15Surrogate : FemElement3DSurrogate
	{

		public FemPenta15Surrogate(Penta15 penta15) : base(penta15) { }


		protected override Element ConvertToObject()
		{
			Penta15 element = new Penta15(Connection, Material);
			base.CopyDataToObject(element);
			return element;
		}




	}



}
