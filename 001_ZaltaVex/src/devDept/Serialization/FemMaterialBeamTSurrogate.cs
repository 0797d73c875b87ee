/*
 * Rebuilds a MaterialBeamT from fields inherited through the I-beam material surrogate, then runs
 * CopyDataToObject on it.
 */
using devDept.Eyeshot.Fem;
using devDept.Graphics;

namespace devDept.Serialization
{
	public class FemMaterialBeamTSurrogate : FemMaterialBeamISurrogate
	{
		public FemMaterialBeamTSurrogate(MaterialBeamT matBeamT) : base(matBeamT) { }

		protected override Material ConvertToObject()
		{
			// Argument order must match the MaterialBeamT constructor: name, Diffuse and the
			// material values first, then Width, Height, Flange and Web.
			var matBeamT = new MaterialBeamT(Name, Diffuse, Young, Poisson, YieldStrength, Density, CoeffOfThermalExp, Width, Height, Flange, Web);
			CopyDataToObject(matBeamT);
			return matBeamT;
		}
	}
}
