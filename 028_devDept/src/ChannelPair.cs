/// <summary>
/// Bundles an input port, an output port and a processor handler, with no behaviour.
/// </summary>
internal sealed class ChannelPair
{
    internal Port Input;

    internal Port Output;

    internal Processor Handler;

    public ChannelPair()
    {
    }
}
