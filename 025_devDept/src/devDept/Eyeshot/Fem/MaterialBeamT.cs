using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Graphics;

namespace devDept.Eyeshot.Fem
{
	#region MaterialBeamT

	/// <summary>
	/// Represents a T-section material for beams.
	/// </summary>
	[Serializable]
	public class MaterialBeamT : MaterialBeamI
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the MaterialBeamT class.
		/// </summary>
		/// <param name="name">Name of the Material.</param>
		/// <param name="diffuse">Diffuse color of the Material.</param>
		/// <param name="young">Young Modulus value.</param>
		/// <param name="poisson">Poisson's Ratio value.</param>
		/// <param name="yield">Yield Stress value.</param>
		/// <param name="density">Density of Material.</param>
		/// <param name="coeffOfThermExp">Coefficient of Thermal Expansion of Material.</param>
		/// <param name="width">Width of T material.</param>
		/// <param name="height">Height of T material.</param>
		/// <param name="flange">Flange of T material.</param>
		/// <param name="web">Web of T material.</param>
		public MaterialBeamT(string name, Color diffuse, double young, double poisson, double yield, double density, double coeffOfThermExp, double width, double height, double flange, double web) : base(name, diffuse, young, poisson, yield, density, coeffOfThermExp, width, height, flange, web)
		{
		}

		/// <summary>
		/// Initializes a new instance of the MaterialBeamT class.
		/// </summary>
		/// <param name="diffuse">Diffuse color of the Material.</param>
		/// <param name="young">Young Modulus value.</param>
		/// <param name="poisson">Poisson's Ratio value.</param>
		/// <param name="yield">Yield Stress value.</param>
		/// <param name="density">Density of Material.</param>
		/// <param name="coeffOfThermExp">Coefficient of Thermal Expansion of Material.</param>
		/// <param name="width">Width of T material.</param>
		/// <param name="height">Height of T material.</param>
		/// <param name="flange">Flange of T material.</param>
		/// <param name="web">Web of T material.</param>
		[Obsolete("Use the constructor that accepts the name as first parameter instead.")]
		public MaterialBeamT(Color diffuse, double young, double poisson, double yield, double density, double coeffOfThermExp, double width, double height, double flange, double web) : this(string.Format(StringLookup.GetString(1159820884), MaterialBeam.InstanceCount++), diffuse, young, poisson, yield, density, coeffOfThermExp, width, height, flange, web)
		{
		}

		/// <summary>
		/// Initializes a new instance of the MaterialBeamT class.
		/// </summary>
		/// <param name="mat">Generic material.</param>
		/// <param name="width">Width of T material.</param>
		/// <param name="height">Height of T material.</param>
		/// <param name="flange">Flange of T material.</param>
		/// <param name="web">Web of T material.</param>
		public MaterialBeamT(Material mat, double width, double height, double flange, double web) : base(mat, width, height, flange, web)
		{
		}

		#endregion

		#region Copy Constructor

		/// <summary>
		/// Copy constructor
		/// </summary>
		protected MaterialBeamT(MaterialBeamT another) : base(another)
		{
		}

		#endregion

		#region Copy serialization

		/// <summary>
		/// Initializes a new instance of the MaterialBeamT class.
		/// </summary>
		protected MaterialBeamT(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Expects a as width, height, flange thickness, web thickness, in that order; results go
		/// into SectionArea, Iv, Iw, TorsionK and MaxFiberDistance.
		/// </summary>
		internal override void ComputeSectionProperties(double[] a)
		{
			double

							 width = a[0];
			double height = a[1];
			double flange = a[2];
			double web = a[3];

			// Web height is the part below the flange. A flange thicker than the height gives a
			// negative hw and meaningless results.
			double hw = height - flange;

			double b = width;

			// Flange rectangle plus web rectangle. Example: width 100, height 50, flange 10, web 8
			// gives hw 40 and area 1000 + 320 = 1320.
			SectionArea = b * flange + hw * web;

			// The centroid below is measured from the free end of the web, with the flange on top.
			// For the example, cg = (45*10*100 + 1600*8/2) / 1320 = 51400 / 1320, about 38.94.
			double hw2 = hw * hw;

			// center of gravity
			double cg = ((hw + flange / 2.0) * flange * b + hw2 * web / 2.0) / SectionArea;

	  //---------------  TORSION CONSTANT -----

			TorsionK = (b * flange * flange * flange + hw * web * web * web) / 3.0;

			Iv = (web * web * web * hw + (b * b * b) * flange) / 12.0;


						 //---------------  WARPING CONSTANT -----
			double sum1 = hw * hw * hw * web / 12.0;
			// Each rectangle's own term plus its parallel-axis term about cg. The flange centre
			// sits at hw + flange/2 and the web centre at hw/2.
			double sum2 = flange * flange * flange * width / 12.0;
			double sum3 = flange * width * ((hw + flange / 2.0) - cg) * ((hw + flange / 2.0) - cg);
			double sum4 = web * hw * ((cg - hw / 2.0) * (cg - hw / 2.0));

						 Iw = sum1 + sum2 + sum3 + sum4;

			// Larger of the distances from cg to the web end and to the flange top. For the
			// example this is max(11.06, 38.94) = 38.94.
			double cgH = System.Math.Max(height - cg, cg);
			// Half the width is also a candidate for the extreme fibre. For the example this gives
			// max(38.94, 50) = 50.
			MaxFiberDistance = System.Math.Max(cgH, width / 2.0);
		}

		/// <summary>
		/// Clones the object.
		/// </summary>
		/// <returns>Cloned object.</returns>
		public override object Clone()
		{
			return new MaterialBeamT(this);
		}

		/// <summary>
		/// Converts to Surrogate object.
		/// </summary>
		/// <returns>Surrogate object.</returns>
		public override devDept.Serialization.MaterialSurrogate ConvertToSurrogate()
		{
			return new devDept.Serialization.FemMaterialBeamTSurrogate(this);
		}

		/// <summary>
		/// Computes beam vertices given two base vectors v and w.
		/// Beam vertex results are stored in the beamVerts variable of
		/// the related element.
		/// Beam vertices definition order is shown below.
		/// </summary>
		/// <param name="el">Element beamVerts will be computed for.</param>
		/// <param name="v">Base vector 'v' vector.</param>
		/// <param name="w">Base vector 'w' vector.</param>
		/// <param name="no1">Node to be used as local 0,0,0 reference.</param>
		/// <param name="deviation">Deviation.</param>
		public override void ComputeBeamVertices(Element el, Vector3D v, Vector3D w, Node no1, double deviation)
		{
			// Casts the element material to MaterialBeamT, so it must be a T section and not
			// merely this instance's type.
			double

							 width = ((MaterialBeamT)el.Material).Width;
			double height = ((MaterialBeamT)el.Material).Height;
			double flange = ((MaterialBeamT)el.Material).Flange;
			double web = ((MaterialBeamT)el.Material).Web;

			double hw = height - flange;
			double hw2 = hw * hw;
			double area = width * flange + hw * web;

			Point3D[] pts;

			pts = new Point3D[8];

			Point3D showOffset;
			// *** evaluation center for offset of material ***
			double cgy = 0;

			// Same centroid formula as in ComputeSectionProperties, recomputed from the element's
			// own material.
			cgy = ((hw + flange / 2.0) * flange * width + hw2 * (web / 2.0)) / area;

			// Shifts the origin so that no1 lies on the section centroid; showOffset is then the
			// web end, cgy below no1 along v.
			showOffset = (Point3D)no1 - (cgy * v);

			// Left edge of the flange, at the level of the web end; pts[0] is raised from here to
			// the flange top.
			Point3D p0 = showOffset - w * (width / 2.0);

			// beamVerts definition order
			pts[0] = p0 + v * height;
			// Indices 0, 1, 2, 7 are the flange corners: top-left, top-right, bottom-right,
			// bottom-left.
			pts[1] = pts[0] + w * width;
			pts[7] = pts[0] - v * flange;
			pts[2] = pts[1] - v * flange;

			//beamVerts definition order
			pts[5] = showOffset - w * (web / 2.0);
			// Indices 5 and 4 are the web-end corners; 6 and 3 are where the web meets the flange
			// underside, because hw = height - flange.
			pts[4] = showOffset + w * (web / 2.0);
			pts[6] = pts[5] + v * hw;
			pts[3] = pts[4] + v * hw;

			// Any element that is not a Beam is cast to Beam2D, so other element types throw here.
			if (el is Beam)
			{
				((Beam)el).beamVerts = pts;
			}
			else
			{
				((Beam2D)el).beamVerts = pts;
			}
		}

		/// <summary>
		/// Draws beam in viewport.
		/// </summary>
		/// <param name="context">The context in we are drawing.</param>
		/// <param name="beamVerts">Beam vertices computed by MaterialBeam.</param>
		/// <param name="no1New">no1 node transformed, if a transformation is used.</param>
		/// <param name="wNew">w vector transformed, if a transformation is used.</param>
		/// <param name="beamLen">Beam length.</param>
		/// <param name="uNew">The u vector transformed, if a transformation is used.</param>
		/// <param name="al">The transformation.</param>
		/// <param name="min">Minimum plot varaible.</param>
		/// <param name="max">Maximum plot variable.</param>
		/// <param name="plotValue0">Plot variable at the starting point.</param>
		/// <param name="plotValue1">Plot variable at the end point.</param>
		/// <param name="solved">Indicates if problem was solved.</param>
		/// <param name="colorTable">Colors used for plotting.</param>
		/// <param name="drawStartSection"> Indicates if starting section has to be drawn or not.</param>
		/// <param name="drawEndSection">Indicates if end section has to be drawn or not.</param>
		/// <param name="pts">Point list.</param>
		/// <param name="normals">Normal vector to each triangle (i.e. every three points in vertex list)</param>
		/// <param name="colors">Color at each point, to be used if "withColors" is true.</param>
		/// <param name="texCoords">Texture coordinates.</param>
		/// <param name="withColors">
		/// Indicates if vertex colors have to be computed (i.e. some result)
		/// or are just the Material color of the beam (i.e. uniform cross section). 
		/// </param>
		public override void DrawBeam(RenderContextBase context, Point3D[] beamVerts, Point3D no1New, Vector3D wNew,
			 double beamLen, Vector3D uNew, Transformation al, double min, double max,
			 double plotValue0, double plotValue1, bool solved,
			 Color[] colorTable, bool drawStartSection, bool drawEndSection,
			 List<Point3D> pts, List<Vector3D> normals, List<Color> colors, List<float> texCoords, bool withColors)
		{
			// Six triangles per end cap: two for the web and four for the flange, three vertices
			// each. It must match the triangle count in each AddRange, because normals and colors
			// are added per vertex.
			const int vertsCount = 18;

			// Vertices definition order beamVerts (section 1)
			//
			// 5 ____4           _________
			// |  |__|          /         /|
			// |     |         /   1     / |
			// | 6  3|  to    /_________/  |
			// |__|__|        |         |  /
			// 7    2          |____0____|/
			//

			// Computing vertices
			var normOld = Vector3D.Cross(wNew, uNew);

			// Clones the points so that TransformBy does not alter the element's stored beamVerts.
			var p1Old = (Point3D)beamVerts[0].Clone();
			var p2Old = (Point3D)beamVerts[1].Clone();
			var p8Old = (Point3D)beamVerts[7].Clone();
			var p3Old = (Point3D)beamVerts[2].Clone();
			var p6Old = (Point3D)beamVerts[5].Clone();
			var p5Old = (Point3D)beamVerts[4].Clone();
			var p7Old = (Point3D)beamVerts[6].Clone();
			var p4Old = (Point3D)beamVerts[3].Clone();

			if (al != null)
			{
				p1Old.TransformBy(al);
				p2Old.TransformBy(al);
				p8Old.TransformBy(al);
				p3Old.TransformBy(al);
				p6Old.TransformBy(al);

				p7Old.TransformBy(al);
				p4Old.TransformBy(al);
				p5Old.TransformBy(al);
			}

			if (withColors)
			{
				// Sets the wireframe colour to the material colour when results colouring is
				// active.
				context.SetColorWireframe(Diffuse, false);
			}

			Vector3D normNew;

			int n;

			// First end
			if (drawStartSection)
			{
				if (withColors)
				{
					// Colours and texture coordinates are added before the points so that they
					// stay index-aligned with pts.
					AddVertexColors(solved, vertsCount, min, max, plotValue0, colorTable, colors, texCoords);
				}

				// The start cap faces backward along the beam axis.
				normNew = -1.0 * uNew;

				for (n = 0; n < vertsCount; n++)
				{
					normals.Add(normNew);
				}

				// Add points to list
				pts.AddRange(new Point3D[]
				{
					// Extreme face triangles (2 per faces + Start vertex of beam (p1,p2))	
					p6Old, p5Old, p4Old,    // first triangle of 6 ,3, 4
					p6Old, p4Old, p7Old,    // second triangle of 6, 4, 7
					p1Old, p8Old, p7Old,    //first face
					p1Old, p7Old, p4Old,
					p1Old, p4Old, p3Old,
					p1Old, p3Old ,p2Old
				});
			}

			// offset per lato end
			var lenU = uNew * beamLen;
			// The end-section points are the start points moved beamLen along uNew. They are
			// computed even when no end cap is drawn, because the side faces need them.
			var p1End = p1Old + lenU;
			var p2End = p2Old + lenU;
			var p8End = p8Old + lenU;
			var p3End = p3Old + lenU;
			var p6End = p6Old + lenU;
			var p5End = p5Old + lenU;
			var p7End = p7Old + lenU;
			var p4End = p4Old + lenU;

			// 2nd end
			if (drawEndSection)
			{
				if (withColors)
				{
					AddVertexColors(solved, vertsCount, min, max, plotValue1, colorTable, colors, texCoords);
				}

				// The end cap faces forward, and its triangles use the reverse winding of the
				// start cap so that they face outward.
				normNew = uNew;

				for (int i = 0; i < vertsCount; i++)
				{
					normals.Add(normNew);
				}

				// Add points to list for the 2nd end face of beam
				pts.AddRange(new Point3D[]
				{
					// Extreme face
					p6End,  p4End,  p5End,
					p6End,  p7End,  p4End,
					p1End,  p7End,  p8End,
					p1End,  p4End,  p7End,
					p1End,  p3End,  p4End,
					p1End,  p2End,  p3End
				});
			}

			// offset of vertices for each side of beam

			AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords, normOld, new
					Point3D[]
			{

									// Side is a square = 2 triangles
																	p2End,p1End,p1Old,//first triangle
																	p1Old, p2Old, p2End,
							}, withColors);

			// Each AddFaceData call adds one rectangular side as two triangles with a single
			// normal; colours blend from plotValue0 to plotValue1 along the length.
			AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords, wNew, new
					Point3D[]
			{
														// Side is a square = 2 triangles
																		p5End, p4End,  p5Old, //first
																		p4Old, p5Old, p4End,
							},
				 withColors);

			// This is the web side opposite the face drawn just before.
			AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords, -1 * wNew, new
					Point3D[]
			{
																	 // Side is a square = 2 triangles

																	 p7End, p6End, p6Old,
																	 p6Old, p7Old, p7End,
							},
				 withColors);

			// down to up 	

			AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords, -1 * normOld, new
					Point3D[]
			{
														// Side is a square = 2 triangles

																		p4End ,p3End, p3Old,
																		p3Old, p4Old, p4End,
							},
				 withColors);

			// These are the flange edge and underside faces; each normal must point away from the
			// solid, or lighting will shade the face as interior.
			AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords, wNew, new
					Point3D[]
			{
														// Side is a square = 2 triangles

																		p3End, p2End, p3Old,
																		p2Old, p3Old, p2End

							},
				 withColors);

			AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords, -1 * wNew, new
					Point3D[]
			{												// Side is a square = 2 triangles

																		p1End, p8End, p8Old,
																		p8Old, p1Old, p1End,
							},
				 withColors);

			AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords, -1 * normOld, new
					Point3D[]
			{												// Side is a square = 2 triangles

																		p8End, p7End, p8Old,
																		p7Old, p8Old, p7End,
							},
				 withColors);

			// This is the web end face, between corners 5 and 6.
			AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords, -1 * normOld, new
					Point3D[]
			{												// Side is a square = 2 triangles

																		p6End, p5End, p6Old,
																		p5Old, p6Old, p5End
							},
				 withColors);
		}

		#endregion
	}

	#endregion
}
