/*
 * Builds a stream over source from a modulus formed by modulusPrefix followed by the
 * Base64-decoded modulusSuffix. The modulus is read as a BigNumber with sign 1 and paired with
 * exponent 65537 in Pkcs1Cipher and Pkcs1Decryptor. The decryptor's output block size sets
 * Settings before go and bf are constructed around source. A malformed suffix throws
 * FormatException.
 */
using System;
using System.IO;

internal static class StreamDecryptor
{
	private static readonly BigNumber publicExponent = BigNumber.dij(65537uL);

	private static readonly ac sharedContext = new ac();

	public static Stream CreateDecryptStream(Stream source, byte[] modulusPrefix, string modulusSuffix)
	{
		byte[] array = Convert.FromBase64String(modulusSuffix);
		byte[] array2 = new byte[modulusPrefix.Length + array.Length];
		Buffer.BlockCopy(modulusPrefix, 0, array2, 0, modulusPrefix.Length);
		Buffer.BlockCopy(array, 0, array2, modulusPrefix.Length, array.Length);
		BigNumber parameters = new BigNumber(1, array2);
		SessionBinding privParam = new SessionBinding(false, parameters, publicExponent);
		Pkcs1Decryptor modeParams = new Pkcs1Decryptor(new Pkcs1Cipher(false, privParam, false));
		Settings settings = new Settings();
		settings.SetPrimary(modeParams.OutputBlockSize());
		return new bf(new go(source, modeParams), settings, sharedContext, false);
	}
}
