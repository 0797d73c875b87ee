using System;
using System.Linq;
using System.Text;
using devDept.Graphics;
using devDept.Geometry;
using System.Collections.Generic;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Represents a <see cref="ISelectableSubItems">selectable</see> <see href="https://en.wikipedia.org/wiki/Boundary_representation">B-rep</see> object.
	/// </summary>
	/// <example>
	/// <code language="cs">
	/// <![CDATA[
	/// // Regen mode complete remesh of an initially low quality brep
	/// RegenParams brepRegenParams = new RegenParams();
	/// brepRegenParams.Document = design1;
	/// brepRegenParams.Deviation = 1;
	/// brepRegenParams.Angle = 30 * Math.PI / 180;
	/// brep.Regen(brepRegenParams);
	/// ]]>
	/// </code>
	/// <code language="vbnet">
	/// <![CDATA[
	/// 'Regen mode complete remesh of an initially low quality brep
	/// Dim brepRegenParams As New RegenParams()
	/// brepRegenParams.Document = design1
	/// brepRegenParams.Deviation = 1
	/// brepRegenParams.Angle = 30 * System.Math.PI / 180
	/// brep.Regen(brepRegenParams)
	/// ]]>
	/// </code>
	/// </example>
	public partial class Brep : Entity, IFace, System.ICloneable, ISelectableSubItems, IFaceSelectable
	{
		/// <summary>
		/// Checks the validity of the input entity object with the current settings.
		/// </summary>
		/// <param name="log">A StringBuilder to log info.</param>
		/// <returns>A value indicating whether the input entity object is valid or not.</returns>
		public override bool IsValid(StringBuilder log = null)
		{
			// Validation runs in the fixed order vertices, edges, faces, and stops at the first
			// failure. Vertex checks index into edgeItems before edgeItems is null-checked, so a
			// null edge array makes every vertex parent reference fail the range test here.
			if (_vertices == null)
			{
                log?.AppendLine(StringResources.GetString(923177974));
                return false;
			}

			if (_vertices.Length == 0)
			{
                log?.AppendLine(StringResources.GetString(923177946));
                return false;
			}

			for (int i = 0; i < _vertices.Length; i++)
			{
				Vertex v = (Vertex)_vertices[i];
				if (v == null)
				{
					if (log != null)
						log.AppendLine($"Brep vertex #{i} is null.");

					return false;
				}
				if (v.Parents == null)
				{
					if (log != null)
						log.AppendLine($"Brep vertex #{i} Parents field is null.");

					return false;
				}
				if (v.Parents.Length == 0)
				{
					if (log != null)
						log.AppendLine($"Brep vertex #{i} Parents array is empty.");

					return false;
				}

				for (int j = 0; j < v.Parents.Length; j++)
				{
					// With edgeItems null, the lifted comparison is false, so only the negative
					// test can reject the index. The null-conditional read below then yields null
					// and the vertex is rejected there.
					if (v.Parents[j] < 0 || v.Parents[j] >= edgeItems?.Length)
					{
						if (log != null)
							log.AppendLine($"Invalid arc reference v.Parents[j]: {v.Parents[j]}, j:{j}, at vertex index {i}.");

						return false;
					}

					Edge e = edgeItems?[v.Parents[j]];
					// Each edge listed as a parent of vertex i must start or end at i. This makes
					// vertex-to-edge links two-way consistent.
					if (e == null || e.StartPointIndex != i && e.EndPointIndex != i)
					{
						if (log != null)
							log.AppendLine($"Vertex was not found in vertex i {i}, e.Parents[j] {v.Parents[j]}, e.StartPointIndex {e?.StartPointIndex}, e.EndPointIndex {e?.EndPointIndex}.");

						return false;
					}
				}
			}

			if (edgeItems == null)
			{
                log?.AppendLine(StringResources.GetString(923177657));
                return false;
			}

			if (edgeItems.Length == 0)
			{
                log?.AppendLine(StringResources.GetString(923177630));
                return false;
			}

			for (int i = 0; i < edgeItems.Length; i++)
			{
				Edge e = edgeItems[i];
				if (e == null)
				{
					if (log != null)
						log.AppendLine($"Brep edge #{i} is null.");

					return false;
				}

				if (e.Parents == null)
				{
					if (log != null)
						log.AppendLine($"Edge #{i} Parents array is null.");

					return false;
				}
				if (e.Parents.Length == 0)
				{
					if (log != null)
						log.AppendLine($"Edge #{i} Parents array is empty.");

					return false;
				}
				// An edge may border at most two faces. One parent means a boundary edge and two
				// mean a shared edge, matching AssignEdgeOwnershipForFaces.
				if (e.Parents.Length > 2)
				{
					if (log != null)
						log.AppendLine($"Edge #{i} has {e.Parents.Length} parents while the maximum allowed is 2.");

					return false;
				}

				for (int j = 0; j < e.Parents.Length; j++)
				{
					// Slot 0 holds the outer shell and slot k+1 holds inner shell k. The parent
					// face index is relative to a single shell, so the edge passes if any shell's
					// face at that index uses it.
					bool[] tempIsValid = new bool[1 + inners.Length];

					tempIsValid[0] = EdgeUsedByFace(i, j, edgeItems, faceArray);

					for (int k = 0; k < inners.Length; k++)
					{
						Face[] innerShell = inners[k];
						tempIsValid[k + 1] = EdgeUsedByFace(i, j, edgeItems, innerShell);
					}

					//If I don't have any 'true' in the boolean array then it's false
					if (tempIsValid.All(delegate (bool consistent) { return consistent == false; }))
					{
						if (log != null)
							log.AppendLine($"Brep edge #{i} at position #{e.Parents[j]} has no consistent parents.");

						return false;
					}
				}
			}

			if (faceArray == null)
			{
                log?.AppendLine(StringResources.GetString(923177381));
                return false;
			}

			if (faceArray.Length == 0)
			{
                log?.AppendLine(StringResources.GetString(923177354));
                return false;
			}

			for (int i = 0; i < faceArray.Length; i++)
			{
				Face f = faceArray[i];

				if (f == null)
				{
					if (log != null)
						log.AppendLine($"Brep face #{i} is null.");

					return false;
				}

				for (int j = 0; j < f.Loops.Length; j++)
				{
					Loop l = f.Loops[j];
					if (l == null)
					{
						if (log != null)
							log.AppendLine($"Brep face loop #{j}, face #{i} is null.");

						return false;
					}

					for (int k = 0; k < l.Segments.Length; k++)
					{
						OrientedEdge orientedEdge = l.Segments[k];

						// Check valid edge indices
						if (orientedEdge.CurveIndex < 0 || orientedEdge.CurveIndex >= edgeItems?.Length)
						{
							if (log != null)
								log.AppendLine($"Invalid edge orientedEdge.curveIndex {orientedEdge.CurveIndex} in brep segment #{k}, loop #{j}, face #{i}.");

							// Bad segments are logged and skipped rather than rejected. Only the
							// endpoint mismatch checks below make a face invalid.
							continue;
						}

						Point3D start = orientedEdge.GetStartVertex(_vertices, edgeItems);
						if (start == null)
						{
							if (log != null)
								log.AppendLine($"No start vertex in brep face loop #{k}, face #{j} segment #{i}.");

							continue;
						}

						Point3D end = orientedEdge.GetEndVertex(_vertices, edgeItems);
						if (end == null)
						{
							if (log != null)
								log.AppendLine($"No end vertex in brep face loop #{k}, face #{j}, segment #{i}.");

							continue;
						}

						ICurve curve = orientedEdge.GetOrientedCurve(edgeItems);

						if (curve == null)
						{
							if (log != null)
								log.AppendLine($"No curve in brep segment #{k}, loop #{j}, face #{i}.");

							continue;
						}

						// The bounding box does not depend on the segment, so it comes out the
						// same on every pass.
						Utility.ComputeBoundingBox(_vertices, out Point3D min, out Point3D max);
						Size3D bboxSize = new Size3D(min, max);

						// The tolerance is relative to the model size. For a bounding box diagonal
						// of 100, the allowed endpoint gap is 100 times alsm.
						double tolerance = bboxSize.Diagonal * Utility.alsm;

						// Data integrity check
						if (start != null && start.DistanceTo(curve.StartPoint) > tolerance)
						{
							if (log != null)
								log.AppendLine($"Inconsistent curve start point with vertex in brep segment #{k}, loop #{j}, face #{i} vertex: {start}.");

							return false;
						}

						// Data integrity check
						if (end != null && end.DistanceTo(curve.EndPoint) > tolerance)
						{
							if (log != null)
								log.AppendLine($"Inconsistent curve end point with vertex in brep segment #{k}, loop #{j}, face #{i} vertex: {end}.");

							return false;
						}
					}
				}

				// Every loop segment of a trimmed face with surfaces in Parametric must match a
				// trim curve in one of those surfaces. An untrimmed face or a null Parametric
				// skips this check.
				if (f.Parametric != null && !f.isUntrimmed)
				{
					if (f.Parametric.Length == 0)
					{
						if (log != null)
							log.AppendLine($"Brep trimmed face #{i} has a Parametric array but it's empty. To enable regeneration it must set to null or contain at least one surface.");

						return false;
					}

					foreach (Loop l in f.Loops)
					{
						// Parametric trim loop curve check
						Span<OrientedEdge> loopSegments = l.Segments;

						for (int s = 0; s < loopSegments.Length; s++)
						{
							CurveIndexMatcher edgeInfo = new CurveIndexMatcher();
							edgeInfo.SegmentEdge = loopSegments[s];
							bool trimmed = false;

							foreach (Surface surface in f.Parametric)
							{
								// Surface validity is rechecked for every segment. The first
								// invalid surface rejects the whole brep.
								if (!surface.IsValid(log))
								{
									if (log != null)
										log.AppendLine($"Brep trimmed face #{i} has a parametric surface that is invalid.");

									return false;
								}

								foreach (ICurve trimCurve in surface.Trimming.ContourList)
								{
									ICurve[] lowLevelCurves = trimCurve.GetIndividualCurves();

									if (lowLevelCurves.Any(edgeInfo.MatchesCurve))
									{
										trimmed = true;
									}

									if (trimmed)
										break;
								}

								if (trimmed)
									break;
							}

							if (!trimmed)
							{
								if (log != null)
									log.AppendLine($"Brep edge #{edgeInfo.SegmentEdge.CurveIndex} doesn't have a corresponding trim inside the Parametric surface for face {i}.");

								return false;
							}
						}
					}
				}
			}


			// The base entity checks run only after all topology checks pass.
			return base.IsValid(log);
		}

		/// <summary>
		/// Returns true when the face at edge.Parents[parentIndex] has a loop segment referencing
		/// edgeIndex. A null faces array, or an out-of-range parent index, returns false.
		/// </summary>
		private static bool EdgeUsedByFace(int edgeIndex, int parentIndex, Edge[] edges, Face[] faces)
		{
			Edge edge = edges[edgeIndex];

			if (faces != null)
			{
				if (edge.Parents[parentIndex] < 0 || edge.Parents[parentIndex] >= faces.Length)
				{
					return false;
				}
			}

			Face currface = faces?[edge.Parents[parentIndex]];

			bool found = false;
			for (int m = 0; m < currface?.Loops.Length; m++)
			{
				// Any stops at the first match because found stays true from then on. The break
				// then ends the loop scan.
				if (currface.Loops[m].Segments.Any(delegate (OrientedEdge segment)
				{
					if (segment.CurveIndex == edgeIndex)
					{
						found = true;
					}
					return found;
				}))
				{ break; }
			}

			if (found == false)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Drops vertices with null Parents and renumbers edge endpoints to match. For example, if
		/// vertex 1 of 0..3 has no parents, the old indices 0, 2, 3 become 0, 1, 2. An edge
		/// pointing to a dropped vertex would get -1.
		/// </summary>
		internal void CompactVertices()
		{
			List<Vertex> usedVertices = new List<Vertex>();
			// Array to keep the connectivity
			int[] newIndices = new int[_vertices.Length];

			for (int i = 0; i < _vertices.Length; i++)
			{
				Vertex v = (Vertex)_vertices[i];

				if (v.Parents != null)
				{
					newIndices[i] = usedVertices.Count;
					usedVertices.Add(v);
				}
				else
				{
					newIndices[i] = -1;
				}
			}

			// Edge indices are remapped before _vertices is replaced, so newIndices is still keyed
			// by the old positions.
			foreach (Edge edge in edgeItems)
			{
				edge.StartPointIndex = newIndices[edge.StartPointIndex];
				edge.EndPointIndex = newIndices[edge.EndPointIndex];
			}

			_vertices = usedVertices.ToArray();
		}

		/// <summary>
		/// The outer faces get shell index 0 and inner shell k gets k+1. This is the same numbering
		/// IsValid uses for tempIsValid.
		/// </summary>
		void AssignEdgeOwnership()
		{
			if (edgeItems != null)
			{
				foreach (Edge edge in edgeItems)
				{
					if (edge != null)
						edge.Parents = null;
				}
			}

			AssignEdgeOwnershipForFaces(0, faceArray);

			// Inner shells
			for (int k = 0; k < inners.Length; k++)
			{
				Face[] innerShell = inners[k];
				AssignEdgeOwnershipForFaces(k + 1, innerShell);
			}
		}

		void AssignEdgeOwnershipForFaces(int shellIndex, Face[] faces)
		{
			if (faces == null)
				return;

			int faceCount = faces.Length;
			for (int i = 0; i < faceCount; i++)
			{
				Face loopFace = faces[i];

				// Null faces are skipped, so their loops are never read.
				if (loopFace == null)
					continue;

				for (int l = 0; l < loopFace.Loops.Length; l++)
				{
					Loop loop = loopFace.Loops[l];

					for (int j = 0; j < loop.Segments.Length; j++)
					{
						OrientedEdge orientedEdge = loop.Segments[j];
						Edge e = Edges[orientedEdge.CurveIndex];
						e.ShellIndex = shellIndex;

						// A third face using an edge already owned by two faces is not recorded,
						// which keeps the at-most-two-parents rule. The stored face index is
						// relative to its own shell.
						if (e.Parents == null)
						{
							// Brep edge is unused
							e.Parents = new int[] { i };
						}
						else if (e.Parents.Length == 1)
						{
							// Brep edge belongs to only one brep face. This is a boundary curve edge.
							Array.Resize(ref e.Parents, 2);
							e.Parents[1] = i;
						}
					}
				}
			}
		}

		void RebuildVertexParents()
		{
			// This only adds links and never removes them. Stale edge indices already in a
			// vertex's Parents stay until those arrays are cleared.
			for (int i = 0; i < edgeItems.Length; i++)
			{
				Edge edge = edgeItems[i];
				if (edge != null)
				{
					// Setting the edge index of the curve
					edge.Curve.EdgeIndex = i;

					// Setting the parents
					if (edge.StartPointIndex < Vertices.Length)
					{
						Vertex startVert = (Vertex)Vertices[edge.StartPointIndex];

						// Getting the vertex parents
						int[] parents = startVert.Parents;

						// Allocating space
						if (parents == null)
						{
							startVert.Parents = new int[] { i };
						}
						else
						{
							// The Contains test keeps duplicates out of Parents. This matters for
							// a closed edge whose start and end are the same vertex.
							if (!parents.Contains(i))
							{
								int oldLength = parents.Length;
								Array.Resize(ref startVert.Parents, oldLength + 1);
								// Assigning the value
								startVert.Parents[oldLength] = i;
							}
						}
					}

					if (edge.EndPointIndex < Vertices.Length)
					{
						Vertex endVert = (Vertex)Vertices[edge.EndPointIndex];

						// Getting the vertex parents
						int[] parents = endVert.Parents;

						// Allocating space
						if (parents == null)
						{
							endVert.Parents = new int[] { i };
						}
						else
						{
							if (!parents.Contains(i))
							{
								int oldLength = parents.Length;
								Array.Resize(ref endVert.Parents, oldLength + 1);
								// Assigning the value
								endVert.Parents[oldLength] = i;
							}
						}
					}


				}
			}
		}

		/// <summary>
		/// Searches for the edge connecting the vertices with indices specified by input parameters firstIndex and secondIndex.
		/// </summary>
		/// <param name="firstIndex">Index of the first vertex.</param>
		/// <param name="secondIndex">Index of the second vertex.</param>
		/// <returns>A new array of int containing the indices found.</returns>
		public int[] FindEdge(int firstIndex, int secondIndex)
		{
			// Returns every edge between the two vertices in either direction. The result is empty
			// when none exist and can hold several when edges are parallel.
			List<int> edgeList = new List<int>();

			// find the edge connecting secondindex to firstindex
			for (int i = 0; i < edgeItems.Length; i++)
			{
				if ((edgeItems[i].StartPointIndex == firstIndex && edgeItems[i].EndPointIndex == secondIndex) ||
					(edgeItems[i].StartPointIndex == secondIndex && edgeItems[i].EndPointIndex == firstIndex))
				{
					edgeList.Add(i);
				}
			}

			return edgeList.ToArray();
		}

		/// <summary>
		/// Calculates as many points as needed to define the bounding box of this entity. Useful at 'design time'.
		/// </summary>
		/// <returns>an array of Point3D.</returns>
		public override Point3D[] EstimateBoundingBox(BlockKeyedCollection blocks, LayerKeyedCollection layers)
		{
			// Only a brep waiting for a full regen estimates its box from the edge curves.
			// Otherwise the cached box is used.
			if (RegenMode != regenType.RegenAndCompile)
				return new Point3D[] { BoxMin, BoxMax };

			List<Point3D> ptlist = new List<Point3D>(Edges.Length);
			foreach (Edge edge in Edges)
			{
				ptlist.AddRange(((Entity)edge.Curve).EstimateBoundingBox(blocks, layers));
			}

			return ptlist.ToArray();
		}

		/// <summary>
		/// Transforms the entity sent as input parameter using the transformation matrix passed through the first argument.
		/// </summary>
		/// <param name="xform">Transformation matrix.</param>
		public override void TransformBy(Transformation xform)
		{
			// Uneven scaling would distort analytic surfaces such as cylinders and spheres. So
			// faces are converted to NURBS before transforming.
			if (xform.IsScaleFactorUniform() == false)
			{
				TransformFacesNonUniform(faceArray, xform);

				foreach (Face[] innerShell in inners) TransformFacesNonUniform(innerShell, xform);
			}
			else
			{
				TransformFacesUniform(faceArray, xform, RegenMode != regenType.RegenAndCompile);

				foreach (Face[] innerShell in inners) TransformFacesUniform(innerShell, xform, RegenMode != regenType.RegenAndCompile);
			}

			// A uniform scale keeps curve types, so every edge curve is transformed in place. The
			// convex hull mesh is moved only in that case.
			var edgesAreNotCurves = xform.IsScaleFactorUniform();
			if (edgesAreNotCurves == false)
			{
				// Transform them in nurbs
				for (int i = 0; i < Edges.Length; i++)
				{
					ICurve curve = Edges[i].Curve;

					// Lines stay lines under any affine transform. All other curves are converted
					// to NURBS form first, keeping EntityData only when it is cloneable.
					if (curve is Line == false)
					{
						Curve c = curve.GetNurbsForm();
						if (((Entity)curve).EntityData is System.ICloneable)
							c.EntityData = ((Entity)curve).EntityData;

						c.TransformBy(xform);

						Edges[i].Curve = c;
					}
					else
						((Entity)curve).TransformBy(xform);
				}
			}
			else
			{
				foreach (Edge edge in Edges)
					((Entity)edge.Curve).TransformBy(xform);
			}

			// A mirror reverses orientation, so face senses are flipped to keep normals pointing
			// outward.
			if (xform.HasReflection)
			{
				FlipNurbsSenses(faceArray);

				foreach (Face[] innerShell in inners) FlipNurbsSenses(innerShell);
			}

			if (edgesAreNotCurves == true && convexHullMesh != null)
				convexHullMesh.TransformBy(xform);

			base.TransformBy(xform);
		}

		private protected override void ApplyTransformInternal(Transformation xform, bool UsingCustomHatch)
		{
			TransformAllVertices(xform);
		}

		/// <summary>
		/// Cached boolean planes no longer apply after the transform, so they are cleared. The trim
		/// curves are used to build the untrimmed surface before it is converted to NURBS.
		/// </summary>
		private void TransformFacesNonUniform(Face[] faces, Transformation xform)
		{
			foreach (Face f in faces)
			{
				f.BooleanPlane = null;
				f.HasBooleanPlane = false;

				if (f.Surface != null)
				{
					var analitic = f.Surface;
					// Only an exact NurbsSurf type is transformed directly. Any subclass is also
					// converted.
					if (analitic.GetType() != typeof(NurbsSurf))
					{
						ICurve[] trimCurves = GetFaceEdgeCurves(f);
						var analSurf = analitic.GetUntrimmed(trimCurves, true, out _);
						var nurbsSurface = analSurf.GetGeneric();
						NurbsSurf nurbsRes = new NurbsSurf(nurbsSurface.DegreeU, nurbsSurface.KnotVectorU, nurbsSurface.DegreeV, nurbsSurface.KnotVectorV, nurbsSurface.ControlPoints, 0);
						nurbsRes.TransformBy(xform);

						f.Surface = nurbsRes;
					}
					else
						analitic.TransformBy(xform);
				}
			}
		}

		private void TransformFacesUniform(Face[] faces, Transformation xform, bool fullTessellation)
		{
			foreach (Face loopFace in faces)
			{
				loopFace.Surface.TransformBy(xform);
				loopFace.BooleanPlane = null;
				loopFace.HasBooleanPlane = false;
				if (loopFace.Parametric != null)
				{
					foreach (var surface in loopFace.Parametric)
						surface.TransformBy(xform);
				}

				// An existing tessellation is moved along with the geometry only when a full regen
				// will not rebuild it.
				if (fullTessellation)
				{
					loopFace.Tessellation.TransformBy(xform);
				}
			}
		}

		/// <summary>
		/// Rebuilds the entity geometry.<br />
		/// For instance if the <see cref="RebuildTolerance">rebuildTolerance</see> property is 0.001 and we adjusted the brep by .1 in y coordinates the rebuild will 'normalize' the brep coordinates by globally applying a value of 0.001 to coordinates.
		/// If tol is 0.0 the Rebuild method will take the already existing value.
		/// </summary>
		/// <param name="tol">Tolerance to be applied to coordinates. Default 0.0.</param>
		/// <param name="soft">Default value is false. When true, only the faces with an empty parametric definition or untrimmed are processed.</param>
		public void Rebuild(double tol = 0, bool soft = false)
		{
			// When tol is 0, the current merge tolerance is used. Any other value updates
			// RebuildTolerance before edges are regenerated.
			if (tol == 0)
			{
				tol = mergeTolerance;
			}
			else if (mergeTolerance != tol) RebuildTolerance = tol;

			List<Face> toBeChecked = new List<Face>(faceArray.Length);

			// In soft mode, only faces with an empty parametric definition or an untrimmed face
			// are regenerated. Otherwise every face is, nulls included.
			if (soft)
			{
				foreach (Face f in faceArray)
				{
					if (f != null)
						if (f.IsParametricEmpty() || f.isUntrimmed)
							toBeChecked.Add(f);
				}

				foreach (Face[] faces in inners)
				{
					foreach (Face f in faces)
					{
						if (f != null)
							if (f.IsParametricEmpty() || f.isUntrimmed)
								toBeChecked.Add(f);
					}
				}
			}
			else
			{
				toBeChecked.AddRange(faceArray);
				foreach (Face[] faces in inners)
					toBeChecked.AddRange(faces);
			}

			if (toBeChecked.Count > 0)
			{
				RegenerateEdgesParallel(toBeChecked, tol);
			}
		}

		/// <summary>
		/// Performs regeneration operations needed to generate the triangles of this entity. Called by Model before New entities are going to be utilized.
		/// </summary>
		/// <param name="data">The data.</param>
		public override void Regen(RegenParams data)
		{
			// RegenAndCompile is in effect during edge and face regeneration, and then is lowered
			// to CompileOnly. This way a later EstimateBoundingBox or TransformBy sees the
			// regenerated state.
			RegenMode = regenType.RegenAndCompile;
			RegenEdges(data);

			TessellateFaces(faceArray, data.Deviation, data.Angle);

			foreach (Face[] faces in inners) TessellateFaces(faces, data.Deviation, data.Angle);

			// set selection info dirty. Will be recreated in RegenForSelection
			FacesSelectionInfo.Clear();
			InnerFacesSelectionInfo.Clear();
			EdgesSelectionInfo.Clear();
			VerticesSelectionInfo.Clear();

			// To properly use selection it must also update the box min and max
			UpdateBoundingBox(new TraversalParams(new Identity(), data.Document?.Blocks));

			RegenMode = regenType.CompileOnly;
		}

		void TessellateFaces(Face[] innerShell, double deviation, double angle)
		{
			int length = innerShell.Length;
			for (int i = 0; i < length; i++)
			{
				Face face = innerShell[i];

				ICurve[] trimCurves = face.GetOrientedTrimLoops(edgeItems, true);

				// A face with no trim curves gets an empty mesh instead of a null one.
				if (trimCurves.Length == 0)
				{
					// An untrimmed face can have no trim curves
					face.Tessellation = new FastMesh(new float[0], new int[0], new float[0], false);
					continue;
				}

				Surface untrimmedSurface = face.Surface.GetUntrimmed(trimCurves, face.Sense, out Surface trimmedSurface);

				if (face.Tessellation != null)
					RecursiveClearEntityReferences(new Entity[] { face.Tessellation });

				Surface[] tessSurfs = Surface.aevq(untrimmedSurface, trimCurves, deviation, angle, null, null);
				// When NeedsSphereSplit reports a problem, tessellation is redone on the trimmed
				// surface.
				if (tessSurfs != null && tessSurfs.Length > 0 && NeedsSphereSplit(tessSurfs, untrimmedSurface, trimCurves))
				{
					tessSurfs = Surface.aevq(trimmedSurface, trimCurves, deviation, angle, null, null);
				}

				if (tessSurfs == null || tessSurfs.Length == 0)
				{
					face.Tessellation = new FastMesh(new float[0], new int[0], new float[0], false);
					continue;
				}

				// Merge all tessellations in one
				Mesh m = null;
				double textureScaleU = 1;
				double textureScaleV = 1;

				foreach (Surface s in tessSurfs)
				{
					s.aexr(deviation, angle, null, 0, null);
					// The texture scale comes from the last surface in the loop. For a face split
					// into several surfaces, the earlier scales are overwritten.
					Surface.Reparametrize(s, out Interval domainU, out Interval domainV, out _);
					textureScaleU = domainU.Length;
					textureScaleV = domainV.Length;

					if (m == null)
						m = new Mesh(s.Vertices, s.Triangles);
					else
						m.MergeWith(new Mesh(s.Vertices, s.Triangles), false, false);
				}

				face.TextureScaleU = (float)textureScaleU;
				face.TextureScaleV = (float)textureScaleV;
				face.Tessellation = m.ConvertToFastMesh(true, false);
			}
		}

	}
}
