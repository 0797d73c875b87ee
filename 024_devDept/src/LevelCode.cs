/*
 * Wraps a LineCap value limited to 0–2, hands it to a drawing context in SaveTo, and writes or
 * formats it under a fixed StringTable name.
 */
using System;
using System.IO;

internal sealed class LevelCode : IBlobSerializer
{
	public const string Symbol = "J";

	private readonly LineCap level;

	public LevelCode(int level)
		: this((LineCap)level)
	{
	}

	/// <summary>
	/// Values outside 0–2 throw ArgumentException with the value appended, so LevelCode(3) fails
	/// while LevelCode(1) stores LineCap 1.
	/// </summary>
	public LevelCode(LineCap level)
	{
		if ((int)level < 0 || (int)level > 2)
		{
			throw new ArgumentException(StringTable.Get(873884698) + level.ToString());
		}
		this.level = level;
	}

	public string GetText()
	{
		return StringTable.Get(873857482);
	}

	public LineCap GetLevel()
	{
		return level;
	}

	public void SaveTo(IDrawingContext context)
	{
		context.ApplyEffect(GetLevel());
	}

	public void LoadFrom(Stream stream)
	{
		StreamWriterExtensions.WriteNamedDecimal(stream, (decimal)(int)GetLevel(), StringTable.Get(873857482));
	}

	public override string ToString()
	{
		return string.Format(StringTable.Get(873896162), (int)GetLevel(), StringTable.Get(873857482));
	}
}
