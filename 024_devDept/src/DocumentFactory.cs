/*
 * Builds a command list holding one property map, which points through the caller's wrapStream
 * callback at a CachedValue of embedded-resource bytes run through BlobFactory.DecodeBytes. The
 * callback decides what reference ends up under that map's last key.
 */
using System;
using System.Collections.Generic;

internal static class DocumentFactory
{
	public static ReadOnlyCommandList CreateDocument(Func<Expression2, KeyWrapper> wrapStream)
	{
		var defaultText = new EncodedText(StringTable.lha(873972368), EncodedText.TextEncoding.Literal);
		// The length entry stored beside the bytes is read from this same array, so it always
		// matches the data handed to CachedValue.
		byte[] data = BlobFactory.DecodeBytes(EmbeddedResourceReader.ReadEmbeddedResource());
		var streamValue = new CachedValue(new PropertyMap(new Dictionary<InternedString, Expression2>
		{
			{ InternedString.Key287, new NumericObject((decimal)data.Length) },
			{ InternedString.Key328, new NumericObject(3m) },
			{ InternedString.Key194, InternedString.Key208 }
		}), data);
		var wrapped = wrapStream.Invoke(streamValue);
		return new ReadOnlyCommandList(new Expression2[]
		{
			new PropertyMap(new Dictionary<InternedString, Expression2>
			{
				{ InternedString.Key495, InternedString.Key362 },
				{ InternedString.Key424, InternedString.Key235 },
				{ InternedString.Key360, defaultText },
				{ InternedString.Key361, defaultText },
				{ InternedString.Key411, new EncodedText(StringTable.lha(873972360), EncodedText.TextEncoding.Literal) },
				{ InternedString.Key260, defaultText },
				{ InternedString.Key129, wrapped }
			})
		});
	}
}
