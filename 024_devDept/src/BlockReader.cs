/// <summary>
/// The values an ICommandSink reads when it is submitted: each sink copies the field it stands for.
/// </summary>
internal sealed class BlockReader
{
    public bool smj;
    public bool smk;
    public ValueSnapshot smn;
    public ColorSample smr;
}
