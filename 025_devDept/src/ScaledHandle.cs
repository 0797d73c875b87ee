/// <summary>
/// Wraps a bla source and passes its GetCount through; FromSource reads both the source and a scale
/// value from a Reader.
/// </summary>
internal sealed class ScaledHandle : ICounter
{
	private bla source;

	public ScaledHandle(bla source, float scale)
	{
		this.source = source;
	}

	public int GetCount
	{
		get
		{
			return source.GetCount;
		}
	}

	public static ScaledHandle FromSource(Reader reader)
	{
		return new ScaledHandle(bla.wyj(reader), reader.__na67338dfc74f6f6cb8ebfb4f().hsl());
	}
}
