/*
 * Decompresses LZW-encoded bytes as used by the PDF LZWDecode filter, reading its decode
 * parameters. When a predictor above 1 is set, the output is then passed through PredictorFilter.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal sealed class LzwDecoder : IDecoder
{
	private readonly bool enabled = true;

	[SpecialName]
	public bool IsEnabled()
	{
		return enabled;
	}

    public byte[] Decode(IReadOnlyList<byte> bytes, ValueDictionary parameters, int index)
    {
	    ValueDictionary resolved = ItemResolver.ResolveItem(parameters, index);
        // A missing Predictor defaults to -1 and EarlyChange to 1, so by default no predictor runs
        // and code widths grow one code early.
        int predictor = ComponentRegistry.GetInt(resolved, ComponentTypes.Predictor, -1);
        int earlyChange = ComponentRegistry.GetInt(resolved, ComponentTypes.EarlyChange, 1);
        if (predictor > 1)
        {
            byte[] array = Decode(bytes, earlyChange == 1);
            // Colors is capped at 32 before it reaches the predictor.
            int colors = Math.Min(ComponentRegistry.GetInt(resolved, ComponentTypes.Colors, 1), 32);
            int bitsPerComponent = ComponentRegistry.GetInt(resolved, ComponentTypes.BitsPerComponent, 8);
            int columns = ComponentRegistry.GetInt(resolved, ComponentTypes.Columns, 1);
            return PredictorFilter.Apply(array, predictor, colors, bitsPerComponent, columns);
        }
		return Decode(bytes, earlyChange == 1);
	}

	/// <summary>
	/// Codes start at 9 bits; 256 resets the table and width, while 257 or a negative read ends
	/// decoding. The next free code always equals dictionary.Count, because keys 0 to 257 are
	/// preloaded and each new entry is stored at Count.
	/// </summary>
	private static byte[] Decode(IReadOnlyList<byte> bytes, bool earlyChange)
    {
        // Capacity is a guess of 1.5 times the input; the list grows past it as needed.
        List<byte> list = new List<byte>((int)((double)bytes.Count * 1.5));
        Dictionary<int, byte[]> dictionary = CreateTable();
        int codeWidth = 9;
        LzwBitReader reader = new LzwBitReader(bytes);
        int offset = (!earlyChange) ? 1 : 0;
        int previousCode = -1;
        while (true)
        {
            int code = reader.ReadBits(codeWidth);
            if (code == 257 || code < 0)
            {
                break;
            }
            if (code == 256)
            {
                dictionary = CreateTable();
                previousCode = -1;
                codeWidth = 9;
            }
            else
            {
	            if (dictionary.TryGetValue(code, out var entry))
	            {
		            list.AddRange(entry);
		            if (previousCode >= 0 && dictionary.Count < 4096)
		            {
			            byte[] array = dictionary[previousCode];
			            byte[] array2 = new byte[array.Length + 1];
			            Array.Copy(array, array2, array.Length);
			            array2[array.Length] = entry[0];
			            dictionary[dictionary.Count] = array2;
		            }
	            }
	            else
	            {
		            // The only unknown code that can be decoded is the one about to be defined:
		            // the previous string plus that string's own first byte. Any other unknown
		            // code, or a table already holding 4096 entries, stops decoding.
		            if (previousCode < 0 || code != dictionary.Count || dictionary.Count >= 4096)
		            {
			            break;
		            }
		            byte[] array3 = dictionary[previousCode];
		            byte[] array4 = new byte[array3.Length + 1];
		            Array.Copy(array3, array4, array3.Length);
		            array4[array3.Length] = array3[0];
		            list.AddRange(array4);
		            dictionary[dictionary.Count] = array4;
	            }

	            previousCode = code;
	            // With early change the width rises when Count reaches 511, 1023 and 2047; without
	            // it, at 512, 1024 and 2048. For example, under early change, adding entry 510
	            // makes Count 511, so the next code is read with 10 bits.
	            if (dictionary.Count >= 2047 + offset)
	            {
		            codeWidth = 12;
	            }
	            else if (dictionary.Count >= 1023 + offset)
	            {
		            codeWidth = 11;
	            }
	            else if (dictionary.Count >= 511 + offset)
	            {
		            codeWidth = 10;
	            }
	            else
	            {
		            codeWidth = 9;
	            }
            }
        }
        return list.ToArray();
	}

	private static Dictionary<int, byte[]> CreateTable()
    {
        Dictionary<int, byte[]> dictionary = new Dictionary<int, byte[]>();
        for (int i = 0; i < 256; i++)
        {
            dictionary[i] = new byte[1] { (byte)i };
        }
        dictionary[256] = null;
        dictionary[257] = null;
        return dictionary;
    }
}
