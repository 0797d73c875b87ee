/*
 * Column-major matrix built on a double vector: element (row, column) sits at vector index row +
 * column * stride. A block built from another matrix keeps that matrix's stride, so its columns
 * can have gaps between them. Constructors, Reshape and Clear set rows, columns and stride to zero
 * for an empty shape. Reshape resizes in place when the stride and allocation allow it; otherwise
 * it builds a packed matrix, copies the overlapping block column by column and adopts it.
 * BlockCursor walks the storage one column at a time, stepping by stride.
 */
#nullable disable

using System;
using System.Text;

internal class Geometry2 : IDoubleVector
{
	#region Fields
	/// <summary>
	/// Number of rows.
	/// </summary>
	private uint rows;

	/// <summary>
	/// Number of columns.
	/// </summary>
	private uint columns;

	/// <summary>
	/// Number of vector elements between successive columns.
	/// </summary>
	private uint stride;
	#endregion
	#region Construction and assignment
	public Geometry2()
	{
		rows = 0u;
		columns = 0u;
		stride = 0u;
	}

	/// <summary>
	/// Storage is rowCount * columnCount elements, and stride equals rowCount, so the columns are
	/// packed; a 3 x 4 matrix has 12 elements and column 2 starts at index 6.
	/// </summary>
	public Geometry2(uint rowCount, uint columnCount)
		: base(rowCount * columnCount)
	{
		rows = rowCount;
		columns = columnCount;
		stride = rowCount;
		// base.IsEmpty tests the vector itself rather than the rows * columns override; when
		// either count is zero, all three dimensions are cleared.
		if (base.IsEmpty())
		{
			rows = (columns = (stride = 0u));
		}
	}

	/// <summary>
	/// Same packed layout as the two-count constructor, with value passed to the base constructor
	/// along with the element count.
	/// </summary>
	public Geometry2(uint rowCount, uint columnCount, double value)
		: base(rowCount * columnCount, value)
	{
		rows = rowCount;
		columns = columnCount;
		stride = rowCount;
		if (base.IsEmpty())
		{
			rows = (columns = (stride = 0u));
		}
	}

	public Geometry2(Geometry2 source)
		: base(source)
	{
		rows = source.rows;
		columns = source.columns;
		stride = source.stride;
	}

	/// <summary>
	/// Block of rowCount x columnCount starting at (row, column) of source. The base range starts
	/// at row + column * source.stride and spans rowCount + (columnCount - 1) * source.stride
	/// elements, which reaches the last row of the last column. A 2 x 3 block at (1, 1) of a 4-row
	/// source starts at 5 and spans 10.
	/// </summary>
	public Geometry2(Geometry2 source, uint row, uint column, uint rowCount, uint columnCount)
		: base(source, row + column * source.stride, (rowCount * columnCount > 0u) ? (rowCount + (columnCount - 1) * source.stride) : 0u)
	{
		rows = rowCount;
		columns = columnCount;
		stride = source.stride;
		if (base.IsEmpty())
		{
			rows = (columns = (stride = 0u));
		}
	}

	/// <summary>
	/// Returns this so that calls can be chained.
	/// </summary>
	public Geometry2 AssignFrom(Geometry2 source)
	{
		CopyFrom(source);
		return this;
	}

	/// <summary>
	/// The dimensions are set before CopyState is given the source.
	/// </summary>
	public void CopyFrom(Geometry2 source)
	{
		rows = source.rows;
		columns = source.columns;
		stride = source.stride;
		CopyState(source);
	}

	/// <summary>
	/// Gives this the shape and elements of source, returning the reshape's result. Passing the
	/// same object returns true at once.
	/// </summary>
	public bool ReshapeFrom(Geometry2 source)
	{
		bool result = true;
		if (this == source)
		{
			return result;
		}
		// When both share one buffer, this first adopts source's dimensions and state, then is
		// cleared and reshaped like any other target.
		if (GetBuffer() == source.GetBuffer())
		{
			CopyFrom(source);
		}
		Clear();
		result = Reshape(source.GetRows(), source.GetColumns());
		if (result)
		{
			MatrixKernels.CopyIfNotEmpty(source, this);
		}
		return result;
	}
	#endregion
	#region Accessors
	public bool HasColumn(uint column)
	{
		return column < columns;
	}

	public uint GetColumnCount()
	{
		return columns;
	}

	public BlockCursor GetCursor()
	{
		return new BlockCursor(this, 0u);
	}

	/// <summary>
	/// Cursor at column index GetColumns, one past the last column, for use as the bound in an
	/// IsBefore loop.
	/// </summary>
	public BlockCursor GetEndCursor()
	{
		return new BlockCursor(this, GetColumns());
	}

	public BlockCursor GetCursorAt(uint column)
	{
		return new BlockCursor(this, column);
	}

	/// <summary>
	/// Base offset field plus column * stride, i.e. where that column's first row begins.
	/// </summary>
	public uint ToOffset(uint column)
	{
		return offset + column * stride;
	}

	/// <summary>
	/// Column-major lookup: with stride 5, (2, 3) reads vector index 17.
	/// </summary>
	public double GetValue(uint row, uint column)
	{
		return GetAt(row + column * stride);
	}

	public void SetValue(uint row, uint column, double value)
	{
		SetAt(row + column * stride, value);
	}

	public uint GetRows()
	{
		return rows;
	}

	public uint GetColumns()
	{
		return columns;
	}

	public uint GetStride()
	{
		return stride;
	}
	#endregion
	#region Sizing and copying
	/// <summary>
	/// Counts logical elements only, not the gap elements when stride exceeds rows.
	/// </summary>
	public override uint GetLength()
	{
		return rows * columns;
	}

	public override bool IsEmpty()
	{
		return columns * rows == 0u;
	}

	/// <summary>
	/// Number of whole columns the allocation holds: 20 allocated with stride 4 gives 5. A zero
	/// stride returns the allocation as is, avoiding division by zero.
	/// </summary>
	public uint GetUsedElements()
	{
		uint allocated = Allocated();
		if (stride > 0u)
		{
			return allocated / stride;
		}
		return allocated;
	}

	public bool Matches(Geometry2 other)
	{
		return MatrixKernels.MultiplyBlocks(other, this);
	}

	/// <summary>
	/// Appends source's data through the base class, then takes its rows, columns and stride.
	/// </summary>
	public void CopyData(Geometry2 source, bool flag)
	{
		Append(source, flag);
		CopyDimensions(source);
	}

	public bool TryLoad(double[] values, uint count)
	{
		return ArrayMath.TrySetVector(values, this);
	}

	/// <summary>
	/// Removes one column and stride elements; with no columns it does nothing.
	/// </summary>
	public override void RemoveLast()
	{
		if (columns > 0u)
		{
			columns--;
			base.RemoveLast(stride);
		}
	}

	/// <summary>
	/// Count is clamped to the column count: asking to remove 5 of 3 columns with stride 4 removes
	/// 3 columns and 12 elements.
	/// </summary>
	public override void RemoveLast(uint count)
	{
		count = System.Math.Min(count, columns);
		columns -= count;
		base.RemoveLast(stride * count);
	}

	/// <summary>
	/// When only the column count grows and rows equal both rowCount and stride, storage is grown
	/// through Reserve. Shrinking in both dimensions succeeds unchanged. Otherwise the matrix is
	/// reshaped to the requested size and then back to its old shape.
	/// </summary>
	public bool TryReshapeFast(uint rowCount, uint columnCount, uint capacity)
	{
		uint oldRows = rows;
		uint oldColumns = columns;
		if (rowCount == oldRows && rowCount == stride && columnCount > oldColumns && capacity > 1u)
		{
			return Reserve(rowCount * columnCount, capacity);
		}
		return (rowCount <= oldRows && columnCount <= oldColumns) || (Reshape(rowCount, columnCount) && Reshape(oldRows, oldColumns));
	}

	public bool Reshape(uint rowCount, uint columnCount)
	{
		// A zero in either count makes both zero, so an empty shape is 0 x 0 here.
		if (rowCount * columnCount == 0u)
		{
			rowCount = (columnCount = 0u);
		}
		// An empty matrix may take rowCount as its new stride; a non-empty one keeps its stride,
		// so rows can grow in place only up to it.
		uint newStride = IsEmpty() ? rowCount : stride;
		// In-place case: stride 4 with 20 allocated can become 3 x 5 without copying, because 4 *
		// 5 fits. The stride becomes zero when rowCount is zero.
		if (rowCount <= newStride && newStride * columnCount <= Allocated())
		{
			Resize(newStride * columnCount);
			rows = rowCount;
			columns = columnCount;
			stride = ((rowCount != 0u) ? newStride : 0u);
			return true;
		}
		// Otherwise a packed matrix of the new size receives the overlapping keptRows x
		// keptColumns block.
		Geometry2 resized = new Geometry2(rowCount, columnCount);
		uint source = GetStart();
		uint target = resized.GetStart();
		uint keptRows = System.Math.Min(rows, rowCount);
		uint keptColumns = System.Math.Min(columns, columnCount);
		// The copy and adoption happen only if the new matrix has the requested shape; true is
		// returned either way.
		if (resized.GetRows() == rowCount && resized.GetColumns() == columnCount)
		{
			// Here rows, rowCount and stride are equal, so the kept block is one contiguous run
			// copied in a single call.
			if (stride == keptRows && rowCount == keptRows)
			{
				VectorKernels.CopyElements(this, resized, keptRows * keptColumns);
			}
			else
			{
				// Column by column: the source steps by the old stride, the target by rowCount,
				// which is the packed stride of the new matrix.
				for (uint column = 0u; column < keptColumns; column++)
				{
					VectorKernels.CopyStrided(source, this, target, resized, keptRows);
					source += stride;
					target += rowCount;
				}
			}
			AssignFrom(resized);
		}
		return true;
	}

	/// <summary>
	/// Reshapes, then writes value only into elements outside the old shape, leaving the
	/// overlapping block as it was.
	/// </summary>
	public bool ReshapeFill(uint rowCount, uint columnCount, double value)
	{
		uint oldRows = rows;
		uint oldColumns = columns;
		uint position;
		bool result = Reshape(rowCount, columnCount);
		if (result && !IsEmpty())
		{
			// Rows grew: each surviving old column gets rows oldRows to rowCount - 1 filled; going
			// from 2 to 4 rows fills 2 elements per column.
			if (rowCount > oldRows)
			{
				position = GetStartIndex() + oldRows;
				for (uint column = 0u; column < System.Math.Min(oldColumns, columnCount); column++)
				{
					VectorMath.FillRange(value, position, this, rowCount - oldRows);
					position += stride;
				}
			}
			if (columnCount > oldColumns)
			{
				position = GetStartIndex() + oldColumns * stride;
				// With packed columns, the new columns form one run of rowCount * (columnCount -
				// oldColumns) elements. Otherwise each column is filled on its own, stepping by
				// stride.
				if (stride == rowCount)
				{
					VectorMath.FillRange(value, position, this, rowCount * (columnCount - oldColumns));
				}
				else
				{
					for (uint column = oldColumns; column < columnCount; column++)
					{
						VectorMath.FillRange(value, position, this, rowCount);
						position += stride;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Zeroes the dimensions along with the vector so the empty shape is 0 x 0.
	/// </summary>
	public override void Clear()
	{
		base.Clear();
		rows = (columns = (stride = 0u));
	}

	/// <summary>
	/// Takes the dimensions and state of a newly built empty matrix.
	/// </summary>
	public override void Reset()
	{
		CopyFrom(new Geometry2());
	}
	#endregion
	#region Views
	public Geometry2 Submatrix(uint row, uint column, uint rowCount, uint columnCount)
	{
		return new Geometry2(this, row, column, rowCount, columnCount);
	}

	public IDoubleVector ToBase()
	{
		return new IDoubleVector(this);
	}

	/// <summary>
	/// True when columns have no gap between them; a block with fewer rows than its source's stride
	/// is not contiguous.
	/// </summary>
	public bool IsContiguous()
	{
		return stride == rows;
	}

	/// <summary>
	/// Copies only the three dimension fields; element data is untouched.
	/// </summary>
	public void CopyDimensions(Geometry2 source)
	{
		rows = source.rows;
		columns = source.columns;
		stride = source.stride;
	}

	/// <summary>
	/// Joins rows and columns with text pieces fetched from StringResources.
	/// </summary>
	public override string ToString()
	{
		return $"{StringResources.GetString(922884795)}{StringResources.GetString(923145248)}{rows}{StringResources.GetString(923163397)}{StringResources.GetString(922884783)}{StringResources.GetString(923145248)}{columns}";
	}
	#endregion
	#region Nested Types
	/// <summary>
	/// Column-at-a-time cursor: position is the vector index of the current column's top, advanced
	/// by stride per column. Rows, stride and column count are captured at creation and are not
	/// refreshed if the matrix is later reshaped.
	/// </summary>
	[global::System.Reflection.DefaultMember("Item")]
	public sealed class BlockCursor
	{
		private Geometry2 matrix;
		private uint position;
		private uint column;
		private uint rowCount;
		private uint stride;
		private uint columnCount;

		public BlockCursor()
		{
			position = 0u;
			column = 0u;
			rowCount = 0u;
			stride = 0u;
			columnCount = 0u;
		}

		public BlockCursor(Geometry2 owner, uint startColumn)
		{
			matrix = owner;
			// Column 2 of a stride-4 matrix whose start is 0 begins at 8.
			position = owner.GetStart() + startColumn * owner.GetStride();
			column = startColumn;
			rowCount = owner.GetRows();
			stride = owner.GetStride();
			columnCount = owner.GetColumns();
		}

		public uint GetColumn()
		{
			return column;
		}

		public uint GetRow()
		{
			// Returns zero: the cursor points at the top of a column.
			return 0u;
		}

		public void Advance()
		{
			position += stride;
			column++;
		}

		public void Advance(uint count)
		{
			position += count * stride;
			column += count;
		}

		public uint GetOffset()
		{
			return position;
		}

		/// <summary>
		/// One past the current column's last row; position 8 with 3 rows gives 11.
		/// </summary>
		public uint GetEndOffset()
		{
			return position + rowCount;
		}

		public uint GetRowCount()
		{
			return rowCount;
		}

		/// <summary>
		/// Index is relative to the current column's top; the indexer is used when the matrix has a
		/// nonzero BaseOffset, and GetAt otherwise.
		/// </summary>
		public double GetValueAt(uint index)
		{
			if (matrix.BaseOffset() > 0u)
			{
				return matrix[position + index];
			}
			return matrix.GetAt(position + index);
		}

		public void SetValueAt(uint index, double value)
		{
			matrix[position + index] = value;
		}

		/// <summary>
		/// Unlike SetValueAt, index is passed as given, not added to the cursor position;
		/// GetElement does the same.
		/// </summary>
		public void SetOffsetValue(uint index, double value)
		{
			matrix.SetAt(index, value);
		}

		public double GetElement(uint index)
		{
			return matrix.GetAt(index);
		}

		public void MoveNext()
		{
			Advance();
		}

		public BlockCursor AdvanceBy(uint count)
		{
			Advance(count);
			return this;
		}

		/// <summary>
		/// Compares raw storage positions, so it is only meaningful between cursors on the same
		/// matrix.
		/// </summary>
		public bool IsBefore(BlockCursor other)
		{
			return position < other.position;
		}
	}
	#endregion
}
