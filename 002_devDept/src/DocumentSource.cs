/*
 * Pairs a PdfStream with a drawable source and a store that may be null. GetBytes builds bytes
 * from all three through ByteWriter.fmv, and ParseDocument decodes those bytes with ByteEncoder
 * and parses them as XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

internal sealed class DocumentSource
{
	private readonly IDrawableSource drawableSource;

	private readonly IPersistentStore persistentStore;

	private readonly PdfStream source;

	[NonLocalized]
	public PdfStream Source => source;

	internal DocumentSource(PdfStream A_0, IDrawableSource A_1, IPersistentStore A_2)
	{
		drawableSource = A_1 ?? throw new ArgumentNullException(StringTable.plg(-908906985));
		persistentStore = A_2;
		source = A_0 ?? throw new ArgumentNullException(StringTable.plg(-908906998));
	}

	public IReadOnlyList<byte> GetBytes()
	{
		return ByteWriter.fmv(Source, drawableSource, persistentStore);
	}

	public XDocument ParseDocument()
	{
		// Each call rebuilds the bytes through GetBytes, and malformed text makes XDocument.Parse
		// throw.
		return XDocument.Parse(ByteEncoder.GetString(GetBytes().ToArray()));
	}
}
