/*
 * Wraps a MaterialBeamT for serialization on top of FemMaterialBeamISurrogate. ConvertToObject
 * passes the inherited property fields plus Width, Height, Flange and Web to the constructor, then
 * the base copies the rest.
 */
using devDept.Eyeshot.Fem;
using devDept.Geometry;

namespace devDept.Serialization
{
	public class FemMaterialBeamTSurrogate : FemMaterialBeamISurrogate
	{
		public FemMaterialBeamTSurrogate(MaterialBeamT matBeamT) : base(matBeamT) { }

		protected override Eyeshot.Material ConvertToObject()
		{
			MaterialBeamT material = new MaterialBeamT(Name, Diffuse, Young, Poisson, YieldStrength, Density, CoeffOfThermalExp, Width, Height, Flange, Web);
			base.CopyDataToObject(material);
			return material;
		}
	}



}
