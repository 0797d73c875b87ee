/*
 * Wraps a Tria6 element for serialization. ConvertToObject rebuilds it from the saved Connection
 * and Material, then the base copies the remaining data onto it.
 */
using devDept.Eyeshot.Fem;
using devDept.Geometry;

namespace devDept.Serialization
{
	public class FemTria6Surrogate : FemElement2DSurrogate
	{

		public FemTria6Surrogate(Tria6 tria6) : base(tria6) { }

		protected override Element ConvertToObject()
		{
			Tria6 element = new Tria6(Connection, Material);
			base.CopyDataToObject(element);
			return element;
		}



	}



}
