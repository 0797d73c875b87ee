/*
 * Exports a mesh as OBJ text and STL facets, reports its properties and mass, and grows face
 * selections outward from a picked triangle across neighbours with similar normals. The OBJ writer
 * emits vertex, normal and texture rows, then face rows whose layout depends on the mesh nature,
 * and advances the caller's running offsets so the next object's indices continue after this
 * one's. Face picking builds per-vertex shared-edge lists once, then walks triangles depth-first
 * through a pending list. LightWeight drops cached edge data, and selection status resets the
 * selection mode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Linq;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
    public partial class Mesh : Entity, IFace, IFaceSelectable, IMeshData
    {
        /// <summary>
        /// The offsets are shared across every object written to the same file: they enter as the
        /// count of rows already written and leave increased by this mesh's counts. Example: if
        /// earlier objects wrote 8 vertices, vertexOffset is 8 and this mesh's local vertex 0 is
        /// written as index 9.
        /// </summary>
        internal override void WriteObjContent(ref int objectIndex, TextWriter objWriter, ref int vertexOffset, ref int texCoordOffset, ref int normalOffset, TextWriter mtlWriter, LayerKeyedCollection layers, string name, MaterialKeyedCollection materials, double scaleFactor, double tolerance, BlockKeyedCollection blocks, linearUnitsType units)
        {
            // An empty mesh writes nothing and leaves all three offsets unchanged.
            if (_vertices == null || _vertices.Length == 0)
                return;

            // A single material switch is written up front unless the mesh is textured (it names
            // its own material below) or colour-based (it switches material per colour run below).
            if ((_meshNature != natureType.RichPlain && _meshNature != natureType.RichSmooth) || TextureCoords == null)
            {
                if (_meshNature != natureType.ColorPlain && _meshNature != natureType.ColorSmooth)
                    WriteUsemtl(objectIndex, objWriter, mtlWriter, layers);
            }

            NumberFormatInfo invariant = CultureInfo.InvariantCulture.NumberFormat;
            string numberFormat = StringResolver.Lookup(966133613);
            string separator = StringResolver.Lookup(966152686);
            string normalSeparator = StringResolver.Lookup(965881772);
            string textureSeparator = StringResolver.Lookup(966165531);
            string facePrefix = StringResolver.Lookup(965871396);

            // Only the first vertex is checked, so when it is a PointRGB the cast in the loop
            // needs every vertex to be one.
            bool hasColors = _vertices[0] is PointRGB;

            foreach (Point3D point in _vertices)
            {
                string line = StringResolver.Lookup(965871403) + point.X.ToString(numberFormat, invariant) + separator + point.Y.ToString(numberFormat, invariant) + separator + point.Z.ToString(numberFormat, invariant);

                if (hasColors)
                {
                    PointRGB colored = (PointRGB)point;
                    // Byte channels are scaled to the 0–1 range, e.g. R = 255 gives 1 and R = 51
                    // gives 0.2.
                    double red = colored.R / 255f;
                    double green = colored.G / 255f;
                    double blue = colored.B / 255f;
                    line = line + separator + red.ToString(numberFormat, invariant) + separator + green.ToString(numberFormat, invariant) + separator + blue.ToString(numberFormat, invariant);
                }

                objWriter.WriteLine(line);
            }

            // Normal and texture rows are written only when the arrays exist; their order is what
            // the face indices below point into.
            if (_normals != null)
            {
                foreach (Vector3D normal in _normals)
                    objWriter.WriteLine(StringResolver.Lookup(965881847) + normal.X.ToString(numberFormat, invariant) + separator + normal.Y.ToString(numberFormat, invariant) + separator + normal.Z.ToString(numberFormat, invariant));
            }

            if (_texCoords != null)
            {
                foreach (PointF texCoord in _texCoords)
                    objWriter.WriteLine(StringResolver.Lookup(965881793) + texCoord.X.ToString(numberFormat, invariant) + separator + texCoord.Y.ToString(numberFormat, invariant));
            }

            // Indices in the file start at 1 and run across objects, so each local index is
            // shifted by the previous count plus one.
            int vertexBase = vertexOffset + 1;
            int texCoordBase = texCoordOffset + 1;
            int normalBase = normalOffset + 1;
            string materialIndex = objectIndex.ToString();

            // Builds one face row from three vertex/normal index pairs, using the bases above to
            // turn local indices into file indices.
            Func<int, int, int, int, int, int, string> face = (v1, n1, v2, n2, v3, n3) =>
                facePrefix + (v1 + vertexBase) + normalSeparator + (n1 + normalBase) +
                separator + (v2 + vertexBase) + normalSeparator + (n2 + normalBase) +
                separator + (v3 + vertexBase) + normalSeparator + (n3 + normalBase);

            // Same as face but with a texture index between each vertex and normal index.
            Func<int, int, int, int, int, int, int, int, int, string> texturedFace = (v1, t1, n1, v2, t2, n2, v3, t3, n3) =>
                facePrefix + (v1 + vertexBase) + textureSeparator + (t1 + texCoordBase) + textureSeparator + (n1 + normalBase) +
                separator + (v2 + vertexBase) + textureSeparator + (t2 + texCoordBase) + textureSeparator + (n2 + normalBase) +
                separator + (v3 + vertexBase) + textureSeparator + (t3 + texCoordBase) + textureSeparator + (n3 + normalBase);

            switch (_meshNature)
            {
                // Plain colour meshes keep one normal per triangle, so the triangle index i
                // doubles as the normal index.
                case natureType.ColorPlain:
                {
                    // writtenColors keeps each colour's material from being defined twice in the
                    // material output, and currentColor writes a switch line only when the colour
                    // changes. Example: triangle colours red, red, blue, red give two material
                    // definitions (red, blue) and three switch lines (red, blue, red).
                    List<Color> writtenColors = new List<Color>();
                    // Color.Empty never equals a FromArgb colour, which always has alpha 255, so
                    // the first triangle always writes a switch line.
                    Color currentColor = Color.Empty;
                    for (int i = 0; i < _triangles.Length; i++)
                    {
                        ColorTriangle triangle = (ColorTriangle)_triangles[i];
                        Color color = Color.FromArgb(triangle.R, triangle.G, triangle.B);
                        if (color != currentColor)
                        {
                            if (!writtenColors.Contains(color))
                            {
                                // The material name joins the object index and the colour name,
                                // keeping colours from different objects apart.
                                new devDept.Eyeshot.Material(string.Empty, color).WriteObj(StringResolver.Lookup(965874025) + materialIndex + StringResolver.Lookup(965881819) + color.Name, mtlWriter, null);
                                writtenColors.Add(color);
                            }
                            objWriter.WriteLine(StringResolver.Lookup(965874023) + materialIndex + StringResolver.Lookup(965881819) + color.Name);
                            currentColor = color;
                        }
                        objWriter.WriteLine(face(triangle.V1, i, triangle.V2, i, triangle.V3, i));
                    }
                    break;
                }
                case natureType.Plain:
                case natureType.MulticolorPlain:
                {
                    for (int i = 0; i < _triangles.Length; i++)
                    {
                        IndexTriangle triangle = _triangles[i];
                        objWriter.WriteLine(face(triangle.V1, i, triangle.V2, i, triangle.V3, i));
                    }
                    break;
                }
                // Smooth colour triangles carry their own normal indices, so faces use N1–N3
                // instead of the triangle index.
                case natureType.ColorSmooth:
                {
                    List<Color> writtenColors = new List<Color>();
                    Color currentColor = Color.Empty;
                    for (int i = 0; i < _triangles.Length; i++)
                    {
                        ColorSmoothTriangle triangle = (ColorSmoothTriangle)_triangles[i];
                        Color color = Color.FromArgb(triangle.R, triangle.G, triangle.B);
                        if (color != currentColor)
                        {
                            if (!writtenColors.Contains(color))
                            {
                                new devDept.Eyeshot.Material(string.Empty, color).WriteObj(StringResolver.Lookup(965874025) + materialIndex + StringResolver.Lookup(965881819) + color.Name, mtlWriter, null);
                                writtenColors.Add(color);
                            }
                            objWriter.WriteLine(StringResolver.Lookup(965874023) + materialIndex + StringResolver.Lookup(965881819) + color.Name);
                            currentColor = color;
                        }
                        objWriter.WriteLine(face(triangle.V1, triangle.N1, triangle.V2, triangle.N2, triangle.V3, triangle.N3));
                    }
                    break;
                }
                // Smooth natures take per-corner normal indices from the triangles; the cast
                // requires every triangle to be a SmoothTriangle.
                case natureType.Smooth:
                case natureType.MulticolorSmooth:
                {
                    foreach (IndexTriangle indexTriangle in _triangles)
                    {
                        SmoothTriangle triangle = (SmoothTriangle)indexTriangle;
                        objWriter.WriteLine(face(triangle.V1, triangle.N1, triangle.V2, triangle.N2, triangle.V3, triangle.N3));
                    }
                    break;
                }
                // With texture coordinates the mesh's own material is used and each corner gets a
                // texture index; the normal index stays the triangle index. Without them the mesh
                // is written like a plain mesh.
                case natureType.RichPlain:
                {
                    if (_texCoords != null)
                    {
                        WriteUsemtl(MaterialName, objWriter);
                        for (int i = 0; i < _triangles.Length; i++)
                        {
                            RichTriangle triangle = (RichTriangle)_triangles[i];
                            objWriter.WriteLine(texturedFace(triangle.V1, triangle.T1, i, triangle.V2, triangle.T2, i, triangle.V3, triangle.T3, i));
                        }
                    }
                    else
                    {
                        for (int i = 0; i < _triangles.Length; i++)
                        {
                            IndexTriangle triangle = _triangles[i];
                            objWriter.WriteLine(face(triangle.V1, i, triangle.V2, i, triangle.V3, i));
                        }
                    }
                    break;
                }
                // Textured smooth meshes write vertex, texture and normal indices per corner;
                // without textures they fall back to smooth faces.
                case natureType.RichSmooth:
                {
                    if (_texCoords != null)
                    {
                        WriteUsemtl(MaterialName, objWriter);
                        for (int i = 0; i < _triangles.Length; i++)
                        {
                            RichSmoothTriangle triangle = (RichSmoothTriangle)_triangles[i];
                            objWriter.WriteLine(texturedFace(triangle.V1, triangle.T1, triangle.N1, triangle.V2, triangle.T2, triangle.N2, triangle.V3, triangle.T3, triangle.N3));
                        }
                    }
                    else
                    {
                        foreach (IndexTriangle indexTriangle in _triangles)
                        {
                            SmoothTriangle triangle = (SmoothTriangle)indexTriangle;
                            objWriter.WriteLine(face(triangle.V1, triangle.N1, triangle.V2, triangle.N2, triangle.V3, triangle.N3));
                        }
                    }
                    break;
                }
            }

            // Offsets grow by the full array lengths, matching the rows written above, so the next
            // object's indices line up.
            vertexOffset += _vertices.Length;
            if (_texCoords != null)
                texCoordOffset += _texCoords.Length;
            if (_normals != null)
                normalOffset += _normals.Length;
        }

        /// <summary>
        /// Writes a header, one facet per triangle in array order, then a footer; the index
        /// argument is passed only to the header.
        /// </summary>
        internal override void WriteTriangleRecords(TextWriter writer, int index, double scaleFactor, double tolerance, BlockKeyedCollection blocks)
        {
            WriteStlHeader(writer, index);
            for (int i = 0; i < _triangles.Length; i++)
            {
                IndexTriangle triangle = _triangles[i];
                Vector3D normal;
                // Plain natures store one normal per triangle and reuse it; all other natures
                // build the facet normal from the triangle's three corner points.
                switch (_meshNature)
                {
                    case natureType.Plain:
                    case natureType.RichPlain:
                    case natureType.ColorPlain:
                    case natureType.MulticolorPlain:
                        normal = _normals[i];
                        break;
                    default:
                        normal = new Vector3D(_vertices[triangle.V1], _vertices[triangle.V2], _vertices[triangle.V3]);
                        break;
                }
                WriteStlFacet(_vertices[triangle.V1], _vertices[triangle.V2], _vertices[triangle.V3], normal, writer);
            }
            WriteStlFooter(writer);
        }

        internal override SilhoWireData PreProcessSilhouette(PreProcessSilhouettesParams data)
        {
            // Lightweight meshes have no edge data, so no silhouette data is produced and null is
            // returned.
            if (!LightWeight)
                return HiddenLinesView.ComputeSilhouetteWireData(this, data.Parents, Vertices, Triangles, Edges, IsClosed, 0d);

            return null;
        }

        public override string Dump(linearUnitsType linearUnits = default(linearUnitsType), massUnitsType massUnits = default(massUnitsType), LayerKeyedCollection layers = null, MaterialKeyedCollection materials = null, BlockKeyedCollection blocks = null)
        {
            // Layers and blocks are not passed to the base dump, although layers are still used
            // below to resolve the material for the mass.
            StringBuilder sb = new StringBuilder(base.Dump(linearUnits, massUnits, null, materials, null));
            sb.AppendLine(StringResolver.Lookup(965881765) + _meshNature.ToString());
            sb.AppendLine(StringResolver.Lookup(965877175) + IsClosed.ToString());
            sb.AppendLine(StringResolver.Lookup(965881738) + _edgeStyle.ToString());
            sb.AppendLine(StringResolver.Lookup(965881757) + NormalAveragingMode.ToString());
            sb.AppendLine(StringResolver.Lookup(965881724) + _triangles.Length.ToString());
            // A mesh without edges reports 0 rather than failing.
            sb.AppendLine(StringResolver.Lookup(965881688) + (_edges != null ? _edges.Length : 0).ToString());
            sb.AppendLine(StringResolver.Lookup(965881632) + _smoothingAngle.ToString());
            // The texture coordinate count appears only when the mesh has texture coordinates.
            if (_texCoords != null)
                sb.AppendLine(StringResolver.Lookup(965881608) + _texCoords.Length.ToString());

            Point3D areaCentroid, volumeCentroid;
            double density;
            // Area and volume each return their own centroid; mass uses the material resolved from
            // the given collections and reports the density after unit conversion.
            return AppendMassProperties(sb, GetArea(out areaCentroid), areaCentroid, GetVolume(out volumeCentroid), volumeCentroid, GetMass(ResolveMaterial(null, materials, layers), linearUnits, massUnits, out density), density, linearUnits, massUnits, materials, layers).ToString();
        }

        public double GetArea(out Point3D centroid)
        {
            return UtilityEx.ComputeMeshArea(GetPolygonMeshes(), out centroid);
        }

        public double GetVolume(out Point3D centroid)
        {
            return UtilityEx.ComputeMeshVolume(GetPolygonMeshes(), out centroid);
        }

        public double GetMass(devDept.Eyeshot.Material material, linearUnitsType linearUnits, massUnitsType massUnits, out double convertedDensity)
        {
            Point3D centroid;
            // Mass is derived from the enclosed volume scaled by the material density; the volume
            // centroid is discarded.
            return UtilityEx.ScaleByMaterialDensity(material, MaterialName, massUnits, linearUnits, GetVolume(out centroid), out convertedDensity);
        }

        public bool LightWeight
        {
            get { return _lightWeight; }
            set
            {
                // Only a switch from lightweight back to full asks for regeneration and
                // recompilation, so the dropped edge data gets rebuilt.
                if (value != _lightWeight && !value)
                    RegenMode = regenType.RegenAndCompile;

                _lightWeight = value;

                // Going lightweight releases the edge drawing data and clears every cached edge
                // array.
                if (value)
                {
                    drawEdgesData.Dispose();
                    _edges = null;
                    _cachedEdges = null;
                    _cachedEdgeData = null;
                }
            }
        }

        public List<int> GetFaceTriangles(int triangleIndex, double adjacentNormalAngle)
        {
            return CollectAdjacentFaces(triangleIndex, adjacentNormalAngle);
        }

        public selectionFilterType SelectionMode
        {
            get { return _selectionMode; }
            set { _selectionMode = value; }
        }

        protected internal override bool SelectedInternal()
        {
            // Any mode other than whole-entity selection counts as a selected sub-item state.
            return SelectionMode != selectionFilterType.Entity;
        }

        /// <summary>
        /// Edge lists are rebuilt on each call, so the cost grows with the mesh size even when the
        /// face found is small.
        /// </summary>
        internal List<int> CollectAdjacentFaces(int triangleIndex, double maxAngle)
        {
            bool[] visited = new bool[Triangles.Length];
            List<int> faceTriangles = new List<int>();
            LinkedList<SharedEdge>[] vertexEdges;
            // vertexEdges gives, for each vertex, the shared edges stored under it; each edge
            // records its triangles as Mum and Dad.
            devDept.Geometry.Utility.GetEdgesWithoutDuplicates(Triangles, Vertices.Length, out vertexEdges);
            FloodFaceTriangles(triangleIndex, visited, vertexEdges, maxAngle, faceTriangles);
            return faceTriangles;
        }

        /// <summary>
        /// Triangles are pushed and popped at the front of pending, so the walk is depth-first.
        /// Each neighbour is compared with the triangle it was reached from, not the seed, so a
        /// face can bend gradually. Example: with maxAngle 15 degrees, three triangles each tilted
        /// 10 degrees from the previous are all collected, though the first and last differ by 20.
        /// </summary>
        private void FloodFaceTriangles(int triangleIndex, bool[] visited, LinkedList<SharedEdge>[] vertexEdges, double maxAngle, List<int> faceTriangles)
        {
            LinkedList<int> pending = new LinkedList<int>();
            pending.AddFirst(triangleIndex);

            while (pending.First != null)
            {
                triangleIndex = pending.First.Value;
                pending.RemoveFirst();

                IndexTriangle triangle = Triangles[triangleIndex];
                Vector3D normal = GetTriangleNormal(triangleIndex);

                // Sorting the corners matches the lookups below, which find each edge in the list
                // of its lower vertex with V2 as the higher one.
                List<int> sorted = new List<int>(new int[] { triangle.V1, triangle.V2, triangle.V3 });
                sorted.Sort();
                int first = sorted[0];
                int second = sorted[1];
                int third = sorted[2];

                // A triangle can be pushed more than once before it is popped, so the visited
                // check here keeps it from being added twice.
                if (visited[triangleIndex])
                    continue;

                visited[triangleIndex] = true;
                faceTriangles.Add(triangleIndex);

                // Edges from the lowest corner to the middle or highest corner cover two sides;
                // the loop below covers the middle-to-highest side.
                foreach (SharedEdge edge in vertexEdges[first])
                {
                    if (edge.V2 == second)
                        TryEnqueueNeighbor(triangleIndex, visited, normal, maxAngle, edge, pending);
                    else if (edge.V2 == third)
                        TryEnqueueNeighbor(triangleIndex, visited, normal, maxAngle, edge, pending);
                }

                foreach (SharedEdge edge in vertexEdges[second])
                {
                    if (edge.V2 == third)
                    {
                        TryEnqueueNeighbor(triangleIndex, visited, normal, maxAngle, edge, pending);
                        // Only one edge is expected between these two vertices, so the search
                        // stops at the first match.
                        break;
                    }
                }
            }
        }

        private void TryEnqueueNeighbor(int triangleIndex, bool[] visited, Vector3D normal, double maxAngle, SharedEdge edge, LinkedList<int> pending)
        {
            // The current triangle may be either side of the edge; the other side is the
            // neighbour. A negative Dad means the edge has no second triangle.
            if (edge.Mum == triangleIndex)
            {
                int neighbor = edge.Dad;
                if (edge.Dad >= 0 && !visited[neighbor])
                {
                    Vector3D neighborNormal = GetTriangleNormal(neighbor);
                    // Neighbours are queued only when their normal is within maxAngle of the
                    // current triangle's normal.
                    if (Vector3D.AngleBetween(normal, neighborNormal) < maxAngle)
                        pending.AddFirst(neighbor);
                }
            }
            else if (!visited[edge.Mum])
            {
                int neighbor = edge.Mum;
                Vector3D neighborNormal = GetTriangleNormal(neighbor);
                if (Vector3D.AngleBetween(normal, neighborNormal) < maxAngle)
                    pending.AddFirst(neighbor);
            }
        }

        private Vector3D GetTriangleNormal(int triangleIndex)
        {
            IndexTriangle triangle = Triangles[triangleIndex];
            Vector3D normal;

            // Triangles with per-corner normals use the normalized sum of their three normals;
            // others use the normal stored at the triangle's own index.
            ITriangleSupportsNormals withNormals = triangle as ITriangleSupportsNormals;
            if (withNormals != null)
            {
                normal = Normals[withNormals.N1] + Normals[withNormals.N2] + Normals[withNormals.N3];
                normal.Normalize();
            }
            else
            {
                normal = Normals[triangleIndex];
            }

            return normal;
        }

        internal override void ApplySelectionStatus(selectionStatusType status)
        {
            // Sub-item selection is reset first; a permanent status then returns the mesh to
            // whole-entity selection.
            Environment.SelectionInfoSubItems.ResetSelectionState(status, this, GetSelectionSubItems());
            if (status == selectionStatusType.Permanent)
                SelectionMode = selectionFilterType.Entity;
        }

        [Obsolete("Use SetFaceSelection()")]
        public void SelectFace(int faceIndex, bool selectionState, Stack<BlockReference> parents = null)
        {
            // Marks one face index on or off in the face sub-item selection, with the block
            // reference chain identifying which instance was picked.
            Environment.SelectionInfoSubItems.SetSubItemSelection<FaceElement>(selectionFilterType.Face, faceIndex, selectionState, this, Faces, GetSelectionSubItems(), parents);
        }

        internal override List<Environment.SelectedSubItem> GetSelectedSubItems(Stack<BlockReference> parents, selectionStatusType status)
        {
            // A mesh without faces reports a face count of 0.
            return BuildSelectedSubItems(parents, this, GetSelectionSubItems(), status, Faces != null ? Faces.Count : 0);
        }

        public override XElement GetXElement(bool includeAttributes = true)
        {
            // The element holds the entity attributes, then a vertices child and a triangles child
            // with one element per triangle in array order.
            XElement element = new XElement(StringResolver.Lookup(965881620), GetXAttributes(includeAttributes));

            XElement verticesElement = new XElement(StringResolver.Lookup(965874608));
            AddVerticesToXElement(verticesElement);
            element.Add(verticesElement);

            XElement trianglesElement = new XElement(StringResolver.Lookup(965881299));
            foreach (IndexTriangle triangle in _triangles)
                trianglesElement.Add(triangle.GetXElement());
            element.Add(trianglesElement);

            return element;
        }

        /// <summary>
        /// Rotates points from the given plane onto the XY plane and stores the results as 2D
        /// points; hole arrays keep the input's shape, and holes2D stays null when holes is null.
        /// </summary>
        internal static void ProjectToPlane(IList<Point3D> points, IList<IList<Point3D>> holes, Plane plane, out IList<Point2D> points2D, out IList<IList<Point2D>> holes2D)
        {
            Transformation transformation = new Transformation();
            // One transformation is built and applied to the outline and every hole, so all
            // results share the same 2D frame.
            transformation.Rotation(plane, Plane.XY);

            points2D = new Point2D[points.Count];
            for (int i = 0; i < points.Count; i++)
                points2D[i] = transformation * points[i];

            holes2D = null;
            if (holes != null)
            {
                holes2D = new Point2D[holes.Count][];
                for (int i = 0; i < holes.Count; i++)
                {
                    holes2D[i] = new Point2D[holes[i].Count];
                    for (int j = 0; j < holes[i].Count; j++)
                        holes2D[i][j] = transformation * holes[i][j];
                }
            }
        }

        /// <summary>
        /// Replaces the mesh's vertices and triangles with a flat copy at Z = 0, using the current
        /// nature to choose point and triangle types. Triangles keep their vertex indices, so they
        /// must point into points.
        /// </summary>
        private void LoadPlanarMesh(Point2D[] points, IndexTriangle[] triangles)
        {
            _vertices = new Point3D[points.Length];
            for (int i = 0; i < _vertices.Length; i++)
                _vertices[i] = UtilityEx.CreateMeshPoint(_meshNature, points[i].X, points[i].Y, 0d);

            _triangles = new IndexTriangle[triangles.Length];
            for (int i = 0; i < triangles.Length; i++)
            {
                IndexTriangle triangle = triangles[i];
                _triangles[i] = UtilityEx.InstantiateTriangle(_meshNature, triangle.V1, triangle.V2, triangle.V3);
                // Each new triangle gets the colour its nature calls for, since
                // InstantiateTriangle only receives the vertex indices.
                ApplyNatureColor(_meshNature, _triangles[i]);
            }

            // The geometry arrays have been replaced, so regeneration and recompilation are
            // requested.
            RegenMode = regenType.RegenAndCompile;
        }
    }
}
