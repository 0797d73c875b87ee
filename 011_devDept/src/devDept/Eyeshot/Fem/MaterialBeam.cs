using System;
using System.Drawing;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Material of a beam element: the elastic constants and the properties of its cross section
	/// (area, the inertias about the local V and W axes, the torsion constant and the distance of
	/// the outer fibre), which the section kinds set.
	/// </summary>
	[Serializable]
	public class MaterialBeam : Material
	{
		/// <summary>Cross-section area.</summary>
		public double SectionArea;

		/// <summary>Second moments of area about the local V and W axes.</summary>
		public double Iv, Iw;

		/// <summary>Torsion constant.</summary>
		public double TorsionK;

		/// <summary>Distance of the outer fibre from the section centre.</summary>
		public double anyu;

		public MaterialBeam(string name, Color diffuse, double young, double poisson, double yield, double density, double coeffOfThermExp)
			: base(name, diffuse)
		{
			Young = young;
			Poisson = poisson;
			YieldStrength = yield;
			Density = density;
			CoeffOfThermalExp = coeffOfThermExp;
		}
	}
}
