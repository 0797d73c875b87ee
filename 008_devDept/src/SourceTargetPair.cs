/// <summary>
/// Holds a log sink and a ComponentKind in readonly private fields, both fixed at construction.
/// </summary>
internal sealed class SourceTargetPair
{
    private readonly ILogSink log;
    private readonly ComponentKind kind;

    public SourceTargetPair(ILogSink log, ComponentKind kind)
    {
        this.log = log;
        this.kind = kind;
    }
}
