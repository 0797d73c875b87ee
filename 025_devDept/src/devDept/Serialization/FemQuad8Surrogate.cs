/*
 * Wraps a Quad8 element for serialization. ConvertToObject rebuilds it from the saved Connection
 * and Material, then the base copies the remaining data onto it.
 */
using devDept.Eyeshot.Fem;
using devDept.Geometry;

namespace devDept.Serialization
{
	public class FemQuad8Surrogate : FemElement2DSurrogate
	{

		public FemQuad8Surrogate(Quad8 quad8) : base(quad8) { }

		protected override Element ConvertToObject()
		{
			Quad8 element = new Quad8(Connection, Material);
			base.CopyDataToObject(element);
			return element;
		}




	}



}
