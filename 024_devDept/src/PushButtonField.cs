/// <summary>
/// Form field of kind PushButton: the button value goes to the base constructor cast to uint and is
/// also kept so GetButton returns it unchanged.
/// </summary>
internal sealed class PushButtonField : NamedItemBase
{
    private readonly ChoiceValue button;

    public PushButtonField(PropertyMap map, string name, ChoiceValue button, MediaInfo media, int? page, RotatedRectangle? bounds)
        : base(map, name, (uint)button, FormFieldKind.PushButton, media, page, bounds)
    {
        this.button = button;
    }

    public ChoiceValue GetButton()
    {
        return button;
    }
}
