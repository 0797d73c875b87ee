/*
 * Encrypts an input range with a supplied random generator and reports prefix and suffix sizes.
 */
using System.Security.Cryptography;

internal interface IRandomEncryptor
{
	int GetPrefixSize();
	int GetSuffixSize();
	int EncryptWithRandom(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, RandomNumberGenerator random);
}
