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
        /// One piece of a solid: a mesh whose vertex array can hold spare slots after the vertices in use.
        /// </summary>
        public class Portion : Mesh
        {
            /// <summary>
            /// Number of vertices in use at the start of the vertex array.
            /// </summary>
            internal int vertexCount;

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
    }
}
