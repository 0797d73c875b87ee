// Stand-in for ClipperLib (Clipper 6): the root of the tree of contours a clip returns.
namespace ClipperLib
{
    /// <summary>Root node; its children are the outermost contours.</summary>
    public class PolyTree : PolyNode
    {
        public void Clear()
        {
            Childs.Clear();
        }
    }
}
