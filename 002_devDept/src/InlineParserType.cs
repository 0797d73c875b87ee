/*
 * Expands range entries from a reader into individual key/value pairs in a byte sink, once for
 * each count the node gives. Each entry reads a start key, an end key and a value. The value is
 * either an array, whose items map to consecutive keys, or a single byte string that advances
 * together with the key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class InlineParserType : IEntityHandler<ArgumentNode>
{
	public InlineParserType()
	{
	}

	public void QueryIndexFromReader(ArgumentNode obj, IDescriptorHolder r, ByteSink data)
	{
		for (int i = 0; i < obj.GetInt(); i++)
		{
			if (!r.TryGetHolder(out ByteStringValue firstIndexReference))
			{
				throw new DecodeException(String.Format("Blocks {0}", r.GetHolder()));
			}

			if (!r.TryGetHolder(out ByteStringValue lastIndexReference))
			{
				throw new DecodeException(String.Format("Blocks {0}", r.GetHolder()));
			}

			if (!r.IsValid())
			{
				throw new DecodeException("Wrong parent container");
			}

			List<byte> secondIndex = null;

			Expression2 child = r.GetHolder();

			ExpressionList block = child as ExpressionList;
			if (block == null)
			{
				ByteStringValue reference1 = child as ByteStringValue;
				if (reference1 != null)
				{
					secondIndex = reference1.GetBytes().ToList();
				}
				else if (child is ArgumentNode)
				{
					throw new NotImplementedException("Array references are not supported.");
				}
				else
				{
					throw new InvalidOperationException();
				}
			}

			bool output = false;

			List<byte> firstIndex = new List<byte>(firstIndexReference.GetBytes());
			IReadOnlyList<byte> endIndex = lastIndexReference.GetBytes();

			if (block != null)
			{
				int index = 0;
				int itemCount = block.GetItem().Count();

				while (!output && index < itemCount)
				{
					// The end test runs before the add, so the key equal to the end key is still
					// written; an array also stops when its items run out.
					if (CompareByteArray(firstIndex, endIndex) >= 0)
					{
						output = true;
					}

					Expression2 item = block.GetItem()[index];

					if (item is PdfName name)
					{
						data.Add(firstIndex, name.GetItem());
					}
					else if (item is ByteStringValue reference)
					{
						data.Add(firstIndex, reference.GetBytes());
					}

					IterateIndex(firstIndex, firstIndex.Count - 1);

					index++;
				}
			}
			else
			{
				do
				{
					if (CompareByteArray(firstIndex, endIndex) >= 0)
					{
						output = true;
					}

					// Key and value both advance: start <0010>, end <0011> and value <41> yield
					// 0010→41 and then 0011→42.
					data.Add(firstIndex, secondIndex);
					IterateIndex(firstIndex, firstIndex.Count - 1);
					IterateIndex(secondIndex, secondIndex.Count - 1);

				} while (!output);
			}
		}
	}

	/// <summary>
	/// Adds one to a big-endian unsigned byte counter and carries leftward when a byte is 0xFF,
	/// e.g. {01, FF} → {02, 00}; the first byte wraps to 0x00 without a carry.
	/// </summary>
	private static void IterateIndex(IList<byte> byteArray, int indexPos)
	{
		if (indexPos > 0 && (byteArray[indexPos] & 0xFF) == 0xFF)
		{
			byteArray[indexPos] = 0x00;
			IterateIndex(byteArray, indexPos - 1);
		}
		else
		{
			byteArray[indexPos] = (byte) (byteArray[indexPos] + 1);
		}
	}

	/// <summary>
	/// Compares unsigned bytes over a1's length and returns -1, 0 or 1; a2 needs at least that many
	/// bytes.
	/// </summary>
	private static int CompareByteArray(IReadOnlyList<byte> a1, IReadOnlyList<byte> a2)
	{
		for (int i =0; i < a1.Count; i++)
		{
			if (a1[i] != a2[i])
			{
				return (a1[i] & 0xFF) < (a2[i] & 0xFF) ? -1 : 1;
			}
		}

		return 0;
	}
}
