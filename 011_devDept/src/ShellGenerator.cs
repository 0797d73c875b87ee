/*
 * Scores the candidate shells that ShellTables gives for a small node set and two apex nodes, and
 * keeps the best one. CollectShellElements expands one candidate into rows of four node ids,
 * pairing each face with both apexes, and lists its skin segments. GenerateShell rates each
 * candidate by how many of its segments the edge filter already holds, by a segment metric and by
 * minimum element quality. Each output is split in halves: the second half holds the current
 * candidate and the first half keeps the best so far.
 */
using System.Collections;

internal sealed partial class ShellGenerator
{
	/// <summary>
	/// SOLID_NODES is the number of node ids per output row; MAX_SHELL is the largest input node
	/// count that GenerateShell accepts.
	/// </summary>
	public enum ShellLimits
	{
		SOLID_NODES = 4,
		MAX_SHELL = 6
	}

	public ShellGenerator()
	{
	}

	public uint GetMaxShellCount()
	{
		return (uint)ShellLimits.MAX_SHELL;
	}

	public static uint GetNodeCount(uint nrElems)
	{
		return ShellTables.krx(nrElems);
	}

	public static uint GetEdgeCount(uint nrElems)
	{
		return 2 * ShellTables.kry(nrElems);
	}

	public uint GetFaceCount(uint nrElems)
	{
		return 2 * ShellTables.krz(nrElems);
	}

	public static uint GetSolidCount(uint nrElems)
	{
		return ShellTables.ksa(nrElems);
	}

	public void Generate(uint firstApex, uint secondApex, UIntVector nodes, MetricMode metric, ShellContext context, ref uint mostCompleteShellIndex, PixelGrid shellNodes, PixelGrid snEls, IDoubleVector qualities, ref double cmax)
	{
		BitArray seeds = new BitArray(32);
		EdgeFilter filter = new EdgeFilter();
		GenerateShell(firstApex, secondApex, nodes, metric, context, seeds, filter, ref mostCompleteShellIndex, shellNodes, snEls, qualities, ref cmax);
	}

	/// <summary>
	/// On entry cmax is the threshold that every element quality of a shell must exceed. On exit it
	/// is the best score, or 0 if no shell qualified; in that case mostCompleteShellIndex stays
	/// uint.MaxValue and the outputs end with zero rows.
	/// </summary>
	public void GenerateShell(uint firstApex, uint secondApex, UIntVector nodes, MetricMode metric, SolverBase2 solver, BitArray iShellSeed, EdgeFilter tecplotCountedShellValidity, ref uint mostCompleteShellIndex, PixelGrid oShellNodes, PixelGrid oSnEls, IDoubleVector qualities, ref double cmax)
	{
		double threshold = cmax;
		cmax = 0.0;
		uint elementCount = nodes.GetLength();
		uint shellCount = GetNodeCount(elementCount);
		uint edgeCount = GetEdgeCount(elementCount);
		uint solidCount = GetSolidCount(elementCount);
		uint shells = 0u;
		uint bars = 0u;
		uint skinSegments = 0u;
		uint bestNodeRows = 0u;
		uint bestSegmentRows = 0u;
		uint bestCounted = 0u;
		PixelGrid shellNodes = new PixelGrid();
		PixelGrid shellSegments = new PixelGrid();
		uint solidNodes = System.Convert.ToUInt32(ShellLimits.SOLID_NODES);
		mostCompleteShellIndex = uint.MaxValue;
		oShellNodes.Clear();
		oSnEls.Clear();
		qualities.__n3375b946e7ca7a186fa9e75c();
		double minQuality;
		// More than MAX_SHELL input nodes returns at once, with cleared outputs and cmax at 0.
		if (elementCount > System.Convert.ToUInt32(ShellLimits.MAX_SHELL))
		{
			return;
		}
		qualities.jil(2 * edgeCount, 0.0);
		oShellNodes.ResizeAndFill(solidNodes, 2 * edgeCount, uint.MaxValue);
		shellNodes.CopyShapeFrom(oShellNodes.CreateSubGrid(0u, edgeCount, solidNodes, edgeCount));
		oSnEls.ResizeAndFill(2u, 2 * solidCount, uint.MaxValue);
		shellSegments.CopyShapeFrom(oSnEls.CreateSubGrid(0u, solidCount, 2u, solidCount));
		uint shellIndex = 0u;
		while (shellIndex < shellCount)
		{
			// A set seed bit skips a shell that was already rejected, and a false result from
			// CollectShellElements skips it as well.
			if (!iShellSeed.Get(System.Convert.ToInt32(shellIndex)) && CollectShellElements(firstApex, secondApex, nodes, shellIndex, ref shells, ref bars, ref skinSegments, shellNodes, shellSegments))
			{
				uint rowCount = 2 * (shells + bars);
				uint rowIndex;
				uint counted = 0u;
				double minMetric = minQuality = 1.0;
				// Segments already in the filter count toward completeness; the rest, when the
				// metric handles segments, can only lower minMetric from its start value of 1.
				for (uint segmentIndex = 0u; segmentIndex < skinSegments; segmentIndex++)
				{
					uint offset = shellSegments.RowOffset(segmentIndex);
					Segment2 segment = new Segment2(shellSegments[offset], shellSegments[offset + 1]);
					if (tecplotCountedShellValidity.ContainsEdge(segment))
					{
						counted++;
					}
					else if (metric.aabd())
					{
						double value = metric.aabf(segment, true);
						minMetric = System.Math.Min(minMetric, value);
					}
				}
				// Quality is checked only for shells with at least as many counted segments as the
				// best so far. bestCounted starts at 0, so the first shell that is collected
				// always reaches this point.
				if (counted >= bestCounted)
				{
					bool flag = true;
					// Stops at the first element that leaves the running minimum at or below the
					// threshold, and that shell is then marked in iShellSeed.
					for (rowIndex = 0u; rowIndex < rowCount && flag; rowIndex++)
					{
						uint offset = shellNodes.RowOffset(rowIndex);
						TetraElement element = new TetraElement(shellNodes[offset], shellNodes[offset + 1], shellNodes[offset + 2], shellNodes[offset + 3]);
						qualities.jhw(edgeCount + rowIndex, metric.aabe(element));
						double quality = metric.aabe(element);
						minQuality = System.Math.Min(minQuality, quality);
						flag = (minQuality > threshold);
					}
					iShellSeed.Set(System.Convert.ToInt32(shellIndex), !flag);
					if (flag)
					{
						double score = metric.aabg(minMetric, minQuality);
						score *= solver.__n3dea37cc1b38aba7defdff16(shellNodes);
						// A shell wins if it beats cmax by more than 1e-12, or if its score is
						// positive and it has more counted segments than the best so far. For
						// example, a score of 0.5 with 3 counted segments replaces a best of 0.8
						// with 2.
						if (score > cmax + 1E-12 || (score > 1E-12 && counted > bestCounted))
						{
							mostCompleteShellIndex = shellIndex;
							cmax = score;
							VectorKernels.CopyStrided(qualities.jhy() + edgeCount, qualities, qualities.jhy(), qualities, System.Convert.ToUInt32(edgeCount));
							VectorKernels.CopyStrided(oShellNodes.GetBaseOffset() + solidNodes * System.Convert.ToUInt32(edgeCount), oShellNodes, oShellNodes.GetBaseOffset(), oShellNodes, solidNodes * System.Convert.ToUInt32(edgeCount));
							VectorKernels.CopyStrided(oSnEls.GetBaseOffset() + 2 * solidCount, oSnEls, oSnEls.GetBaseOffset(), oSnEls, 2 * solidCount);
							bestNodeRows = rowCount;
							bestSegmentRows = skinSegments;
							bestCounted = counted;
						}
					}
				}
			}
			shellIndex++;
		}
		// Trims the outputs to the winning shell's row counts, so nothing is left when no shell
		// was accepted.
		oShellNodes.Resize(solidNodes, bestNodeRows);
		oSnEls.Resize(2u, bestSegmentRows);
		qualities.jil(System.Convert.ToUInt32(bestNodeRows));
	}

	/// <summary>
	/// Fills oShellNodes and oSnSegs for shell elset from the tables that ShellTables.ksb returns,
	/// along with the shell, bar and segment counts. It returns false, leaving both grids cleared,
	/// when ksb rejects the shell.
	/// </summary>
	public bool CollectShellElements(uint firstApex, uint secondApex, UIntVector nodes, uint elset, ref uint shells, ref uint bars, ref uint skinSegments, PixelGrid oShellNodes, PixelGrid oSnSegs)
	{
		uint elementCount = nodes.GetLength();
		uint offset;
		uint index;
		uint j;
		uint node;
		uint baseOffset = nodes.GetBaseOffset();
		int iLocation;
		int iLocation2;
		uint segmentOffset;
		uint rowCount;
		int[] array = new int[256];
		iLocation = 0;
		int[] array2 = new int[256];
		iLocation2 = 0;
		node = 0u;
		uint solidNodes = System.Convert.ToUInt32(ShellLimits.SOLID_NODES);
		oShellNodes.Clear();
		oSnSegs.Clear();
		if (!ShellTables.ksb(elementCount, elset, ref array, ref iLocation, ref array2, ref iLocation2, ref shells, ref bars, ref skinSegments))
		{
			return false;
		}
		rowCount = shells + bars;
		oShellNodes.ResizeAndFill(solidNodes, 2 * rowCount, uint.MaxValue);
		oSnSegs.Resize(2u, skinSegments);
		offset = oShellNodes.GetOffset();
		j = 0u;
		while (j < rowCount)
		{
			index = 0u;
			// Maps the face's local indices through nodes into both rows of its pair, stopping
			// early at a table entry that reads as uint.MaxValue.
			for (; index < System.Convert.ToInt32(ShellTables.acf.ELFE_NBR_NODES); index++)
			{
				node = unchecked((uint)array[iLocation + index]);
				if (node == uint.MaxValue)
				{
					break;
				}
				oShellNodes[offset + index] = nodes.GetValueAt(baseOffset + node);
				oShellNodes[offset + index + solidNodes] = nodes.GetValueAt(baseOffset + node);
			}
			// Swapping positions 0 and 2 reverses the face's winding in exactly one row of the
			// pair. For a three-node face with global ids a, b, c and apexes P, Q, the rows become
			// [a, b, c, P] and [c, b, a, Q].
			bool flag = System.Convert.ToInt32(ShellTables.acf.ELFE_NBR_NODES) == 3 || index == 3;
			oShellNodes[offset + index] = firstApex;
			if (!flag)
			{
				uint first = oShellNodes[offset];
				uint third = oShellNodes[offset + 2];
				oShellNodes[offset] = third;
				oShellNodes[offset + 2] = first;
			}
			offset += solidNodes;
			oShellNodes[offset + index] = secondApex;
			if (flag)
			{
				uint first = oShellNodes[offset];
				uint third = oShellNodes[offset + 2];
				oShellNodes[offset] = third;
				oShellNodes[offset + 2] = first;
			}
			offset += solidNodes;
			j++;
			// Each face takes up a fixed ELFE_NBR_NODES-wide slot in the table, even when it ended
			// early.
			iLocation += System.Convert.ToInt32(ShellTables.acf.ELFE_NBR_NODES);
		}
		segmentOffset = oSnSegs.GetOffset();
		j = 0u;
		// Each skin segment takes two local indices from array2 and stores their global node ids
		// side by side.
		while (j < skinSegments)
		{
			index = 0u;
			while (index < 2)
			{
				node = System.Convert.ToUInt32(array2[iLocation2]);
				iLocation2++;
				oSnSegs[segmentOffset] = nodes.GetValueAt(baseOffset + node);
				segmentOffset++;
				index++;
			}
			j++;
		}
		return true;
	}
}
