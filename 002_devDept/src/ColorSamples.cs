using System.Collections.Generic;

/// <summary>
/// Reads a block of sample values from a DataSource and keeps only the resulting doubles, stored as
/// interleaved pairs from the first two components (a0, b0, a1, b1, ...). A bit count of zero means
/// each value is rebuilt from two byte-mode index lists. A positive bit count means the values come
/// from masked index lists scaled against a palette read for the component count. The other decoded
/// parts reach the constructor but are not stored.
/// </summary>
internal sealed class ColorSamples
{
    private IList<double> values;

    public ColorSamples(int header, int componentCount, int bitCount, IList<IList<int>> highParts, IList<IList<int>> lowParts, IList<IList<int>> maskedParts, Palette palette, IList<double> values)
    {
        this.values = values;
    }

    public IList<double> GetValues()
    {
        return this.values;
    }

    public static ColorSamples Read(DataSource source)
    {
        BinaryReader2 reader = source.__nf763dc8f4f2d6ebe4c0b7b34();
        int header = reader.wxl();
        int componentCount = reader.wxq();
        int bitCount = reader.wxq();
        IList<IList<int>> highParts = new List<IList<int>>();
        IList<IList<int>> lowParts = new List<IList<int>>();
        IList<IList<int>> combinedParts = new List<IList<int>>();
        IList<IList<int>> maskedParts = new List<IList<int>>();
        Palette palette = null;
        IList<double> values = new List<double>();
        if (bitCount == 0)
        {
            for (int component = 0; component < componentCount; component++)
            {
                IList<int> high = IndexListReader.ReadIndicesMapped(source, ReadMode.Byte);
                IList<int> low = IndexListReader.ReadIndicesMapped(source, ReadMode.Byte);
                IList<int> combined = new List<int>();
                for (int index = 0; index < high.Count; index++)
                {
                    // Shifts the high list above bit 22 and ORs it with the low list. For example,
                    // high 3 and low 5 give 3 << 23 | 5 = 25165829; low values of 2^23 or more
                    // would overlap the high bits.
                    combined.Add(high[index] << 23 | low[index]);
                }
                highParts.Add(high);
                lowParts.Add(low);
                combinedParts.Add(combined);
            }

            // At least two components are needed here. Only the first two are used, and the second
            // list must be at least as long as the first.
            IList<int> first = combinedParts[0];
            IList<int> second = combinedParts[1];

            for (int index = 0; index < first.Count; index++)
            {
                values.Add(ArrayCopier.qdm(first[index]));
                values.Add(ArrayCopier.qdm(second[index]));
            }
        }
        else
        {
            // Zero was handled above, so this check only rejects negative counts.
            if (bitCount <= 0)
            {
                throw new System.ArgumentException("Number of bits cannot be negative or null." + bitCount.ToString());
            }

            palette = Palette.aael(source, componentCount);

            for (int component = 0; component < componentCount; component++)
            {
                maskedParts.Add(IndexListReader.ReadIndicesMasked(source, ReadMode.None));
            }

            IList<double> firstValues = ArrayCopier.qdl(maskedParts[0], palette.__n5520cac97267b2a67ccfeed1(), bitCount);
            IList<double> secondValues = ArrayCopier.qdl(maskedParts[1], palette.__n32d41c5b94d4687708f21774(), bitCount);
            for (int index = 0; index < firstValues.Count; index++)
            {
                values.Add(firstValues[index]);
                values.Add(secondValues[index]);
            }

            reader.wxo();
        }

        return new ColorSamples(header, componentCount, bitCount, highParts, lowParts, maskedParts, palette, values);
    }
}
