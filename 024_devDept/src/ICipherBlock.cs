using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
internal interface ICipherBlock
{
    int GetBlockSize();

    int GetKeySize();

    /// <summary>
    /// The caller supplies the random source, so the same block can be driven by different
    /// generators. count bytes are read starting at inputOffset. The return value is an int count.
    /// </summary>
    int EncryptWithRng(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, System.Security.Cryptography.RandomNumberGenerator rng);
}
