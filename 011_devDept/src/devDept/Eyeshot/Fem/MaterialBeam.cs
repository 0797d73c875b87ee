using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;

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
		public double SectionArea;

		public double Iv, Iw;

		public double TorsionK;

		public double anyu;

		/// <summary>
		/// Counter of the default names "Material_n" given by the constructors without a name.
		/// </summary>
		internal static int defaultNameCounter;

		public MaterialBeam(string name, Color diffuse, double young, double poisson, double yield, double density, double coeffOfThermExp)
			: base(name, diffuse)
		{
			Young = young;
			Poisson = poisson;
			YieldStrength = yield;
			Density = density;
			CoeffOfThermalExp = coeffOfThermExp;
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		protected MaterialBeam(MaterialBeam another) : base(another)
		{
			SectionArea = another.SectionArea;
			Iv = another.Iv;
			Iw = another.Iw;
			TorsionK = another.TorsionK;
			anyu = another.anyu;
		}

		/// <summary>
		/// Sets the section properties from the sizes of the section; each section kind reads its own sizes.
		/// </summary>
		internal virtual void ComputeSectionProperties(double[] dimensions)
		{
		}

		/// <summary>
		/// Computes the outline of the section at the first node of the element, in the plane of the
		/// local axes v and w, and keeps it in the element. The base outline is a square of the
		/// section's area.
		/// </summary>
		public virtual void ComputeBeamVertices(Element el, Vector3D v, Vector3D w, Node no1, double deviation)
		{
			double half = Math.Sqrt(((MaterialBeam)el.Material).SectionArea) / 2;
			SetBeamVertices(el, RectangleOutline(no1, v, w, half, half));
		}

		/// <summary>
		/// The four corners of a rectangle centred on the node, half sizes hv along v and hw along w,
		/// counter-clockwise about v x w, the beam direction.
		/// </summary>
		internal static Point3D[] RectangleOutline(Point3D center, Vector3D v, Vector3D w, double hv, double hw)
		{
			return new Point3D[]
			{
				center - v * hv - w * hw,
				center - v * hv + w * hw,
				center + v * hv + w * hw,
				center + v * hv - w * hw
			};
		}

		internal static void SetBeamVertices(Element el, Point3D[] vertices)
		{
			if (el is Beam)
				((Beam)el).beamVerts = vertices;
			else
				((Beam2D)el).beamVerts = vertices;
		}

		/// <summary>
		/// Adds the triangles of the beam, the section outline swept by beamLen along uNew: the end
		/// sections when asked and one face for each side of the outline, with their normals and, with
		/// colors, the colors of the plot values at the two ends. The base draws any convex outline.
		/// </summary>
		public virtual void DrawBeam(RenderContextBase context, Point3D[] beamVerts, Point3D no1New, Vector3D wNew, double beamLen, Vector3D uNew, Align3D al, double min, double max, double plotValue0, double plotValue1, bool solved, Color[] colorTable, bool drawStartSection, bool drawEndSection, List<Point3D> pts, List<Vector3D> normals, List<Color> colors, List<float> texCoords, bool withColors)
		{
			int n = beamVerts.Length;
			Point3D[] b = new Point3D[n];
			Point3D[] c = new Point3D[n];
			Vector3D aux = uNew * beamLen;
			for (int i = 0; i < n; i++)
			{
				b[i] = (Point3D)((ICloneable)beamVerts[i]).Clone();
				if (al != null)
					b[i].TransformBy(al);
				c[i] = b[i] + aux;
			}

			if (withColors)
				context.SetColorWireframe(Diffuse, false);

			if (drawStartSection)
			{
				if (withColors)
					aisa(solved, 3 * (n - 2), min, max, plotValue0, colorTable, colors, texCoords);
				Vector3D normal = -1 * uNew;
				for (int i = 1; i < n - 1; i++)
				{
					pts.AddRange(new Point3D[] { b[0], b[i], b[i + 1] });
					normals.AddRange(new Vector3D[] { normal, normal, normal });
				}
			}

			if (drawEndSection)
			{
				if (withColors)
					aisa(solved, 3 * (n - 2), min, max, plotValue1, colorTable, colors, texCoords);
				for (int i = 1; i < n - 1; i++)
				{
					pts.AddRange(new Point3D[] { c[0], c[i + 1], c[i] });
					normals.AddRange(new Vector3D[] { uNew, uNew, uNew });
				}
			}

			for (int i = 0; i < n; i++)
			{
				int j = (i + 1) % n;
				Vector3D side = Vector3D.Subtract(b[j], b[i]);
				Vector3D normal = Vector3D.Cross(uNew, side);
				normal.Normalize();
				AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
					normal, new Point3D[] { c[i], c[j], b[j], b[j], b[i], c[i] }, withColors);
			}
		}

		/// <summary>
		/// Adds one side face of the beam: two triangles given as six points, the first, second and
		/// last at the end of the beam and the others at its start, all with the face normal; with
		/// colors, the points take the color of the plot value at their end.
		/// </summary>
		protected void AddFaceData(double min, double max, double plotValue0, double plotValue1, bool solved, Color[] colorTable, List<Point3D> pts, List<Vector3D> normals, List<Color> colors, List<float> texCoords, Vector3D normal, Point3D[] facePoints, bool withColors)
		{
			pts.AddRange(facePoints);
			for (int i = 0; i < facePoints.Length; i++)
				normals.Add(normal);

			if (!withColors)
				return;

			for (int i = 0; i < facePoints.Length; i++)
			{
				bool atEnd = i == 0 || i == 1 || i == 5;
				aisa(solved, 1, min, max, atEnd ? plotValue1 : plotValue0, colorTable, colors, texCoords);
			}
		}

		/// <summary>
		/// Adds count times the color of a plot value: with a solution, the entry of the color table
		/// where the value falls between min and max, and the value's place in that range as texture
		/// coordinate; without one, the material color.
		/// </summary>
		protected void aisa(bool solved, int count, double min, double max, double plotValue, Color[] colorTable, List<Color> colors, List<float> texCoords)
		{
			Color color = Diffuse;
			float t = 0;
			if (solved)
			{
				t = max > min ? (float)Math.Min(1, Math.Max(0, (plotValue - min) / (max - min))) : 0;
				if (colorTable != null && colorTable.Length > 0)
					color = colorTable[(int)Math.Round(t * (colorTable.Length - 1))];
			}

			for (int i = 0; i < count; i++)
			{
				colors?.Add(color);
				texCoords?.Add(t);
			}
		}

		public override object Clone()
		{
			return new MaterialBeam(this);
		}
	}
}
