/// <summary>
/// Buffered cipher contract set up by Initialize with a direction and options. The Process methods
/// return or write output as input arrives, while GetPendingBytes and the Finish methods deal with
/// what remains, and Reset readies the encoder for reuse. The size queries let callers size output
/// buffers before each call.
/// </summary>
internal interface IDataEncoder
{
	string GetAlgorithmName();
	void Initialize(bool forEncryption, CipherOptions parameters);
	int GetBlockSize();
	int GetOutputSize(int x);
	int GetInputSize(int x);
	byte[] ProcessBytes(byte[] plaintext);
	byte[] ProcessSegment(byte[] plaintext, int offset, int count);
	int ProcessInto(byte[] plaintext, byte[] ciphertext, int offset);
	int ProcessIntoRange(byte[] plaintext, int plaintextOffset, int plaintextCount, byte[] ciphertext, int ciphertextOffset);
	byte[] GetPendingBytes();
	byte[] Finish(byte[] ciphertext);
	byte[] FinishSegment(byte[] ciphertext, int offset, int count);
	int ReadInto(byte[] ciphertext, int offset);
	int FinishInto(byte[] ciphertext, byte[] plaintext, int offset);
	int FinishIntoRange(byte[] ciphertext, int ciphertextOffset, int ciphertextCount, byte[] plaintext, int plaintextOffset);
	void Reset();
}
