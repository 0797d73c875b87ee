using devDept.Geometry;
using System;
using System.Drawing;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace devDept.Eyeshot.Entities
{
	public partial class Mesh : Entity, devDept.Eyeshot.IFace, devDept.Eyeshot.IFaceSelectable, IMeshSource
	{
		/// <summary>
		/// Check is line AB intersects with plane and change A or B if necessary
		/// </summary>
		static bool ClipSegmentToPlane(Point3D[] vert, Plane intPlane, int A, int B, double tol)
		{
			// The signed distance of A decides which end is moved when the segment crosses the
			// plane, so it is read before either point changes.
			double oldDist = intPlane.DistanceTo(vert[A]);

			if (new Segment3D(vert[A], vert[B]).IntersectWith(intPlane, out var intPoint))
			{
				// A point on the negative side, or within tol of the plane, stays as the origin,
				// and B is pulled back to the crossing point instead.
				if (oldDist < 0.0 || Utility.AreEqual(oldDist, 0.0, tol)) //if origin has a negative distance from origin, you need to move the pt based on third pt on other side
				{
					vert[B] = intPoint;
					return true;
				}

				// A is on the positive side here, so A moves to the crossing point and B keeps its
				// place.
				vert[A] = intPoint;
				return true;                    //new point is already good.  Just move ot and keep intersection
			}

			//check which point is not contained in the plane
			if (intPlane.DistanceTo(vert[B]) > oldDist)
			{
				// A clone is stored so the two array slots never share one Point3D instance.
				vert[B] = (Point3D)vert[A].Clone();
				return false;
			}

			vert[A] = (Point3D)vert[B].Clone();
			return false;
		}

		/// <summary>
		/// Null entries are skipped, so a caller can pass a two-slot array with one cap plane left
		/// empty.
		/// </summary>
		static void ApplyPlaneCuts(Mesh mesh, Plane[] planes)
		{
			foreach (Plane plane in planes)
			{
				if (plane != null)
				{
					mesh.kdt(plane, PlaneClipMode.VerticesAndEdges);
				}
			}
		}

		/// <summary>
		/// Super function that creates a mesh from our own types
		/// </summary>
		static T CreateFromCurves<T>(ICurve[] curves, int index, ICurve normal, IList<ICurve> holes, double tol, bool smooth, bool showEdges, bool spinHoles, natureType nt) where T : Mesh, new()
		{
			// Slot 0 always holds the start cap plane and slot 1 the end cap plane, and both are
			// filled by the out arguments below.
			Plane[] capPlanes = new Plane[2];

			UtilityEx.qjn(curves, index, normal, holes, tol, out Arc arc2, out Arc secondNormal, out capPlanes[0], out capPlanes[1], out var loop, out var newHoles, showEdges, false);

			// The revolve works on clones, so reversing newloop and the cloned holes leaves the
			// loop returned by qjn untouched for the second revolve.
			ICurve newloop = (ICurve)((Entity)loop).Clone();
			List<ICurve> revolveHoles = new List<ICurve>();
			// newHoles is only copied when holes were passed, so with null holes the revolve gets
			// an empty list.
			if (holes != null)
				foreach (ICurve curve in newHoles)
					revolveHoles.Add((ICurve)((Entity)curve).Clone());

			// A null secondNormal means one revolve, which takes both cap planes. Otherwise there
			// are two revolves, and each one uses only its own start cap.
			if (secondNormal == null)
			{
				newloop.Reverse();

				for (int i = 0; i < revolveHoles.Count; i++)
					revolveHoles[i].Reverse();
			}
			else
			{
				// In the two-revolve case the second revolve uses loop and newHoles directly, so
				// those are the objects reversed here, not the clones.
				loop.Reverse();

				for (int j = 0; j < revolveHoles.Count; j++)
					newHoles[j].Reverse();

			}

			// The end cap is passed only in the single-revolve case. With two revolves,
			// capPlanes[1] becomes the start cap of the second mesh.
			T mesh = CreateRevolvedMesh<T>(newloop, revolveHoles, tol, arc2, capPlanes[0], (secondNormal == null ? capPlanes[1] : null), smooth, spinHoles, nt);
			if (secondNormal == null)
				return mesh;

			T secondMesh = CreateRevolvedMesh<T>(loop, newHoles, tol, secondNormal, capPlanes[1], null, smooth, spinHoles, nt);
			// A null second mesh is tolerated, and the first mesh is then returned on its own.
			if (secondMesh != null)
				mesh.MergeWith(secondMesh, true, true);

			return mesh;
		}

		/// <summary>
		/// Revolves a profile loop into a mesh.
		/// </summary>
		static T CreateRevolvedMesh<T>(ICurve curve, IList<ICurve> holes, double tol, Arc normal, Plane planeAtStart, Plane planeAtEnd, bool hasSmoothTriangles, bool hasEdges, natureType nt) where T : Mesh, new()
		{
			// The section count follows the arc radius, angle and tol, with each section spanning
			// no more than π/4.
			int sections = Utility.NumberOfSegments(normal.Radius, normal.AngleInRadians, tol, Math.PI / 4);

			UtilityEx.GetProfileWithPlaneCheck(curve, holes, normal.Plane.AxisZ, normal.Center, tol, out IList<Point3D> verticesAtStart, out IList<IList<Point3D>> indicesAtStart, out bool isControlPolyCurve, hasSmoothTriangles);

			Plane[] planes = new Plane[] { planeAtStart, planeAtEnd };

			T newR = BuildRevolvedMesh<Point3D, T>(null, verticesAtStart, indicesAtStart, 0.0, normal.AngleInRadians, normal.Plane.AxisZ, normal.Center, sections, hasEdges, isControlPolyCurve, hasSmoothTriangles, nt);

			// A null result is turned into an exception here, so callers always get a mesh back.
			if (newR == null)
				throw new System.ArithmeticException("Problem creating the cap surface at the end of the revolve with a radius of " + normal.Radius);

			// Cap planes are applied only after the whole revolve is built, because they cut the
			// finished mesh.
			ApplyPlaneCuts(newR, planes);
			return newR;
		}

		internal static Mesh MergeMeshes(Mesh[] meshes, int count, natureType meshNature)
		{
			// The arrays are sized from meshes.Length rather than from count, so every entry in
			// meshes must be non-null.
			Point3D[][] vertices = new Point3D[meshes.Length][];
			IndexTriangle[][] triangles = new IndexTriangle[meshes.Length][];

			int i;
			for (i = 0; i < vertices.Length; i++)
			{
				// The vertex and triangle arrays of each source mesh are handed over by reference,
				// not copied.
				vertices[i] = meshes[i].jwc;
				triangles[i] = meshes[i]._triangles;
			}

			Mesh merged = new Mesh(meshNature);
			// The merged mesh gets its vertices and triangles straight from MergeProfileLoops
			// through out parameters.
			MergeProfileLoops(count, vertices, triangles, out merged.jwc, out merged._triangles);
			return merged;
		}

		/// <summary>
		/// Merges an array of different Mesh entities into single one.
		/// </summary>
		/// <param name="meshes">Array of meshes to be merged together.</param>
		/// <returns>Returns a new mesh entity, represented by the array of triangles and array of points.</returns>
		/// <remarks>Must verify that number of triangle vertices is the same for all meshes being merged.</remarks>
		internal static T MergeMeshes<T>(Mesh[] meshes, int count, natureType meshNature) where T : Mesh, new()
		{
			Point3D[][] vertices = new Point3D[meshes.Length][];
			IndexTriangle[][] triangles = new IndexTriangle[meshes.Length][];

			int i;
			for (i = 0; i < vertices.Length; i++)
			{
				vertices[i] = meshes[i].jwc;
				triangles[i] = meshes[i]._triangles;
			}

			// kdr must run before the arrays are assigned, because it sets the nature and edge
			// style of the new instance.
			T merged = new T();
			merged.kdr(meshNature, edgeStyleType.Sharp);
			MergeProfileLoops(count, vertices, triangles, out ((Mesh)merged).jwc, out ((Mesh)merged)._triangles);
			return merged;
		}

		/// <summary>
		/// Applies the transformation used to move the section of the mesh before it is revolved in space
		/// </summary>
		static void ApplyCurveTransform(Mesh mesh, ICurve curve)
		{
			// -- Translate the revolved curve for revolves with holes and other types --
			if (curve is Line)
			{
				// For a line, the mesh moves by the vector from start to end, so the mesh ends up
				// at the line's end point.
				Line newLine = (Line)curve;
				Vector3D vec = Vector3D.Subtract(newLine.EndPoint, newLine.StartPoint);

				mesh.Translate(vec);
			}
			else if (curve is Arc)
			{
				Arc newArc = (Arc)curve;

				// For an arc, the mesh turns through the full arc angle about the arc axis and
				// centre. Curves of any other type leave the mesh as it is.
				mesh.Rotate(newArc.AngleInRadians, newArc.Plane.AxisZ, newArc.Center);
			}
		}

		/// <summary>
		/// Creates a mesh from the torus function
		/// </summary>
		public static Mesh CreateTorus(double majorRadius, double minorRadius, int sides, int rings)
		{ return CreateTorus<Mesh>(majorRadius, minorRadius, sides, rings); }

		/// <summary>
		/// Creates a mesh from the torus function
		/// </summary>
		public static T CreateTorus<T>(double majorRadius, double minorRadius, int sides, int rings) where T : Mesh, new()
		{ return CreateTorus<T>(majorRadius, minorRadius, sides, rings, natureType.Smooth); }

		/// <summary>
		/// Creates a mesh from the torus function
		/// </summary>
		public static Mesh CreateTorus(double majorRadius, double minorRadius, int sides, int rings, natureType meshNature)
		{ return CreateTorus<Mesh>(majorRadius, minorRadius, sides, rings, meshNature); }

		/// <summary>
		/// Creates a mesh torus from user input data.
		/// </summary>
		/// <param name="majorRadius">Major radius.</param>
		/// <param name="minorRadius">Minor radius.</param>
		/// <param name="sides">Number of sides of the torus's cross section.</param>
		/// <param name="rings">Number of rings.</param>
		/// <param name="meshNature">Type triangles to be created. Multicolor types puts unassigned color to white.</param>
		/// <returns>Throws an exception if any of the parameters is incorrect, otherwise returns the new Mesh belonging to the revolution.</returns>
		/// <example>Mesh mesh = Mesh.CreateTorus(5, 1, 30, 100);</example>
		public static T CreateTorus<T>(double majorRadius, double minorRadius, int sides, int rings, natureType meshNature) where T:Mesh, new()
		{
			// A zero pitch with one turn makes a closed ring. reverse=true flips the ring
			// direction, and no caps are added.
			T aaa = new T();
			aaa.kdr(meshNature, edgeStyleType.None);

			if (!aaa.BuildSweptGeometry(majorRadius, minorRadius, sides, rings, 0.0, 1.0, true, false))
				throw new Exception("Problem creating the Torus");

			return aaa;
		}

		internal bool BuildSweptGeometry(double radius, double wireRadius, int sides, int rings, double pitch, double turns, bool reverse, bool hasCaps)
		{
			// Radii at or below 1e-9, fewer than 3 sides or fewer than 2 rings are rejected with
			// false, and no arrays are allocated.
			if (wireRadius < 0.000000001 || radius < 0.000000001 || sides < 3 || rings < 2)
				return false;

			int i, j, k, l, m;
			bool m_bCalculateNormals = true;

			// Plain natures get no per-vertex normals here. For those, UpdateNormals runs at the
			// end instead.
			switch (_meshNature)
			{
				case natureType.Plain:
				case natureType.ColorPlain:
				case natureType.RichPlain:
				case natureType.MulticolorPlain:
					m_bCalculateNormals = false;
					break;
			}

			// The number of sections may be fractional. For example, rings=10 and turns=1.25 give
			// 12.5, so the ceiling is 13 and the floor is 12.
			double maxSections = rings * turns;

			int numberVerticesPerSection = (int)Math.Ceiling(maxSections);
			int floorsection = (int)Math.Floor(maxSections);

			//if it a full revolve, the x pts at first and last must be the same
			if (pitch != 0.0 && numberVerticesPerSection == floorsection)
				numberVerticesPerSection++;

			// The vertex layout is one block of `sides` vertices per section, stored section by
			// section. The triangle indices below rely on this order.
			int numberVertices = numberVerticesPerSection * sides;

			// A zero-pitch sweep is a closed ring, so it takes no caps.
			if (pitch == 0.0)
				hasCaps = false;

			//If using caps, we need to add an extra vertex, because these
			//are at different positions along the cross cectional arc.
			if (hasCaps)
				numberVertices += 2;

			jwc = new Point3D[numberVertices];
			if (m_bCalculateNormals)
				_normals = new Vector3D[jwc.Length];

			double[] x = new double[rings];
			double[] y = new double[rings];

			double[] cos1 = new double[sides];
			double[] sin1 = new double[sides];

			double orientation = 1.0;

			if (reverse)
				orientation = -1.0;		//should have inverse normals, reverse face direction

			double angle = 0.0;
			// reverse makes the ring step negative, which mirrors the sweep direction and so flips
			// the face orientation.
			double angle_stepx = orientation * (2.0 * Math.PI) / rings;		//clockwise Direction

			for (i = 0; i < rings; i++)
			{
				x[i] = Math.Cos(angle);
				y[i] = Math.Sin(angle);
				angle += angle_stepx;
			}

			double angle2 = 0.0;
			double angle_stepy = (2.0 * Math.PI) / sides;			//counter-clockwise direction

			for (i = 0; i < sides; i++)
			{
				cos1[i] = Math.Cos(angle2);
				sin1[i] = Math.Sin(angle2);
				angle2 += angle_stepy;
			}

			//create the mesh, note don't want it to be sectional
			int numSectionstocalc = floorsection;
			if (pitch != 0.0)
				numSectionstocalc = 1;				// only necessary to calc one section and skip the  caps

			int count = 0;
			for (j = 0; j < numSectionstocalc; j++)
			{
				for (k = 0; k < sides; k++)
				{
					UtilityEx.qks(_meshNature, radius, wireRadius, count, x[j % rings], y[j % rings], cos1[k], sin1[k], m_bCalculateNormals, jwc, _normals);
					angle2 += angle_stepy;
					count++;
				}
			}

			// -- Revolve the cross section around our axis --
			if (pitch != 0.0)
				TwistRings(maxSections, rings, numberVerticesPerSection, sides, angle_stepx, pitch, radius, hasCaps, m_bCalculateNormals, reverse);

			// There are two triangles per side for each band. For a torus with 100 rings, 99 bands
			// come from the main loop and the closing band adds the 100th, which gives 200*sides
			// triangles.
			int numberOfIndices = floorsection * 2 * sides;
			if (hasCaps)
				numberOfIndices += 2 * sides;

			_triangles = new IndexTriangle[numberOfIndices];

			int subIndex = 0;
			count = 0;

			// Each band joins section `num` to section `num+1`. count walks the lower section's
			// vertices.
			for (int num = 0; num < numberVerticesPerSection - 1; num++)
			{
				for (l = 0; l < sides; l++)
				{
					int first;
					int second;
					int third;

					first = count;
					second = count + 1;
					third = count + sides + 1;

					// The last side wraps back to the first vertex of the same section, so `sides`
					// is taken off to stay within that section.
					if (l == sides - 1) //last triangle index must fix by subtracting the offset
					{
						second -= sides;
						third -= sides;
					}

					_triangles[subIndex++] = UtilityEx.CreateTriangle(_meshNature, first, second, third, first, second, third);

					second = count + sides + 1;
					third = count + sides;

					if (l == sides - 1)
						second -= sides;

					_triangles[subIndex++] = UtilityEx.CreateTriangle(_meshNature, first, second, third, first, second, third);

					count++;
				}
			}

			// A torus has no extra vertex section, so this last band uses a modulo on the vertex
			// count to link the final section back to section zero.
			if (pitch == 0.0)	//use the first vertices layer to link to the last layer, note this fixes the reverse normals on the links
			{
				for (m=0;m<sides;m++)
				{
					int first;
					int second;
					int third;

					first = count;
					second = count + 1;
					third = ((count + sides) % jwc.Length) + 1;

					if (m == sides-1)	//fix indices for final colum
					{
						second -= sides;
						third -= sides;
					}

					_triangles[subIndex++] = UtilityEx.CreateTriangle(_meshNature, first, second, third, first, second, third);

					third = ((count + sides) % jwc.Length) ;
					second = third +1;

					if (m == sides - 1)
						second -= sides;

					_triangles[subIndex++] = UtilityEx.CreateTriangle(_meshNature, first, second, third, first, second, third);

					count++;
				}
			}
			// -- Do the caps for the revolved mesh  --
			if (hasCaps)
			{
				// The start cap is a fan of `sides` triangles around the centre vertex lbeg, built
				// over the section-zero vertices. Its winding is opposite to the end cap's.
				int lbeg = numberVerticesPerSection * sides;

				for (l = 0; l < sides; l++)
				{
					_triangles[subIndex++] = UtilityEx.CreateTriangle(_meshNature, (l + 1) % sides, l, lbeg, lbeg, lbeg, lbeg);
				}

				int lend = lbeg + 1;
				// fs is the first vertex of the last section, and the end cap fans around lend
				// over those vertices.
				int fs = (numberVerticesPerSection - 1) * sides;

				for (m = fs; m < fs + sides - 1; m++)
				{
					_triangles[subIndex++] = UtilityEx.CreateTriangle(_meshNature, m, m + 1, lend, lend, lend, lend);
				}

				// The last end-cap triangle closes the fan from the final vertex of the section
				// back to its first.
				_triangles[subIndex++] = UtilityEx.CreateTriangle(_meshNature, fs + sides - 1, fs, lend, lend, lend, lend);
			}

			// A spring built without reverse comes out inward-facing, so swapping V1 and V2 flips
			// every triangle, caps included.
			if (reverse == false && pitch != 0.0)
			{
				// The first triangle decides the branch, because every triangle in the array has
				// the same type, set by the mesh nature.
				if (_triangles[0] is SmoothTriangle)
				{
					foreach (SmoothTriangle tri in Triangles)
					{
						// Reverses triangles by swapping two vertex and the corresponding surface normals
						int vertex = tri.V1;
						tri.V1 = tri.V2;
						tri.V2 = vertex;
						int surfNormal = tri.N1;
						tri.N1 = tri.N2;
						tri.N2 = surfNormal;
					}
				}
				else
				{
					foreach (IndexTriangle tri in Triangles)
					{
						// Reverses triangles by swapping two vertex and the corresponding surface normals
						int vertex = tri.V1;
						tri.V1 = tri.V2;
						tri.V2 = vertex;
					}
				}
			}

			// Plain natures skipped per-vertex normals, so face normals are computed here from the
			// finished triangles.
			if (!m_bCalculateNormals)
				UpdateNormals();

			UpdateBoundingBox(null);
			RegenMode = regenType.CompileOnly;

			return true;
		}

		/// <summary>
		/// This fills sections 1 to numberOfSections-1 from section zero. Each section is rotated
		/// about Z and lifted along Z by the pitch share of one ring step.
		/// </summary>
		void TwistRings(double maxNumberOfSections, int rings, int numberOfSections, int sides, double angleStep, double pitch, double radius, bool hasCaps, bool hasNormals, bool reverseNormals)
		{
			int i, j, k, l, aa, bb;

			// The lift per ring is pitch/rings, so one full turn of `rings` steps rises by exactly
			// one pitch.
			double pitchStep = pitch / rings;
			double currentStep = pitchStep;
			double fromY, toY;

			int floorSections = (int)Math.Floor(maxNumberOfSections);

			// fromY is the fractional part of the section count. With 12.5 sections, the last
			// section rises and turns by only half a step.
			fromY = maxNumberOfSections - floorSections;

			// When fromY is near zero, the last section gets a full step (toY = 1).
			if (fromY > 0.000000001)
			{
				currentStep = fromY * pitchStep;
				toY = fromY;
			}
			else
				toY = 1.0;

			double newAngle = toY * angleStep;

			double angleVert = 0.0;

			Transformation rotate1 = new Transformation();
			Transformation rotate2;

			// Section zero is tilted about X by the helix lead angle, atan(pitch / circumference).
			// The tilt takes the sign of the step, so the tube cross-section stays perpendicular
			// to the helix in either twist direction.
			double theta = Math.Atan(pitch / (2 * Math.PI * radius)) * Math.Sign(angleStep);

			rotate1.Rotation(theta, Vector3D.AxisX);

			for (j = 0; j < sides; j++)
				jwc[j] = rotate1 * jwc[j];

			if (hasNormals)
				for (l = 0; l < sides; l++)
					_normals[l] = rotate1 * _normals[l];

			Point3D translatePos = new Point3D();
			Transformation rotatedTranslate;

			k = sides;	//put in vertices after the section zero vertices
			// The middle sections all use full steps. The last section is placed after this loop,
			// because its step may be fractional.
			for (aa = 1; aa < numberOfSections - 1; aa++)
			{
				angleVert += angleStep;
				translatePos.Z += pitchStep;
				rotate2 = new Transformation();
				rotate2.Rotation(angleVert, Vector3D.AxisZ);

				// Each copy is rotated first and then translated, so the lift is always along the
				// global Z axis.
				rotatedTranslate = new Translation(translatePos.X, translatePos.Y, translatePos.Z) * rotate2;

				for (i = 0; i < sides; i++)
				{
					jwc[k] = rotatedTranslate * jwc[i];
					if (hasNormals)
						_normals[k] = rotate2 * _normals[i];

					k++;
				}
			}

			translatePos.Z += currentStep;
			angleVert += newAngle;

			rotate2 = new Transformation();
			rotate2.Rotation(angleVert, Vector3D.AxisZ);

			rotatedTranslate = new Translation(translatePos.X, translatePos.Y, translatePos.Z) * rotate2;

			for (bb = 0; bb < sides; bb++)
			{
				jwc[k] = rotatedTranslate * jwc[bb];

				if (hasNormals)
					_normals[k] = rotate2 * _normals[bb];

				k++;
			}

			if (hasCaps)
			{
				// -- need to make a second cap for the revolve --
				UtilityEx.qks(_meshNature, radius, 0.0, k, 1.0, 0.0, 0.0, 1.0, false, jwc, _normals);
				UtilityEx.qks(_meshNature, radius, 0.0, k + 1, Math.Cos(angleVert), Math.Sin(angleVert), 0.0, 1.0, false, jwc, _normals);

				jwc[k + 1].Z = translatePos.Z;

				if (hasNormals)
				{
					_normals[k] = new Vector3D(0.0, -1.0, 0.0);
					// The start cap normal is -Y tilted by the same lead angle as section zero.
					_normals[k] = rotate1 * _normals[k];

					// The end cap normal is the start normal rotated to the end angle and then
					// negated, so the two caps face away from each other.
					_normals[k + 1] = rotate2 * _normals[k];

					// -- Reverse the surface normals for the second cap --
					_normals[k + 1] = _normals[k + 1] * -1.0;
				}
			}

		}



		/// <summary>
		/// Creates an array of triangles given the type. Values are set to default values.
		/// </summary>
		internal static IndexTriangle[] CreateTriangleArray(natureType meshNature, int count)
		{
			// The array's element type sets the triangle class for the whole mesh. Multicolor
			// natures share the plain and smooth classes. Any nature not listed gives null.
			switch (meshNature)
			{
				case natureType.Plain:
				case natureType.MulticolorPlain:
					return new IndexTriangle[count];

				case natureType.ColorPlain:
					return new ColorTriangle[count];

				case natureType.RichPlain:
					return new RichTriangle[count];

				case natureType.Smooth:
				case natureType.MulticolorSmooth:
					return new SmoothTriangle[count];

				case natureType.ColorSmooth:
					return new ColorSmoothTriangle[count];

				case natureType.RichSmooth:
					return new RichSmoothTriangle[count];
			}

			return null;
		}


		/// <summary>
		/// Assign the default a RGB color to the triangle.
		/// </summary>
		internal static void SetBeigeColor(natureType meshNature, IndexTriangle tria)
		{
			// Only ColorPlain and ColorSmooth triangles are coloured. For any other nature the
			// triangle is left as it is.
			switch (meshNature)
			{
				case natureType.ColorPlain:
				{
					ColorTriangle colorTria = (ColorTriangle)tria;
					colorTria.R = Color.Beige.R;
					colorTria.G = Color.Beige.G;
					colorTria.B = Color.Beige.B;
					break;
				}
				case natureType.ColorSmooth:
				{
					ColorSmoothTriangle colorSmoothTria = (ColorSmoothTriangle)tria;
					colorSmoothTria.R = Color.Beige.R;
					colorSmoothTria.G = Color.Beige.G;
					colorSmoothTria.B = Color.Beige.B;
					break;
				}
			}
		}

		/// <summary>
		/// Create arrow mesh.
		/// </summary>
		/// <param name="cylRadius">Radius of cylinder part.</param>
		/// <param name="cylLength">Length of cylinder part.</param>
		/// <param name="coneRadius">Radius of cone part.</param>
		/// <param name="coneLength">Length of cone part.</param>
		/// <param name="slices">Number of slices used to create cylinder and cone.</param>
		/// <param name="meshNature">Nature of created mesh.</param>
		/// <returns>Returns a new Arrow Mesh of a length of cylLength + coneLength (always pointing in X direction) and cylinder bottom center in origin. Throws an exception if something goes wrong.</returns>
		public static Mesh CreateArrow(double cylRadius, double cylLength, double coneRadius, double coneLength, int slices, natureType meshNature)
		{ return CreateArrow<Mesh>(cylRadius, cylLength, coneRadius, coneLength, slices, meshNature, edgeStyleType.Sharp); }

		/// <summary>
		/// Create arrow mesh.
		/// </summary>
		/// <param name="cylRadius">Radius of cylinder part.</param>
		/// <param name="cylLength">Length of cylinder part.</param>
		/// <param name="coneRadius">Radius of cone part.</param>
		/// <param name="coneLength">Length of cone part.</param>
		/// <param name="slices">Number of slices used to create cylinder and cone.</param>
		/// <param name="meshNature">Nature of created mesh.</param>
		/// <returns>Returns a new Arrow Mesh of a length of cylLength + coneLength (always pointing in X direction) and cylinder bottom center in origin. Throws an exception if something goes wrong.</returns>
		public static T CreateArrow<T>(double cylRadius, double cylLength, double coneRadius, double coneLength, int slices, natureType meshNature) where T : Mesh, new()
		{ return CreateArrow<T>(cylRadius, cylLength, coneRadius, coneLength, slices, meshNature, edgeStyleType.Sharp); }

		/// <summary>
		/// Create arrow mesh.
		/// </summary>
		/// <param name="cylRadius">Radius of cylinder part.</param>
		/// <param name="cylLength">Length of cylinder part.</param>
		/// <param name="coneRadius">Radius of cone part.</param>
		/// <param name="coneLength">Length of cone part.</param>
		/// <param name="slices">Number of slices used to create cylinder and cone.</param>
		/// <param name="meshNature">Nature of created mesh.</param>
		/// <param name="edgeStyle">Edge style of created mesh.</param>
		/// <returns>Returns a new Arrow Mesh of a length of cylLength + coneLength (always pointing in X direction) and cylinder bottom center in origin. Throws an exception if something goes wrong.</returns>
		public static Mesh CreateArrow(double cylRadius, double cylLength, double coneRadius, double coneLength, int slices, natureType meshNature, edgeStyleType edgeStyle)
		{ return CreateArrow<Mesh>(cylRadius, cylLength, coneRadius, coneLength, slices, meshNature, edgeStyle); }

		/// <summary>
		/// Create arrow mesh.
		/// </summary>
		/// <param name="cylRadius">Radius of cylinder part.</param>
		/// <param name="cylLength">Length of cylinder part.</param>
		/// <param name="coneRadius">Radius of cone part.</param>
		/// <param name="coneLength">Length of cone part.</param>
		/// <param name="slices">Number of slices used to create cylinder and cone.</param>
		/// <param name="meshNature">Nature of created mesh.</param>
		/// <param name="edgeStyle">Edge style of created mesh.</param>
		/// <returns>Returns a new Arrow Mesh of a length of cylLength + coneLength (always pointing in X direction) and cylinder bottom center in origin. Throws an exception if something goes wrong.</returns>
		public static T CreateArrow<T>(double cylRadius, double cylLength, double coneRadius, double coneLength, int slices, natureType meshNature, edgeStyleType edgeStyle) where T : Mesh, new()
		{
			T mesh = new T();
			mesh.kdr(meshNature, edgeStyle);

			if (!mesh.BuildArrowGeometry(cylRadius, cylLength, coneRadius, coneLength, slices))
				throw new Exception("Problem creating the Arrow");

			return mesh;
		}

		/// <summary>
		/// Create arrow mesh.
		/// </summary>
		/// <param name="startPoint">Point where the arrow starts.</param>
		/// <param name="direction">Vector defining the direction of the arrow.</param>
		/// <param name="cylRadius">Radius of cylinder part.</param>
		/// <param name="cylLength">Length of cylinder part.</param>
		/// <param name="coneRadius">Radius of cone part.</param>
		/// <param name="coneLength">Length of cone part.</param>
		/// <param name="slices">Number of slices used to create cylinder and cone.</param>
		/// <param name="meshNature">Nature of created mesh.</param>
		/// <param name="edgeStyle">Edge style of created mesh.</param>
		public static Mesh CreateArrow(Point3D startPoint, Vector3D direction, double cylRadius, double cylLength, double coneRadius, double coneLength, int slices, natureType meshNature, edgeStyleType edgeStyle)
		{
			Mesh arrow = CreateArrow<Mesh>(cylRadius, cylLength, coneRadius, coneLength, slices, meshNature, edgeStyle);
			arrow.TransformBy(Utility.GetOrientationTransformation(startPoint, direction));
			return arrow;
		}

		/// <summary>
		/// Create arrow mesh.
		/// </summary>
		/// <param name="startPoint">Point where the arrow starts.</param>
		/// <param name="direction">Vector defining the direction of the arrow.</param>
		/// <param name="cylRadius">Radius of cylinder part.</param>
		/// <param name="cylLength">Length of cylinder part.</param>
		/// <param name="coneRadius">Radius of cone part.</param>
		/// <param name="coneLength">Length of cone part.</param>
		/// <param name="slices">Number of slices used to create cylinder and cone.</param>
		/// <param name="meshNature">Nature of created mesh.</param>
		/// <param name="edgeStyle">Edge style of created mesh.</param>
		public static T CreateArrow<T>(Point3D startPoint, Vector3D direction, double cylRadius, double cylLength, double coneRadius, double coneLength, int slices, natureType meshNature, edgeStyleType edgeStyle) where T : Mesh, new()
		{
			T meshs = new T();
			// The instance created above is replaced by the one CreateArrow returns.
			meshs = CreateArrow<T>(cylRadius, cylLength, coneRadius, coneLength, slices, meshNature, edgeStyle);
			meshs.TransformBy(Utility.GetOrientationTransformation(startPoint, direction));
			return meshs;
		}

		/// <summary>
		/// Private function to create arrow mesh.
		/// </summary>
		bool BuildArrowGeometry(double cylRadius, double cylLength, double coneRadius, double coneLength, int slices)
		{
			// Any size at or below 1e-9, or fewer than 3 slices, gives false, and the public
			// creators turn that into an exception.
			if (cylRadius < 0.000000001 || cylLength < 0.000000001 || coneRadius < 0.000000001 || coneLength < 0.000000001 || slices < 3)
				return false;

			int i, j, k, m, n, s;
			bool hasNormals = true;
			double cosAngle, sinAngle;
			Vector3D normal;

			switch (_meshNature)
			{
				case natureType.Plain:
				case natureType.ColorPlain:
				case natureType.RichPlain:
				case natureType.MulticolorPlain:
					hasNormals = false;
					break;
			}

			// The vertex layout is three rings of `slices` vertices, then the base centre at
			// slices*3 and the tip at slices*3+1. For example, slices=16 gives 50 vertices.
			jwc = new Point3D[(slices * 3) + 2];

			if (hasNormals)
				_normals = new Vector3D[slices * 2 + 1];

			// angleY is the cone half-angle. Adding tan(angleY) on X before normalising tilts each
			// cone normal toward the tip.
			double angleY = Math.Atan2(coneRadius, coneLength);

			for (i = 0; i < slices; ++i)
			{
				double angleX = ((i * 2) * Math.PI) / slices;
				cosAngle = Math.Cos(angleX);
				sinAngle = Math.Sin(angleX);

				if (hasNormals)
				{
					_normals[i] = new Vector3D(0, cosAngle, sinAngle);
					normal = new Vector3D(Math.Tan(angleY), cosAngle, sinAngle);
					normal.Normalize();
					_normals[i + slices] = normal;
				}

				jwc[i] = UtilityEx.qkq(_meshNature, 0, cosAngle * cylRadius, sinAngle * cylRadius);
				jwc[i + slices] = UtilityEx.qkq(_meshNature, cylLength, cosAngle * cylRadius, sinAngle * cylRadius);
				jwc[i + slices * 2] = UtilityEx.qkq(_meshNature, cylLength, cosAngle * coneRadius, sinAngle * coneRadius);
			}

			jwc[slices * 3] = UtilityEx.qkq(_meshNature, 0, 0, 0); ;
			jwc[slices * 3 + 1] = UtilityEx.qkq(_meshNature, coneLength + cylLength, 0, 0);

			if (hasNormals)
				_normals[slices * 2] = new Vector3D(-1, 0, 0);

			// There are six triangles per slice: two for the cylinder side, two for the annulus at
			// the cone base, one for the cone and one for the bottom disc. For example, 16 slices
			// give 96 triangles.
			int triNum = slices * 2 + (slices * 2) * 2;

			_triangles = new IndexTriangle[triNum];

			s = 0;
			for (i = 0; i < slices; ++i)
			{
				j = i;
				// Each `else` branch wraps the last slice back to the first index of the same
				// ring.
				if (i + 1 < slices) k = i + 1;
				else k = 0;
				if (i + slices + 1 < slices * 2) m = i + slices + 1;
				else m = slices;
				n = j;

				// The last three arguments are normal indices. Taking slices off a vertex index in
				// the second ring maps it back onto the radial normal of the same angle.
				_triangles[s++] = UtilityEx.CreateTriangle(_meshNature, j, k, m, n, k, m - slices);

				j = i;
				if (i + slices + 1 < slices * 2) k = i + slices + 1;
				else k = slices;
				m = i + slices;
				n = j;

				_triangles[s++] = UtilityEx.CreateTriangle(_meshNature, j, k, m, n, k - slices, m - slices);

				j = i + slices;
				if (i + 1 < slices) k = i + slices + 1;
				else k = slices;
				if (i + slices + 1 < slices * 2) m = i + slices * 2 + 1;
				else m = slices * 2;
				// The annulus triangles use the shared -X normal for all three corners.
				n = slices * 2;

				_triangles[s++] = UtilityEx.CreateTriangle(_meshNature, j, k, m, n, n, n);

				j = i + slices;

				if (i + slices + 1 < slices * 2) k = i + slices * 2 + 1;
				else k = slices * 2;
				m = i + slices * 2;
				n = slices * 2;

				_triangles[s++] = UtilityEx.CreateTriangle(_meshNature, j, k, m, n, n, n);

				j = i + slices * 2;

				if (i + slices + 1 < slices * 2) k = i + slices * 2 + 1;
				else k = slices * 2;
				m = slices * 3 + 1;
				// The cone triangle reuses the cone normal at both base corners and at the tip.
				n = j - slices;

				_triangles[s++] = UtilityEx.CreateTriangle(_meshNature, j, k, m, n, k - slices, n);

				j = slices * 3;

				if (i + 1 < slices) k = i + 1;
				else k = 0;

				m = i;
				n = slices * 2;

				_triangles[s++] = UtilityEx.CreateTriangle(_meshNature, j, k, m, n, n, n);
			}

			if (_edgeStyle == edgeStyleType.Sharp)
			{
				// Sharp edges are the three ring circles only, with no lines along the length.
				Edges = new IndexLine[slices * 3];
				s = 0;
				for (i = 0; i < slices; ++i)
				{
					if (i + 1 < slices) Edges[s++] = new IndexLine(i, i + 1);
					else Edges[s++] = new IndexLine(i, 0);

					if (slices + i + 1 < slices * 2) Edges[s++] = new IndexLine(slices + i, slices + i + 1);
					else Edges[s++] = new IndexLine(slices + i, slices);

					if (slices * 2 + i + 1 < slices * 3) Edges[s++] = new IndexLine(slices * 2 + i, slices * 2 + i + 1);
					else Edges[s++] = new IndexLine(slices * 2 + i, slices * 2);
				}
			}

			if (!hasNormals)
				UpdateNormals();

			UpdateBoundingBox(null);
			RegenMode = regenType.CompileOnly;

			return true;
		}

		public static Mesh CreateSpring(double radius, double wireRadius, int sides, int rings, double pitch, double turns, bool reverseTwist)
		{ return CreateSpring<Mesh>(radius, wireRadius, sides, rings, pitch, turns, reverseTwist); }

		public static T CreateSpring<T>(double radius, double wireRadius, int sides, int rings, double pitch, double turns, bool reverseTwist) where T : Mesh, new()
		{ return CreateSpring<T>(radius, wireRadius, sides, rings, pitch, turns, reverseTwist, true, natureType.Smooth); }

		public static Mesh CreateSpring(double radius, double wireRadius, int sides, int rings, double pitch, double turns, bool reverseTwist, bool closed, natureType meshNature)
		{ return CreateSpring<Mesh>(radius, wireRadius, sides, rings, pitch, turns, reverseTwist, closed, meshNature); }

		public static T CreateSpring<T>(double radius, double wireRadius, int sides, int rings, double pitch, double turns, bool reverseTwist, bool closed, natureType meshNature) where T : Mesh, new()
		{
			T spring = new T();
			spring.kdr(meshNature, edgeStyleType.Sharp);
			// closed adds the two end caps. A spring always has a non-zero pitch when the caller
			// passes one, so its end sections are not joined.
			spring.BuildSweptGeometry(radius, wireRadius, sides, rings, pitch, turns, reverseTwist, closed);

			return spring;
		}

		/// <summary>
		/// Find solutions for a couple of curves as the section of another curves at a defined plane. 
		/// Instead of splines, the new section returns a polylines along the Mesh with a tolerance like snapping (SystemSettings.CurveInterpolationTolerance)
		/// </summary>
		/// <param name="plane">Plane of the section.</param>
		/// <param name="tol">Unused parameter.</param>
		/// <returns>Returns an array of Curves.</returns>
		public ICurve[] Section(Plane plane, double tol) { return Section(plane.Equation); }

		/// <summary>
		/// Find solutions for a couple of curves as the section of another curves at a defined plane. 
		/// Instead of splines, the new section returns a polylines along the Mesh with a tolerance like snapping (SystemSettings.CurveInterpolationTolerance)
		/// </summary>
		/// <param name="plane">Plane of the section.</param>
		/// <param name="tol">Unused parameter.</param>
		/// <param name="edgesPerVertex">A list of edges per each vertex</param>
		/// <returns>Returns an array of Curves.</returns>
		public ICurve[] Section(Plane plane, double tol, LinkedList<SharedEdge>[] edgesPerVertex = null)
		{ return Section(plane.Equation, edgesPerVertex); }

		public ICurve[] Section(PlaneEquation planeEquation, LinkedList<SharedEdge>[] edgesPerVertex = null)
		{
			return ComputeSectionCurves(planeEquation, _triangles, jwc, edgesPerVertex, jvz);
		}

		/// <summary>
		/// Find solutions for a couple of curves as the section of another curves at a defined plane. 
		/// Instead of splines, the new section returns a polylines along the Mesh with a tolerance like snapping (SystemSettings.CurveInterpolationTolerance)
		/// </summary>
		/// <param name="plane">Plane of the section.</param>
		/// <param name="tol">Unused parameter.</param>
		/// <param name="edges">A list of edges</param>
		/// <returns>Returns an array of Curves.</returns>
		public ICurve[] Section(Plane plane, double tol, out SharedEdge[][] edges)
		{ return Section(plane.Equation, out edges); }

		/// <summary>
		/// With an octree, the octree path is taken and edges is returned as null. The per-edge
		/// output is only filled without one.
		/// </summary>
		public ICurve[] Section(PlaneEquation planeEquation, out SharedEdge[][] edges)
		{
			// -- Use an octree if exists --
			if (jvz != null)
			{
				edges = null;
				return ComputeSectionCurves(planeEquation, _triangles, jwc, null, jvz);
			}

			return ComputeSectionCurves(planeEquation, _triangles, jwc, null, out edges);
		}

		internal static ICurve[] ComputeSectionCurves(PlaneEquation planeEquation, IList<IndexTriangle> triangles, IList<Point3D> vertices, LinkedList<SharedEdge>[] edgesPerVertex, Octree octree)
		{
			// -- Use Octree if one is provided --
			int i;

			List<SectionVertex[]> polyLines = ComputeSectionLoops(planeEquation, triangles, vertices, edgesPerVertex, octree);
			Point3D[] section;

			ICurve[] sections = new ICurve[polyLines.Count];

			for (i = 0; i < polyLines.Count; i++)
			{
				section = new Point3D[polyLines[i].Length];

				for (int j = 0; j < section.Length; j++)
					section[j] = polyLines[i][j].Vertex;

				sections[i] = new LinearPath(section);
			}

			return sections;
		}


		/// <summary>
		/// Intersect a plane with all triangles of a mesh.
		/// </summary>
		/// <param name="planeEquation">Plane to be used for intersecting the mesh.</param>
		/// <param name="triangles">List of triangles to use for the check.</param>
		/// <param name="vertices">Point3D's containing vertices belonging to triangles.</param>
		/// <param name="edgesPerVertex">A list of edges per each vertex</param>
		/// <param name="edges">Used for returning the edges of all intersections.</param>
		/// <returns>Array of section curves.</returns>
		static ICurve[] ComputeSectionCurves(PlaneEquation planeEquation, IList<IndexTriangle> triangles, IList<Point3D> vertices, LinkedList<SharedEdge>[] edgesPerVertex, out SharedEdge[][] edges)
		{
			int i;

			List<SectionVertex[]> polyLines = ComputeSectionLoops(planeEquation, triangles, vertices, edgesPerVertex, null);

			Point3D[] section;

			ICurve[] sections = new ICurve[polyLines.Count];
			edges = new SharedEdge[polyLines.Count][];

			for (i = 0; i < polyLines.Count; i++)
			{
				section = new Point3D[polyLines[i].Length];
				edges[i] = new SharedEdge[section.Length];
				SharedEdge[] seg = edges[i];
				SectionVertex se;

				for (int j = 0; j < section.Length; j++)
				{
					se = polyLines[i][j];
					section[j] = se.Vertex;
					seg[j] = se.Edge;
				}

				sections[i] = new LinearPath(section);
			}

			return sections;
		}


		/// <summary>
		/// Returns one SectionVertex array for each section polyline or loop.
		/// </summary>
		static List<SectionVertex[]> ComputeSectionLoops(PlaneEquation planeEquation, IList<IndexTriangle> triangles, IList<Point3D> vertices, LinkedList<SharedEdge>[] edgesPerVertex, Octree octree)
		{
			int i;
			List<SectionNode> allSharedEdge;
			LinkedList<SectionVertex> polyLine1;
			LinkedList<SectionVertex> polyLine2;

			SectionNode nextLineSeg;
			List<SectionVertex[]> polyLines;
			int j;
			bool flag;

			bool[] usedSeg;

			// -- Use Octree if one provided --
			if (octree != null)
			{
				// With an octree, triangles is replaced by the subset it finds, so indices in
				// edgesPerVertex would no longer match and it is dropped.
				edgesPerVertex = null;

				int[] indices = kbg(planeEquation, octree.Root);
				IndexTriangle[] foundTriangles = new IndexTriangle[indices.Length];

				for (j = 0; j < indices.Length; j++)
					foundTriangles[j] = triangles[indices[j]];

				triangles = foundTriangles;
			}

			IndexEndComparer endComparer = new IndexEndComparer();
			IndexComparer indexComparer = new IndexComparer();

			allSharedEdge = kbp(planeEquation, triangles, vertices, edgesPerVertex);
			// usedSeg is indexed by triangle, through the Mum and Dad indices of each shared edge,
			// and marks triangles already walked.
			usedSeg = new bool[triangles.Count];

			polyLines = new List<SectionVertex[]>();

			kbk(allSharedEdge, vertices);
			i = 0;

			// Entries that are already marked are skipped, both before the first walk and after
			// each one.
			while (i < allSharedEdge.Count && allSharedEdge[i].IsMarked)
				++i;

			while (i < allSharedEdge.Count)
			{
				nextLineSeg = allSharedEdge[i];

				polyLine1 = null;
				polyLine2 = null;

				if (!usedSeg[nextLineSeg.Edge.Mum])
					polyLine1 = kbu(i, nextLineSeg.Edge.Mum, allSharedEdge, usedSeg, endComparer, indexComparer, triangles, vertices);

				// A Dad of -1 means the edge has only one triangle, so there is no second
				// direction to walk.
				if (nextLineSeg.Edge.Dad != -1 && !usedSeg[nextLineSeg.Edge.Dad])
					polyLine2 = kbu(i, nextLineSeg.Edge.Dad, allSharedEdge, usedSeg, endComparer, indexComparer, triangles, vertices);

				flag = false;

				if (polyLine1 != null && polyLine1.Count > 1)
					flag = kbo(planeEquation, nextLineSeg, polyLine1, triangles, vertices);
				else if (polyLine2 != null && polyLine2.Count > 1)
					flag = kbo(planeEquation, nextLineSeg, polyLine2, triangles, vertices);

				// When walks go out from both triangles of the starting edge, the two halves are
				// joined into one polyline, not kept as two.
				if (polyLine1 != null && polyLine2 != null)
					polyLines.Add(kbs<SectionVertex>(kbt(polyLine1, polyLine2), flag));
				else
				{
					if (polyLine1 != null)
						polyLines.Add(kbs<SectionVertex>(polyLine1, flag));

					if (polyLine2 != null)
						polyLines.Add(kbs<SectionVertex>(polyLine2, flag));
				}

				++i;

				while (i < allSharedEdge.Count && allSharedEdge[i].IsMarked)
					++i;
			}

			polyLines = kbi(polyLines);

			return polyLines;
		}
	}
}
