/// <summary>
/// Stores a rows-by-columns uint matrix in one column-major array, so (row, column) lives at row +
/// column * rows. ColumnSpan is a read-only view of one column that holds the matrix and reads
/// current values on each call.
/// </summary>
internal sealed class UIntMatrix
{
	private uint[] values;
	private uint rows;
	private uint columns;

	public UIntMatrix(uint rows, uint columns)
	{
		values = new uint[rows * columns];
		this.rows = rows;
		this.columns = columns;
	}

	/// <summary>
	/// Same as the other constructor except every cell starts at fill; note that fill comes before
	/// the dimensions.
	/// </summary>
	public UIntMatrix(uint fill, uint rows, uint columns)
	{
		values = new uint[rows * columns];
		ArrayHelpers.FillUintArray(values, fill);
		this.rows = rows;
		this.columns = columns;
	}

	/// <summary>
	/// Copies rows * columns entries from index 0 of other into index 0 of this, then returns this
	/// for chaining.
	/// </summary>
	public UIntMatrix CopyFrom(UIntMatrix other)
	{
		VectorKernels.CopyStrided(0u, other, 0u, this, rows * columns);
		return this;
	}

	public uint GetRows()
	{
		return rows;
	}

	public uint GetColumns()
	{
		return columns;
	}

	public ColumnSpan ColumnView(uint column)
	{
		return new ColumnSpan(this, column);
	}

	/// <summary>
	/// Flat index of a column's first entry; with 3 rows, column 2 starts at 6.
	/// </summary>
	public uint ColumnStart(uint column)
	{
		return column * rows;
	}

	public uint GetAt(uint row, uint column)
	{
		return values[row + column * rows];
	}

	public void SetAt(uint row, uint column, uint value)
	{
		values[row + column * rows] = value;
	}

	/// <summary>
	/// Raw access by flat column-major index, bypassing row and column.
	/// </summary>
	public uint this[uint index]
	{
		get
		{
			return values[index];
		}
		set
		{
			values[index] = value;
		}
	}

	public uint CellCount()
	{
		return (uint)values.Length;
	}

	public bool IsEmpty()
	{
		return values.Length == 0;
	}

	public sealed class ColumnSpan
	{
		private UIntMatrix owner;
		private uint start;
		private uint column;

		public ColumnSpan(UIntMatrix owner, uint column)
		{
			this.owner = owner;
			// The column's starting index is fixed here as column * rows.
			start = column * owner.rows;
			this.column = column;
		}

		public uint RowCount()
		{
			return owner.rows;
		}

		public bool HasNoCells()
		{
			return owner.rows * owner.columns == 0u;
		}

		public uint First()
		{
			return owner.values[start];
		}

		/// <summary>
		/// Reads index start + rows - 1, the column's bottom entry; with 3 rows and column 2 that
		/// is index 8.
		/// </summary>
		public uint Last()
		{
			return owner.values[(int)(start + owner.rows) - 1];
		}

		public uint At(uint row)
		{
			return owner.values[start + row];
		}
	}
}
