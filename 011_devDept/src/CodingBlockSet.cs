/*
 * Decodes a table of ChunkEntry records from a ByteBuffer into one or two layers and serves them
 * by layer and index. ReadFromBits picks the layout from the parameter scale and reads MSB-first
 * through a BitReader placed at the buffer's byte position. It then pads to a byte boundary and
 * moves the buffer past the bytes it used. In the layered layout, later layers take their third
 * field from the first-layer entry with the same first field.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot;
using devDept.Geometry;

internal sealed class CodingBlockSet
{
	private List<ChunkEntry>[] layers;
	public CodingBlockSet(List<ChunkEntry>[] entries)
	{
		layers = entries;
	}
	public int GetLayerCount()
	{
		return layers.Length;
	}
	public int GetLayerSize(int layer)
	{
		return layers[layer].Count;
	}
	public List<ChunkEntry> GetLayer(int layer)
	{
		return layers[layer];
	}
	public ChunkEntry GetEntry(int layer, int index)
	{
		return layers[layer][index];
	}
	/// <summary>
	/// Sums GetSecond over every entry of one layer; an empty layer gives 0.
	/// </summary>
	public int CountBits(int layer)
	{
		int total = 0;
		for (int i = 0; i < layers[layer].Count; i++)
		{
			ChunkEntry entry = layers[layer][i];
			total += entry.GetSecond();
		}
		return total;
	}
	public static CodingBlockSet ReadFromBits(ParameterBlock parameters)
	{
		ByteBuffer buffer = parameters.GetSource();
		// Below 9.0 the layered layout is used: an aligned count byte, then for each layer a
		// 32-bit count, the field widths and the entries. Otherwise there is one layer with a
		// 16-bit count.
		if (parameters.GetScale() < 9.0)
		{
			Dictionary<int, int> widths = new Dictionary<int, int>();
			int layerCount = buffer.ReadAlignedByte();
			if (layerCount != 1 && layerCount != 2)
			{
				throw new ArgumentException(StringResources.GetString(923153836) + layerCount);
			}
			int firstWidth = -1;
			int secondWidth = -1;
			int thirdWidth = -1;
			int fourthWidth = -1;
			int extraValue = -1;
			BitReader reader = new BitReader(buffer);
			// Shifting by 3 turns the byte position into a bit position, so bit reading starts at
			// the buffer's current byte.
			reader.SetBitPosition(buffer.GetPosition() << 3);
			reader.SetBitOrder(ByteBuffer.ByteOrder.BigEndian);
			List<ChunkEntry>[] array = new List<ChunkEntry>[layerCount];
			for (int i = 0; i < layerCount; i++)
			{
				array[i] = new List<ChunkEntry>();
				long entryCount = Codec.ToUnsignedLong(reader.ReadBits(32));
				// Counts are read as unsigned 32-bit values; any count above int.MaxValue is
				// rejected so the int loop counter can reach it.
				if (entryCount > int.MaxValue)
				{
					throw new ArgumentException("Invalid coding block entry count: " + entryCount);
				}
				if (i == 0)
				{
					firstWidth = reader.ReadBits(6);
					secondWidth = reader.ReadBits(6);
					thirdWidth = reader.ReadBits(6);
					fourthWidth = reader.ReadBits(6);
					extraValue = reader.ReadBits(32);
				}
				else
				{
					// Later layers carry no third width, since their entries take it from layer 0,
					// and they reuse the extra value read for layer 0.
					firstWidth = reader.ReadBits(6);
					secondWidth = reader.ReadBits(6);
					thirdWidth = 0;
					fourthWidth = reader.ReadBits(6);
				}
				for (int j = 0; j < entryCount; j++)
				{
					ChunkEntry entry = ChunkEntry.Create(reader, firstWidth, secondWidth, thirdWidth, fourthWidth, extraValue);
					if (i == 0)
					{
						// A repeated first field in layer 0 overwrites the earlier mapping, so the
						// last entry wins.
						widths[entry.GetFirst()] = entry.GetThird();
					}
					else
					{
						if (!widths.TryGetValue(entry.GetFirst(), out int width))
						{
							throw new ArgumentException("Invalid coding block reference: " + entry.GetFirst());
						}
						entry.SetThird(width);
					}
					array[i].Add(entry);
				}
			}
			// Example: bit position 93 leaves remainder 5, so 3 padding bits bring it to 96, which
			// is byte 12; skip is then 12 minus the buffer's position.
			int remainder = (int)reader.GetBitPosition() % 8;
			if (remainder > 0)
			{
				reader.ReadBits(8 - remainder);
			}
			int skip = (int)((reader.GetBitPosition() >> 3) - buffer.GetPosition());
			buffer.Align(skip);
			buffer.SetPosition(buffer.GetPosition() + skip);
			return new CodingBlockSet(array);
		}
		BitReader singleReader = new BitReader(buffer);
		singleReader.SetBitPosition(buffer.GetPosition() << 3);
		singleReader.SetBitOrder(ByteBuffer.ByteOrder.BigEndian);
		int count = singleReader.ReadBits(16);
		int widthA = singleReader.ReadBits(6);
		int widthB = singleReader.ReadBits(6);
		int widthC = singleReader.ReadBits(6);
		int extra = singleReader.ReadBits(32);
		List<ChunkEntry>[] singleLayer = new List<ChunkEntry>[1];
		for (int k = 0; k < singleLayer.Length; k++)
		{
			singleLayer[k] = new List<ChunkEntry>();
			for (int l = 0; l < count; l++)
			{
				ChunkEntry item = ChunkEntry.Create(singleReader, widthA, widthB, widthC, -1, extra);
				singleLayer[k].Add(item);
			}
		}
		int padding = (int)singleReader.GetBitPosition() % 8;
		if (padding > 0)
		{
			singleReader.ReadBits(8 - padding);
		}
		int advance = (int)((singleReader.GetBitPosition() >> 3) - buffer.GetPosition());
		buffer.Align(advance);
		buffer.SetPosition(buffer.GetPosition() + advance);
		return new CodingBlockSet(singleLayer);
	}
}
