/*
 * A two-dimensional k-d tree over a fixed list of items, built once in the constructor. Levels
 * alternate between splitting on X and on Y. Each node remembers its item's position in the input
 * list. Nearest and k-nearest queries start on the query's side of each split. They cross to the
 * other side only when the split line lies within the current best distance. Any stored item that
 * Equals the query item is never returned as its own neighbour.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

internal class NearestNeighborTree<T>
{
	public readonly TreeNode<T> Root;

	public readonly int Size;

	/// <summary>
	/// Null or empty input throws ArgumentException. The selector maps each item to the point it is
	/// placed by.
	/// </summary>
	public NearestNeighborTree(IReadOnlyList<T> data, Func<T, Point2D2> selector)
	{
		if (data == null || data.Count == 0)
			throw new ArgumentException("Argument cannot be null or empty", nameof(data));

		Size = data.Count;

		// Pairs each item with its input position and its point, calling the selector once per
		// item during the build.
		Root = CreateNode(Enumerable.Range(0, data.Count).Zip(data, (index, item) => (index, selector(item), item)).ToArray(), 0);
	}

	/// <summary>
	/// Sorts the slice on this level's axis, X at even depths and Y at odd ones, and makes the
	/// median the node. For 5 points the middle is index 2: indices 0 to 1 go left and 3 to 4 go
	/// right.
	/// </summary>
	private TreeNode<T> CreateNode((int Index, Point2D2 Point, T Item)[] list, int depth)
	{
		if (list.Length == 0) return null;
		// A single element becomes a leaf with no children.
		if (list.Length == 1)
			return new LeafNode<T>(list[0], depth);

		if (depth % 2 == 0)
			Array.Sort(list, (p, q) => p.Point.GetX().CompareTo(q.Point.GetX()));
		else
			Array.Sort(list, (p, q) => p.Point.GetY().CompareTo(q.Point.GetY()));

		// With two elements, the smaller on this axis becomes a left leaf one level deeper. The
		// larger is held by the node itself, and the right child stays null.
		if (list.Length == 2)
			return new TreeNode<T>(new LeafNode<T>(list[0], depth + 1), null, list[1], depth);

		int middle = list.Length / 2;

		var left = CreateNode(list.Take(middle).ToArray(), depth + 1);
		// Skip starts after the median because that element is already held by this node.
		var right = CreateNode(list.Skip(middle + 1).ToArray(), depth + 1);
		return new TreeNode<T>(left, right, list[middle], depth);
	}

	/// <summary>
	/// With no other item in the tree, for example when the tree holds only the query item, it
	/// returns default(T), sets index to -1 and sets distance to NaN.
	/// </summary>
	public T FindNearest(T data, Func<T, Point2D2> selector, Func<Point2D2, Point2D2, double> metric, out int index, out double distance)
	{
		var result = Search(Root, data, selector, metric);

		index = result.Item1 != null ? result.Item1.GetIndex() : -1;
		var value = result.Item2;

		distance = value ?? double.NaN;

		if (result.Item1 == null)
			return default(T);

		return result.Item1.GetItem();
	}

	/// <summary>
	/// Returns the closest node in this subtree other than the query item together with its
	/// distance. It returns (null, null) when there is no such node.
	/// </summary>
	private static (TreeNode<T> Node, double? Distance) Search(TreeNode<T> node, T data, Func<T, Point2D2> selector, Func<Point2D2, Point2D2, double> metric)
	{
		if (node == null)
			return (null, null);

		if (node.IsLeaf())
		{
			// Skipping a leaf equal to the query lets a point already stored in the tree find its
			// nearest other point.
			if (node.GetItem().Equals(data))
				return (null, null);

			return (node, metric(node.GetPoint(), selector(data)));
		}

		var coordinate = selector(data);
		var best = node.GetItem().Equals(data) ? null : node;
		// The split node itself is the first candidate unless it equals the query item;
		// TakeIfCloser only filters child results.
		var bestDistance = best == null ? double.PositiveInfinity : metric(node.GetPoint(), coordinate);
		TreeNode<T> result = null;
		double? distance = null;
		// The query's coordinate on this node's axis, compared with the node's own coordinate on
		// that axis.
		var searchValue = node.GetSplitsOnX() ? coordinate.GetX() : coordinate.GetY();

		// A null distance makes the lifted comparison false, so empty subtrees change nothing.
		// Because the test is <=, a tie replaces the current best with the later result.
		void TakeIfCloser()
		{
			if (distance <= bestDistance && !result.GetItem().Equals(data))
			{
				bestDistance = distance.Value;
				best = result;
			}
		}

		if (searchValue < node.GetAxisValue())
		{
			(result, distance) = Search(node.GetLeft(), data, selector, metric);
			TakeIfCloser();

			// The far side is searched only if the split line lies within bestDistance along this
			// axis. For example, a split at x=10, a query at 8 and a best of 3 give 11 >= 10, so
			// the right side is searched. This pruning is correct only for metrics that are never
			// smaller than the gap along one axis.
			if (node.GetRight() != null && searchValue + bestDistance >= node.GetAxisValue())
				(result, distance) = Search(node.GetRight(), data, selector, metric);
		}
		else
		{
			(result, distance) = Search(node.GetRight(), data, selector, metric);
			TakeIfCloser();

			if (node.GetLeft() != null && searchValue - bestDistance <= node.GetAxisValue())
				(result, distance) = Search(node.GetLeft(), data, selector, metric);
		}

		// Applies the far-side result. If the far side was skipped, this re-checks the near-side
		// result, which cannot change the best.
		TakeIfCloser();

		return (best, best == null ? (double?)null : bestDistance);
	}

	/// <summary>
	/// Returns item, input index and distance in ascending distance order. The capacity limits
	/// distinct distances rather than nodes, so tied distances can produce more than count entries.
	/// </summary>
	public IReadOnlyList<(T, int, double)> FindKNearest(T data, int count, Func<T, Point2D2> selector, Func<Point2D2, Point2D2, double> metric)
	{
		var list = new BoundedSortedList(count);
		CollectNearest(Root, data, count, selector, metric, list);
		return list.SelectMany(pair => pair.Value.Select(node => (node.GetItem(), node.GetIndex(), pair.Key))).ToList();
	}

	/// <summary>
	/// Fills the shared list with the closest nodes. It returns the list's current furthest node
	/// and distance so that callers prune against that bound. An empty subtree or a leaf equal to
	/// the query returns NaN.
	/// </summary>
	private static (TreeNode<T> Node, double Distance) CollectNearest(TreeNode<T> node, T data, int count, Func<T, Point2D2> selector, Func<Point2D2, Point2D2, double> metric, BoundedSortedList list)
	{
		if (node == null)
			return (null, double.NaN);

		if (node.IsLeaf())
		{
			if (node.GetItem().Equals(data))
				return (null, double.NaN);

			var leafDistance = metric(node.GetPoint(), selector(data));
			var leaf = node;

			// A leaf is offered while the list has room, or when it is no further than the current
			// furthest entry.
			if (!list.IsFull() || leafDistance <= list.GetFurthestDistance())
			{
				list.Offer(leafDistance, leaf);
				// After an offer, the value returned is the list's furthest distance, not the
				// leaf's own, so the parent prunes with the current k-th bound.
				leafDistance = list.GetFurthestDistance();
				leaf = list.GetFurthestNode();
			}

			return (leaf, leafDistance);
		}

		var coordinate = selector(data);
		var best = node;
		var bestDistance = metric(node.GetPoint(), coordinate);

		// As in Search, the split node is offered only when it is not the query item itself.
		if ((!list.IsFull() || bestDistance <= list.GetFurthestDistance()) && !node.GetItem().Equals(data))
		{
			list.Offer(bestDistance, best);
			bestDistance = list.GetFurthestDistance();
			best = list.GetFurthestNode();
		}

		TreeNode<T> result = null;
		var distance = double.NaN;
		var searchValue = node.GetSplitsOnX() ? coordinate.GetX() : coordinate.GetY();

		// A NaN result from an empty subtree is ignored. The result is usually the list's furthest
		// node already stored, and the HashSet drops that repeat.
		void OfferIfCloser()
		{
			if (!double.IsNaN(distance) && distance <= bestDistance && !result.GetItem().Equals(data))
			{
				list.Offer(distance, result);
				bestDistance = list.GetFurthestDistance();
				best = list.GetFurthestNode();
			}
		}

		if (searchValue < node.GetAxisValue())
		{
			(result, distance) = CollectNearest(node.GetLeft(), data, count, selector, metric, list);
			OfferIfCloser();

			// Same crossing test as in Search, but here bestDistance tracks the list's furthest
			// kept distance.
			if (node.GetRight() != null && searchValue + bestDistance >= node.GetAxisValue())
				(result, distance) = CollectNearest(node.GetRight(), data, count, selector, metric, list);
		}
		else
		{
			(result, distance) = CollectNearest(node.GetRight(), data, count, selector, metric, list);
			OfferIfCloser();

			if (node.GetLeft() != null && searchValue - bestDistance <= node.GetAxisValue())
				(result, distance) = CollectNearest(node.GetLeft(), data, count, selector, metric, list);
		}

		OfferIfCloser();

		return (best, bestDistance);
	}

	/// <summary>
	/// Stores one element's point, item and input index, along with its children and depth.
	/// </summary>
	public class TreeNode<TItem>
	{
		private readonly Point2D2 _point;
		private TreeNode<TItem> _left;
		private TreeNode<TItem> _right;
		private readonly TItem _item;
		private readonly bool _splitsOnX;
		private readonly int _depth;
		private readonly int _index;

		internal TreeNode(TreeNode<TItem> left, TreeNode<TItem> right, (int Index, Point2D2 Point, TItem Item) element, int depth)
		{
			SetLeft(left);
			SetRight(right);
			_point = element.Point;
			_item = element.Item;
			_depth = depth;
			// Even depths split on X, matching the sort order CreateNode used at the same depth.
			_splitsOnX = (depth & 1) == 0;
			_index = element.Index;
		}

		/// <summary>
		/// The node's own coordinate on its split axis, against which Search decides which child to
		/// visit first.
		/// </summary>
		public double GetAxisValue()
		{
			return GetSplitsOnX() ? GetPoint().GetX() : GetPoint().GetY();
		}

		public Point2D2 GetPoint() => _point;

		public TreeNode<TItem> GetLeft() => _left;

		internal void SetLeft(TreeNode<TItem> node) => _left = node;

		public TreeNode<TItem> GetRight() => _right;

		internal void SetRight(TreeNode<TItem> node) => _right = node;

		public TItem GetItem() => _item;

		public bool GetSplitsOnX() => _splitsOnX;

		public int GetDepth() => _depth;

		public virtual bool IsLeaf() => false;

		public int GetIndex() => _index;

		/// <summary>
		/// Gathers only the leaf nodes below this node, left subtree before right. Neither this
		/// node nor interior nodes are included.
		/// </summary>
		public IEnumerable<LeafNode<TItem>> GetLeaves()
		{
			var leaves = new List<LeafNode<TItem>>();
			CollectLeaves(GetLeft(), ref leaves);
			CollectLeaves(GetRight(), ref leaves);
			return leaves;
		}

		private void CollectLeaves(TreeNode<TItem> node, ref List<LeafNode<TItem>> leaves)
		{
			if (node == null)
				return;

			if (node is LeafNode<TItem> leaf)
			{
				leaves.Add(leaf);
				return;
			}

			CollectLeaves(node.GetLeft(), ref leaves);
			CollectLeaves(node.GetRight(), ref leaves);
		}

		public override string ToString()
		{
			return ResourceStrings.GetString(984732212) + GetPoint();
		}
	}

	/// <summary>
	/// A node with no children. IsLeaf returning true is what stops descent in both searches.
	/// </summary>
	public sealed class LeafNode<TItem> : TreeNode<TItem>
	{
		internal LeafNode((int Index, Point2D2 Point, TItem Item) element, int depth) : base(null, null, element, depth)
		{
		}

		public override bool IsLeaf() => true;

		public override string ToString()
		{
			return ResourceStrings.GetString(984732161) + GetPoint();
		}
	}

	/// <summary>
	/// A list sorted ascending by distance. Each key holds the set of nodes at that distance, and
	/// Capacity caps the number of distinct keys. It tracks a node from the largest key as the
	/// furthest entry.
	/// </summary>
	private sealed class BoundedSortedList : SortedList<double, HashSet<TreeNode<T>>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public new readonly int Capacity;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TreeNode<T> _furthestNode;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double _furthestDistance;

		public BoundedSortedList(int capacity) : base(capacity)
		{
			Capacity = capacity;
			// Starting at infinity lets every offer pass the distance test until the list is full.
			SetFurthestDistance(double.PositiveInfinity);
		}

		public TreeNode<T> GetFurthestNode() => _furthestNode;

		private void SetFurthestNode(TreeNode<T> node) => _furthestNode = node;

		public double GetFurthestDistance() => _furthestDistance;

		private void SetFurthestDistance(double distance) => _furthestDistance = distance;

		public bool IsFull() => Count >= Capacity;

		/// <summary>
		/// Rejects a distance beyond the furthest entry once the list is full. Otherwise it adds
		/// the node under its distance key and drops the largest key if that goes over capacity.
		/// For example, with capacity 2 and keys {1, 3}, offering 2 gives {1, 2, 3}, and 3 is then
		/// removed.
		/// </summary>
		public void Offer(double distance, TreeNode<T> node)
		{
			if (distance > GetFurthestDistance() && IsFull())
				return;

			if (!ContainsKey(distance))
			{
				Add(distance, new HashSet<TreeNode<T>>());

				if (Count > Capacity)
					RemoveAt(Count - 1);
			}

			// The furthest entry is refreshed only when the node is new to its set. Which member
			// of the largest key's set is picked follows the HashSet's enumeration order.
			if (this[distance].Add(node))
			{
				var last = this.Last();
				SetFurthestNode(last.Value.Last());
				SetFurthestDistance(last.Key);
			}
		}
	}
}
