using devDept.Eyeshot;
using devDept.Eyeshot.Fem;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a square-section beam material: the side over the material data.
	/// </summary>
	public class FemMaterialBeamSquareSurrogate : MaterialSurrogate
	{
		public FemMaterialBeamSquareSurrogate(MaterialBeamSquare matBeamSquare) : base(matBeamSquare) { }

		public double Side { get; set; }

		protected override Material ConvertToObject()
		{
			MaterialBeamSquare material = new MaterialBeamSquare(Name, Diffuse, Young, Poisson, YieldStrength, Density, CoeffOfThermalExp, Side);
			CopyDataToObject(material);
			return material;
		}

		protected override void CopyDataFromObject(Material material)
		{
			Side = ((MaterialBeamSquare)material).Side;

			base.CopyDataFromObject(material);
		}
	}
}
