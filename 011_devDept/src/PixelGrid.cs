/*
 * Gives a flat UIntVector a two-dimensional shape of width, height and pitch. Pitch is the element
 * stride between row starts, so (column, row) maps to column + row * pitch. A sub-grid can share
 * its parent's storage and pitch, so its rows need not be contiguous. PixelCursor walks a grid one
 * row at a time by adding the pitch to its offset. Resize, ResizeAndFill and CanExpandInPlace
 * reshape in place when capacity allows, and otherwise copy the overlapping rows into new storage.
 */
using System;
using System.Reflection;

internal class PixelGrid : UIntVector
{
	[DefaultMember("Item")]
	public sealed class PixelCursor
	{
		private PixelGrid grid;

		private uint offset;

		private uint row;

		private uint width;

		private uint pitch;

		private uint height;

		public PixelCursor()
		{
			offset = 0u;
			row = 0u;
			width = 0u;
			pitch = 0u;
			height = 0u;
		}

		public PixelCursor(PixelGrid source, uint startRow)
		{
			grid = source;
			offset = source.GetOffset() + startRow * source.GetPitch();
			row = startRow;
			width = source.GetWidth();
			pitch = source.GetPitch();
			height = source.GetHeight();
		}

		public uint GetIndex()
		{
			return row;
		}

		public uint GetColumn()
		{
			return 0u;
		}

		public void Advance()
		{
			offset += pitch;
			row++;
		}

		public void Advance(uint count)
		{
			offset += count * pitch;
			row += count;
		}

		public uint GetOffset()
		{
			return offset;
		}

		/// <summary>
		/// The end is offset plus width, not pitch, so the gap between rows of a sub-grid is
		/// excluded.
		/// </summary>
		public uint GetEndOffset()
		{
			return offset + width;
		}

		public uint GetRowWidth()
		{
			return width;
		}

		public uint ReadRelative(uint column)
		{
			if (grid.GetBase() > 0)
			{
				return grid[offset + column];
			}
			return grid.GetValueAt(offset + column);
		}

		public void WriteRelative(uint column, uint value)
		{
			grid.PadWith(value, offset + column);
		}

		public void WriteAbsolute(uint index, uint value)
		{
			grid.SetAt(index, value);
		}

		public uint ReadAbsolute(uint index)
		{
			return grid.GetValueAt(index);
		}

		public void MoveNext()
		{
			Advance();
		}

		public PixelCursor Skip(uint count)
		{
			Advance(count);
			return this;
		}

		public bool IsBefore(PixelCursor other)
		{
			return offset < other.offset;
		}
	}

	private uint width;

	private uint height;

	private uint pitch;

	public PixelGrid()
	{
		width = 0u;
		height = 0u;
		pitch = 0u;
	}

	public PixelGrid(uint columns, uint rows)
		: base(columns * rows)
	{
		width = columns;
		height = rows;
		pitch = columns;
		if (base.IsEmpty())
		{
			// An empty base collapses the shape to 0 x 0 with pitch 0.
			width = (height = (pitch = 0u));
		}
	}

	public PixelGrid(uint columns, uint rows, uint fill)
		: base(columns * rows, fill)
	{
		width = columns;
		height = rows;
		pitch = columns;
		if (base.IsEmpty())
		{
			width = (height = (pitch = 0u));
		}
	}

	public PixelGrid(PixelGrid other)
		: base(other)
	{
		width = other.width;
		height = other.height;
		pitch = other.pitch;
	}

	/// <summary>
	/// The shared span runs from the sub-grid's first element to the end of its last row; e.g.
	/// source pitch 10, origin (2, 3), size 4 x 2 gives start 32 and length 4 + 1 * 10 = 14.
	/// </summary>
	public PixelGrid(PixelGrid source, uint column, uint row, uint columns, uint rows)
		: base(source, column + row * source.pitch, columns * rows > 0 ? (columns + (rows - 1) * source.pitch) : 0u)
	{
		width = columns;
		height = rows;
		pitch = source.pitch;
		if (base.IsEmpty())
		{
			width = (height = (pitch = 0u));
		}
	}

	public PixelGrid AssignFrom(PixelGrid other)
	{
		CopyShapeFrom(other);
		return this;
	}

	public void CopyShapeFrom(PixelGrid other)
	{
		width = other.width;
		height = other.height;
		pitch = other.pitch;
		CopyStateFrom(other);
	}

	public bool AssignAndResize(PixelGrid other)
	{
		// Returns true at once when other is this object; otherwise this grid is emptied and
		// resized to other's width and height, and other's values are copied in only if the resize
		// succeeded.
		bool result = true;
		if (this == other)
		{
			return result;
		}
		if (GetStorage() == other.GetStorage())
		{
			CopyShapeFrom(other);
		}
		Clear();
		result = Resize(other.GetWidth(), other.GetHeight());
		if (result)
		{
			MatrixKernels.CopyIfNotEmpty(other, this);
		}
		return result;
	}

	public bool IsRowValid(uint row)
	{
		return row < height;
	}

	public uint GetRowCount()
	{
		return height;
	}

	public PixelCursor CreateCursor()
	{
		return new PixelCursor(this, 0u);
	}

	public PixelCursor CreateEndCursor()
	{
		return new PixelCursor(this, GetHeight());
	}

	public PixelCursor CreateCursorAt(uint row)
	{
		return new PixelCursor(this, row);
	}

	public uint RowOffset(uint row)
	{
		return GetBaseOffset() + row * pitch;
	}

	public uint ElementIndex(uint column, uint row)
	{
		return GetValueAt(column + row * pitch);
	}

	public void SetElement(uint column, uint row, uint value)
	{
		SetAt(column + row * pitch, value);
	}

	public uint GetWidth()
	{
		return width;
	}

	public uint GetHeight()
	{
		return height;
	}

	public uint GetPitch()
	{
		return pitch;
	}

	public override uint GetLength()
	{
		return width * height;
	}

	public override bool IsEmpty()
	{
		return height * width == 0;
	}

	/// <summary>
	/// Number of whole rows the capacity holds at the current pitch; e.g. capacity 50 with pitch 8
	/// gives 6, and pitch 0 returns the raw capacity.
	/// </summary>
	public uint GetLogicalCount()
	{
		uint capacity = GetCapacity();
		if (pitch > 0)
		{
			return capacity / pitch;
		}
		return capacity;
	}

	public bool IsContainedIn(PixelGrid other)
	{
		return MatrixKernels.MultiplyBlocks(other, this);
	}

	public void AssignRegion(PixelGrid other, bool share)
	{
		// Shares the other's storage, or else takes its own copy of the values.
		if (share) CopyStateFrom(other); else AssignAndResize(other);
		SetShape(other);
	}

	public bool MatchesMask(uint[] mask, uint count)
	{
		return ArrayMath.TrySetIndexVector(mask, this);
	}

	public override void RemoveLast()
	{
		if (height > 0)
		{
			height--;
			// Removing a row drops pitch elements from the base, not width, which keeps the row
			// layout intact.
			base.ShrinkRows(pitch);
		}
	}

	public override void ShrinkRows(uint rows)
	{
		rows = Math.Min(rows, height);
		height -= rows;
		base.ShrinkRows(pitch * rows);
	}

	/// <summary>
	/// A same-width, contiguous grid gaining rows with growth above 1 reserves columns * rows; a
	/// target within the current shape returns true; any other case is probed by resizing to the
	/// larger of each dimension and then back to the old shape.
	/// </summary>
	public bool CanExpandInPlace(uint columns, uint rows, uint growth)
	{
		uint oldWidth = width;
		uint oldHeight = height;
		if (columns == oldWidth && columns == pitch && rows > oldHeight && growth > 1)
		{
			return Reserve(columns * rows, growth);
		}
		if (columns <= oldWidth && rows <= oldHeight)
		{
			return true;
		}
		if (Resize(Math.Max(columns, oldWidth), Math.Max(rows, oldHeight)))
		{
			return Resize(oldWidth, oldHeight);
		}
		return false;
	}

	public bool Resize(uint columns, uint rows)
	{
		if (columns * rows == 0)
		{
			columns = (rows = 0u);
		}
		// An empty grid takes the new width as its stride; a non-empty one keeps its pitch, so an
		// in-place reshape never moves existing rows.
		uint stride = (IsEmpty() ? columns : pitch);
		// Example: a 4 x 3 grid with pitch 4 and capacity 16 can become 3 x 4 in place because 4 *
		// 4 = 16, and it keeps pitch 4.
		if (columns <= stride && stride * rows <= GetCapacity())
		{
			Resize(stride * rows);
			width = columns;
			height = rows;
			pitch = ((columns != 0) ? stride : 0u);
			return true;
		}
		PixelGrid copy = new PixelGrid(columns, rows);
		uint sourceOffset = GetOffset();
		uint targetOffset = copy.GetOffset();
		uint copyWidth = Math.Min(width, columns);
		uint copyRows = Math.Min(height, rows);
		if (copy.GetWidth() == columns && copy.GetHeight() == rows)
		{
			// The overlap, the smaller width by the smaller height, is copied as one block when
			// both layouts are contiguous at that width, and otherwise row by row with each side's
			// stride.
			if (pitch == copyWidth && columns == copyWidth)
			{
				VectorKernels.CopyElements(this, copy, copyWidth * copyRows);
			}
			else
			{
				for (uint r = 0u; r < copyRows; r++)
				{
					VectorKernels.CopyStrided(sourceOffset, this, targetOffset, copy, copyWidth);
					sourceOffset += pitch;
					targetOffset += columns;
				}
			}
			AssignFrom(copy);
		}
		return true;
	}

	public bool ResizeAndFill(uint columns, uint rows, uint fill)
	{
		uint oldWidth = width;
		uint oldHeight = height;
		bool resized = Resize(columns, rows);
		if (resized && !IsEmpty())
		{
			// New columns are filled in each surviving old row first, then whole new rows are
			// filled; when pitch equals columns, the new rows form one contiguous range filled in
			// a single call.
			if (columns > oldWidth)
			{
				uint start = GetBaseOffset() + oldWidth;
				for (uint r = 0u; r < Math.Min(oldHeight, rows); r++)
				{
					VectorMath.FillRange(fill, start, (UIntVector)this, columns - oldWidth);
					start += pitch;
				}
			}
			if (rows > oldHeight)
			{
				uint rowStart = GetBaseOffset() + oldHeight * pitch;
				if (pitch == columns)
				{
					VectorMath.FillRange(fill, rowStart, (UIntVector)this, columns * (rows - oldHeight));
					return resized;
				}
				for (uint r = oldHeight; r < rows; r++)
				{
					VectorMath.FillRange(fill, rowStart, (UIntVector)this, columns);
					rowStart += pitch;
				}
			}
		}
		return resized;
	}

	public override void Clear()
	{
		base.Clear();
		pitch = 0u;
		height = 0u;
		width = 0u;
	}

	public override void Reset()
	{
		CopyShapeFrom(new PixelGrid());
	}

	public PixelGrid CreateSubGrid(uint column, uint row, uint columns, uint rows)
	{
		return new PixelGrid(this, column, row, columns, rows);
	}

	public UIntVector ToBase()
	{
		return new UIntVector(this);
	}

	public bool HasContiguousRows()
	{
		return pitch == width;
	}

	public void SetShape(PixelGrid other)
	{
		width = other.width;
		height = other.height;
		pitch = other.pitch;
	}

	public override string ToString()
	{
		return $"{StringResources.GetString(922884795)}{StringResources.GetString(923145248)}{width}{StringResources.GetString(923163397)}{StringResources.GetString(922884783)}{StringResources.GetString(923145248)}{height}";
	}
}
