/*
 * Holds a mesh as vertices, polygon index groups and edges, and merges meshes by appending another
 * mesh's data with its indices shifted past the existing vertices. When welding is requested,
 * WeldVertices merges points that lie within a tolerance, rewrites every face through the
 * resulting old-to-new index map and drops faces and parts that collapse. RemapEdges then applies
 * the same map to the edges.
 */
using System;
using System.Linq;

internal sealed class MeshData {

    #region Fields

    public devDept.Geometry.Point3D[]               Vertices;
    public IndexGroups[]                            Parts;
    public devDept.Geometry.IndexLine[]             Edges;

    #endregion

    #region Constructors

    public MeshData() {
        Vertices = new devDept.Geometry.Point3D[0];
        Parts = new IndexGroups[0];
        Edges = new devDept.Geometry.IndexLine[0];
    }

    public MeshData(devDept.Eyeshot.Entities.Mesh mesh) {
        Vertices = mesh.VertexArray;
        devDept.Geometry.IndexTriangle[] triangles = mesh.Triangles;
        Parts = new IndexGroups[triangles.Length];
        for (int index = 0; index < triangles.Length; index++) {
            Parts[index] = new IndexGroups(triangles[index]);
        }
        Edges = mesh.Edges;
    }

    /// <summary>
    /// Edges stays null here, so Merge appends no edges to or from such a mesh.
    /// </summary>
    public MeshData(devDept.Geometry.Point3D[] vertices, int[][] faces) {
        Vertices = vertices;
        Parts = new IndexGroups[] { new IndexGroups(faces) };
    }

    #endregion

    #region Methods

    public void Merge(MeshData other, bool weld, bool dropEdges, devDept.Geometry.Size3D size) {
        int edgeIndex;
        // Indices from the other mesh are shifted by this old vertex count: with 4 existing
        // vertices, face {0,1,2} of the other mesh becomes {4,5,6}.
        int offset = Vertices.Length;
        int vertexIndex, partIndex, faceIndex, cornerIndex, edgeCount;
        int[][] faces;

        int otherVertexCount = other.Vertices.Length;
        Array.Resize(ref Vertices, offset + otherVertexCount);
        for (vertexIndex = 0; vertexIndex < otherVertexCount; vertexIndex++) { Vertices[vertexIndex + offset] = (devDept.Geometry.Point3D) ((devDept.Geometry.Point2D) other.Vertices[vertexIndex]).Clone(); }

        int partCount = Parts.Length;
        Array.Resize(ref Parts, partCount + other.Parts.Length);
        if (Parts.Length != 0 && Parts[0] == null) { Parts[0] = other.Parts[0]; }
        if (Parts.Length != 0) {
            for (partIndex = 0; partIndex < other.Parts.Length; partIndex++) {
                IndexGroups part = (IndexGroups) other.Parts[partIndex].Clone();
                Parts[partIndex + partCount] = part;
                faces = part.Indices;
                for (faceIndex = 0; faceIndex < faces.Length; faceIndex++) {
                    {
                        int cornerCount = faces[faceIndex].Length;
                        for (cornerIndex = 0; cornerIndex < cornerCount; cornerIndex++) { faces[faceIndex][cornerIndex] += offset; }

                    }
                }
            }
        }

        // Edges are appended only when both meshes have them and dropEdges is false, and each
        // endpoint gets the same offset as the faces.
        if (!dropEdges && Edges != null && other.Edges != null) {
            edgeCount = Edges.Length;
            Array.Resize(ref Edges, edgeCount + other.Edges.Length);
            for (edgeIndex = 0; edgeIndex < other.Edges.Length; edgeIndex++) {
                Edges[edgeIndex + edgeCount] = (devDept.Geometry.IndexLine) other.Edges[edgeIndex].Clone();
                Edges[edgeIndex + edgeCount].V1 += offset;
                Edges[edgeIndex + edgeCount].V2 += offset;
            }
        }

        // The weld tolerance scales with the size diagonal, so a diagonal of 1000 gives 1E-06.
        // Welding runs before the edges are dropped, which means any kept edges are remapped too.
        if (weld) { RemapEdges(ref Vertices, ref Parts, Edges, size.Diagonal * 1.0E-09); }

        if (dropEdges) { Edges = null; }
    }

    internal static void RemapEdges(ref devDept.Geometry.Point3D[] vertices, ref IndexGroups[] parts, devDept.Geometry.IndexLine[] edges, double tolerance) {
        WeldVertices(ref vertices, ref parts, tolerance, out int[] map);

        if (edges != null) {
            foreach (devDept.Geometry.IndexLine edge in edges) {
                edge.V1 = map[edge.V1];
                edge.V2 = map[edge.V2];
            }
        }
    }

    /// <summary>
    /// Replaces vertices and parts with the welded results, and map gives each old vertex index its
    /// new index.
    /// </summary>
    internal static void WeldVertices(ref devDept.Geometry.Point3D[] vertices, ref IndexGroups[] parts, double tolerance, out int[] map) {
        int cornerIndex, partIndex, faceIndex;
        int[] face;
        int[][] faces;

        int count = vertices.Length;
        // count is passed by reference, and its returned value sizes the final vertex array below.
        devDept.Geometry.Point3D[] merged = devDept.Eyeshot.Entities.Mesh.MergeCoincidentPoints(vertices, ref count, tolerance, out map);

        var keptParts = new System.Collections.Generic.List<IndexGroups>(parts.Length);
        for (partIndex = 0; partIndex < parts.Length; partIndex++) {
            {
                faces = parts[partIndex].Indices;
                var keptFaces = new System.Collections.Generic.List<int[]>(faces.Length);
                for (faceIndex = 0; faceIndex < faces.Length; faceIndex++) {
                    face = faces[faceIndex];

                    // Faces are rewritten in place, so the caller's index arrays change even for
                    // faces that are then dropped.
                    for (cornerIndex = 0; cornerIndex < face.Length; cornerIndex++) { face[cornerIndex] = map[face[cornerIndex]]; }

                    // A face that repeats an index after mapping is dropped: if vertices 1 and 2
                    // weld to the same point, {0,1,2} becomes {0,1,1} and is removed.
                    if (face.Length == face.Distinct().Count()) { keptFaces.Add(face); }
                }

                // Parts left with no faces are removed, so the part count can shrink.
                if (keptFaces.Count > 0) { keptParts.Add(new IndexGroups(keptFaces.ToArray())); }
            }
        }

        parts = keptParts.ToArray();
        vertices = new devDept.Geometry.Point3D[count];
        Array.Copy(merged, vertices, count);
    }

    #endregion
}
