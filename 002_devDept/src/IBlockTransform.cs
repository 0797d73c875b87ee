/// <summary>
/// Block transform: Setup picks direction and options, then TransformBlock works buffer to buffer.
/// </summary>
internal interface IBlockTransform
{
	string GetAlgorithmName();
	void Setup(bool forEncryption, CipherOptions parameters);
	int GetBlockSize();
	bool CanReuse();
	int TransformBlock(byte[] input, int inputOffset, byte[] output, int outputOffset);
	void Reset();
}
