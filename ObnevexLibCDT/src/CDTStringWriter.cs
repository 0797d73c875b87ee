using System.Globalization;
using System.Text;
using UnitsNet;

namespace Obnevex.LibCDT;

/// <summary>
/// Collects CDT lines in memory; ToString gives the text. Values are written in the current
/// culture, the culture LineExtensions reads them back with.
/// </summary>
public class CDTStringWriter : ICDTWriter
{
	private readonly StringBuilder _builder = new();

	/// <summary>
	/// Writes "ID:value:...:value;". A Position gives X:Y:Z, a Dimension its three sizes and a
	/// Length its millimetres.
	/// </summary>
	public void WriteLine(string functionId, params object[] values)
	{
		if (values.Length == 0)
		{
			WriteLine(functionId + ";");
			return;
		}
		WriteLine(functionId + ":" + string.Join(":", values.Select(Format)) + ";");
	}

	/// <summary>
	/// Writes a line as given, e.g. an end marker such as "ROE;".
	/// </summary>
	public void WriteLine(string value)
	{
		_builder.AppendLine(value);
	}

	/// <summary>
	/// Writes the text with no line break after it.
	/// </summary>
	public void WriteLineUnsafe(string value)
	{
		_builder.Append(value);
	}

	/// <summary>
	/// Ends the current section with an empty line.
	/// </summary>
	public void WriteEnd()
	{
		WriteEmptyLines(1);
	}

	public void WriteLine(string header, string value)
	{
		WriteLine(header + ":" + value + ";");
	}

	/// <summary>
	/// Writes the header line only when the value is neither null nor empty.
	/// </summary>
	public void WriteIfValue(string header, string value)
	{
		if (!string.IsNullOrEmpty(value))
			WriteLine(header, value);
	}

	public void WriteEmptyLines(int count)
	{
		for (int i = 0; i < count; i++)
			_builder.AppendLine();
	}

	public override string ToString()
	{
		return _builder.ToString();
	}

	private static string Format(object? value)
	{
		return value switch
		{
			null => "",
			Position p => Format(p.X) + ":" + Format(p.Y) + ":" + Format(p.Z),
			Dimension d => Format(d.Length) + ":" + Format(d.Width) + ":" + Format(d.Height),
			Length l => Format(l.Millimeters),
			_ => Convert.ToString(value, CultureInfo.CurrentCulture) ?? ""
		};
	}
}
