/*
 * Reads an integer list from a reader's byte stream, then undoes a prediction filter on it.
 * ReadValues starts with an encoding byte: 0 means a count followed by raw 32-bit values.
 * Encodings 1 to 3 read a start value, counts and a run of 4-byte words, gather the bytes into one
 * array and pass them to one of three decoders. Encodings 2 and 3 first read a header and,
 * optionally, a nested list read by recursion. DecodeList and DecodeMasked then run the result
 * through ApplyPredictor, and DecodeMasked keeps only the low 16 bits.
 */
using System;
using System.Collections.Generic;

internal sealed class ValueDecoder
{
    private static IList<int> ReadValues(Reader reader)
    {
        ByteReader input = reader.Data;
        int encoding = input.ReadByte();
        // Any other encoding byte is rejected before anything more is read.
        if (encoding < 0 || encoding > 3)
            throw new ArgumentException(StringLookup.GetString(1159825658) + encoding.ToString());

        if (encoding == 0)
        {
            List<int> plain = new List<int>();
            int count = input.ReadInt32();
            // count is not checked, so a negative count returns an empty list.
            for (int i = 0; i < count; i++)
                plain.Add(input.ReadInt32());
            return plain;
        }

        HeaderInfo header = null;
        IList<int> nested = null;
        if (encoding == 2 || encoding == 3)
        {
            header = HeaderInfo.Read(reader);
            // A positive flag means a nested list follows, and it is decoded recursively before
            // this level's counts are read.
            if (input.ReadInt32() > 0)
                nested = ReadValues(reader);
        }

        int startValue = input.ReadInt32();
        int valueCount = input.ReadInt32();
        int secondCount = valueCount;
        // A separate second count is read only when the header reports more than one channel;
        // otherwise it equals valueCount.
        if (header != null && header.ChannelCount > 1)
            secondCount = input.ReadInt32();

        int wordCount = input.ReadInt32();
        // The bound keeps wordCount * 4 bytes within int range.
        if (wordCount < 0 || wordCount > int.MaxValue / 4)
            throw new ArgumentException("Invalid word count: " + wordCount.ToString());

        List<byte> data = new List<byte>();
        for (int w = 0; w < wordCount; w++)
        {
            byte[] word = input.ReadBytes(4);
            // Big-endian words have their bytes reversed, so the array holds every word in
            // little-endian byte order.
            if (input.GetByteOrder() == ByteOrder.BigEndian)
            {
                data.Add(word[3]);
                data.Add(word[2]);
                data.Add(word[1]);
                data.Add(word[0]);
            }
            else
            {
                data.Add(word[0]);
                data.Add(word[1]);
                data.Add(word[2]);
                data.Add(word[3]);
            }
        }

        DecodeParams parameters = new DecodeParams(data.ToArray(), startValue, valueCount, secondCount, header, nested);
        IList<int> values = new List<int>();
        switch (encoding)
        {
            case 1:
                values = SequenceDecoder.Decode(parameters);
                break;
            case 2:
                values = AdaptiveDecoder.Decode(parameters);
                break;
            case 3:
                values = ArithmeticDecoder.Decode(parameters);
                break;
        }

        // Each decoder must yield exactly valueCount entries, or decoding fails.
        if (values.Count != valueCount)
            throw new ArgumentException(StringLookup.GetString(1159825179) + values.Count.ToString() + StringLookup.GetString(1159761738) + valueCount.ToString());

        return values;
    }

    public static IList<int> DecodeList(Reader reader, FilterMode mode)
    {
        return ApplyPredictor(ReadValues(reader), mode);
    }

    public static IList<int> DecodeMasked(Reader reader, FilterMode mode)
    {
        IList<int> values = ApplyPredictor(ReadValues(reader), mode);
        for (int i = 0; i < values.Count; i++)
            values[i] = values[i] & 0xFFFF;
        return values;
    }

    public static IList<int> ApplyPredictor(IList<int> values, FilterMode mode)
    {
        int count = values.Count;
        IList<int> result = new List<int>();
        for (int i = 0; i < count; i++)
        {
            if (mode == FilterMode.None)
            {
                result.Add(values[i]);
            }
            else if (i < 4)
            {
                // The first four values pass through unchanged because Predict reads back as far
                // as four earlier outputs.
                result.Add(values[i]);
            }
            else
            {
                // Prediction reads the already reconstructed outputs in result, not the raw
                // inputs, so each value builds on those decoded before it.
                int predicted = Predict(result, i, mode);
                // Xor modes combine with exclusive or; all other modes add the prediction, with
                // int overflow wrapping silently.
                if (mode == FilterMode.XorPrevious || mode == FilterMode.XorSecondPrevious)
                    result.Add(values[i] ^ predicted);
                else
                    result.Add(values[i] + predicted);
            }
        }
        return result;
    }

    private static int Predict(IList<int> decoded, int index, FilterMode mode)
    {
        int previous = decoded[index - 1];
        int secondPrevious = decoded[index - 2];
        int fourthPrevious = decoded[index - 4];
        switch (mode)
        {
            case FilterMode.Previous:
            case FilterMode.XorPrevious:
                return previous;
            case FilterMode.SecondPrevious:
            case FilterMode.XorSecondPrevious:
                return secondPrevious;
            case FilterMode.Linear:
                // Example: previous 10 and second previous 7 predict 13.
                return previous + (previous - secondPrevious);
            case FilterMode.LinearSecond:
                return secondPrevious + (secondPrevious - fourthPrevious);
            case FilterMode.ClampedLinear:
                // Example: secondPrevious 20 and fourthPrevious 15 give slope 5, within range, so
                // the prediction is 25; fourthPrevious 5 gives slope 15, so it falls back to 22.
                if (secondPrevious - fourthPrevious < 8 && secondPrevious - fourthPrevious > -8)
                    return secondPrevious + (secondPrevious - fourthPrevious);
                return secondPrevious + 2;
            case FilterMode.Index:
                // Index mode predicts the position itself, so stored values are offsets from their
                // index.
                return index;
            default:
                // Unlisted modes behave like Previous.
                return previous;
        }
    }
}
