/*
 * A radio-button form field that passes its choice to the base as a uint and keeps the typed
 * ChoiceValue for GetChoice.
 */
using System.Collections.Generic;

internal sealed class ChoiceRadioGroup : RadioGroupBase
{
	private readonly ChoiceValue _choice;

	public ChoiceRadioGroup(PropertyMap map, string name, ChoiceValue choice, MediaInfo media, IReadOnlyList<NamedItemBase> items) : base(map, name, (uint)choice, media, FormFieldKind.RadioButtons, items)
	{
		_choice = choice;
	}

	public ChoiceValue GetChoice()
	{
		return this._choice;
	}
}
