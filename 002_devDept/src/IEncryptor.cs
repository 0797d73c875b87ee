using System.Collections.Generic;

/// <summary>
/// Encryptor that must report IsReady before Encrypt is called.
/// </summary>
internal interface IEncryptor
{
	bool IsReady();
	byte[] Encrypt(IReadOnlyList<byte> bytes, ValueDictionary context, int offset);
}
