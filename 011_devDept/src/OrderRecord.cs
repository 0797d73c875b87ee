/*
 * Holds one order's data as a mutable class: three Vector33 values, the price, tax, freight and
 * total amounts as doubles, counts, identifiers and grades, two Frame2 values and a TextStyle2.
 * The key is reached only through GetKey and SetKey for ICurveKeyAccessor.
 */
using System.Runtime.CompilerServices;

internal sealed class OrderRecord : ICurveKeyAccessor
{
	private ChannelData key;

	public Vector33 Placed;

	public Vector33 Shipped;

	public Vector33 Delivered;

	public double Price;

	public double Tax;

	public double Freight;

	public ushort LineCount;

	public ushort PackCount;

	/// <summary>
	/// Subtotal and Total are stored values; nothing here derives them from Price, Tax or Freight.
	/// </summary>
	public double Subtotal;

	public double Total;

	public string Memo;

	public Frame2 Courier;

	public ushort Sequence;

	public double Margin;

	public char Grade;

	public uint Batch;

	public uint Lot;

	public uint Serial;

	public char Tier;

	public ushort Version;

	public char Flag;

	public Frame2 Sender;

	public uint Pallets;

	public ushort Cartons;

	public uint Items;

	public double Length;

	public double Width;

	public char Category;

	public char Class;

	public uint Reference;

	/// <summary>
	/// Starts null; nothing here allocates it.
	/// </summary>
	public double[] Readings;

	public TextStyle2 History = new TextStyle2();

	[SpecialName]
	public ChannelData GetKey()
	{
		return key;
	}

	[SpecialName]
	public void SetKey(ChannelData value)
	{
		key = value;
	}
}
