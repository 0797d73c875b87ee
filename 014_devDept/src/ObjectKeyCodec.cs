/*
 * Derives a key from an integer and a 64-bit count. The integer becomes big-endian salt bytes and
 * the count eight big-endian bytes. KeyDerivation expands them to the processor's input size. The
 * first eight bytes are then replaced by the salt, right-aligned after zero bytes. BlockMixer
 * mixes the whole-word prefix with the count bytes, and the IBlockProcessor turns the result into
 * a key of its output size.
 */
using System;

internal static class ObjectKeyCodec
{
    public static byte[] EncodeWithKey(
        Object param,
        ulong itCount,
        IBlockProcessor cipherAlgorithm)
    {
        byte[] salt = ToKeyBytes(param);
        byte[] iterationCount = UInt64ToBytes(itCount);
        return EncodeBytes(salt, iterationCount, cipherAlgorithm);
    }

    public static byte[] EncodeBytes(byte[] salt, byte[] iterationCount, IBlockProcessor cipherAlgorithm)
    {
        // Through ChooseIterationCount, a four-byte salt from Int32 or UInt32 gets 200 iterations
        // and an eight-byte salt gets 1.
        int hashIterationCount = ChooseIterationCount(salt.Length);

        byte[] derivedSalt = new KeyDerivation(salt, iterationCount, hashIterationCount).GetBytes(cipherAlgorithm.GetInputSize());

        // Now, fill out the first 8 bytes with the salt
        Array.Clear(derivedSalt, 0, 8);
        // The salt ends at byte 8, so a four-byte salt lands at bytes 4–7 after four zeros. The
        // derived output must hold at least 8 bytes, and a salt longer than 8 would give a
        // negative offset, which BlockCopy rejects.
        Buffer.BlockCopy(salt, 0, derivedSalt, 8 - salt.Length, salt.Length);
        // The length is rounded down to a multiple of 4, so 22 bytes gives 20 and a trailing
        // partial word is not mixed.
        BlockMixer.Apply(
            derivedSalt,
            0,
            derivedSalt.Length / 4 * 4,
            iterationCount);

        byte[] derivedKey = new byte[cipherAlgorithm.GetOutputSize()];

        cipherAlgorithm.ProcessBlock(
            derivedSalt,
            0,
            derivedSalt.Length,
            derivedKey,
            0);

        return derivedKey;
    }

    private static int ChooseIterationCount(int saltLength)
    {
        if (saltLength < 8)
        {
            return 200;
        }

        return 1;
    }

    /// <summary>
    /// Matches the exact boxed type, so only Int32, UInt32, Int64 and UInt64 are accepted; a boxed
    /// short, another type or null throws InvalidOperationException.
    /// </summary>
    public static byte[] ToKeyBytes(Object cborNativeObject)
    {
        switch (cborNativeObject)
        {
            case Int32 int32Value: return Int32ToBytes(int32Value);
            case UInt32 uint32Value: return UInt32ToBytes(uint32Value);
            case Int64 int64Value: return Int64ToBytes(int64Value);
            case UInt64 uint64Value: return UInt64ToBytes(uint64Value);
        }

        throw new InvalidOperationException();
    }

    /// <summary>
    /// Most significant byte first, so 0x01020304 gives 01 02 03 04 and -1 gives FF FF FF FF; the
    /// other three converters follow the same order.
    /// </summary>
    private static byte[] Int32ToBytes(Int32 value)
    {
        byte[] output = new byte[4];

        unchecked
        {
            output[3] = (byte)value;
            output[2] = (byte)(value >> 8);
            output[1] = (byte)(value >> 16);
            output[0] = (byte)(value >> 24);
        }

        return output;
    }

    private static byte[] UInt32ToBytes(UInt32 value)
    {
        byte[] output = new byte[4];

        unchecked
        {
            output[3] = (byte)value;
            output[2] = (byte)(value >> 8);
            output[1] = (byte)(value >> 16);
            output[0] = (byte)(value >> 24);
        }

        return output;
    }

    private static byte[] Int64ToBytes(Int64 value)
    {
        byte[] output = new byte[8];

        unchecked
        {
            output[7] = (byte)value;
            output[6] = (byte)(value >> 8);
            output[5] = (byte)(value >> 16);
            output[4] = (byte)(value >> 24);
            output[3] = (byte)(value >> 32);
            output[2] = (byte)(value >> 40);
            output[1] = (byte)(value >> 48);
            output[0] = (byte)(value >> 56);
        }

        return output;
    }

    private static byte[] UInt64ToBytes(UInt64 value)
    {
        byte[] output = new byte[8];

        unchecked
        {
            output[7] = (byte)value;
            output[6] = (byte)(value >> 8);
            output[5] = (byte)(value >> 16);
            output[4] = (byte)(value >> 24);
            output[3] = (byte)(value >> 32);
            output[2] = (byte)(value >> 40);
            output[1] = (byte)(value >> 48);
            output[0] = (byte)(value >> 56);
        }

        return output;
    }
}
