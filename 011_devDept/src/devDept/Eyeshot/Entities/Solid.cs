using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Solid entity made of mesh portions.
    /// </summary>
    public partial class Solid : Entity
    {
        private readonly List<Portion> _portions = new List<Portion>();

        /// <summary>
        /// Creates an empty solid.
        /// </summary>
        public Solid() : base(entityNatureType.Polygon)
        {
        }

        /// <summary>
        /// Copy constructor: every portion is cloned.
        /// </summary>
        protected Solid(Solid another) : base(another)
        {
            UseInnerColors = another.UseInnerColors;
            foreach (Portion portion in another._portions)
                _portions.Add((Portion)portion.Clone());
        }

        /// <summary>
        /// The mesh portions the solid is made of.
        /// </summary>
        public List<Portion> Portions
        {
            get { return _portions; }
        }

        /// <summary>
        /// When true each portion is drawn with its own colour and material rather than the solid's.
        /// </summary>
        public bool UseInnerColors { get; set; }

        /// <summary>
        /// The faces of the solid that can be selected one by one; null when none were defined.
        /// </summary>
        public Mesh.FaceCollection Faces { get; set; }

        /// <summary>
        /// Selection state of the faces, one entry per block reference path the solid is reached through.
        /// </summary>
        internal List<SelectionInfoSubItems> FacesSelectionInfo { get; } = new List<SelectionInfoSubItems>();

        /// <inheritdoc/>
        public override object Clone()
        {
            return new Solid(this);
        }

        /// <summary>
        /// Finds the portion holding triangle <paramref name="triangleIndex"/> of the solid (the
        /// triangles of the portions one after the other), and the index of the portion's first
        /// triangle; null when the index is past the last triangle.
        /// </summary>
        private Portion FindPortion(int triangleIndex, out int offset)
        {
            offset = 0;
            foreach (Portion portion in _portions)
            {
                int count = portion.Triangles == null ? 0 : portion.Triangles.Length;
                if (triangleIndex < offset + count)
                    return portion;
                offset += count;
            }
            return null;
        }

        /// <summary>
        /// Gets the indices (in the solid's numbering) of the triangles of the face holding the
        /// given triangle, found on its portion.
        /// </summary>
        /// <param name="triangleIndex">The starting triangle.</param>
        /// <param name="adjacentNormalAngle">Maximum angle between the normals of adjacent triangles of the same face.</param>
        public List<int> GetFaceTriangles(int triangleIndex, double adjacentNormalAngle)
        {
            Portion portion = FindPortion(triangleIndex, out int offset);
            if (portion == null)
                return new List<int>();

            List<int> triangles = portion.GetFaceTriangles(triangleIndex - offset, adjacentNormalAngle);
            for (int i = 0; i < triangles.Count; i++)
                triangles[i] += offset;
            return triangles;
        }

        /// <summary>
        /// Compiles the graphics data of the selected face <paramref name="faceData"/>, whose
        /// triangles (in the solid's numbering) lie on one portion.
        /// </summary>
        public void CompileSelectedFace(Graphics.RenderContextBase renderContext, Mesh.FaceElement faceData)
        {
            if (faceData.Triangles.Count == 0)
                return;

            Portion portion = FindPortion(faceData.Triangles[0], out int offset);
            if (portion == null)
                return;

            List<int> local = new List<int>(faceData.Triangles.Count);
            foreach (int t in faceData.Triangles)
                local.Add(t - offset);

            if (faceData.graphicsData == null)
                faceData.graphicsData = renderContext.CreateEntityGraphicsData(faceData);

            renderContext.Compile(faceData.graphicsData, portion.DrawFace, local);
        }

        /// <summary>
        /// One piece of a solid: a mesh whose vertex array can hold spare slots after the vertices in use.
        /// </summary>
        public partial class Portion : Mesh
        {
            /// <summary>
            /// Number of vertices in use at the start of the vertex array.
            /// </summary>
            internal int vertexCount;

            /// <summary>
            /// Cuts the vertex array to the vertices in use, and gives the array it had so it can be
            /// put back.
            /// </summary>
            internal Point3D[] PackVertices()
            {
                Point3D[] all = Vertices;
                if (all != null && vertexCount < all.Length)
                {
                    Point3D[] used = new Point3D[vertexCount];
                    System.Array.Copy(all, used, vertexCount);
                    Vertices = used;
                }
                return all;
            }

            /// <summary>
            /// Creates an empty portion.
            /// </summary>
            public Portion()
            {
            }

            /// <summary>
            /// Copy constructor.
            /// </summary>
            protected Portion(Portion another) : base(another)
            {
                // The mesh copy constructor leaves the vertices of a portion to it: only the ones in use are copied.
                vertexCount = another.vertexCount;
                _vertices = new Point3D[vertexCount];
                for (int v = 0; v < vertexCount; v++)
                    _vertices[v] = (Point3D)another._vertices[v].Clone();
            }

            /// <inheritdoc/>
            public override object Clone()
            {
                return new Portion(this);
            }
        }

        /// <summary>
        /// The triangle planes of the solid for export: those of the one mesh of its portions,
        /// which carries the solid's attributes.
        /// </summary>
        internal override Element2[] BuildTrianglePlanes(System.Drawing.Color defaultColor, Dictionary<string, List<Element2>> dict, linearUnitsType linearUnits)
        {
            return ConvertToMesh(false).BuildTrianglePlanes(defaultColor, dict, linearUnits);
        }
    }
}
