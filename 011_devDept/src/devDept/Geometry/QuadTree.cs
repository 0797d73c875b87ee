using System.Collections.Generic;
using System.ComponentModel;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	/// <summary>
	/// Base of the spatial subdivision trees over the elements of an entity (e.g. the triangles of a
	/// mesh): holds the root node, the elements still to place and the leaf size limit; a derived tree
	/// says how a node splits.
	/// </summary>
	public abstract class QuadTree
	{
		protected internal Entity entity;
		protected internal QuadEntityDataNode _root;
		protected internal HashSet<int> _elementsToAnalyze;
		/// <summary>A node holding more elements than this is split.</summary>
		protected internal int elementCountLimit;
		/// <summary>Number of elements of the entity.</summary>
		protected internal int triangleCount;
		/// <summary>Number of nodes made so far, the total for progress over all nodes.</summary>
		protected internal int triangleCountTotal;

		private int lastProgress = -1;

		protected internal QuadTree()
		{
		}

		protected internal QuadTree(Entity entity)
		{
			this.entity = entity;
		}

		/// <summary>
		/// Copy constructor: shares the other tree's nodes and element set.
		/// </summary>
		protected internal QuadTree(QuadTree other)
		{
			if (other == null) return;

			entity = other.entity;
			_root = other._root;
			_elementsToAnalyze = other._elementsToAnalyze;
			elementCountLimit = other.elementCountLimit;
			triangleCount = other.triangleCount;
			triangleCountTotal = other.triangleCountTotal;
		}

		/// <summary>
		/// Gets the root node; null before the tree is made.
		/// </summary>
		public QuadEntityDataNode Root
		{
			get { return _root; }
		}

		/// <summary>
		/// Gets the entity whose elements the tree holds (for an octree, the mesh of its triangles).
		/// </summary>
		public Entity Entity
		{
			get { return entity; }
		}

		/// <summary>
		/// Builds the tree without progress reporting.
		/// </summary>
		public void DoWork()
		{
			DoWork(null, null);
		}

		/// <summary>
		/// Builds the tree: the elements to analyze are spread from the root into nodes of at most
		/// <see cref="elementCountLimit"/> elements.
		/// </summary>
		protected internal virtual void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			int count = 0;
			SpatialSubdivision(_root, _elementsToAnalyze, elementCountLimit, ref count, worker);
		}

		/// <summary>
		/// Splits <paramref name="parent"/> and places its elements in the children, splitting again
		/// those that hold more than <paramref name="maxTriCount"/>; <paramref name="trCount"/> counts
		/// the elements placed so far.
		/// </summary>
		protected abstract void SpatialSubdivision(QuadEntityDataNode parent, HashSet<int> indexOfTriangles, int maxTriCount, ref int trCount, BackgroundWorker worker);

		/// <summary>
		/// Reports <paramref name="current"/> out of <paramref name="total"/> as a percentage to the
		/// worker, when it reports progress and the percentage changed.
		/// </summary>
		protected void UpdateProgress(int current, int total, string text, BackgroundWorker worker, bool showText)
		{
			if (worker == null || !worker.WorkerReportsProgress)
				return;

			int progress = total > 0 ? (int)(100.0 * current / total) : 100;
			if (progress > 100) progress = 100;
			if (progress == lastProgress)
				return;

			lastProgress = progress;
			worker.ReportProgress(progress, showText ? text : null);
		}
	}
}
