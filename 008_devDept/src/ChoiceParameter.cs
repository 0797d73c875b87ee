/*
 * Describes a combo-box form field. The base gets the flags as a uint and the fixed kind ComboBox,
 * while this class keeps the typed flags and the option, label and index lists.
 */
using System;
using System.Collections.Generic;

internal sealed class ChoiceParameter : DescriptorBase
{
	private readonly FieldFlags kind;

	private readonly IReadOnlyList<ChoiceOption> choices;

	private readonly IReadOnlyList<string> labels;

	private readonly IReadOnlyList<int> indices;

	public ChoiceParameter(ValueDictionary values, string name, FieldFlags flags, LabelInfo label, IReadOnlyList<ChoiceOption> choices, IReadOnlyList<string> labels, IReadOnlyList<int> indices, int? order, PdfRectangle? bounds)
		: base(values, name, (uint)flags, FormFieldKind.ComboBox, label, order, bounds)
	{
		kind = flags;
		// Choices and labels are required and throw ArgumentNullException when null. Indices is
		// stored without a check, so Indices can return null.
		if (choices == null)
		{
			throw new ArgumentNullException(ResourceStrings.GetString(984740751));
		}
		this.choices = choices;
		if (labels == null)
		{
			throw new ArgumentNullException(ResourceStrings.GetString(984740736));
		}
		this.labels = labels;
		this.indices = indices;
	}

	public FieldFlags GetKind()
	{
		return kind;
	}

	[Preserve]
	public IReadOnlyList<ChoiceOption> Choices
	{
		get
		{
			return choices;
		}
	}

	[Preserve]
	public IReadOnlyList<string> Labels
	{
		get
		{
			return labels;
		}
	}

	[Display]
	public IReadOnlyList<int> Indices
	{
		get
		{
			return indices;
		}
	}
}
