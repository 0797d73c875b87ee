/// <summary>
/// A form field of kind RadioButton that stores its group, binding and selected state. It passes
/// the group, cast to uint, to the base together with the link, name, placement, page and bounds.
/// </summary>
internal sealed class RadioButtonElement : ControlBase2
{
    private readonly RadioGroup group;

    private readonly Binding binding;

    private readonly bool selected;

    public RadioButtonElement(LinkRecord link, string name, RadioGroup group, Placement placement, int? page, Box? bounds, Binding binding, bool selected)
        : base(link, name, (uint)group, FormFieldKind.RadioButton, placement, page, bounds)
    {
        this.group = group;
        this.binding = binding;
        this.selected = selected;
    }

    public RadioGroup GetGroup()
    {
        return group;
    }

    public Binding GetBinding()
    {
        return binding;
    }

    public bool IsSelected()
    {
        return selected;
    }
}
