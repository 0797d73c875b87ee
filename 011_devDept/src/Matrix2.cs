/// <summary>
/// Dense matrix stored column by column in Data, so element (row, column) is at row + column *
/// rows; with 3 rows, (1, 2) is at index 7. DoubleView reads one column through its owner, so it
/// sees later writes to Data.
/// </summary>
internal sealed class Matrix2
{
	internal double[] Data;
	private uint rows;
	private uint columns;

	public Matrix2(uint rows, uint columns)
	{
		Data = new double[(int)(rows * columns)];
		this.rows = rows;
		this.columns = columns;
	}

	public Matrix2(double value, uint rows, uint columns)
	{
		Data = new double[(int)(rows * columns)];
		ArrayOps.FillArray(Data, value);
		this.rows = rows;
		this.columns = columns;
	}

	public Matrix2 CopyFrom(Matrix2 source)
	{
		// Copies the first rows * columns entries of source from index 0, so source must hold at
		// least that many.
		VectorKernels.CopyStrided(0u, source, 0u, this, rows * columns);
		return this;
	}

	public uint RowCount()
	{
		return rows;
	}

	public uint ColumnCount()
	{
		return columns;
	}

	public DoubleView GetColumn(uint column)
	{
		return new DoubleView(this, column);
	}

	public uint ColumnOffset(uint column)
	{
		return column * rows;
	}

	public double Get(uint row, uint column)
	{
		return Data[(int)(row + column * rows)];
	}

	public void Set(uint row, uint column, double value)
	{
		Data[(int)(row + column * rows)] = value;
	}

	public double this[uint index]
	{
		get
		{
			return Data[(int)index];
		}
		set
		{
			Data[(int)index] = value;
		}
	}

	public uint Length()
	{
		return (uint)Data.Length;
	}

	public bool IsEmpty()
	{
		return Data.Length == 0;
	}

	public sealed class DoubleView
	{
		private Matrix2 owner;
		private uint offset;
		private uint column;

		public DoubleView(Matrix2 owner, uint column)
		{
			this.owner = owner;
			offset = column * owner.rows;
			this.column = column;
		}

		public uint Rows()
		{
			return owner.rows;
		}

		public bool IsZeroSized()
		{
			// Tests the whole owner matrix, not just this column.
			return owner.rows * owner.columns == 0u;
		}

		public double First()
		{
			return owner.Data[(int)offset];
		}

		public double Last()
		{
			return owner.Data[(int)(offset + owner.rows - 1)];
		}

		public double At(uint index)
		{
			return owner.Data[(int)(offset + index)];
		}

	}

}
