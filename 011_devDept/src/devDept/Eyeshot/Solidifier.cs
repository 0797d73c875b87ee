/*
 * Builds one closed Brep from a list of surfaces by converting each valid surface to its own Brep
 * and then stitching those pieces together. DoWork first merges vertices closer than the
 * tolerance. It then merges edges that join the same merged vertices and whose curves match,
 * recording per-surface index maps and which edges run the opposite way. A last pass rewrites
 * edge, loop and trimming-curve indexes through those maps, collects every face and builds the
 * output Brep. The constructor fixes the tolerance and copies the input, and Result is assigned
 * only when DoWork reaches its end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;


namespace devDept.Eyeshot
{

	/// <summary>
	/// Create a Brep from the input <see cref="Surface"/>s.
	/// </summary>
	public class Solidifier : WorkUnit
	{
		/// <summary>
		/// Gets the output <see cref="Brep"/>.
		/// </summary>
		public Brep Result { get; private set; }

		#region Properties

		/// <summary>
		/// Text passed to every progress report; WorkingText reads and replaces it.
		/// </summary>
		string message = "Solidifying...";

		string blockName;

		/// <summary>
		/// tolerance is the merge distance; squaredTolerance lets the vertex merge compare against
		/// DistanceSquared directly.
		/// </summary>
		readonly double tolerance, squaredTolerance;

		/// <summary>
		/// Array copy of the input taken in the constructor, so DoWork works on the list as it was
		/// at construction.
		/// </summary>
		readonly Surface[] surfaces;

		#region Properties

		public string WorkingText
		{
			set { message = value; }
			get { return message; }
		}

		public string BlockName
		{
			set { blockName = value; }
			get { return blockName; }
		}

		#endregion
		#endregion


		/// <summary>
		/// Initializes a new instance of the <see cref="Solidifier"/> class.
		/// </summary>
		/// <param name="surfaces">The <see cref="Surface"/>s from which a closed Brep has to be created.</param>
		/// <param name="tol">The tolerance .</param>
		public Solidifier(IList<Surface> surfaces, double tol = 0)
		{
			// derive the tolerance automatically
			if (tol == 0)
			{
				// With tol left at 0, the tolerance is a thousandth of the diagonal of the box
				// around all valid surfaces: a combined box from (0,0,0) to (300,400,0) has
				// diagonal 500, giving 0.5.
				var bBoxes = new List<Point3D>();
				foreach (var srf in surfaces)
				{
					if (srf.IsValid())
					{
						Point3D[] b;
						// Cached box corners are used when present; otherwise the box is
						// estimated.
						if (srf.BoxMin != null)
							b = new Point3D[] { srf.BoxMin, srf.BoxMax };
						else
							b = srf.EstimateBoundingBox(null, null);
						bBoxes.AddRange(b);
					}
				}
				Utility.ComputeBoundingBox(bBoxes, out Point3D bbMin, out Point3D bbMax);
				tolerance = new Size3D(bbMin, bbMax).Diagonal / 1000.0;
			}
			else
				tolerance = tol;
			// For tolerance 0.5 this stores 0.25, matching the squared distances used later.
			squaredTolerance = tolerance * tolerance;
			this.surfaces = surfaces.ToArray();
		}

		/// <summary>
		/// It is used to Perform actual work on background thread.
		/// </summary>
		/// <param name="worker">The worker thread performing the work.</param>
		/// <param name="doWorkEventArgs">The argument for the work triggered event.</param>
		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			// Empty input is only logged; Result stays unset.
			if (surfaces.Length == 0)
			{
				log.AppendLine("Empty Surface collection.");
				return;
			}

			#region Convert surfaces to Breps

			var breps = new List<Brep>(surfaces.Length);

			for (int i = 0; i < surfaces.Length; i++)
			{
				var srf = surfaces[i];
				
				// Invalid surfaces are skipped, so indexes in breps no longer match indexes in
				// surfaces; the log message reports the surface index.
				if (!(srf as Entity).IsValid())
				{
					log.AppendLine($"Surface {i} is invalid.");
					continue;
				}
				
				var b = srf.ConvertToBrep();

				breps.Add(b);
			}

			#endregion

			#region Merge coincident vertices

			// vertices and edges are the merged lists; uniqueVertices maps each representative
			// point to its index in vertices; vertMaps turns a surface's local vertex index into a
			// merged index; vertsPerSrf holds the representative point for each local vertex.
			var vertices = new List<Brep.Vertex>();
			var edges = new List<Brep.Edge>();
			var faces = new List<Brep.Face>();
			var uniqueVertices = new Dictionary<Point3D, int>();
			var vertMaps = new Dictionary<int, int>[breps.Count];
			var vertsPerSrf = new Point3D[breps.Count][];

			for (int iSrf = 0; iSrf < breps.Count; iSrf++)
			{
				var b = breps[iSrf];
				vertMaps[iSrf] = new Dictionary<int, int>();
				vertsPerSrf[iSrf] = new Point3D[b._vertices.Length];

				for (int iVert = 0; iVert < b._vertices.Length; iVert++)
				{
					var vert = (Brep.Vertex)b._vertices[iVert];

					bool findCoincidentVert = false;
					Point3D coincidentVert = null;

					// Linear scan over all representatives; the first one found within tolerance
					// absorbs the vertex, so the cost grows with the product of vertex counts.
					foreach (var testPoint in uniqueVertices.Keys)
					{
						if (Point3D.DistanceSquared(testPoint, vert) < squaredTolerance)
						{
							findCoincidentVert = true;
							coincidentVert = testPoint;
							break;
						}
					}

					if (findCoincidentVert)
					{
						vertsPerSrf[iSrf][iVert] = coincidentVert;
						var indexInList = uniqueVertices[coincidentVert];
						vertMaps[iSrf][iVert] = indexInList;
					}
					else
					{
						vertsPerSrf[iSrf][iVert] = vert;
						// A vertex with no close representative becomes one itself; its Parents is
						// reset before it joins the merged list.
						vert.Parents = null;
						vertices.Add(vert);
						var vertIndexInList = vertices.Count - 1;
						// Keyed by the vertex object itself, and vertsPerSrf only ever stores keys
						// of this dictionary, so the lookups in the edge pass always find an
						// entry.
						uniqueVertices[vert] = vertIndexInList;
						vertMaps[iSrf][iVert] = vertIndexInList;
					}
				}
			}

			#endregion

			// Key is the merged (start, end) vertex index pair; each entry holds the edge, its
			// merged index and its source surface, and a list is kept because distinct curves can
			// join the same two vertices.
			var edgeMaps = new Dictionary<Tuple<int, int>, List<Tuple<Brep.Edge, int, int>>>();
			// edgesPerSrf maps local edge index to merged edge index; edgesToFlip holds local edge
			// indexes whose curve runs opposite to the kept edge.
			var edgesPerSrf = new Dictionary<int, int>[breps.Count];
			var edgesToFlip = new HashSet<int>[breps.Count];

			#region Substitute coincident edges

			for (int iSrf = 0; iSrf < breps.Count; iSrf++)
			{
				var b = breps[iSrf];
				edgesPerSrf[iSrf] = new Dictionary<int, int>();
				edgesToFlip[iSrf] = new HashSet<int>();

				for (int iEdge = 0; iEdge < b.Edges.Length; iEdge++)
				{
					var edge = b.Edges[iEdge];
					// Endpoints go through the representatives, so edges of different surfaces
					// that share merged vertices produce the same key.
					Point3D startPoint = vertsPerSrf[iSrf][edge.StartPointIndex], endPoint = vertsPerSrf[iSrf][edge.EndPointIndex];
					int iStartPoint = uniqueVertices[startPoint], iEndPoint = uniqueVertices[endPoint];

					// reverseKey finds an edge already stored running from end to start.
					var key = new Tuple<int, int>(iStartPoint, iEndPoint);
					var reverseKey = new Tuple<int, int>(iEndPoint, iStartPoint);
					var findEdge = false;
					var findReverseEdge = false;
					int indexInList = -1;

					if (edgeMaps.ContainsKey(key))
						findEdge = true;
					if (edgeMaps.ContainsKey(reverseKey))
						findReverseEdge = true;

					if (findEdge || findReverseEdge)
					{
						bool found = false;
						// A candidate must first share endpoints; when either edge is closed its
						// endpoints say nothing about direction, so AreCurvesEquivalent compares
						// the geometry and sets flip1, otherwise AreCurvesCoincident checks the
						// curves and flip1 keeps the endpoint result.
						if (findEdge) // loop over all edges with same vertexes to find an matching geometry
						{
							foreach (var t in edgeMaps[key])
							{
								var coincidentEdge = t.Item1;
								if (EdgesSamePoints(edge, coincidentEdge, vertsPerSrf, iSrf, t.Item3, out bool flip1, out bool samePointAfterMapping))
								{
									if (samePointAfterMapping)
									{
										if (AreCurvesEquivalent(edge.Curve, coincidentEdge.Curve, out flip1, tolerance))
										{
											indexInList = t.Item2;
											found = true;
											if (flip1)
												edgesToFlip[iSrf].Add(iEdge);
										}
									}
									else if (AreCurvesCoincident(edge, coincidentEdge, vertsPerSrf, iSrf, t.Item3, tolerance))
									{
										indexInList = t.Item2;
										found = true;
										if (flip1)
											edgesToFlip[iSrf].Add(iEdge);
									}

									if (found)
										break;
								}
							}
						}

						// The reverse list is searched only when the direct list gave no match.
						if (findReverseEdge && found == false)
						{
							foreach (var t in edgeMaps[reverseKey])
							{
								var coincidentEdge = t.Item1;
								if (EdgesSamePoints(edge, coincidentEdge, vertsPerSrf, iSrf, t.Item3, out bool flip1, out bool samePointAfterMapping))
								{
									if (samePointAfterMapping)
									{
										if (AreCurvesEquivalent(edge.Curve, coincidentEdge.Curve, out flip1, tolerance))
										{
											indexInList = t.Item2;
											found = true;
											if (flip1)
												edgesToFlip[iSrf].Add(iEdge);
										}
									}
									else if (AreCurvesCoincident(edge, coincidentEdge, vertsPerSrf, iSrf, t.Item3, tolerance))
									{
										indexInList = t.Item2;
										found = true;
										if (flip1)
											edgesToFlip[iSrf].Add(iEdge);
									}

									if (found)
										break;
								}
							}
						}

						// With no match the edge gets a new merged slot, its curve's EdgeIndex is
						// set to that slot, and it is filed under its forward key.
						if (!found)
						{
							// no coincidence geometry with same vertexes found
							edge.Parents = null;
							indexInList = edges.Count;
							edges.Add(edge);
							edge.Curve.EdgeIndex = indexInList;

							if (!edgeMaps.ContainsKey(key))
								edgeMaps[key] = new List<Tuple<Brep.Edge, int, int>>();

							edgeMaps[key].Add(new Tuple<Brep.Edge, int, int>(edge, indexInList, iSrf));
						}
					}
					else
					{
						edge.Parents = null;
						indexInList = edges.Count;
						edges.Add(edge);
						edge.Curve.EdgeIndex = indexInList;

						if (!edgeMaps.ContainsKey(key))
							edgeMaps[key] = new List<Tuple<Brep.Edge, int, int>>();

						edgeMaps[key].Add(new Tuple<Brep.Edge, int, int>(edge, indexInList, iSrf));
					}

					// Every local edge ends with a merged index, either the matched edge's or its
					// own new one.
					edgesPerSrf[iSrf][iEdge] = indexInList;
				}
			}

			#endregion

			#region Update vertex indexes in edges and loops indexes in faces

			// Final pass: local vertex and edge indexes in each Brep are rewritten to merged ones
			// before its faces are collected.
			for (int iSrf = 0; iSrf < breps.Count; iSrf++)
			{
				var b = breps[iSrf];

				#region For each Face

				foreach (var face in b.Faces)
				{
					#region Substitute vertexes indexes in edges for every brep

					// Start and end indexes of this Brep's edges are replaced by merged vertex
					// indexes from vertMaps.
					for (int j = 0; j < b.Edges.Length; j++)
					{
						var edge = b.Edges[j];
						edge.StartPointIndex = vertMaps[iSrf][edge.StartPointIndex];
						edge.EndPointIndex = vertMaps[iSrf][edge.EndPointIndex];
					}

					#endregion

					#region Substitute loop indexes edges for every brep

					foreach (var loop in face.Loops)
					{
						for (int k = 0; k < loop.Segments.Length; k++)
						{
							// The flip test uses the local CurveIndex, so it must run before the
							// next line replaces it with the merged index.
							if (edgesToFlip[iSrf].Contains(loop.Segments[k].CurveIndex))
								loop.Segments[k].Sense = !loop.Segments[k].Sense;

							loop.Segments[k].CurveIndex = edgesPerSrf[iSrf][loop.Segments[k].CurveIndex];
						}
					}

					#endregion

					#region Update parameteric curves indexes

					foreach (var srf in face.Parametric)
					{
						foreach (var tc in srf.Trimming.CurveList)
						{
							foreach (var ic in tc.GetIndividualCurves())
							{
								// TryGetValue leaves EdgeIndex unchanged for trimming curves whose
								// index is not a local edge of this Brep.
								if (edgesPerSrf[iSrf].TryGetValue(ic.EdgeIndex, out int newIndex))
									ic.EdgeIndex = newIndex;
							}
						}
					}

					#endregion
					
					// Faces keep their own objects; only their indexes were rewritten in place.
					faces.Add(face);

					// report progress
					if (!UpdateProgressAndCheckCancelled(faces.Count, breps.Count, message, worker, doWorkEventArgs)) 
						return;
				}

				#endregion
			}

			#endregion

			// The merged arrays become the new Brep, built with the fixed value 0.001 rather than
			// the computed tolerance.
			Brep brep = new Brep(vertices.ToArray(), edges.ToArray(), faces.ToArray(), null, 0.001);
			// Attributes come from the first input surface, even when that surface was skipped as
			// invalid.
			brep.CopyAttributes(this.surfaces[0]);
			// Normals are fixed after stitching, since faces from separate surfaces may face
			// different ways.
			brep.FixNormals();

			UpdateProgressTo100(message, worker);

			// A cancel returns earlier, so Result is never set for a cancelled run.
			Result = brep;
		}

		/// <summary>
		/// Compares the representative endpoints of two edges, which may come from different
		/// surfaces; edgesOppositeSense is true when A's start is B's end and vice versa.
		/// </summary>
		bool EdgesSamePoints(Brep.Edge edgeA, Brep.Edge edgeB, Point3D[][] vertsPerSrf, int iSrfEdgeA, int iSrfEdgeB, out bool edgesOppositeSense, out bool samePointAfterMapping)
		{ 
			var startPointEdgeA = vertsPerSrf[iSrfEdgeA][edgeA.StartPointIndex];
			var endPointEdgeA = vertsPerSrf[iSrfEdgeA][edgeA.EndPointIndex];

			var startPointEdgeB = vertsPerSrf[iSrfEdgeB][edgeB.StartPointIndex];
			var endPointEdgeB = vertsPerSrf[iSrfEdgeB][edgeB.EndPointIndex];

			edgesOppositeSense = false;
			samePointAfterMapping = false;

			// An edge whose start and end merged into one vertex is closed; for two closed edges
			// the first test below always passes with edgesOppositeSense false, so the caller must
			// decide direction from the curves.
			if(startPointEdgeA.Equals(endPointEdgeA) || startPointEdgeB.Equals(endPointEdgeB))
				samePointAfterMapping = true;

			// check if they have the same start and endpoints
			if (startPointEdgeA.Equals(startPointEdgeB) && endPointEdgeA.Equals(endPointEdgeB))
			{
				return true;
			}
			// check if they are opposite senses
			else if (startPointEdgeA.Equals(endPointEdgeB) && endPointEdgeA.Equals(startPointEdgeB))
			{
				edgesOppositeSense = true;
				return true;
			}

			return false;
		}

		// tests of different types of curves might seem redundant, but is actually needed (Line to Nurbs in particular): 
		// it would be theoretically possible to create nurbs from all the possible curve types and compare those,
		// but in some cases this process would result in wrong results (e.g. unperfect circle) 
		internal bool AreCurvesCoincident(Brep.Edge edgeA, Brep.Edge edgeB, Point3D[][] vertsPerSrf, int iSrfEdgeA, int iSrfEdgeB, double tolerance)
		{
			// Endpoints are read through the representatives, as in EdgesSamePoints.
			var startPointEdgeA = vertsPerSrf[iSrfEdgeA][edgeA.StartPointIndex];
			var endPointEdgeA = vertsPerSrf[iSrfEdgeA][edgeA.EndPointIndex];

			var startPointEdgeB = vertsPerSrf[iSrfEdgeB][edgeB.StartPointIndex];
			var endPointEdgeB = vertsPerSrf[iSrfEdgeB][edgeB.EndPointIndex];

			ICurve curveA = edgeA.Curve;
			ICurve curveB = edgeB.Curve;

			// When exactly one curve is NURBS, the other is converted so both take the NURBS
			// comparison.
			if (curveA is Curve && !(curveB is Curve))
				curveB = curveB.GetNurbsForm();
			else if (!(curveA is Curve) && curveB is Curve)
				curveA = curveA.GetNurbsForm();

			#region NURBS curves

			if (curveA is Curve curveNurbsA && curveB is Curve curveNurbsB)
			{
				// Overlap tolerance is at least 1: tolerance 0.0005 gives max(0.5, 1) = 1,
				// tolerance 0.01 gives 10.
				var coincidence = Curve.ComputeOverlap(curveNurbsA, curveNurbsB, out _, out _, out bool _, Math.Max(tolerance * 1000, 1));
				switch (coincidence)
				{
					case Curve.CoincidenceResult.Coincident:
					case Curve.CoincidenceResult.SplineIdentical:
					case Curve.CoincidenceResult.SpatialOverlap:
						return true;
					// Mirrored results also count as coincident; the direction comes from the
					// endpoint test the caller has already done.
					case Curve.CoincidenceResult.Mirrored:
					case Curve.CoincidenceResult.SplineIdenticalOpposite:
					case Curve.CoincidenceResult.MirroredSpatialOverlap:
						return true;
				}
				return false;
			}

			#endregion
			#region Both lines

			// Two lines are accepted with no further test, relying on the caller having matched
			// their endpoints.
			if (curveA is Line lineA && curveB is Line lineB)
				return true;

			#endregion
			#region PlanarCurves

			if (curveA is PlanarEntity planarCurveA && curveB is PlanarEntity planarCurveB)
			{
				// Planar curves must have parallel normals within 0.01 before any shape test.
				if (Vector3D.AreParallel(planarCurveA.Plane.AxisZ, planarCurveB.Plane.AxisZ, 0.01) == false)
					return false;
				else
				{
					if(curveA is Arc arcCurveA && curveB is Arc arcCurveB)
					{
						if (EdgesSamePoints(arcCurveB.Center, arcCurveA.Center, tolerance) && EdgesSamePoints(arcCurveA.Radius, arcCurveB.Radius, tolerance)
							&& EdgesSamePoints(Math.Abs(arcCurveA.Domain.Length), Math.Abs(arcCurveB.Domain.Length), tolerance))
						{
							// The same direction needs matching endpoints and the same normal;
							// swapped endpoints need opposite normals.
							if (startPointEdgeA.Equals(startPointEdgeB) && endPointEdgeA.Equals(endPointEdgeB)
								&& Vector3D.AreCoincident(arcCurveA.Plane.AxisZ, arcCurveB.Plane.AxisZ, 0.01))
								return true;

							if (startPointEdgeA.Equals(endPointEdgeB) && endPointEdgeA.Equals(startPointEdgeB) 
								&& Vector3D.AreOpposite(arcCurveA.Plane.AxisZ, arcCurveB.Plane.AxisZ, 0.01))
								return true;
						}

						return false;
					}
						
					if (curveA is EllipticalArc ellipArcCurveA && curveB is EllipticalArc ellipArcCurveB)
					{
						if(EdgesSamePoints(ellipArcCurveA.Center, ellipArcCurveB.Center, tolerance) && EdgesSamePoints(ellipArcCurveA.RadiusX, ellipArcCurveB.RadiusX, tolerance)
							&& EdgesSamePoints(ellipArcCurveA.RadiusY, ellipArcCurveB.RadiusY, tolerance)
							&& EdgesSamePoints(Math.Abs(ellipArcCurveA.Domain.Length), Math.Abs(ellipArcCurveB.Domain.Length), tolerance))
						{
							if (startPointEdgeA.Equals(startPointEdgeB) && endPointEdgeA.Equals(endPointEdgeB) 
								&& Vector3D.AreCoincident(ellipArcCurveA.Plane.AxisZ, ellipArcCurveB.Plane.AxisZ, 0.01))
								return true;

							if (startPointEdgeA.Equals(endPointEdgeB) && endPointEdgeA.Equals(startPointEdgeB) 
								&& Vector3D.AreOpposite(ellipArcCurveA.Plane.AxisZ, ellipArcCurveB.Plane.AxisZ, 0.01))
								return true;
						}

						return false;
					}

					// Circles match on center and radius alone.
					if(curveA is Circle circleCurveA && curveB is Circle circleCurveB)
					{
						if (EdgesSamePoints(circleCurveA.Center, circleCurveB.Center, tolerance) && EdgesSamePoints(circleCurveA.Radius, circleCurveB.Radius, tolerance))
							return true;

						return false;
					}

					// Ellipses that differ fall through to the final false.
					if(curveA is Ellipse ellipseA && curveB is Ellipse ellipseB)
					{
						if (EdgesSamePoints(ellipseA.Center, ellipseB.Center, tolerance) && EdgesSamePoints(ellipseA.RadiusX, ellipseB.RadiusX, tolerance)
							&& EdgesSamePoints(ellipseA.RadiusY, ellipseB.RadiusY, tolerance))
							return true;
					}
				}
			}
			#endregion

			return false;
		}

		/// <summary>
		/// Decides whether two curves are the same geometry and sets flip when they run opposite,
		/// comparing the curves' own points with tolerance instead of merged vertices; DoWork uses
		/// it for closed edges.
		/// </summary>
		internal static bool AreCurvesEquivalent(ICurve curveA, ICurve curveB, out bool flip, double tolerance)
		{
			flip = false;

			// Angular tolerance used for every normal test here except the ellipse case.
			double angularTolerance = 0.01;

			if (curveA is Curve && !(curveB is Curve))
				curveB = curveB.GetNurbsForm();
			else if (!(curveA is Curve) && curveB is Curve)
				curveA = curveA.GetNurbsForm();

			#region NURBS curves

			if (curveA is Curve curveNurbsA && curveB is Curve curveNurbsB)
			{
				// Same overlap test as in AreCurvesCoincident, but mirrored results now set flip.
				var coincidence = Curve.ComputeOverlap(curveNurbsA, curveNurbsB, out _, out _, out bool _, Math.Max(tolerance * 1000, 1));
				switch (coincidence)
				{
					case Curve.CoincidenceResult.Coincident:
					case Curve.CoincidenceResult.SplineIdentical:
					case Curve.CoincidenceResult.SpatialOverlap:
						return true;
					case Curve.CoincidenceResult.Mirrored:
					case Curve.CoincidenceResult.SplineIdenticalOpposite:
					case Curve.CoincidenceResult.MirroredSpatialOverlap:
						flip = true;
						return true;
				}
				return false;
			}

			#endregion
			#region PlanarCurves

			if (curveA is PlanarEntity planarCurveA && curveB is PlanarEntity planarCurveB)
			{
				if (Vector3D.AreParallel(planarCurveA.Plane.AxisZ, planarCurveB.Plane.AxisZ, angularTolerance) == false)
					return false;

				if (curveA is Arc arcCurveA && curveB is Arc arcCurveB)
				{
					if (EdgesSamePoints(arcCurveB.Center, arcCurveA.Center, tolerance) && EdgesSamePoints(arcCurveA.Radius, arcCurveB.Radius, tolerance)
						&& EdgesSamePoints(Math.Abs(arcCurveA.Domain.Length), Math.Abs(arcCurveB.Domain.Length), tolerance))
					{
						// Arc endpoints are compared per coordinate within tolerance; a reversed
						// arc also needs an opposite normal to count as flipped.
						if (EdgesSamePoints(arcCurveA.StartPoint, arcCurveB.StartPoint, tolerance) && EdgesSamePoints(arcCurveA.EndPoint, arcCurveB.EndPoint, tolerance)
							&& Vector3D.AreCoincident(arcCurveA.Plane.AxisZ, arcCurveB.Plane.AxisZ, angularTolerance))
							return true;

						if (EdgesSamePoints(arcCurveA.StartPoint, arcCurveB.EndPoint, tolerance) && EdgesSamePoints(arcCurveA.EndPoint, arcCurveB.StartPoint, tolerance)
							&& Vector3D.AreOpposite(arcCurveA.Plane.AxisZ, arcCurveB.Plane.AxisZ, angularTolerance))
						{
							flip = true;
							return true;
						}
					}

					return false;
				}

				if (curveA is EllipticalArc ellipArcCurveA && curveB is EllipticalArc ellipArcCurveB)
				{
					if (EdgesSamePoints(ellipArcCurveA.Center, ellipArcCurveB.Center, tolerance) && EdgesSamePoints(ellipArcCurveA.RadiusX, ellipArcCurveB.RadiusX, tolerance)
						&& EdgesSamePoints(ellipArcCurveA.RadiusY, ellipArcCurveB.RadiusY, tolerance)
						&& EdgesSamePoints(Math.Abs(ellipArcCurveA.Domain.Length), Math.Abs(ellipArcCurveB.Domain.Length), tolerance))
					{
						if (EdgesSamePoints(ellipArcCurveA.StartPoint, ellipArcCurveB.StartPoint, tolerance) && EdgesSamePoints(ellipArcCurveA.EndPoint, ellipArcCurveB.EndPoint, tolerance)
							&& Vector3D.AreCoincident(ellipArcCurveA.Plane.AxisZ, ellipArcCurveB.Plane.AxisZ, angularTolerance))
							return true;

						if (EdgesSamePoints(ellipArcCurveA.StartPoint, ellipArcCurveB.EndPoint, tolerance) && EdgesSamePoints(ellipArcCurveA.EndPoint, ellipArcCurveB.StartPoint, tolerance)
							&& Vector3D.AreOpposite(ellipArcCurveA.Plane.AxisZ, ellipArcCurveB.Plane.AxisZ, angularTolerance))
						{
							flip = true;
							return true;
						}
					}

					return false;
				}

				if (curveA is Circle circleCurveA && curveB is Circle circleCurveB)
				{
					if (EdgesSamePoints(circleCurveA.Center, circleCurveB.Center, tolerance) && EdgesSamePoints(circleCurveA.Radius, circleCurveB.Radius, tolerance))
					{
						// Full circles have no endpoints to compare, so an opposite normal alone
						// marks them as reversed.
						if (Vector3D.AreOpposite(circleCurveA.Plane.AxisZ, circleCurveB.Plane.AxisZ, angularTolerance))
							flip = true;

						return true;
					}

					return false;
				}

				if (curveA is Ellipse ellipseA && curveB is Ellipse ellipseB)
				{
					if (EdgesSamePoints(ellipseA.Center, ellipseB.Center, tolerance) && EdgesSamePoints(ellipseA.RadiusX, ellipseB.RadiusX, tolerance)
						&& EdgesSamePoints(ellipseA.RadiusY, ellipseB.RadiusY, tolerance))
					{
						// This call uses AreOpposite's own default tolerance instead of
						// angularTolerance.
						if (Vector3D.AreOpposite(ellipseA.Plane.AxisZ, ellipseB.Plane.AxisZ))
							flip = true;

						return true;
					}
				}
			}

			#endregion

			return false;
		}

		// messy way of comparing double precision numbers, not sure if the precision loss of converting to float (in engine library) would
		// make the precision of our Point3D unaccetably low, so for now using this
		static bool EdgesSamePoints(Point3D pointA, Point3D pointB, double tolerance)
		{
			// Two points match only when all three coordinate comparisons through Utility.Compare
			// return 0.
			return Utility.Compare(tolerance, pointA.X, pointB.X) == 0 && Utility.Compare(tolerance, pointA.Y, pointB.Y) == 0 && Utility.Compare(tolerance, pointA.Z, pointB.Z) == 0;
		}
		/// <summary>
		/// Scalar overload, used for radii and domain lengths.
		/// </summary>
		static bool EdgesSamePoints(double doubleA, double doubleB, double tolerance) => Utility.Compare(tolerance, doubleA, doubleB) == 0;
	}
}
