/*
 * Wraps a cached value and rebuilds its bytes through ByteSequenceMerger on every GetBytes call;
 * ToXml decodes those bytes with ByteEncoder and parses them as XML, so each call repeats the
 * work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

internal sealed class XmlPackagePart
{
	private readonly IItemProvider options;

	private readonly IBlobCompiler compiler;

	private readonly CachedValue item;

	[NonLocalized]
	public CachedValue Item => item;

	internal XmlPackagePart(CachedValue value, IItemProvider provider, IBlobCompiler blobCompiler)
	{
		// The compiler alone is not checked for null.
		options = provider ?? throw new ArgumentNullException("options");
		compiler = blobCompiler;
		item = value ?? throw new ArgumentNullException("item");
	}

	public IReadOnlyList<byte> GetBytes()
	{
		return ByteSequenceMerger.ReconstructRows(Item, options, compiler);
	}

	public XDocument ToXml()
	{
		return XDocument.Parse(ByteEncoder.GetString(GetBytes().ToArray()));
	}
}
