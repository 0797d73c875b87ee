/// <summary>
/// A single shared instance implementing IReportExporter, whose name, string form and written
/// output all use the same StringTable entry. Render only enables clipping on the given drawing
/// context. WriteTo writes that text to the stream, followed by a terminator.
/// </summary>
sealed class SerializableSingleton : IReportExporter
{
	private SerializableSingleton() { }

	public const string Symbol = "s";

	public static readonly SerializableSingleton Instance = new SerializableSingleton();

#pragma warning disable 1591
	[System.Runtime.CompilerServices.SpecialName]
	public string GetName()
	{
		return StringTable.plg(-908924189);
	}
#pragma warning restore 1591

	public void Render(IPdfDrawingContext p)
	{
		p.SetClip(true);
	}

    public void WriteTo(System.IO.Stream stream)
	{
		StreamWriterExtensions.WriteText(stream, StringTable.plg(-908924189), false);
		StreamWriterExtensions.WriteTerminator(stream);
	}

	/// <summary>Returns a string that represents the current object.</summary>
	/// <returns>A string that represents the current object.</returns>
	public override string ToString()
	{
		return StringTable.plg(-908924189);
	}
}
