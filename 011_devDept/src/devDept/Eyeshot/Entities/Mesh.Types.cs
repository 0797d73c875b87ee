using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Class that describes a triangle Mesh.
    /// </summary>
    public partial class Mesh : Entity, IFace, ICloneable, IFaceSelectable, ISelectableSubItems
    {
        #region Structs and Enums

        /// <summary>
        /// Methods used to average normals.
        /// </summary>
        public enum normalAveragingType : int
        {
            /// <summary>
            /// Creates smooth surfaces that favor speed.
            /// </summary>
            Averaged,

            /// <summary>
            /// Uses angle averaging to determine sharp edges. Since it checks the angle between faces, it's slower to regen.
            /// </summary>
            AveragedByAngle,

            /// <summary>
            /// Each triangle takes its own face normal; nothing is averaged.
            /// </summary>
            PerTriangle
        }

        /// <summary>
        /// Styles that can be assigned to each edge.
        /// </summary>
        public enum edgeStyleType : byte
        {
            /// <summary>
            /// Edge ignored in rendering process.
            /// </summary>
            None,

            /// <summary>
            /// Edge rendered as free edge.
            /// </summary>
            Free,

            /// <summary>
            /// Edge rendered as Sharp edge.
            /// </summary>
            Sharp
        }

        /// <summary>
        /// Styling and nature of a Mesh.
        /// </summary>
        public enum natureType : byte
        {
            /// <summary>
            /// Undefined rendering.
            /// </summary>
            Undefined,

            /// <summary>
            /// All faces of this Mesh are flat with a single color (obtained from Mesh.color. These shades are softened by vertex colors).
            /// </summary>
            Plain,

            /// <summary>
            /// All faces of this Mesh are flat with a single color (obtained from Mesh.colors array. These shades are softened by vertex colors).
            /// </summary>
            ColorPlain,

            /// <summary>
            /// All faces of this Mesh are flat with the color sequentially taken from the Mesh.colors array (one entry per triangle. These shades are softened by vertex colors).
            /// </summary>
            MulticolorPlain,

            /// <summary>
            /// Advanced shading, vertex colors define shades over the Mesh.color (textures are not all used).
            /// </summary>
            RichPlain,

            /// <summary>
            /// All faces of this Mesh are colored according with related lighting (Mesh.color is use for all faces).
            /// </summary>
            Smooth,

            /// <summary>
            /// All faces of this Mesh are colored according with related lighting (Mesh.colors array is use for each of faces).
            /// </summary>
            ColorSmooth,

            /// <summary>
            /// All faces of this Mesh are colored according with related lighting (Mesh.colors array is use sequentially, one entry per triangle).
            /// </summary>
            MulticolorSmooth,

            /// <summary>
            /// All faces of this Mesh are colored according with related lighting (both Mesh.colors array and vertex colors are use).
            /// </summary>
            RichSmooth,

            /// <summary>
            /// No nature of its own: a mesh of this nature can be merged with a mesh of any nature.
            /// </summary>
            UseWinsAttributes
        }
        #endregion

        #region Methods
        #region Internal

        /// <summary>
        /// Auto layout leaves field order to the runtime, so this struct cannot be marshaled to
        /// native code with a fixed layout.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct EdgeIndexMap
        {
            /// <summary>
            /// Hidden from debugger variable windows. Tuple keys compare by value and by order, so
            /// (a, b) and (b, a) are separate entries.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Dictionary<(int, int), int> edgeIndices;
        }

        /// <summary>
        /// Per-face draw callback. It receives only DrawParams, so any other state it needs must be
        /// captured by the target method.
        /// </summary>
        internal delegate void FaceDrawCallback(DrawParams prm);
        #endregion
        #endregion

        /// <summary>
        /// Structure that holds mesh tessellation data for a single face element
        /// </summary>
        public partial class FaceElement : IDisposable
        {
            /// <summary>
            /// Gets or sets the list of triangle indices that use a specified edge of the mesh
            /// </summary>
            public List<int> Triangles
            {
                get { return faceTriangles; }
                // Stores the given list itself, not a copy, so later changes made by the caller
                // show through Triangles. Null is accepted without a check.
                set { faceTriangles = value; }
            }

            /// <summary>
            /// Wrapper of Dispose().
            /// </summary>
            public void Dispose()
            {
                // The null-conditional call lets a face element be disposed when graphicsData was never
                // assigned. Only graphicsData is released; the Triangles list is not cleared.
                graphicsData?.Dispose();
            }
        }
    }
}
