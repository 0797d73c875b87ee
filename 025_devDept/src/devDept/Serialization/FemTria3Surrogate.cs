/*
 * Wraps a Tria3 element for serialization. ConvertToObject rebuilds it from the saved Connection
 * and Material, then the base copies the remaining data onto it.
 */
using devDept.Eyeshot.Fem;
using devDept.Geometry;

namespace devDept.Serialization
{
	public class FemTria3Surrogate : FemElement2DSurrogate
	{

		public FemTria3Surrogate(Tria3 tria3) : base(tria3) { }

		protected override Element ConvertToObject()
		{
			Tria3 element = new Tria3(Connection, Material);
			base.CopyDataToObject(element);

			return element;
		}
	}



}
