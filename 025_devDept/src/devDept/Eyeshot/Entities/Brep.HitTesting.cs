/*
 * Answers selection and picking queries for a Brep, converts its faces into RangeNode surface
 * definitions, and draws per-face trimming curves for debugging. The frustum and screen-polygon
 * tests pass each query to the faces' tessellations or to the edge curves, and stop at the first
 * face or edge that decides the answer. While these nested tests run, ForceSkipLeafAdd on the
 * shared params object stays true. It is cleared before AddSelectedItemLeaf runs and before every
 * return. The closest-triangle and closest-vertex searches visit _faces as shell 0 and each
 * _inners[i] as shell i + 1, and tag every hit with its face and shell index. BuildFaceDefinitions
 * assigns running edge positions into a Boundary and builds each face's surface through
 * CreateSurfaceFromAnalytic.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Eyeshot.Curves;
using devDept.Geometry;
using devDept.Eyeshot.Meshing;
using devDept.Eyeshot.Translators;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Helps representing simple solids ans surfaces.
	/// </summary>
	public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
		// Used to optimize selection. Displays selection based on edges only.
		protected override bool EvaluateIntersectTriangles(FrustumParams data)
		{
			// Triangle tests run only outside wireframe mode, so in wireframe
			// InsideOrCrossingFrustum and InsideOrCrossingScreenPolygon return false at once.
			return data.DisplayMode != displayType.Wireframe;
		}
		/// <summary>
		/// Reports a hit when any edge curve passes Surface.aida. The flag is set and cleared
		/// around the loop, so it is false on every return.
		/// </summary>
		internal override bool IntersectEdgeOrIsoline(FrustumParams a)
		{
			if (!EvaluateIntersectEdges(a))
				return false;

			a.ForceSkipLeafAdd = true;

			// Each edge curve is cast to Entity, so a curve that is not an Entity throws
			// InvalidCastException; the first passing edge ends the search.
			for (int i = 0; i < Edges.Length; ++i)
				if (Surface.aida(a.Frustum, a.Transformation, (Entity)Edges[i].Curve))
				{
					a.ForceSkipLeafAdd = false;

					AddSelectedItemLeaf(a);
					return true;
				}

			a.ForceSkipLeafAdd = false;

			return false;
		}

		internal override bool IntersectEdgeOrIsolineScreenPolygon(ScreenPolygonParams a)
		{
			if (!EvaluateIntersectEdges(a))
				return false;

			a.ForceSkipLeafAdd = true;

			int i, j;
			// With no transformation the stored vertices are tested directly; otherwise both ends
			// of every segment are transformed before Utility.aoik sees them.
			if (a.Transformation == null)
				for (i = 0; i < Edges.Length; ++i)
				{
					Entity curve = (Entity)Edges[i].Curve;

					// Consecutive vertices form the tested segments, so a curve with 5 vertices
					// gives 4 segments and a one-vertex curve gives none.
					for (j = 0; j < curve.Vertices.Length - 1; ++j)
						if (Utility.aoik(curve.Vertices[j], curve.Vertices[j + 1], a))
						{
							a.ForceSkipLeafAdd = false;

							AddSelectedItemLeaf(a);
							return true;
						}
				}
			else
				for (i = 0; i < Edges.Length; ++i)
				{
					Entity curve = (Entity)Edges[i].Curve;

					for (j = 0; j < curve.Vertices.Length - 1; ++j)
						if (Utility.aoik(a.Transformation * curve.Vertices[j], a.Transformation * curve.Vertices[j + 1], a))
						{
							a.ForceSkipLeafAdd = false;

							AddSelectedItemLeaf(a);
							return true;
						}
				}

			a.ForceSkipLeafAdd = false;

			return false;
		}

		/// <summary>
		/// Succeeds as soon as one face tessellation lies inside or crosses the frustum, and then
		/// adds the whole Brep as the selected leaf.
		/// </summary>
		protected internal override bool InsideOrCrossingFrustum(FrustumParams data)
		{
			if (!EvaluateIntersectTriangles(data))
				return false;

			data.ForceSkipLeafAdd = true;

			// Only the faces in _faces are visited here; the face arrays in _inners are not.
			foreach (var face in _faces)
			{
				if (face.Tessellation.InsideOrCrossingFrustum(data))
				{
					data.ForceSkipLeafAdd = false;

					AddSelectedItemLeaf(data);
					return true;
				}
			}

			data.ForceSkipLeafAdd = false;

			return false;
		}

		protected internal override bool InsideOrCrossingScreenPolygon(ScreenPolygonParams data)
		{
			if (!EvaluateIntersectTriangles(data))
				return false;

			data.ForceSkipLeafAdd = true;

			foreach (var face in _faces)
			{
				if (face.Tessellation.InsideOrCrossingScreenPolygon(data))
				{
					data.ForceSkipLeafAdd = false;

					AddSelectedItemLeaf(data);
					return true;
				}
			}

			data.ForceSkipLeafAdd = false;

			return false;
		}

		/// <summary>
		/// Returns true only when every face in _faces passes the predicate, and the first failing
		/// face stops the loop. With no faces at all it returns true and still adds the leaf.
		/// </summary>
		bool AllFacesSatisfy(FacePredicate allVertices, FrustumParams data)
		{
			data.ForceSkipLeafAdd = true;

			foreach (var face in _faces)
				if (!allVertices(face))
				{
					data.ForceSkipLeafAdd = false;
					return false;
				}

			data.ForceSkipLeafAdd = false;

			AddSelectedItemLeaf(data);
			return true;
		}
		/// <summary>
		/// A face counts only if all of its tessellation vertices lie in the frustum, so the Brep
		/// is selected only when every face passes.
		/// </summary>
		protected internal override bool AllVerticesInFrustum(FrustumParams data)
		{
			return AllFacesSatisfy(face => face.Tessellation.AllVerticesInFrustum(data), data);
		}

		protected internal override bool AllVerticesInScreenPolygon(ScreenPolygonParams data)
		{
			return AllFacesSatisfy(face => face.Tessellation.AllVerticesInScreenPolygon(data), data);
		}

		/// <summary>
		/// Unlike the inside-or-crossing tests, this has no wireframe check and always tests the
		/// face triangles.
		/// </summary>
		protected internal override bool ThroughTriangle(FrustumParams data)
		{
			data.ForceSkipLeafAdd = true;

			foreach (var face in _faces)
			{
				if (face.Tessellation.ThroughTriangle(data))
				{
					data.ForceSkipLeafAdd = false;

					AddSelectedItemLeaf(data);
					return true;
				}
			}

			data.ForceSkipLeafAdd = false;

			return false;
		}

		protected internal override bool ThroughTriangleScreenPolygon(ScreenPolygonParams data)
		{
			data.ForceSkipLeafAdd = true;

			foreach (var face in _faces)
			{
				if (face.Tessellation.ThroughTriangleScreenPolygon(data))
				{
					data.ForceSkipLeafAdd = false;

					AddSelectedItemLeaf(data);
					return true;
				}
			}

			data.ForceSkipLeafAdd = false;

			return false;
		}

		/// <summary>
		/// Finds the closest triangle to the given segment.
		/// </summary>
		public IList<HitTriangle> FindClosestTriangle(Transformation transf, Segment3D seg)
		{
			// The keys are the doubles that Utility.FindClosestTriangle pairs with each hit, so
			// Values come back in ascending key order. Setting through the indexer replaces any
			// entry with an equal key, so the later face wins.
			SortedList<double, HitTriangle> sortedList = new SortedList<double, HitTriangle>();

			CollectClosestTriangles(_faces, transf, seg, 0, sortedList);

			// The outer shell is tagged 0 and _inners[i] is tagged i + 1, so hits in _inners[1]
			// carry shell index 2.
			for (int i = 0; i < _inners.Length; i++)
				CollectClosestTriangles(_inners[i], transf, seg, i + 1, sortedList);

			return sortedList.Values;
		}
		private void CollectClosestTriangles(Face[] faces, Transformation transf, Segment3D seg, int shellOrElementIndex, SortedList<double, HitTriangle> sortedList)
		{
			for (int i = 0; i < faces.Length; i++)
			{
				// Each face is tested on its own points and triangles. Every hit is rebuilt to
				// keep its intersection point and triangle index and to add face index i and the
				// shell index.
				IList<KeyValuePair<double, HitTriangle>> hitTriangles = Utility.FindClosestTriangle(transf, seg, faces[i].Tessellation.GetPoints(), faces[i].Tessellation.GetTriangles());

				foreach (var kvp in hitTriangles)
				{
					HitTriangle hv = kvp.Value;

					sortedList[kvp.Key] = new HitTriangle(hv.IntersectionPoint, hv.TriangleIndex, i, shellOrElementIndex);
				}
			}
		}

		/// <summary>Finds the closest vertices to the specified 3D point.</summary>
		/// <param name="elementIndex">Index of the selected <see cref="Brep">Brep</see> if found amongst the entities being searched; -1 otherwise.</param>
		internal override void FindClosestVertices(FindClosestVerticesParams a, int elementIndex)
		{
			CollectClosestVertices(a, _faces, 0, elementIndex);

			for (int i = 0; i < _inners.Length; i++)
				CollectClosestVertices(a, _inners[i], i + 1, elementIndex);
		}
		/// <summary>
		/// Tags only the entries appended by this face's mesh. For example, if the count is 3
		/// before the call and 5 after, entries 3 and 4 get FaceIndex j and this shell index.
		/// </summary>
		private static void CollectClosestVertices(FindClosestVerticesParams a, Face[] faces, int shellOrElementIndex, int elementIndex)
		{
			for (int j = 0; j < faces.Length; j++)
			{
				FastMesh fastMesh = faces[j].Tessellation;

				int len = a.ClosestVertices.Count;

				fastMesh.FindClosestVertices(a, elementIndex);

				for (int i = len; i < a.ClosestVertices.Count; i++)
				{
					HitVertex hv = a.ClosestVertices[i];

					hv.FaceIndex = j;
					hv.ShellOrElementIndex = shellOrElementIndex;
				}
			}
		}

		/// <summary>
		/// Finds the closest vertex to the specified 3D point and replaces current best result if better.
		/// </summary>
		/// <param name="elementIndex">Index of the selected <see cref="Brep">Brep</see> if found amongst the entities being searched; -1 otherwise.</param>
		/// <returns>Whether a vertex closer than the current best result was found.</returns>
		internal override bool FindClosestVertex(FindClosestVertexParams a, int elementIndex)
		{
			// The results are ORed, so the method reports true if any shell improved the current
			// best vertex.
			bool ret = FindClosestVertexInFaces(a, _faces, 0, elementIndex);

			for (int i = 0; i < _inners.Length; i++)
				ret |= FindClosestVertexInFaces(a, _inners[i], i + 1, elementIndex);

			return ret;
		}
		private static bool FindClosestVertexInFaces(FindClosestVertexParams a, Face[] faces, int shellOrElementIndex, int elementIndex)
		{
			bool ret = false;

			for (int j = 0; j < faces.Length; j++)
				if (faces[j].Tessellation.FindClosestVertex(a, elementIndex))
				{
					// Each face that improves the best vertex retags it, so after the loop the
					// face and shell indices match the final best vertex.
					a.ClosestVertex.FaceIndex = j;
					a.ClosestVertex.ShellOrElementIndex = shellOrElementIndex;

					ret = true;
				}

			return ret;
		}

		/// <summary>
		/// Appends every oriented edge of every loop to advBrep.Edges and numbers it with the
		/// shared ref counter. For example, if the counter is 10 and a face has one loop of 4
		/// segments, positions 10 to 13 are used and the counter leaves as 14.
		/// </summary>
		private List<RangeNode> BuildFaceDefinitions(Face[] faces, Boundary advBrep, ref int edgePositionInAdvancedBrep)
		{
			Face face;
			int i1, i2;
			Loop loop;
			RangeNode advFace;

			List<RangeNode> advFaces = new List<RangeNode>();

			for (i2 = 0; i2 < faces.Length; i2++)
			{
				face = faces[i2];

				// advEdgesListArray and faceBoundsSenses run in parallel: slot i1 holds loop i1's
				// edge positions and its sense.
				IndexSetNode[] advEdgesListArray = new IndexSetNode[face.Loops.Length];
				bool[] faceBoundsSenses = new bool[face.Loops.Length];

				int[] edgePositionInAdvancedBrepList;

				for (i1 = 0; i1 < face.Loops.Length; i1++)
				{
					loop = face.Loops[i1];

					edgePositionInAdvancedBrepList = new int[loop.Segments.Length];

					for (int i = 0; i < loop.Segments.Length; i++)
					{
						OrientedEdge orientedEdge = loop.Segments[i];

						advBrep.Edges.Add(new WrapperItem(edgePositionInAdvancedBrep, orientedEdge.CurveIndex, orientedEdge.Sense));

						edgePositionInAdvancedBrepList[i] = edgePositionInAdvancedBrep++;
					}

					advEdgesListArray[i1] = new IndexSetNode(edgePositionInAdvancedBrepList);

					faceBoundsSenses[i1] = loop.Sense;
				}

				// No trimming curves are passed, and only the surface and its sense are taken from
				// the temporary node.
				RangeNode virtualAdvFace = CreateSurfaceFromAnalytic(face.Surface, null, face.Sense);
				advFace = new RangeNode(virtualAdvFace.Surface, virtualAdvFace.SurfaceSense(), advEdgesListArray, faceBoundsSenses);

				if (face.Color != null)
				{
					advFace.Color = Utility.ColorToDoubleArray(face.Color.Value);
				}

				if(face.FaceData != null)
				{
					// Only string FaceData is carried over, after WriteSTEP.SanitizeName; other
					// FaceData types are dropped.
					if(face.FaceData is string)
					{
						advFace.FaceData = WriteSTEP.SanitizeName(face.FaceData as string);
					}
				}

				advFaces.Add(advFace);
			}

			return advFaces;
		}

		/// <summary>
		/// Dispatches on the concrete surface type, with NurbsSurf checked first. Each branch sets
		/// the sense and passes the trimming curves, which may be null, to Surface.aidc; any other
		/// type throws.
		/// </summary>
		private static RangeNode CreateSurfaceFromAnalytic(AnalyticSurf surf, ICurve[] trimmingCurves, bool surfSense)
		{
			RangeNode advFace = new RangeNode();
			Plane plane;
			NurbsSurf nurbsSurf = surf as NurbsSurf;

			if (nurbsSurf != null)
			{
				// Converts control points from Rational to NURBS form
				List<List<Vertex2>> pnts = new List<List<Vertex2>>();
				List<Vertex2> sublist;

				int length0 = nurbsSurf.ControlPoints.GetLength(0);
				int length1 = nurbsSurf.ControlPoints.GetLength(1);

				for (int i0 = 0; i0 < length0; i0++)
				{
					sublist = new List<Vertex2>();

					for (int i1 = 0; i1 < length1; i1++)
					{
						Point4D p = nurbsSurf.ControlPoints[i0, i1];
						// For example, the weighted point (2, 4, 6, 2) becomes (1, 2, 3) with
						// weight 2.
						sublist.Add(new Vertex2(p.X / p.W, p.Y / p.W, p.Z / p.W, p.W));
					}

					pnts.Add(sublist);
				}

				advFace.SetNurbs(nurbsSurf.DegreeU, nurbsSurf.DegreeV, new List<double>(nurbsSurf.KnotVectorU), new List<double>(nurbsSurf.KnotVectorV), pnts);
				advFace.SetNurbsSense(surfSense);

				Surface.aidc(trimmingCurves, advFace);
			}
			else if (surf is ConicalSurf)
			{
				ConicalSurf conicalSurface = (ConicalSurf)surf;
				plane = conicalSurface.Plane;

				// When the half angle is within Utility.aoad of π/2 and trimming curves are given,
				// the cone is rebuilt as a revolved surface from its isocurve at DomainU.Low. With
				// null trimming curves, as BuildFaceDefinitions passes, the general cone code runs
				// instead.
				if (Math.PI / 2.0D - Math.Abs(conicalSurface.HalfAngle) < Utility.aoad)
					if (trimmingCurves != null)
					{

						conicalSurface.amva(trimmingCurves, out Surface surfaceAsCone);

						// We must create our Generatrix (Line)
						Surface cone = surfaceAsCone;
						Interval domainOrigin = cone.DomainU;
						ICurve generatrix = cone.IsocurveV(domainOrigin.Low);

						// Create Revolved Face
						advFace = CreateRevolvedSurface(plane, generatrix, trimmingCurves, surfSense);

						return advFace;
					}

				double halfAngle = conicalSurface.HalfAngle;

				Vector3D axisZ = (Vector3D)plane.AxisZ.Clone();

				// Brings the half angle into [0, π/2]. For example, −0.3 becomes π − 0.3 ≈ 2.84
				// and then 0.3 with the axis negated; the sense flips twice and ends unchanged. An
				// angle of 2.0 becomes ≈ 1.14 with one flip.
				if (halfAngle < 0)
				{
					halfAngle += Math.PI;
					surfSense = !surfSense;
				}

				if (halfAngle > Math.PI / 2.0)
				{
					halfAngle = Math.PI - halfAngle;
					axisZ.Negate();
					surfSense = !surfSense;
				}

				advFace.SetCone(plane.Origin.ToArray(), axisZ.ToArray(), plane.AxisX.ToArray(), conicalSurface.Radius, halfAngle);

				advFace.SetNurbsSense(surfSense);

				Surface.aidc(trimmingCurves, advFace);
			}
			else if (surf is SphericalSurf)
			{
				SphericalSurf sphericalSurface = (SphericalSurf)surf;
				plane = sphericalSurface.Plane;

				advFace.SetSphere(plane.Origin.ToArray(), sphericalSurface.Radius, plane.AxisZ.ToArray(), plane.AxisX.ToArray());

				advFace.SetNurbsSense(surfSense);

				Surface.aidc(trimmingCurves, advFace);
			}
			else if (surf is CylindricalSurf)
			{
				CylindricalSurf cylindricalSurface = (CylindricalSurf)surf;
				plane = cylindricalSurface.Plane;

				advFace.SetCylinder(plane.Origin.ToArray(), plane.AxisZ.ToArray(), plane.AxisX.ToArray(), cylindricalSurface.Radius);

				advFace.SetNurbsSense(surfSense);

				Surface.aidc(trimmingCurves, advFace);
			}
			else if (surf is RevolvedSurf)
			{
				// Create Revolved Face
				advFace = CreateRevolvedSurface(((RevolvedSurf)surf).Plane, ((RevolvedSurf)surf).Generatrix, trimmingCurves, surfSense);
			}
			else if (surf is ToroidalSurf)
			{
				var tor = (ToroidalSurf)surf;
				// The torus type comes from the two radii. A Lemon torus uses SetLemonTorus; every
				// other type uses SetTorus.
				torusType torusType = ToroidalSurface.GetTorusType(tor.MajorRadius, tor.MinorRadius);
				plane = tor.Plane;

				if (torusType == torusType.Lemon)
					advFace.SetLemonTorus(plane.Origin.ToArray(), tor.MajorRadius, tor.MinorRadius, plane.AxisZ.ToArray(), plane.AxisX.ToArray(), true);
				else
					advFace.SetTorus(plane.Origin.ToArray(), tor.MajorRadius, tor.MinorRadius, plane.AxisZ.ToArray(), plane.AxisX.ToArray());

				advFace.SetNurbsSense(surfSense);

				Surface.aidc(trimmingCurves, advFace);
			}
			else if (surf is PlanarSurf)
			{
				plane = ((PlanarSurf)surf).Plane;

				advFace.SetPlane(plane.Origin.ToArray(), plane.AxisZ.ToArray(), plane.AxisX.ToArray());

				advFace.SetNurbsSense(surfSense);

				Surface.aidc(trimmingCurves, advFace);
			}
			else if (surf is TabulatedSurf)
			{
				var tab = surf as TabulatedSurf;

				// The direction comes from the normalized genVector and the length from
				// tab.Generatrix, so a generatrix of (0, 0, 5) gives direction (0, 0, 1) and
				// length 5.
				var genVector = tab.Generatrix.Clone() as Vector3D;
				genVector.Normalize();
				double lenght = tab.Generatrix.Length;

				var d = TrimCurve.aihu(tab.Directrix);

				var genVectordoubles = genVector.ToArray();

				advFace.SetExtrusion(ref d, ref lenght, ref genVectordoubles);

				advFace.SetNurbsSense(surfSense);

				Surface.aidc(trimmingCurves, advFace);
			}
			else
				throw new ArgumentOutOfRangeException("test");
			
			return advFace;
		}

		private static RangeNode CreateRevolvedSurface(Plane plane, ICurve edge, ICurve[] trimmingCurves, bool surfSense)
		{
			// The revolution axis is the plane's origin and Z axis, and the trimming curves are
			// applied after the node is built.
			RangeNode advanceFace = RevolvedSurface.ahby(edge, plane.Origin, plane.AxisZ, surfSense);

			Surface.aidc(trimmingCurves, advanceFace);

			return advanceFace;
		}

		[Obsolete("Use the overload without parameters instead.")]
		public bool FixTopology(out Brep theFixedSolid)
		{
			// Returns this same instance through the out parameter together with the result of
			// FixTopology().
			bool result = FixTopology();
			theFixedSolid = this;
			return result;
		}

		/// <summary>
		/// Saves the parametric trimming curves (per face).
		/// Useful for debugging.
		/// </summary>
		/// <param name="ws"><see cref="IWorkspace">Workspace</see> to visualize discretized curves.</param>
		/// <param name="layerIndex">Index of <see cref="Layer">layer</see> where discretized curves will be added.</param>
		public void Smash(IWorkspace ws, int layerIndex)
		{
			Smash(ws.Document, layerIndex);
		}
		/// <summary>
		/// Saves the parametric trimming curves (per face).
		/// Useful for debugging.
		/// </summary>
		/// <param name="document">The document.</param>
		/// <param name="layerIndex">Index of <see cref="Layer">layer</see> where discretized curves will be added.</param>
		public void Smash(Document document, int layerIndex)
		{
			// Looks up the layer name from the index, so an index outside document.Layers throws.
			Smash(document, document.Layers[layerIndex].Name);
		}

		/// <summary>
		/// Saves the parametric trimming curves (per face).
		/// Useful for debugging.
		/// </summary>
		/// <param name="ws">Workspace to visualize discretized curves.</param>
		/// <param name="layerName">Name of <see cref="Layer">layer</see> where discretized curves will be added.</param>
		public void Smash(IWorkspace ws, string layerName = "default")
		{
			Smash(ws.Document, layerName);
		}

		/// <summary>
		/// Saves the parametric trimming curves (per face).
		/// Useful for debugging.
		/// </summary>
		/// <param name="document">The document.</param>
		/// <param name="layerName">Name of <see cref="Layer">layer</see> where discretized curves will be added.</param>
		public void Smash(Document document, string layerName = "default")
		{
			// Lays out each face's parametric trimming regions in a row to the right of the model,
			// one region per contour. OrangeRed marks a face whose Sense is true and LimeGreen one
			// whose Sense is false. Each region is labelled with its face index and each curve
			// with its edge index.
			double toTranslateX = 0;
			TrimCurve trimCurve;
			Face face;
			int faceIndex;
			int contourIndex;
			Text text;

			// Rebuilds first, so the Faces, their Parametric contours and the bounding box reflect
			// the current state.
			Rebuild(0, true);

			ComputeFacesBoundingBox(out Point3D min, out Point3D max, true);

			Size3D size = new Size3D(min, max);
			double diag = size.Diagonal;

			Vector3D toTranslateY;
			for (faceIndex = 0; faceIndex < Faces.Length; faceIndex++)
			{
				face = Faces[faceIndex];
				for (contourIndex = 0; contourIndex < face.Parametric.Length; contourIndex++)
				{
					double uMin, vMin;
					Surface surf;
					Surface.Reparametrize(face.Parametric[contourIndex], out uMin, out vMin, out surf);

					Region AABB = (Region)surf.Trimming.Clone();
					AABB.Regen(0.1);

					toTranslateY = AABB.BoxMin.AsVector;
					AABB.Translate(-1 * toTranslateY);
					// Moves the region so its box minimum is at the origin, then shifts it along X
					// by the running offset plus the model diagonal. With a diagonal of 10, the
					// first region sits at x = 10, and if its box diagonal is 5 the next sits at x
					// = 15.
					AABB.Translate(toTranslateX + diag, 0, 0);

					document.Entities.Add(AABB, layerName, Color.FromArgb(150, (face.Sense ? Color.OrangeRed : Color.LimeGreen)));

					// Text heights scale with the region's shorter side: a 4 × 2 region gets face
					// labels of 0.2 and edge labels of 0.1.
					double log10 = Math.Min(AABB.BoxSize.X, AABB.BoxSize.Y);

					text = new Text(Plane.XY, Point3D.MidPoint(AABB.BoxMax, AABB.BoxMin), (faceIndex).ToString(), log10/10, Text.alignmentType.MiddleCenter);
					text.Translate(0, 0, 0.01);
					document.Entities.Add(text, layerName, (face.Sense ? Color.OrangeRed : Color.LimeGreen));

					toTranslateX += AABB.BoxSize.Diagonal;

					for (int contourList = 0; contourList < AABB.ContourList.Count; contourList++)
					{
						IReadOnlyList<ICurve> explodedContour = AABB.ContourList[contourList].GetIndividualCurves();
						foreach (ICurve curve in explodedContour)
						{
							trimCurve = (TrimCurve)curve.Clone();

							// "Face.Sense"  Needs to agree with Eyeshot 
							if (!face.Sense)
								trimCurve.Reverse();

							document.Entities.Add(trimCurve, layerName, Color.Magenta);

							text = new Text(Plane.XY, (Point3D)trimCurve.PointAt((trimCurve.Domain.Mid)), trimCurve.EdgeIndex.ToString(), log10 / 20, Text.alignmentType.MiddleCenter);
							text.Regen(new RegenParams(0.1, document));
							toTranslateY = (Vector3D)trimCurve.TangentAt((trimCurve.Domain.Mid));
							// The label is pushed perpendicular to the curve by the tangent
							// rotated 90° about Z. Its distance is the text's largest box size,
							// and its side depends on the face sense.
							toTranslateY.TransformBy(new Rotation(Math.PI / 2, Vector3D.AxisZ, Point3D.Origin));
							toTranslateY.Normalize();
							text.Translate(toTranslateY * text.BoxSize.Max * (face.Sense ? -1: 1));
							document.Entities.Add(text, layerName);
						}
					}

				}
			}
		}

		/// <summary>
		/// Orders pairs by Item1 and then by Item2, so (1, 5) precedes (2, 0) and (2, 3) precedes
		/// (2, 4).
		/// </summary>
		private sealed class PairComparer : IComparer<Tuple<int, int>>
		{
			public int Compare(Tuple<int, int> x, Tuple<int, int> y)
			{
				int result = x.Item1.CompareTo(y.Item1);

				if (result != 0)
					return result;

				return x.Item2.CompareTo(y.Item2);
			}
		}

		/// <summary>
		/// Two keys are equal when all three indices match; any object that is not a FaceKey is
		/// unequal.
		/// </summary>
		internal struct FaceKey
		{
			internal int ShellIndex2;

			internal int FaceIndex;

			internal int LoopIndex;

			public override bool Equals(object obj)
			{
				if (!(obj is FaceKey))
					return false;

				FaceKey other = (FaceKey)obj;

				return other.ShellIndex2 == ShellIndex2 && other.FaceIndex == FaceIndex && other.LoopIndex == LoopIndex;
			}
		}

		/// <summary>
		/// Compares both shell indices before either face index, and ignores LoopIndex. So a pair
		/// with shells (0, 1) and faces (3, 0) precedes one with shells (0, 2) and faces (1, 0).
		/// </summary>
		private sealed class FaceLocationPairComparer : IComparer<Tuple<FaceKey, FaceKey>>
		{
			public int Compare(Tuple<FaceKey, FaceKey> x, Tuple<FaceKey, FaceKey> y)
			{
				int result = x.Item1.ShellIndex2.CompareTo(y.Item1.ShellIndex2);

				if (result != 0)
					return result;

				result = x.Item2.ShellIndex2.CompareTo(y.Item2.ShellIndex2);

				if (result != 0)
					return result;

				result = x.Item1.FaceIndex.CompareTo(y.Item1.FaceIndex);

				if (result != 0)
					return result;

				return x.Item2.FaceIndex.CompareTo(y.Item2.FaceIndex);
			}
		}

	}


}
