/*
 * Points at one of three slots in a TreeNode and moves between slots and across linked nodes.
 * Within a node the slot index rotates through two fixed tables, and across nodes each slot's qcs
 * entry names a node and slot to jump to. Every move has a ref form that writes the result into
 * dest and leaves this cursor unchanged, and an in-place form. The cursor also reads and writes
 * per-slot ShapeElement values in qct and TreeEntry values in qcu, and links slots with Swap and
 * AttachNode.
 */
using System.Diagnostics;

internal struct TreeCursor
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal TreeNode node;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int index;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static readonly int[] nextIndices = new int[3]
	{
		1,
		2,
		0
	};

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static readonly int[] previousIndices = new int[3]
	{
		2,
		0,
		1
	};

	public TreeNode GetNode()
	{
		return node;
	}

	public void SetNode(TreeNode value)
	{
		node = value;
	}

	public override string ToString()
	{
		string value;
		if (!(node == null)) {
			// Only the node's qcq is shown; the slot index is not.
			value = $"Pos({node.qcq:D})";
		}
		else {
			value = "n/a";
		}
		return value;
	}

	public void MoveToChild(ref TreeCursor dest)
	{
		dest.node = node.qcs[index].node;
		dest.index = node.qcs[index].index;
	}

	public void MoveToChild()
	{
		// The index is saved first because the link is read from the current node; node is
		// replaced last so both reads use the same link.
		int num = index;
		index = node.qcs[num].index;
		node = node.qcs[num].node;
	}

	public void MoveToNext(ref TreeCursor dest)
	{
		dest.node = node;
		dest.index = nextIndices[index];
	}

	public void MoveToNext()
	{
		index = nextIndices[index];
	}

	public void MoveToPrevious(ref TreeCursor dest)
	{
		dest.node = node;
		dest.index = previousIndices[index];
	}

	public void MoveToPrevious()
	{
		index = previousIndices[index];
	}

	public void MoveToPreviousThenChild(ref TreeCursor dest)
	{
		dest.node = node;
		dest.index = previousIndices[index];
		int num = dest.index;
		dest.index = dest.node.qcs[num].index;
		dest.node = dest.node.qcs[num].node;
	}

	public void MoveToPreviousThenChild()
	{
		index = previousIndices[index];
		int num = index;
		index = node.qcs[num].index;
		node = node.qcs[num].node;
	}

	/// <summary>
	/// Example: at (A, 0) with A.qcs[0] pointing to (B, 2), this gives (B, 0).
	/// </summary>
	public void MoveToChildThenNext(ref TreeCursor dest)
	{
		dest.node = node.qcs[index].node;
		dest.index = node.qcs[index].index;
		dest.index = nextIndices[dest.index];
	}

	public void MoveToChildThenNext()
	{
		int num = index;
		index = node.qcs[num].index;
		node = node.qcs[num].node;
		index = nextIndices[index];
	}

	public void MoveToChildThenPrevious(ref TreeCursor dest)
	{
		dest.node = node.qcs[index].node;
		dest.index = node.qcs[index].index;
		dest.index = previousIndices[dest.index];
	}

	public void MoveToChildThenPrevious()
	{
		int num = index;
		index = node.qcs[num].index;
		node = node.qcs[num].node;
		index = previousIndices[index];
	}

	public void MoveToNextThenChild(ref TreeCursor dest)
	{
		dest.node = node;
		dest.index = nextIndices[index];
		int num = dest.index;
		dest.index = dest.node.qcs[num].index;
		dest.node = dest.node.qcs[num].node;
	}

	public void MoveToNextThenChild()
	{
		index = nextIndices[index];
		int num = index;
		index = node.qcs[num].index;
		node = node.qcs[num].node;
	}

	/// <summary>
	/// Follows the link, rotates to the next slot, then follows that slot's link.
	/// </summary>
	public void MoveToChildNextChild(ref TreeCursor dest)
	{
		dest.node = node.qcs[index].node;
		dest.index = node.qcs[index].index;
		dest.index = nextIndices[dest.index];
		int num = dest.index;
		dest.index = dest.node.qcs[num].index;
		dest.node = dest.node.qcs[num].node;
	}

	public void MoveToChildNextChild()
	{
		int num = index;
		index = node.qcs[num].index;
		node = node.qcs[num].node;
		index = nextIndices[index];
		num = index;
		index = node.qcs[num].index;
		node = node.qcs[num].node;
	}

	public void MoveToChildPreviousChild(ref TreeCursor dest)
	{
		dest.node = node.qcs[index].node;
		dest.index = node.qcs[index].index;
		dest.index = previousIndices[dest.index];
		int num = dest.index;
		dest.index = dest.node.qcs[num].index;
		dest.node = dest.node.qcs[num].node;
	}

	public void MoveToChildPreviousChild()
	{
		int num = index;
		index = node.qcs[num].index;
		node = node.qcs[num].node;
		index = previousIndices[index];
		num = index;
		index = node.qcs[num].index;
		node = node.qcs[num].node;
	}

	public ShapeElement GetNextValue()
	{
		ShapeElement dest = node.qct[nextIndices[index]];
		return dest;
	}

	public ShapeElement GetPreviousValue()
	{
		ShapeElement dest = node.qct[previousIndices[index]];
		return dest;
	}

	public ShapeElement GetValue()
	{
		ShapeElement dest = node.qct[index];
		return dest;
	}

	public void CopyTo(ref TreeCursor dest)
	{
		dest.node = node;
		dest.index = index;
	}

	internal void SetNextValue(ShapeElement value)
	{
		node.qct[nextIndices[index]] = value;
	}

	internal void SetPreviousValue(ShapeElement value)
	{
		node.qct[previousIndices[index]] = value;
	}

	internal void SetValue(ShapeElement value)
	{
		node.qct[index] = value;
	}

	/// <summary>
	/// Links both ways: this slot points to dest's slot and dest's slot points back, so MoveToChild
	/// from either one reaches the other.
	/// </summary>
	internal void Swap(ref TreeCursor dest)
	{
		node.qcs[index].node = dest.node;
		node.qcs[index].index = dest.index;
		dest.node.qcs[dest.index].node = node;
		dest.node.qcs[dest.index].index = index;
	}

	/// <summary>
	/// Links one way only, to slot 0 of mark; mark's own links are not changed.
	/// </summary>
	internal void AttachNode(TreeNode mark)
	{
		node.qcs[index].node = mark;
		node.qcs[index].index = 0;
	}

	internal bool IsSameAs(TreeCursor other)
	{
		return ReferenceEquals(node, other.node) && index == other.index;
	}

	internal void Lock()
	{
		node.qcx = true;
	}

	internal void Unlock()
	{
		node.qcx = false;
	}

	internal bool IsLocked()
	{
		return node.qcx;
	}

	internal void GetEntry(ref TreeEntry entry)
	{
		entry = node.qcu[index];
	}

	internal void SetEntry(ref TreeEntry entry)
	{
		node.qcu[index] = entry;
		// The owner gets a copy of this cursor, since it is a struct, so moving this cursor later
		// does not change that copy.
		entry.wfn.aaos[entry.wfo] = this;
	}

	internal void SetOwner(TreeOwner2 owner)
	{
		node.qcu[index].wfn = owner;
	}

	internal static bool IsEmpty(TreeNode mark)
	{
		// Only slot 0's link is tested.
		return mark.qcs[0].node == null;
	}

	internal static void Clear(TreeNode mark)
	{
		// Slots 0 and 2 lose their nodes; slot 1 and the stored indexes are left as they are.
		mark.qcs[0].node = null;
		mark.qcs[2].node = null;
	}
}
