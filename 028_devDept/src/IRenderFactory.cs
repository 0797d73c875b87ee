/// <summary>
/// Creates a binding record from a link record, in the same shape as IRenderBuilder.
/// </summary>
internal interface IRenderFactory
{
    IBindingRecord Create(LinkRecord link);
}
