/// <summary>
/// Wraps an RsaEngine and strips block-type-2 padding from each block it decodes, returning only
/// the bytes after the first zero separator. The constructor rejects a null engine or one whose
/// bue() returns true. It then allocates one working buffer of the engine's output size and caches
/// the input size plus a usable output size ten bytes smaller. DecodeBlock has the engine write
/// into that shared buffer, checks the header and copies the payload out; Dispose releases the
/// engine.
/// </summary>
internal sealed class Pkcs1Unpadder : global::fv, global::System.IDisposable
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private global::RsaEngine engine;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly byte[] buffer;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int inputSize;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int outputSize;

    public Pkcs1Unpadder(global::RsaEngine rsaEngine)
    {
        if (rsaEngine == null)
        {
            throw new global::System.ArgumentNullException();
        }
        if (rsaEngine.bue())
        {
            throw new global::System.NotSupportedException();
        }
        engine = rsaEngine;
        // Reused by every Decode call, so each call overwrites the previous block and one instance
        // handles one block at a time.
        buffer = new byte[rsaEngine.GetOutputSize()];
        inputSize = ComputeInputSize();
        outputSize = ComputeOutputSize();
    }

    private int ComputeInputSize()
    {
        return engine.GetInputSize();
    }

    private int ComputeOutputSize()
    {
        // Ten bytes is the smallest header allowed: the type byte, at least eight padding bytes
        // and the zero separator. For example, a 128-byte block yields at most 118 bytes.
        return engine.GetOutputSize() - 10;
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public int GetInputSize()
    {
        return inputSize;
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public int GetOutputSize()
    {
        return outputSize;
    }

    public int DecodeBlock(byte[] input, int inputOffset, int inputLength, byte[] output, int outputOffset, global::System.Security.Cryptography.RandomNumberGenerator random)
    {
        return Decode(input, inputOffset, inputLength, output, outputOffset, random);
    }

    private int Decode(byte[] input, int inputOffset, int inputLength, byte[] output, int outputOffset, global::System.Security.Cryptography.RandomNumberGenerator random)
    {
        int start;
        int blockSize = engine.GetOutputSize();
        byte[] block = buffer;
        engine.DecodeBlock(input, inputOffset, inputLength, block, 0, random);
        byte blockType = block[0];
        bool badType = !(blockType == 2);
        // FindSeparator returns the index of the first zero after the type byte, or -1 when there
        // is none; after the increment, -1 becomes 0 and fails the length check.
        start = FindSeparator(blockType, block, 0, blockSize);
        ++start;
        // Requires type byte 2 and a separator at index 9 or later, which means at least eight
        // non-zero padding bytes; both conditions are evaluated before the single throw.
        if (badType | start < 10)
        {
            throw new global::System.InvalidOperationException(global::StringResolver.Lookup(966135077));
        }
        // The payload runs to the end of the block: with a 128-byte block and the separator at
        // index 20, start is 21 and 107 bytes are copied. The output array needs that much room at
        // outputOffset or BlockCopy throws.
        int length = blockSize - start;
        global::System.Buffer.BlockCopy(block, start, output, outputOffset, length);
        return length;
    }

    private static int FindSeparator(byte blockType, byte[] block, int offset, int length)
    {
        for (int index = offset + 1; index != offset + length; ++index)
        {
            if (block[index] == 0)
            {
                return index;
            }
        }
        return -1;
    }

    public void Dispose()
    {
        // Disposes the engine once and sets it to null, so repeated Dispose calls do nothing more,
        // but decoding afterwards fails on the null engine.
        if (engine != null)
        {
            engine.Dispose();
            engine = null;
        }
    }
}
