/// <summary>
/// Holds the log writer and blob compiler given to its constructor in read-only fields.
/// </summary>
internal sealed class PsOperatorContext
{
	private readonly ILogWriter logWriter;
	private readonly IBlobCompiler blobCompiler;

	public PsOperatorContext(ILogWriter logWriter, IBlobCompiler blobCompiler)
	{
		this.logWriter = logWriter;
		this.blobCompiler = blobCompiler;
	}
}
