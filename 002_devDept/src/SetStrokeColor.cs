/*
 * Holds a variable number of decimal color values and either applies or writes them; the count
 * decides which fill-style setter Render calls.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal sealed class SetStrokeColor : IReportExporter
{
	public const string Symbol = "SC";

	private readonly IReadOnlyList<decimal> values;

	/// <summary>
	/// The array is kept as given, not copied, so later changes to it show here.
	/// </summary>
	public SetStrokeColor(decimal[] values)
	{
		this.values = values;
	}

	public string GetName() => StringTable.plg(-909072626);

	public IReadOnlyList<decimal> GetValues() => values;

	public void Render(IPdfDrawingContext processor)
	{
		// One value goes to SetRadius, three to SetComponents and four to SetColor; any other
		// count does nothing.
		switch (GetValues().Count) {
			case 1:
				processor.GetFillStyle().SetRadius(GetValues()[0]);
				break;
			case 3:
				processor.GetFillStyle().SetComponents(GetValues()[0], GetValues()[1], GetValues()[2]);
				break;
			case 4:
				processor.GetFillStyle().SetColor(GetValues()[0], GetValues()[1], GetValues()[2], GetValues()[3]);
				break;
		}
	}

	public void WriteTo(Stream output)
	{
		// Each value is followed by a separator, then the table-string operator name and a
		// terminator.
		foreach (decimal value in GetValues()) {
			StreamWriterExtensions.WriteDecimal(output, value);
			StreamWriterExtensions.WriteSeparator(output);
		}
		StreamWriterExtensions.WriteText(output, StringTable.plg(-909072626), false);
		StreamWriterExtensions.WriteTerminator(output);
	}

	public override string ToString()
	{
		return string.Join(StringTable.plg(-908921030), GetValues().Select(value => value.ToString(StringTable.plg(-908950506)))) + StringTable.plg(-909072633);
	}
}
