using System;
using System.Collections.Generic;

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
internal sealed class NoteAttribute : Attribute
{

	public NoteAttribute([NonLocalized] string note)
	{
		this.Note = note;
	}


	[NonLocalized]
	public string Note { get; private set; }
}
