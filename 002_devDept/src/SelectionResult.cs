/*
 * Reads a context and then an int version from the source, and builds a result holding either a
 * RecordHeader (version 1) or a Resolver (version 2 and up), with the other left null. The context
 * is passed to the constructor but not stored.
 */
using System;

internal sealed class SelectionResult
{
	private RecordHeader primary;
	private Resolver resolver;

	public SelectionResult(ContextInfo2 context, RecordHeader primary, Resolver resolver)
	{
		this.primary = primary;
		this.resolver = resolver;
	}

	public RecordHeader GetPrimary()
	{
		return primary;
	}

	public Resolver GetResolver()
	{
		return resolver;
	}

	public static SelectionResult Create(DataSource source, bool flag)
	{
		BinaryReader2 reader = source.GetReader();
		ContextInfo2 context = ContextInfo2.Read(source);
		int version = reader.ReadInt32();
		if (version == 1)
		{
			return new SelectionResult(context, RecordHeader.Read(source, flag), null);
		}
		if (version >= 2)
		{
			return new SelectionResult(context, null, Resolver.Read(source, flag));
		}
		// A version of 0 or below throws, with the version appended to the message.
		throw new ArgumentException(StringTable.Get(-908867492) + version.ToString());
	}
}
