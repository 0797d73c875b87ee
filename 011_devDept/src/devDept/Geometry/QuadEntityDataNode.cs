using System.Collections.Generic;
using System.Linq;

namespace devDept.Geometry
{
	/// <summary>
	/// A node of a spatial subdivision tree (quadtree or octree) over the elements of an entity,
	/// e.g. the triangles of a mesh: it knows its box corners, its children once split, and the
	/// indices of the elements that lie wholly inside it.
	/// </summary>
	public abstract class QuadEntityDataNode
	{
		protected internal Point2D localMin;
		protected internal Point2D localMax;
		protected internal QuadTree root;
		protected internal QuadEntityDataNode[] children;
		protected internal HashSet<int> indexOfTriangles;

		protected QuadEntityDataNode(Point2D boxMin, Point2D boxMax, QuadTree root)
		{
			localMin = boxMin;
			localMax = boxMax;
			this.root = root;
			indexOfTriangles = new HashSet<int>();
		}

		/// <summary>
		/// elementCount is the number of elements expected in the node (a sizing hint).
		/// </summary>
		protected QuadEntityDataNode(Point2D boxMin, Point2D boxMax, QuadTree root, int elementCount) : this(boxMin, boxMax, root)
		{
		}

		/// <summary>
		/// Gets the children; null until the node is split.
		/// </summary>
		public QuadEntityDataNode[] Children
		{
			get { return children; }
		}

		public bool HasChildren
		{
			get { return children != null; }
		}

		/// <summary>
		/// Gets the indices of the elements held by this node.
		/// </summary>
		public int[] ElementsIndices
		{
			get { return indexOfTriangles.ToArray(); }
		}

		public void GetBoudingBox(out Point2D min, out Point2D max)
		{
			min = localMin;
			max = localMax;
		}

		/// <summary>
		/// Sets the corners of the node's box.
		/// </summary>
		public void SetBoundingBox(Point2D min, Point2D max)
		{
			localMin = min;
			localMax = max;
		}

		/// <summary>
		/// Splits the node's box among new children.
		/// </summary>
		protected internal abstract void createChildren();

		/// <summary>
		/// Gets whether the element lies wholly inside the node's box.
		/// </summary>
		protected internal abstract bool IsElemInsideNode(int elemIndex);
	}
}
