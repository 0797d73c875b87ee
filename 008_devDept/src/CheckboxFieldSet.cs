/// <summary>
/// Container fixed to the Checkboxes field kind, with the command target converted to uint and
/// every other argument passed straight to the base constructor.
/// </summary>
internal sealed class CheckboxFieldSet : Container
{
    internal CheckboxFieldSet(ValueDictionary values, string name, CommandTarget target, LabelInfo label, System.Collections.Generic.IReadOnlyList<DescriptorBase> descriptors)
        : base(values, name, (uint)target, label, FormFieldKind.Checkboxes, descriptors)
    {
    }
}
