// Stand-in for ClipperLib (Clipper 6): a node of the tree of paths a clip returns (outer contours holding their holes);
// the offsetter also keeps its input paths in one, with their join and end types.
using System.Collections.Generic;

namespace ClipperLib
{
    /// <summary>One contour with its child contours.</summary>
    public class PolyNode
    {
        private readonly List<IntPoint> contour = new List<IntPoint>();
        private readonly List<PolyNode> childs = new List<PolyNode>();

        /// <summary>Join type of the path, when the node holds a path to offset.</summary>
        public JoinType JoinType;

        /// <summary>End type of the path, when the node holds a path to offset.</summary>
        public EndType EndType;

        /// <summary>Vertices of the contour.</summary>
        public List<IntPoint> Contour => contour;

        /// <summary>Contours directly inside this one.</summary>
        public List<PolyNode> Childs => childs;

        public int ChildCount => childs.Count;

        public PolyNode Parent { get; set; }

        /// <summary>True for a hole: a contour at an odd depth below the root.</summary>
        public bool IsHole
        {
            get
            {
                bool result = true;
                for (PolyNode node = Parent; node != null; node = node.Parent)
                    result = !result;
                return result;
            }
        }

        public void AddChild(PolyNode child)
        {
            child.Parent = this;
            childs.Add(child);
        }
    }
}
