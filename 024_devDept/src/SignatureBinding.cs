/// <summary>
/// A named item fixed to the Signature field kind, passing every other constructor argument to the
/// base unchanged.
/// </summary>
internal sealed class SignatureBinding : NamedItemBase
{
    public SignatureBinding(PropertyMap map, string name, uint number, MediaInfo media, int? index, RotatedRectangle? bounds) : base(map, name, number, FormFieldKind.Signature, media, index, bounds)
    {
    }
}
