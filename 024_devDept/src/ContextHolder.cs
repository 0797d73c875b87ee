/// <summary>
/// Holds a log writer and a blob compiler side by side.
/// </summary>
internal sealed class ContextHolder
{
	private readonly ILogWriter logWriter;
	private readonly IBlobCompiler blobCompiler;

	public ContextHolder(ILogWriter logWriter, IBlobCompiler blobCompiler)
	{
		this.logWriter = logWriter;
		this.blobCompiler = blobCompiler;
	}
}
