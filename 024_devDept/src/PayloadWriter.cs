using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal static class PayloadWriter
{
	/// <summary>
	/// One encoder instance is shared by every call to SerializeCharMap.
	/// </summary>
	private static readonly BinaryEncoder encoder = new BinaryEncoder();

	/// <summary>
	/// Writes a fixed header, then one entry per charMap pair, then a fixed trailer. The order of
	/// calls is the layout of the output, so reordering them changes the bytes produced. An empty
	/// map still produces the header and trailer with a count of zero.
	/// </summary>
	public static IReadOnlyList<byte> SerializeCharMap(IReadOnlyDictionary<char, byte> charMap)
	{
		using (var memStream = new MemoryStream())
		{
			encoder.__nbe7971179e183db403eab336(InternedString.Key80, memStream);
			encoder.__nbe7971179e183db403eab336(InternedString.Key392, memStream);
			StreamWriterExtensions.WriteText(memStream, StringTable.lha(873972575), true);
			StreamWriterExtensions.WriteText(memStream, StringTable.lha(873873584), false);
			StreamWriterExtensions.WriteTerminator(memStream);
			StreamWriterExtensions.WriteDecimal(memStream, new decimal(12));
			StreamWriterExtensions.WriteSeparator(memStream);
			StreamWriterExtensions.WriteText(memStream, StringTable.lha(873873503), true);
			StreamWriterExtensions.WriteText(memStream, StringTable.lha(873873584), false);
			StreamWriterExtensions.WriteTerminator(memStream);
			StreamWriterExtensions.WriteText(memStream, StringTable.lha(873972658), false);
			StreamWriterExtensions.WriteTerminator(memStream);
			encoder.__nbe7971179e183db403eab336(InternedString.Key83, memStream);
			var dataDef = new PropertyMap(
				new Dictionary<InternedString, Expression2>
				{
					{InternedString.Key410, new EncodedText(StringTable.lha(873968545), EncodedText.TextEncoding.Literal)},
					{InternedString.Key357, new EncodedText(StringTable.lha(873972642), EncodedText.TextEncoding.Literal)},
					{InternedString.Key464, new NumericObject(decimal.Zero)}
				});

			encoder.__nbe7971179e183db403eab336(dataDef, memStream);
			StreamWriterExtensions.WriteSeparator(memStream);
			StreamWriterExtensions.WriteText(memStream, StringTable.lha(873873482), false);
			StreamWriterExtensions.WriteTerminator(memStream);
			encoder.__nbe7971179e183db403eab336(InternedString.Key89, memStream);
			encoder.__nbe7971179e183db403eab336(InternedString.Intern(StringTable.lha(873972648)), memStream);
			StreamWriterExtensions.WriteText(memStream, StringTable.lha(873873482), false);
			StreamWriterExtensions.WriteTerminator(memStream);
			encoder.__nbe7971179e183db403eab336(InternedString.Key90, memStream);
			StreamWriterExtensions.WriteNamedDecimal(memStream, new decimal(2), StringTable.lha(873873482));
			StreamWriterExtensions.WriteNamedDecimal(memStream, decimal.One, StringTable.lha(873969770));
			// These two bounds declare the code range 00 to FF, which matches the byte values
			// charMap can hold.
			encoder.__nbe7971179e183db403eab336(new ByteStringValue(new[] { '0', '0' }), memStream);
			encoder.__nbe7971179e183db403eab336(new ByteStringValue(new[] { 'F', 'F' }), memStream);
			StreamWriterExtensions.WriteTerminator(memStream);
			StreamWriterExtensions.WriteText(memStream, StringTable.lha(873969092), false);
			StreamWriterExtensions.WriteTerminator(memStream);
			// The count written here must equal the number of code/character pairs the loop below
			// emits.
			StreamWriterExtensions.WriteNamedDecimal(memStream, charMap.Count, StringTable.lha(873969728));
			// Pairs are written in the dictionary's enumeration order, and every pair ends with
			// its own abgz call.
			foreach (var entry in charMap)
			{
				var character = entry.Key;
				// The char is split into two bytes and written high byte first. For example,
				// 0x0141 gives high 0x01 and low 0x41.
				var low = (byte)character;
				var high = (byte)(character >> 8);
				// Each code is a single byte, so it always falls inside the 00 to FF range written
				// above.
				var codeHex = ByteConverter.uxz(new[] {entry.Value});
				var charHex = ByteConverter.uxz(new[] {high, low});
				encoder.__nbe7971179e183db403eab336(new ByteStringValue(codeHex.ToCharArray()), memStream);
				encoder.__nbe7971179e183db403eab336(new ByteStringValue(charHex.ToCharArray()), memStream);
				StreamWriterExtensions.WriteTerminator(memStream);
			}

			StreamWriterExtensions.WriteText(memStream, StringTable.lha(873967842), false);
			StreamWriterExtensions.WriteTerminator(memStream);
			StreamWriterExtensions.WriteText(memStream, StringTable.lha(873967826), false);
			StreamWriterExtensions.WriteTerminator(memStream);
			StreamWriterExtensions.WriteText(memStream, StringTable.lha(873972609), false);
			StreamWriterExtensions.WriteTerminator(memStream);
			StreamWriterExtensions.WriteText(memStream, StringTable.lha(873874742), false);
			StreamWriterExtensions.WriteTerminator(memStream);
			StreamWriterExtensions.WriteText(memStream, StringTable.lha(873874742), false);
			StreamWriterExtensions.WriteTerminator(memStream);
			return memStream.ToArray();
		}
	}
}
