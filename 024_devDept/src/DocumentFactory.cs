using System;
using System.Collections.Generic;

internal static class DocumentFactory
{
	public static ReadOnlyCommandList CreateDocument(Func<Expression2, KeyWrapper> wrapStream)
	{
		var defaultText = new EncodedText(StringTable.lha(873972368), EncodedText.TextEncoding.Literal);
		// The stream dictionary records the decoded byte length, so it always matches the data.
		byte[] data = BlobFactory.DecodeBytes(EmbeddedResourceReader.ReadEmbeddedResource());
		var streamValue = new CachedValue(new PropertyMap(new Dictionary<InternedString, Expression2>
		{
			{ InternedString.nia, new NumericObject((decimal)data.Length) },
			{ InternedString.njp, new NumericObject(3m) },
			{ InternedString.nel, InternedString.nez }
		}), data);
		// The caller wraps the stream object, for example to register it and return a reference to
		// it.
		var wrapped = wrapStream.Invoke(streamValue);
		return new ReadOnlyCommandList(new Expression2[]
		{
			new PropertyMap(new Dictionary<InternedString, Expression2>
			{
				{ InternedString.nqa, InternedString.nkx },
				{ InternedString.nnh, InternedString.nga },
				{ InternedString.nkv, defaultText },
				{ InternedString.nkw, defaultText },
				{ InternedString.nmu, new EncodedText(StringTable.lha(873972360), EncodedText.TextEncoding.Literal) },
				{ InternedString.ngz, defaultText },
				{ InternedString.nby, wrapped }
			})
		});
	}
}
