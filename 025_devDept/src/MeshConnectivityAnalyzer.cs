using System;
using System.Collections.Generic;

/// <summary>
/// Finds the outer envelope of a triangle set. Triangles reachable from the seeds without crossing
/// a shared cell are marked removed, then cleanup passes run until they remove nothing. The cells
/// on the border of the removed region are queued as a patch.
/// </summary>
internal sealed class MeshConnectivityAnalyzer
{
	public MeshModel Model;
	private Logger logger;
	private MetricSet metrics;
	public IndexTable Vertices;
	private IndexTable neighbors;
	private IndexedSequence seeds;

	/// <summary>Map of cells and how many triangles are using them.</summary>
	private Dictionary<CellKey, uint> cellUsage;
	/// <summary>Hashing object for <see cref="cellUsage"/>.</summary>
	private CellKey.CellKeyComparer cellComparer = new CellKey.CellKeyComparer(8);
	/// <summary>
	/// Open edges of the soup built in BuildCellIndex; each edge's two nodes also go into
	/// BoundaryVertices.
	/// </summary>
	private HashSet<Edge4> boundaryEdges = new HashSet<Edge4>(new Edge4.EdgeEqualityComparer(8));
	public HashSet<uint> BoundaryVertices = new HashSet<uint>();
	public HashSet<uint> BoundaryFaces = new HashSet<uint>();
	/// <summary>
	/// Collects border cells during RunAnalysis; ApplyPatch hands it to the model and empties it.
	/// </summary>
	public PatchAssembler assembler = new PatchAssembler(new CellTemplate(), true);

	/// <summary>
	/// The fields are taken by reference from the model, so they see the same index tables the
	/// model later patches.
	/// </summary>
	public MeshConnectivityAnalyzer(MeshModel a, Logger b)
	{
		Model = a;
		logger = b;
		metrics = a.htg;
		Vertices = a.hth;
		neighbors = a.hti;
		seeds = a.htj;
	}

	/// <summary>Counts how many of the given node indexes are boundary vertices.</summary>
	/// <param name="a">Node indexes to check.</param>
	/// <returns>Number of nodes present in the boundary vertices.</returns>
	public uint CountBoundaryVertices(uint[] a)
	{
		// Returns a value from 0 to a.Length; an empty array gives 0.
		uint b = 0;

		for (uint c = 0; c != a.Length; ++c)
		{
			if (BoundaryVertices.Contains(a[c]))
				++b;
		}

		return b;
	}

	/// <summary>Counts how many of the given node indexes belong to boundary faces.</summary>
	/// <param name="a">Node indexes to check.</param>
	/// <returns>Number of nodes present in the boundary faces.</returns>
	public uint CountBoundaryFaces(uint[] a)
	{
		uint b = 0;

		for (uint c = 0; c != a.Length; ++c)
		{
			if (BoundaryFaces.Contains(a[c]))
				++b;
		}

		return b;
	}

	/// <summary>Checks whether detailed output is required.</summary>
	/// <returns>True if detailed output is required.</returns>
	private bool IsVerbose() => logger.foz();

	/// <summary>Checks whether logs are required.</summary>
	/// <returns>True if logs are required.</returns>
	private bool IsLoggingEnabled() => logger.fph();

	/// <summary>Logs a simple message.</summary>
	/// <param name="a">Indication of how detailed log is.</param>
	/// <param name="b">Message to log.</param>
	public void Log(uint a, string b) => logger.fow(a, b);

	/// <summary>Logs a message followed by parameters.</summary>
	/// <typeparam name="Arg1">Type of first parameter.</typeparam>
	/// <typeparam name="Arg2">Type of second parameter</typeparam>
	/// <param name="a">Indication on how detailed log is.</param>
	/// <param name="b">Message to log.</param>
	/// <param name="c">First parameter.</param>
	/// <param name="d">Second parameter.</param>
	private void Log<Arg1, Arg2>(uint a, string b, Arg1 c, Arg2 d) => logger.fow(a, b, c, d);

	/// <summary>Computes the envelope of the mesh and removes the faces outside of it.</summary>
	/// <param name="a">Global mesh geometry.</param>
	public void RunAnalysis(DenseMatrix a)
	{
		//	Triangle being tested.
		uint triangle;

		//	Number of processed triangles.
		uint count;

		// face holds the first node slot of a triangle in Vertices, and face + 4 marks the end of
		// that slot range.
		uint face = 0, neighbor;

		uint triangleCount = Vertices.hpj();

		Queue<uint> queue;
		List<bool> explored;
		List<bool> state;
		IndexedSequence seedList = Model.acrx();

		var malformed = new HashSet<uint>();

		//	Queue of hidden elements for BFS.
		queue = new Queue<uint>();
		//	List of explored triangles to avoid neighboring search again and again.
		explored = new List<bool>((int)triangleCount);
		// Every triangle starts unexplored; entries are indexed by triangle number, so their count
		// must equal triangleCount.
		for (uint i = 0; i < triangleCount; ++i) explored.Add(false);
		//	List of whether an element is part of the envelope or not.
		state = new List<bool>((int)triangleCount);
		// Every triangle starts as part of the envelope; removal only ever flips an entry to
		// false.
		for (uint i = 0; i < triangleCount; ++i) state.Add(true);

		count = 0;
		var boundaryCount = Convert.ToUInt32(CellTemplate.TemplateLimits.NBR_BOUNDARIES);

		// Must run before CollectOutlines and before any IsBlocked or TryRemoveFace call, because
		// those read cellUsage and the boundary sets it fills.
		BuildCellIndex(a);

		Log(2, StringLookup.GetString(1159770122));
		Log(2, StringLookup.GetString(1159770154) + boundaryEdges.Count.ToString() + StringLookup.GetString(1159770178));
		Log(2, StringLookup.GetString(1159770202) + BoundaryVertices.Count.ToString() + StringLookup.GetString(1159770178));
		Log(2, StringLookup.GetString(1159770226) + BoundaryFaces.Count.ToString() + StringLookup.GetString(1159770178));
		Log(2, StringLookup.GetString(1159770282) + (a.hpj() - Model.hua().ifm().Count).ToString() + StringLookup.GetString(1159770178));

		// Triangles touching a boundary node are checked differently in the search below.
		CollectOutlines(malformed);

		//	BFS from seeds.
		for (uint i = 0; i < Convert.ToUInt32(seedList.Length()); ++i)
		{
			var seed = seedList.GetAt(i);
			triangle = seeds.GetAt(seed);
			queue.Enqueue(triangle);
		}

		while (queue.Count > 0)
		{
			// A triangle can be queued more than once; the explored check right after dequeuing
			// keeps it from being handled twice.
			triangle = queue.Peek();
			queue.Dequeue();

			if (explored[(int)triangle])
				continue;

			//	Taking note as being explored.
			explored[(int)triangle] = true;

			face = Vertices.hpf(triangle);
			// The search stops at this triangle, and neither removes it nor spreads past it, when
			// the model check passes and the triangle either touches the boundary or has a
			// neighbor cell used only once.
			if (Model.hwd(face, face + 4, (DenseMatrix)Vertices) && (malformed.Contains(triangle) || !IsBlocked(triangle)))
				continue;

			//	Enqueuing neighbor hidden elements.
			for (uint k = 0; k < boundaryCount; ++k)
			{
				var cell = new CellKey();
				CellTemplate.abxe(k, face, Vertices, 0, cell.wme());

				// Spreading never crosses a cell the model flags, or a cell whose three nodes all
				// lie on the boundary vertices or the boundary faces. This keeps the search from
				// leaking through the outline.
				if (Model.hwa(cell) || CountBoundaryVertices(cell.wme()) == 3 || CountBoundaryFaces(cell.wme()) == 3)
					continue;

				// uint.MaxValue means there is no neighbor across side k.
				neighbor = neighbors.hpg(k, triangle);

				if (neighbor != uint.MaxValue && !explored[(int)neighbor])
					queue.Enqueue(neighbor);
			}

			// Only triangles the search actually reaches are removed; unreachable ones stay in the
			// envelope.
			TryRemoveFace(triangle, state);

			++count;
		}

		// Each pass can expose new edges, so passes repeat until one removes nothing.
		do
		{
			count = PropagateRemovals(state);
		}
		while (count > 0);

		// Both passes share one counter, so the loop stops only when neither removes a triangle.
		do
		{
			count = RemoveDanglingFaces(state);
			count += RemoveCornerFaces(state);
		}
		while (count > 0);

		// Every side between a removed triangle and a kept one becomes a border cell of the patch,
		// unless the model flags it.
		for (triangle = 0; triangle < triangleCount; ++triangle)
		{
			if (state[(int)triangle])
				continue;

			face = Vertices.hpf(triangle);
			for (uint k = 0; k < boundaryCount; ++k)
			{
				neighbor = neighbors.hpg(k, triangle);

				if (neighbor == uint.MaxValue || !state[(int)neighbor])
					continue;

				var cell = new CellKey();
				CellTemplate.abxe(k, face, Vertices, 0, cell.wme());

				if (!Model.hwa(cell))
					assembler.ifp(cell, false);
			}
		}

		ApplyPatch();
		// Must follow ApplyPatch; it clears the usage map and boundary sets so a later run starts
		// empty.
		ResetState();
	}

	/// <summary>Creates map of cells and how many triangles are using them.</summary>
	public void BuildCellIndex(DenseMatrix a)
	{
		//	Triangle soup.
		DenseMatrix soup = new DenseMatrix();
		//	Neighbors of the soup.
		DenseMatrix adjacency = new DenseMatrix();
		HashSet<CellKey> cells;
		IndexedSequence lookup = new IndexedSequence();
		CellKey cell;

		//	Number of boundaries of a cell.
		var boundaryCount = Convert.ToUInt32(CellKey.CellLimits.NBR_BOUNDARIES);

		// A new dictionary is made on each call so it picks up the comparer's current state.
		cellUsage = new Dictionary<CellKey, uint>(cellComparer);
		boundaryEdges.Clear();
		BoundaryVertices.Clear();
		BoundaryFaces.Clear();
		cellUsage.Clear();

		//	Building triangle soup.
		for (uint i = 0; i < a.hpj(); ++i)
		{
			uint index = 0;

			cell = new CellKey(a.hpf(i), a);

			//	Checking whether triangle's already into the soup or not.
			if (!Model.huu(cell, ref index, lookup))
				Model.hua().ifr(cell);
		}

		cells = Model.hua().ifm();

		foreach (var key in cells)
		{
			// Every cell starts with a usage count of 2. TryRemoveFace subtracts 1 per removed
			// triangle, so a count of 1 or less means a cell is no longer shared.
			cellUsage.Add(key, 2);
			++cellComparer.vtn;

			// When the comparer signals, the map is copied out and re-added so every key is stored
			// again under the comparer's new state.
			if (!cellComparer.vtr())
				continue;

			var copy = new Dictionary<CellKey, uint>(cellUsage);

			cellUsage.Clear();

			foreach (var pair in copy)
				cellUsage.Add(pair.Key, pair.Value);
		}

		MeshTraversal.ReserveSlots(cells, soup);

		CollectionUtils.jgh(soup, Cm2ElementType.CM2_FACET3, true, adjacency);

		//	Finding all the soup's boundaries.
		for (uint t = 0; t < soup.hpj(); ++t)
		{
			uint face = soup.hpf(t);

			for (uint k = 0; k < boundaryCount; ++k)
			{
				//	Checking whether boundary face exists or not.
				if (adjacency.hpg(k, t) != uint.MaxValue)
					continue;

				var edge = new Edge4();
				CellKey.vsu(k, face, soup, 0, edge.wme());

				boundaryEdges.Add(edge);

				BoundaryVertices.Add(edge.GetNode(0));
				BoundaryVertices.Add(edge.GetNode(1));
			}
		}

		// The soup is reset before it is reused for the faces, and again before it is reused for
		// the edges.
		soup.__n37d0938979f89838906b1c54();

		MeshTraversal.ReserveSlots(Model.hub().ifm(), soup);
		MeshTraversal.Traverse(soup, MomentMath.IndexVisitor.jmi(BoundaryFaces), new CellKey());

		soup.__n37d0938979f89838906b1c54();

		MeshTraversal.ReserveSlots(Model.hub().qyw(), soup);
		MeshTraversal.Traverse(soup, MomentMath.IndexVisitor.jmi(BoundaryFaces), new Edge4());

		Model.hub().qyv(MomentMath.IndexVisitor.jmi(BoundaryFaces));
	}

	/// <summary>Removes all data created by <see cref="BuildCellIndex"/>.</summary>
	public void ResetState()
	{
		cellUsage.Clear();
		boundaryEdges.Clear();
		BoundaryVertices.Clear();
		BoundaryFaces.Clear();
		assembler.__n37d0938979f89838906b1c54();
	}

	/// <summary>Computes set of triangles touching the boundary vertices and faces.</summary>
	/// <param name="a">Receives all triangles touching a boundary node.</param>
	public void CollectOutlines(HashSet<uint> a)
	{
		// Refilled by each hxg call; the same buffer is reused for every node.
		IndexedSequence triangles = new IndexedSequence();
		bool flag = false;

		//	Deleting previous data.
		a.Clear();

		foreach (var vertex in BoundaryVertices)
		{
			// uint.MaxValue is passed as the limit, the same value used elsewhere for "no
			// neighbor".
			Model.hxg(Convert.ToUInt32(vertex), triangles, ref flag, uint.MaxValue);

			CollectionUtils.jgb(triangles.GetStartIndex(), triangles.GetEndIndex(), triangles, MomentMath.IndexVisitor.jmi(a));
		}

		foreach (var vertex in BoundaryFaces)
		{
			Model.hxg(Convert.ToUInt32(vertex), triangles, ref flag, uint.MaxValue);

			CollectionUtils.jgb(triangles.GetStartIndex(), triangles.GetEndIndex(), triangles, MomentMath.IndexVisitor.jmi(a));
		}
	}

	/// <summary>Removes triangles around edges lying outside the boundary.</summary>
	/// <param name="a">State of each face (true, part of the envelope).</param>
	/// <returns>Number of removed triangles.</returns>
	public uint PropagateRemovals(List<bool> a)
	{
		// Filled by CollectEdges as sorted edges with no duplicates, so each edge is tested once.
		List<Edge4> edges = new List<Edge4>();

		IndexedSequence triangles, others;

		uint removed = 0;

		triangles = new IndexedSequence();
		others = new IndexedSequence();
		Edge4 edge = new Edge4();

		CollectEdges(a, edges);

		foreach (var c in edges)
		{
			edge = new Edge4();
			edge = c;

			// Edges touching any boundary face node, or lying with both nodes on boundary
			// vertices, are never used to remove triangles.
			if (CountBoundaryFaces(edge.wme()) > 0 || CountBoundaryVertices(edge.wme()) == 2)
				continue;

			// triangles receives the envelope triangles around the edge; others receives those
			// already removed.
			ExtractRing(edge, a, triangles, others);

			if (IsBlocked(triangles))
				removed += RemoveFaces(triangles, a);
		}

		return removed;
	}

	/// <summary>Removes triangles around edges whose removal lowers the energy.</summary>
	/// <param name="a">State of each face (true, part of the envelope).</param>
	/// <returns>Number of removed triangles.</returns>
	public uint RemoveDanglingFaces(List<bool> a)
	{
		//	Triangles conforming an edge.
		IndexedSequence triangles;

		//	Number of removed triangles.
		uint removed = 0;

		IndexedSequence others = new IndexedSequence();
		Edge4 edge = new Edge4();

		var edges = new List<Edge4>();

		triangles = new IndexedSequence();

		CollectEdges(a, edges);

		foreach (var c in edges)
		{
			edge = new Edge4();
			edge = c;

			ExtractRing(edge, a, triangles, others);

			// Removal also requires negative energy, meaning the envelope surface gets smoother
			// without these triangles.
			if (IsBlocked(triangles) && ComputeEnergy(triangles, a) < 0)
				removed += RemoveFaces(triangles, a);
		}

		return removed;
	}

	/// <summary>Removes triangles around the edges of a cell, leaving one edge out at a time.</summary>
	/// <param name="a">State of triangles (true if they form part of the envelope).</param>
	/// <returns>Number of deleted triangles.</returns>
	public uint RemoveCornerFaces(List<bool> a)
	{
		//	Triangles around the kept edges.
		IndexedSequence candidates;

		//	Triangles conforming an edge.
		IndexedSequence ring;

		//	Auxiliary triangles.
		IndexedSequence others;

		Edge4 edge;

		//	Number of deleted triangles.
		uint removed = 0;

		List<CellKey> cells = new List<CellKey>();

		candidates = new IndexedSequence();
		ring = new IndexedSequence();
		others = new IndexedSequence();
		var cell = new CellKey();
		edge = new Edge4();

		uint edgeCount = Convert.ToUInt32(CellKey.CellLimits.NBR_BOUNDARIES);

		CollectNeighbors(a, cells);

		foreach (var c in cells)
		{
			cell = new CellKey();
			cell = c;

			// Tries each of the three edges as the one left out. The first choice that passes
			// removes its triangles and ends the loop for that cell.
			for (uint skipped = 0; skipped < 3; ++skipped)
			{
				candidates.Clear();

				for (uint k = 0; k < edgeCount; ++k)
				{
					edge = new Edge4();
					cell.vsf(k, edge);

					if (k == skipped || Model.hwa(edge))
						continue;

					ExtractRing(edge, a, ring, others);

					// Appends this edge's envelope ring to candidates; the sort and unique step
					// below merges triangles shared by several rings.
					bdz.uvj(ring.GetStartIndex(), ring.GetEndIndex(), ring, candidates.GetStartIndex(), candidates);
				}

				//	Normalizing.
				bdz.uwb(candidates.GetStartIndex(), candidates.GetEndIndex(), candidates);

				// Shrinks to the unique prefix, so no triangle is counted twice in the energy or
				// the removal.
				candidates.Resize(bdz.uvw(candidates.GetStartIndex(), candidates.GetEndIndex(), candidates) - candidates.GetStartIndex());

				if (IsBlocked(candidates) && ComputeEnergy(candidates, a) < 0)
				{
					removed += RemoveFaces(candidates, a);

					break;
				}
			}
		}

		return removed;
	}

	/// <summary>Checks whether a set of triangles may be removed.</summary>
	/// <param name="a">Triangles to check.</param>
	/// <returns>True if every indexed cell of the set is shared and has no neighbor inside the set, false otherwise.</returns>
	public bool IsBlocked(IndexedSequence a)
	{
		uint k;
		CellKey cell;
		bool valid;

		uint face = 0;

		cell = new CellKey();

		valid = true;

		uint boundaryCount = Convert.ToUInt32(CellTemplate.TemplateLimits.NBR_BOUNDARIES);

		for (uint i = a.GetStartIndex(); valid && i != a.GetEndIndex(); ++i)
		{
			uint triangle = a.GetAt(i);

			face = Vertices.hpf(triangle);

			for (k = 0; valid && k < boundaryCount; ++k)
			{
				cell = new CellKey();
				CellTemplate.abxe(k, face, Vertices, 0, cell.wme());

				if (!cellUsage.ContainsKey(cell))
					continue;

				// A cell whose neighbor is also in the set is inside the set, and any such cell
				// blocks removal of the whole set.
				if (bdz.uvr(a.GetStartIndex(), a.GetEndIndex(), a, neighbors.hpg(k, triangle)))
					valid = false;
				else
				{
					cellUsage.TryGetValue(cell, out uint uses);

					valid = uses > 1;
				}
			}
		}

		return valid;
	}

	/// <summary>Checks whether a triangle may be removed.</summary>
	/// <param name="a">Index of triangle to check.</param>
	/// <returns>True if every indexed cell with a neighbor is shared, false otherwise.</returns>
	public bool IsBlocked(uint a)
	{
		//	Triangle edge index.
		uint k;

		CellKey cell;

		bool valid;

		uint face = Vertices.hpf(a);

		cell = new CellKey();

		valid = true;

		uint boundaryCount = Convert.ToUInt32(CellTemplate.TemplateLimits.NBR_BOUNDARIES);

		for (k = 0; valid && k < boundaryCount; ++k)
		{
			//	Checking whether facet has neighbor.
			if (neighbors.hpg(k, a) == uint.MaxValue)
				continue;

			cell = new CellKey();

			CellTemplate.abxe(k, face, Vertices, 0, cell.wme());

			if (!cellUsage.ContainsKey(cell))
				continue;

			cellUsage.TryGetValue(cell, out uint uses);

			valid = uses > 1;
		}

		return valid;
	}

	/// <summary>Computes the energy of removing a set of triangles.</summary>
	/// <param name="a">Triangles to analyze.</param>
	/// <param name="b">State of triangles (whether they form part of the envelope or not).</param>
	/// <returns>Energy of the set, 0 when there are no edges.</returns>
	public double ComputeEnergy(IndexedSequence a, List<bool> b)
	{
		// Mixes the plain angle with the curvature term, weighted 0.2 for the angle and 0.8 for
		// the measure. Example: angle 0.5 with measure 1.0 adds 0.5 * (0.2 + 0.8) = 0.5.
		const double weight = 0.8;

		Edge4 edge;

		var edges = new List<Edge4>();

		double energy = 0.0,
				curvature = 0.0,
				angle = 0.0;

		var cell = new CellKey();

		edge = new Edge4();

		var boundaryCount = Convert.ToUInt32(CellTemplate.TemplateLimits.NBR_BOUNDARIES);
		var edgeCount = Convert.ToUInt32(CellKey.CellLimits.NBR_BOUNDARIES);

		//	Collecting the edges of every cell facing outside the set.
		for (uint i = a.GetStartIndex(); i != a.GetEndIndex(); ++i)
		{
			uint triangle = a.GetAt(i);

			uint face = Vertices.hpf(triangle);

			for (uint k = 0; k < boundaryCount; ++k)
			{
				// Only sides facing outside the set contribute edges.
				if (bdz.uvr(a.GetStartIndex(), a.GetEndIndex(), a, neighbors.hpg(k, triangle)))
					continue;

				cell = new CellKey();

				CellTemplate.abxe(k, face, Vertices, 0, cell.wme());

				for (uint m = 0; m < edgeCount; ++m)
				{
					edge = new Edge4();

					cell.vsf(m, edge);

					edges.Add(edge);
				}
			}
		}

		// With no outward sides there is nothing to compare, so the energy is 0.
		if (edges.Count == 0)
			return 0;

		//	Sorting list of edges to only keep one edge.
		SortEdges(edges);

		for (int index = 0; index < edges.Count; ++index)
		{
			edge = edges[index];

			//	1st angle.
			ComputeFaceAngle(edge, b, new IndexedSequence(), ref curvature, ref angle);

			energy -= angle * ((1.0 - weight) + weight * curvature);

			//	2nd angle.
			ComputeFaceAngle(edge, b, a, ref curvature, ref angle);

			energy += angle * ((1.0 - weight) + weight * curvature);
		}

		return energy;
	}

	/// <summary>Computes the angle around an edge.</summary>
	/// <param name="a">Edge to test.</param>
	/// <param name="b">Triangle state.</param>
	/// <param name="c">Triangles considered removed.</param>
	/// <param name="d">Angle between the two boundary cells normalized in [0.0, 1.0].</param>
	/// <param name="e">Accumulated measure of the boundary cells.</param>
	public void ComputeFaceAngle(Edge4 a, List<bool> b, IndexedSequence c, ref double d, ref double e)
	{
		//	Triangles around the edge inside and outside the envelope.
		IndexedSequence inside, outside;

		uint split;

		CellKey cell;

		//	Cosine between cell normals.
		double cosine;

		var cells = new List<CellKey>();

		var firstNormal = new double[3];
		var secondNormal = new double[3];

		double invPi = 1.0 / Math.PI;

		var boundaryCount = Convert.ToUInt32(CellTemplate.TemplateLimits.NBR_BOUNDARIES);

		d = e = 0.0;

		inside = new IndexedSequence();
		outside = new IndexedSequence();

		cell = new CellKey();

		ExtractRing(a, b, inside, outside);

		// Splits inside into triangles outside c (first part) and triangles in c (second part).
		// The c part is moved into outside, and only it remains in inside.
		split = MomentMath.jmg(inside.GetStartIndex(), inside.GetEndIndex(), inside, c.GetStartIndex(), c.GetEndIndex(), c);
		bdz.uvj(inside.GetStartIndex(), split, inside, outside.GetStartIndex(), outside);
		bdz.uvl(inside.GetStartIndex(), split, inside.GetEndIndex(), inside);

		inside.Resize(inside.GetEndIndex() - split);

		// Without triangles on both sides of the edge, the angle and measure stay 0.
		if (inside.IsEmpty() || outside.IsEmpty())
			return;

		//	Normalizing.
		bdz.uwb(outside.GetStartIndex(), outside.GetEndIndex(), outside);

		outside.Resize(bdz.uvw(outside.GetStartIndex(), outside.GetEndIndex(), outside) - outside.GetStartIndex());

		for (uint i = inside.GetStartIndex(); i != inside.GetEndIndex(); ++i)
		{
			var triangle = inside.GetAt(i);
			uint face = Vertices.hpf(triangle);
			for (uint k = 0; k < boundaryCount; ++k)
			{
				if (bdz.uvr(inside.GetStartIndex(), inside.GetEndIndex(), inside, neighbors.hpg(k, triangle)) ||
					!bdz.uvr(outside.GetStartIndex(), outside.GetEndIndex(), outside, neighbors.hpg(k, triangle)))
					continue;

				cell = new CellKey();

				CellTemplate.abxe(k, face, Vertices, 0, cell.wme());

				cells.Add(cell);

				if (!Model.hwa(cell))
					e += cell.vsm((Context2)metrics);
			}
		}

		// An angle exists only when exactly two cells separate the groups. For any other count d
		// is 1, the maximum.
		if (cells.Count == 2)
		{
			cells[0].vsk((Context2)metrics, ref firstNormal);
			cells[1].vsk((Context2)metrics, ref secondNormal);
			cosine = ContourOps.lmw(firstNormal, secondNormal);

			//	ArcCos argument could be slightly out of range due to rounding.
			if (cosine > 1)
				cosine = 1;
			if (cosine < -1)
				cosine = -1;

			// Maps 0 to 180 degrees onto 0 to 1. Example: perpendicular normals give cosine 0 and
			// d = 0.5.
			d = Math.Acos(cosine) * invPi;
			return;
		}

		d = 1.0;
	}

	/// <summary>Removes a triangle and updates the usage of its cells.</summary>
	/// <param name="a">Index of the triangle to delete.</param>
	/// <param name="b">State of triangles.</param>
	/// <returns>True if triangle has been deleted.</returns>
	public bool TryRemoveFace(uint a, List<bool> b)
	{
		uint face = Vertices.hpf(a);

		var boundaryCount = Convert.ToUInt32(CellTemplate.TemplateLimits.NBR_BOUNDARIES);

		// Already removed triangles are not counted again, so cell counts drop only once per
		// triangle.
		if (!b[(int)a])
			return false;

		//	Updating cell usage.
		for (uint k = 0; k < boundaryCount; ++k)
		{
			var cell = new CellKey();

			CellTemplate.abxe(k, face, Vertices, 0, cell.wme());

			if (!cellUsage.ContainsKey(cell))
				continue;

			cellUsage.TryGetValue(cell, out uint uses);

			// Assumes the count is at least 1. Since counts start at 2, a third removal of the
			// same cell wraps the uint.
			cellUsage[cell] = uses - 1;
		}

		//	Marking triangle as deleted.
		b[(int)a] = false;

		return true;
	}

	/// <summary>Deletes a set of triangles.</summary>
	/// <param name="a">Triangle set to delete.</param>
	/// <param name="b">Triangle state.</param>
	/// <returns>Number of deleted triangles.</returns>
	public uint RemoveFaces(IndexedSequence a, List<bool> b)
	{
		//	Triangle counter.
		uint removed = 0;

		for (uint i = a.GetStartIndex(); i != a.GetEndIndex(); ++i)
		{
			uint triangle = a.GetAt(i);

			//	Deleting triangle.
			if (TryRemoveFace(triangle, b))
				++removed;
		}

		return removed;
	}

	/// <summary>Applies the collected patch to the mesh.</summary>
	public void ApplyPatch()
	{
		Model.hua().ifl(assembler);

		assembler.__n37d0938979f89838906b1c54();
	}

	/// <summary>Splits the triangles around an edge by their state.</summary>
	/// <param name="a">Common edge of the triangles.</param>
	/// <param name="b">State of each triangle (true if part of the envelope).</param>
	/// <param name="c">Receives the triangles around the edge that are part of the envelope.</param>
	/// <param name="d">Receives the triangles around the edge that are not part of the envelope.</param>
	public void ExtractRing(Edge4 a, List<bool> b, IndexedSequence c, IndexedSequence d)
	{
		uint read = 0, write = 0;

		bool flag = false;

		d.Clear();

		// Refills c with every triangle around the edge; the loop below then compacts it in place.
		Model.hxj(a, c, ref flag, uint.MaxValue);

		read = write = c.GetStartIndex();

		for (; read != c.GetEndIndex(); ++read)
		{
			uint triangle = c.GetAt(read);

			if (b[(int)triangle])
			{
				c.SetAt(write, triangle);
				++write;
			}
			else
			{
				d.Append(triangle);
			}
		}

		// c keeps only the envelope triangles; the rest went to d.
		c.Resize(write - c.GetStartIndex());

		// Both outputs are sorted so later lookups and merges on them work.
		bdz.uwb(c.GetStartIndex(), c.GetEndIndex(), c);
		bdz.uwb(d.GetStartIndex(), d.GetEndIndex(), d);
	}

	/// <summary>Computes cells separating removed triangles from envelope triangles.</summary>
	/// <param name="a">True for envelope, false otherwise.</param>
	/// <param name="b">Receives the separating cells.</param>
	public void CollectNeighbors(List<bool> a, List<CellKey> b)
	{
		uint triangle;
		CellKey cell;

		uint face, neighbor;

		uint triangleCount = Vertices.hpj();

		face = 0;
		neighbor = 0;

		var boundaryCount = Convert.ToUInt32(CellTemplate.TemplateLimits.NBR_BOUNDARIES);

		b.Clear();

		for (triangle = 0; triangle < triangleCount; ++triangle)
		{
			//	Only interested in triangles that are not part of the envelope.
			if (a[(int)triangle])
				continue;

			face = Vertices.hpf(triangle);

			//	Only interested in neighbors that are part of the envelope.
			for (uint k = 0; k < boundaryCount; ++k)
			{
				neighbor = neighbors.hpg(k, triangle);

				//	Boundaries don't have any.
				if (neighbor == uint.MaxValue)
					continue;

				if (!a[(int)neighbor])
					continue;

				cell = new CellKey();

				CellTemplate.abxe(k, face, Vertices, 0, cell.wme());

				// Cells the model flags are not treated as separators.
				if (Model.hwa(cell))
					continue;

				b.Add(cell);
			}
		}
	}

	/// <summary>Computes the edges of the cells separating removed triangles from envelope triangles.</summary>
	/// <param name="a">Triangle state (true for envelope).</param>
	/// <param name="b">Receives the sorted, unique edges.</param>
	public void CollectEdges(List<bool> a, List<Edge4> b)
	{
		uint k;
		Edge4 edge;

		var cells = new List<CellKey>();

		var edgeCount = Convert.ToUInt32(CellKey.CellLimits.NBR_BOUNDARIES);

		b.Clear();

		CollectNeighbors(a, cells);

		foreach (var c in cells)
		{
			for (k = 0; k < edgeCount; ++k)
			{
				edge = new Edge4();

				c.vsf(k, edge);

				if (Model.hwa(edge))
					continue;

				b.Add(edge);
			}
		}

		SortEdges(b);
	}

	/// <summary>
	/// Orients every edge from its lower to its higher node, sorts the edges and
	/// keeps one edge of each.
	/// </summary>
	/// <param name="a">Edges to sort.</param>
	public void SortEdges(List<Edge4> a)
	{
		List<Tuple<uint, uint>> pairs;

		uint count = (uint)a.Count;

		pairs = new List<Tuple<uint, uint>>();
		pairs.Capacity = (int)count;

		//	Encode.
		for (uint i = 0; i < count; ++i)
		{
			if (a[(int)i].GetNode(0) < a[(int)i].GetNode(1))
				pairs.Add(new Tuple<uint, uint>(a[(int)i].GetNode(0), a[(int)i].GetNode(1)));
			else
				pairs.Add(new Tuple<uint, uint>(a[(int)i].GetNode(1), a[(int)i].GetNode(0)));
		}

		pairs.Sort(new PairComparer());

		// Removes adjacent duplicates after sorting, so each undirected edge appears once.
		// Example: (5,2) and (2,5) both become (2,5) and one is kept.
		akl.ofx(pairs, (int)CollectionUtils.jgp(0, (uint)pairs.Count, pairs), new Tuple<uint, uint>(0, 0));

		a.Clear();

		count = (uint)pairs.Count;

		//	Decode.
		for (uint i = 0; i < count; ++i)
		{
			a.Add(new Edge4(Convert.ToUInt32(pairs[(int)i].Item1), Convert.ToUInt32(pairs[(int)i].Item2)));
		}
	}

	public enum CellTopology
	{
		/// <summary>Number of nodes.</summary>
		NBR_NODES = 4,
		/// <summary>Number of edges.</summary>
		NBR_EDGES = 6,
		/// <summary>Number of faces.</summary>
		NBR_FACES = 4,
	}
}
