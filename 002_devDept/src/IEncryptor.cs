using System.Collections.Generic;

/// <summary>
/// Stream filter that must report IsReady before Decode is called.
/// </summary>
internal interface IEncryptor
{
	bool IsReady();
	byte[] Decode(IReadOnlyList<byte> bytes, PdfDictionary context, int offset);
}
