/*
 * Wraps a Quad4 element for serialization. ConvertToObject rebuilds it from the saved Connection
 * and Material, then the base copies the remaining data onto it.
 */
using devDept.Eyeshot.Fem;
using devDept.Geometry;

namespace devDept.Serialization
{
	public class FemQuad4Surrogate : FemElement2DSurrogate
	{

		public FemQuad4Surrogate(Quad4 quad4) : base(quad4) { }

		protected override Element ConvertToObject()
		{
			Quad4 element = new Quad4(Connection, Material);
			base.CopyDataToObject(element);
			return element;
		}









	}



}
