/*
 * Collects segment sets through Apply and intersects each one with triangles from the context.
 * Every candidate triangle adds one boundary to the set and one to HitCount. SetContext configures
 * NeighborCache with Depth and a projection axis picked from zeroX or zeroY, then builds it from
 * the context entities. Begin and Finish set those flags, so they must run before SetContext for
 * the build to use them. ProcessAll tests every triangle, while ProcessWithFilter and the parallel
 * path that Draw uses only query the cache around each set's start point.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

internal sealed class EntityListProcessor : SceneNode
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected List<SegmentSet> items;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected bool zeroX;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected bool zeroY;

	public EntityListProcessor()
	{
		items = new List<SegmentSet>();
		HitCount = 0;
		// A new processor starts with Depth 1, no hits and its own neighbour cache.
		Index = 1U;
		SpatialIndex = null;
		Depth = 1U;
		NeighborCache = new SpatialIndex();
	}

	public override void Dispose()
	{
		// Each collected set is disposed before the cache is released and the base class is
		// disposed.
		bool hasItems = items != null;
		if (hasItems)
		{
			foreach (SegmentSet item in items)
			{
				item.Dispose();
			}
		}
		{
			bool hasCache = NeighborCache != null;
			if (hasCache)
			{
				NeighborCache.Release();
			}
			base.Dispose();
		}
	}

	public override void SetContext(EntityCollection context)
	{
		Context = context;
		NeighborCache.SetDepth((int)Depth);
		// If both flags are set, zeroX wins.
		bool useZeroX = zeroX;
		if (useZeroX)
		{
			NeighborCache.ProjectAlongX();
		}
		else
		{
			bool useZeroY = zeroY;
			if (useZeroY)
			{
				NeighborCache.ProjectAlongY();
			}
		}
		// The build always runs, with or without a projection.
		NeighborCache.Build(context.Entities);
	}

	public override void Begin()
	{
		// Begin selects the projection that zeroes X.
		zeroX = true;
		zeroY = false;
	}

	public override void Finish()
	{
		zeroX = false;
		// Finish selects the projection that zeroes Y.
		zeroY = true;
	}

	public override void Apply(SegmentSet item)
	{
		items.Add(item);
	}

	public override void Draw()
	{
		ProcessParallel();
	}

	public override List<SegmentSet> GetEntities()
	{
		// Returns the live list, so the caller's changes affect later processing.
		List<SegmentSet> result = items;
		return result;
	}

	public override void Prepare()
	{
		// Clearing drops the sets without disposing them.
		items.Clear();
	}

	protected void ProcessAll()
	{
		HitCount = 0;
		// Every set is tested against every context triangle, so the hits are items × triangles.
		foreach (SegmentSet item in items)
		{
			foreach (Triangle2 triangle in Context.Entities)
			{
				Boundary boundary = new Boundary();
				SpatialIndex.Intersect(item, boundary, triangle);
				item.AddSegment(boundary);
				HitCount++;
			}
		}
	}

	protected void ProcessWithFilter()
	{
		HitCount = 0;
		foreach (SegmentSet item in items)
		{
			// The query point is the set's start point with the projected axis zeroed. Start (3,
			// 4, 5) with zeroX gives (0, 4, 5). With neither flag set, the point keeps its default
			// coordinates.
			TrackedPoint point = new TrackedPoint();
			bool useZeroX = zeroX;
			if (useZeroX)
			{
				point.X = 0.0;
				point.Y = item.Start.Y;
				point.Z = item.Start.Z;
			}
			else
			{
				bool useZeroY = zeroY;
				if (useZeroY)
				{
					point.X = item.Start.X;
					point.Y = 0.0;
					point.Z = item.Start.Z;
				}
			}
			System.Collections.Generic.LinkedList<Triangle2> candidates = NeighborCache.Query(SpatialIndex, point);
			foreach (Triangle2 triangle in candidates)
			{
				Boundary boundary = new Boundary();
				SpatialIndex.Intersect(item, boundary, triangle);
				item.AddSegment(boundary);
				HitCount++;
			}
		}
	}

	protected void ProcessParallel()
	{
		// One state object is shared by every iteration. Each index touches only its own list
		// element, while the cache and SpatialIndex are read from all threads.
		EntityListProcessor.ParallelState state = new EntityListProcessor.ParallelState();
		state.owner = this;
		HitCount = 0;
		state.entityList = items;
		int count = items.Count;
		state.processedCount = 0U;
		// Parallel.For returns only after every index is done, so the total copied into HitCount
		// is complete.
		Parallel.For(0, count, state.ProcessItem);
		HitCount = (int)state.processedCount;
	}

	private sealed class ParallelState
	{
		public EntityListProcessor owner;

		public List<SegmentSet> entityList;

		public uint processedCount;

		private readonly object countLock = new object();

		public ParallelState()
		{
		}

		internal void ProcessItem(int index)
		{
			TrackedPoint point = new TrackedPoint();
			bool useZeroX = owner.zeroX;
			bool useZeroY;
			if (useZeroX)
			{
				point.X = 0.0;
				point.Y = entityList[index].Start.Y;
				point.Z = entityList[index].Start.Z;
			}
			else
			{
				useZeroY = owner.zeroY;
				if (useZeroY)
				{
					point.X = entityList[index].Start.X;
					point.Y = 0.0;
					point.Z = entityList[index].Start.Z;
				}
			}
			System.Collections.Generic.LinkedList<Triangle2> candidates = owner.NeighborCache.Query(owner.SpatialIndex, point);
			foreach (Triangle2 triangle in candidates)
			{
				Boundary boundary = new Boundary();
				owner.SpatialIndex.Intersect(entityList[index], boundary, triangle);
				entityList[index].AddSegment(boundary);
				// Iterations run on worker threads, so the counter increment is locked to avoid
				// lost updates.
				lock (countLock)
				{
					processedCount = processedCount + 1U;
				}
				bool hasBoundary = boundary != null;
				if (hasBoundary)
				{
					// The boundary is disposed once it has been added to the set.
					boundary.Dispose();
				}
			}
		}
	}
}
