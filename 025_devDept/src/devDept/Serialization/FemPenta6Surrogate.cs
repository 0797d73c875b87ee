/*
 * Wraps a Penta6 element for serialization. ConvertToObject rebuilds it from the saved Connection
 * and Material, then the base copies the remaining data onto it.
 */
using devDept.Eyeshot.Fem;
using devDept.Geometry;

namespace devDept.Serialization
{
	public class FemPenta6Surrogate : FemElement3DSurrogate
	{

		public FemPenta6Surrogate(Penta6 penta6) : base(penta6) { }

		protected override Element ConvertToObject()
		{
			Penta6 element = new Penta6(Connection, Material);
			base.CopyDataToObject(element);

			return element;
		}
	}

}
