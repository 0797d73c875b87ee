/*
 * Builds and combines triangle meshes: it appends another mesh, a quad or a triangle to this one,
 * extrudes or revolves free edges and profiles into side surfaces, generates spheres, and lays out
 * sweep vertices and grid triangles. All of this works on the shared _vertices and TriangleIndices
 * arrays, where each triangle holds indices into _vertices, so every step that grows _vertices
 * shifts the indices of the triangles it adds by the old vertex count. Extrusion and revolution
 * store vertices in equal-sized blocks (rings), and AddQuadTriangles stitches two blocks with two
 * triangles per edge. Mutators end by setting RegenMode and clear cached normals or edges that no
 * longer match the geometry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Entity that represents a triangular mesh.
	/// </summary>
	public partial class Mesh : Entity, IFace, ICloneable, IFaceSelectable, ISelectableSubItems
	{
        #region Public methods
        /// <summary>
        /// Appends the given mesh, optionally welding vertices and recomputing edges.
        /// </summary>
		public void MergeWith(Mesh mesh, bool weldNow = true, bool recomputeEdges = true)
		{
            // Two natures may differ only when one of them is UseWinsAttributes; any other
            // mismatch stops the merge before any array is touched.
            if (nature != natureType.UseWinsAttributes && mesh.nature != natureType.UseWinsAttributes && nature != mesh.nature)
                throw new EyeshotException("Both meshes must have the nature. " + nature.ToString() + " / " + mesh.nature.ToString() + " OR have nature 'UseWinsAttributes'.");

            // Old vertex count, used as the shift for every vertex index copied from the other
            // mesh: with 8 vertices here, the other mesh's triangle (0,1,2) becomes (8,9,10).
            int openGlNormalsPointerOffset = _vertices.Length;

            int normalOffset, triangleOffset, textOffset, edgeOffset;

            #region Vertices
            int vertexFinalCoount;
			// A Solid.Portion reports its own vertexCount, so only that many leading entries of
			// its vertex array are copied, not the whole array length.
			if (mesh is Solid.Portion)
                vertexFinalCoount = (mesh as Solid.Portion).vertexCount;
			else
                vertexFinalCoount = mesh._vertices.Length;

            // Vertices are cloned one by one, so later edits to this mesh do not reach the points
            // of the merged mesh.
            System.Array.Resize(ref _vertices, _vertices.Length + vertexFinalCoount);
            for (int i = 0; i < vertexFinalCoount; i++)
				_vertices[i + openGlNormalsPointerOffset] = (Point3D)mesh._vertices[i].Clone();
			#endregion
			
            #region Normals
            normalOffset = 0;
			// Normals are kept only when both meshes have them; if either lacks them the cached
			// normals are dropped and normalOffset stays 0, so normal indices of the appended
			// triangles are left unshifted.
			if (cachedNormals != null && mesh.Normals != null)
			{
                normalOffset = cachedNormals.Length;

                System.Array.Resize(ref cachedNormals, normalOffset + mesh.cachedNormals.Length);
				for (int i = 0; i < mesh.cachedNormals.Length; i++)
                    cachedNormals[i + normalOffset] = (Vector3D)mesh.cachedNormals[i].Clone();
			}
			else
                cachedNormals = null;
			#endregion

            #region Triangles

			// Old triangle count; the other mesh's triangles are written starting at this slot.
			triangleOffset = TriangleIndices.Length;

			// resizing array
            System.Array.Resize(ref TriangleIndices, triangleOffset + mesh.TriangleIndices.Length);
			
            #region Texture coords

            textOffset = 0;
			// Texture coordinates are appended whenever the other mesh has some. textOffset stays 0
			// otherwise, so the T indices are left unshifted.
			if (mesh.textureCoords != null && mesh.textureCoords.Length > 0)
			{
				if (textureCoords == null)
                    textureCoords = new PointF[mesh.textureCoords.Length];
				else
				{
                    textOffset = textureCoords.Length;
                    System.Array.Resize(ref textureCoords, textOffset + mesh.textureCoords.Length);
				}
				for (int i = 0; i < mesh.textureCoords.Length; i++)
                    textureCoords[i + textOffset] = mesh.textureCoords[i];
			}
			#endregion

            // When this mesh had no triangles, slot 0 is still null after the resize, so the other
            // mesh's first triangle is put there only so the type tests below can pick a branch;
            // the loop then overwrites slot 0 with a clone.
            if (TriangleIndices.Length > 0 && TriangleIndices[0] == null)
                TriangleIndices[0] = mesh.TriangleIndices[0];

            // The branch is chosen from the type of this mesh's first triangle and applied to
            // every incoming triangle. Because "is" also matches derived types, a more specific
            // triangle type has to be tested before any type it derives from, or it would fall
            // into the wrong branch and miss its texture or normal shift.
            if (TriangleIndices.Length > 0)
            {
                if (TriangleIndices[0] is RichTriangle)
                    for (int i = 0; i < mesh.TriangleIndices.Length; i++)
                    {
                        // T1..T3 move by textOffset so they point into the texture coordinates
                        // appended above; with no incoming texture coordinates textOffset is 0 and
                        // they stay as they were.
                        TriangleIndices[i + triangleOffset] = (IndexTriangle)mesh.TriangleIndices[i].Clone();
                        TriangleIndices[i + triangleOffset].V1 += openGlNormalsPointerOffset;
                        TriangleIndices[i + triangleOffset].V2 += openGlNormalsPointerOffset;
                        TriangleIndices[i + triangleOffset].V3 += openGlNormalsPointerOffset;
                        ((RichTriangle)TriangleIndices[i + triangleOffset]).T1 += textOffset;
                        ((RichTriangle)TriangleIndices[i + triangleOffset]).T2 += textOffset;
                        ((RichTriangle)TriangleIndices[i + triangleOffset]).T3 += textOffset;
                    }
                else if (TriangleIndices[0] is RichSmoothTriangle)
                    for (int i = 0; i < mesh.TriangleIndices.Length; i++)
                    {
                        TriangleIndices[i + triangleOffset] = (IndexTriangle)mesh.TriangleIndices[i].Clone();
                        TriangleIndices[i + triangleOffset].V1 += openGlNormalsPointerOffset;
                        TriangleIndices[i + triangleOffset].V2 += openGlNormalsPointerOffset;
                        TriangleIndices[i + triangleOffset].V3 += openGlNormalsPointerOffset;
                        // Normal indices are shifted only when this mesh already had normals; with
                        // normalOffset 0 the incoming indices already match their own positions in
                        // the appended normals.
                        if (normalOffset > 0)
                        {
                            ((SmoothTriangle)TriangleIndices[i + triangleOffset]).N1 += normalOffset;
                            ((SmoothTriangle)TriangleIndices[i + triangleOffset]).N2 += normalOffset;
                            ((SmoothTriangle)TriangleIndices[i + triangleOffset]).N3 += normalOffset;
                        }
                        ((RichSmoothTriangle)TriangleIndices[i + triangleOffset]).T1 += textOffset;
                        ((RichSmoothTriangle)TriangleIndices[i + triangleOffset]).T2 += textOffset;
                        ((RichSmoothTriangle)TriangleIndices[i + triangleOffset]).T3 += textOffset;
                    }
                else if (TriangleIndices[0] is ColorTriangle)
                    for (int i = 0; i < mesh.TriangleIndices.Length; i++)
                    {
                        TriangleIndices[i + triangleOffset] = (IndexTriangle)mesh.TriangleIndices[i].Clone();
                        TriangleIndices[i + triangleOffset].V1 += openGlNormalsPointerOffset;
                        TriangleIndices[i + triangleOffset].V2 += openGlNormalsPointerOffset;
                        TriangleIndices[i + triangleOffset].V3 += openGlNormalsPointerOffset;
                    }
                else if (TriangleIndices[0] is ColorSmoothTriangle)
                    for (int i = 0; i < mesh.TriangleIndices.Length; i++)
                    {
                        // The direct cast needs every incoming triangle to be a
                        // ColorSmoothTriangle, or it throws InvalidCastException; the
                        // SmoothTriangle and QuadraticTriangle branches have the same requirement
                        // for their types.
                        TriangleIndices[i + triangleOffset] = (ColorSmoothTriangle)mesh.TriangleIndices[i].Clone();
                        if (normalOffset > 0)
                        {
                            ((SmoothTriangle)TriangleIndices[i + triangleOffset]).N1 += normalOffset;
                            ((SmoothTriangle)TriangleIndices[i + triangleOffset]).N2 += normalOffset;
                            ((SmoothTriangle)TriangleIndices[i + triangleOffset]).N3 += normalOffset;
                        }
                        TriangleIndices[i + triangleOffset].V1 += openGlNormalsPointerOffset;
                        TriangleIndices[i + triangleOffset].V2 += openGlNormalsPointerOffset;
                        TriangleIndices[i + triangleOffset].V3 += openGlNormalsPointerOffset;
                    }
                else if (TriangleIndices[0] is SmoothTriangle)
                    for (int i = 0; i < mesh.TriangleIndices.Length; i++)
                    {
                        TriangleIndices[i + triangleOffset] = (SmoothTriangle)mesh.TriangleIndices[i].Clone();
                        TriangleIndices[i + triangleOffset].V1 += openGlNormalsPointerOffset;
                        TriangleIndices[i + triangleOffset].V2 += openGlNormalsPointerOffset;
                        TriangleIndices[i + triangleOffset].V3 += openGlNormalsPointerOffset;
                        if (normalOffset > 0)
                        {
                            ((SmoothTriangle)TriangleIndices[i + triangleOffset]).N1 += normalOffset;
                            ((SmoothTriangle)TriangleIndices[i + triangleOffset]).N2 += normalOffset;
                            ((SmoothTriangle)TriangleIndices[i + triangleOffset]).N3 += normalOffset;
                        }
                    }
                else if (TriangleIndices[0] is QuadraticTriangle)
                    for (int i = 0; i < mesh.TriangleIndices.Length; i++)
                    {
                        // Quadratic triangles also carry three extra vertex indices, V4..V6, and
                        // each of them is shifted like the corners.
                        TriangleIndices[i + triangleOffset] = (QuadraticTriangle)mesh.TriangleIndices[i].Clone();
                        TriangleIndices[i + triangleOffset].V1 += openGlNormalsPointerOffset;
                        TriangleIndices[i + triangleOffset].V2 += openGlNormalsPointerOffset;
                        TriangleIndices[i + triangleOffset].V3 += openGlNormalsPointerOffset;
                        ((QuadraticTriangle)TriangleIndices[i + triangleOffset]).V4 += openGlNormalsPointerOffset;
                        ((QuadraticTriangle)TriangleIndices[i + triangleOffset]).V5 += openGlNormalsPointerOffset;
                        ((QuadraticTriangle)TriangleIndices[i + triangleOffset]).V6 += openGlNormalsPointerOffset;
                    }
                else if (TriangleIndices[0] != null)
                    for (int i = 0; i < mesh.TriangleIndices.Length; i++)
                    {
                        TriangleIndices[i + triangleOffset] = (IndexTriangle)mesh.TriangleIndices[i].Clone();
                        TriangleIndices[i + triangleOffset].V1 += openGlNormalsPointerOffset;
                        TriangleIndices[i + triangleOffset].V2 += openGlNormalsPointerOffset;
                        TriangleIndices[i + triangleOffset].V3 += openGlNormalsPointerOffset;
                    }
            }

            #endregion

            // Edge lines are appended only when the caller asks not to recompute them and both
            // meshes have some; the other mesh's edge endpoints get the same vertex shift as its
            // triangles.
            if (!recomputeEdges && edgeLines != null && mesh.edgeLines != null)
            {
                edgeOffset = edgeLines.Length;

                System.Array.Resize(ref edgeLines, edgeOffset + mesh.edgeLines.Length);

                for (int e = 0; e < mesh.edgeLines.Length; e++)
                {
                    edgeLines[e + edgeOffset] = (IndexLine)mesh.edgeLines[e].Clone();
                    edgeLines[e + edgeOffset].V1 += openGlNormalsPointerOffset;
                    edgeLines[e + edgeOffset].V2 += openGlNormalsPointerOffset;
                }
            }

			RegenMode = regenType.RegenAndCompile;
			
			// Welding runs after all the indices have been shifted, so coincident vertices from
			// the two meshes can be joined.
			if (weldNow)
				Weld();

            // When normals survived the merge, edges are rebuilt from scratch; AdjacencyCounts is
            // cleared first so ComputeEdges does not reuse adjacency from before the merge.
            if (this.cachedNormals?.Length > 0)
            {
                if (recomputeEdges)
                {
                    AdjacencyCounts = null;
                    ComputeEdges();
                }
            }
			else
			{
                // The Normals setter also updates RegenMode, so the normals are rebuilt on the
                // next regeneration.
                Normals = null;
                if (recomputeEdges)
                    Edges = null;
                if (this.cachedNormals?.Length > 0)
				{
					RegenMode = regenType.CompileOnly;

					UpdateBoundingBox(null);
				}
				else
					RegenMode = regenType.RegenAndCompile;
			}
		}
		
		/// <summary>
		/// Adds mesh vertices from this quad
		/// </summary>
		/// <param name="quad">The quad to add to the mesh</param>
		/// <param name="weldNow">Welds vertices where applicable</param>
		public virtual void MergeWith(Quad quad, bool weldNow)
		{
			// Array.Resize creates a new array when the field is null, so merging into an empty
			// mesh works and the offset starts at 0.
			int offset = (_vertices == null) ? 0 : _vertices.Length;
			
			System.Array.Resize(ref _vertices, offset + 4);
			// The quad's vertex array must have at least four entries, or Array.Copy throws.
			System.Array.Copy(quad.Vertices, 0, _vertices, offset, 4);
			
            int triCount = (TriangleIndices == null) ? 0 : TriangleIndices.Length;

			System.Array.Resize(ref TriangleIndices, triCount + 2);
			
            // The quad is split along its 0–2 diagonal into two triangles with the same winding:
            // with offset 10 they are (10,11,12) and (10,12,13).
            var t = new IndexTriangle()
			{
				V1 = offset + 0,
				V2 = offset + 1,
				V3 = offset + 2
			};
            TriangleIndices[triCount] = t;
            t = new IndexTriangle()
			{
				V1 = offset + 0,
				V2 = offset + 2,
				V3 = offset + 3
			};
            TriangleIndices[triCount + 1] = t;
			           
			RegenMode = regenType.RegenAndCompile;
			
			if (weldNow)
				Weld();
            RegenMode = regenType.RegenAndCompile;
		}

		/// <summary>
		/// Same as the two-argument overload with welding on.
		/// </summary>
		public void MergeWith(Quad quad)
		{
			MergeWith(quad, true);
		}

		/// <summary>
		/// Adds mesh vertices from this triangle
		/// </summary>
		/// <param name="triangle">The triangle to add to the mesh</param>
		/// <param name="weldNow">Welds vertices where applicable</param>
		public virtual void MergeWith(Triangle triangle, bool weldNow)
		{
			// Appends three vertices and one triangle over them: with offset 5 the new triangle is
			// (5,6,7).
			int offset = (_vertices == null) ? 0 : _vertices.Length;
			
			System.Array.Resize(ref _vertices, offset + 3);
			// The triangle's vertex array must have at least three entries, or Array.Copy throws.
			System.Array.Copy(triangle.Vertices, 0, _vertices, offset, 3);
			
            int triCount = (TriangleIndices == null) ? 0 : TriangleIndices.Length;

			System.Array.Resize(ref TriangleIndices, triCount + 1);
			
            var t = new IndexTriangle()
			{
				V1 = offset + 0,
				V2 = offset + 1,
				V3 = offset + 2
			};
            TriangleIndices[triCount] = t;

            RegenMode = regenType.RegenAndCompile;

            if (weldNow)
				Weld();
            RegenMode = regenType.RegenAndCompile;
		}

		/// <summary>
		/// Same as the two-argument overload with welding on.
		/// </summary>
		public void MergeWith(Triangle triangle)
		{
			MergeWith(triangle, true);
		}
		#endregion

        /// <summary>
        /// The outer profile and each inner profile are extruded separately, then MergeMeshParts
        /// joins them into one vertex array and one triangle array. With cloneTriangles false, the
        /// inner parts' triangle objects get their indices shifted in place.
        /// </summary>
        private static M CreateExtrudedMesh<M>(IList<Point3D> poli3d, IList<IList<Point3D>> innerPoli3ds, Vector3D shapeNormal, natureType nature, bool meshClosed) where M:Mesh, new()
        {
            var result = new M();
            result.SetNature(nature, edgeStyleType.Sharp);
            ExtrudeSection(poli3d, shapeNormal, out result._vertices, out result.TriangleIndices, nature);
            if (innerPoli3ds != null)
            {

                Point3D[][] vertices = new Point3D[innerPoli3ds.Count + 1][];
                IndexTriangle[][] triangles = new IndexTriangle[innerPoli3ds.Count + 1][];
                vertices[0] = result._vertices;
                triangles[0] = result.TriangleIndices;
                for (int i = 0; i < innerPoli3ds.Count; i++)
                    ExtrudeSection(innerPoli3ds[i], shapeNormal, out vertices[i + 1], out triangles[i + 1], nature);

               MergeMeshParts(vertices, triangles, out result._vertices, out result.TriangleIndices, false);
            }
                
            return result;
        }

        private static void ExtrudeSection(IList<Point3D> poli3d, Vector3D shapeNormal, out Point3D[] vtCoords, out IndexTriangle[] tris, natureType nature)
        {
            // Whether the profile is closed decides whether its last point is treated as a repeat
            // of the first.
            ComputeExtrusion(poli3d, shapeNormal, Utility.IsClosedProfile(poli3d), out vtCoords, out tris, nature);
        }

        /// <summary>
        /// Extrudes the mesh along the given vector, closing it into a solid.
        /// </summary>
        /// <param name="amount">The direction and distance of the extrusion</param>
        public void ExtrudePlanar(Vector3D amount)
        {
			// Extrusion adds side walls on the free edges and a cap, so it is refused on a mesh
			// that is already closed or is lightweight.
			if(IsClosed)
				throw new EyeshotException("This mesh is already closed.");

            if (LightWeight)
                throw new EyeshotException("Cannot extrude a light weight mesh.");

            ExtrudeVertices(amount, true, true);
		}

        /// <summary>
        /// Extrudes the mesh along the given components, closing it into a solid.
        /// </summary>
        public void ExtrudePlanar(double dx, double dy, double dz)
        {
            // Wraps the components in a vector and runs the same checks and extrusion.
            ExtrudePlanar(new Vector3D(dx, dy, dz));
        }

        /// <summary>
		/// Translates a copy of the vertices by the given amount and joins the free edges with side triangles.
		/// </summary>
		/// <param name="amount">The direction and distance of the extrusion</param>
		/// <param name="close">Adds the translated copy of the base triangles</param>
		/// <param name="flipNormal">Flips the triangles when they face inward</param>
        internal void ExtrudeVertices(Vector3D amount, bool close, bool flipNormal)
		{
            // Vertex count before doubling; copy i of the translated vertices sits at index i + n.
            int n = _vertices.Length;
            int baseTrianglesCount = TriangleIndices.Length;

            int i;

            System.Array.Resize(ref _vertices, n * 2);
            for (i = n; i < n * 2; i++)
                _vertices[i] = Utility.CreateVertex(nature,_vertices[i - n].X + amount.X, _vertices[i - n].Y + amount.Y, _vertices[i - n].Z + amount.Z);

            // Only free (boundary) edges get side walls, so a flat patch grows walls around its
            // outline only.
            IndexLine[] freeEdges = GetFreeEdges(TriangleIndices, true);

            // start creation of triangles for swept surface based on the edges of this base

            // calc triangles count for this mesh
            // * 2 because we need 2 triangles for every edge for swept surface
            int closeMultiplier = close ? 2 : 1; 
            // Two triangles per free edge, plus a second copy of the base triangles when closing:
            // one base triangle with three free edges gives 2 + 6 = 8 triangles.
            int totalNumOfTriangles = baseTrianglesCount * closeMultiplier + freeEdges.Length * 2;
            System.Array.Resize(ref TriangleIndices, totalNumOfTriangles);

            int ind = baseTrianglesCount;
            foreach (IndexLine l in freeEdges)
				AddQuadTriangles(TriangleIndices, nature, l.V1, l.V2, 0,1, n, ref ind);

            if(close)
            {
                // close mesh
                for (i = 0; i < baseTrianglesCount; i++)
                {
                    var t = TriangleIndices[i];
                    // The cap swaps V2 and V3 and shifts by n, so it faces away from the base
                    // triangles it was copied from.
                    TriangleIndices[ind++] = Utility.CreateTriangle(nature,t.V1 + n, t.V3 + n, t.V2 + n);
                }
            }

            if(flipNormal)
            {
                // After building, all triangles are flipped together when CheckNormalFlip reports
                // that they face the wrong way relative to the extrusion direction.
                if(Utility.CheckNormalFlip(TriangleIndices, _vertices, amount))
                    FlipNormal();
            }

            // Stale normals and edges are dropped, and a Free edge style becomes Sharp so edges
            // are produced for the new solid.
            cachedNormals = null;
            edgeLines = null;

            if (EdgeStyle == edgeStyleType.Free)
                edgeStyle = edgeStyleType.Sharp;

            RegenMode = regenType.RegenAndCompile;
        }
        /// <summary>
        /// Builds the side surface obtained by translating the polyline by the given vector.
        /// </summary>
        internal static void ComputeExtrusion(IList<Point3D> poli3d, Vector3D shapeNormal, bool closed, out Point3D[] vtCoords, out IndexTriangle[] tris, natureType nature)
        {
            // A closed profile repeats its first point at the end, so only Count − 1 distinct
            // points get vertices. A closed square given as 5 points gives 4 bottom and 4 top
            // vertices.
            int numminus = closed ? poli3d.Count - 1 : poli3d.Count;
            vtCoords = new Point3D[numminus * 2];
            for (int i = 0; i < numminus; i++)
                vtCoords[i] = poli3d[i];
            for (int i = 0; i < numminus; i++)
                vtCoords[i + numminus] = Utility.CreateVertex(nature,poli3d[i].X + shapeNormal.X, poli3d[i].Y + shapeNormal.Y, poli3d[i].Z + shapeNormal.Z);

            // Two triangles for each of the Count − 1 segments, whether or not the profile is
            // closed.
            int numMax = (poli3d.Count - 1) * 2;
            tris = new IndexTriangle[numMax];
            int j, k;
            int _1;
			int ind = 0;
            for (j = 0; j < poli3d.Count - 1; j++)
			{
				// The modulo wraps the next index: for the closed square, segment 3 joins vertex 3
				// to vertex 0. For an open profile j + 1 never reaches numminus, so there is no
				// wrap.
				k = j % numminus;
				_1 = (k + 1) % numminus;
				// Base rows are passed as 1,0 here, the reverse of ExtrudeVertices, so these side
				// triangles wind the opposite way for the same edge direction.
				AddQuadTriangles(tris, nature, k, _1, 1,0, numminus, ref ind);
			}
		}

		/// <summary>
		/// Joins several vertex and triangle lists into single arrays, shifting the triangle indices.
		/// </summary>
		private static void MergeMeshParts(IList<IList<Point3D>> vertices, IList<IList<IndexTriangle>> triangles, out Point3D[] mergedVertices, out IndexTriangle[] mergedTriangles, bool cloneTriangles)
		{
            // Part 0 keeps its indices; each later part is shifted by the total vertex count of
            // the parts before it. With parts of 8 and 6 vertices, the second part's (0,1,2)
            // becomes (8,9,10).
            int nVertexCount = vertices[0].Count;
            int nFaceCount = triangles[0].Count;
			for (int i = 1; i < vertices.Count; i++)
			{
				// With cloneTriangles the list slots get new plain IndexTriangle objects holding
				// only the shifted corners; otherwise the existing triangle objects are changed,
				// so the caller's triangles end up shifted too.
				if (cloneTriangles)
				{
					for (int j = 0; j < triangles[i].Count; j++)
					{
						IndexTriangle tri = triangles[i][j];
						triangles[i][j] = new IndexTriangle(tri.V1 + nVertexCount, tri.V2 + nVertexCount, tri.V3 + nVertexCount);
					}
				}
				else
				{
					foreach (IndexTriangle tri in triangles[i])
					{
						tri.V1 = tri.V1 + nVertexCount;
						tri.V2 = tri.V2 + nVertexCount;
						tri.V3 = tri.V3 + nVertexCount;
					}
				}
				nVertexCount += vertices[i].Count;
				nFaceCount += triangles[i].Count;
			}
			
			// Vertices and triangles are copied in part order, which matches the offsets applied
			// above.
			mergedVertices = new Point3D[nVertexCount];
			mergedTriangles = new IndexTriangle[nFaceCount];
			
			int k = 0;
			int r = 0;
			for(int i=0; i<vertices.Count; i++)
			{
				foreach(Point3D p in vertices[i])
					mergedVertices[k++] = p;
				foreach(IndexTriangle t in triangles[i])
					mergedTriangles[r++] = t;
			}
		}

		/// <summary>
		/// Replacing the vertices re-infers the nature and clears normals and edges, since the old
		/// ones may not match the new points.
		/// </summary>
		public override Point3D[] Vertices
		{
			get
			{
				return _vertices;
			}
            set
            {
                _vertices = value;
                InferNature();
                Normals = null;
                Edges = null;
                RegenMode = regenType.RegenAndCompile;
            }
        }
		/// <summary>
		/// Triangles of the mesh, as indices into the vertices.
		/// </summary>
		public IndexTriangle[] Triangles
		{
			get
			{
				return TriangleIndices;
			}
			set
			{
                // Same invalidation as for Vertices, because normals and edges depend on the
                // triangle connectivity.
                TriangleIndices = value;
                InferNature();
                Normals = null;
                Edges = null;
                RegenMode = regenType.RegenAndCompile;
			}
		}
        public IndexLine[] Edges 
		{ 
			get 
			{ 
				return edgeLines; 
			}
            // Setting edges needs only a recompile, so a mesh that needed nothing is raised to
            // CompileOnly and a stronger pending mode is left as it is.
            set
            {
                edgeLines = value;
                if (RegenMode == regenType.NotNeeded)
                    RegenMode = regenType.CompileOnly;
            }
        }

        public normalAveragingType NormalAveragingMode
        {
            get { return normalAveraging; }
            set
            {
                // Cached normals are dropped only when the averaging mode really changes; a full
                // regeneration is requested either way.
                if (value != normalAveraging)
                {
                    cachedNormals = null;
                }
                normalAveraging = value;
                RegenMode = regenType.RegenAndCompile;
            }
        }

        public double SmoothingAngle
        {
            get { return AngleThreshold; }
            set
            {
                // Zero or negative angles fall back to π/6 (30 degrees) instead of being kept.
                AngleThreshold = value;
                if (AngleThreshold <= 0)
                {
                    AngleThreshold = Math.PI / 6;
                }
                RegenMode = regenType.RegenAndCompile;
            }
        }

        public edgeStyleType EdgeStyle
        {
            get { return edgeStyle; }
            // Any change of edge style asks for a full regeneration.
            set { edgeStyle = value; RegenMode = regenType.RegenAndCompile; }
        }

		public Vector3D[] Normals 
		{ 
			get 
			{ 
                return cachedNormals;
			}
			// A mesh that needed nothing only recompiles; any pending state is raised to a full
			// regeneration.
			set
			{
                cachedNormals = value;

                if (RegenMode == regenType.NotNeeded)
                    RegenMode = regenType.CompileOnly;
                else
                    RegenMode = regenType.RegenAndCompile;
			}
		}

        public natureType MeshNature => nature;

        /// <summary>
        /// Vertex values on the uv parametric plane.
        /// </summary>
        public PointF[] TextureCoords
        {
            get { return textureCoords; }
            
            // Follows the same RegenMode rule as the Normals setter.
            set
            {
                textureCoords = value;
                if (RegenMode == regenType.NotNeeded)
                    RegenMode = regenType.CompileOnly;
                else
                    RegenMode = regenType.RegenAndCompile;
            }
        }

        /// <summary>
        /// Revolves the mesh's own vertices as the profile; closed and lightweight meshes are
        /// refused, as in ExtrudePlanar.
        /// </summary>
        public void RevolvePlanar(double startAngle, double deltaAngle, Vector3D axis, Point3D center, int slices, natureType natureType)
        {
            if (IsClosed)
                throw new EyeshotException("This mesh is already closed.");

            if (LightWeight)
                throw new EyeshotException("Cannot extrude a light weight mesh.");

            RevolveVertices(_vertices, startAngle, deltaAngle, axis, center, slices, true, natureType);
        }

        #region Private methods
        /// <summary>
        /// Copies the points and repeats the first one at the end, so the list needs at least one
        /// point; [A,B,C] becomes [A,B,C,A].
        /// </summary>
        private static IList<T> AppendClosingPoint<T>(IList<T> vertici) where T:Point2D
        {
            List<T> result = new List<T>(vertici.Count + 1);
            for (int j = 0; j < vertici.Count; j++)
                result.Add(vertici[j]);
            result.Add(vertici[0]);
            return result;
        }

        /// <summary>
        /// Outer and inner profiles are revolved separately and joined by MergeMeshParts, the same
        /// pattern as CreateExtrudedMesh.
        /// </summary>
        private static T CreateRevolvedMesh<T>(IList<Point3D> poli3d, IList<IList<Point3D>> innerPoli3ds, double startAngle, double deltaAngle, Vector3D axis, Point3D center, int slices, natureType nature) where T : Mesh, new()
        {
            var result = new T();
            result.SetNature(nature, edgeStyleType.Sharp);
            RevolveSection(poli3d, startAngle, deltaAngle, axis, center, slices, out result._vertices, out result.TriangleIndices, nature);

            if (innerPoli3ds != null)
            {

                Point3D[][] vertices = new Point3D[innerPoli3ds.Count + 1][];
                IndexTriangle[][] triangles = new IndexTriangle[innerPoli3ds.Count + 1][];
                vertices[0] = result._vertices;
                triangles[0] = result.TriangleIndices;
                for (int i = 0; i < innerPoli3ds.Count; i++)
                    RevolveSection(innerPoli3ds[i], startAngle, deltaAngle, axis, center, slices, out vertices[i + 1], out triangles[i + 1], nature);

                MergeMeshParts(vertices, triangles, out result._vertices, out result.TriangleIndices, false);
            }

            return result;
        }

        private static void RevolveSection(IList<Point3D> poli3d, double startAngle, double deltaAngle, Vector3D axe, Point3D center, int numFaces, out Point3D[] vtCoords, out IndexTriangle[] tris, natureType meshNature)
        {
            bool closed = Utility.IsClosedProfile(poli3d);
            ComputeRevolution(poli3d, startAngle, deltaAngle, axe, center, numFaces, closed, meshNature, out vtCoords, out tris);
        }

        private void RevolveVertices(IList<Point3D> profile, double startAngle, double deltaAngle, Vector3D axis, Point3D center, int slices, bool close, natureType meshNature)
        {
            // Ring size; ring r occupies indices r·count to r·count + count − 1 of the new vertex
            // array.
            int count = profile.Count;
            int baseTrianglesCount = TriangleIndices != null ? TriangleIndices.Length : 0;
            int ringCount = slices + 1;

            // With Doilbordi true and a start angle of 0, ring 0 keeps the original points, so the
            // existing base triangles stay valid without reindexing.
            _vertices = BuildRevolvedVertices(profile, startAngle, deltaAngle, axis, center, slices, count, ringCount, meshNature, true);

            IndexLine[] freeEdges = GetFreeEdges(TriangleIndices, true);

            int closeMultiplier = close ? 2 : 1;
            // Each free edge adds two triangles per slice: 4 free edges and 8 slices give 64 side
            // triangles on top of the base.
            int totalNumOfTriangles = baseTrianglesCount * closeMultiplier + freeEdges.Length * slices * 2;
            System.Array.Resize(ref TriangleIndices, totalNumOfTriangles);

            int ind = baseTrianglesCount;
            foreach (IndexLine l in freeEdges)
            {
                for (int j = 0; j < slices; j++)
                    AddQuadTriangles(TriangleIndices, meshNature, l.V1, l.V2, j, j + 1, count, ref ind);
            }

            if (close)
            {
                // With count 4 and 8 slices, the last ring starts at index 32, and the cap copies
                // the base triangles there with reversed winding.
                int lastRing = slices * count;
                for (int i = 0; i < baseTrianglesCount; i++)
                {
                    var t = TriangleIndices[i];
                    TriangleIndices[ind++] = Utility.CreateTriangle(meshNature, t.V1 + lastRing, t.V3 + lastRing, t.V2 + lastRing);
                }

                // FlipOutward then fixes the orientation of the closed result as a whole.
                FlipOutward();
            }

            cachedNormals = null;
            edgeLines = null;
            RegenMode = regenType.RegenAndCompile;
        }

        internal static void ComputeRevolution(IList<Point3D> poli3d, double startAngle, double deltaAngle, Vector3D axe, Point3D center, int numFaces, bool closed, natureType meshNature, out Point3D[] vtCoords, out IndexTriangle[] tris)
        {
            // A sweep of a full turn or more wraps around, so it stores numFaces rings with no
            // duplicate seam ring; a partial sweep stores numFaces + 1 rings.
            bool noend = Math.Abs(deltaAngle) >= Math.PI * 2;
            int ci;
            int nend = closed ? poli3d.Count - 1 : poli3d.Count;
            int nendx = noend ? numFaces : numFaces + 1;
            vtCoords = BuildRevolvedVertices(poli3d, startAngle, deltaAngle, axe, center, numFaces, nend, nendx, meshNature, false);

            int ncurv, ci2;
            int nmax = (poli3d.Count - 1) * numFaces * 2;
            tris = new IndexTriangle[nmax];

            int n, n2, _1;
            int ind = 0;
            // A full turn makes nendx bands, and (ci + 1) % nendx joins the last ring back to ring
            // 0; a partial sweep makes nendx − 1. Both give numFaces bands, matching nmax.
            for (n = noend ? nendx : nendx - 1, ci = 0; ci < n; ci++)
            {
                _1 = (ci + 1) % nendx;
                for (ncurv = 0; ncurv < poli3d.Count - 1; ncurv++)
                {
                    // Same profile wrap as ComputeExtrusion: a closed profile of 5 points (4
                    // distinct), revolved a full turn in 12 faces, gives 48 vertices and 12·4·2 =
                    // 96 triangles.
                    ci2 = ncurv % nend;
                    n2 = (ci2 + 1) % nend;
                    AddQuadTriangles(tris, meshNature, ci2, n2, ci, _1, nend, ref ind);
                }
            }
        }

        internal static Point3D[] BuildRevolvedVertices(IList<Point3D> otrsVertices, double startAngle, double deltaAngle, Vector3D axis, Point3D center, int numFaces, int numCurrentVertices, int numRevertices, natureType meshNature, bool Doilbordi)
        {
            int i, j;
            Vector3D A, B;
            double dist;
            int n, k;
            Point3D[] vertices;

            // Angles are taken from the interval returned by FixRevAngle, and each face covers
            // Length / numFaces of it.
            Interval riv = Utility.FixRevAngle(startAngle, deltaAngle);

            vertices = new Point3D[numCurrentVertices * numRevertices];

            // Ring 0 starts as the profile points themselves; later rings are written at
            // ring·numCurrentVertices + point.
            for (k = 0; k < numCurrentVertices; k++)
                vertices[k] = otrsVertices[k];

            axis.Normalize();

            int steps = numFaces + 1;
            double[] cf = new double[steps];
            double[] sf = new double[steps];
            double a = riv.Low;
            double dA = riv.Length / numFaces;
            // Only numRevertices angles are needed, which is never more than numFaces + 1, the
            // size of the cosine and sine tables.
            for (i = 0; i < numRevertices; i++)
            {
                cf[i] = Math.Cos(a);
                sf[i] = Math.Sin(a);
                a += dA;
            }

            Segment3D cAsseLine = new Segment3D(center, center + axis);

            int indn;
            // Ring 0 is recomputed unless the sweep starts at angle 0 and the caller asked to keep
            // the originals.
            if (riv.Low == 0 && Doilbordi)
                indn = 1;
            else
                indn = 0;
            for (j = 0; j < numCurrentVertices; j++)
            {
                Point3D P, M;

                // Each point is split into its foot P on the axis line and a radial offset; it is
                // rotated as P + dist·(cos·A + sin·B), where B = axis × A is a second in-plane
                // direction at right angles to A.
                M = vertices[j];
                P = M.ProjectTo(cAsseLine);

                A = Vector3D.Subtract(M, P);
                dist = A.Length;
                // A point on the axis has distance 0, so A is zeroed and every ring puts that
                // point at P, which leaves degenerate triangles at the axis.
                if (dist > 0)
                    A.Normalize();
                else
                    A.Zero();

                B = Vector3D.Cross(axis, A);

                for (i = indn; i < numRevertices; i++)
                {
                    // Ring-major layout: with 4 points per ring, point 1 of ring 2 is at index 9.
                    n = i * numCurrentVertices + j;
                    vertices[n] = Utility.CreateVertex(meshNature, P.X + dist * cf[i] * A.X + dist * sf[i] * B.X,
                                                                   P.Y + dist * cf[i] * A.Y + dist * sf[i] * B.Y,
                                                                   P.Z + dist * cf[i] * A.Z + dist * sf[i] * B.Z);
                }
            }

            return vertices;
        }

        /// <summary>
        /// Takes two indices a1, a2 inside a block and two block numbers base1, base2, and writes
        /// the two triangles of the quad between them; both triangles share the diagonal from a1 in
        /// block base1 to a2 in block base2. The caller must have sized the array, and index
        /// advances by 2.
        /// </summary>
        internal static void AddQuadTriangles(IndexTriangle[] triangles, natureType meshNature, int a1, int a2, int base1, int base2, int blockSize, ref int index)
        {
            triangles[index++] = Utility.CreateTriangle(meshNature,a1 + base1 * blockSize, a2 + base2 * blockSize, a2 + base1 * blockSize);
            triangles[index++] = Utility.CreateTriangle(meshNature,a1 + base1 * blockSize, a1 + base2 * blockSize, a2 + base2 * blockSize);
        }

        #endregion



        /// <summary>
        /// Creates a Sphere.
        /// </summary>
        /// <returns>A new Mesh Object in form of a Sphere.</returns>
        public static Mesh CreateSphere(double radius, int slices, int stacks)
        {
            // Uses the RichPlain nature by default.
            return CreateSphere<Mesh>(radius, slices, stacks);
        }

        public static Mesh CreateSphere(double radius, int slices, int stacks, natureType meshNature)
        {
            return CreateSphere<Mesh>(radius, slices, stacks, meshNature);
        }

        public static T CreateSphere<T>(double radius, int slices, int stacks) where T:Mesh, new()
        {
            return CreateSphere<T>(radius, slices, stacks, natureType.RichPlain);
        }

        /// <summary>
        /// The nature is set before generation because it decides the vertex and triangle types and
        /// whether texture coordinates are requested.
        /// </summary>
        public static T CreateSphere<T>(double radius, int slices, int stacks, natureType meshNature) where T:Mesh, new()
        {
            T m = new T();
            m.SetNature(meshNature,edgeStyleType.None);

            // GenerateSphere returns false for invalid sizes, which is reported here as an
            // exception.
            if (!m.GenerateSphere(radius, slices, stacks))
                throw new Exception("Error calculating sphere");

            m.UpdateBoundingBox(null);
            // Geometry and normals are already built, so only a compile is requested.
            m.RegenMode = regenType.CompileOnly;
            return m;
        }
        internal bool GenerateSphere(double radius, int slices, int stacks)
        {
            // Rejects a radius below the zero tolerance, fewer than 3 slices or fewer than 2
            // stacks.
            if (radius < Utility.ZeroTolerance || slices < 3 || stacks < 2) return false;

            bool askTexture = true;
            // Plain, ColorPlain and MulticolorPlain natures get no texture coordinates, and their
            // normals are recomputed with UpdateNormals after generation.
            if (nature == natureType.Plain || nature == natureType.ColorPlain || nature == natureType.MulticolorPlain)
                askTexture = false;
            PointF[] cmTe;
            UtilityEx.GenerateSphere(nature, radius, slices, stacks, askTexture, false, out _vertices, out TriangleIndices, out cachedNormals, out cmTe);
            if (!askTexture)
                UpdateNormals();
            return true;
        }
        #region Merging
        /// <summary>
        /// The first non-null mesh becomes the result and is changed in place; the others are
        /// appended to it without welding or edge work, which is done once at the end. An empty
        /// array, or one holding only nulls, returns null.
        /// </summary>
        private static T MergeAll<T>(T[] meshes) where T:Mesh, new()
        {
            T result = null;

            foreach(var m in meshes)
            {
                if (m == null)
                    continue;

                if (result == null)
                    result = m;
                else
                    result.MergeWith(m, false, false);
            }
            
            if(result != null)
            {
                // Edges are set to the free edges of the merged triangles before the single weld.
                result.Edges = result.GetFreeEdges(result.Triangles, false);
                result.Weld();
            }

            return result;
        }
        
		/// <summary>
		/// Rows of the curve's vertices are filled in this order: an optional world-transformed row
		/// first, then one row per clipping plane, then an optional clipping-transformed row last.
		/// A curve with 10 vertices, closed, gives 11 per row; 3 planes and both transforms give 5
		/// rows and 55 vertices.
		/// </summary>
		private static void BuildSweepVertices(ICurve c, Transformation worldXform, Transformation clippingXform, Plane[] clippingPlanes, double chordTolerance, out Point3D[] vertices)
		{
			Entity curve = (Entity)((Entity)c).Clone();
			curve.Regen(chordTolerance);

			// A closed curve gets one extra slot per row, filled with a copy of its first vertex
			// so the row closes on itself.
			int baseCurveVertexCount = (((ICurve)curve).IsClosed) ? curve.Vertices.Length + 1 : curve.Vertices.Length;

			int clippingPlaneCount = clippingPlanes.Length;
            int j, contaCurve, m, j2;
            ICurve ft, ft2;
            int p;

            p = 0;
            m = 0;
            if (worldXform != null) m++;
            if (clippingXform != null) m++;

            vertices = new Point3D[baseCurveVertexCount * (clippingPlaneCount + m)];

			// apply world transform
			if (worldXform != null)
			{
				ft = (ICurve)curve.Clone();
				((Entity)ft).TransformBy(worldXform);
				((Entity)ft).Regen(chordTolerance);
				// When the world row exists it takes row 0, so the plane rows start at row p = 1.
				p++;

                for (j = 0; j < baseCurveVertexCount; j++)
                {
                    if (!ft.IsClosed || j < baseCurveVertexCount - 1)
                        vertices[j] = (Point3D)((Entity)ft).Vertices[j].Clone();
                    else
                        vertices[j] = (Point3D)((Entity)ft).Vertices[0].Clone();
                }
            }

			// apply the clipping planes
			for (int i = 0; i < clippingPlaneCount; i++)
			{
				// The curve is rotated from the previous plane to the current one, so the moves
				// add up and the curve is always placed on plane i.
				if (i > 0)
				{
					Transformation xmrPiano = new Transformation();
					xmrPiano.Rotation(clippingPlanes[i - 1], clippingPlanes[i]);
					curve.TransformBy(xmrPiano);
				}

				curve.Regen(chordTolerance);

                for (contaCurve = 0; contaCurve < baseCurveVertexCount; contaCurve++)
                {
                    if (!((ICurve)curve).IsClosed || contaCurve < baseCurveVertexCount - 1)
                        vertices[(contaCurve) + (i + p) * baseCurveVertexCount] = (Point3D)curve.Vertices[contaCurve].Clone();
                    else
                        vertices[(contaCurve) + (i + p) * baseCurveVertexCount] = (Point3D)curve.Vertices[0].Clone();
                }
            }

            // apply clipping transform
            if (clippingXform != null)
			{
				// The clipping transform is applied to a clone of the curve as left on the last
				// plane, and its vertices fill the final row.
				ft2 = (ICurve)curve.Clone();
				((Entity)ft2).TransformBy(clippingXform);
				((Entity)ft2).Regen(chordTolerance);

				for (j2 = 0; j2 < baseCurveVertexCount; j2++)
				{
					if (!ft2.IsClosed || j2 < baseCurveVertexCount - 1)
						vertices[vertices.Length - baseCurveVertexCount + j2] = (Point3D)((Entity)ft2).Vertices[j2].Clone();
					else
						vertices[vertices.Length - baseCurveVertexCount + j2] = (Point3D)((Entity)ft2).Vertices[0].Clone();
				}
			}
		}
        
        private static void BuildGridTriangles(Point3D[] vtCoords, int numCurveVertices, int numFaces, natureType meshNature, out IndexTriangle[] tris)
        {
            // numFaces is the number of rows, so the grid has (numCurveVertices − 1)·(numFaces −
            // 1) quads with two triangles each.
            tris = new IndexTriangle[(numCurveVertices - 1) * (numFaces - 1) * 2];

            int ind = 0;
            for (int c = 0; c < vtCoords.Length - numCurveVertices; c++)
            {
                // Vertices in the last column start no quad, and the loop bound skips the last
                // row: 4 per row and 3 rows give 6 quads and 12 triangles.
                if (c % numCurveVertices != numCurveVertices - 1)
                {
                    tris[ind++] = Utility.CreateTriangle(meshNature, c + numCurveVertices, c, c + 1);
                    tris[ind++] = Utility.CreateTriangle(meshNature, c + numCurveVertices, c + 1, c + numCurveVertices + 1);
                }
            }
        }

        private static void IntersectPlanes(Mesh mesh, Plane[] planes, int start, int end, int stride)
        {
            // The bounding box is needed for the tolerance, so the mesh is regenerated when its
            // box has not been set yet.
            if (mesh.BoxMin == null || mesh.BoxMax == null)
                mesh.Regen(0);

            double tolerance = mesh.BoxSize.Diagonal;
            foreach (Plane plane in planes)
            {
                if (plane != null)
                {
                    // Each vertex i in [start, end) is paired with i + stride, and every non-null
                    // plane clips each pair in turn, changing the mesh's vertex array in place.
                    for (int i = start; i < end; i++)
                        ClipSegmentToPlane(mesh.Vertices, plane, i, i + stride, tolerance);
                }
            }
        }

        private static bool ClipSegmentToPlane(Point3D[] points, Plane plane, int first, int second, double tolerance)
        {
            // Signed distance of the first point, used to decide which end moves.
            double distance = plane.DistanceTo(points[first]);
            Segment3D segment = new Segment3D(points[first], points[second]);
            Point3D intersection;
            bool intersects = segment.IntersectWith(plane, out intersection);
            if (intersects)
            {
                // For a crossing segment, the second point moves to the intersection when the
                // first point is on the negative side or within tolerance; otherwise the first
                // point moves there.
                if (distance < 0 || Math.Abs(distance) <= tolerance)
                    points[second] = intersection;
                else
                    points[first] = intersection;
            }
            else if (plane.DistanceTo(points[second]) > distance)
                points[second] = (Point3D)points[first].Clone();
            else
                points[first] = (Point3D)points[second].Clone();

            return intersects;
        }
        #endregion
    }
}
