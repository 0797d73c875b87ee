/*
 * Declares six internal contracts that nothing here implements: a block cipher with one-shot,
 * segment and into-buffer encrypt and decrypt calls plus Finish and Reset, a hash digest, a stream
 * processor, key metadata, a disposable byte buffer and a block padder that takes a
 * RandomNumberGenerator.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

internal interface ICipher
{
	string GetAlgorithmName();
	void Initialize(bool a, CipherMode b);
	int GetBlockSize();
	int GetOutputSize(int a);
	int GetInputSize(int a);
	byte[] Encrypt(byte[] a);
	byte[] EncryptSegment(byte[] a, int b, int c);
	int EncryptInto(byte[] a, byte[] b, int c);
	int TransformInto(byte[] a, int b, int c, byte[] d, int e);
	byte[] Finish();
	byte[] Decrypt(byte[] a);
	byte[] DecryptSegment(byte[] a, int b, int c);
	int GetDecryptLength(byte[] a, int b);
	int DecryptInto(byte[] a, byte[] b, int c);
	int DecryptBlockInto(byte[] a, int b, int c, byte[] d, int e);
	void Reset();
}


internal interface IDigest
{
	void Restart();
	string GetHashName();
	int ComputeHash(byte[] a, int b);
	int GetHashLength(byte[] a);
}


internal interface IStreamCipher
{
	string GetProviderName();
	void Setup(bool a, CipherMode b);
	int GetKeySize();
	bool IsReady();
	int ProcessBlock(byte[] a, int b, byte[] c, int d);
	void Flush();
}


internal interface IKeyInfo
{
	int GetVersion();
	byte[] GetSalt();
	long GetTimestamp();
}


/// <summary>
/// Extends IDisposable, so callers can hold an implementation in a using statement.
/// </summary>
internal interface BufferBase : IDisposable
{
	int GetPosition();
	/// <summary>
	/// Reads hand the byte back through an out parameter, while writes take it by ref.
	/// </summary>
	void ReadByteAt(int a, out byte b);
	void WriteByteAt(int a, ref byte b);
	void Commit();
	BufferBase Slice();
}


internal interface IBlockPadder
{
	int GetBlockCount();
	int GetPaddingLength();
	int GeneratePadding(byte[] a, int b, int c, byte[] d, int e, RandomNumberGenerator f);
}
