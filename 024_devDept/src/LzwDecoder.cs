/*
 * Decodes LZW-compressed bytes and can follow this with predictor unfiltering. Transform reads its
 * parameters from the map entry at the given index, runs LZWDecompress, and passes the result to
 * PredictorApplier.Unfilter only when the predictor value is above 1. The decoder grows a code
 * table as it reads codes whose width rises from 9 to 12 bits.
 */
using System;
using System.Collections.Generic;

internal sealed class LzwDecoder : IDataTransform
{
    private readonly bool _isComplete = true;

    public LzwDecoder()
    {
    }

    public bool IsComplete()
    {
        return _isComplete;
    }

    public byte[] Transform(IReadOnlyList<byte> data, PropertyMap parameters, int index)
    {
        // Missing keys fall back to defaults: predictor -1, which skips unfiltering, and 1 for the
        // value that chooses the width thresholds.
        PropertyMap decodeParams = ParamFactory.FindElement(parameters, index);
        int predictor = ItemLookupExtensions.GetIntOrDefault(decodeParams, InternedString.Key386, -1);
        int earlyChange = ItemLookupExtensions.GetIntOrDefault(decodeParams, InternedString.Key164, 1);

        if (predictor > 1)
        {
            byte[] decoded = LZWDecompress(data, earlyChange == 1);
            // Colors is capped at 32; bits per component defaults to 8 and columns to 1.
            int colors = Math.Min(ItemLookupExtensions.GetIntOrDefault(decodeParams, InternedString.Key96, 1), 32);
            int bitsPerComponent = ItemLookupExtensions.GetIntOrDefault(decodeParams, InternedString.Key42, 8);
            int columns = ItemLookupExtensions.GetIntOrDefault(decodeParams, InternedString.Key98, 1);
            return PredictorApplier.Unfilter(decoded, predictor, colors, bitsPerComponent, columns);
        }

        return LZWDecompress(data, earlyChange == 1);
    }

    /// <summary>
    /// Returns all bytes decoded before code 257 or before the first code that cannot be decoded.
    /// Codes 0 to 255 map to single bytes and 256 and 257 are reserved, so the first added entry is
    /// code 258. Keys stay contiguous, so each new entry takes the key dictionary.Count, up to 4096
    /// entries.
    /// </summary>
    private static byte[] LZWDecompress(IReadOnlyList<byte> rgCompressed, bool noOffset)
    {
        // The capacity of 1.5 times the input size only sets the list's starting size; the list
        // grows as needed.
        List<byte> rgData = new List<byte>((int)(rgCompressed.Count * 1.5));

        Dictionary<int, byte[]> dictionary = InitializeDictionary();
        int bitsToSkip = 9;

        LzwBitReader bitInputStream = new LzwBitReader(rgCompressed);

        int previousCode = -1;
        while (true)
        {
            int code = bitInputStream.ReadBits(bitsToSkip);

            if (code == 257)
            {
                // End Of File
                break;
            }
            else if (code == 256)
            {
                // Code 256 discards all added entries, forgets the previous code and returns to
                // 9-bit codes.
                dictionary = InitializeDictionary(); //intialize the table.
                previousCode = -1;
                bitsToSkip = 9;
            }
            else
            {
                if (dictionary.TryGetValue(code, out byte[] rgStringFromCode))
                {
                    // code in dictionary
                    rgData.AddRange(rgStringFromCode);

                    // A known code adds the previous string plus the first byte of the current
                    // one; right after a reset there is no previous code, so nothing is added.
                    if (previousCode >= 0 && dictionary.Count < 4096)
                    {
                        byte[] rgPreviousString = dictionary[previousCode];
                        byte[] rgTemp = new byte[rgPreviousString.Length + 1];
                        Array.Copy(rgPreviousString, rgTemp, rgPreviousString.Length);
                        rgTemp[rgPreviousString.Length] = rgStringFromCode[0];
                        dictionary[dictionary.Count] = rgTemp;
                    }
                }
                else
                {
                    // code not in dictionary
                    if (previousCode < 0 || code != dictionary.Count)
                    {
                        // code cannot be decoded, stop reading
                        break;
                    }
                    // The only missing code accepted is the one about to be assigned; its string
                    // is the previous string plus that string's first byte. Example: a previous
                    // string AB gives ABA, which is output and stored.
                    byte[] rgPreviousString = dictionary[previousCode];
                    byte[] rgTemp = new byte[rgPreviousString.Length + 1];
                    Array.Copy(rgPreviousString, rgTemp, rgPreviousString.Length);
                    rgTemp[rgPreviousString.Length] = rgPreviousString[0];
                    rgData.AddRange(rgTemp);
                    if (dictionary.Count < 4096)
                    {
                        dictionary[dictionary.Count] = rgTemp;
                    }
                }

                previousCode = code;

                // Code width follows table size. With noOffset true, the width becomes 10 bits
                // once the table holds 511 entries, 11 at 1023 and 12 at 2047; with noOffset false
                // each threshold is one higher (512, 1024, 2048). Example: adding code 510 makes
                // Count 511, so with noOffset true the next code is read in 10 bits.
                if (dictionary.Count >= 2047 + (noOffset ? 0 : 1))
                {
                    bitsToSkip = 12;
                }
                else if (dictionary.Count >= 1023 + (noOffset ? 0 : 1))
                {
                    bitsToSkip = 11;
                }
                else if (dictionary.Count >= 511 + (noOffset ? 0 : 1))
                {
                    bitsToSkip = 10;
                }
                else
                    bitsToSkip = 9;
            }
        }

        return rgData.ToArray();
    }

    /// <summary>
    /// Builds a fresh table with codes 0 to 255 as single bytes and null placeholders for 256 and
    /// 257, so that Count starts at 258.
    /// </summary>
    static Dictionary<int, byte[]> InitializeDictionary()
    {
        Dictionary<int, byte[]> dic = new Dictionary<int, byte[]>();

        for (int counter = 0; counter < 256; counter++)
            dic[counter] = new byte[1] { (byte)counter };

        dic[256] = null;
        dic[257] = null;

        return dic;
    }
}
