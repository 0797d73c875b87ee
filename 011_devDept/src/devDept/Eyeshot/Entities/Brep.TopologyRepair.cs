using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using devDept.Geometry;
using devDept.Eyeshot.Meshing;
using System.ComponentModel;



namespace devDept.Eyeshot.Entities
{
	public partial class Brep : Entity, IFace
	{
		bool TessellateFaces(Face[] faces, Edge[] edges, SizesOnCurve[] edgesSizes, VolumeMesher factory, BackgroundWorker bw, DoWorkEventArgs e, string descr, out Mesh[] meshes)
		{
			var len = faces.Length;
			meshes = new Mesh[len];

			for (var i = 0; i < len; i++)
			{
				var face = faces[i];

				// gets the new UVS, and generates a new untrimmed surface based on the proper parts of the original surface
				var loops = face.GetOrientedTrimLoops(edgeItems, true);
				var untrimmed = face.Surface.GetUntrimmed(loops, face.Sense, out var reverseuntrimmed);

				// gets a dictionary of surface sizes
				var sizes = CollectEdgeSizes(edges, edgesSizes, face, out double[] uniqueSizes);

				if (face.Tessellation != null)
					RecursiveClearEntityReferences(new[] { face.Tessellation });

				// meshes the possibly trimmed surface
				var c = Surface.Mesh(untrimmed, loops, 0, 0, sizes, null);
				// A single-loop sphere meshed into one piece with several contours indicates a
				// distorted parametrization; the complementary surface is meshed instead.
				if (c != null && c.Length > 0 && NeedsSphereSplit(c, untrimmed, loops))
				{
					// if it has to retry - it means it's a very distorted sphere-like shape, probably because one of the base surfaces is spherical.
					// we can get around this by meshing the outer surface of the sphere instead
					c = Surface.Mesh(reverseuntrimmed, loops, 0, 0, sizes, null);
				}

				// in case something went wrong in the meshing of the surface
				if (c == null || c.Length == 0)
				{
					// A face that fails to mesh still gets an empty mesh, so the result array
					// stays aligned with the faces array.
					meshes[i] = new Mesh(new Point3D[0], new IndexTriangle[0]);
				}
				else
				{
					Mesh mesh = null;

					foreach (var surface in c)
					{
						// regenerates each piece with the sizes shared by the edges of the face
						surface.Regen(0, 0, uniqueSizes, uniqueSizes.Max(), factory);

						if (mesh == null)
							mesh = new Mesh(surface.Vertices, surface.Triangles);
						else
							mesh.MergeWith(new Mesh(surface.Vertices, surface.Triangles), false, false);
					}


					// if multiple pieces were merged, then duplicate vertices will occur, must weld them otherwise tessellation may contain holes
					if (c.Length > 1)
						mesh.Weld(uniqueSizes.Min() / 10, false);

					face.Tessellation = mesh.ConvertToFastMesh(true, false);

					meshes[i] = mesh;
				}

				// Progress is reported after each face; cancelling discards all meshes and returns
				// false.
				if (factory != null && factory.UpdateProgressAndCheckCancelled(i, len, descr, bw, e, false, new[] { i.ToString(), len.ToString() }) == false)
				{
					meshes = null;
					return false;
				}
			}

			if (factory != null)
				factory.UpdateProgressTo100(descr, bw, new[] { len.ToString(), len.ToString() });


			return true;
		}


		internal SizesOnCurve[] GetEdgeSizes(double[] vertexSizes)
		{
			// Vertex sizes are looked up by vertex index, so there must be at least one size per
			// vertex.
			if (vertexSizes.Length < Vertices.Length)
				throw new ArgumentException(StringResources.GetString(923176788), StringResources.GetString(923176669));


			var edgesLen = Edges.Length;
			var edgesSizes = new SizesOnCurve[edgesLen];


			for (int i = 0; i < edgesLen; i++)
			{
				var e = Edges[i];

				var startVertexSize = vertexSizes[e.StartPointIndex];
				var endVertexSize = vertexSizes[e.EndPointIndex];

				edgesSizes[i] = new SizesOnCurve(startVertexSize, endVertexSize);
			}


			return edgesSizes;
		}


		static Dictionary<int, SizesOnCurve> CollectEdgeSizes(Edge[] edges, IList<SizesOnCurve> edgesSizes, Face face, out double[] uniqueSizes)
		{
			HashSet<double> sizesSet = new HashSet<double>();

			var surfaceSizes = new Dictionary<int, SizesOnCurve>();

			foreach (var loop in face.Loops)
			{
				var segments = loop.Segments;

				for (int i = 0; i < segments.Length; i++)
				{
					var edgeIndex = segments[i].CurveIndex;
					// An edge used twice by the same face, for example a seam, is stored only once
					// because the dictionary key is the edge index.
					surfaceSizes[edgeIndex] = edgesSizes[edgeIndex];

					sizesSet.Add(surfaceSizes[edgeIndex].StartSize);
					sizesSet.Add(surfaceSizes[edgeIndex].EndSize);
				}
			}


			//creating an array of unique sizes
			//unique sizes are used to be the regeneration parameters of the surfaces since they are normally shared, they must have the same mesh everywhere
			uniqueSizes = sizesSet.ToArray();

			return surfaceSizes;
		}

		/// <summary>
		/// Detects a spherical surface with a single loop whose meshing produced a single piece with more than one contour.
		/// </summary>
		/// <param name="c">Meshing result</param>
		/// <param name="s">Surface used for meshing</param>
		/// <param name="loops">Contour</param>
		/// <returns></returns>
		static bool NeedsSphereSplit(Surface[] c, Surface s, ICurve[] loops)
		{
			return s is SphericalSurface &&
					c.Length == 1 &&
					loops.Length == 1 && c.Length > 0 && c[0].Trimming.ContourList.Count > 1;
		}



		bool TessellateEdgesAndFaces(SizesOnCurve[] edgesSizes, VolumeMesher factory, BackgroundWorker bw, DoWorkEventArgs e, string descr, StringBuilder log, out Mesh[] meshes)
		{
			Stopwatch stopwatch = new Stopwatch();

			stopwatch.Start();

			// curves
			for (int i = 0; i < Edges.Length; i++)
			{
				Edge c = Edges[i];

				// upgrade Lines to NurbsCurves
				if (c.Curve is Line asLine)
					c.Curve = asLine.GetNurbsForm();

				var verts = ( factory == null ? new CurveMesher(c.Curve, edgesSizes[i]) : factory.CreateCurveMesher(c.Curve, edgesSizes[i])).Mesh(null, null);

				InsertMidVertex(i, c.Curve, ref verts);

				((Entity)c.Curve).Vertices = verts;
			}

			stopwatch.Stop();
			log.AppendLine($"Tessellation of Edges: {stopwatch.ElapsedMilliseconds/1000.0} s");

			// surfaces

			meshes = null;
			List<Mesh> meshesList = new List<Mesh>(Faces.Length + Inners.Length);

			stopwatch.Reset();
			stopwatch.Start();

			// Edges must be meshed before faces, so that adjacent faces mesh their shared edges
			// with the same vertices.
			if (!TessellateFaces(faceArray, edgeItems, edgesSizes, factory, bw, e, descr, out var currentMeshes))
				return false;

			meshesList.AddRange(currentMeshes);

			foreach (var innerList in inners)
			{
				// meshing occurs of every surface/face, 
				// by this point the edge meshing should have already taken place, so shared edges will be synchronized
				if (!TessellateFaces(innerList, edgeItems, edgesSizes, factory, bw, e, descr, out var currentMeshes2))
					return false;

				meshesList.AddRange(currentMeshes2);
			}

			stopwatch.Stop();
			log.AppendLine($"Tessellation of Faces : {stopwatch.ElapsedMilliseconds/1000.0} s");

			meshes = meshesList.ToArray();

			return true;
		}

		/// <summary>
		/// Adds a middle vertex to a 2 vertices edge tessellation when the edge belongs to a loop made of 2 segments.
		/// </summary>
		/// <param name="edgeIndex"></param>
		/// <param name="c"></param>
		/// <param name="verts"></param>
		private void InsertMidVertex(int edgeIndex, ICurve c, ref Point3D[] verts)
		{
			// Only two-point tessellations matter. A loop of two edges whose edges are meshed with
			// just their end points would collapse into a degenerate contour, so a point at the
			// middle of the domain is inserted.
			if (verts.Length == 2)
			{
				var noSharedEdge = 0;
				foreach (var f in Faces)
				{
					foreach (var l in f.Loops)
					{
						if (l.Segments.Length == 2)
						{
							if (l.Segments[0].CurveIndex == edgeIndex ||
								l.Segments[1].CurveIndex == edgeIndex)
							{
								noSharedEdge++;
								// Guards against inserting a second mid point when a second face
								// also uses this edge.
								if (verts.Length == 2)
									verts = new Point3D[] { verts[0], CurveMesher.GetPointAtParam(c, c.Domain.ParameterAt(0.5)), verts[1] };
								break;
							}
						}
					}

					// A manifold edge belongs to at most two faces, so after two matching loops
					// the search can stop.
					if (noSharedEdge == 2)
						break;
				}
			}
		}

        void RegenerateEdgesParallel(List<Face> fcs, double rebuildTol)
        {
            var faceMesher = new FaceMesher();
            faceMesher.Faces2 = fcs;
            faceMesher.Brep = this;
            faceMesher.RebuildTol = rebuildTol;
            // Edge vertices and regen modes are saved here and restored after face meshing, so the
            // temporary edge regeneration used only for meshing leaves the edges' own state as it
            // was.
            var verticesOriginal = new Point3D[edgeItems.Length][];
            var regenModeOriginal = new regenType[edgeItems.Length];
            for (int i = 0; i < edgeItems.Length; i++)
            {
                var entity = (Entity)edgeItems[i].Curve;
                verticesOriginal[i] = entity.Vertices;
                regenModeOriginal[i] = entity.RegenMode;
            }
            // The second value is PI/10, about 18 degrees, used as the angular tolerance for this
            // temporary edge regeneration.
            RegenEdges(new RegenParams(faceMesher.RebuildTol, 0.3141592653589793, null));
            var len = faceMesher.Faces2.Count;
            // Faces are meshed in parallel, so the face mesher must not depend on the order in
            // which faces are processed.
            Parallel.For(0, len, faceMesher.MeshFace);
            for (int i = 0; i < edgeItems.Length; i++)
            {
                var entity = (Entity)edgeItems[i].Curve;
                entity._vertices = verticesOriginal[i];
                entity._regenMode = regenModeOriginal[i];
            }
        }

        /// <summary>
        /// Gets the index of an edge.
        /// </summary>
        /// <param name="pointOnEdge">A point on the edge.</param>
        /// <param name="direction">Optional parameter, if null the pointOnEdge is supposed to be on the border point of one the
        /// two edges near the point. In this case the direction parameter must be specified. Use it also for nonplanar point 
        /// on edge.</param>
        /// <returns>Returns -1 if there are no edges near the specified point.</returns>
        public int GetEdgeIndex(Point3D pointOnEdge, Vector3D direction = null)
		{
			for (int e = 0; e < Edges.Length; e++)
			{
				Edge edge = Edges[e];

				// Mesh approach. It would also work for Arcs and Ellipses
				edge.Curve.ClosestPointTo(pointOnEdge, out var param);

				// The first edge that passes within RebuildTolerance wins; edges are tested in
				// index order.
				if (Point3D.Distance(edge.Curve.PointAt(param), pointOnEdge) < RebuildTolerance)
				{

					bool isStart = Utility.AreEqual(param, edge.Curve.Domain.Low, edge.Curve.Domain.Length * RebuildTolerance);
					bool isEnd = Utility.AreEqual(param, edge.Curve.Domain.High, edge.Curve.Domain.Length * RebuildTolerance);

					// A point inside the edge identifies it directly. A closed edge whose single
					// vertex has only this edge as parent is also unambiguous.
					if (!(isStart || isEnd) || (edge.StartPointIndex == edge.EndPointIndex && ((Vertex)Vertices[edge.StartPointIndex]).Parents.Length == 1))
					{
						return e;
					}

					if (direction == null)
					{
						throw new EyeshotException(StringResources.GetString(923176594));
					}

					// At a shared end point, the direction picks the parent edge whose tangent at
					// that vertex is parallel to it.
					int pointIndex = isStart ? edge.StartPointIndex : edge.EndPointIndex;
					var vertex = (Brep.Vertex)Vertices[pointIndex];

					for (int x = 0; x < vertex.Parents.Length; x++)
					{
						int par = vertex.Parents[x];

						var otherEdge = Edges[par];

						if (otherEdge.StartPointIndex == pointIndex && Vector3D.AreParallel(direction, otherEdge.Curve.StartTangent))
						{
							return par;
						}

						if (otherEdge.EndPointIndex == pointIndex && Vector3D.AreParallel(direction, otherEdge.Curve.EndTangent))
						{
							return par;
						}
					}
				}
			}
			return -1; // nothing found
		}


		int PickLongerPlanarFace(int edgeIndex)
		{
			// Assumes the edge has at least two parent faces.
			int firstParentIndex = Edges[edgeIndex].Parents[0];
			var firstParent = Faces[firstParentIndex];
			int secondParentIndex = Edges[edgeIndex].Parents[1];
			var secondParent = Faces[secondParentIndex];

			Plane firstPlane = firstParent.IsPlanar();
			Plane secondPlane = secondParent.IsPlanar();

			if (firstPlane == null && secondPlane == null)
			{
				throw new EyeshotException(StringResources.GetString(923176463));
			}

			if (firstPlane == null)
			{
				return secondParentIndex;
			}

			if (secondPlane == null)
			{
				return firstParentIndex;
			}

			var firstContour = firstParent.GetOrientedTrimLoops(Edges, true)[0];
			var secondContour = secondParent.GetOrientedTrimLoops(Edges, true)[0];

			// When both faces are planar, the face whose outer loop is shorter is returned; on
			// equal lengths the second face is returned.
			return firstContour.Length() >= secondContour.Length() ? secondParentIndex : firstParentIndex;
		}


		/// <summary>
		/// Gets the index of a planar face.
		/// </summary>
		/// <param name="plane">Plane containing a Face of the Brep.</param>
		/// <param name="pointOnFace">A point on the Face.</param>
		/// <returns>Returns -1 if there are no Faces with the specified Plane.</returns>
		public int GetPlanarFaceIndex(Plane plane, Point3D pointOnFace = null)
		{
			if (pointOnFace != null && Math.Abs(plane.DistanceTo(pointOnFace)) > RebuildTolerance)
			{
				throw new EyeshotException(StringResources.GetString(923176401));
			}

			for (int i = 0; i < Faces.Length; i++)
			{
				var face = Faces[i];

				var facePlane = face.IsPlanar();

				if (facePlane != null &&
					Plane.Intersection(facePlane, plane, Utility.Tolerance, out _) == planeIntersectionType.Coincide)
				{

					if (pointOnFace != null)
					{
						var region = new Region(face.GetOrientedTrimLoops(Edges, true), facePlane);

						// Points on the boundary count as on the face; the tolerance scales with
						// the length of the outer contour.
						if (!(region.IsPointInside(pointOnFace) ||
								region.IsPointOnContour(pointOnFace, Utility.Tolerance * region.CurveList[0].Length())))
						{
							continue;
						}
					}

					return i;
				}
			}
			return -1; // nothing found
		}


		internal ICurve[] GetFaceEdgeCurves(Face face)
		{
			var c = new List<ICurve>(face.Loops.Length);

			foreach (var loop in face.Loops)
			{
				foreach (var edge in loop.Segments)
					c.Add(Edges[edge.CurveIndex].Curve);
			}

			return c.ToArray();
		}


		void RegenEdges(RegenParams p)
		{
			for (int i = 0; i < edgeItems.Length; i++)
				((Entity)edgeItems[i].Curve).Regen(p);
		}


		/// <summary>
		/// Gets an array of Surface by converting Faces in this brep.
		/// </summary>
		/// <param name="rebuildTol">Rebuild tolerance in case surfaces or contours of the Brep are text or discordant (0 = no rebuild). The quality of this parameter strongly depends on the tolerance used to originally define the Brep. This specified tolerance can be much larger and even of an order of few degrees of magnitude.</param>
		/// <returns>Array of Surface.</returns>
		public Surface[] ConvertToSurfaces(double rebuildTol = 0)
		{
			if (rebuildTol == 0)
			{
				Rebuild(0, true);

				List<Surface> surfaces = new List<Surface>(faceArray.Length);

				InternalConvertToSurfaces(faceArray, surfaces);

				foreach (var innerList in inners)
					InternalConvertToSurfaces(innerList, surfaces);

				return surfaces.ToArray();
			}
			else
			{
				// A nonzero tolerance rebuilds a clone, so this Brep keeps its topology; the clone
				// is then converted with no further rebuild.
				Brep clone = (Brep)Clone();

				clone.Rebuild(rebuildTol, false);

				return clone.ConvertToSurfaces(0);
			}
		}

		void InternalConvertToSurfaces(Face[] faces, List<Surface> surfaces)
		{
			int len = faces.Length;
			for (int i = 0; i < len; i++)
			{
				var face = faces[i];
				surfaces.AddRange(face.ConvertToSurface(this));
			}
		}


		/// <summary>
		/// Gets a Solid by meshing and converting entity using specified chordal deviation and angle.
		/// </summary>
		/// <param name="deviation">The maximum value of distance error between the mesh geometry and the original curve (Min=0). 0 = Default.</param>
		/// <param name="angle">The angle in radians (Range: 0 thru PI/2). 0 = Default.</param>
		/// <returns></returns>
		public Solid ConvertToSolid(double deviation = 0, double angle = 0)
		{
			var mesh = ConvertToMesh(deviation, angle, Mesh.natureType.RichSmooth, true);

			return mesh.ConvertToSolid();
		}


		/// <summary>
		/// Flips normals if direction is inward, and if the Brep is closed. Works with any Surface type.
		/// </summary>
		/// <returns>Returns true if normals are flipped.</returns>
		public bool FlipOutward()
		{
			Point3D aabbMinCorner; // gets thrown away

			// A negative signed volume means the faces point inward; this is meaningful only for a
			// closed Brep.
			var volume = GetVolume(out aabbMinCorner);

			if (volume < 0)
			{
				FlipNormal();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Fixes the normals of all faces so they are aligned and consistent.
		/// </summary>
		/// <returns>The number of flipped faces.</returns>
		public int FixNormals()
		{
			int flippedFaces = 0;

			var visited = new bool[faceArray.Length];

			// The walk starts at face 0 unflipped, so its orientation becomes the reference; faces
			// not reachable through shared edges from it are never visited or flipped. An empty
			// face array would make index 0 fail.
			PropagateFlips(0, false, visited, edgeItems, faceArray, ref flippedFaces);

			foreach (var innerList in inners)
			{
				// Each inner shell gets its own visited array and its own starting face 0, so
				// shells are made consistent independently of each other.
				visited = new bool[innerList.Length];

				PropagateFlips(0, false, visited, edgeItems, innerList, ref flippedFaces);
			}

			if (flippedFaces > 0)
				RegenMode = regenType.RegenAndCompile;

			return flippedFaces;
		}

		static void PropagateFlips(int currIdx, bool flip, bool[] visited, Edge[] edges, Face[] faces, ref int flippedFaces)
		{
			Stack<(int, bool)> todo = new Stack<(int, bool)>();
			todo.Push((currIdx, flip));

			while (todo.Count > 0)
			{
				// Depth-first walk over faces connected through shared edges; each entry carries
				// whether that face must be flipped to agree with the face it was reached from. A
				// face is processed only the first time it is popped, so later pushes for it are
				// ignored.
				var (currentIdx, flp) = todo.Pop();

				if(!visited[currentIdx])
				{
					visited[currentIdx] = true;

					var currFace = faces[currentIdx];

					if (flp)
					{
						// needs to reverse trimming curves
						currFace.Flip();
						flippedFaces += 1;
					}

					foreach (var l in currFace.Loops)
					{
						var lsense = l.Sense;

						foreach (var s in l.Segments)
						{
							var e = edges[s.CurveIndex];

							// Only edges with one or two parent faces propagate orientation;
							// non-manifold edges with three or more faces give no single
							// consistent choice and are skipped.
							if (e.Parents.Length < 3)
							{
								foreach (var p in e.Parents)
								{
									if (!visited[p])
									{
										var next = faces[p];

										foreach (var nl in next.Loops)
										{
											var nlsense = nl.Sense;

											foreach (var ns in nl.Segments)
											{
												if (s.CurveIndex == ns.CurveIndex)
												{
													// Two faces agree when they traverse the shared edge
													// in opposite directions; equal effective senses
													// mean the neighbour runs the edge the same way and
													// must be flipped.
													var nflip = SenseXor(lsense, s.Sense) == SenseXor(nlsense, ns.Sense);
													todo.Push((p, nflip));
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		static bool SenseXor(bool b1, bool b2)
		{
			return b1 ^ b2;
		}


		/// <summary>
		/// Flips normal direction.
		/// </summary>
		public void FlipNormal()
		{
			FlipFaces(faceArray);

			foreach (var innerList in inners)
				FlipFaces(innerList);

			RegenMode = regenType.RegenAndCompile;
		}


		internal void FlipFaces(Face[] faces)
		{
			foreach (Face face in faces)
			{
				face.Flip();
			}
		}



		static void FlipNurbsSenses(Face[] faces)
		{
			foreach (Face face in faces)
			{
				if (face.Surface is NurbsSurf)
					face.Sense = !face.Sense;

				face.ReverseOrientation();
			}
		}

		internal override bool HasCompleteRegenData()
		{
			return base.HasCompleteRegenData() &&
					Edges != null && Edges.Length > 0 &&
					Faces != null && Faces.Length > 0 &&
					Faces[0].Tessellation != null;
		}


		/// <summary> Converts the Instance to a SAT entity. To easy the conversion use the EntitySAT class </summary>
		public override devDept.Serialization.EntitySurrogate ConvertToSurrogate()
		{
			return new devDept.Serialization.BrepSurrogate(this);
		}


		/// <summary>
		/// Sets the SerializationInfo with information about the Brep.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);

			// Saving these fields under these exact names ties stored data to them; renaming them
			// breaks reading back saved objects.
			info.AddValue("Vertices", _vertices); // _vertices are the ones of the regenerated entity
			info.AddValue("Edges", edgeItems);
			info.AddValue("Faces", faceArray);
			info.AddValue("Inners", inners);
			info.AddValue("silhType", silhouettesDrawingMode);
		}


		/// <summary>
		/// Gets true if the Brep is closed.
		/// </summary>
		public bool IsClosed
		{
			get
			{
				foreach (var e in Edges)
				{
					// an edge with less than two parent faces is a free edge
					if (e.Parents == null || e.Parents.Length < 2)
						return false;
				}

				// every edge is shared, so it is closed
				return true;
			}
		}


		/// <summary>
		/// Returns the parameters on the closest point on faces.
		/// </summary>
		/// <param name="P">Point.</param>
		/// <param name="closest">The closest point found by the method</param>
		/// <returns>The distance from the closest point to the point P.</returns>
		public double ClosestPointTo(Point3D P, out Point3D closest)
		{
			var distance = double.MaxValue;
			closest = null;
			var sign = 1.0;

			FindClosestSurfacePoint(faceArray, P, ref closest, ref distance, ref sign);

			foreach (var innerList in inners)
				FindClosestSurfacePoint(innerList, P, ref closest, ref distance, ref sign);

			// The result is signed by the side of the closest surface, relative to its normal.
			return sign * distance;
		}


		/// <summary>
		/// Fixes Brep structural problems by splitting closed faces along their trimming and joining the edges at the vertices.
		/// Replaces the Brep topology if successful.
		/// </summary>
		public bool FixTopology(StringBuilder log = null)
		{
			Brep clone;
			// Repairs run on a copy; this Brep's topology is replaced only when both the split and
			// the join succeed.
			if (!BuildRepairedCopy(log, out clone))
				return false;

			if (clone.JoinEdgesAtVertices(log, true) == -1)
				return false;

			SetTopology(clone.Vertices, clone.Edges, clone.Faces, clone.Inners);
			return true;
		}


		// Clones this brep, fully rebuilds it and splits its closed faces.
		bool BuildRepairedCopy(StringBuilder log, out Brep fixedBrep)
		{
			var clone = (Brep)Clone();

			clone.Rebuild(0, true);


			// sort out the child faces
			List<Point3D> vertices = clone._vertices.ToList();
			List<Edge> edgeList = clone.edgeItems.ToList();
			List<Face> faceList = clone.faceArray.ToList();
			List<Face>[] innerList = Enumerable.Select(clone.inners, (m) => m.ToList()).ToArray();
			fixedBrep = null;

			bool ok;
			// Loops over this Brep's face count while editing the clone's lists; extra faces from
			// splitting are appended after index Length, so they are not split again.
			for (var i = 0; i < faceArray.Length; i++)
			{
				var face = faceList[i];
				ok = clone.SplitFaceByTrims(face, vertices, edgeList, faceList, i, log);
				if (ok == false)
					return false;
			}

			for (var i = 0; i < inners.Length; i++)
			{
				for (var j = 0; j < inners[i].Length; j++)
				{
					var face = innerList[i][j];
					ok = clone.SplitFaceByTrims(face, vertices, edgeList, innerList[i], j, log);
					if (ok == false)
						return false;
				}
			}

			clone._vertices = vertices.ToArray();
			clone.edgeItems = edgeList.ToArray();
			clone.faceArray = faceList.ToArray();
			clone.inners = Enumerable.Select(innerList, (m) => m.ToArray()).ToArray();

			// New vertices and edges were added, so vertex parents and edge ownership must be
			// recomputed from the new face lists.
			clone.RebuildVertexParents();
			clone.AssignEdgeOwnership();
			clone.localMin = localMin;
			clone.localMax = localMax;
			fixedBrep = clone;
			return true;
		}

		bool SplitFaceByTrims(Face face, List<Point3D> vertices, List<Edge> edgeList, List<Face> faceList, int faceIndex, StringBuilder log)
		{

			// planar faces and extrusions of open curves are left as they are
			if (face.Surface.GetType() == typeof(PlanarSurf) ||
				(face.Surface is TabulatedSurf ts && !ts.Directrix.IsClosed))
				return true;

			if (face.IsParametricEmpty())
				return false;

			face.GetLoopsControlBoundingBox(edgeList, out var boxMin, out var boxMax);
			// The tolerance is relative to the size of the loops; for example, a diagonal of 100
			// times RelativeTolerance.
			var tol = new Size3D(boxMin, boxMax).Diagonal * Utility.RelativeTolerance;

			Loop[] newloops;
			bool fwd;
			for (var j = 0; j < face.Parametric.Length; j++)
			{
				var exy = face.Parametric[j];
				// A piece that is closed in neither U nor V means no splitting is needed, and the
				// whole face is left as it is.
				if (!exy.IsClosedU && !exy.IsClosedV)
					return true;

				// cache the edges found - repeats can be reused
				var edgeCache = new List<Tuple<int, TrimCurve>>();
				var region = exy.Trimming;
				newloops = new Loop[region.ContourList.Count];
				var pos = 0;
				var secstart = 0;

				int k;
				int m;
				TrimCurve TcCa;
				int o;
				List<OrientedEdge> olist;
				int i;
				Face extraFace;
				for (var n = 0; n < region.ContourList.Count; n++)
				{
					var crvs = region.ContourList[n].GetIndividualCurves();
					olist = new List<OrientedEdge>();
					fwd = face.Loops[pos].Sense;
					for (i = 0; i < crvs.Length; i++)
					{
						var tc = (TrimCurve)crvs[i];

						// check if the underlyingCurve is one already used.
						if (tc.EdgeIndex == -1 && tc.Edge.Length() > tol)
						{
							// now this is where we try to connect
							// the untrimmed portion of the loop with untrimmed edges
							var found = false;

							for (m = 0; m < edgeCache.Count; m++)
							{
								var c = edgeCache[m].Item1;
								TcCa = edgeCache[m].Item2;
								var sameStart = Point3D.Distance(tc.Edge.StartPoint, edgeList[c].Curve.StartPoint) < tol;
								var sameEnd = Point3D.Distance(tc.Edge.StartPoint, edgeList[c].Curve.EndPoint) < tol;
								if ((sameStart || sameEnd))
								{
									if (Vector3D.AreParallel(tc.StartTangent, TcCa.StartTangent))
									{
										var sameDir = sameStart && Vector3D.AreCoincident(tc.StartTangent, TcCa.StartTangent);
										tc.EdgeIndex = c;
										// The orientation is true when the piece runs along the
										// edge and the loop is forward, or against it and the loop
										// is reversed.
										olist.Add(new OrientedEdge(c, sameDir == fwd));
										found = true;
									}
								}
							}

							if (found == false)
							{
								var cTemp = CreateTrimEdge(
																vertices,
																edgeList,
																crvs,
																i,
																log);

								TcCa = tc;
								var sameStart = Point3D.Distance(tc.Edge.StartPoint, edgeList[cTemp].Curve.StartPoint) < tol;
								var sameEnd = Point3D.Distance(tc.Edge.StartPoint, edgeList[cTemp].Curve.EndPoint) < tol;
								if ((sameStart || sameEnd))
								{
									if (Vector3D.AreParallel(tc.StartTangent, TcCa.StartTangent))
									{
										var sameDir = sameStart && Vector3D.AreCoincident(tc.StartTangent, TcCa.StartTangent);
										tc.EdgeIndex = cTemp;
										olist.Add(new OrientedEdge(cTemp, sameDir == fwd));
										edgeCache.Add(new Tuple<int, TrimCurve>(cTemp, TcCa));
									}
								}

							}

						}
						else if (tc.EdgeIndex != -1)
						{
							// if already added an edge -- skip to adding the next oredge...
							var drt = false;
							for (k = pos; k < face.Loops.Length; k++)
							{
								for (o = secstart; o < face.Loops[k].Segments.Length; o++)
								{
									if (face.Loops[k].Segments[o].CurveIndex == tc.EdgeIndex)
									{
										olist.Add(face.Loops[k].Segments[o]);
										// prevent requested edge from being erased by association
										edgeList[face.Loops[k].Segments[o].CurveIndex] = (Edge)edgeItems[face.Loops[k].Segments[o].CurveIndex].Clone();
										edgeList[face.Loops[k].Segments[o].CurveIndex].Parents = null;
										// The post-increment does not affect the stored value:
										// secstart receives the current index o.
										secstart = o++ % face.Loops[k].Segments.Length;
										drt = true;
										break;
									}

									// reached the end and didnt find a second time, so need to start at different loop
									if (o + 1 >= face.Loops[k].Segments.Length && secstart != 0)
									{
										secstart = 0;
										o = -1;
									}
								}

								if (drt)
								{
									pos = k;
									break;
								}

								// seccond loop has been reached, so need to start at different loop
								if (k + 1 >= face.Loops.Length && pos != 0)
								{
									pos = 0;
									k = -1;
								}
								else if (k + 1 >= face.Loops.Length)
									return false;
							}
						}
					}

					// If no new edge was created for this contour, the face is left unsplit.
					if (edgeCache.Count == 0)
						return true;

					if (!fwd)
						olist.Reverse();

					newloops[n] = new Loop(olist.ToArray(), fwd); // since we added the vertices all at the end, these are actually OK
				}


				extraFace = (Face)face.Clone();
				extraFace.Loops = newloops;
				extraFace.SetParametric(new[] { (Surface)exy.Clone() });
				extraFace.activeIndex = face.activeIndex;
				// The first parametric piece replaces the original face; later pieces are appended
				// as new faces.
				if (j == 0)
				{
					faceList[faceIndex] = extraFace;
				}
				else
					faceList.Add(extraFace);
			}

			return true;
		}

		static int CreateTrimEdge(
			List<Point3D> vertices,
			List<Edge> edgeList,
			ICurve[] curves,
			int currIndex,
			StringBuilder log)
		{
			var currCurve = (TrimCurve)curves[currIndex];

			// first
			var prevCurve = (TrimCurve)curves[(currIndex + curves.Length - 1) % curves.Length];
			TrimCurve nextCurve = (TrimCurve)curves[(currIndex + 1) % curves.Length];


			// Scans backwards past point-like pieces to find the real previous neighbour; the end
			// point is shared with it.
			for (var i = currIndex + curves.Length - 1; i >= currIndex; i--)
			{
				var idx = i % curves.Length;
				prevCurve = (TrimCurve)curves[idx];
				if (prevCurve.Edge.IsPoint == false)
					break;
			}

			int prevInt;
			// this is an endpoint generated during a trim
			if (prevCurve.EdgeIndex == -1)
			{
				var p = new Vertex(currCurve.Edge.StartPoint.X, currCurve.Edge.StartPoint.Y, currCurve.Edge.StartPoint.Z);
				prevInt = vertices.Count;
				if (log != null) log.AppendLine($"run   : added vertex {prevInt}");
				vertices.Add(p);
			}
			else
			{
				var edge = edgeList[prevCurve.EdgeIndex];

				prevInt = PickNearerVertex(vertices, edge.StartPointIndex, edge.EndPointIndex, currCurve.Edge);
			}


			for (var i = currIndex + 1; i <= currIndex + curves.Length; i++)
			{
				var idx = i % curves.Length;
				nextCurve = (TrimCurve)curves[idx];
				if (nextCurve.Edge.IsPoint == false)
					break;
			}

			int nextInt;
			// this is an endpoint generated during a trim
			if (nextCurve.EdgeIndex == -1)
			{
				var p = new Vertex(currCurve.Edge.EndPoint.X, currCurve.Edge.EndPoint.Y, currCurve.Edge.EndPoint.Z);
				nextInt = vertices.Count;
				if (log != null) log.AppendLine($"run   : added vertex {nextInt}");
				vertices.Add(p);
			}
			else
			{
				var edge = edgeList[nextCurve.EdgeIndex];

				nextInt = PickNearerVertex(vertices, edge.StartPointIndex, edge.EndPointIndex, currCurve.Edge);
			}

			return FindOrAddEdge(new Edge(currCurve.Edge, prevInt, nextInt), edgeList, log, null);
		}


		static int PickNearerVertex(List<Point3D> vertices, int start, int end, ICurve floatingEdge)
		{
			var testStart = vertices[start];
			var testEnd = vertices[end];
			var a = Math.Min(testStart.DistanceTo(floatingEdge.StartPoint), testStart.DistanceTo(floatingEdge.EndPoint));
			var b = Math.Min(testEnd.DistanceTo(floatingEdge.StartPoint), testEnd.DistanceTo(floatingEdge.EndPoint));
			// On a tie, the end vertex is chosen.
			if (a < b)
				return start;
			return end;
		}
		static void FindClosestSurfacePoint(Face[] faces, Point3D P, ref Point3D closest, ref double distance, ref double sign)
		{
			foreach (var face in faces)
			{
				foreach (var surf in face.Parametric)
				{
					// The box is grown to the current best distance, so only surfaces that could
					// beat it are tested; it starts at MaxValue, so the first surfaces are always
					// tested.
					surf.ControlBoundingBox(distance * 1.001, out var min, out var max);

					if (Utility.IsPointInside(P, min, max, 0, true))
					{
						surf.ClosestPointTo(P, out var s, out var t);
						surf.PointAt(s, t, out var pointClosestOnSurf, out var dU, out var dV, out var normal);
						var lenToPoint = pointClosestOnSurf.DistanceTo(P);
						if (lenToPoint < distance)
						{
							closest = pointClosestOnSurf;
							distance = lenToPoint;

							Plane contourPlane = new Plane(pointClosestOnSurf, normal);
							var distanceToContourPlane = contourPlane.DistanceTo(P);
							// The sign is negative when P lies behind the surface normal, and zero
							// distance counts as positive.
							sign = Math.Abs(distanceToContourPlane) > 0 ? Math.Sign(distanceToContourPlane) : 1;
						}
					}
				}
			}
		}
	}
}
