/*
 * Computes HMAC on top of a HashEngine. Initialize builds the inner and outer padded keys, then
 * snapshots the outer key's state and the state after the inner key. HashCore streams message
 * bytes into the inner hash. HashFinal finishes the inner and outer hashes, then restores the
 * inner snapshot so the next message can follow without another Initialize. Initialize must be
 * called before HashCore or HashFinal.
 */
using System;

internal sealed class HmacState
{
    // k ipad and opad as defined in RFC 2104
    private readonly byte[] innerPad;
    /// <summary>
    /// The hashSize bytes after the padded key hold the inner digest during HashFinal.
    /// </summary>
    private readonly byte[] outerPad;
    private readonly int hashSize;
    private readonly int blockSize;

    private HashEngine innerState;
    private HashEngine outerState;

    private readonly HashEngine hash = new HashEngine();

    public HmacState()
    {
        hashSize = hash.GetHashSize();
        blockSize = hash.GetBlockSize();
        innerPad = new byte[blockSize];
        outerPad = new byte[blockSize + hashSize];
    }

    // HMAC initialization.
    public void Initialize(byte[] key)
    {
        hash.Reset();
        int keylen = key.Length;

        // Hash key if it's too long or pad it with zeros
        if (keylen > blockSize)
        {
            // A key longer than a block is replaced by its hash, written into innerPad and counted
            // as hashSize bytes; a null key throws.
            hash.Update(key, 0, keylen);
            hash.Finish(innerPad, 0);
            keylen = hashSize;
        }
        else
        {
            Array.Copy(key, 0, innerPad, 0, keylen);
        }
        // Zero pad the key if neceassary
        Array.Clear(innerPad, keylen, blockSize - keylen);
        // Make two copies of the key
        Array.Copy(innerPad, 0, outerPad, 0, blockSize);
        // XOR ipad into key
        ApplyPad(innerPad, blockSize, 0x36);   
        ApplyPad(outerPad, blockSize, 0x5C); // XOR opad into key

        // Compute intermediate hashes
        outerState = hash.CloneState();
        // outerState is a separate engine that has absorbed only the outer key block; hash then
        // absorbs the inner key block, and that point is saved as innerState.
        outerState.Update(outerPad, 0, blockSize);
        hash.Update(innerPad, 0, innerPad.Length);
        innerState = hash.CloneState();
    }

    public int HashSize()
    {
        return hashSize;
    }

    public void HashCore(byte[] buffer, int offset, int count)
    {
        hash.Update(buffer, offset, count);
    }

    public int HashFinal(byte[] destination, int offset)
    {
        // Complete the inner hash
        hash.Finish(outerPad, blockSize);
        
        // Complete the outer hash
        hash.RestoreState(outerState);
        // The inner digest, kept after the key in outerPad, is fed into the outer state to produce
        // the final value.
        hash.Update(outerPad, blockSize, hash.GetHashSize());

        // Finalize the main hash algorithm and get its hash.
        int returnValue = hash.Finish(destination, offset);

        // Clear the outer-hash temporary storage
        Array.Clear(outerPad, blockSize, hashSize);
        // Returns to the state just after the inner key, so the next HashCore starts a new message
        // under the same key.
        hash.RestoreState(innerState);

        return returnValue;
    }

    // applies a mask (either ipad or opad) into the first numBytesToHash bytes of 
    // the passed array.
    private static void ApplyPad(byte[] key, int numBytesToHash, byte paddingValue)
    {
        // Both pads cover exactly blockSize bytes; the digest area in outerPad is left untouched.
        for (int i = 0; i < numBytesToHash; i++)
        {
            key[i] = (byte)(key[i] ^ paddingValue);
        }
    }
}
