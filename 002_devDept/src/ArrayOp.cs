/*
 * Holds a "TJ" operation whose operands may only be ITextArgument, ArgumentNode or
 * ByteStringValue. Render hands them to DrawLines, and WriteTo writes them as a bracketed list
 * followed by the symbol.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed class ArrayOp : IReportExporter
{
	public const string Symbol = "TJ";

	private readonly IReadOnlyList<Expression2> m_Operands;

	public ArrayOp(IReadOnlyList<Expression2> operands)
	{
		if (operands == null)
		{
			throw new ArgumentNullException(nameof(operands));
		}

		for (int i = 0; i < operands.Count; ++i)
		{
			if (operands[i] is ITextArgument || operands[i] is ArgumentNode || operands[i] is ByteStringValue)
			{
				continue;
			}

			// Validation stops at the first element of any other type, so no instance is built
			// around a mixed list.
			throw new ArgumentException(string.Format("Argument of the Justified Width Object type is of different type: {0}", operands[i]));
		}

		m_Operands = operands;
	}

	public string GetName()
	{
		return Symbol;
	}

	public IReadOnlyList<Expression2> GetComponents()
	{
		return m_Operands;
	}

	public void Render(IPdfDrawingContext context)
	{
		context.DrawLines(GetComponents());
	}

	public void WriteTo(Stream stream)
	{
		StreamWriterExtensions.WriteText(stream, "[", false);

		for (int i = 0; i < GetComponents().Count; ++i)
		{
			ValueSerializer.WriteValue(GetComponents()[i], stream);

			// Separators go only between operands, so "[a b]" has none after the last one.
			if (i < GetComponents().Count - 1)
			{
				StreamWriterExtensions.WriteSeparator(stream);
			}
		}

		StreamWriterExtensions.WriteText(stream, "]", false);
		StreamWriterExtensions.WriteSeparator(stream);
		// The symbol follows the closing bracket after one separator.
		StreamWriterExtensions.WriteText(stream, Symbol, false);
		StreamWriterExtensions.WriteTerminator(stream);
	}
}
