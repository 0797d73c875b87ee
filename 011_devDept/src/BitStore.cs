/*
 * Keeps fixed-size rows of uint values in the PixelGrid base and recycles released row indices.
 * Released indices are stacked in freeIndices and flagged in freeFlags. Allocate reuses the top of
 * that stack or appends a row at the height, while Occupy pushes an index onto it. CompactInto
 * moves the remaining rows down, reports old-to-new positions in a map and drops the free state.
 * Clear, Reset and the copy methods also reset or replace the free state.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry;

internal sealed partial class BitStore : PixelGrid
{
	public BitStore(uint elementSize)
	{
		this.elementSize = elementSize;
		this.freeFlags = new List<bool>();
		this.freeIndices = new UIntVector();
	}

	public void AttachTo(PixelGrid grid, uint elementSize)
	{
		this.elementSize = elementSize;
		this.CopyShapeFrom(grid);
		// Only the capacity of freeFlags is raised; no flags are added.
		this.EnsureFlagCapacity(grid.GetLogicalCount());
	}

	public uint GetElementSize()
	{
		return this.elementSize;
	}

	public uint GetLength()
	{
		return base.GetLength();
	}

	public uint GetUsedCount()
	{
		return this.GetHeight() - this.GetFreeCount();
	}

	public uint GetFreeCount()
	{
		return ArrayFiller.CountBelow(this.freeIndices.GetBaseOffset(), this.freeIndices.GetEndOffset(), this.freeIndices, StringResources.GetString(923171969), this.GetHeight());
	}

	public bool Reserve(uint count)
	{
		return this.Reserve(this.elementSize, count);
	}

	public bool Reserve(uint elementSize, uint count)
	{
		this.EnsureFlagCapacity(count);
		return this.CanExpandInPlace(elementSize, count, 1U);
	}

	public override void Clear()
	{
		base.Clear();
		this.ClearFreeState();
	}

	public override void Reset()
	{
		base.Reset();
		this.ClearFreeState();
	}

	public void CopyFrom(BitStore other)
	{
		this.CopyShapeFrom(other);
		this.CopyFreeState(other);
	}

	public void CopyFromOther(BitStore other)
	{
		// Copying onto itself returns early, because CopyFreeState clears this.freeIndices before
		// appending the other list.
		if (object.ReferenceEquals(other, this))
		{
			return;
		}
		this.AssignAndResize(other);
		this.CopyFreeState(other);
	}

	public bool IsFreeSlot(uint index)
	{
		// True for an index below the height whose flag is not set; indices past the end of
		// freeFlags count as not released.
		return index < this.GetHeight() && !this.IsReleased(index);
	}

	public bool TryPlace(uint index, uint[] values)
	{
		uint height = this.GetHeight();
		bool placed = true;
		// An index equal to the height appends one row. When the logical count is reached, room
		// for max(8, 2 * height) rows is requested first, so height 3 asks for 8 and height 10
		// asks for 20.
		if (index == height)
		{
			if (index >= this.GetLogicalCount())
			{
				this.CanExpandInPlace(this.elementSize, Math.Max(8U, 2U * height), 1U);
			}
			placed = this.Resize(this.elementSize, height + 1U);
		}
		// An index below the height has its row overwritten with no resize.
		if (placed)
		{
			VectorKernels.CopyStrided(0U, values, this.RowOffset(index), this, this.elementSize);
		}
		return placed;
	}

	public uint Allocate(uint[] values)
	{
		// TakeFreeIndex returns the height when no usable free index is left, which sends TryPlace
		// down its append path. A failed placement is reported as uint.MaxValue.
		uint index = this.TakeFreeIndex();
		if (!this.TryPlace(index, values))
		{
			index = uint.MaxValue;
		}
		return index;
	}

	/// <summary>
	/// Pushes the index on the free list and sets its flag; calling it twice for one index pushes
	/// it twice.
	/// </summary>
	public void Occupy(uint index)
	{
		this.MarkReleased(index);
	}

	public UIntVector Snapshot()
	{
		// Lists 0 to height - 1, then a sorted copy of the free indices. ArrayFiller.SetDifference
		// keeps what it selects from the sequence against that tail, and the vector is cut to the
		// returned end.
		UIntVector result = new UIntVector(this.GetHeight() + this.freeIndices.GetLength());
		uint end = result.GetBaseOffset() + this.GetHeight();
		ArrayFiller.FillSequential(result, 0U, end);
		ArrayFiller.CopyRange(this.freeIndices.GetBaseOffset(), this.freeIndices.GetEndOffset(), this.freeIndices, end, result.GetLength(), result);
		ArrayFiller.Sort(end, end + this.freeIndices.GetLength(), result);
		end = ArrayFiller.SetDifference(result.GetBaseOffset(), end, result, end, end + this.freeIndices.GetLength(), result);
		result.Resize(end - result.GetBaseOffset());
		return result;
	}

	public UIntVector CopyFreeIndices()
	{
		UIntVector result = new UIntVector();
		result.TryCopyFrom(this.freeIndices);
		return result;
	}

	public uint CompactInto(UIntVector map)
	{
		uint write;
		uint read;
		uint height = this.GetHeight();
		uint freePosition;
		uint mapPosition;
		uint freeCount = this.GetFreeCount();
		uint baseOffset = this.GetBaseOffset();
		map.Clear();
		// Every old index starts mapped to uint.MaxValue, which remains the value for released
		// rows.
		map.ResizeFill(height, uint.MaxValue);
		if (freeCount == 0U)
		{
			ArrayFiller.FillSequential(map, 0U, map.GetLength());
			return height;
		}
		// When every row is free the grid is cleared and the map stays all uint.MaxValue.
		if (freeCount == height)
		{
			this.Clear();
			return 0U;
		}
		ArrayFiller.Sort(this.freeIndices.GetBaseOffset(), this.freeIndices.GetEndOffset(), this.freeIndices);
		// The uint.MaxValue sentinel stops freePosition from running past the list, since every
		// read below the height is less than it.
		this.freeIndices.Append(uint.MaxValue);
		freePosition = this.freeIndices.GetBaseOffset();
		mapPosition = map.GetBaseOffset();
		read = (write = 0U);
		// Walks old rows in order and moves each live row down to write. For height 5 with free
		// indices 3 and 1, the sorted list is 1, 3, sentinel. Rows 0, 2 and 4 move to 0, 1 and 2,
		// the map becomes 0, MaxValue, 1, MaxValue, 2, and 3 is returned.
		while (read < height)
		{
			if (read < this.freeIndices.GetValueAt(freePosition))
			{
				if (write < read)
				{
					VectorKernels.CopyStrided(baseOffset + this.elementSize * read, this, baseOffset + this.elementSize * write, this, this.elementSize);
				}
				uint newIndex = write;
				map.SetAt(mapPosition, newIndex);
				write++;
			}
			else
			{
				freePosition++;
			}
			read++;
			mapPosition++;
		}
		// The free list, sentinel included, and the flags are dropped because every remaining row
		// is live.
		this.Resize(this.elementSize, write);
		this.ClearFreeState();
		return write;
	}

	private bool IsReleased(uint index)
	{
		// The bound check comes first, so indices past the flag list read as not released and
		// never reach Convert.ToInt32.
		return (long)index < (long)this.freeFlags.Count && this.freeFlags[System.Convert.ToInt32(index)];
	}

	private void MarkReleased(uint index)
	{
		this.freeIndices.Append(index);
		if ((long)index >= (long)this.freeFlags.Count)
		{
			// Pads freeFlags with false so its length becomes index + 1 before the flag is set.
			for (int i = this.freeFlags.Count; i < (long)(index + 1U); i++)
			{
				this.freeFlags.Insert(i, false);
			}
		}
		this.freeFlags[System.Convert.ToInt32(index)] = true;
	}

	private uint TakeFreeIndex()
	{
		uint height = this.GetHeight();
		uint index = height;
		// Entries at or above the height are popped and discarded; if the stack empties, the
		// height itself is returned.
		while (!this.freeIndices.IsEmpty() && index >= height)
		{
			index = this.freeIndices.Last();
			this.freeIndices.RemoveLast();
		}
		if ((long)index < (long)this.freeFlags.Count)
		{
			this.freeFlags[System.Convert.ToInt32(index)] = false;
		}
		return index;
	}

	private void ClearFreeState()
	{
		this.freeIndices.Clear();
		this.freeFlags.Clear();
	}

	private void CopyFreeState(BitStore other)
	{
		this.freeIndices.Clear();
		this.freeIndices.Append(other.freeIndices, true);
		this.freeFlags = new List<bool>(other.freeFlags);
	}

	private void EnsureFlagCapacity(uint count)
	{
		if ((long)count > (long)this.freeFlags.Capacity)
		{
			// Convert.ToInt32 throws OverflowException for counts above int.MaxValue.
			this.freeFlags.Capacity = System.Convert.ToInt32(count);
		}
	}

	private uint elementSize;

	private List<bool> freeFlags;

	private UIntVector freeIndices;
}
