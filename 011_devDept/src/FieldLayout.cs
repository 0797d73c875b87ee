/// <summary>
/// Plain mutable data: a marker character and a FieldTable that eagerly allocates one instance of
/// every nested holder class, so no field of the table is null after construction. The holders are
/// boxes with public fields and no behaviour, which other code writes and reads directly.
/// </summary>
internal sealed class FieldLayout
{
	public char Marker;
	public FieldLayout.FieldTable Fields = new FieldLayout.FieldTable();

	public FieldLayout()
	{
	}

	public sealed class FieldTable
	{
		public FieldLayout.FieldTable.CompositeBuffer CompositeField = new FieldLayout.FieldTable.CompositeBuffer();
		public FieldLayout.FieldTable.ShortCharBuffer ShortCharField = new FieldLayout.FieldTable.ShortCharBuffer();
		public FieldLayout.FieldTable.CharArrayHolder CharArrayField = new FieldLayout.FieldTable.CharArrayHolder();
		public FieldLayout.FieldTable.CharHolder CharField = new FieldLayout.FieldTable.CharHolder();
		public FieldLayout.FieldTable.UIntCounter UIntCounterField = new FieldLayout.FieldTable.UIntCounter();
		public FieldLayout.FieldTable.CharBuffer CharBufferField = new FieldLayout.FieldTable.CharBuffer();
		public FieldLayout.FieldTable.ULongHolder ULongField = new FieldLayout.FieldTable.ULongHolder();
		public FieldLayout.FieldTable.ObjectHolder ObjectField = new FieldLayout.FieldTable.ObjectHolder();
		public FieldLayout.FieldTable.DoubleHolder DoubleField = new FieldLayout.FieldTable.DoubleHolder();
		public FieldLayout.FieldTable.UShortHolder UShortField = new FieldLayout.FieldTable.UShortHolder();
		public FieldLayout.FieldTable.UIntHolder UIntField = new FieldLayout.FieldTable.UIntHolder();

		public FieldTable()
		{
		}

		/// <summary>
		/// Length is stored apart from Data, and nothing here keeps it in step with Data.Length.
		/// Data starts as a one-element array and must be replaced to hold longer content.
		/// </summary>
		public sealed class ShortCharBuffer
		{
			public ushort Length;
			public char[] Data = new char[1];

			public ShortCharBuffer()
			{
			}
		}

		public sealed class UIntHolder
		{
			public uint Value;

			public UIntHolder()
			{
			}
		}

		/// <summary>
		/// Value and Data are independent, and setting one does not touch the other.
		/// </summary>
		public sealed class CharBuffer
		{
			public char Value;
			public char[] Data = new char[1];

			public CharBuffer()
			{
			}
		}

		public sealed class CharArrayHolder
		{
			public char[] Data = new char[1];

			public CharArrayHolder()
			{
			}
		}

		public sealed class DoubleHolder
		{
			public double Value;

			public DoubleHolder()
			{
			}
		}

		public sealed class CharHolder
		{
			public char Value;

			public CharHolder()
			{
			}
		}

		public sealed class ULongHolder
		{
			public ulong Value;

			public ULongHolder()
			{
			}
		}

		/// <summary>
		/// Despite the class name, Value is typed Point3D2 and starts null.
		/// </summary>
		public sealed class ObjectHolder
		{
			public Point3D2 Value;

			public ObjectHolder()
			{
			}
		}

		public sealed class UIntCounter
		{
			public uint Count;

			public UIntCounter()
			{
			}
		}

		public sealed class UShortHolder
		{
			public ushort Value;

			public UShortHolder()
			{
			}
		}

		/// <summary>
		/// Combines a 16-bit length, two 32-bit counters and a one-element char array. As in the
		/// other buffers, the array is never resized here.
		/// </summary>
		public sealed class CompositeBuffer
		{
			public ushort Length;
			public uint Offset;
			public uint Size;
			public char[] Data = new char[1];

			public CompositeBuffer()
			{
			}
		}
	}
}
