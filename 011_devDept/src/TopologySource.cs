using System;

/// <summary>
/// Hash of the sides (edges of a triangle, faces of a tetrahedron) of the rows of an element grid,
/// keyed by the side's nodes whatever their order, so that a side two elements share lands in one
/// group. A side is coded row * sides + side; PathSearch.ReduceConnections walks the groups and
/// pairs the codes whose nodes match.
/// </summary>
internal sealed class TopologySource
{
	public LinkedSlotTable Table;

	private PixelGrid elements;

	private readonly ElementBase element;

	private readonly uint[] reference;

	private readonly uint[] nodes;

	private readonly uint[] sorted;

	public TopologySource(PixelGrid elements, ElementBase element, ElementBase side, uint capacity)
	{
		this.elements = elements;
		this.element = element;
		Table = new LinkedSlotTable(capacity);
		// The side element only gives the number of nodes on a side (2 for an edge, 3 for a face).
		reference = new uint[side.GetVertexCount()];
		nodes = new uint[side.GetVertexCount()];
		sorted = new uint[side.GetVertexCount()];
	}

	/// <summary>
	/// Takes the element grid the codes refer to and empties the table, sized for capacity sides.
	/// Returns false if the storage cannot be had.
	/// </summary>
	public bool Load(PixelGrid grid, uint capacity)
	{
		elements = grid;
		return Table.Initialize(capacity);
	}

	/// <summary>
	/// Adds the sides from firstSide on of the first count rows.
	/// </summary>
	public void Prepare(uint count, uint firstSide)
	{
		uint sides = element.GetSideTotal();
		for (uint row = 0u; row < count; row++)
		{
			for (uint side = firstSide; side < sides; side++)
			{
				Select(row * sides + side);
			}
		}
	}

	public void ClearSelection()
	{
		Table.Clear();
	}

	/// <summary>
	/// Adds one side by its code.
	/// </summary>
	public void Select(uint code)
	{
		ReadSide(code, nodes);
		Table.Insert(HashKey(nodes), code);
	}

	public uint GroupCount()
	{
		return Table.Capacity();
	}

	public Tuple<LinkedSlotTable.SlotCursor, LinkedSlotTable.SlotCursor> GetGroup(uint group)
	{
		return Table.GetSlotCursors(group);
	}

	/// <summary>
	/// A code overwritten with uint.MaxValue has been paired already.
	/// </summary>
	public static bool IsSet(uint code)
	{
		return code != LinkedSlotTable.EmptySlot();
	}

	/// <summary>
	/// Keeps the nodes of the side code as the one the next CompareToReference calls match against.
	/// </summary>
	public void SetReference(uint code)
	{
		ReadSide(code, reference);
	}

	/// <summary>
	/// 1 when the side code has the reference's nodes in the same turning order, -1 when in the
	/// opposite order (two well-oriented neighbours), 0 when its nodes differ.
	/// </summary>
	public int CompareToReference(uint code)
	{
		ReadSide(code, nodes);
		if (nodes.Length == 3)
			return Triangle4.TriangleOrientation.CompareOrientation(reference, nodes);

		if (reference[0] == nodes[0] && reference[1] == nodes[1])
			return 1;
		if (reference[0] == nodes[1] && reference[1] == nodes[0])
			return -1;
		return 0;
	}

	/// <summary>
	/// Splits a side code into its row and its local side.
	/// </summary>
	public void GetVertices(uint code, ref uint row, ref uint side)
	{
		uint sides = element.GetSideTotal();
		row = code / sides;
		side = code % sides;
	}

	private void ReadSide(uint code, uint[] target)
	{
		uint row = 0u;
		uint side = 0u;
		GetVertices(code, ref row, ref side);
		uint offset = elements.RowOffset(row);
		if (element is TetraElement)
			TetraElement.NodeIndicesFromNodeIndices(side, offset, (UIntVector)elements, 0u, target);
		else
			Triangle4.CopyEdgeNodes(side, offset, elements, 0u, target);
	}

	/// <summary>
	/// The same key for the same nodes in any order: the nodes are sorted before they are mixed.
	/// </summary>
	private ulong HashKey(uint[] side)
	{
		Array.Copy(side, sorted, side.Length);
		Array.Sort(sorted);
		ulong key = 0ul;
		for (int i = 0; i < sorted.Length; i++)
		{
			key = key * 0x9E3779B1ul + sorted[i];
		}
		return key ^ (key >> 29);
	}
}
