/*
 * Splits a mesh with a plane and draws it. SubdivideBy cuts every triangle crossed by the plane,
 * adding vertices at the crossing points and keeping the shared-edge lists consistent. SplitBy
 * runs SubdivideBy on a clone, then sorts each triangle into one of two meshes by which side of
 * the plane its centroid lies on, and can split each part further into disjoint pieces.
 * CreateReindexedMesh turns a triangle subset into a compact mesh. The graphics methods compile
 * drawData, drawEdgesData and drawSelectedData from the mesh nature. Draw, Render and
 * DrawHiddenLines then pick which buffer to draw and wrap the draw in color-material or shader
 * state changes that they undo afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	///  Geometric entity composed of quad or triangular planar faces which is often faster to operate because it is simpler than Solids.
	/// </summary>	
	public partial class Mesh : Entity, IFace, IFaceSelectable, IMeshSource
	{
		#region Methods

		/// <summary>
		/// Builds a new mesh from the given triangles, keeping only the vertices and texture coordinates they use.
		/// </summary>
		/// <param name="triangles">Triangles of this mesh to copy</param>
		private Mesh CreateReindexedMesh(List<IndexTriangle> triangles)
		{
			// Vertices and texture coordinates get new indices in the order the given triangles
			// first use them. A -1 in a map means the old index has no new one yet.
			int verticesCount = Vertices.Length;
			List<IndexTriangle> newTriangles = new List<IndexTriangle>(Triangles.Length / 2);
			List<Point3D> newVertices = new List<Point3D>(verticesCount / 2);
			int[] vertexMap = new int[verticesCount];

			for (int i = 0; i < vertexMap.Length; i++)
			{
				vertexMap[i] = -1;
			}

			// Texture indices are remapped only for the two rich natures, and only when texture
			// coordinates exist. Otherwise the triangles are rebuilt from vertex indices alone.
			bool isRich = (_meshNature == natureType.RichPlain || _meshNature == natureType.RichSmooth) && TextureCoords != null;

			int texCount = 0;
			List<PointF> newTexCoords = new List<PointF>();
			int[] texMap = new int[0];

			if (isRich)
			{
				int texCoordsCount = TextureCoords.Length;
				newTexCoords = new List<PointF>(texCoordsCount / 2);
				texMap = new int[texCoordsCount];
				for (int i = 0; i < texMap.Length; i++)
				{
					texMap[i] = -1;
				}
			}

			int vertexCount = 0;

			foreach (IndexTriangle tri in triangles)
			{
				// For example, triangles (4,7,2) and (7,9,4) map 4→0, 7→1, 2→2 and 9→3, so the
				// second triangle becomes (1,3,0) and the new mesh holds four vertices.
				int[] vertexIndices = { tri.V1, tri.V2, tri.V3 };

				for (int j = 0; j < 3; j++)
				{
					int index = vertexIndices[j];
					if (vertexMap[index] == -1)
					{
						vertexMap[index] = vertexCount;
						newVertices.Add((Point3D)Vertices[index].Clone());
						vertexCount++;
					}
					vertexIndices[j] = vertexMap[index];
				}

				if (isRich)
				{
					int[] texIndices = new int[3];

					// The triangle is cast to the rich type matching the nature, so for rich
					// natures the mesh's triangles must be RichTriangle or RichSmoothTriangle.
					if (_meshNature == natureType.RichPlain)
					{
						RichTriangle richTri = (RichTriangle)tri;
						texIndices[0] = richTri.T1;
						texIndices[1] = richTri.T2;
						texIndices[2] = richTri.T3;
					}
					else
					{
						RichSmoothTriangle richSmoothTri = (RichSmoothTriangle)tri;
						texIndices[0] = richSmoothTri.T1;
						texIndices[1] = richSmoothTri.T2;
						texIndices[2] = richSmoothTri.T3;
					}

					for (int j = 0; j < 3; j++)
					{
						int index = texIndices[j];
						if (texMap[index] == -1)
						{
							texMap[index] = texCount;
							newTexCoords.Add(TextureCoords[index]);
							texCount++;
						}
						texIndices[j] = texMap[index];
					}

					AddTriangle(this, vertexIndices[0], vertexIndices[1], vertexIndices[2], newTriangles, texIndices[0], texIndices[1], texIndices[2], 0, 0, 0);
				}
				else
				{
					AddTriangle(this, vertexIndices[0], vertexIndices[1], vertexIndices[2], newTriangles);
				}
			}

			// Only the new vertices are passed in, so vertices that none of the given triangles
			// use are dropped.
			Mesh mesh = new Mesh(newVertices.ToArray(), newTriangles);
			if (isRich)
			{
				mesh.TextureCoords = newTexCoords.ToArray();
			}
			return mesh;
		}

		#region Intersections
		/// <summary>
		/// Intersects the mesh with the input plane and returns the intersection split in two meshes.
		/// </summary>
		public booleanFailureType SplitBy(Plane plane, out Mesh[] splits)
		{
			return SplitBy(plane, true, out splits);
		}
		

		/// <summary>
		/// Intersects the mesh with the input plane and returns the intersection split in two meshes.
		/// </summary>
		/// <param name="plane">Input plane</param>
		/// <param name="splitDisjoint">True if split meshes should be splitted again in their disjoint parts, false otherwise</param>
		/// <param name="splits">Array of meshes resulting from the split</param>
		public booleanFailureType SplitBy(Plane plane, bool splitDisjoint, out Mesh[] splits)
		{			
			List<Mesh> list = new List<Mesh>();
			// The work is done on a clone, so subdividing never changes this mesh.
			Mesh tempMesh = (Mesh)Clone();
            
			// subdivide
			booleanFailureType subdivResult = tempMesh.SubdivideBy(plane);
			// If no vertex touched the plane and no triangle was cut, there is nothing to split,
			// and splits comes back empty.
			if (subdivResult == booleanFailureType.NotIntersecting)
			{
				splits = new Mesh[0];
				return booleanFailureType.NotIntersecting;
			}


			int i;
			Point3D[] triVertices;
			Point3D triBaryCenter;

			List<Point3D> subMesh1Vertices = new List<Point3D>(tempMesh.jwc.Length / 2);
			List<IndexTriangle> subMesh1Faces = new List<IndexTriangle>(tempMesh._triangles.Length / 2);

			List<Point3D> subMesh2Vertices = new List<Point3D>(tempMesh.jwc.Length / 2);
			List<IndexTriangle> subMesh2Faces = new List<IndexTriangle>(tempMesh._triangles.Length / 2);
					
			int verticesCount = tempMesh.jwc.Length;
			// Each side keeps its own old-to-new vertex map. A vertex on the cut that is used by
			// triangles on both sides is therefore added once to each part.
			int[] subMesh1Indices = new int[verticesCount];
			int[] subMesh2Indices = new int[verticesCount];
					
			for (i = 0; i < verticesCount; i++)
			{
				subMesh1Indices[i] = -1;
				subMesh2Indices[i] = -1;
			}

			int mesh1Count = 0;
			int mesh2Count = 0;

			foreach (IndexTriangle tri in tempMesh._triangles)
			{
				triVertices = new[]
				{				
                    tempMesh.jwc[tri.V1],
                    tempMesh.jwc[tri.V2],
                    tempMesh.jwc[tri.V3]
				};

				// calculates the barycenter of the triangle
				triBaryCenter = Mesh.ComputeCentroid(triVertices);

				// if the barycenter is below the plane, put the triangle in subMesh1, otherwise put it in subMesh2
				if (plane.DistanceTo(triBaryCenter) < 0)
				{
					// After subdivision no triangle straddles the plane, so the centroid gives its
					// side. For example, corners at z = -1, -1 and 0 against the plane z = 0 give
					// a centroid at z ≈ -0.67, which goes to the first mesh. A centroid at
					// distance exactly 0 goes to the second.
					AddSplitTriangle(subMesh1Vertices, subMesh1Faces, ref mesh1Count, subMesh1Indices, tri, triVertices);
				}
				else
				{
					AddSplitTriangle(subMesh2Vertices, subMesh2Faces, ref mesh2Count, subMesh2Indices, tri, triVertices);
				}
			}
			               
            // Each part receives a full copy of this mesh's texture coordinate array, not a
            // remapped subset.
            bool isRich = (_meshNature == natureType.RichPlain || _meshNature == natureType.RichSmooth) && TextureCoords != null;

			Mesh mesh1 = new Mesh(subMesh1Vertices,subMesh1Faces);
		    if (isRich)
		    {
		        mesh1.MaterialName = MaterialName;
                mesh1.TextureCoords = new PointF[TextureCoords.Length];
		        Array.Copy(TextureCoords, mesh1.TextureCoords, TextureCoords.Length);
		    }

			Mesh mesh2 = new Mesh(subMesh2Vertices, subMesh2Faces);
            if (isRich)
            {
                mesh2.MaterialName = MaterialName;
                mesh2.TextureCoords = new PointF[TextureCoords.Length];
                Array.Copy(TextureCoords, mesh2.TextureCoords, TextureCoords.Length);
            }

			mesh1.CopyAttributes(this);
			mesh2.CopyAttributes(this);

			// A part whose nature comes out as natureType.Invalid is left out of the result, so
			// splits can hold fewer than two meshes.
			if (splitDisjoint)
			{
                if (mesh1.MeshNature != natureType.Invalid)
                {
                    list.AddRange(mesh1.SplitDisjoint());                    
                }
                if (mesh2.MeshNature != natureType.Invalid)
                {
                    list.AddRange(mesh2.SplitDisjoint());                    
                }
            }
			else
			{
                if (mesh1.MeshNature != natureType.Invalid)
                    list.Add(mesh1);
                if (mesh2.MeshNature != natureType.Invalid)
                    list.Add(mesh2);
            }
			splits = list.ToArray();

			return booleanFailureType.Success;
		}

		/// <summary>
		/// Adds a triangle and its vertices to a mesh
		/// </summary>
		/// <param name="subMeshVertices">Vertices of the submesh to which the triangle will be added</param>
		/// <param name="subMeshTriangles">Triangles of the submesh to which the triangle will be added</param>
		/// <param name="count">Count of the vertices of the submesh</param>
		/// <param name="checkIsInSubMeshIndex">Indices that are set if a vertex is considered to belong to a particula submesh</param>
		/// <param name="tri">Triangle to be added</param>
		/// <param name="triVertices">Vertices of the triangle</param>
		void AddSplitTriangle(List<Point3D> subMeshVertices, List<IndexTriangle> subMeshTriangles, ref int count, int[] checkIsInSubMeshIndex, IndexTriangle tri, Point3D[] triVertices)
		{
			// Each corner's index in the source mesh is looked up in the side's map. A negative
			// entry means the vertex is new to this side: it is added as a clone and gets the next
			// index, and count is advanced for the next call.
			if (checkIsInSubMeshIndex[tri.V1] < 0)
			{
				Point3D pt1 = (Point3D)triVertices[0].Clone();
				subMeshVertices.Add(pt1);
                checkIsInSubMeshIndex[tri.V1] = count;
				count++;
			}
			if (checkIsInSubMeshIndex[tri.V2] < 0)
			{				
				Point3D pt2 = (Point3D)triVertices[1].Clone();
				subMeshVertices.Add(pt2);
                checkIsInSubMeshIndex[tri.V2] = count;
				count++;
			}
			if (checkIsInSubMeshIndex[tri.V3] < 0)
			{
				Point3D pt3 = (Point3D)triVertices[2].Clone();
				subMeshVertices.Add(pt3);
                checkIsInSubMeshIndex[tri.V3] = count;
				count++;
			}
            AddTriangle(this, checkIsInSubMeshIndex[tri.V1], checkIsInSubMeshIndex[tri.V2], checkIsInSubMeshIndex[tri.V3], subMeshTriangles, tri);
		}

		private static Point3D ComputeCentroid(Point3D[] triVertices)
		{
			// Averages the three corners component by component. For example, (0,0,0), (3,0,0) and
			// (0,3,0) give (1,1,0).
			return new Point3D
			{
				X = (triVertices[0].X + triVertices[1].X + triVertices[2].X) / 3,
				Y = (triVertices[0].Y + triVertices[1].Y + triVertices[2].Y) / 3,
				Z = (triVertices[0].Z + triVertices[1].Z + triVertices[2].Z) / 3
			};
		}

		/// <summary>
		/// Splits the triangles crossed by the input plane so that no triangle lies on both sides of it.
		/// </summary>
		/// <param name="plane">Input plane</param>
		public booleanFailureType SubdivideBy(Plane plane)
		{
			LinkedList<SharedEdge>[] edgesByVertex;
			// edgesByVertex holds, for each vertex, a list of the edges that leave it. The edge
			// count is passed along and updated so that GetUniqueEdges can size its result later.
			int edgesCount = Utility.GetEdgesWithoutDuplicates(_triangles, jwc.Length, out edgesByVertex);
			// The List copies the references to the same LinkedList objects, so edges added
			// through edgeLists also appear in edgesByVertex while the loop below walks it.
			List<LinkedList<SharedEdge>> edgeLists = new List<LinkedList<SharedEdge>>(edgesByVertex);
			int originalCount = edgesByVertex.Length;
			short[] sides = new short[jwc.Length];

			// Regen is called when the bounding box is missing, before BoxSize is read for the
			// tolerance.
			if (BoxMin == null || BoxMax == null)
			{
				Regen(0.1);
			}

			// A vertex whose distance to the plane is within BoxSize.Diagonal of zero counts as
			// lying on the plane.
			double tolerance = BoxSize.Diagonal;

			List<Point3D> newVertices = new List<Point3D>(jwc);
			List<IndexTriangle> newTriangles = new List<IndexTriangle>(_triangles);
			List<Vector3D> newNormals = new List<Vector3D>(_normals);
			bool touchesPlane = false;

			// sides gets -1, 0 or +1 for each original vertex. Its length stays at the original
			// vertex count, while vertices added below get higher indices.
			for (int i = 0; i < jwc.Length; i++)
			{
				double distance = plane.DistanceTo(jwc[i]);
				if (Utility.AreEqual(distance, 0, tolerance))
				{
					sides[i] = 0;
					touchesPlane = true;
				}
				else
				{
					sides[i] = (short)Math.Sign(distance);
				}
			}

			booleanFailureType result = booleanFailureType.NotIntersecting;
			if (touchesPlane)
			{
				result = booleanFailureType.Success;
			}

			// Only original vertices start an edge walk, and vertices on the plane (side 0) are
			// skipped because their edges cannot cross it.
			for (int i = 0; i < originalCount; i++)
			{
				if (sides[i] == 0)
					continue;

				for (LinkedListNode<SharedEdge> node = edgesByVertex[i].First; node != null; node = node.Next)
				{
					// Vertices added during the split have indices at or past sides.Length and are
					// reached through edges appended with AddLast. Stopping at the first such edge
					// keeps sides from being read out of range.
					if (node.Value.V2 >= sides.Length)
						break;

					// the edge crosses the plane
					if (sides[i] * sides[node.Value.V2] == -1)
					{
						// The product of the two sides is -1 only when the ends lie strictly on
						// opposite sides. For example, +1 · -1 gives -1, while +1 · 0 gives 0 and
						// does not split the edge.
						edgesCount += SplitEdgeAtPlane(_meshNature, plane, i, node.Value, edgeLists, newVertices, newTriangles, newNormals);
					}
				}
			}

			// Added triangles also count as an intersection, even when no vertex touched the
			// plane.
			if (_triangles.Length != newTriangles.Count)
			{
				result = booleanFailureType.Success;
			}

			// The working lists replace the mesh arrays. The edge list is rebuilt from edgeLists,
			// edge styling is reapplied, and the mesh is marked so it only needs compiling again.
			jwc = newVertices.ToArray();
			_triangles = newTriangles.ToArray();
			_normals = newNormals.ToArray();
			jwj = Utility.GetUniqueEdges(edgeLists.ToArray(), edgesCount);
			ApplyEdgeStyle();
			jwi = null;
			RegenMode = regenType.CompileOnly;

			return result;
		}

		/// <summary>
		/// Splits the edge at its intersection with the plane, together with the triangles sharing it. Returns the number of edges added.
		/// </summary>
		private static int SplitEdgeAtPlane(natureType meshNature, Plane plane, int startVertex, SharedEdge edge, List<LinkedList<SharedEdge>> edgeLists, List<Point3D> vertices, List<IndexTriangle> triangles, List<Vector3D> normals)
		{
			// The edge is tested as a segment. If the segment and plane do not intersect, nothing
			// changes and 0 is returned.
			Segment3D segment = new Segment3D(vertices[startVertex], vertices[edge.V2]);
			int addedEdges = 0;
			Point3D intersection;

			if (!segment.IntersectWith(plane, out intersection))
				return addedEdges;

			// The crossing point becomes the new last vertex and gets its own empty edge list, so
			// edgeLists stays indexed by vertex.
			int newVertex = vertices.Count;
			vertices.Add(intersection);
			edgeLists.Add(new LinkedList<SharedEdge>());

			int normalIndex;
			// Plain natures leave normalIndex at -1, which tells CreateSplitTriangle to copy
			// per-triangle normals. Smooth natures add one interpolated vertex normal instead.
			bool isPlain = meshNature == natureType.Plain || meshNature == natureType.ColorPlain || meshNature == natureType.MulticolorPlain || meshNature == natureType.RichPlain;

			if (isPlain)
			{
				normalIndex = -1;
			}
			else
			{
				int startNormal, endNormal;
				// The interpolated normal is built from the two end normals stored in the Mum
				// triangle, cast to SmoothTriangle, and placed at the crossing point.
				GetNormalIndicesForEdge(startVertex, edge.V2, (SmoothTriangle)triangles[edge.Mum], out startNormal, out endNormal);
				normalIndex = normals.Count;
				normals.Add(Utility.NormalInterpolation(vertices[startVertex], normals[startNormal], vertices[edge.V2], normals[endNormal], vertices[newVertex]));
			}

			// Each adjacent triangle that is split adds one edge from its third vertex to the
			// crossing point. Then the half from the old end vertex to the crossing point is
			// added. An edge between two triangles thus returns 3.
			SharedEdge newEdge = new SharedEdge();
			newEdge.V2 = newVertex;
			newEdge.Mum = CreateSplitTriangle(startVertex, edge.V2, newVertex, edge.Mum, edgeLists, triangles, normals, normalIndex);
			addedEdges++;

			// Dad is -1 when the edge has only one triangle, so only Mum is split.
			if (edge.Dad != -1)
			{
				newEdge.Dad = CreateSplitTriangle(startVertex, edge.V2, newVertex, edge.Dad, edgeLists, triangles, normals, normalIndex);
				addedEdges++;
			}

			// The new half edge must be stored under the old end vertex before edge.V2 is
			// overwritten. After that the original edge runs from startVertex to the crossing
			// point.
			edgeLists[edge.V2].AddLast(newEdge);
			edge.V2 = newVertex;
			addedEdges++;

			return addedEdges;
		}

		/// <summary>
		/// Splits a triangle in two at the new vertex placed on its edge. Returns the index of the added triangle.
		/// </summary>
		private static int CreateSplitTriangle(int startVertex, int endVertex, int newVertex, int triangleIndex, List<LinkedList<SharedEdge>> edgeLists, List<IndexTriangle> triangles, List<Vector3D> normals, int normalIndex)
		{
			// The original triangle keeps startVertex and takes the crossing point in place of
			// endVertex. The clone takes the crossing point in place of startVertex and is
			// appended, so the two halves cover the old triangle.
			IndexTriangle tri = triangles[triangleIndex];
			IndexTriangle newTri = (IndexTriangle)tri.Clone();
			int thirdVertex = tri.GetThirdVertex(startVertex, endVertex);

			tri.ReplaceVertexIndex(endVertex, newVertex);
			int newTriIndex = triangles.Count;
			newTri.ReplaceVertexIndex(startVertex, newVertex);
			triangles.Add(newTri);

			// With normalIndex -1, normals are treated as one per triangle. The clone of the split
			// triangle's normal is appended just as newTri is appended, so normal and triangle
			// indices stay aligned.
			if (normalIndex == -1)
			{
				normals.Add((Vector3D)normals[triangleIndex].Clone());
			}
			else
			{
				SetNormalIndexForVertex(newVertex, normalIndex, (SmoothTriangle)tri);
				SetNormalIndexForVertex(newVertex, normalIndex, (SmoothTriangle)newTri);
			}

			int minVertex, maxVertex;
			// The edge from the end vertex to the third vertex now borders newTri instead of the
			// original triangle, so its triangle reference is moved. The lookup uses the lower
			// vertex index first.
			Utility.GetMinMax(endVertex, thirdVertex, out minVertex, out maxVertex);
			ReplaceAdjacentTriangle(Utility.GetEdge(minVertex, maxVertex, edgeLists), triangleIndex, newTriIndex);

			// The edge from the third vertex to the crossing point is shared by both halves. It is
			// filed under thirdVertex because the crossing point always has the highest index.
			SharedEdge newEdge = new SharedEdge();
			newEdge.V2 = newVertex;
			newEdge.Mum = triangleIndex;
			newEdge.Dad = newTriIndex;
			edgeLists[thirdVertex].AddLast(newEdge);

			return newTriIndex;
		}

		private static void SetNormalIndexForVertex(int vertex, int normalIndex, SmoothTriangle tri)
		{
			// Sets the normal index at the corner holding vertex. Any vertex that is not V1 or V2
			// is written to N3.
			if (tri.V1 == vertex)
			{
				tri.N1 = normalIndex;
				return;
			}
			if (tri.V2 == vertex)
			{
				tri.N2 = normalIndex;
				return;
			}
			tri.N3 = normalIndex;
		}

		private static void GetNormalIndicesForEdge(int startVertex, int endVertex, SmoothTriangle tri, out int startNormal, out int endNormal)
		{
			// Finds the corner holding startVertex and then the one holding endVertex among the
			// other two. For example, with V1=5, V2=9, V3=2, start 9 and end 2 give N2 and N3.
			if (tri.V1 == startVertex)
			{
				startNormal = tri.N1;
				endNormal = tri.V2 == endVertex ? tri.N2 : tri.N3;
				return;
			}
			if (tri.V2 == startVertex)
			{
				startNormal = tri.N2;
				endNormal = tri.V1 == endVertex ? tri.N1 : tri.N3;
				return;
			}
			startNormal = tri.N3;
			endNormal = tri.V1 == endVertex ? tri.N1 : tri.N2;
		}

		private static void ReplaceAdjacentTriangle(SharedEdge edge, int oldTriangle, int newTriangle)
		{
			// Whichever side does not match oldTriangle as Mum is taken to be Dad and is replaced.
			if (edge.Mum == oldTriangle)
			{
				edge.Mum = newTriangle;
				return;
			}
			edge.Dad = newTriangle;
		}

		/// <summary>
		/// Returns false if mesh is non-planar
		/// </summary>
		internal bool TryComputeCommonPlane(double tolerance, out Plane plane)
		{
			// Each triangle's normal is computed through a temporary Triangle. The first normal
			// becomes the reference, and every later one must be equal or opposite within
			// tolerance, or false is returned.
			plane = null;
			Vector3D refNormal = null;
			Triangle tri;

			for (int i = 0; i < _triangles.Length; i++)
			{
				tri = new Triangle(Vertices[_triangles[i].V1], Vertices[_triangles[i].V2], Vertices[_triangles[i].V3]);
				tri.Regen(tolerance);
				tri.Normal.Normalize();

				if (refNormal == null)
				{
					refNormal = tri.Normal;
				}
				else
				{
					if (!Point3D.AreEqual(refNormal, tri.Normal, tolerance))
					{
						if (!Vector3D.AreOpposite(refNormal, tri.Normal, tolerance))
							return false;
					}
				}
			}
			// The plane passes through the first vertex and uses the first triangle's normal.
			plane = new Plane(Vertices[0], refNormal);
			return true;
		}
		#endregion
			
		#region Entity

		#region Graphics

		protected override void InitGraphicsData()
		{
			// The edge and selection buffers are tied to this entity after the base set-up.
			base.InitGraphicsData();

			drawEdgesData.SetParent(this);
			drawSelectedData.SetParent(this);
		}

		/// <summary>
		/// Compiles the entity
		/// </summary>
		public override void Compile(CompileParams data)
		{
			// The filled triangles are compiled through DrawEntity, and the edges with ampFactor
			// 0, which passes the real edge array.
			data.RenderContext.Compile(drawData, DrawEntity, null);
			CompileEdges(0, data);

			// Only color, multicolor and rich natures get a second buffer of triangles without
			// per-vertex colors. DrawUnselectedFaces draws that buffer for those natures.
			switch (_meshNature)
			{
				case natureType.ColorPlain:
				case natureType.ColorSmooth:
				case natureType.MulticolorPlain:
				case natureType.MulticolorSmooth:
				case natureType.RichPlain:
				case natureType.RichSmooth:
                    {
                        CompileSelected(data);
                        break;
                    }
			}

			// Each face in Faces gets its own compiled selection data, which is used when face
			// selection is active.
			if (Faces != null)
			{
				for (int i = 0; i < Faces.Count; i++)
				{
                    CompileSelectedFace(data.RenderContext, Faces[i]);
				}
			}

			// Marks the compiled data as current, so no further regen is requested.
			RegenMode = regenType.NotNeeded;
		}

		internal void DrawFilled(DrawParams data)
		{
			data.RenderContext.Draw(drawData, primitiveType.Triangles);
		}

		protected internal override void Draw(DrawParams data)
		{
			// Color-material mode is switched on before drawing and reset after it, including on
			// the face-selection path.
			SetColorMaterial(data);
		    if (IsFaceSelectionActive(data,SelectionMode))
		    {
		        DrawSelectionItems(data,this,Faces,GetSelectionSubItems2(),DrawSelectedMesh);
		    }
		    else
		    {
		        data.RenderContext.Draw(drawData, primitiveType.Triangles);	
		    }			
			ResetColorMaterial(data);
        }

		protected internal override void Render(RenderParams data)
		{
			SetColorMaterial(data);
            if (IsFaceSelectionActive(data, SelectionMode))
            {
                DrawSelectionItems(data, this, Faces, GetSelectionSubItems2(), DrawSelectedMesh);
            }
            else
            {
                data.RenderContext.Draw(drawData, primitiveType.Triangles);
            }
            // The diffuse color is reset only for special natures when the entity is not selected.
            if (IsSpecialNature() && Selected == false)
            {
                data.RenderContext.ResetColorDiffuse();
            }
            ResetColorMaterial(data);
		}

	    protected internal override void DrawHiddenLinesMaterial(RenderParams data)
		{
			// Special natures use this class's hidden-line drawing. All other natures go to the
			// base class.
			if (IsSpecialNature())
			{
                DrawHiddenLines(data);
            }
			else
			{
                base.DrawHiddenLinesMaterial(data);
            }
		}

		protected internal override void DrawHiddenLines(DrawParams data)
		{
			bool isMaterialHidden = IsSpecialNature();
			// custom is true only for a special nature that is not selected and whose ColorMethod
			// from pst.lnk() is not SameAsFrontface. It sets up the shader and later resets the
			// diffuse color.
			bool custom = isMaterialHidden && !data.Selected && data.Viewport.pst.lnk().ColorMethod != backfaceColorMethodType.SameAsFrontface;
			if (custom)
			{
				SetShader(data);
			}

		    // While face selection is active, the selection items are drawn and the method returns
		    // at once.
		    if (IsFaceSelectionActive(data, SelectionMode))
		    {
                DrawSelectionItems(data, this, Faces, GetSelectionSubItems2(), DrawSelectedMesh);
		        return;
		    }
			
		    if (isMaterialHidden)
		    {
		        // Selected meshes, or those drawn the same as the front face, use
		        // DrawUnselectedFaces. A SpecifiedHiddenLinesColor setting draws with diffuse
		        // color material. Anything else uses the ambient color material.
		        if (data.Selected || data.Viewport.pst.lnk().ColorMethod == backfaceColorMethodType.SameAsFrontface)
		            DrawUnselectedFaces(data);
		        else if (data.Viewport.pst.lld().ColorMethod == backfaceColorMethodType.SpecifiedHiddenLinesColor)
		        {
		            data.RenderContext.ColorMaterialMode = colorMaterialType.ColorDiffuse;
		            data.RenderContext.Draw(drawData, primitiveType.Triangles);
		            data.RenderContext.ColorMaterialMode = colorMaterialType.None;
		        }
		        else
		        {
		            SetColorMaterial(data);
		            data.RenderContext.Draw(drawData, primitiveType.Triangles);
		            ResetColorMaterial(data);
		        }
		    }
		    else
		    {
		        data.RenderContext.Draw(drawData, primitiveType.Triangles);
		    }

		    if (custom)
		        data.RenderContext.ResetColorDiffuse();
		}

		protected internal override void SetShader(DrawParams data)
		{
			if (data.RenderContext.Shaders == null)
				return;

			// Shader parameters are changed only for the base SetShader call, and the values saved
			// here are put back afterwards.
			bool hasResetMode = false;
			

			ShaderParameters shaderParams = data.ShaderParams;
			bool hasResetTexture2dMode = false;
			bool hasResetWithNormals = shaderParams.withNormals;
			natureType meshNature;

			// Unselected color and multicolor meshes, when not forced to gray, draw with
			// per-vertex colors, with textures off and normals on.
			if (!data.ForceGray && !data.Selected)
			{
				meshNature = _meshNature;
				switch (meshNature)
				{
					case natureType.ColorPlain:
				    case natureType.ColorSmooth:
				    case natureType.MulticolorPlain:
				    case natureType.MulticolorSmooth:
					{
						// Draws using pointwise coloring
						hasResetTexture2dMode = shaderParams.Texture2D;
                        
                        shaderParams.Texture2D = false;
						shaderParams.MulticolorMode = multiColorType.VertexColor;
                        shaderParams.withNormals = true;

						hasResetMode = true;
						break;
					}
				}
			}

			// The Selected flag is saved before it can be set below, so it can be restored to its
			// earlier value.
			bool hasResetSelectedMode = shaderParams.Selected;

			if (data.Selected)
			{
				hasResetTexture2dMode = shaderParams.Texture2D;
				shaderParams.Texture2D = false;
				shaderParams.Selected = true;
				hasResetMode = true;
			}

			base.SetShader(data);

			// The multicolor mode is reset to None rather than to its earlier value. The
			// block-reference transform is applied again after the reset.
			if (hasResetMode)
			{
				shaderParams.MulticolorMode = multiColorType.None;
				shaderParams.Texture2D = hasResetTexture2dMode;
				shaderParams.Selected = hasResetSelectedMode;
				shaderParams.withNormals = hasResetWithNormals;
                data.RenderContext.SetBlockRefTransform(data.ShaderParams.BlockRefTansformMatrix);
			}
		}

		internal void CompileWithColor(CompileParams data, float r, float g, float b, float absorption)
		{
			// The color and absorption are packed into a float array, in the order that
			// DrawRichSmoothWithColor reads them.
			data.RenderContext.Compile(drawData, DrawRichSmoothWithColor, new float[] { r, g, b, absorption });
		}

		internal void DrawRichSmoothWithColor(RenderContextBase context, object myParams)
		{
			// myParams must be the four-float array from CompileWithColor: index 0 to 3 are r, g,
			// b and absorption.
			float r = ((float[])myParams)[0];
			float g = ((float[])myParams)[1];
			float b = ((float[])myParams)[2];
			float absorption = ((float[])myParams)[3];

			context.DrawRichSmoothTriangles(_triangles, jwc, r, g, b, absorption);
		}
		
		internal void DrawNormals2(DrawParams data, double magnitude)
		{
			data.RenderContext.DrawSurfaceNormals(jwc, magnitude);
		}

		protected virtual void DrawEntity(RenderContextBase context, object myParams)
		{
			// Picks the context's triangle drawing call from the mesh nature. Multicolor natures
			// pass 255, and rich natures also pass the texture coordinates. Any other nature draws
			// nothing.
			switch (_meshNature)
			{
				case natureType.Plain:
					context.DrawPlainTriangles(_triangles, jwc, _normals);
					break;
				case natureType.Smooth:
					context.DrawSmoothTriangles(_triangles, jwc, _normals);
					break;
				case natureType.ColorPlain:
					context.DrawColorPlainTriangles(_triangles, jwc, _normals);
					break;
				case natureType.ColorSmooth:
					context.DrawColorSmoothTriangles(_triangles, jwc, _normals);
					break;
				case natureType.MulticolorPlain:
					context.DrawMulticolorPlainTriangles(_triangles, jwc, _normals, 255);
					break;
				case natureType.MulticolorSmooth:
					context.DrawMulticolorSmoothTriangles(_triangles, jwc, _normals, 255);
					break;
				case natureType.RichPlain:
					context.DrawRichPlainTriangles(_triangles, jwc, _normals, _texCoords);
					break;
				case natureType.RichSmooth:
					context.DrawRichSmoothTriangles(_triangles, jwc, _normals, _texCoords);
					break;
			}
		}

		#region EdgeStyleType

		/// <summary>
		/// Compile edges of the mesh
		/// </summary>
		/// <param name="ampFactor"> 0: standard, 1: same line thickness on screen</param>

	    protected internal void CompileEdges(double ampFactor, CompileParams data)
	    {
		    // With no edge style or no edges, the edge array is cleared and the edge buffer is
		    // freed.
		    if ((_edgeStyle == edgeStyleType.None) || _edges == null)
		    {
			    _edges = null;
			    drawEdgesData.Dispose();
			    return;
		    }
		    // A zero factor compiles the real edges. Any other factor compiles an EdgeBucket with
		    // an empty edge array and the factor as Threshold.
		    if (ampFactor == 0)
		    {
			    data.RenderContext.Compile(drawEdgesData, DrawEdgeLines, new EdgeBucket {Edges2 = _edges, Threshold = ampFactor});
				return;
			}
			data.RenderContext.Compile(drawEdgesData, DrawEdgeLines, new EdgeBucket {Threshold = ampFactor, Edges2 = new IndexLine[0]});
	    }

	    private void DrawDisplacedEdges(RenderContextBase context, object myParams)
		{
			EdgeBucket param = (EdgeBucket) myParams;
			// An empty edge array draws nothing.
			if (param.Edges2.Length == 0)
				return;
			
			context.DrawIndexLinesWithDisplacement(param.Edges2, jwc, param.Threshold,false);
		}

		private void DrawEdgeLines(RenderContextBase context, object myParams)
		{
			EdgeBucket param = (EdgeBucket) myParams;
			context.DrawIndexLines(param.Edges2, jwc);
		}
		#endregion
		
		protected virtual void CompileSelected(CompileParams data)
        {
            // Nothing is compiled into the selection buffer for Direct3D contexts.
            if (data.RenderContext.IsDirect3D) return;

            data.RenderContext.Compile(drawSelectedData, DrawSelectedTriangles, null);
		}

		private void DrawSelectedTriangles(RenderContextBase context, object myParams)
		{
			// Plain-type color natures draw flat triangles without colors. Every other nature
			// falls back to smooth triangles.
			switch (_meshNature)
			{
                case natureType.ColorPlain:
                case natureType.MulticolorPlain:
                case natureType.RichPlain:
                    {
                        context.DrawPlainTrianglesNoColors(_triangles, jwc, _normals);
                        break;
                    }
    			default:
                    {
                        context.DrawSmoothTriangles(_triangles, jwc, _normals);
                        break;
                    }
			}
		}

        private void ResetColorMaterial(DrawParams params1)
        {
            natureType natureType = _meshNature;
            // Undoes SetColorMaterial: color and multicolor natures go back to None, and other
            // natures are left as they are.
            if (natureType == natureType.ColorPlain || natureType == natureType.MulticolorPlain)
            {
                params1.RenderContext.ColorMaterialMode = colorMaterialType.None;
                return;
            }
            if (natureType != natureType.ColorSmooth && natureType != natureType.MulticolorSmooth)
            {
                return;
            }
            params1.RenderContext.ColorMaterialMode = colorMaterialType.None;
        }

        private void SetColorMaterial(DrawParams params1)
        {
            natureType natureType = _meshNature;
            // Color and multicolor natures, plain or smooth, use ambient color material. Other
            // natures keep their current mode.
            if (natureType == natureType.ColorPlain || natureType == natureType.MulticolorPlain)
            {
                params1.RenderContext.ColorMaterialMode = colorMaterialType.Ambient;
                return;
            }
            if (natureType != natureType.ColorSmooth && natureType != natureType.MulticolorSmooth)
            {
                return;
            }
            params1.RenderContext.ColorMaterialMode = colorMaterialType.Ambient;
        }

	    private void DrawUnselectedFaces(DrawParams params1)
		{
            // Direct3D contexts always draw drawData, since CompileSelected does not fill
            // drawSelectedData for them.
            if (params1.direct3D)
            {
                params1.RenderContext.Draw(drawData, primitiveType.Triangles);
                return;
            }
			natureType natureType = _meshNature;
            if (natureType == natureType.Plain || natureType == natureType.Smooth)
            {
                params1.RenderContext.Draw(drawData, primitiveType.Triangles);
                return;
            }
            // Color, multicolor and rich natures draw the colorless buffer compiled by
            // CompileSelected.
            params1.RenderContext.Draw(drawSelectedData, primitiveType.Triangles);
            return;
		}

		#endregion
		#endregion
		#endregion
	}
}
