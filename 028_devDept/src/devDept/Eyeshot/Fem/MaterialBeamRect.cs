using System;
using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Material of a beam whose section is given by its sizes, the first two being the width and the
	/// height; the full rectangle of those sizes is the section drawn. The section kinds deriving from
	/// it compute their properties from all of their sizes.
	/// </summary>
	[Serializable]
	public class MaterialBeamRect : MaterialBeam
	{
		public double Width;
		public double Height;

		public MaterialBeamRect(string name, Color diffuse, double young, double poisson, double yield, double density, double coeffOfThermExp, double[] dimensions)
			: base(name, diffuse, young, poisson, yield, density, coeffOfThermExp)
		{
			Width = dimensions[0];
			Height = dimensions[1];
			ComputeSectionProperties(dimensions);
		}

		public MaterialBeamRect(Material mat, double[] dimensions)
			: this(mat.Name, mat.Diffuse, mat.Young, mat.Poisson, mat.YieldStrength, mat.Density, mat.CoeffOfThermalExp, dimensions)
		{
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		protected MaterialBeamRect(MaterialBeamRect another) : base(another)
		{
			Width = another.Width;
			Height = another.Height;
		}

		/// <summary>
		/// The properties of the full rectangle: the area, the inertias about v (across the width) and
		/// w (across the height), the torsion constant of a rectangle and the distance of the corners'
		/// outer fibre.
		/// </summary>
		internal override void ComputeSectionProperties(double[] dimensions)
		{
			double w = dimensions[0];
			double h = dimensions[1];
			double a = Math.Max(w, h);
			double b = Math.Min(w, h);

			SectionArea = w * h;
			Iv = h * w * w * w / 12;
			Iw = w * h * h * h / 12;
			TorsionK = a * b * b * b * (1.0 / 3 - 0.21 * b / a * (1 - b * b * b * b / (12 * a * a * a * a)));
			anyu = Math.Max(w / 2, h / 2);
		}

		public override void ComputeBeamVertices(Element el, Vector3D v, Vector3D w, Node no1, double deviation)
		{
			MaterialBeamRect mat = (MaterialBeamRect)el.Material;
			SetBeamVertices(el, RectangleOutline(no1, v, w, mat.Height / 2, mat.Width / 2));
		}

		public override object Clone()
		{
			return new MaterialBeamRect(this);
		}
	}
}
