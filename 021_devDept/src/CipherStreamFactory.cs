/*
 * Builds an RSA key whose modulus is the given prefix bytes followed by the Base64-decoded suffix,
 * with exponent 65537. The key feeds an RsaEngine wrapped in a Pkcs1Unpadder, and the input is
 * passed through that transform inside a buffered cipher stream.
 */
using System;
using System.IO;

internal static class CipherStreamFactory
{
	/// <summary>
	/// All streams share one exponent value and one random source.
	/// </summary>
	private static readonly BigNumber publicExponent = BigNumber.ValueOf(65537UL);

	private static readonly RandomSource randomSource = new RandomSource();

	public static Stream CreateCipherStream(Stream input, byte[] keyPrefix, string keySuffix)
	{
		byte[] suffixBytes = Convert.FromBase64String(keySuffix);
		byte[] modulusBytes = new byte[keyPrefix.Length + suffixBytes.Length];
		Buffer.BlockCopy(keyPrefix, 0, modulusBytes, 0, keyPrefix.Length);
		Buffer.BlockCopy(suffixBytes, 0, modulusBytes, keyPrefix.Length, suffixBytes.Length);
		Pkcs1Unpadder unpadder;
		BigNumber modulus = new BigNumber(1, modulusBytes);
		PrivateKeyParams keyParams = new PrivateKeyParams(false, modulus, publicExponent);
		unpadder = new Pkcs1Unpadder(new RsaEngine(false, keyParams, false));
		StreamSettings settings = new StreamSettings();
		// The stream buffer is sized to the unpadder's output size.
		settings.SetBufferSize(unpadder.GetOutputSize());
		StreamSettings streamSettings = settings;
		return new BufferedCipherStream(new TransformStream(input, unpadder), streamSettings, randomSource, false);
	}
}
