/*
 * Converts between plain arrays and a byte layout that is permuted and masked with a KeySchedule.
 * ScrambleBytes reads the raw bytes of a primitive array and reorders each 16-byte block using
 * permutation entries 0 to 15, then masks its four 32-bit words with Left, Top, Right and Bottom.
 * Whole 4-byte groups after that use entries 16 to 19 and Left, and a tail shorter than 4 bytes is
 * copied and masked with XorInt32Bounded. ScrambleToArray goes through the same block sizes but
 * masks first and then scatters each byte back to its permuted position in a typed array. Each
 * call asks the permutation callback at most once and zeroes the returned array and its scratch
 * buffers before returning.
 */
using System;

internal static class Scrambler
{
    public static byte[] ScrambleBytes(Array data, KeySchedule key, Func<byte[]> permutation)
    {
        if (data == null)
        {
            return null;
        }
        if (data.Length == 0)
        {
            return new byte[0];
        }
        // Buffer.ByteLength counts bytes, not elements, so an int[] of 5 elements gives 20; it
        // throws for arrays whose element type is not primitive.
        int length = System.Buffer.ByteLength(data);
        byte[] result = new byte[length];
        byte[] scratch = null;
        // A byte[] is read in place; other arrays are copied 16 or 4 bytes at a time into scratch,
        // because the permutation indexes bytes rather than elements.
        byte[] bytes = data as byte[];
        byte[] source;
        if (bytes != null)
        {
            source = bytes;
        }
        else
        {
            scratch = new byte[Math.Min(length, 16)];
            source = scratch;
        }
        int position = 0;
        byte[] order = null;
        // Example: 37 bytes give two 16-byte blocks (bytes 0 to 31), then one 4-byte group (32 to
        // 35), then a 1-byte tail (36).
        int blocks = length / 16;
        if (blocks > 0)
        {
            // The returned array is zeroed at the end, so the callback must hand out a new array
            // on each call and not a shared one.
            order = permutation();
            for (int i = 0; i < blocks; i++)
            {
                // baseIndex is the block start when reading the byte[] directly, and 0 when
                // reading scratch, which holds only the current block.
                int baseIndex = 0;
                if (bytes != null)
                {
                    baseIndex = position;
                }
                else
                {
                    System.Buffer.BlockCopy(data, position, scratch, 0, 16);
                }
                int target = position;
                // Output byte k takes input byte order[k], so each of order[0] to order[15] must
                // lie between 0 and 15.
                result[target++] = source[baseIndex + order[0]];
                result[target++] = source[baseIndex + order[1]];
                result[target++] = source[baseIndex + order[2]];
                result[target++] = source[baseIndex + order[3]];
                result[target++] = source[baseIndex + order[4]];
                result[target++] = source[baseIndex + order[5]];
                result[target++] = source[baseIndex + order[6]];
                result[target++] = source[baseIndex + order[7]];
                result[target++] = source[baseIndex + order[8]];
                result[target++] = source[baseIndex + order[9]];
                result[target++] = source[baseIndex + order[10]];
                result[target++] = source[baseIndex + order[11]];
                result[target++] = source[baseIndex + order[12]];
                result[target++] = source[baseIndex + order[13]];
                result[target++] = source[baseIndex + order[14]];
                result[target++] = source[baseIndex + order[15]];
                // Masking comes after the permutation and applies one key word to each 4-byte
                // quarter of the block.
                XorMask.XorInt32(result, position, key.Left);
                XorMask.XorInt32(result, position + 4, key.Top);
                XorMask.XorInt32(result, position + 8, key.Right);
                XorMask.XorInt32(result, position + 12, key.Bottom);
                position += 16;
            }
        }
        if (position < length)
        {
            // Leftover 4-byte groups reuse the same order array, so it needs at least 20 entries,
            // with order[16] to order[19] between 0 and 3.
            blocks = (length - position) / 4;
            if (blocks > 0)
            {
                if (order == null)
                {
                    order = permutation();
                }
                for (int j = 0; j < blocks; j++)
                {
                    int baseIndex = 0;
                    if (bytes != null)
                    {
                        baseIndex = position;
                    }
                    else
                    {
                        System.Buffer.BlockCopy(data, position, scratch, 0, 4);
                    }
                    int target = position;
                    result[target++] = source[baseIndex + order[16]];
                    result[target++] = source[baseIndex + order[17]];
                    result[target++] = source[baseIndex + order[18]];
                    result[target++] = source[baseIndex + order[19]];
                    XorMask.XorInt32(result, position, key.Left);
                    position += 4;
                }
            }
        }
        // Fewer than 4 bytes remain at this point; they stay in place, unpermuted, and are masked
        // through XorInt32Bounded because no full 4-byte word is left.
        int remaining = length - position;
        if (remaining > 0)
        {
            System.Buffer.BlockCopy(data, position, result, position, remaining);
            XorMask.XorInt32Bounded(result, position, key.Left);
        }
        if (order != null)
        {
            System.Array.Clear(order, 0, order.Length);
        }
        if (scratch != null)
        {
            System.Array.Clear(scratch, 0, scratch.Length);
        }
        return result;
    }

    /// <summary>
    /// offset is where the scrambled bytes start in source; an offset at or past the end returns an
    /// empty array. The element count is the byte count divided by ElementSizeCache&lt;T&gt;.Size,
    /// so 40 bytes give 10 ints.
    /// </summary>
    public static T[] ScrambleToArray<T>(byte[] source, int offset, KeySchedule key, Func<byte[]> permutation, bool fromLittleEndian)
    {
        if (source == null)
        {
            return null;
        }
        if (source.Length - offset <= 0)
        {
            return new T[0];
        }
        int length = source.Length - offset;
        int elementSize = ElementSizeCache<T>.Size;
        T[] result = new T[length / elementSize];
        int position = 0;
        // block holds the masked input. For a byte[] result the bytes are scattered straight into
        // it; for other element types they go into scratch and are then block-copied into result.
        byte[] block = new byte[Math.Min(length, 16)];
        byte[] scratch = null;
        byte[] target;
        if ((object)result is byte[])
        {
            target = (object)result as byte[];
        }
        else
        {
            scratch = new byte[block.Length];
            target = scratch;
        }
        byte[] order = null;
        int blocks = (length - position) / 16;
        if (blocks > 0)
        {
            order = permutation();
            for (int i = 0; i < blocks; i++)
            {
                // The steps run in reverse of ScrambleBytes: the copied block is unmasked first
                // and unpermuted second.
                System.Array.Copy(source, position + offset, block, 0, 16);
                XorMask.XorInt32(block, 0, key.Left);
                XorMask.XorInt32(block, 4, key.Top);
                XorMask.XorInt32(block, 8, key.Right);
                XorMask.XorInt32(block, 12, key.Bottom);
                int readIndex = 0;
                int baseIndex = 0;
                if (target == (object)result)
                {
                    baseIndex = position;
                }
                // Input byte k goes to position order[k], which undoes the gather in
                // ScrambleBytes, where output byte k came from order[k].
                target[baseIndex + order[0]] = block[readIndex++];
                target[baseIndex + order[1]] = block[readIndex++];
                target[baseIndex + order[2]] = block[readIndex++];
                target[baseIndex + order[3]] = block[readIndex++];
                target[baseIndex + order[4]] = block[readIndex++];
                target[baseIndex + order[5]] = block[readIndex++];
                target[baseIndex + order[6]] = block[readIndex++];
                target[baseIndex + order[7]] = block[readIndex++];
                target[baseIndex + order[8]] = block[readIndex++];
                target[baseIndex + order[9]] = block[readIndex++];
                target[baseIndex + order[10]] = block[readIndex++];
                target[baseIndex + order[11]] = block[readIndex++];
                target[baseIndex + order[12]] = block[readIndex++];
                target[baseIndex + order[13]] = block[readIndex++];
                target[baseIndex + order[14]] = block[readIndex++];
                target[baseIndex + order[15]] = block[readIndex++];
                if (target != (object)result)
                {
                    System.Buffer.BlockCopy(target, 0, result, position, 16);
                }
                position += 16;
            }
        }
        blocks = (length - position) / 4;
        if (blocks > 0)
        {
            if (order == null)
            {
                order = permutation();
            }
            for (int j = 0; j < blocks; j++)
            {
                System.Array.Copy(source, position + offset, block, 0, 4);
                XorMask.XorInt32(block, 0, key.Left);
                int readIndex = 0;
                int baseIndex = 0;
                if (target == (object)result)
                {
                    baseIndex = position;
                }
                target[baseIndex + order[16]] = block[readIndex++];
                target[baseIndex + order[17]] = block[readIndex++];
                target[baseIndex + order[18]] = block[readIndex++];
                target[baseIndex + order[19]] = block[readIndex++];
                if (target != (object)result)
                {
                    System.Buffer.BlockCopy(scratch, 0, result, position, 4);
                }
                position += 4;
            }
        }
        // The short tail is only masked and copied, matching how ScrambleBytes handled it.
        int remaining = length - position;
        if (remaining > 0)
        {
            System.Array.Copy(source, position + offset, block, 0, remaining);
            XorMask.XorInt32Bounded(block, 0, key.Left);
            System.Buffer.BlockCopy(block, 0, result, position, remaining);
        }
        if (order != null)
        {
            System.Array.Clear(order, 0, order.Length);
        }
        System.Array.Clear(block, 0, block.Length);
        if (scratch != null)
        {
            System.Array.Clear(scratch, 0, scratch.Length);
        }
        // Bytes are swapped only when the data is marked little-endian, the machine is big-endian,
        // there is at least one element, and elements are wider than one byte.
        if (fromLittleEndian && !System.BitConverter.IsLittleEndian && result.Length != 0 && elementSize != 1)
        {
            SwapByteOrder(result);
        }
        return result;
    }

    /// <summary>
    /// Reverses the bytes of each element in place; for example, int bytes 01 02 03 04 become 04 03
    /// 02 01. Float and double are converted through the ByteConverter helpers instead when the
    /// BitLayoutProbe or DoubleBits check fails.
    /// </summary>
    private static void SwapByteOrder<T>(T[] data)
    {
        int size = ElementSizeCache<T>.Size;
        if (size == 1)
        {
            return;
        }
        byte[] element = new byte[size];
        byte[] reversed = new byte[size];
        for (int i = 0; i < data.Length; i++)
        {
            System.Buffer.BlockCopy(data, i * size, element, 0, size);
            if ((object)typeof(T) == typeof(float) && !BitLayoutProbe.IsExpectedLayout)
            {
                data[i] = (T)(object)ByteConverter.ToSingleSwapped(element, 0);
            }
            else if ((object)typeof(T) == typeof(double) && !DoubleBits.BitPatternMatches)
            {
                data[i] = (T)(object)ByteConverter.ToDoubleSwapped(element, 0);
            }
            else
            {
                for (int j = 0; j < size; j++)
                {
                    reversed[size - j - 1] = element[j];
                }
                System.Buffer.BlockCopy(reversed, 0, data, i * size, size);
            }
        }
        System.Array.Clear(element, 0, element.Length);
        System.Array.Clear(reversed, 0, reversed.Length);
    }
}
