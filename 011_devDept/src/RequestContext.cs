/// <summary>
/// Plain mutable fields; Label is null until assigned.
/// </summary>
internal sealed class RequestContext
{
    public ImageHeader Source;

    public Frame2 Options;

    public string Label;
}
