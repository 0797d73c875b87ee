/// <summary>
/// Returns a dictionary entry's string when it is text or a byte string; a null dictionary, a
/// missing key or any other type gives null.
/// </summary>
internal static class BlocksEntityIndexQueryExtensions
{
	private static string GetId(PdfDictionary values, PdfName key)
	{
		if (values == null)
		{
			return null;
		}

		if (!values.TryGetValue3(key, out Expression2 obj))
		{
			return null;
		}

		ITextArgument text = obj as ITextArgument;
		if (text != null)
		{
			return text.GetItem();
		}

		ByteStringValue bytes = obj as ByteStringValue;
		if (bytes != null)
		{
			return bytes.GetItem();
		}

		return null;
	}
}
