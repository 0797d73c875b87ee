using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
sealed class MediaInfo
{
	private PageKey?
		level;
	readonly string
		name;
	readonly string
		author;
	readonly string
		description;
	public MediaInfo(PageKey? level,
		string name, string author, string description)
	{
		SetLevel(level);
		this.name = name;
		this.author = author;
		this.description = description;
	}
	public PageKey? GetLevel()
	{
		return level;
	}
	public void
		SetLevel(PageKey? value)
	{
		level = value;
	}

	[AllowNull]
	public string Name =>
		name;


	[AllowNull] public string
		Author =>
		author;

	[AllowNull] public string
		Description =>
		description;

	public override string
		ToString()
	{
		string
		result = string.Empty;

		if (GetLevel()
			.HasValue)
		{
			result += string.Format(StringTable.lha(873907180),
			GetLevel());
		}

		result =
			AppendPart(
				 Name,
				StringTable.lha(873907139), result);

		result =
			AppendPart(Author,
			StringTable.lha(873906230), result);

		result =
			AppendPart(Description,
			StringTable.lha(873906219), result);
		return
		result;
	}

	internal static string AppendPart
	(string
		 value,
		string label, string text)
	{
		if (
					value == null)
			return
				text;

		if (text.Length > 0)
		{
			text +=
			StringTable.lha(873906206);
		}

		text =
			text + label +
			StringTable.lha(873906182) +
			value + StringTable.lha(873896049);
		return text;
	}

}
