/*
 * Wraps a MaterialBeamC for serialization on top of FemMaterialBeamISurrogate. ConvertToObject
 * passes the inherited property fields plus Width, Height, Flange and Web to the constructor, then
 * the base copies the rest.
 */
using devDept.Eyeshot.Fem;
using devDept.Geometry;

namespace devDept.Serialization
{
	public class FemMaterialBeamCSurrogate : FemMaterialBeamISurrogate
	{
		public FemMaterialBeamCSurrogate(MaterialBeamC matBeamC) : base(matBeamC) { }

		protected override Eyeshot.Material ConvertToObject()
		{
			MaterialBeamC material = new MaterialBeamC(Name, Diffuse, Young, Poisson, YieldStrength, Density, CoeffOfThermalExp, Width, Height, Flange, Web);
			base.CopyDataToObject(material);
			return material;
		}
	}



}
