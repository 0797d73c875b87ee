using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

[ModeAttribute(Mode.Inherited)]
internal sealed class NoteAttribute : Attribute
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string note;

	[DebugHidden]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string Note
	{
		get
		{
			return note;
		}
		private set
		{
			note = value;
		}
	}

	/// <summary>
	/// Without an argument, Note stays null.
	/// </summary>
	public NoteAttribute()
	{
	}

	public NoteAttribute([NonLocalized] string note)
	{
		Note = note;
	}
}
