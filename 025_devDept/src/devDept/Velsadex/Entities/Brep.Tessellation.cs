/*
 * Keeps a Brep's geometry up to date. It estimates bounding boxes, transforms faces and edges, and
 * tessellates faces, either by deviation and angle for display or by per-edge target sizes for
 * volume meshing. It also rebuilds parametric trim data in parallel, looks up edges and planar
 * faces, converts the Brep to surfaces or a solid, serializes it, and repairs faces lying on
 * closed surfaces. Faces are held in _faces plus each array of _inners, and most operations run
 * over _faces first, then each inner array. Faces reach their edges through loop segments'
 * CurveIndex, so the order of edges must match those indices. RegenMode links the methods: Regen
 * holds it at RegenAndCompile while working and sets CompileOnly at the end, and
 * EstimateBoundingBox and TransformBy read it to tell whether the cached box and tessellation are
 * current.
 */
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;
using System.Linq;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using devDept.Velsadex.Meshing;


namespace devDept.Velsadex.Entities
{
	/// <summary>
	/// Defines the concept of Boundary Representation solids, a Brep is a collection of faces, edges, and vertices. A Brep models 3D objects.
	/// </summary>
	public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
		/// <summary>
		/// Returns the 3D bounding box of Entity only (not its children).
		/// </summary>
		public override Point3D[] EstimateBoundingBox(BlockKeyedCollection blocks, LayerKeyedCollection layers)
		{
			// Any mode other than RegenAndCompile returns the cached two-corner box.
			if (RegenMode != regenType.RegenAndCompile) // If box is already updated there is no need to re-run this method.
			{
				return new Point3D[] { BoxMin, BoxMax };
			}
			else // Recalculates bounding box also including all internal curves, adding those control points as well.
			{
				// Capacity assumes one point per edge; each curve may add several, and all are
				// kept unreduced.
				List<Point3D> points = new List<Point3D>(Edges.Length);	// estimate at least one control point for each curve
				foreach (Edge entity in this.Edges)
					points.AddRange(((Entity)entity.Curve).EstimateBoundingBox(blocks, layers));

				// Unlike the cached branch, the result is the concatenation of every edge curve's
				// estimate, not a min/max pair.
				return points.ToArray();
			}
		}

		/// <summary>
		/// Transforms the Brep by the specified transformation matrix.
		/// </summary>
		/// <param name="xform">Transformation matrix to apply to the Brep.</param>
		public override void TransformBy(Transformation xform)
		{
			// A uniform scale keeps analytic surfaces of the same kind, so they can be moved in
			// place; a non-uniform scale needs NURBS forms.
			bool uniform = xform.IsScaleFactorUniform();

			if (!uniform)
			{
				// On this path the face meshes are not transformed; only surfaces change.
				TransformFacesNonUniform(this._faces, xform);
				foreach (Face[] inner in this._inners) TransformFacesNonUniform(inner, xform);
			}
			else
			{
				// The existing mesh is moved only when no regeneration is pending, that is when
				// RegenMode is not RegenAndCompile.
				bool transformTessellation = RegenMode == regenType.RegenAndCompile ? false : true;
				TransformFaces(this._faces, xform, transformTessellation);
				foreach (Face[] inner in this._inners) TransformFaces(inner, xform, transformTessellation);
			}

			if (!uniform)
			{			
				// Non-line edge curves are swapped for transformed NURBS copies, since a
				// non-uniform scale keeps a line a line but not, for example, an arc an arc.
				for (int i = 0; i < this.Edges.Length; i++) 
				{	
					ICurve crv = this.Edges[i].Curve;
					if (!(crv is Line))
					{
						Curve entity = crv.GetNurbsForm();
                        // EntityData is carried to the replacement curve only when it implements
                        // ICloneable; it is assigned, not cloned, here.
                        if (((Entity)crv).EntityData is ICloneable)
                            entity.EntityData = ((Entity)crv).EntityData;
						entity.TransformBy(xform);
						// The edge now holds a new curve object, so any other reference to the old
						// curve does not see the transform.
						this.Edges[i].Curve = entity;
					} 
					else ((Entity)crv).TransformBy(xform);
				}
			} 
			else
			{
				foreach (Edge edge in this.Edges)
					((Entity)edge.Curve).TransformBy(xform);
			}

			// A reversing transform inverts orientation, so each face's sense and loops are
			// flipped to keep normals consistent with the solid.
			if (xform.IsReversed()) // If transformation is reversed flip faces normal
			{
				ReverseFaces(this._faces);
				foreach (Face[] inner in this._inners) ReverseFaces(inner);
			}

			// The cached convex hull is moved only on the uniform path.
			if (uniform && this._convexHull != null)
				this._convexHull.TransformBy(xform);

			// The base transform runs after faces and edges have been moved.
			base.TransformBy(xform);
		}

		/// <summary>
		/// Redirects the entity's vertex transform to TransformAllVertices, so the Brep's own
		/// vertex list moves as well.
		/// </summary>
		private protected override void TransformVertices(Transformation xform, bool recalculateBox)
		{
			TransformAllVertices(xform);
		}

		private void TransformFacesNonUniform(Face[] faces, Transformation xform)
		{
			foreach (Face face in faces)
			{
                // The cached plane is dropped so that IsPlanar recomputes it from the transformed
                // surface.
                face.plane = null;
                face.planeAlreadySet = false;

				if (face.Surface != null)
				{
					AnalyticSurf surf = face.Surface;

					// This is an exact type check, so any surface not exactly NurbsSurf is
					// converted.
					if (surf.GetType() != typeof(NurbsSurf))
					{
						ICurve[] tCurves = GetFaceCurves(face);

						Surface parametricSurface;
						// The untrimmed surface bounded by the face's curves is built, and its
						// generic form is wrapped in a new NurbsSurf that replaces the face
						// surface.
						Surface surface = surf.GetUntrimmed(tCurves, true, out parametricSurface);
						Surface nrb = surface.GetGeneric();
						AnalyticSurf srf = new NurbsSurf(nrb.DegreeU, nrb.KnotVectorU, nrb.DegreeV, nrb.KnotVectorV, nrb.ControlPoints, 0);

						srf.TransformBy(xform);
						face.Surface = srf;
					}
					else
					{
						surf.TransformBy(xform);
					}
				}
			}
		}

		private void TransformFaces(Face[] faces, Transformation xform, bool transformTessellation)
		{
			// Each face is moved in place with no change of surface type; its parametric pieces
			// and, when asked, its mesh follow.
			foreach (Face face in faces)
			{
				face.Surface.TransformBy(xform);
                face.plane = null;
                face.planeAlreadySet = false;

                if (face.Parametric != null)
					foreach (Surface entity in face.Parametric)
						entity.TransformBy(xform);

				if (transformTessellation)
					face.Tessellation.TransformBy(xform);
			}
		}

		/// <summary>
		/// Regenerate faces parametric trim contours using new tessellation tolerance.
		/// </summary>
		public void Rebuild(double tol = 0, bool soft = false)
		{
			// A tolerance of 0 means reuse the stored one; a different nonzero value is written
			// through RebuildTolerance first. For example, with a stored 0.1, Rebuild(0.01) sets
			// the property and rebuilds at 0.01.
			if (tol == 0)
				tol = this._rebuildTol;
			else if (this._rebuildTol != tol)
				RebuildTolerance = tol;

			List<Face> faces = new List<Face>(_faces.Length);

			// Soft mode picks only non-null faces whose parametric data is empty or that are
			// flagged needRebuild; the other mode takes every outer and inner face.
			if (soft)
			{
				foreach (Face face in this._faces)
				{
					if (face != null)
					{
						if (face.IsParametricEmpty() || face.needRebuild == true)
						{
							faces.Add(face);
						}
					}
				}

				foreach (Face[] inner in this._inners)
				{
					foreach (Face face in inner)
					{
						if (face != null)
						{
							if (face.IsParametricEmpty() || face.needRebuild == true)
							{
								faces.Add(face);
							}
						}
					}
				}
			}
			else
			{
				faces.AddRange(_faces);

				foreach (Face[] inner in this._inners)
					faces.AddRange(inner);
			}

			// When no face qualifies, the edge curves are not regenerated either.
			if (faces.Count > 0)
			{
				// Edge curves are regenerated at the rebuild tolerance with an angle of PI/10 (18
				// degrees) before the faces are rebuilt.
				RegenParams data = new RegenParams(tol, Math.PI / 10);
				RegenEdgeCurves(data);
				RebuildFacesParallel(faces, tol);
			}
		}

		/// <summary>
		/// Regenerates the Brep forcing face tessellation regeneration, to apply surface construction data changes.
		/// </summary>
		public override void Regen(RegenParams data)
		{
			// Marks a regeneration in progress until the CompileOnly assignment at the end.
			RegenMode = regenType.RegenAndCompile;

			// Edge curves are regenerated before the faces are tessellated.
			RegenEdgeCurves(data);

			TessellateFaces(this._faces, data.Deviation, data.Angle);
			foreach (Face[] inner in this._inners)
				TessellateFaces(inner, data.Deviation, data.Angle);

			// Selection info for faces, inner faces, edges and vertices is cleared because every
			// face mesh has just been replaced.
			FacesSelectionInfo.Clear();
			InnerFacesSelectionInfo.Clear();
			EdgesSelectionInfo.Clear();
			VerticesSelectionInfo.Clear();
			// An identity transform is used, so the box is computed in the Brep's own coordinates.
			UpdateBoundingBox(new TraversalParams(data.Document, new Identity()));
			// CompileOnly makes EstimateBoundingBox return BoxMin/BoxMax from now on.
			RegenMode = regenType.CompileOnly;
		}

		private void TessellateFaces(Face[] faces, double deviation, double angle)
		{
			for (int i = 0, faceCount = faces.Length; i < faceCount; i++)
			{
				Face face = faces[i];
				// Trim loops are oriented against this Brep's edges; GetUntrimmed returns the
				// surface to tessellate and an alternative in s2.
				ICurve[] curves = face.GetOrientedTrimLoops(this.Edges);

				if(face.Tessellation != null)
					CleanEntities(new Entity[] { face.Tessellation });

				Surface s2;
				Surface parametricSurface = face.Surface.GetUntrimmed(curves, face.Sense, out s2);

				Surface[] tessellationSurfaces = Surface.Tessellate(parametricSurface, curves, deviation, angle, null);

				// A single spherical piece whose trimming splits into several contours under one
				// trim curve is retried on the alternative surface s2.
				if (tessellationSurfaces != null && tessellationSurfaces.Length != 0 && IsSphericalSplitRequired(tessellationSurfaces, parametricSurface, curves))
					tessellationSurfaces = Surface.Tessellate(s2, curves, deviation, angle, null);

				// A face that yields no pieces gets an empty FastMesh, so its Tessellation is
				// still non-null, which IsRenderable checks on the first face.
				if (tessellationSurfaces == null || tessellationSurfaces.Length == 0)
				{
					face.Tessellation = new FastMesh(new float[0], new int[0], new float[0], false);
				}	
				else
				{
					Mesh mesh = null;

					// The tile scales are overwritten by each piece, so the face keeps the values
					// from the last piece.
					double tileScaleU = 1.0, tileScaleV = 1.0;
					foreach (Surface surface in tessellationSurfaces)
					{
						surface.ComputeMeshTextureCoords(deviation, angle, null, 0, null);
						Surface reparametrized;
						Surface.Reparametrize(surface, out tileScaleU, out tileScaleV, out reparametrized);

						if (mesh == null)
						{
							// The first piece starts the mesh, and later pieces are merged into
							// it.
							mesh = new Mesh(surface.Vertices, surface.Triangles);
						}
						else
						{
							mesh.MergeWith(new Mesh(surface.Vertices, surface.Triangles), false, false);
						}
					}

					face.TextureScaleU = (float)tileScaleU; // adjusting texture coordinates
					face.TextureScaleV = (float)tileScaleV;
					face.Tessellation = mesh.ConvertToFastMesh(true, false);
				}
			} 
		}

		/// <summary>
		/// Returns false and a null array when the mesher reports cancellation; otherwise the array
		/// holds one mesh per face in the order of faces.
		/// </summary>
		private bool TessellateFacesWithSizes(Face[] faces, Edge[] edges, SizesOnCurve[] sizesOnCurves, VolumeMesher mesher, System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e, string sender, out Mesh[] tessellation)
		{
			int currentFace, faceCount = faces.Length;
			Mesh[] result = new Mesh[faceCount];

			for (currentFace = 0; currentFace < faceCount; currentFace++)
			{
				Face face = faces[currentFace];
				ICurve[] curves = face.GetOrientedTrimLoops(edges);
				// Only the sizes of edges this face uses are passed; sizes receives their distinct
				// start and end values.
				Dictionary<int, SizesOnCurve> myEdgesSizesOnCurves = BuildEdgeSizeMap(edges, sizesOnCurves, face, out double[] sizes);

				if (face.Tessellation != null)
					CleanEntities(new Entity[] { face.Tessellation });

				Surface surface = face.Surface.GetUntrimmed(curves, face.Sense, out Surface s2);

				// Deviation and angle are 0, so the per-edge sizes drive point spacing.
				Surface[] tessellationSurfaces = Surface.Tessellate(surface, curves, 0, 0, myEdgesSizesOnCurves);

				if (tessellationSurfaces != null && tessellationSurfaces.Length != 0 && IsSphericalSplitRequired(tessellationSurfaces, surface, curves))
					tessellationSurfaces = Surface.Tessellate(s2, curves, 0, 0, myEdgesSizesOnCurves);

				// A face with no pieces gets an empty Mesh in the result but keeps no new
				// Tessellation.
				if (tessellationSurfaces == null || tessellationSurfaces.Length == 0)
				{
					// if all trim curves have been removed then add an empty mesh for this face
					result[currentFace] = new Mesh(new Point3D[0], new IndexTriangle[0]);
				}
				else
				{
					Mesh mesh = null;

					foreach (Surface ts in tessellationSurfaces)
					{
						// The largest target size among the face's edges is passed with the size
						// list.
						ts.ComputeMeshTextureCoords(0, 0, sizes, sizes.Max(), mesher);

						if (mesh == null)
						{
							mesh = new Mesh(ts.Vertices, ts.Triangles);
						}
						else
						{
							mesh.MergeWith(new Mesh(ts.Vertices, ts.Triangles), false, false);
						}
					}

					// Several pieces are welded with a tolerance of a tenth of the smallest size;
					// for sizes {2, 5} that is 0.2.
					if (tessellationSurfaces.Length > 1)
						mesh.Weld(sizes.Min() / 10, false);

					// The face keeps a FastMesh for display, while the caller gets the Mesh.
					face.Tessellation = mesh.ConvertToFastMesh(true, false);
					result[currentFace] = mesh;
				}

				// Progress is reported after each face; a false return from the mesher stops the
				// loop and returns false.
				if (mesher != null)
					if (!mesher.UpdateProgressAndCheckCancelled(currentFace, faceCount, sender, worker, e, false, currentFace.ToString(), faceCount.ToString()))
					{
						tessellation = null;
						return false;
					}
			}

			if (mesher != null)
				mesher.UpdateProgressTo100(sender, worker, faceCount.ToString(), faceCount.ToString());

			tessellation = result;
			return true;
		}

		internal SizesOnCurve[] GetEdgeSizes(double[] sizesOnVertices)
		{
			// Throws when there are fewer sizes than vertices, since edges index sizes by vertex.
			if (sizesOnVertices.Length < Vertices.Length)
				throw new ArgumentException(StringLookup.GetString(1159800958), StringLookup.GetString(1159801061));

			int cvCount = Edges.Length;
			SizesOnCurve[] result = new SizesOnCurve[cvCount];

			// Each edge takes the sizes of its end vertices; an edge from vertex 3 to vertex 7
			// gets (sizesOnVertices[3], sizesOnVertices[7]).
			for (int cv = 0; cv < cvCount; cv++)
			{
				Edge cvi = Edges[cv];

				double sizeStart = sizesOnVertices[cvi.StartPointIndex];
				double sizeEnd = sizesOnVertices[cvi.EndPointIndex];
				
				result[cv] = new SizesOnCurve(sizeStart, sizeEnd);
			}

			return result;
		}

		private static Dictionary<int, SizesOnCurve> BuildEdgeSizeMap(Edge[] edges, IList<SizesOnCurve> sizesOnCurves, Face face, out double[] sizes)
		{
			// The map is keyed by edge index, so an edge that appears in several loops is stored
			// once; the HashSet keeps each size value once, in no set order.
			HashSet<double> hs = new HashSet<double>();
			Dictionary<int, SizesOnCurve> myEdgesSizesOnCurves = new Dictionary<int, SizesOnCurve>();

			foreach (Loop loop in face.Loops)
			{
				OrientedEdge[] segments = loop.Segments;
				for(int j = 0; j < segments.Length; j++)
				{
                    int key = segments[j].CurveIndex;

                    myEdgesSizesOnCurves[key] = sizesOnCurves[key];
					hs.Add(myEdgesSizesOnCurves[key].StartSize);
					hs.Add(myEdgesSizesOnCurves[key].EndSize);
				}
			}

			sizes = hs.ToArray();
			return myEdgesSizesOnCurves;
		}

		private static bool IsSphericalSplitRequired(Surface[] triangulated, Surface parametricSurface, ICurve[] curves)
		{
			// True only when one spherical piece came back from a single trim curve yet its
			// trimming holds more than one contour.
			bool isSphere = triangulated.Length == 1 && parametricSurface is SphericalSurface;
			bool isTessellationSplitted = curves.Length == 1 && triangulated.Length > 0 && triangulated[0].Trimming.ContourList.Count > 1;

			return isSphere && isTessellationSplitted;
		}

		private bool TessellateAll(SizesOnCurve[] sizesOnCurves, VolumeMesher mesher, System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e, string sender, System.Text.StringBuilder debug, out Mesh[] result)
		{
			// The stopwatch times edge faceting and face tessellation separately and writes both
			// times to debug in seconds.
			System.Diagnostics.Stopwatch s = new System.Diagnostics.Stopwatch();
			s.Start();

			for (int i = 0; i < Edges.Length; i++)
			{
				Edge edge = Edges[i];
				
				// Line curves are replaced by their NURBS form before faceting.
				if (edge.Curve is Line ln)
                    edge.Curve = ln.GetNurbsForm();

                // The mesher's factory is used when a mesher is given; otherwise a CurveMesher is
                // built directly.
                CurveMesher cm = mesher != null ? mesher.CreateCurveMesher(edge.Curve, sizesOnCurves[i]) : new CurveMesher(edge.Curve, sizesOnCurves[i], null);
                Point3D[] pts = cm.FacetCurve(null, null);

                // an edge of a two-segment loop gets its midpoint to define correct shading between faces
                AddEdgeMidpoint(i, edge.Curve, ref pts);
                
                ((Entity)edge.Curve).Vertices = pts;
            }

			s.Stop();
			debug.AppendLine(string.Format(StringLookup.GetString(1159801080), s.ElapsedMilliseconds / 1000.0));

			result = null;

			// Capacity counts inner face arrays, not inner faces; the list grows as needed.
			var tiles = new List<Mesh>(Faces.Length + Inners.Length);

			s.Reset();
			s.Start();

			// regen faces
			if (!TessellateFacesWithSizes(_faces, _edges, sizesOnCurves, mesher, worker, e, sender, out Mesh[] buildFaceResult))
				return false;

			tiles.AddRange(buildFaceResult);

			//regen inner faces
			foreach (Face[] inner in this._inners)
			{
				if (!TessellateFacesWithSizes(inner, _edges, sizesOnCurves, mesher, worker, e, sender, out Mesh[] buildInnerResult))
					return false;

				tiles.AddRange(buildInnerResult);
			}
			
			s.Stop();
			debug.AppendLine(string.Format(StringLookup.GetString(1159800601), s.ElapsedMilliseconds / 1000.0));

			// Meshes are ordered as outer faces followed by each inner array in turn.
			result = tiles.ToArray();
			return true;
		}

		private void AddEdgeMidpoint(int index, ICurve curve, ref Point3D[] pts)
		{
			// only edges facetted with two points
			if (pts.Length == 2)
			{
				// Counts two-segment loops on outer faces that use this edge; faceting stops once
				// two are found.
				int isTrimming = 0;
								
				foreach (Face face in this.Faces)
				{
					foreach (Loop loop in face.Loops)
					{
						if (loop.Segments.Length == 2)
						{
							if (loop.Segments[0].CurveIndex == index || loop.Segments[1].CurveIndex == index)
							{
								isTrimming++;

								Point3D[] pts_new = new Point3D[3];
								pts_new[0] = pts[0];
								// The points become start, the curve point at half the domain, and
								// end. A second match rebuilds the same three points from the
								// first and last.
								pts_new[1] = CurveMesher.PointAt(curve, curve.Domain.ParameterAt(0.5));
								pts_new[2] = pts[pts.Length - 1];
								pts = pts_new;

								// Only one loop per face is checked once a match is found.
								break;
							}
						}
					}

					if (isTrimming == 2)
						break;
				}
			}
		}

		private void RebuildFacesParallel(List<Face> faces, double deviation)
		{
			// The worker holds the face list, owner and tolerance shared by every parallel call.
			FaceRebuildWorker worker = new FaceRebuildWorker
			{
				Faces2 = faces,
				Owner = this,
				RebuildTolerance2 = deviation
			};

            int faceCount = worker.Faces2.Count;

            // RebuildFace runs once per face index on the thread pool; Parallel.For returns only
            // after every face is done.
            System.Threading.Tasks.Parallel.For(0, faceCount, worker.RebuildFace);
		}

		/// <summary>
		/// Returns the index of the edge that passes through the given point; at a vertex, the edge leaving along the given direction.
		/// </summary>
		public int GetEdgeIndex(Point3D pointOnEdge, Vector3D direction = null)
		{
			// Edges are tried in order, and the first one within RebuildTolerance of the point
			// decides the answer.
			for (int i = 0; i < Edges.Length; i++)
			{
				Edge edge = Edges[i];
				double t;
				edge.Curve.ClosestPointTo(pointOnEdge, out t);

				if (Point3D.Distance(edge.Curve.PointAt(t), pointOnEdge) < RebuildTolerance)
				{
					Interval domain = edge.Curve.Domain;
					// The endpoint test scales the tolerance by the domain length; for a domain
					// [0, 10] and tolerance 0.01, parameters within 0.1 of an end count as that
					// end.
					bool atStart = Utility.AreEqual(t, domain.Low, domain.Length * RebuildTolerance);
					bool atEnd = Utility.AreEqual(t, domain.High, domain.Length * RebuildTolerance);

					// A point inside the edge returns at once, as does a closed edge whose single
					// vertex has one parent.
					if (!atStart && !atEnd || edge.StartPointIndex == edge.EndPointIndex && ((Vertex)Vertices[edge.StartPointIndex]).Parents.Length == 1)
						return i;

					// At a shared vertex a direction is required to choose among the edges that
					// meet there.
					if (direction == null)
						throw new VelsadexException(StringLookup.GetString(1159800634));

					int vertexIndex = atStart ? edge.StartPointIndex : edge.EndPointIndex;
					Vertex vertex = (Vertex)Vertices[vertexIndex];

					// Among the edges touching the vertex, the first whose tangent at that vertex
					// is parallel to direction is returned; if none matches, the search goes on to
					// later edges.
					for (int j = 0; j < vertex.Parents.Length; j++)
					{
						int parentIndex = vertex.Parents[j];
						Edge parent = Edges[parentIndex];

						if (parent.StartPointIndex == vertexIndex && Vector3D.AreParallel(direction, parent.Curve.StartTangent))
							return parentIndex;

						if (parent.EndPointIndex == vertexIndex && Vector3D.AreParallel(direction, parent.Curve.EndTangent))
							return parentIndex;
					}
				}
			}

			return -1;
		}

		private int GetPreferredParentFace(int edgeIndex)
		{
			// Expects the edge to have at least two parent faces and uses only the first two.
			int firstIndex = Edges[edgeIndex].Parents[0];
			Face first = Faces[firstIndex];
			int secondIndex = Edges[edgeIndex].Parents[1];
			Face second = Faces[secondIndex];

			Plane firstPlane = first.IsPlanar();
			Plane secondPlane = second.IsPlanar();

			// A non-planar face is never preferred, and two non-planar faces throw.
			if (firstPlane == null && secondPlane == null)
				throw new VelsadexException(StringLookup.GetString(1159800757));

			if (firstPlane == null)
				return secondIndex;

			if (secondPlane == null)
				return firstIndex;

			ICurve firstLoop = first.GetOrientedTrimLoops(Edges)[0];
			ICurve secondLoop = second.GetOrientedTrimLoops(Edges)[0];

			// Of two planar faces, the one whose first trim loop is shorter wins, with ties going
			// to the second. If the lengths are 40 and 30, secondIndex is returned.
			return firstLoop.Length() >= secondLoop.Length() ? secondIndex : firstIndex;
		}

		/// <summary>
		/// Returns the index of the planar face lying on the given plane, optionally containing the given point.
		/// </summary>
		public int GetPlanarFaceIndex(Plane plane, Point3D pointOnFace = null)
		{
			// The given point must lie on the plane within RebuildTolerance.
			if (pointOnFace != null && Math.Abs(plane.DistanceTo(pointOnFace)) > RebuildTolerance)
				throw new VelsadexException(StringLookup.GetString(1159800827));

			for (int i = 0; i < Faces.Length; i++)
			{
				Face face = Faces[i];
				Plane facePlane = face.IsPlanar();
				Segment3D segment;

				// Only outer faces whose own plane coincides with the given plane, within the
				// cosine tolerance, are candidates.
				if (facePlane != null && Plane.Intersection(facePlane, plane, Utility.CosineTolerance, out segment) == planeIntersectionType.Coincide)
				{
					if (pointOnFace != null)
					{
						Region region = new Region(face.GetOrientedTrimLoops(Edges), facePlane);

						// When a point is given, the face must contain it or have it on its
						// contour, within a tolerance scaled by the first contour's length.
						if (!region.IsPointInside(pointOnFace) && !region.IsPointOnContour(pointOnFace, Utility.CosineTolerance * region.contourList[0].Length()))
							continue;
					}

					return i;
				}
			}

			return -1;
		}

		internal ICurve[] GetFaceCurves(Face face)
		{
			// Edge curves are collected in loop and segment order as stored, with no orientation
			// applied, unlike GetOrientedTrimLoops.
			List<ICurve> curves = new List<ICurve>(face.Loops.Length);

			foreach (Loop loop in face.Loops)
				foreach (OrientedEdge segment in loop.Segments)
					curves.Add(Edges[segment.CurveIndex].Curve);

			return curves.ToArray();
		}

		private void RegenEdgeCurves(RegenParams data)
		{
			for (int i = 0; i < _edges.Length; i++)
			{
				Edge edge = _edges[i];

				// Lines are not regenerated; only their bounding box is updated.
				if (!(edge.Curve is Line))
					((Entity)edge.Curve).Regen(data);
				else
					((Entity)edge.Curve).UpdateBoundingBox(null);
			}
		}

		/// <summary>
		/// Converts the Brep faces to trimmed surfaces.
		/// </summary>
		public Surface[] ConvertToSurfaces(double rebuildTol = 0)
		{
			// With 0, this Brep itself is soft-rebuilt and then converted face by face.
			if (rebuildTol == 0)
			{
				Rebuild(0, true);

				List<Surface> surfaces = new List<Surface>(_faces.Length);
				CollectFaceSurfaces(_faces, surfaces);

				foreach (Face[] inner in _inners)
					CollectFaceSurfaces(inner, surfaces);

				return surfaces.ToArray();
			}

			// A nonzero tolerance leaves this Brep untouched: a clone is fully rebuilt at that
			// tolerance, then converted through the 0 path.
			Brep copy = (Brep)Clone();
			copy.Rebuild(rebuildTol, false);
			return copy.ConvertToSurfaces(0);
		}

		private void CollectFaceSurfaces(Face[] faces, List<Surface> surfaces)
		{
			for (int count = faces.Length, i = 0; i < count; i++)
			{
				Face face = faces[i];
				surfaces.AddRange(face.ConvertToSurface(this));
			}
		}

		/// <summary>
		/// Converts the Brep to a Solid.
		/// </summary>
		public Solid ConvertToSolid(double deviation = 0, double angle = 0)
		{
			// Zero deviation and angle are passed through unchanged to ConvertToMesh.
			return ConvertToMesh(deviation, angle, Mesh.natureType.RichSmooth, true).ConvertToSolid();
		}

		/// <summary>
		/// Flips the normal direction of all faces.
		/// </summary>
		public void FlipNormal()
		{
			FlipFaces(_faces);

			foreach (Face[] inner in _inners)
				FlipFaces(inner);

			// Only a None mode is raised to CompileOnly; any other mode is kept.
			if (RegenMode == regenType.None)
				RegenMode = regenType.CompileOnly;
		}

		internal void FlipFaces(Face[] faces)
		{
			foreach (Face face in faces)
				face.Flip();
		}

		private static void ReverseFaces(Face[] faces)
		{
			foreach (Face face in faces)
			{
				// NURBS faces also toggle their sense; every face then reverses its loops and
				// surfaces.
				if (face.Surface is NurbsSurf)
					face.Sense = !face.Sense;

				face.ReverseLoopsAndSurfaces();
			}
		}

		internal override bool IsRenderable()
		{
			// Only the first outer face's tessellation is checked.
			return base.IsRenderable() && Edges != null && Edges.Length != 0 && Faces != null && Faces.Length != 0 && Faces[0].Tessellation != null;
		}

		public override EntitySurrogate ConvertToSurrogate()
		{
			return new BrepSurrogate(this);
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);

			// The vertices, edges, faces, inner faces and silhouette drawing mode are stored after
			// the base entity data.
			info.AddValue(StringLookup.GetString(1159802146), _vertices);
			info.AddValue(StringLookup.GetString(1159847206), _edges);
			info.AddValue(StringLookup.GetString(1159802161), _faces);
			info.AddValue(StringLookup.GetString(1159802181), _inners);
			info.AddValue(StringLookup.GetString(1159802202), _silhouettesDrawingMode);
		}

		/// <summary>
		/// Returns true when every edge is shared by at least two faces.
		/// </summary>
		public bool IsClosed
		{
			get
			{
				// An edge with null parents or fewer than two makes the Brep open; a Brep with no
				// edges counts as closed.
				foreach (Edge edge in Edges)
				{
					if (edge.Parents == null || edge.Parents.Length < 2)
						return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Finds the point on the Brep faces closest to the given point.
		/// </summary>
		public double ClosestPointTo(Point3D P, out Point3D closest)
		{
			// The helper updates the closest point, the distance and the factor across all faces;
			// with no faces, closest stays null.
			double minDistance = double.MaxValue;
			closest = null;
			double factor = 1;

			FindClosestFacePoint(_faces, P, ref closest, ref minDistance, ref factor);

			foreach (Face[] inner in _inners)
				FindClosestFacePoint(inner, P, ref closest, ref minDistance, ref factor);

			return factor * minDistance;
		}

		/// <summary>
		/// Reconstructs the faces lying on closed surfaces by extracting from the B-Rep all info regarding their loops, then joins edges at shared vertices.
		/// </summary>
		public bool FixTopology()
		{
			// All repair work happens on a copy, so a failure leaves this Brep unchanged.
			if (!TryBuildFixedCopy(out Brep brep))
				return false;

			// A return of -1 from joining edges counts as failure.
			if (brep.JoinEdgesAtVertices(true) == -1)
				return false;

			// Only on success is the repaired topology copied into this Brep.
			SetTopology(brep.Vertices, brep.Edges, brep.Faces, brep.Inners);

            return true;
		}

        private bool TryBuildFixedCopy(out Brep result)
        {
            // The clone is soft-rebuilt so that its faces have the parametric surfaces that
            // FixFaceLoops reads.
            Brep brepRebuilt = (Brep)Clone();
            brepRebuilt.Rebuild(soft: true);

            // Lists let FixFaceLoops append new vertices, edges and faces while the loops run.
            var vertices = brepRebuilt._vertices.ToList();
            var edges = brepRebuilt._edges.ToList();
            var faces = brepRebuilt._faces.ToList();
            var inners = brepRebuilt._inners.Select(x => x.ToList()).ToArray();

            result = null;

            // The loop bound is the original face count, so faces appended during the loop are not
            // revisited.
            for (int iOuter = 0; iOuter < this._faces.Length; iOuter++)  // Outer faces
            {
                Face face = faces[iOuter];

                if (brepRebuilt.FixFaceLoops(face, vertices, edges, faces, iOuter) == false)
                    return false;
            }

            for (int iLoop = 0; iLoop < this._inners.Length; iLoop++)
            {
                for (int i = 0; i < this._inners[iLoop].Length; i++)
                {
                    // Inner faces are fixed against their own list, so extra pieces are appended
                    // to that inner set.
                    Face face = inners[iLoop][i];

                    if (brepRebuilt.FixFaceLoops(face, vertices, edges, inners[iLoop], i) == false)
                        return false;
                }
            }

            brepRebuilt._vertices = vertices.ToArray();
            brepRebuilt._edges = edges.ToArray();
            brepRebuilt._faces = faces.ToArray();
            brepRebuilt._inners = inners.Select(x => x.ToArray()).ToArray();

            // Resets edges parents.
            brepRebuilt.LinkVerticesToEdges();
            brepRebuilt.UpdateAllEdgeParents(false);

            brepRebuilt.localMin = localMin;
            brepRebuilt.localMax = localMax;

            result = brepRebuilt;

            return true;
        }

        private bool FixFaceLoops(Face face, List<Point3D> vertices, List<Brep.Edge> edges, List<Face> faces, int iMain)
        {
            // Planar faces and tabulated faces with an open directrix are left as they are.
            if (face.Surface.GetType() == typeof(devDept.Geometry.PlanarSurf) ||
                (face.Surface as devDept.Geometry.TabulatedSurf) != null && !((face.Surface as devDept.Geometry.TabulatedSurf).Directrix.IsClosed))
                return true;

            // A face on a closed surface with no parametric data cannot be fixed.
            if (face.IsParametricEmpty())
                return false;

            // calculates rough tolerance from face loops control points bounding box
            face.GetLoopsControlBoundingBox(edges, out var min, out var max);
            var size = new Size3D(min, max);

            // The precision is the loop control box diagonal times the relative float tolerance,
            // used for all point comparisons below.
            double precision = size.Diagonal * Utility.FloatPrecisionRelativeTolerance;

            for (int iSur = 0; iSur < face.Parametric.Length; iSur++) // all tessellation surfaces
            {
                Surface srf = face.Parametric[iSur];

                // Check whether or not the parametric surface is closed along U or V
                if (!srf.IsClosedU && !srf.IsClosedV)
                    return true;

                // These hold indices into edges of the seam edges built for this piece; they
                // persist across all of its contours.
                int startPointIndex = -1;
                int endPointIndex = -1;
                TrimCurve firstEdge = null;
                TrimCurve firstEdgeVertical = null;
                Region trimming = srf.Trimming;
                Brep.Loop[] newLoops = new Brep.Loop[trimming.ContourList.Count];

                int indexLoop = 0;
                int indexSegment = 0;

                for (int iRegion = 0; iRegion < trimming.ContourList.Count; iRegion++) // For each trim contour of each tessellation surface
                {
                    ICurve[] indCurves = trimming.ContourList[iRegion].GetIndividualCurves();
                    List<Brep.OrientedEdge> curCurves = new List<Brep.OrientedEdge>();

                    // The sense of the face loop currently matched gives this contour's sense.
                    bool loopSense = face.Loops[indexLoop].Sense;

                    for (int i = 0; i < indCurves.Length; i++) // For each curve
                    {
                        TrimCurve cur = (TrimCurve)indCurves[i];

                        // A trim curve with no edge and a length above precision is a seam;
                        // shorter ones are dropped.
                        if (cur.EdgeIndex == -1 && cur.Edge.Length() > precision)
                        {
                            if (startPointIndex == -1)
                            {
                                // The first seam builds a new edge and becomes the reference for
                                // matching later seams.
                                startPointIndex = BuildTrimEdge(vertices, edges, indCurves, i, precision);
                                firstEdge = cur;
                            }

                            bool areSPstart = Point3D.Distance(cur.Edge.StartPoint, edges[startPointIndex].Curve.StartPoint) < precision;
                            bool areSPend = Point3D.Distance(cur.Edge.StartPoint, edges[startPointIndex].Curve.EndPoint) < precision;
                            // A seam starting at either end of the first seam edge with a parallel
                            // tangent reuses that edge.
                            if ((areSPstart || areSPend) && Vector3D.AreParallel(cur.StartTangent, firstEdge.StartTangent))
                            {
                                // Orientation is forward when the seam runs the same way as the
                                // first seam and the loop sense is true, or both differ.
                                bool areSameSenseAsFirst = areSPstart && Vector3D.AreCoincident(cur.StartTangent, firstEdge.StartTangent);
                                cur.EdgeIndex = startPointIndex;
                                curCurves.Add(new Brep.OrientedEdge(startPointIndex, areSameSenseAsFirst == loopSense));
                            }
                            else
                            {
                                // Any other seam shares a second built edge.
                                if (endPointIndex == -1)
                                {
                                    endPointIndex = BuildTrimEdge(vertices, edges, indCurves, i, precision);
                                    firstEdgeVertical = cur;
                                }

                                bool areEPStart = Point3D.Distance(cur.Edge.StartPoint, vertices[edges[endPointIndex].StartPointIndex]) < precision && Vector3D.AreCoincident(cur.StartTangent, firstEdgeVertical.StartTangent);
                                cur.EdgeIndex = endPointIndex;
                                curCurves.Add(new Brep.OrientedEdge(endPointIndex, areEPStart == loopSense));
                            }
                        }
                        else if (cur.EdgeIndex != -1)
                        {
                            #region Build loops
                            bool found = false;
                            int jLoop;
                            int jSeg;

                            // The search starts at the last matched loop and segment and wraps
                            // round once.
                            for (jLoop = indexLoop; jLoop < face.Loops.Length; jLoop++)
                            {
                                for (jSeg = indexSegment; jSeg < face.Loops[jLoop].Segments.Length; jSeg++)
                                {
                                    if (face.Loops[jLoop].Segments[jSeg].CurveIndex == cur.EdgeIndex)
                                    {
                                        curCurves.Add(face.Loops[jLoop].Segments[jSeg]);
                                        // The matched edge is replaced by a clone of this Brep's
                                        // edge with parents cleared; parents are rebuilt later.
                                        edges[face.Loops[jLoop].Segments[jSeg].CurveIndex] = (Brep.Edge)_edges[face.Loops[jLoop].Segments[jSeg].CurveIndex].Clone();
                                        edges[face.Loops[jLoop].Segments[jSeg].CurveIndex].Parents = null;
                                        indexSegment = jSeg % face.Loops[jLoop].Segments.Length;
                                        found = true;
                                        break;
                                    }

                                    if (jSeg + 1 >= face.Loops[jLoop].Segments.Length && indexSegment != 0)
                                    {
                                        indexSegment = 0;
                                        jSeg = -1;
                                    }
                                }

                                if (found)
                                {
                                    indexLoop = jLoop;
                                    break;
                                }
                                else
                                {
                                    if (jLoop + 1 >= face.Loops.Length && indexLoop != 0)
                                    {
                                        indexLoop = 0;
                                        jLoop = -1;
                                    }
                                    else if (jLoop + 1 >= face.Loops.Length)
                                        return false;
                                }
                            }
                            #endregion
                        }
                    }

                    // A contour processed without any seam edge built ends the method with
                    // success.
                    if (startPointIndex == -1)
                        return true;

                    // Segments are reversed for a loop with false sense, so their order follows
                    // the loop direction.
                    if (!loopSense)
                        curCurves.Reverse();

                    newLoops[iRegion] = new Brep.Loop(curCurves.ToArray(), loopSense);
                }

                // Each parametric piece becomes its own face with the rebuilt loops: the first
                // replaces the original at iMain, and the rest are appended.
                Brep.Face newFace = (Brep.Face)face.Clone();
                newFace.Loops = newLoops;
                newFace.SetParametric(new Surface[] { (Surface)srf.Clone() });
                newFace.needRebuild = face.needRebuild;

                if (iSur == 0)
                    faces[iMain] = newFace;
                else
                    faces.Add(newFace);
            }

            return true;
        }
    }
}
