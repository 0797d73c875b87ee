using System;
using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Stores information about a 'C' (channel) shaped beam section: two flanges of thickness
	/// Flange, Width long, joined at one end by a web of thickness Web over the Height.
	/// </summary>
	[Serializable]
	public class MaterialBeamC : MaterialBeamI
	{
		/// <summary>
		/// The sizes are read in the order width, height, flange thickness, web thickness, as for the
		/// I section.
		/// </summary>
		public MaterialBeamC(string name, Color diffuse, double young, double poisson, double yield, double density, double coeffOfThermExp, double width, double height, double flange, double web)
			: base(name, diffuse, young, poisson, yield, density, coeffOfThermExp, width, height, flange, web)
		{
		}

		protected MaterialBeamC(MaterialBeamC another) : base(another)
		{
		}

		/// <summary>
		/// Distance of the centroid from the outer face of the web, along the flanges.
		/// </summary>
		private static double CentroidFromWeb(double w, double h, double f, double s)
		{
			double hi = h - 2 * f;
			double area = 2 * w * f + hi * s;
			return (f * w * w + hi * s * s / 2) / area;
		}

		/// <summary>
		/// Area, inertias about the centroidal axes (v across the width, w across the height), the
		/// torsion constant of the thin-walled open section and the farthest fibre from the centroid.
		/// For example w = 50, h = 100, flange 8, web 5: area 1220, centroid 17.25 from the web.
		/// </summary>
		internal override void ComputeSectionProperties(double[] dimensions)
		{
			double w = dimensions[0];
			double h = dimensions[1];
			double f = dimensions[2];
			double s = dimensions[3];

			double hi = h - 2 * f;
			double xc = CentroidFromWeb(w, h, f, s);

			SectionArea = 2 * w * f + hi * s;

			// Each part's own inertia plus its parallel-axis term about the centroid.
			Iv = 2 * (f * w * w * w / 12 + f * w * (w / 2 - xc) * (w / 2 - xc)) + hi * s * s * s / 12 + hi * s * (s / 2 - xc) * (s / 2 - xc);
			Iw = hi * hi * hi * s / 12 + 2 * (f * f * f * w / 12 + f * w * (hi + f) * (hi + f) / 4);

			TorsionK = (2 * w * f * f * f + hi * s * s * s) / 3;

			anyu = Math.Max(h / 2, Math.Max(xc, w - xc));
		}

		public override object Clone()
		{
			return new MaterialBeamC(this);
		}

		public override Serialization.MaterialSurrogate ConvertToSurrogate()
		{
			return new Serialization.FemMaterialBeamCSurrogate(this);
		}

		/// <summary>
		/// The outline uses the I section's twelve points, so its DrawBeam draws it: the web stands at
		/// the left end of the flanges, the points of its left face lying on the flanges' left ends.
		/// The centroid of the section is put on the node.
		/// </summary>
		public override void ComputeBeamVertices(Element el, Vector3D v, Vector3D w, Node no1, double deviation)
		{
			MaterialBeamC mat = (MaterialBeamC)el.Material;

			double h = mat.Height;
			double width = mat.Width;
			double f = mat.Flange;
			double s = mat.Web;
			double hi = h - 2 * f;
			double xc = CentroidFromWeb(width, h, f, s);

			Point3D[] b = new Point3D[12];

			// Bottom left corner of the section, the web's outer face at the left.
			Point3D origin = (Point3D)no1 - v * (h / 2) - w * xc;

			b[0] = origin;
			b[1] = origin + v * f;
			b[2] = b[1];
			b[3] = b[2] + v * hi;
			b[4] = b[3];
			b[5] = origin + v * h;
			b[6] = b[5] + w * width;
			b[7] = b[6] - v * f;
			b[8] = b[3] + w * s;
			b[9] = b[2] + w * s;
			b[10] = b[0] + v * f + w * width;
			b[11] = origin + w * width;

			if (el is Beam)
				((Beam)el).beamVerts = b;
			else
				((Beam2D)el).beamVerts = b;
		}
	}
}
