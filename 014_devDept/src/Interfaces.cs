/*
 * Defines internal contracts that other code implements: a typed enumeration pair layered on
 * untyped base interfaces, byte and block stream access, chunk metadata, and two levels of cipher
 * processing. ITypedEnumerable hands out an ITypedEnumerator, which adds a typed GetCurrent and
 * Release on top of MoveNext, GetCurrent and Reset. IntQuad is a plain four-edge integer
 * rectangle.
 */
using System;
using System.Runtime.CompilerServices;

internal interface ITypedEnumerator<T> : IEnumeratorBase, IReleasable
{
	[SpecialName]
	new T GetCurrent();
}

internal interface IByteBuffer : IDisposable
{
	int GetLength();

	void ReadByte(int index, out byte value);

	/// <summary>
	/// The ref parameter lets a single call both pass a byte in and hand a byte back at the same
	/// index.
	/// </summary>
	void ExchangeByte(int index, ref byte value);

	void Flush();

	IByteBuffer Clone();
}

internal interface IBlockStream
{
	void Reset();

	string GetName();

	int ReadBlock(byte[] buffer, int offset);

	int WriteBlock(byte[] buffer);
}

internal struct IntQuad
{
	public int Left;

	public int Top;

	public int Right;

	public int Bottom;
}

internal interface IEnumeratorSource
{
	IEnumeratorBase CreateEnumerator();
}

internal interface IChunkInfo
{
	int GetKind();

	byte[] GetHeader();

	long GetLength();
}

internal interface ITypedEnumerable<T> : IEnumeratorSource
{
	ITypedEnumerator<T> GetEnumerator();
}

internal interface ITransformer
{
	string GetLabel();

	void Configure(bool forEncryption, CipherOptions options);

	int GetBlockSize();

	bool IsValid();

	int Transform(byte[] input, int inputOffset, byte[] output, int outputOffset);

	void Reset();
}

internal interface IBlockProcessor
{
	int GetInputSize();

	int GetOutputSize();

	int ProcessBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset);
}

internal interface IEnumeratorBase
{
	bool MoveNext();

	object GetCurrent();

	void Reset();
}

internal interface IReleasable
{
	void Release();
}

internal interface ICryptoEngine
{
	string GetAlgorithmName();

	void Initialize(bool forEncryption, CipherOptions options);

	int GetBlockSize();

	int GetOutputLength(int length);

	int GetInputLength(int length);

	byte[] Encrypt(byte[] input);

	byte[] EncryptRange(byte[] input, int offset, int length);

	int EncryptInto(byte[] input, byte[] output, int outputOffset);

	int EncryptBlockInto(byte[] input, int inputOffset, int length, byte[] output, int outputOffset);

	byte[] EncryptFinal();

	byte[] Decrypt(byte[] input);

	byte[] DecryptRange(byte[] input, int offset, int length);

	int DecryptBlock(byte[] output, int outputOffset);

	int DecryptInto(byte[] input, byte[] output, int outputOffset);

	int DecryptBlockInto(byte[] input, int inputOffset, int length, byte[] output, int outputOffset);

	void Clear();
}
