using devDept.Eyeshot;
using devDept.Eyeshot.Fem;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of an I-section beam material: the section sizes over the material data.
	/// The C and T sections store the same sizes.
	/// </summary>
	public class FemMaterialBeamISurrogate : MaterialSurrogate
	{
		public FemMaterialBeamISurrogate(MaterialBeamI matBeamI) : base(matBeamI) { }

		public double Width { get; set; }

		public double Height { get; set; }

		public double Flange { get; set; }

		public double Web { get; set; }

		protected override Material ConvertToObject()
		{
			MaterialBeamI material = new MaterialBeamI(Name, Diffuse, Young, Poisson, YieldStrength, Density, CoeffOfThermalExp, Width, Height, Flange, Web);
			CopyDataToObject(material);
			return material;
		}

		protected override void CopyDataFromObject(Material material)
		{
			MaterialBeamI beam = (MaterialBeamI)material;
			Width = beam.Width;
			Height = beam.Height;
			Flange = beam.Flange;
			Web = beam.Web;

			base.CopyDataFromObject(material);
		}
	}
}
