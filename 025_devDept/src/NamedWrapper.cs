/*
 * Pairs a CountedSource with a name, and GetCount forwards to the source. ReadNamed reads the
 * source before the string, so the stream holds the source first and then the name.
 */
using System.Runtime.CompilerServices;

internal sealed class NamedWrapper : ICounter
{
	public NamedWrapper(CountedSource source, string name)
	{
		this.source = source;
		this.name = name;
	}

	[SpecialName]
	public int GetCount()
	{
		return this.source.GetCount();
	}

	public string GetName()
	{
		return this.name;
	}

	public static NamedWrapper ReadNamed(Reader reader)
	{
		return new NamedWrapper(CountedSource.Read(reader), reader.GetByteReader().ReadString());
	}

	private CountedSource source;

	private string name;
}
