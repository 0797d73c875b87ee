/*
 * Turns stored surrogate data back into a Hexa8 element, built from Connection and Material, then
 * runs CopyDataToObject on it.
 */
using System.Collections.Generic;
using devDept.Eyeshot.Fem;

namespace devDept.Serialization
{
	public class FemHexa8Surrogate : FemElement3DSurrogate
	{
		public FemHexa8Surrogate(Hexa8 hexa8) : base(hexa8) { }

		protected override Element ConvertToObject()
		{
			var hexa8 = new Hexa8((IEnumerable<int>)Connection, Material);
			CopyDataToObject(hexa8);
			return hexa8;
		}
	}
}
