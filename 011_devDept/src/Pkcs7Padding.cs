using System;
using System.IO;
using System.Security.Cryptography;

internal sealed class Pkcs7Padding : IStreamFlusher {    public Pkcs7Padding() {
    }
    public void Flush() {
    }
    public string Describe() {        return StringResources.GetString(923161705);
    }
    /// <summary>
    /// Fills from b to the end of the block with the count of filled bytes. With a 16-byte block
    /// and b = 13, three bytes of value 3 are written. With b = 0, the whole block becomes sixteen
    /// bytes of value 16, so at least one byte is always padding.
    /// </summary>
    public int WriteBlock(byte[] a, int b) {        byte c = (byte)(a.Length - b);        for (; b < a.Length; b++) {            a[b] = c;        }        return c;    }
    /// <summary>
    /// The last byte gives the pad count. It must be between 1 and the block length, and every one
    /// of the last b bytes must equal it, or a PaddingException is thrown. The return value is the
    /// number of bytes to strip.
    /// </summary>
    public int ReadBlock(byte[] a) {        int b = a[a.Length - 1];        if (b < 1 || b > a.Length) {            throw new PaddingException(StringResources.GetString(923161693));        }        for (int i = 1; i <= b; i++) {            if (a[a.Length - i] != b) {                throw new PaddingException(StringResources.GetString(923161693));            }        }        return b;    }
}
