/// <summary>
/// Ten field kinds numbered 0 to 9, with Unknown as the last value.
/// </summary>
internal enum FormFieldKind
{
    PushButton = 0,
    Checkboxes = 1,
    Checkbox = 2,
    RadioButtons = 3,
    RadioButton = 4,
    Text = 5,
    ComboBox = 6,
    ListBox = 7,
    Signature = 8,
    Unknown = 9,
}
