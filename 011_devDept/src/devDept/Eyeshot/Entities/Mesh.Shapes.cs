/*
 * Generates procedural meshes (a torus, a helical spring tube with optional end caps, and an arrow
 * made of a cylinder and a cone), merges the vertex and triangle arrays of several meshes, and
 * slices a mesh with a plane into polylines. The public Create* factories instantiate the
 * requested Mesh subtype and call SetNature first. They then fill _vertices, cachedNormals,
 * TriangleIndices and edge arrays through BuildTorus or BuildArrow; torus and spring share
 * BuildTorus, which hands helical placement to ApplySpringTwist. The Section overloads funnel into
 * ComputeSection, which turns BoundaryPoint chains from computeSectionEdgesList into LinearPath
 * curves, optionally with the SharedEdge under each point. The remaining helpers test quad-tree
 * nodes against a plane, join open section chains at shared endpoints, and flag matching entries
 * of a sorted edge list.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Mesh : Entity, IFace, ICloneable, IFaceSelectable, ISelectableSubItems
	{
		/// <summary>
		/// Cuts the mesh with each plane in array order using CutMode.CloseIfClosed, so every cut
		/// acts on the result of the previous one; null entries are skipped.
		/// </summary>
		private static void AddPlanes(Mesh mesh, Plane[] planes)
		{
			foreach (Plane p in planes)
			{
				if (p != null)
				{
					mesh.CutWithPlane(p, CutMode.CloseIfClosed);
				}
			}
		}

        /// <summary>
        /// Collects each input mesh's _vertices array and triangle array, then lets MergeMeshParts
        /// write the combined arrays straight into a fresh mesh of the requested nature. An empty
        /// input array yields zero-length part arrays.
        /// </summary>
        internal static Mesh MergeMeshes(Mesh[] meshes, natureType aMeshNature, bool deepCopyTriangles)
		{
			// Builds merged verics array and an array of triangles arrays to be merged
			Point3D[][] arrayOfVertices = new Point3D[meshes.Length][];
			IndexTriangle[][] arrayOfIndexTriangles = new IndexTriangle[meshes.Length][];
			for (int i = 0; i < arrayOfVertices.Length; i++)
			{
				// The vertex array is handed over by reference; only the triangle arrays get an
				// optional copy.
				arrayOfVertices[i] = meshes[i]._vertices;
				// When set, each triangle array is copied into a new array of the same length
				// before merging, and the same flag is also passed on to MergeMeshParts.
				if (deepCopyTriangles)
				{
					arrayOfIndexTriangles[i] = new IndexTriangle[meshes[i].TriangleIndices.Length];
					meshes[i].TriangleIndices.CopyTo(arrayOfIndexTriangles[i], 0);
				}
				else
				{
					arrayOfIndexTriangles[i] = meshes[i].TriangleIndices;
				}
			}

			// Merged mesh
			Mesh mergedMesh = new Mesh(aMeshNature);

			// Actual merging done here
			MergeMeshParts(arrayOfVertices, arrayOfIndexTriangles, out mergedMesh._vertices, out mergedMesh.TriangleIndices, deepCopyTriangles);

			return mergedMesh;
		}

		#region CreateTorus

		/// <summary>
		/// Creates a mesh in the shape of a torus.
		/// </summary>
		/// <param name="majorRadius">Circular ring center radius (not considering the circular ring extension).</param>
		/// <param name="minorRadius">Circular ring radius.</param>
		/// <param name="sides">Number of sides used to approximate each circle.</param>
		/// <param name="rings">Number of rings (sections) used to approximate the circular ring.</param>
		public static Mesh CreateTorus(double majorRadius, double minorRadius, int sides, int rings)
		{
			return CreateTorus<Mesh>(majorRadius, minorRadius, sides, rings);
		}

		/// <summary>
		/// Creates a mesh in the shape of a torus.
		/// </summary>
		/// <param name="majorRadius">Circular ring center radius (not considering the circular ring extension).</param>
		/// <param name="minorRadius">Circular ring radius.</param>
		/// <param name="sides">Number of sides used to approximate each circle.</param>
		/// <param name="rings">Number of rings (sections) used to approximate the circular ring.</param>
		public static T CreateTorus<T>(double majorRadius, double minorRadius, int sides, int rings) where T : Mesh, new()
		{
			return CreateTorus<T>(majorRadius, minorRadius, sides, rings, natureType.Smooth);
		}

		/// <summary>
		/// Creates a mesh in the shape of a torus.
		/// </summary>
		/// <param name="majorRadius">Circular ring center radius (not considering the circular ring extension).</param>
		/// <param name="minorRadius">Circular ring radius.</param>
		/// <param name="sides">Number of sides used to approximate each circle.</param>
		/// <param name="rings">Number of rings (sections) used to approximate the circular ring.</param>
		/// <param name="meshNature">Nature of the mesh entity.</param>
		public static Mesh CreateTorus(double majorRadius, double minorRadius, int sides, int rings, natureType meshNature)
		{
			return CreateTorus<Mesh>(majorRadius, minorRadius, sides, rings, meshNature);
		}

		/// <summary>
		/// Creates a mesh in the shape of a torus.
		/// </summary>
		/// <param name="majorRadius">Circular ring center radius (not considering the circular ring extension).</param>
		/// <param name="minorRadius">Circular ring radius.</param>
		/// <param name="sides">Number of sides used to approximate each circle.</param>
		/// <param name="rings">Number of rings (sections) used to approximate the circular ring.</param>
		/// <param name="meshNature">Nature of the mesh entity.</param>
		public static T CreateTorus<T>(double majorRadius, double minorRadius, int sides, int rings, natureType meshNature) where T : Mesh, new()
		{
			// The nature is set before BuildTorus runs because BuildTorus reads nature to choose
			// the triangle type and whether to cache per-vertex normals.
			T torus = new T();

			// Edge style None means BuildTorus never creates edge lines for a torus, since it only
			// adds them for Sharp style on closed springs.
			torus.SetNature(meshNature, edgeStyleType.None);

			// BuildTorus returns false for radii below Utility.ZeroTolerance, fewer than 3 sides or fewer
			// than 2 rings, so invalid input surfaces here as an exception.
			if (!torus.BuildTorus(majorRadius, minorRadius, sides, rings, 0.0, 1.0, true, false))
				throw (new Exception(StringResources.GetString(923183261)));

			torus.UpdateBoundingBox(null);
			torus.RegenMode = regenType.CompileOnly;

			return torus;
		}
		#endregion



		/// <summary>
		/// Shared builder for torus and spring. With pitch 0 it lays out full rings of sides
		/// vertices around the Z axis and closes the tube into a ring; with a non-zero pitch it
		/// builds only the first section and lets ApplySpringTwist sweep copies along a helix. It
		/// then stitches consecutive sections with two triangles per side, optionally fans end
		/// caps, and returns false only on the input check below.
		/// </summary>
		internal bool BuildTorus(double majorRadius, double minorRadius, int sides, int rings, double pitch, double turns, bool reverseTwist, bool closed)
		{
			if (minorRadius < Utility.ZeroTolerance || majorRadius < Utility.ZeroTolerance || sides < 3 || rings < 2) { return false; }

			int index, segment, seg, i, j, ni, li, mi;

			// hasPlainNature stays true for every nature not listed here (for example Smooth), and
			// then per-vertex normals are cached as vertices are made; for the plain natures it
			// becomes false and normals come from UpdateNormals at the end.
			bool hasPlainNature = true;
			switch (nature)
			{ 
				case natureType.Plain:
				case natureType.ColorPlain:
				case natureType.RichPlain:
				case natureType.MulticolorPlain:
					// Plain triangles
					hasPlainNature = false;
					break;
			}

			// Creates vertices

			double totalRings = (double)rings * turns;
			// Sections needed for the requested turns. Example: rings 8, turns 2.3 gives
			// totalRings 18.4, so numSegments 19 and fullSegments 18; turns 2.5 gives 20 and 20.
			int numSegments = (int)Math.Ceiling(totalRings);
			int fullSegments = (int)Math.Floor(totalRings);

			// A spring with a whole number of steps still needs one more section to close its last
			// band: 20 steps means 21 sections. When the count is fractional, the ceiling already
			// supplies that extra partial section.
			if ((pitch != 0.0) && (numSegments == fullSegments))
			{
				numSegments++;
			}
			int arrayLength = numSegments * sides;

			// A zero pitch makes a closed ring, which takes no caps.
			if (pitch == 0.0)
				closed = false;

			// The two extra slots hold the start and end cap centres, at indices numSegments*sides
			// and numSegments*sides+1.
			if (closed)
				arrayLength += 2;

			// cachedNormals is allocated only for the non-plain case, so every later write to it
			// is guarded by the same flag.
			_vertices = new Point3D[arrayLength];
			if (hasPlainNature)
			{
				cachedNormals = new Vector3D[_vertices.Length];
			}

			double[] sinArray = new double[rings];
			double[] cosArray = new double[rings];
			double[] sinArray2 = new double[sides];
			double[] cosArray2 = new double[sides];

			int direction = 1;
			if (reverseTwist)
				direction = -1;

			#region Angles and sins and cos values computation

			double angle = 0.0;
			// A negative direction makes the ring angle step clockwise, which is how reverseTwist
			// mirrors the sweep.
			double angle1 = 2.0 * direction * Math.PI / (double)rings;

			for (seg = 0; seg < rings; ++seg)
			{
				// sinArray receives the cosine and cosArray the sine of each ring angle, and
				// CreateVertex is passed them in that order; the same holds for the side-angle
				// arrays below.
				sinArray[seg] = Math.Cos(angle);
				cosArray[seg] = Math.Sin(angle);
				angle += angle1;
			}

			double angle2 = 0.0;
			double angle3 = Utility.TwoPI / (double)sides;

			for (seg = 0; seg < sides; ++seg)
			{
				sinArray2[seg] = Math.Cos(angle2);
				cosArray2[seg] = Math.Sin(angle2);
				angle2 += angle3;
			}
            #endregion

            // For a torus every ring is generated directly, using segment % rings to pick its
            // angle; for a spring only section 0 is generated here and the others are copies made
            // by ApplySpringTwist.
            int generatedSegments = fullSegments;
			if (pitch != 0.0) { generatedSegments = 1; }

            index = 0;
			for (segment = 0; segment < generatedSegments; ++segment)
			{
				j = 0;
				while (j < sides)
				{
					// Writes the vertex at index into _vertices and, when the flag is set, its
					// normal into cachedNormals.
					Utility.CreateVertex(nature, majorRadius, minorRadius, index, sinArray[segment % rings], cosArray[segment % rings], sinArray2[j], cosArray2[j], hasPlainNature, _vertices, cachedNormals);
					angle2 += angle3;

					j++;
					index++;

				}
			}

			if (pitch != 0.0)
			{
				ApplySpringTwist(totalRings, rings, numSegments, sides, angle1, pitch, majorRadius, closed, hasPlainNature, reverseTwist);
			}

			#region Triangles storing
			// One band of two triangles per side for each full segment. A torus has numSegments-1
			// bands in the loop below plus the wrap-around band, and a spring has numSegments-1
			// bands, which is fullSegments in both cases; caps add one triangle per side at each
			// end.
			int numIndices = fullSegments * sides * 2;
			if (closed)
			{
				numIndices = numIndices + (sides * 2);
			}
			TriangleIndices = new IndexTriangle[numIndices];

			segment = 0;
			index = 0;
			// Stitches each section to the next: vertex index in this section and index+sides in
			// the next form a quad split into two triangles.
			for (seg = 0; seg < numSegments - 1; ++seg)
			{
				i = 0;
				while (i < sides)
				{
					// First triangle is (ni, ni+1, ni+sides+1). Example with sides 4 at index 1:
					// (1, 2, 6).
					ni = index;
					li = index + 1;
					mi = index + sides + 1;
					// On the last side the "next" vertex lies at the start of the same section, so
					// both forward indices step back by sides. Example sides 4, index 3: li
					// becomes 0 and mi becomes 4.
					if (i == sides - 1)
					{
						li -= sides;
						mi -= sides;
					}

					TriangleIndices[segment++] = Utility.CreateTriangle(nature, ni, li, mi, ni, li, mi);

					// Second triangle is (ni, ni+sides+1, ni+sides); only the diagonal corner
					// needs the wrap on the last side.
					li = index + sides + 1;
					mi = index + sides;


					if (i == sides - 1)
					{
						li -= sides;
					}
					TriangleIndices[segment++] = Utility.CreateTriangle(nature, ni, li, mi, ni, li, mi);

					i++;
					index++;

				}
			}
			// Stores the triangles
			if (pitch == 0.0)
			{
				// Closes the torus by stitching the last section to section 0. The modulo maps
				// index+sides, which equals _vertices.Length on the first side, back to 0. Example
				// sides 4, rings 3 (12 vertices), index 8: triangles (8, 9, 1) and (8, 1, 0).
				seg = 0;
				while (seg < sides)
				{

					ni = index;
					li = index + 1;
					mi = (index + sides) % _vertices.Length + 1;
					if (seg == sides - 1)
					{
						li -= sides;
						mi -= sides;
					}
					TriangleIndices[segment++] = Utility.CreateTriangle(nature, ni, li, mi, ni, li, mi);

					mi = (index + sides) % _vertices.Length;
					li = mi + 1;

					if (seg == sides - 1)
					{
						li -= sides;
					}
					TriangleIndices[segment++] = Utility.CreateTriangle(nature, ni, li, mi, ni, li, mi);

					seg++;
					index++;

				}
			}



			if (closed)
			{
				// capCenter is the first extra vertex; the start cap fans section 0 with (i+1, i)
				// ordering so it faces away from the tube.
				int capCenter = numSegments * sides;
				for (li = 0; li < sides; ++li)
				{
					// The trailing three indices all point at the cap-centre slot, where
					// ApplySpringTwist stores the flat start-cap normal.
					TriangleIndices[segment++] = Utility.CreateTriangle(nature, (li + 1) % sides, li, capCenter, capCenter, capCenter, capCenter);
				}

				// The end cap fans the last section around the second extra vertex in the opposite
				// winding, and its wrap triangle is added separately after the loop.
				mi = capCenter + 1;
				int lastSectionStart = (numSegments - 1) * sides;
				for (int k = lastSectionStart; k < lastSectionStart + sides - 1; ++k)
				{
					TriangleIndices[segment++] = Utility.CreateTriangle(nature, k, k + 1, mi, mi, mi, mi);
				}
				TriangleIndices[segment++] = Utility.CreateTriangle(nature, lastSectionStart + sides - 1, lastSectionStart, mi, mi, mi, mi);


				// Edges are built only for closed springs with Sharp style: the first sides
				// entries ring the start section and the next sides entries ring the last section.
				if (edgeStyle == edgeStyleType.Sharp)
				{
					edgeLines = new IndexLine[sides * 2];
					for (i = 0; i < sides; i++)
						edgeLines[i] = new IndexLine((i + 1) % sides, i);

					int elementsToSkip = sides;
					// Adds the edges
					for (int v = lastSectionStart; v < lastSectionStart + sides - 1; ++v)
					{
						edgeLines[elementsToSkip++] = new IndexLine(v, v + 1);
					}
					edgeLines[elementsToSkip++] = new IndexLine(lastSectionStart + sides - 1, lastSectionStart);
				}
			}

			#endregion

			#region Reverses the twist
			// For springs twisting the default way, every triangle's first two corners (and, for
			// smooth triangles, their normal indices) are swapped, which reverses the triangle's
			// orientation. The type of the first triangle decides the branch, since all triangles
			// were created for the same nature.
			if (!reverseTwist && pitch != 0.0)
			{
				if (TriangleIndices[0] is SmoothTriangle)
				{
					foreach (IndexTriangle currentIndexTriangle in Triangles)
					{
						SmoothTriangle smoothTriangle = (SmoothTriangle)currentIndexTriangle;

						int positionNumber = smoothTriangle.V1;
						smoothTriangle.V1 = smoothTriangle.V2;
						smoothTriangle.V2 = positionNumber;

						int normalNumber = smoothTriangle.N1;
						smoothTriangle.N1 = smoothTriangle.N2;
						smoothTriangle.N2 = normalNumber;
					}
				}
				else
				{
					foreach (IndexTriangle currentIndexTriangle in Triangles)
					{
						int positionNumber = currentIndexTriangle.V1;
						currentIndexTriangle.V1 = currentIndexTriangle.V2;
						currentIndexTriangle.V2 = positionNumber;
					}
				}
			}
			#endregion

			// Normals in else are already computed
			if (!hasPlainNature) { UpdateNormals(); }

			// The bounding box and regen mode are set here as well, so callers of BuildTorus
			// receive a mesh ready to compile.
			UpdateBoundingBox(null);
			RegenMode = regenType.CompileOnly;

			return true;
		}

		/// <summary>
		/// Copies section 0 along a helix. Each later section is section 0 rotated about Z by a
		/// multiple of angleStep and raised in Z by a multiple of pitch/rings; normals get only the
		/// rotation. The vertex array must already hold section 0 and room for numSegments sections
		/// plus two cap centres when closed.
		/// </summary>
		private void ApplySpringTwist(double totalRings, int rings, int numSegments, int sides, double angleStep, double pitch, double radius, bool closed, bool hasPlainNature, bool reverseTwist)
		{
			// Height gained per ring step. Example pitch 10, rings 8: 1.25 per section, so one
			// full turn rises by the pitch.
			double sValue = pitch / (double)rings;

			double lastStep = sValue;
			double fraction = 1.0;
			// A fractional step count shortens the last section's rise and angle. Example
			// totalRings 18.4: remainder 0.4, lastStep 0.5 and lastAngleStep 0.4*angleStep. With a
			// whole count the last section uses full steps.
			double remainder = totalRings - Math.Floor(totalRings);
			if (remainder > Utility.ZeroTolerance)
			{
				lastStep = remainder * sValue;
				fraction = remainder;
			}
			double lastAngleStep = fraction * angleStep;
			// Lead angle of the helix, atan(pitch / circumference), signed like the twist. Example
			// pitch 10, radius 5: atan(10/31.42), about 0.31 rad. Tilting section 0 about X by it
			// keeps the cross-section square to the helical path.
			double angleToAlignFirstSectionToXAxis = Math.Atan(pitch / (Utility.TwoPI * radius)) * Math.Sign(angleStep);
			double angle2 = 0.0;
			double angle = 0.0;
			Transformation transformation3 = new Transformation();
			transformation3.Rotation(angleToAlignFirstSectionToXAxis, Vector3D.AxisX);

            // First section alignment to X Axis
            for (int l = 0; l < sides; l++)
			{
				// Section 0 is tilted in place before any copy is made, so every copy inherits the
				// tilt.
				_vertices[l] = transformation3 * _vertices[l];

            }

			if (hasPlainNature)
			{
				for (int m = 0; m < sides; m++)
				{
					cachedNormals[m] = transformation3 * cachedNormals[m];
				}
			}

			int vertexIndex = sides;
			// Middle sections 1 to numSegments-2 use full steps; the last section is handled after
			// the loop with the shortened step.
			for (int section = 1; section < numSegments - 1; section++)
			{
				angle += angleStep;
				angle2 += sValue;
				Transformation transformation = new Transformation();
				transformation.Rotation(angle, Vector3D.AxisZ);
				// The translation is applied after the rotation, so the section first turns about
				// Z and is then lifted by the accumulated height.
				Transformation transformation2 = new Translation(0.0, 0.0, angle2) * transformation;
				for (int n = 0; n < sides; n++)
				{
					_vertices[vertexIndex] = transformation2 * _vertices[n];

					if (hasPlainNature)
					{
						// Normals take only the rotation, because translating a direction vector
						// would distort it.
						cachedNormals[vertexIndex] = transformation * cachedNormals[n];
					}
					vertexIndex++;
				}
			}

			// Last section: one more step, using the partial rise and angle for a fractional step
			// count.
			angle2 += lastStep;
			angle += lastAngleStep;
			Transformation transformation4 = new Transformation();
			transformation4.Rotation(angle, Vector3D.AxisZ);
			Transformation transformation5 = new Translation(0.0, 0.0, angle2) * transformation4;
			for (int p = 0; p < sides; p++)
			{
				_vertices[vertexIndex] = transformation5 * _vertices[p];
				if (hasPlainNature)
				{
					cachedNormals[vertexIndex] = transformation4 * cachedNormals[p];
				}

				vertexIndex++;
			}

			// Cap centres sit on the helix centreline: a zero minor radius at angle 0 for the
			// start, and at the final angle for the end, with its height forced to the accumulated
			// rise. false is passed so CreateVertex leaves the normals alone.
			if (closed)
			{
				Utility.CreateVertex(nature, radius, 0.0, vertexIndex, 1.0, 0.0, 0.0, 1.0, false, _vertices, cachedNormals);
				Utility.CreateVertex(nature, radius, 0.0, vertexIndex + 1, Math.Cos(angle), Math.Sin(angle), 0.0, 1.0, false, _vertices, cachedNormals);
				_vertices[vertexIndex + 1].Z = angle2;
				if (hasPlainNature)
				{
					// The start-cap normal (0,1,0) is tilted like section 0; the end normal is
					// that vector turned by the last rotation and then negated so it points the
					// other way along the path.
					cachedNormals[vertexIndex] = new Vector3D(0.0, 1.0, 0.0);

					cachedNormals[vertexIndex] = transformation3 * cachedNormals[vertexIndex];

                    cachedNormals[vertexIndex + 1] = transformation4 * cachedNormals[vertexIndex];

                    cachedNormals[vertexIndex + 1] *= -1.0;
				}
			}
		}

		/// <summary>
		/// Allocates an array whose element type matches the nature: Plain and MulticolorPlain use
		/// the base type and the others use their specific triangle class. All elements start null
		/// and callers must fill them.
		/// </summary>
		internal static IndexTriangle[] CreateTriangleArray(natureType meshNature, int triangleArrayLength)
		{
			switch (meshNature)
			{
				case natureType.Plain:
				case natureType.MulticolorPlain:
					return new IndexTriangle[triangleArrayLength];
				case natureType.ColorPlain:
					return new ColorTriangle[triangleArrayLength];
				case natureType.RichPlain:
					return new RichTriangle[triangleArrayLength];
				case natureType.Smooth:
				case natureType.MulticolorSmooth:
					return new SmoothTriangle[triangleArrayLength];
				case natureType.ColorSmooth:
					return new ColorSmoothTriangle[triangleArrayLength];
				case natureType.RichSmooth:
					return new RichSmoothTriangle[triangleArrayLength];
				// Natures not listed here yield null rather than an array.
				default:
					return null;
			}
		}

		/// <summary>
		/// Applies a fixed RGB colour only to colour natures. The triangle must already be the
		/// ColorTriangle or ColorSmoothTriangle type matching the nature, or the cast throws; other
		/// natures are left untouched.
		/// </summary>
		internal static void ApplyDefaultColor(natureType meshNature, IndexTriangle triangle)
		{
			switch (meshNature)
			{
				case natureType.ColorPlain:
					ColorTriangle tempColPlain = (ColorTriangle)triangle;
					tempColPlain.R = 245; tempColPlain.G = 245; tempColPlain.B = 220;
					break;
				case natureType.ColorSmooth:
					ColorSmoothTriangle tempColSmooth = (ColorSmoothTriangle)triangle;
					tempColSmooth.R = 245; tempColSmooth.G = 245; tempColSmooth.B = 220;
					break;
				default:
					break;
			}
		}

		#region CreateArrow

		/// <summary>
		/// Arrow overloads without an edge style default to Sharp, so the three outline rings are
		/// created.
		/// </summary>
		public static Mesh CreateArrow(double cylRadius, double cylLength, double coneRadius, double coneLength, int slices, natureType meshNature)
		{
			return CreateArrow<Mesh>(cylRadius, cylLength, coneRadius, coneLength, slices, meshNature, edgeStyleType.Sharp);
		}

		public static T CreateArrow<T>(double cylRadius, double cylLength, double coneRadius, double coneLength, int slices, natureType meshNature) where T : Mesh, new()
		{
			return CreateArrow<T>(cylRadius, cylLength, coneRadius, coneLength, slices, meshNature, edgeStyleType.Sharp);
		}

		public static Mesh CreateArrow(double cylRadius, double cylLength, double coneRadius, double coneLength, int slices, natureType meshNature, edgeStyleType edgeStyle)
		{
			return CreateArrow<Mesh>(cylRadius, cylLength, coneRadius, coneLength, slices, meshNature, edgeStyle);
		}

		/// <summary>
		/// Builds the arrow along +X from the origin: the cylinder spans 0 to cylLength and the
		/// cone runs from there to the tip at cylLength+coneLength. Invalid sizes or fewer than 3
		/// slices throw.
		/// </summary>
		public static T CreateArrow<T>(double cylRadius, double cylLength, double coneRadius, double coneLength, int slices, natureType meshNature, edgeStyleType edgeStyle) where T : Mesh, new()
		{
			T arrow = new T();

			// SetNature must precede BuildArrow, which reads nature and edgeStyle.
			arrow.SetNature(meshNature, edgeStyle);

			if (!arrow.BuildArrow(cylRadius, cylLength, coneRadius, coneLength, slices))
				throw (new Exception(StringResources.GetString(923183261)));

			arrow.UpdateBoundingBox(null);
			arrow.RegenMode = regenType.CompileOnly;

			return arrow;
		}

		public static Mesh CreateArrow(Point3D startPoint, Vector3D direction, double cylRadius, double cylLength, double coneRadius, double coneLength, int slices, natureType meshNature, edgeStyleType edgeStyle)
		{
			Mesh arrow = CreateArrow<Mesh>(cylRadius, cylLength, coneRadius, coneLength, slices, meshNature, edgeStyle);

			// The arrow is built on the X axis, then placed so it starts at startPoint and points
			// along direction.
			arrow.TransformBy(Utility.GetOrientationTransformation(startPoint, direction));

			return arrow;
		}

		public static T CreateArrow<T>(Point3D startPoint, Vector3D direction, double cylRadius, double cylLength, double coneRadius, double coneLength, int slices, natureType meshNature, edgeStyleType edgeStyle) where T : Mesh, new()
		{
			T arrow = CreateArrow<T>(cylRadius, cylLength, coneRadius, coneLength, slices, meshNature, edgeStyle);

			arrow.TransformBy(Utility.GetOrientationTransformation(startPoint, direction));

			arrow.UpdateBoundingBox(null);
			arrow.RegenMode = regenType.CompileOnly;

			return arrow;
		}

		/// <summary>
		/// Vertex layout: ring 0 (cylinder base, x=0), ring 1 (cylinder top, x=cylLength) and ring
		/// 2 (cone base, x=cylLength, cone radius), each of sides vertices, then the base centre at
		/// 3*sides and the tip at 3*sides+1.
		/// </summary>
		private bool BuildArrow(double cylRadius, double cylLength, double coneRadius, double coneLength, int sides)
		{
            if (cylRadius < Utility.ZeroTolerance || cylLength < Utility.ZeroTolerance || coneRadius < Utility.ZeroTolerance || coneLength < Utility.ZeroTolerance || sides < 3) { return false; }

            int side, slice, i, j, k;

			// As in BuildTorus, the flag is true only for non-plain natures, which get explicit
			// normals here.
			bool hasPlainNature = true;
			switch (nature)
			{
				case natureType.Plain:
				case natureType.ColorPlain:
				case natureType.RichPlain:
				case natureType.MulticolorPlain:
					// Plain triangle
					hasPlainNature = false;
					break;
			}

			_vertices = new Point3D[sides * 3 + 2];
			if (hasPlainNature)
			{
				// Normal slots: 0..sides-1 radial cylinder normals, sides..2*sides-1 cone normals,
				// and 2*sides the -X normal shared by the base disc and the shoulder ring.
				cachedNormals = new Vector3D[sides * 2 + 1];
			}
			// Half-angle of the cone. Its tangent tilts each cone normal toward +X. Example
			// coneRadius equal to coneLength: 45 degrees, so a normal is (1, cos, sin) normalized
			// by sqrt 2.
			double angle = Math.Atan2(coneRadius, coneLength);

            #region Create Vertices/Normals
            double angle1;
            for (i = 0; i < sides; ++i)
			{
				angle1 = (double)i * 2.0 * Math.PI / (double)sides;

				double cosValue = Math.Cos(angle1);
				double angle2 = Math.Sin(angle1);
				if (hasPlainNature)
				{
					cachedNormals[i] = new Vector3D(0.0, cosValue, angle2);

					Vector3D coneNormal = new Vector3D(Math.Tan(angle), cosValue, angle2);
					coneNormal.Normalize();
					cachedNormals[i + sides] = coneNormal;
				}

				_vertices[i] = Utility.CreateVertex(nature, 0.0, cosValue * cylRadius, angle2 * cylRadius);
				_vertices[i + sides] = Utility.CreateVertex(nature, cylLength, cosValue * cylRadius, angle2 * cylRadius);
				_vertices[i + sides * 2] = Utility.CreateVertex(nature, cylLength, cosValue * coneRadius, angle2 * coneRadius);
			}


			_vertices[sides * 3] = Utility.CreateVertex(nature, 0.0, 0.0, 0.0);
			_vertices[sides * 3 + 1] = Utility.CreateVertex(nature, coneLength + cylLength, 0.0, 0.0);

			if (hasPlainNature)
			{
				cachedNormals[sides * 2] = new Vector3D(-1.0, 0.0, 0.0);
			}
			#endregion

			#region Create Triangles
			// Six triangles per slice: two on the cylinder wall, two on the flat shoulder between
			// cylinder and cone radius, one on the cone and one on the base disc.
			int triangleCount = sides * 2 + (sides * 2 * 2);
			TriangleIndices = new IndexTriangle[triangleCount];
			side = 0;
			for (slice = 0; slice < sides; ++slice)
			{
				// The conditional wraps the next slice to 0 (ring 0) or to sides (ring 1) after
				// the last slice. Example sides 3, slice 2: j becomes 0 and i becomes 3.
				k = slice;
				j = (slice + 1 < sides) ? (slice + 1) : 0;
				i = (slice + sides + 1 < sides * 2) ? (slice + sides + 1) : sides;
				// The normal indices subtract sides from ring-1 vertices so both walls' corners
				// use cylinder normals 0..sides-1.
				TriangleIndices[side++] = Utility.CreateTriangle(nature, k, j, i, k, j, i - sides);

				k = slice;
				j = (slice + sides + 1 < sides * 2) ? (slice + sides + 1) : sides;
				i = slice + sides;
				TriangleIndices[side++] = Utility.CreateTriangle(nature, k, j, i, k, j - sides, i - sides);

				// Shoulder triangles join ring 1 to ring 2 and all share the -X normal at 2*sides.
				k = slice + sides;
				j = (slice + 1 < sides) ? (slice + sides + 1) : sides;
				i = (slice + sides + 1 < sides * 2) ? (slice + sides * 2 + 1) : sides * 2;
				TriangleIndices[side++] = Utility.CreateTriangle(nature, k, j, i, sides * 2, sides * 2, sides * 2);

				k = slice + sides;
				j = (slice + sides + 1 < sides * 2) ? (slice + sides * 2 + 1) : sides * 2;
				i = slice + sides * 2;
				TriangleIndices[side++] = Utility.CreateTriangle(nature, k, j, i, sides * 2, sides * 2, sides * 2);

				// Cone triangle from ring 2 to the tip; its normals map ring 2 back to the cone
				// slots by subtracting sides, and the tip reuses the first corner's normal.
				k = slice + sides * 2;
				j = (slice + sides + 1 < sides * 2) ? (slice + sides * 2 + 1) : sides * 2;
				i = sides * 3 + 1;
				TriangleIndices[side++] = Utility.CreateTriangle(nature, k, j, i, k - sides, j - sides, k - sides);

				// Base disc fan around the origin vertex, wound opposite to the wall so it faces
				// -X.
				k = sides * 3;
				j = (slice + 1 < sides) ? (slice + 1) : 0;
				i = slice;
				TriangleIndices[side++] = Utility.CreateTriangle(nature, k, j, i, sides * 2, sides * 2, sides * 2);
			}

			#endregion

			// Three closed outline loops, one per vertex ring, giving sides*3 edge lines.
			if (edgeStyle == edgeStyleType.Sharp)
			{
				// Adds the edges
				Edges = new IndexLine[sides * 3];
				side = 0;
				for (i = 0; i < sides; ++i)
				{
					if (i + 1 < sides)
					{
						Edges[side++] = new IndexLine(i, (i + 1));
					}
					else
					{
						Edges[side++] = new IndexLine(i, 0);
					}

					if (sides + i + 1 < (sides * 2))
					{
						Edges[side++] = new IndexLine((sides + i), ((sides + i) + 1));
					}
					else
					{
						Edges[side++] = new IndexLine(sides + i, sides);
					}

					if ((sides * 2) + i + 1 < (sides * 3))
					{
						Edges[side++] = new IndexLine((sides * 2 + i), ((sides * 2 + i) + 1));
					}
					else
					{
						Edges[side++] = new IndexLine(sides * 2 + i, sides * 2);
					}
				}
			}

			// Plain natures get their normals computed from the finished triangles.
			if(!hasPlainNature) UpdateNormals();

			return true;
		}
		#endregion

		#region CreateSpring

		public static Mesh CreateSpring(double radius, double wireRadius, int sides, int rings, double pitch, double turns, bool reverseTwist)
		{
			return CreateSpring<Mesh>(radius, wireRadius, sides, rings, pitch, turns, reverseTwist);
		}

		public static T CreateSpring<T>(double radius, double wireRadius, int sides, int rings, double pitch, double turns, bool reverseTwist) where T : Mesh, new()
		{
			return CreateSpring<T>(radius, wireRadius, sides, rings, pitch, turns, reverseTwist, true, natureType.Smooth);
		}

		public static Mesh CreateSpring(double radius, double wireRadius, int sides, int rings, double pitch, double turns, bool reverseTwist, bool closed, natureType meshNature)
		{
			return CreateSpring<Mesh>(radius, wireRadius, sides, rings, pitch, turns, reverseTwist, closed, meshNature);
		}

		/// <summary>
		/// Uses the same builder as the torus but with the caller's pitch, turns and cap choice and
		/// Sharp edges, so closed springs also get edge rings around both cap boundaries.
		/// </summary>
		public static T CreateSpring<T>(double radius, double wireRadius, int sides, int rings, double pitch, double turns, bool reverseTwist, bool closed, natureType meshNature) where T : Mesh, new()
		{
			T spring = new T();

			spring.SetNature(meshNature, edgeStyleType.Sharp);

			spring.BuildTorus(radius, wireRadius, sides, rings, pitch, turns, reverseTwist, closed);

			spring.UpdateBoundingBox(null);
			spring.RegenMode = regenType.CompileOnly;

			return spring;
		}
		#endregion

        public ICurve[] Section(Plane plane, double tol)
        {
            return Section(plane.Equation, null);
        }

        public ICurve[] Section(Plane plane, double tol, LinkedList<SharedEdge>[] edgesPerVertex = null)
        {
            return Section(plane.Equation, edgesPerVertex);
        }

        /// <summary>
        /// Sections the mesh's own triangle and vertex arrays, using the octree when one is
        /// present.
        /// </summary>
        public ICurve[] Section(PlaneEquation planeEquation, LinkedList<SharedEdge>[] edgesPerVertex = null)
        {
            return ComputeSection(planeEquation, TriangleIndices, _vertices, edgesPerVertex, Octree);
        }

        public ICurve[] Section(Plane plane, double tol, out SharedEdge[][] edges)
        {
            return Section(plane.Equation, out edges);
        }

        /// <summary>
        /// Shared edges are reported only without an octree; with one, edges is null and the octree
        /// path is taken.
        /// </summary>
        public ICurve[] Section(PlaneEquation planeEquation, out SharedEdge[][] edges)
        {
            if (Octree != null)
            {
                edges = null;
                return ComputeSection(planeEquation, Triangles, Vertices, null, Octree);
            }
            else
            {
                return ComputeSection(planeEquation, TriangleIndices, _vertices, null, out edges);
            }
        }

        /// <summary>
        /// Converts each boundary-point chain into a LinearPath through its points, one curve per
        /// chain in the same order; no chains yields an empty array.
        /// </summary>
        internal static ICurve[] ComputeSection(PlaneEquation planeEquation, IList<IndexTriangle> triangles, IList<Point3D> vertices, LinkedList<SharedEdge>[] edgesPerVertex, Octree octree)
        {
            List<BoundaryPoint[]> sectionEdgesList = Mesh.computeSectionEdgesList(planeEquation, triangles, vertices, edgesPerVertex, octree);
            Point3D[] point3DArray;
            ICurve[] curveArray = new ICurve[sectionEdgesList.Count];
            for (int index1 = 0; index1 < sectionEdgesList.Count; ++index1)
            {
                point3DArray = new Point3D[sectionEdgesList[index1].Length];
                for (int index2 = 0; index2 < point3DArray.Length; ++index2)
                    point3DArray[index2] = sectionEdgesList[index1][index2].Point;
                curveArray[index1] = (ICurve)new LinearPath(point3DArray);
            }
            return curveArray;
        }

        /// <summary>
        /// Same conversion as above, with no octree, and also fills edges so that edges[i][j] is
        /// the SharedEdge under point j of curve i.
        /// </summary>
        private static ICurve[] ComputeSection(PlaneEquation planeEquation, IList<IndexTriangle> triangles, IList<Point3D> vertices, LinkedList<SharedEdge>[] edgesPerVertex, out SharedEdge[][] edges)
        {
            List<BoundaryPoint[]> mycedgesList = Mesh.computeSectionEdgesList(planeEquation, triangles, vertices, edgesPerVertex, null);
            Point3D[] point3DArray;
            SharedEdge[] sharedEdgeArray;
            ICurve[] curveArray = new ICurve[mycedgesList.Count];
            edges = new SharedEdge[mycedgesList.Count][];
            for (int index1 = 0; index1 < mycedgesList.Count; ++index1)
            {
                point3DArray = new Point3D[mycedgesList[index1].Length];
                edges[index1] = new SharedEdge[point3DArray.Length];
                sharedEdgeArray = edges[index1];
                for (int index2 = 0; index2 < point3DArray.Length; ++index2)
                {
                    BoundaryPoint sectionEdge = mycedgesList[index1][index2];
                    point3DArray[index2] = sectionEdge.Point;
                    sharedEdgeArray[index2] = sectionEdge.Edge;
                }
                curveArray[index1] = (ICurve)new LinearPath(point3DArray);
            }
            return curveArray;
        }

        /// <summary>
        /// Walks a quad-tree node: when its bounding box straddles the plane, it gathers the node's
        /// own element indices and then those of its children. Children of a node that does not
        /// straddle are never visited.
        /// </summary>
        private static int[] CollectIntersectingIndices(PlaneEquation plane, QuadEntityDataNode qedn)
        {
            List<int> rightIntegerList = new List<int>();
            Point2D min;
            Point2D max;
            qedn.GetBoudingBox(out min, out max);
            // The node's 2D bounds are converted to 3D corner points before the plane test.
            if (Mesh.BoxCrossesPlane(plane, (Point3D)min, (Point3D)max))
            {
                rightIntegerList.AddRange((IEnumerable<int>)qedn.ElementsIndices);
                if (qedn.HasChildren)
                {
                    foreach (QuadEntityDataNode child in qedn.Children)
                        rightIntegerList.AddRange((IEnumerable<int>)Mesh.CollectIntersectingIndices(plane, child));
                }
            }
            return rightIntegerList.ToArray();
        }

        /// <summary>
        /// Evaluates the plane at all 8 box corners and reports a crossing as soon as one sign
        /// differs from the first. A corner lying exactly on the plane gives sign 0 and therefore
        /// counts as a crossing; a box wholly on one side returns false.
        /// </summary>
        private static bool BoxCrossesPlane(PlaneEquation plane, Point3D min, Point3D max)
        {
            Point3D[] cornersOfBoundingBox = Utility.GetBoundingBoxCorners(min, max);
            int firstSign = Math.Sign(plane.ValueAt(cornersOfBoundingBox[0]));
            for (int index = 1; index < 8; ++index)
            {
                if (firstSign != Math.Sign(plane.ValueAt(cornersOfBoundingBox[index])))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Chains whose first and last points compare equal with == are kept as loops. The open
        /// ones are repeatedly merged: the head chain joins the first later chain sharing an
        /// endpoint and the search restarts; when nothing matches, the head is emitted as is. Loops
        /// come first in the result, followed by the joined open chains.
        /// </summary>
        private static List<Mesh.BoundaryPoint[]> JoinSectionLoops(List<Mesh.BoundaryPoint[]> segments)
        {
            List<Mesh.BoundaryPoint[]> sectionEdgeArrayList = new List<Mesh.BoundaryPoint[]>(segments.Count);
            List<Mesh.BoundaryPoint[]> openChains = new List<Mesh.BoundaryPoint[]>();
            for (int index = 0; index < segments.Count; ++index)
            {
                Mesh.BoundaryPoint[] sectionEdgeArray = segments[index];
                if (sectionEdgeArray[0] == sectionEdgeArray[sectionEdgeArray.Length - 1])
                    sectionEdgeArrayList.Add(sectionEdgeArray);
                else
                    openChains.Add(sectionEdgeArray);
            }
            if (openChains.Count == 0)
                return sectionEdgeArrayList;
            do
            {
                Mesh.BoundaryPoint[] second = openChains[0];
                bool merged = false;
                for (int index = 1; index < openChains.Count; ++index)
                {
                    Mesh.BoundaryPoint[] source = openChains[index];
                    // Any of the four endpoint pairings allows a merge; MergeSectionChains then
                    // picks the orientation.
                    if (second[0] == source[0] || second[0] == source[source.Length - 1] || (second[second.Length - 1] == source[0] || second[second.Length - 1] == source[source.Length - 1]))
                    {
                        Mesh.BoundaryPoint[] mergedChain = Mesh.MergeSectionChains(second, source);
                        openChains.RemoveAt(index);
                        openChains[0] = mergedChain;
                        merged = true;
                        break;
                    }
                }
                // A head that matched nothing is finished and leaves the list, which is what ends
                // the loop.
                if (!merged)
                {
                    sectionEdgeArrayList.Add(openChains[0]);
                    openChains.RemoveAt(0);
                }
            }
            while (openChains.Count > 0);
            return sectionEdgeArrayList;
        }

        /// <summary>
        /// Joins two chains at a shared endpoint and keeps that point once, reversing one chain
        /// when needed. Returns null when no endpoints match.
        /// </summary>
        private static Mesh.BoundaryPoint[] MergeSectionChains(Mesh.BoundaryPoint[] firstChain, Mesh.BoundaryPoint[] secondChain)
        {
            List<Mesh.BoundaryPoint> SectionEdges1 = new List<Mesh.BoundaryPoint>((IEnumerable<Mesh.BoundaryPoint>)firstChain);
            List<Mesh.BoundaryPoint> SectionEdges2 = new List<Mesh.BoundaryPoint>((IEnumerable<Mesh.BoundaryPoint>)secondChain);
            // Both starts match, so the second chain is reversed to end at the shared point.
            // Example [a,b,c] and [a,d,e] give [e,d,a,b,c].
            if (SectionEdges1[0] == SectionEdges2[0])
            {
                SectionEdges2.Reverse();
                SectionEdges2.AddRange((IEnumerable<Mesh.BoundaryPoint>)SectionEdges1.GetRange(1, SectionEdges1.Count - 1));
                return SectionEdges2.ToArray();
            }
            if (SectionEdges1[0] == SectionEdges2[SectionEdges2.Count - 1])
            {
                SectionEdges2.AddRange((IEnumerable<Mesh.BoundaryPoint>)SectionEdges1.GetRange(1, SectionEdges1.Count - 1));
                return SectionEdges2.ToArray();
            }
            // First chain ends where the second starts: appended directly. Example [a,b,c] and
            // [c,d] give [a,b,c,d].
            if (SectionEdges1[SectionEdges1.Count - 1] == SectionEdges2[0])
            {
                SectionEdges1.AddRange((IEnumerable<Mesh.BoundaryPoint>)SectionEdges2.GetRange(1, SectionEdges2.Count - 1));
                return SectionEdges1.ToArray();
            }
            // Remaining case: both ends match, so the second chain is reversed before appending.
            // Example [a,b,c] and [d,c] give [a,b,c,d].
            if (SectionEdges1[SectionEdges1.Count - 1] != SectionEdges2[SectionEdges2.Count - 1])
                return (Mesh.BoundaryPoint[])null;
            SectionEdges2.Reverse();
            SectionEdges1.AddRange((IEnumerable<Mesh.BoundaryPoint>)SectionEdges2.GetRange(1, SectionEdges2.Count - 1));
            return SectionEdges1.ToArray();
        }

        /// <summary>
        /// Sets IsFlipped on every record whose Kind is Start or End and leaves the other records
        /// unchanged.
        /// </summary>
        private static void MarkBoundaryEdges(List<Mesh.EdgeRecord> edgesList, IList<Point3D> vertices)
        {
            for (int index = 0; index < edgesList.Count; ++index)
            {
                Mesh.EdgeRecord edgeData = edgesList[index];
                if (edgeData.Kind == Mesh.EdgeKind.Start || edgeData.Kind == Mesh.EdgeKind.End)
                    edgesList[index].IsFlipped = true;
            }
        }

        /// <summary>
        /// Sorting makes the edge keys independent of the triangle's winding. Example (7, 2, 5)
        /// gives [2, 5, 7].
        /// </summary>
        private static List<int> SortedVertexIndices(IndexTriangle triangle)
        {
            int v1 = triangle.V1;
            int v2 = triangle.V2;
            int v3 = triangle.V3;
            List<int> intList = new List<int>((IEnumerable<int>)new int[3]
            {
        v1,
        v2,
        v3
            });
            intList.Sort();
            return intList;
        }

        /// <summary>
        /// Marks the triangle's three edges in the sorted list. One record is reused and mutated
        /// between searches, so the order of the steps matters. Example [2,5,7] looks up (2,5),
        /// then (2,7), then (5,7).
        /// </summary>
        private static void MarkTriangleEdges(int triangleIndex, List<Mesh.EdgeRecord> sortedEdgeList, IComparer<Mesh.EdgeRecord> edgeIndicesComparer, IList<IndexTriangle> triangles)
        {
            List<int> intList = Mesh.SortedVertexIndices(triangles[triangleIndex]);
            Mesh.EdgeRecord edgeData = new Mesh.EdgeRecord()
            {
                Index = intList[0]
            };
            edgeData.SetEdgeV2(intList[1]);
            Mesh.MarkEdge(edgeData, sortedEdgeList, edgeIndicesComparer);
            // Only V2 changes here, so the lowest index stays as the start of the edge.
            edgeData.SetEdgeV2(intList[2]);
            Mesh.MarkEdge(edgeData, sortedEdgeList, edgeIndicesComparer);
            // Now the start moves to the middle index while V2 still holds the highest.
            edgeData.Index = intList[1];
            Mesh.MarkEdge(edgeData, sortedEdgeList, edgeIndicesComparer);
        }

        /// <summary>
        /// The list must be sorted by the same comparer for BinarySearch to find the record. A
        /// missing edge, or one whose Kind is None, is ignored; otherwise the stored record is
        /// marked in place.
        /// </summary>
        private static void MarkEdge(Mesh.EdgeRecord edge, List<Mesh.EdgeRecord> sortedEdgeList, IComparer<Mesh.EdgeRecord> edgeIndicesComparer)
        {
            int index = sortedEdgeList.BinarySearch(edge, edgeIndicesComparer);
            if (index < 0 || sortedEdgeList[index].Kind == Mesh.EdgeKind.None)
                return;
            sortedEdgeList[index].IsFlipped = true;
        }
    }
}
