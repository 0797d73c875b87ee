using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// The three boolean operations between two solids.
    /// </summary>
    internal enum BooleanOperation2
    {
        Union,
        Intersection,
        Difference
    }

    /// <summary>
    /// Result of the containment test run before a boolean: whether one solid lies wholly inside the other.
    /// </summary>
    internal enum BooleanShortcut
    {
        None,
        FirstInsideSecond,
        SecondInsideFirst
    }

    public abstract partial class Entity
    {
        /// <summary>Identifies the item of an imported file this entity was made from (null when not imported).</summary>
        public TranslationIdentifier TranslationID { get; set; }

        /// <summary>Raised while the entity graphics are being compiled.</summary>
        internal bool Compiling;
    }

    public partial class Curve
    {
        /// <summary>Graphics data of the curvature graph.</summary>
        internal devDept.Graphics.EntityGraphicsData curvatureGraphData;

        /// <summary>Whether the curvature graph is shown (ShowCurvature).</summary>
        private bool showCurvature;

        /// <summary>Scale of the curvature graph; zero draws none.</summary>
        internal float curvatureScale;
    }

    public partial class Brep
    {
        /// <summary>Corners of the box last computed in the entity's own coordinates (null until computed).</summary>
        internal Point3D localMin, localMax;

        /// <summary>When set, faces are drawn in the entity color, ignoring their own color and material.</summary>
        internal bool onlyEverUseEntityColor;

        /// <summary>
        /// How a face meets a neighbouring face along a shared edge.
        /// </summary>
        public partial class Face
        {
            internal enum tangentType { none, coplanar, coplanarOpposite, coincident, coincidentOpposite, tangent };

            /// <summary>Index of the parametric piece the face stands for; a face split into pieces passes it on.</summary>
            internal int activeIndex;

            /// <summary>Trimming data of the face, shared by reference with the faces copied from it.</summary>
            internal object trimInfo;
        }

        /// <summary>
        /// Classifies each piece of an edge when faces are split. NotAssigned is explicitly zero,
        /// so a default-initialized status means the piece has not been classified yet.
        /// </summary>
        internal enum SplitEdgeStatus
        {
            /// <summary>
            /// Default condition
            /// </summary>
            NotAssigned=0,

            /// <summary>
            /// The whole edge is to be included in the inner or outer loop
            /// </summary>
            Included,

            /// <summary>
            /// The whole edge is only partly kept. It must be split and trimmed before its pieces
            /// can join a loop, unlike Included or Discarded, which keep or drop the edge as a
            /// whole.
            /// </summary>
            NeedToTrim,

            /// <summary>
            /// The whole edge must not be included in any loop
            /// </summary>
            Discarded,

            /// <summary>
            /// Split edge is starting from edge vertex of the source edge
            /// </summary>
            StartFromVertex,

            /// <summary>
            /// Split edge is ending to edge vertex of the source edge
            /// </summary>
            EndToVertex,

            /// <summary>
            /// Split edge is included by both boundaries. It is at the intersection.
            /// </summary>
            OnBothEdges,

            /// <summary>
            /// Split edge is a new edge connecting two split points
            /// </summary>
            NewEdge,

            /// <summary>
            /// Middle sub-edges are discarded.
            /// </summary>
            MiddleSubEdge,
        }

        /// <summary>
        /// Clears visit marks, split status and tangent-face caches before a new split. Parents are
        /// cleared too when resetParents is set.
        /// </summary>
        internal static void ClearTopologyFlags(Point3D[] vertices, Edge[] edges, Face[] faces, Face[][] inners, bool resetParents)
        {
            for (int k = 0; k < vertices.Length; k++)
            {
                ((Vertex)vertices[k]).Visited = false;

                if (resetParents)
                    ((Vertex)vertices[k]).Parents = null;
            }

            for (int g = 0; g < edges.Length; g++)
            {
                edges[g].Visited = false;
                edges[g].SplitStatus = SplitEdgeStatus.NotAssigned;

                if (resetParents)
                    edges[g].Parents = null;
            }

            for (int h = 0; h < faces.Length; h++)
            {
                faces[h].Visited = false;
                faces[h].tangentFacesIndices = null;
                faces[h].tangentFacesType = null;
            }

            for (int f = 0; f < inners.Length; f++)
            {
                for (int i = 0; i < inners[f].Length; i++)
                {
                    inners[f][i].Visited = false;
                    inners[f][i].tangentFacesIndices = null;
                    inners[f][i].tangentFacesType = null;
                }
            }
        }
    }

    /// <summary>
    /// Old index to new index map made when the null items of an array are removed.
    /// </summary>
    internal struct NullMap
    {
        private int[] map;

        /// <summary>
        /// Gets the new index of the item at the given old index (-1 for a removed item).
        /// </summary>
        public int this[int oldIndex]
        {
            get { return map == null ? oldIndex : map[oldIndex]; }
        }

        /// <summary>
        /// Returns a copy of the array without its null items (or those <paramref name="isNull"/> picks) and fills the
        /// index map; <paramref name="moved"/>, when given, is called with the old and new index of each kept item.
        /// </summary>
        public static T[] RemoveNulls<T>(T[] items, Predicate<T> isNull, ref NullMap indexMap, Action<int, int> moved) where T : class
        {
            indexMap.map = new int[items.Length];
            List<T> kept = new List<T>(items.Length);
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] == null || (isNull != null && isNull(items[i])))
                {
                    indexMap.map[i] = -1;
                    continue;
                }
                indexMap.map[i] = kept.Count;
                moved?.Invoke(i, kept.Count);
                kept.Add(items[i]);
            }
            return kept.ToArray();
        }
    }
}

namespace devDept.Eyeshot
{
    /// <summary>
    /// Identifies the item of an imported or exported file an entity, face or edge was made from.
    /// </summary>
    public class TranslationIdentifier
    {
        /// <summary>Item number in the file.</summary>
        public int Id;

        /// <summary>Name of the item in the file.</summary>
        public string Name;

        public TranslationIdentifier(int id)
        {
            Id = id;
        }

        public TranslationIdentifier(string name)
        {
            Name = name;
        }

        public TranslationIdentifier(int id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}

namespace devDept.Geometry
{
    public partial class Utility
    {
        /// <summary>Smallest distance (squared) told apart from zero in the trim and sweep code (as in 028's copy of the tangent tolerance).</summary>
        internal const double also = 1e-9;

        /// <summary>Relative tolerance, a factor of a length or of the model tolerance (as in 028's copy of the tangent tolerance).</summary>
        internal const double alsn = 1e-6;

        /// <summary>
        /// How two coincident trimming curves are split against each other.
        /// </summary>
        internal enum Coincidence
        {
            intersectWithFirst,
            intersectWithFirstExtended,
            scisiIntersectionPerStranieri,
            /// <summary>The two curves run over the same path (nothing to split).</summary>
            Identical,
            /// <summary>The two curves share no stretch of path (at most an end point).</summary>
            Conjunct
        }
    }
}
