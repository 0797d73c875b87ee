/*
 * Declares cipher, hash, random-transform, stream and factory contracts as signatures only, plus
 * two plain value structs, Size2D and FileHeader3, whose fields are hidden from the debugger. The
 * cipher and hash contracts share a pattern: Configure takes a direction flag and a CipherOptions,
 * then block or range calls do the work, and Reset is available to clear state.
 * System.Security.Cryptography is imported for the RandomNumberGenerator parameter of
 * EncryptWithRandom.
 */
using System;
using System.Security.Cryptography;

internal interface ICipherTransform
{
    string Describe();
    /// <summary>
    /// The bool picks the direction and the CipherOptions carries the settings, so implementers
    /// must be configured before any TransformBlock call.
    /// </summary>
    void Configure(bool forEncryption, CipherOptions parameters);
    int GetBlockSize();
    bool CanReuseTransform();
    int TransformBlock(byte[] input, int inputOffset, byte[] output, int outputOffset);
    void Reset();
}

namespace RawGeometry
{
internal struct Size2D
{
    /// <summary>
    /// DebuggerBrowsableState.Never hides the field from the debugger's variable windows; read it
    /// through a watch expression instead.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Width;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Height;
}
}

internal interface IRandomTransform
{
    int GetInputBlockSize();
    int GetOutputBlockSize();
    /// <summary>
    /// The caller supplies the random source, so implementations draw randomness from that
    /// RandomNumberGenerator rather than creating their own.
    /// </summary>
    int EncryptWithRandom(byte[] input, int inputOffset, int inputLength, byte[] output, int outputOffset, RandomNumberGenerator random);
}

internal interface IStreamFlusher
{
    void Flush();
    string Describe();
    int WriteBlock(byte[] buffer, int offset);
    int ReadBlock(byte[] buffer);
}

internal interface IBufferStreamReader
{
    /// <summary>
    /// This interface's GetLength returns long, while IBinaryStream.GetLength returns int, so
    /// lengths from the two cannot be assumed interchangeable.
    /// </summary>
    int GetPosition();
    byte[] GetBuffer();
    long GetLength();
}

/// <summary>
/// Extends IDisposable, so instances and the streams returned by Duplicate can be wrapped in a
/// using statement.
/// </summary>
internal interface IBinaryStream : IDisposable
{
    int GetLength();
    /// <summary>
    /// Because the parameter is out, the implementation must assign value before returning, and the
    /// caller's prior value is ignored.
    /// </summary>
    void TryReadByte(int position, out byte value);
    /// <summary>
    /// Because the parameter is ref, the caller must initialise value before the call, and the
    /// implementation may read or overwrite it.
    /// </summary>
    void ReadByteInto(int position, ref byte value);
    void Flush();
    IBinaryStream Duplicate();
}

internal interface IHashTransform
{
    string Describe();
    /// <summary>
    /// Mirrors ICipherTransform.Configure, with the flag choosing signing or verification instead
    /// of encryption or decryption.
    /// </summary>
    void Configure(bool forSigning, CipherOptions parameters);
    int GetHashSize();
    int GetOutputSize(int inputLength);
    int GetInputSize(int outputLength);
    byte[] ComputeHash(byte[] input);
    byte[] ComputeHashRange(byte[] input, int offset, int length);
    int CompareHash(byte[] expected, byte[] actual, int offset);
    int HashBlock(byte[] input, int inputOffset, int inputLength, byte[] output, int outputOffset);
    byte[] Finish();
    byte[] UpdateHash(byte[] input);
    byte[] UpdateHashRange(byte[] input, int offset, int length);
    int ReadHash(byte[] output, int offset);
    int VerifyHash(byte[] expected, byte[] actual, int offset);
    int HashRangeInto(byte[] input, int inputOffset, int inputLength, byte[] output, int outputOffset);
    void Reset();
}

internal interface ISessionFactory
{
    IBodyModel CreateBody(IDocumentModel document);
    /// <summary>
    /// The overload taking BuildOptions lets callers pass options; the other overload takes only
    /// the document.
    /// </summary>
    IBodyModel CreateBody(IDocumentModel document, BuildOptions options);
}

internal interface IResourceProvider
{
    ISurfaceKeyAccessor GetResource();
}

/// <summary>
/// Fields appear in declaration order and all default to zero when the struct is created with
/// default or new.
/// </summary>
internal struct FileHeader3
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public short Major;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public short Minor;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public short Build;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public short Revision;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public short Level;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Offset;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Length;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Capacity;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Reserved1;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Reserved2;
}
