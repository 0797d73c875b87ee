using System;

internal sealed class SampleUnpacker<T0> : BlockTransform where T0 : struct
{
    protected bool HasRange;
    protected long MinValue;
    protected long SignedOffset;
    protected double ScaleFactor;
    protected double ScaleBias;
    protected uint BitsPerSample;
    protected object SampleMask;
    protected static string SampleTypeName;
    public SampleUnpacker(bool hasRange, uint stride, BufferAttribute buffer, long minValue, long signedOffset, double scaleFactor, double scaleBias, ulong limit, string sampleTypeName = "") : base(stride, buffer, SampleUnpacker<T0>.GetTypeSize(sampleTypeName), limit)
    {
        HasRange = hasRange;
        MinValue = minValue;
        SignedOffset = signedOffset;
        ScaleFactor = scaleFactor;
        ScaleBias = scaleBias;
        SampleUnpacker<T0>.SampleTypeName = sampleTypeName;
        ArchiveReader reader = buffer.Data.udh();
        BitsPerSample = reader.FloorLog2(MinValue, SignedOffset);
        // C# masks a ulong shift count to its low six bits, so 1ul << 64 would equal 1ul << 0 and
        // the mask would come out as 0; the 64-bit width is therefore special-cased to all ones.
        // For 5 bits the mask is (1 << 5) - 1 = 31.
        SampleMask = (BitsPerSample == 64u ? (object)ulong.MaxValue : (object)((1ul << (int)BitsPerSample) - 1ul));
    }
    protected static readonly ulong SampleBits = (ulong)System.Runtime.CompilerServices.Unsafe.SizeOf<T0>() * 8ul;
    /// <summary>
    ///     Retrieves the size in bytes of the primitive type named by <paramref name="typeName"/>.
    /// </summary>
    /// <returns>The size in bytes, or 0 when the type is not recognized.</returns>
    private static uint GetTypeSize(string typeName)
    {
        if (typeName == StringResources.GetString(922957945))
        {
            return 1u;
        }
        if (typeName == StringResources.GetString(922957933))
        {
            return 2u;
        }
        if (typeName == StringResources.GetString(922957920))
        {
            return 4u;
        }
        if (typeName == StringResources.GetString(922957907))
        {
            return 8u;
        }
        return 0u;
    }
    public override ulong TransformBlock(byte[] data, ulong offsetStart, ulong offsetEnd)
    {
        // Only as many samples as remain in Source are taken, even when the bit span would hold
        // more.
        ulong available = Source.udc() - Source.udj();
        ulong span = offsetEnd - offsetStart;
        // Number of whole samples that fit in the bit span, for example 40 bits at 5 bits per
        // sample gives 8. A zero span or a zero width gives 0 and nothing is unpacked.
        ulong fitting = (ulong)((span != 0ul && BitsPerSample != 0u) ? (long)(span / BitsPerSample) : 0L);
        ulong count = System.Math.Min(available, fitting);
        // Clamps the count so that Total never goes past Limit across repeated calls.
        if (count > Limit - Total)
        {
            count = Limit - Total;
        }
        // One slot per packed word of T0. A trailing partial word, or a type name that GetTypeSize
        // does not recognize, gives a size that does not match the bytes read below.
        T0[] samples = new T0[data.Length / (long)SampleUnpacker<T0>.GetTypeSize(SampleUnpacker<T0>.SampleTypeName)];
        int index = 0;
        using (System.IO.MemoryStream stream = new System.IO.MemoryStream(data))
        using (System.IO.BinaryReader reader = new System.IO.BinaryReader(stream))
        {
            // Reads the whole buffer as little-endian words of T0. Any other element type stops
            // the loop at once and leaves the array zeroed.
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                object value;
                if (typeof(T0) == typeof(ushort))
                {
                    value = reader.ReadUInt16();
                }
                else if (typeof(T0) == typeof(byte))
                {
                    value = reader.ReadByte();
                }
                else if (typeof(T0) == typeof(uint))
                {
                    value = reader.ReadUInt32();
                }
                else if (typeof(T0) == typeof(ulong))
                {
                    value = reader.ReadUInt64();
                }
                else
                {
                    break;
                }
                samples[index] = (T0)value;
                index = index + 1;
            }
        }
        int sampleIndex = 0;
        ulong bitOffset = offsetStart;
        UnpackSamples(samples, ref sampleIndex, ref bitOffset, ref count);
        Total = Total + count;
        // Returns the number of bits consumed, so the caller can advance offsetStart by exactly
        // count * BitsPerSample.
        return count * BitsPerSample;
    }
    /// <summary>
    /// Extracts count samples of BitsPerSample bits each, LSB first, starting bitOffset bits into
    /// samples[index]. Both cursors are passed by ref so that they end just past the last sample.
    /// Each step assumes BitsPerSample is no larger than the word width of T0.
    /// </summary>
    private void UnpackSamples(T0[] samples, ref int index, ref ulong bitOffset, ref ulong count)
    {
        {
            byte byteValue;
            ushort shortValue;
            uint intValue;
            ulong longValue;
            int i = 0;
            for (; i < (int)count; i++)
            {
                byte byteWord;
                ushort shortWord;
                uint intWord;
                ulong longWord;
                long byteSample, shortSample, intSample, longSample;
                if (typeof(T0) == typeof(byte))
                {
                    byteWord = (byte)(object)samples[index];
                    byteValue = 0;
                    if (bitOffset == 0ul)
                    {
                        byteValue = byteWord;
                    }
                    else
                    {
                        // The sample lies wholly inside the current word, so a right shift brings
                        // it down to bit 0.
                        if (bitOffset + BitsPerSample <= SampleUnpacker<T0>.SampleBits)
                        {
                            byteValue = (byte)(byteWord >> (int)bitOffset);
                        }
                        else
                        {
                            // The sample straddles two words. The low part comes from the top of
                            // this word and the high part from the bottom of the next. This reads
                            // samples[index + 1], so the packed data must hold that following
                            // word. With 8-bit words, a 5-bit width and bitOffset 6, the result is
                            // (next << 2) | (word >> 6), then masked to 5 bits.
                            byte nextByte = (byte)(object)samples[index + 1];
                            int byteShift = (int)bitOffset;
                            int byteRest = (int)(SampleUnpacker<T0>.SampleBits - bitOffset);
                            byteValue = (byte)((nextByte << byteRest) | (byteWord >> byteShift));
                        }
                    }
                    byteValue = (byte)(byteValue & System.Convert.ToByte(SampleMask));
                    // Narrow samples are stored as unsigned distances from MinValue, so adding it
                    // restores the value.
                    byteSample = MinValue + byteValue;
                    if (HasRange)
                    {
                        // With a range, udn also receives the scale factor and bias. Without one,
                        // the raw integer is passed on.
                        Source.udn(byteSample, ScaleFactor, ScaleBias);
                    }
                    else
                    {
                        Source.udn(byteSample);
                    }
                    bitOffset = bitOffset + BitsPerSample;
                    // When the cursor crosses the word boundary, it moves to the next word and
                    // keeps the leftover bit position, for example 6 + 5 = 11 becomes 3 in the
                    // next byte.
                    if (bitOffset >= 8ul)
                    {
                        bitOffset = bitOffset - 8ul;
                        index = index + 1;
                    }
                }
                else
                {
                    if (typeof(T0) == typeof(ushort))
                    {
                        shortWord = (ushort)(object)samples[index];
                        shortValue = 0;
                        if (bitOffset == 0ul)
                        {
                            shortValue = shortWord;
                        }
                        else
                        {
                            if (bitOffset + BitsPerSample <= SampleUnpacker<T0>.SampleBits)
                            {
                                shortValue = (ushort)(shortWord >> (int)bitOffset);
                            }
                            else
                            {
                                ushort nextShort = (ushort)(object)samples[index + 1];
                                int shortShift = (int)bitOffset;
                                int shortRest = (int)(SampleUnpacker<T0>.SampleBits - bitOffset);
                                shortValue = (ushort)((nextShort << shortRest) | (shortWord >> shortShift));
                            }
                        }
                        shortValue = (ushort)(shortValue & System.Convert.ToUInt16(SampleMask));
                        shortSample = MinValue + shortValue;
                        if (HasRange)
                        {
                            Source.udn(shortSample, ScaleFactor, ScaleBias);
                        }
                        else
                        {
                            Source.udn(shortSample);
                        }
                        bitOffset = bitOffset + BitsPerSample;
                        if (bitOffset >= 16ul)
                        {
                            bitOffset = bitOffset - 16ul;
                            index = index + 1;
                        }
                    }
                    else
                    {
                        if (typeof(T0) == typeof(uint))
                        {
                            intWord = (uint)(object)samples[index];
                            intValue = 0u;
                            if (bitOffset == 0ul)
                            {
                                intValue = intWord;
                            }
                            else
                            {
                                if (bitOffset + BitsPerSample <= SampleUnpacker<T0>.SampleBits)
                                {
                                    intValue = intWord >> (int)bitOffset;
                                }
                                else
                                {
                                    uint nextInt = (uint)(object)samples[index + 1];
                                    int intShift = (int)bitOffset;
                                    int intRest = (int)(SampleUnpacker<T0>.SampleBits - bitOffset);
                                    intValue = (uint)((nextInt << intRest) | (intWord >> intShift));
                                }
                            }
                            intValue &= System.Convert.ToUInt32(SampleMask);
                            intSample = MinValue + intValue;
                            if (HasRange)
                            {
                                Source.udn(intSample, ScaleFactor, ScaleBias);
                            }
                            else
                            {
                                Source.udn(intSample);
                            }
                            bitOffset = bitOffset + BitsPerSample;
                            if (bitOffset >= 32ul)
                            {
                                bitOffset = bitOffset - 32ul;
                                index = index + 1;
                            }
                        }
                        else
                        {
                            if (typeof(T0) == typeof(ulong))
                            {
                                longWord = (ulong)(object)samples[index];
                                longValue = 0ul;
                                if (bitOffset == 0ul)
                                {
                                    longValue = longWord;
                                }
                                else
                                {
                                    if (bitOffset + BitsPerSample <= SampleUnpacker<T0>.SampleBits)
                                    {
                                        longValue = longWord >> (int)bitOffset;
                                    }
                                    else
                                    {
                                        ulong nextLong = (ulong)(object)samples[index + 1];
                                        int longShift = (int)bitOffset;
                                        int longRest = (int)(SampleUnpacker<T0>.SampleBits - bitOffset);
                                        longValue = (ulong)((nextLong << longRest) | (longWord >> longShift));
                                    }
                                }
                                longValue &= System.Convert.ToUInt64(SampleMask);
                                // The 64-bit path uses SignedOffset instead of MinValue as the
                                // base. The cast to long reinterprets the top bit as a sign.
                                longSample = SignedOffset + (long)longValue;
                                if (HasRange)
                                {
                                    Source.udn(longSample, ScaleFactor, ScaleBias);
                                }
                                else
                                {
                                    Source.udn(longSample);
                                }
                                bitOffset = bitOffset + BitsPerSample;
                                if (bitOffset >= 64ul)
                                {
                                    bitOffset = bitOffset - 64ul;
                                    index = index + 1;
                                }
                            }
                            else
                            {
                                // Only byte, ushort, uint and ulong words are supported.
                                throw new System.NotSupportedException(StringResources.GetString(922957894) + typeof(T0));
                            }
                        }
                    }
                }
            }
        }
    }
}
