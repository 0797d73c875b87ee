/// <summary>
/// Builds a binding record from one link record.
/// </summary>
internal interface IRenderBuilder
{
    IBindingRecord Build(LinkRecord link);
}
