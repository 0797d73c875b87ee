/*
 * Wraps a Hexa8 element for serialization. ConvertToObject rebuilds it from the saved Connection
 * and Material, then the base copies the remaining data onto it.
 */
using devDept.Eyeshot.Fem;
using devDept.Geometry;

namespace devDept.Serialization
{
	public class FemHexa8Surrogate : FemElement3DSurrogate
	{
		public FemHexa8Surrogate(Hexa8 hexa8) : base(hexa8) { }

		protected override Element ConvertToObject()
		{
			Hexa8 element = new Hexa8(Connection, Material);
			base.CopyDataToObject(element);

			return element;
		}
	}



}
