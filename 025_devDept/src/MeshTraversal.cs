/*
 * Places a fourth node along the normal of a three-node base and relaxes it. Walks the rows of a
 * strided DenseMatrix to feed node ids into visitors, sets and sequences, and keeps a chained hash
 * table of uint values. ShapeOptimizer.Optimize gathers base coordinates, entries and boundary
 * ids, then retries TryRelax with a halving step until one attempt succeeds. The MeshTraversal row
 * walkers start row r at GetOffset() plus r times hpk(), and take each row's node count from a
 * template, cell or edge. The file also holds small record types, a complex divider and a
 * repeated-division loop that reads values through a SettingsStore.
 */
using System;
using System.Collections.Generic;

internal sealed class ShapeOptimizer
{
	/// <summary>
	/// Fixed sizes used below: Dimension and NBR_NODES give the 3-by-4 point matrix, and Dimension
	/// also serves as the base node count and as the column index of the added node.
	/// </summary>
	internal enum MeshSizes : int
	{
		Dimension = 3,
		NBR_NODES = 4,
		NBR_BASE_NODES = 3,
		NBR_NEW_NODES = 1,
		NBR_NEW_EDGES = 3,
	}

	/// <summary>
	/// baseCell spans local nodes 0 to 2, the base; template spans all four, including the added
	/// node in column 3.
	/// </summary>
	CellKey baseCell;
	CellTemplate template;

	public ShapeOptimizer()
	{
		baseCell = new CellKey(0, 1, 2);
		template = new CellTemplate(0, 1, 2, 3);
	}

	public static uint UnitValue()
	{
		return 1;
	}

	/// <summary>
	/// Returns minus template.abxi of the final points when an attempt succeeds with a quality
	/// above 1e-12, and 0 otherwise; only in that case are result column 0 and resultEntries[0]
	/// written. cell supplies the three base vertices, and the added node always sits in column and
	/// slot 3.
	/// </summary>
	public double Optimize(CellKey cell, MetricSet metrics, NodalVector values, Matrix result, apo[] resultEntries, BoundarySearch search, CellEvaluator evaluator, double weight)
	{
		uint node;
		Matrix points;
		uint[] boundaryIds;
		uint boundaryId;
		uint nodeCount;
		apo[] entries;
		int index;
		double[] point;
		uint newNode;
		double step;
		uint vertex;
		uint attempt;
		double energy;
		bool success;
		// Six attempts at most, with the step halving after each one: 1, 0.5, 0.25, 0.125, 0.0625
		// and 0.03125.
		uint maxAttempts = 6;
		attempt = 0;
		nodeCount = Convert.ToUInt32(ShapeOptimizer.MeshSizes.NBR_NODES);
		points = new Matrix(Convert.ToUInt32(ShapeOptimizer.MeshSizes.Dimension), nodeCount);
		entries = new apo[(long)nodeCount];
		for (index = 0; index < (long)(ulong)nodeCount; index = index + 1)
		{
			entries[index] = new apo();
		}

		point = new double[3];
		boundaryIds = new uint[(long)nodeCount];
		bti.zso(boundaryIds, uint.MaxValue);
		newNode = Convert.ToUInt32(ShapeOptimizer.MeshSizes.Dimension);
		boundaryId = uint.MaxValue;
		step = 1.0;
		double quality = 0.0;
		energy = 0.0;
		{
			uint baseNodeCount = Convert.ToUInt32(ShapeOptimizer.MeshSizes.Dimension);
			// For each base node, copy its coordinates into its column, read its entry and find
			// its boundary id.
			for (node = 0; node < baseNodeCount; node = node + 1)
			{
				vertex = cell.vsa(node);
				ContourOps.lln(metrics.aenk(vertex), point);
				ContourOps.lll(0, point, points.owe(node), points);
				values.ReadEntry(vertex, entries[(long)node]);
				boundaryId = search.__nc78401f00f1a016cbdad2096(vertex);
				// uint.MaxValue means the lookup found no id, so the search starts from
				// boundaryIds[0]; for nodes 1 and 2 that slot already holds the first base node's
				// id. Whatever id TrySearchBoundary leaves is stored either way.
				if (boundaryId == uint.MaxValue)
				{
					boundaryId = boundaryIds[0];
					search.TrySearchBoundary(point, ref boundaryId);
				}

				boundaryIds[(long)node] = boundaryId;
			}
		}

		// The added node's boundary search is seeded with the last base node's id, the value
		// boundaryId keeps after the loop.
		boundaryIds[(long)newNode] = boundaryId;
		uint next;
		do
		{
			// Each attempt places the added node afresh from the unchanged base columns, so
			// whatever a failed attempt leaves in column 3 is overwritten.
			success = TryRelax(points, entries, boundaryIds, search, step, evaluator, weight, ref quality);
			step = step * 0.5;
			if (success == true)
			{
				break;
			}

			next = attempt + 1;
			attempt = next;
		}
		while (next < maxAttempts);
		if (success == true)
		{
			// quality is the volume TryRelax reports for its best snapshot; a value at or below
			// 1e-12 leaves energy at 0.
			if (quality > 1e-12)
			{
				ContourOps.lll(points.owe(newNode), points, result.owe(0), result);
				resultEntries[0] = entries[(long)newNode];
				energy = -template.abxi(points);
			}
		}

		return energy;
	}

	/// <summary>
	/// Puts the added node at a height along the base normal, then runs up to ten passes that move
	/// it until its distance to each base node, as TryEvaluateDistance measures it, nears 1. Each
	/// pass scores the shape with cgr.ador from aawh of the ratios, the volume and blend. It keeps
	/// a snapshot whenever the score holds, and stops when a step fails, the volume collapses, the
	/// score drops or the deviations settle. The ref argument receives the volume of the kept
	/// snapshot.
	/// </summary>
	private bool TryRelax(Matrix points, apo[] entries, uint[] boundaryIds, BoundarySearch search, double step, CellEvaluator evaluator, double weight, ref double energy)
	{
		bool ok;
		uint newNode;
		double correction;
		double[] target;
		uint node;
		apo newEntry, entry;
		double length;
		uint baseNode;
		double ratio;
		uint index;
		uint restoreIndex;
		apo[] savedEntries;
		double baseSize, currentQuality, bestQuality;
		uint iteration;
		double maxDeviation, volume;
		double blend = weight;
		double[] center, basePoint, shift;
		double distance;
		uint boundaryBefore, boundaryRef, boundaryAfter;
		Matrix savedPoints = new Matrix(0.0, Convert.ToUInt32(ShapeOptimizer.MeshSizes.Dimension), Convert.ToUInt32(ShapeOptimizer.MeshSizes.NBR_NODES));
		savedEntries = new apo[4];
		aym.tbd(savedEntries, new apo(0.0));
		entry = new apo(0.0);
		newEntry = new apo(0.0);
		double[] ratios = new double[3];
		center = new double[3];
		double[] offset = new double[3];
		double[] edge;
		double bestRatio, initialQuality, inverse;
		double[] normal = new double[3];
		edge = new double[3];
		basePoint = new double[3];
		target = new double[3];
		shift = new double[3];
		length = 0.0;
		baseSize = 0.0;
		bestRatio = 0.0;
		// initialQuality 1 and bestQuality 0 make the final check fail unless some pass reaches
		// scoring and sets both.
		initialQuality = 1.0;
		currentQuality = 0.0;
		bestQuality = 0.0;
		distance = 0.0;
		newNode = 3;
		uint baseCount = Convert.ToUInt32(ShapeOptimizer.MeshSizes.Dimension);
		uint edgeCount = Convert.ToUInt32(ShapeOptimizer.MeshSizes.Dimension);
		ok = true;
		energy = 0.0;
		baseCell.vsk(points, ref normal);
		baseCell.vsr(points, center);
		// length sums each base entry's pvf times that node's distance to center; baseSize sums
		// the entries' pvd.
		for (baseNode = 0; baseNode < baseCount; baseNode = baseNode + 1)
		{
			entry = entries[(long)baseNode];
			ContourOps.llt(points.owd(baseNode), center, offset);
			double distanceToCenter = ArrayCopier.aawn(offset);
			length = length + entry.pvf() * distanceToCenter;
			baseSize = baseSize + entry.pvd();
		}

		length = length * 1.7320508075688772;
		// blend, the weight argument, mixes the two estimates linearly: blend 0 keeps baseSize and
		// blend 1 uses length. For example, baseSize 3, length 6 and blend 0.5 give 4.5, which is
		// then multiplied by abxl()/3 and by step, so each retry in Optimize halves the height.
		double height = (baseSize + blend * (length - baseSize)) * (CellTemplate.abxl() * (1.0 / 3.0) * step);
		ContourOps.lln(center, target);
		ContourOps.lma(height, 0u, normal, 0u, target);
		ContourOps.lll(0, target, points.owe(newNode), points);
		boundaryBefore = boundaryIds[(long)newNode];
		boundaryRef = Convert.ToUInt32(boundaryBefore);
		// The apex boundary id goes in by ref and is stored back whatever the outcome; the apex
		// entry is replaced only when the intersection is found.
		ok = search.TryFindIntersection(target, ref boundaryRef, newEntry);
		boundaryBefore = boundaryRef;
		boundaryIds[(long)newNode] = boundaryBefore;
		if (ok == true)
		{
			entries[(long)newNode] = newEntry;
		}

		for (iteration = 0; iteration < 10 & ok == true; iteration = iteration + 1)
		{
			// shift gathers the moves proposed by all three edges during this pass and is applied
			// once, after scoring.
			BufferPool.adik(shift, 0);
			maxDeviation = 0;
			for (node = 0; node < edgeCount & ok == true; node = node + 1)
			{
				ContourOps.lln(points.owd(node), basePoint);
				ContourOps.lln(points.owd(newNode), target);
				ContourOps.llt(target, basePoint, edge);
				entry = entries[(long)node];
				newEntry = entries[(long)newNode];
				ok = search.TryEvaluateDistance(basePoint, boundaryIds[(long)node], entry, target, boundaryIds[(long)newNode], newEntry, ref distance);
				if (ok == false)
				{
					break;
				}

				// ratios holds min(distance, 1/distance), so distances 2 and 0.5 both score 0.5
				// and a distance of 1 scores 1; maxDeviation keeps the largest |1/distance - 1|.
				inverse = 1 / distance;
				ratios[(long)node] = distance > 1.0 ? inverse : distance;
				correction = inverse - 1.0;
				if (System.Math.Abs(correction) > maxDeviation)
				{
					maxDeviation = System.Math.Abs(correction);
				}

				// The move is 1/sqrt(distance) - 1, clamped to [-0.5, 1] and halved, applied along
				// edge. Distance 4 gives -0.5, then -0.25, pulling the apex back a quarter edge;
				// distance 0.25 gives 1, then 0.5, pushing it out half an edge.
				correction = System.Math.Sqrt(1.0 + correction) - 1.0;
				correction = System.Math.Min(correction, 1.0);
				correction = System.Math.Max(correction, -0.5);
				correction = correction * 0.5;
				ContourOps.lma(correction, 0u, edge, 0u, shift);
			}

			if (ok == false)
			{
				break;
			}

			ratio = ArrayCopier.aawh(ratios);
			// A negated evaluator value below 1e-12 ends the passes as a failure before any score
			// is taken.
			volume = -evaluator.Evaluate(points, entries, template);
			if (volume < 1e-12)
			{
				ok = false;
				break;
			}

			// The first pass, or any pass whose ratio is below 0.7071067811865476 and above
			// bestRatio, resets the baseline so the initial, current and best scores match;
			// otherwise the new score must at least equal the best kept so far.
			if (iteration == 0 || ratio < 0.7071067811865476 && ratio > bestRatio)
			{
				bestRatio = ratio;
				double firstQuality = cgr.ador(ratio, volume, blend);
				initialQuality = firstQuality;
				currentQuality = firstQuality;
				bestQuality = firstQuality;
			}
			else
			{
				currentQuality = cgr.ador(ratio, volume, blend);
			}

			// A score drop ends the loop. A score that holds saves points and entries, which the
			// final restore returns to.
			ok = currentQuality >= bestQuality;
			if (ok == true)
			{
				bestQuality = currentQuality;
				savedPoints.owa(points);
				for (index = 0; (long)(ulong)index < entries.Length; index = index + 1)
				{
					savedEntries[(long)index] = new apo((double)entries[(long)index]);
				}

				energy = volume;
			}

			if (ok == true)
			{
				// target still holds the apex coordinates copied during the last edge pass; llc
				// combines it with shift before it is written back and intersected again.
				if (maxDeviation > 1e-12)
				{
					ContourOps.llc(shift, target);
					ContourOps.lll(0, target, points.owe(newNode), points);
					boundaryAfter = boundaryIds[(long)newNode];
					boundaryRef = Convert.ToUInt32(boundaryAfter);
					ok = search.TryFindIntersection(target, ref boundaryRef, newEntry);
					boundaryAfter = boundaryRef;
					boundaryIds[(long)newNode] = boundaryAfter;
					if (ok == true)
					{
						entries[(long)newNode] = newEntry;
					}
				}
			}

			// Stops once every edge's deviation is at most 0.02; for example, distance 1.01 gives
			// about 0.0099.
			ok = ok && maxDeviation > 0.02;
		}

		// This replaces any earlier failure flag, so a run that scored once and later failed still
		// restores its best snapshot and returns true.
		ok = bestQuality >= initialQuality;
		if (ok == true)
		{
			points.owa(savedPoints);
			for (restoreIndex = 0; (long)(ulong)restoreIndex < savedEntries.Length; restoreIndex = restoreIndex + 1)
			{
				entries[(long)restoreIndex] = new apo((double)savedEntries[(long)restoreIndex]);
			}
		}

		return ok;
	}
}

internal static class MeshTraversal
{
	/// <summary>
	/// first must not exceed last, since the loop ends only when the two are equal.
	/// </summary>
	public static void Traverse(int first, int last, System.Collections.Generic.List<Edge4> edges, MomentMath.xc visitor)
	{
		for (; first != last; first++)
		{
			CollectionUtils.jgb(0, (uint)edges[first].wme().Length, edges[first].wme(), visitor);
		}
	}

	/// <summary>
	/// Row r reads count entries from its start; for example, offset 0, stride 4 and count 3 visit
	/// indices 0-2, 4-6, 8-10 and so on, so entries past count in each row are never read.
	/// </summary>
	public static void Traverse(DenseMatrix matrix, VisitTracker2 tracker, CellTemplate template)
	{
		uint offset;
		uint index;
		uint row;
		uint rowCount = matrix.hpj();
		uint stride = matrix.hpk();
		offset = matrix.GetOffset();
		row = 0;
		while (row < rowCount)
		{
			uint count = CellTemplate.abxp(offset);
			for (index = offset; index < offset + count; index = index + 1)
			{
				uint value = matrix.GetAt(index);
				tracker.Visit(value);
			}

			row = row + 1;
			offset = offset + stride;
		}
	}

	public static void Traverse(DenseMatrix matrix, MomentMath.IndexVisitor visitor, CellKey cell)
	{
		uint offset;
		uint index;
		uint row;
		uint rowCount = matrix.hpj();
		uint stride = matrix.hpk();
		offset = matrix.GetOffset();
		if (matrix.IsEmpty() == false)
		{
			uint size = matrix.hpi();
			cell.__n0719dec3745e463971945481();
		}

		row = 0;
		while (row < rowCount)
		{
			uint count = cell.vrx(offset);
			for (index = offset; index < offset + count; index = index + 1)
			{
				uint value = matrix.GetAt(index);
				visitor.jmj(value);
			}

			row = row + 1;
			offset = offset + stride;
		}
	}

	public static void Traverse(DenseMatrix matrix, MomentMath.IndexVisitor visitor, Edge4 edge)
	{
		uint offset;
		uint index;
		uint row;
		uint rowCount = matrix.hpj();
		uint stride = matrix.hpk();
		offset = matrix.GetOffset();
		if (matrix.IsEmpty() == false)
		{
			uint size = matrix.hpi();
			edge.__n0719dec3745e463971945481();
		}

		row = 0;
		while (row < rowCount)
		{
			uint count = edge.NodeCountOf(offset);
			for (index = offset; index < offset + count; index = index + 1)
			{
				uint value = matrix.GetAt(index);
				visitor.jmj(value);
			}

			row = row + 1;
			offset = offset + stride;
		}
	}

	public static void Traverse(DenseMatrix matrix, IndexedSequence output, CellTemplate template)
	{
		uint offset;
		uint index;
		uint row;
		uint rowCount = matrix.hpj();
		uint stride = matrix.hpk();
		offset = matrix.GetOffset();
		row = 0;
		while (row < rowCount)
		{
			uint count = CellTemplate.abxp(offset);
			for (index = offset; index < offset + count; index = index + 1)
			{
				uint value = matrix[index];
				output.Append(value);
			}

			row = row + 1;
			offset = offset + stride;
		}
	}

	public static void Traverse(DenseMatrix matrix, System.Collections.Generic.HashSet<uint> values, CellKey cell)
	{
		uint offset;
		uint index;
		uint row;
		uint rowCount = matrix.hpj();
		uint stride = matrix.hpk();
		offset = matrix.GetOffset();
		row = 0;
		while (row < rowCount)
		{
			uint count = cell.vrx(offset);
			for (index = offset; index < offset + count; index = index + 1)
			{
				uint value = matrix.GetAt(index);
				values.Add(value);
			}

			row = row + 1;
			offset = offset + stride;
		}
	}

	/// <summary>
	/// Skips ids equal to uint.MaxValue, finds each other cell's first entry with hpf and hands
	/// that cell's nodes to bdz.uvj. position is threaded through so the returned value can seed
	/// the next call.
	/// </summary>
	public static uint Traverse(DenseMatrix matrix, IndexedSequence cells, uint position, IndexedSequence output)
	{
		for (uint index = cells.GetStartIndex(); index != cells.GetEndIndex(); index = index + 1)
		{
			if (cells.GetAt(index) != uint.MaxValue)
			{
				uint start = matrix.hpf(cells.GetAt(index));
				uint count = CellTemplate.abxp(start);
				position = bdz.uvj(start, start + count, matrix, position, output);
			}
		}

		return position;
	}

	public static uint Traverse(DenseMatrix matrix, IndexedSequence cells, uint position, cgg output, Edge4 edge)
	{
		for (uint index = cells.GetStartIndex(); index != cells.GetEndIndex(); index = index + 1)
		{
			if (cells.GetAt(index) != uint.MaxValue)
			{
				uint start = matrix.hpf(cells.GetAt(index));
				uint count = edge.NodeCountOf(start);
				position = bdz.uvj(start, start + count, matrix, position, output);
			}
		}

		return position;
	}

	public static uint Traverse(DenseMatrix matrix, IndexedSequence cells, uint position, cgg output, CellKey cell)
	{
		for (uint index = cells.GetStartIndex(); index != cells.GetEndIndex(); index = index + 1)
		{
			if (cells.GetAt(index) != uint.MaxValue)
			{
				uint start = matrix.hpf(cells.GetAt(index));
				uint count = cell.vrx(start);
				position = bdz.uvj(start, start + count, matrix, position, output);
			}
		}

		return position;
	}

	/// <summary>
	/// position rises by one for each node visited, so it ends at the input value plus the total
	/// node count.
	/// </summary>
	public static uint Traverse(DenseMatrix matrix, IndexedSequence cells, uint position, MomentMath.xc visitor)
	{
		for (uint index = cells.GetStartIndex(); index != cells.GetEndIndex(); index = index + 1)
		{
			if (cells.GetAt(index) != uint.MaxValue)
			{
				uint start = matrix.hpf(cells.GetAt(index));
				for (uint count = CellTemplate.abxp(start), node = start; node < start + count; node = node + 1)
				{
					visitor.jmm(matrix.GetAt(node));
					position = position + 1;
				}
			}
		}

		return position;
	}

	/// <summary>
	/// abxa picks a slot for cellId in each row, and only slots below NBR_BOUNDARIES reach abxx.
	/// boundaries is passed by value, so a sequence that abxx returns in its place stays local to
	/// this method.
	/// </summary>
	public static void UpdateBoundaries(DenseMatrix matrix, IndexedSequence boundaries, uint cellId)
	{
		uint offset;
		uint row;
		uint slot;
		uint rowCount = matrix.hpj();
		uint stride = matrix.hpk();
		offset = matrix.GetOffset();
		uint boundaryCount = Convert.ToUInt32(CellTemplate.TemplateLimits.NBR_BOUNDARIES);
		row = 0;
		while (row < rowCount)
		{
			slot = CellTemplate.abxa(cellId, offset, matrix);
			if (slot < boundaryCount)
			{
				boundaries = CellTemplate.abxx(slot, offset, matrix, boundaries);
			}

			row = row + 1;
			offset = offset + stride;
		}
	}

	/// <summary>
	/// Same per-cell update over a list of cells; boundaries is by ref here, so the caller sees any
	/// sequence abxx returns.
	/// </summary>
	public static void UpdateBoundaries(DenseMatrix matrix, IndexedSequence cells, uint unused, ref IndexedSequence boundaries, uint cellId)
	{
		uint boundaryCount = Convert.ToUInt32(CellTemplate.TemplateLimits.NBR_BOUNDARIES);
		for (uint index = cells.GetStartIndex(); index != cells.GetEndIndex(); index = index + 1)
		{
			if (cells.GetAt(index) != uint.MaxValue)
			{
				uint start = matrix.hpf(cells.GetAt(index));
				uint slot = CellTemplate.abxa(cellId, start, matrix);
				if (slot < boundaryCount)
				{
					boundaries = CellTemplate.abxx(slot, start, matrix, boundaries);
				}
			}
		}
	}

	/// <summary>
	/// count comes from the original start before start advances. The method adds dimension
	/// coordinates for each of count nodes, then scales the sum by 1/count.
	/// </summary>
	public static void ComputeAverage(Context2 context, uint start, uint[] nodes, double[] average)
	{
		uint dimension = context.aeno();
		uint count = CellTemplate.abxp(start);
		uint offset = 0;
		ArrayCopier.aavi(0, average);
		uint index = 0;
		while (index < count)
		{
			ContourOps.llz(context.aenl(nodes[(long)start]), context, offset, average, dimension);
			index = index + 1;
			start = start + 1;
		}

		ArrayCopier.aavk(1.0 / count, average);
	}

	/// <summary>
	/// Averages the template's full node array, starting at index 0.
	/// </summary>
	public static void ComputeAverage(Context2 context, CellTemplate template, double[] average)
	{
		ComputeAverage(context, 0, template.wme(), average);
	}

	/// <summary>
	/// Queries tree.iha with a box spanning center minus radius to center plus radius on each axis,
	/// passing limit and result through.
	/// </summary>
	public static void ApplyPerturbation(rt tree, double[] center, double radius, uint limit, IndexedSequence result)
	{
		double[] lower = BufferPool.adim(0, center);
		double[] upper = BufferPool.adim(0, center);
		ArrayCopier.aava(-radius, lower);
		ArrayCopier.aava(radius, upper);
		tree.iha(lower, upper, limit, result);
	}

	/// <summary>
	/// offset advances on every row, rejected ones included, so it stays aligned with row; an empty
	/// matrix sums to 0.
	/// </summary>
	public static double SumEnergy(Context2 context, DenseMatrix matrix, qg.qh filter)
	{
		uint row;
		double sum;
		uint offset;
		uint rowCount = matrix.hpj();
		uint stride = matrix.hpk();
		offset = matrix.GetOffset();
		sum = 0.0;
		row = 0;
		while (row < rowCount)
		{
			if (filter.hyi(row))
			{
				sum = sum + CellTemplate.abxi(context, offset, matrix);
			}

			row = row + 1;
			offset = offset + stride;
		}

		return sum;
	}

	/// <summary>
	/// The sentinels let the first node set both bounds; an empty range leaves minimum above
	/// maximum.
	/// </summary>
	public static void ResetBounds(Context2 context, uint first, uint last, IndexedSequence nodes, double[] minimum, double[] maximum)
	{
		BufferPool.adik(minimum, double.MaxValue);
		BufferPool.adik(maximum, double.MinValue);
		ExtendBounds(context, first, last, nodes, minimum, maximum);
	}

	public static void ExtendBounds(Context2 context, uint first, uint last, IndexedSequence nodes, double[] minimum, double[] maximum)
	{
		uint dimension = context.aeno();
		for (; first != last; first++)
		{
			ExtendBounds(context.aenl(nodes.GetAt(first)), context, minimum, maximum, dimension);
		}
	}

	/// <summary>
	/// Reads dimension consecutive values from start, one per axis.
	/// </summary>
	public static void ExtendBounds(uint start, Context2 context, double[] minimum, double[] maximum, uint dimension)
	{
		uint axis = 0;
		while (axis < dimension)
		{
			double bound = minimum[(long)axis];
			if (context.zvd(start) < bound)
			{
				minimum[(long)axis] = context.zvd(start);
			}

			bound = maximum[(long)axis];
			if (context.zvd(start) > bound)
			{
				maximum[(long)axis] = context.zvd(start);
			}

			axis = axis + 1;
			start = start + 1;
		}
	}

	/// <summary>
	/// Grows the matrix to its current rows plus one row per key, then appends each key's array. It
	/// returns -1 without appending if hpo fails. HashSet enumeration order is unspecified, so the
	/// new rows do not follow insertion order.
	/// </summary>
	public static int ReserveSlots(System.Collections.Generic.HashSet<CellKey> cells, DenseMatrix matrix)
	{
		uint count = (uint)cells.Count;
		uint width = Convert.ToUInt32(CellKey.CellLimits.NBR_BOUNDARIES);
		if (matrix.hpo(width, matrix.hpj() + count, 1) == false)
		{
			return -1;
		}

		System.Collections.Generic.HashSet<CellKey>.Enumerator cursor = cells.GetEnumerator();
		while (cursor.MoveNext() == true)
		{
			matrix.hpn(cursor.Current.wme(), 1);
		}

		return (int)count;
	}

	public static int ReserveSlots(System.Collections.Generic.HashSet<Edge4> edges, DenseMatrix matrix)
	{
		uint count = (uint)edges.Count;
		uint width = Convert.ToUInt32(MeshConnectivityAnalyzer.CellTopology.NBR_NODES);
		if (matrix.hpo(width, matrix.hpj() + count, 1) == false)
		{
			return -1;
		}

		System.Collections.Generic.HashSet<Edge4>.Enumerator cursor = edges.GetEnumerator();
		while (cursor.MoveNext() == true)
		{
			matrix.hpn(cursor.Current.wme(), 1);
		}

		return (int)count;
	}

	/// <summary>
	/// An empty matrix returns 0, not the incoming count. Otherwise it returns the incoming count
	/// plus the row count, because count rises on each row even when the new key is already in the
	/// set.
	/// </summary>
	public static uint CollectSubsets(DenseMatrix matrix, uint count, System.Collections.Generic.HashSet<CellKey> subsets, CellKey pattern)
	{
		uint offset;
		uint row;
		CellKey subset;
		uint rowCount = matrix.hpj();
		uint stride = matrix.hpk();
		offset = matrix.GetOffset();
		if (matrix.IsEmpty() == true)
		{
			return 0;
		}

		row = 0;
		while (row < rowCount)
		{
			subset = new CellKey();
			ContourOps.llb(offset, matrix, 0, subset.wme(), Convert.ToUInt32(CellKey.CellLimits.NBR_BOUNDARIES));
			subsets.Add(subset);
			count = count + 1;
			row = row + 1;
			offset = offset + stride;
		}

		return count;
	}
}


/// <summary>
/// A data record whose owner reference also serves as BindableBase's root node.
/// </summary>
internal sealed class SampleRecord : BindableBase
{
	OwnerRef owner;
	public ushort Code;
	public uint Index;
	public uint Count;
	public string Name;
	public bzd Data;

	public SampleRecord() : base()
	{
	}

	[System.Runtime.CompilerServices.SpecialName]
	public OwnerRef GetOwner()
	{
		return owner;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetOwner(OwnerRef value)
	{
		owner = value;
	}

	OwnerRef BindableBase.GetRootNode() { return GetOwner(); }
	void BindableBase.SetRootNode(OwnerRef value) { SetOwner(value); }
}

/// <summary>
/// A chained hash table held in one flat sequence. Bucket b is the pair at 2b (value) and 2b+1
/// (forward offset to the next pair, or EmptySlot). Collisions are appended as new pairs at the end
/// and linked from the chain's tail.
/// </summary>
internal sealed class SlotTable
{
	uint capacity;
	uint mask;
	uint count;
	public IndexedSequence Slots = new IndexedSequence();

	public SlotTable(uint initialSize = 16)
	{
		Initialize(initialSize);
	}

	public static uint EmptySlot()
	{
		return uint.MaxValue;
	}

	public uint GetCapacity()
	{
		return capacity;
	}

	public bool Initialize(uint size)
	{
		// Buckets default to twice size: 16 asks for 32.
		return Initialize(size, 2 * size);
	}

	public bool Initialize(uint size, uint tableSize)
	{
		Slots.Clear();
		capacity = count = mask = 0;
		if (tableSize == 0)
		{
			tableSize = 1;
		}

		tableSize = MomentMath.jlt(tableSize);
		bool reserved;
		{
			uint required = System.Math.Max(tableSize, size);
			{
				// Room for max(tableSize, size) pairs is reserved. If that fails, capacity, mask
				// and count stay 0 and Slots is left empty.
				uint reserve = 2 * required;
				reserved = Slots.EnsureCapacity(reserve, 1);
				if (reserved == true)
				{
					capacity = tableSize;
					// hash & mask picks the bucket; tableSize 32 gives mask 31, which keeps the
					// low five bits.
					mask = tableSize - 1;
					Slots.ResizeFill(2 * tableSize, EmptySlot());
				}

				return reserved;
			}
		}
	}

	public void Clear()
	{
		count = 0;
		Slots.Clear();
		Slots.ResizeFill(2 * capacity, EmptySlot());
	}

	public bool Insert(ulong hash, uint value)
	{
		uint currentMask = mask;
		// For example, hash 37 with mask 31 gives bucket 5, whose pair starts at slot 10.
		uint slot = 2 * (uint)(hash & currentMask);
		uint position = Slots.GetStartIndex() + slot;
		bool inserted = true;
		if (Slots.GetAt(position) == EmptySlot())
		{
			Slots.SetAt(position, value);
		}
		else
		{
			// An occupied bucket head gets a new pair at the end, linked to the chain's tail.
			// count rises on every successful insert, repeated values included.
			inserted = Slots.Append(value, EmptySlot());
			if (inserted == true)
			{
				Relocate(Slots.GetStartIndex() + slot, Slots, Slots.GetEndIndex() - 2);
			}
		}

		if (inserted == true)
		{
			count = count + 1;
		}

		return inserted;
	}

	public System.Tuple<SlotTable.SlotCursor, SlotTable.SlotCursor> FindRange(uint hash)
	{
		// The range runs from the bucket head to the end, or is empty when both halves of the head
		// are EmptySlot. It can also yield values whose hashes differ outside the mask bits.
		uint position = Slots.GetStartIndex() + 2 * (hash & mask);
		if (Slots.GetAt(position) == EmptySlot() && Slots.GetAt(position + 1) == EmptySlot())
		{
			position = Slots.GetEndIndex();
		}

		return new System.Tuple<SlotTable.SlotCursor, SlotTable.SlotCursor>(new SlotTable.SlotCursor(position, Slots), new SlotTable.SlotCursor(Slots.GetEndIndex(), Slots));
	}

	/// <summary>
	/// Follows the offsets from the head to the chain's tail, then stores target minus the tail
	/// position as its link; for example, a tail at 10 and a new pair at 70 store 60.
	/// </summary>
	public void Relocate(uint position, IndexedSequence sequence, uint target)
	{
		uint step;
		for (step = sequence.GetAt(position + 1); step != EmptySlot(); step = sequence.GetAt(position + 1))
		{
			position = position + sequence.GetAt(position + 1);
		}

		sequence.SetAt(position + 1, target - position);
		sequence.GetAt(position + 1);
	}

	internal sealed class SlotCursor
	{
		uint position;
		IndexedSequence sequence;

		public SlotCursor(uint start, IndexedSequence source)
		{
			position = start;
			sequence = source;
		}

		public SlotCursor(SlotTable.SlotCursor other)
		{
			position = other.GetPosition();
			sequence = other.sequence;
		}

		public uint Advance()
		{
			uint step;
			step = sequence.GetAt(position + 1);
			// A link of EmptySlot ends the chain, so the cursor jumps to the sequence end and
			// compares equal to FindRange's end cursor.
			position = step != SlotTable.EmptySlot() ? position + step : sequence.GetEndIndex();
			return position;
		}

		/// <summary>
		/// Works on a copy, so this cursor does not move.
		/// </summary>
		public SlotTable.SlotCursor AdvanceBy(uint steps)
		{
			SlotTable.SlotCursor cursor = new SlotTable.SlotCursor(this);
			while (steps-- != 0)
			{
				cursor.Advance();
			}

			return cursor;
		}

		public uint GetPosition()
		{
			return position;
		}
	}
}

internal sealed class ComplexDivider
{
	public ComplexDivider()
	{
	}

	/// <summary>
	/// Divides a + bi by c + di, dividing by whichever of c and d is larger in magnitude. For
	/// (1+2i)/(3+4i): ratio 0.75, denominator 4 + 3*0.75 = 6.25, real (2+0.75)/6.25 = 0.44,
	/// imaginary (-1+1.5)/6.25 = 0.08.
	/// </summary>
	public void Divide(double realA, double imagA, double realB, double imagB, ref double real, ref double imag)
	{
		double ratio = 0;
		double denominator = 0;
		if (System.Math.Abs(imagB) < System.Math.Abs(realB))
		{
			ratio = imagB / realB;
			denominator = realB + imagB * ratio;
			real = (realA + imagA * ratio) / denominator;
			imag = (imagA - realA * ratio) / denominator;
		}
		else
		{
			ratio = realB / imagB;
			denominator = imagB + realB * ratio;
			real = (imagA + realA * ratio) / denominator;
			imag = (-realA + imagA * ratio) / denominator;
		}
	}
}

internal sealed class SeriesSolver
{
	SettingsStore settings;

	public SeriesSolver(SettingsStore store)
	{
		settings = store;
	}

	public SeriesSolver()
	{
		SettingsStore store = new SettingsStore();
		settings = store;
	}

	/// <summary>
	/// Divides value by divisor again and again, passing each result through settings.fsc. It stops
	/// once dividing and multiplying back, or summing the quotient divisor times, no longer gives
	/// value exactly. iterations ends at 1 minus the number of passes.
	/// </summary>
	public void Iterate(ref int iterations, double start, int divisor)
	{
		double value;
		int index = 0;
		value = 0.0;
		double zero;
		double quotient = 0;
		double quotientSum, productSum, inverse;
		double product = 0;
		double restoredQuotient = 0;
		double restoredProduct = 0;
		quotientSum = 0.0;
		productSum = 0.0;
		inverse = 0.0;
		zero = 0.0;
		value = start;
		inverse = 1.0 / divisor;
		zero = 0.0;
		iterations = 1;
		quotient = settings.fsc(value * inverse, zero);
		restoredQuotient = value;
		restoredProduct = value;
		quotientSum = value;
		productSum = value;
		while (true)
		{
			// On entry all four checks hold by setup, so at least one pass always runs.
			if (restoredQuotient != value || restoredProduct != value || quotientSum != value || productSum != value)
			{
				break;
			}

			iterations = iterations - 1;
			value = quotient;
			quotient = settings.fsc(value / divisor, zero);
			restoredQuotient = settings.fsc(quotient * divisor, zero);
			quotientSum = zero;
			index = 1;
			for (; index <= divisor; index++)
			{
				quotientSum = quotientSum + quotient;
			}

			product = settings.fsc(value * inverse, zero);
			restoredProduct = settings.fsc(product / inverse, zero);
			productSum = zero;
			index = 1;
			for (; index <= divisor; index++)
			{
				productSum = productSum + product;
			}
		}
	}
}

internal sealed class BoundResultRecord : BindableBase
{
	OwnerRef owner;

	public BoundResultRecord() : base()
	{
	}

	[System.Runtime.CompilerServices.SpecialName]
	public OwnerRef GetOwner()
	{
		return owner;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetOwner(OwnerRef value)
	{
		owner = value;
	}

	OwnerRef BindableBase.GetRootNode() { return GetOwner(); }
	void BindableBase.SetRootNode(OwnerRef value) { SetOwner(value); }
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
internal sealed class NodeData
{
	public uint Index;
	public uint Count;
	public uint Offset;
	public uint Extent;
	public string Name;
	public double Minimum;
	public double Maximum;
	public uint Version;
	/// <summary>
	/// Details is created with each instance, so it is never null after construction.
	/// </summary>
	public EntryRecord Details = new EntryRecord();
	public BlockInfo Source;
	public double Value;

	public NodeData()
	{
	}
}

internal sealed class ByteBlob
{
	public ByteBlob(int length, byte[] data)
	{
	}

	/// <summary>
	/// Reads an int length with hsr, then passes it to hsx to read the byte array.
	/// </summary>
	public static ByteBlob ReadFrom(Reader reader)
	{
		ByteReader bytes = reader.__na67338dfc74f6f6cb8ebfb4f();
		int length = bytes.hsr();
		byte[] data = bytes.hsx(length);
		return new ByteBlob(length, data);
	}
}

/// <summary>
/// Holds two Vec3Store points with a weight and tolerance, plus a handler reachable through
/// GetHandler and SetHandler.
/// </summary>
internal sealed class PenaltyRecord : IHandlerSlot
{
	Annotation handler;
	public Vec3Store Start;
	public double Weight;
	public double Tolerance;
	public Vec3Store End;

	public PenaltyRecord() : base()
	{
	}

	[System.Runtime.CompilerServices.SpecialName]
	public Annotation GetHandler()
	{
		return handler;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetHandler(Annotation value)
	{
		handler = value;
	}
}
