/*
 * An attribute that carries one text value and may be applied several times to an assembly,
 * property or field.
 */
using System;

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
internal sealed class NoteAttribute : Attribute
{
	public NoteAttribute([Bindable] string text)
	{
		Text = text;
	}

	[Bindable]
	public string Text { get; private set; }
}
