/// <summary>
/// Int enum of ten field kinds, from PushButton at 0 to Unknown at 9.
/// </summary>
internal enum FormFieldKind : int
{
	PushButton,
	Checkboxes,
	Checkbox,
	RadioButtons,
	RadioButton,
	Text,
	ComboBox,
	ListBox,
	Signature,
	Unknown
}
