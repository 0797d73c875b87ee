/*
 * Writes chains of text records to the stream that ModelExporter.GetOutput returns, and returns 0
 * without writing when that stream is null. ModelExporter.BeginRecord starts each line, receiving
 * it by ref and returning a number; the payload and ValueTextHelper.DefaultText are then appended
 * and the line is written. A record's number is formatted into a later record, tying the lines
 * together, and each method returns the number of its last record. Decimals use the invariant
 * culture, so the output does not depend on the machine's locale.
 */
using System.Globalization;
using System.IO;

internal sealed class ReportWriter3
{
	public ReportWriter3()
	{
	}

	/// <summary>
	/// Values must hold at least three entries. Seven lines are written in order, each after the
	/// first carrying the number returned for the line before it, so reordering the steps changes
	/// which record each line refers to.
	/// </summary>
	internal static int WriteColorReport(double[] Values)
	{
		StreamWriter of = ModelExporter.GetOutput();
		bool flag = of == null;
		int result;
		if (flag)
		{
			result = 0;
		}
		else
		{
			string text = string.Empty;
			string text2 = string.Empty;
			int num = ModelExporter.BeginRecord(StringResolver.Lookup(966206111), ref text2);
			text = string.Format(StringResolver.Lookup(966206051), new object[]
			{
				Values[0].ToString(StringResolver.Lookup(966206136), CultureInfo.InvariantCulture.NumberFormat),
				Values[1].ToString(StringResolver.Lookup(966206136), CultureInfo.InvariantCulture.NumberFormat),
				Values[2].ToString(StringResolver.Lookup(966206136), CultureInfo.InvariantCulture.NumberFormat)
			});
			text2 += text;
			text2 += ValueTextHelper.DefaultText;
			of.WriteLine(text2);
			string text3 = string.Empty;
			int num2 = ModelExporter.BeginRecord(StringResolver.Lookup(966206069), ref text3);
			text = string.Format(StringResolver.Lookup(966206038), num);
			text3 += text;
			text3 += ValueTextHelper.DefaultText;
			of.WriteLine(text3);
			string text4 = string.Empty;
			int num3 = ModelExporter.BeginRecord(StringResolver.Lookup(966205985), ref text4);
			text = string.Format(StringResolver.Lookup(966205964), num2);
			text4 += text;
			text4 += ValueTextHelper.DefaultText;
			of.WriteLine(text4);
			string text5 = string.Empty;
			int num4 = ModelExporter.BeginRecord(StringResolver.Lookup(966205976), ref text5);
			text = string.Format(StringResolver.Lookup(966206038), num3);
			text5 += text;
			text5 += ValueTextHelper.DefaultText;
			of.WriteLine(text5);
			string text6 = string.Empty;
			int num5 = ModelExporter.BeginRecord(StringResolver.Lookup(966213095), ref text6);
			text = string.Format(StringResolver.Lookup(966213060), num4);
			text6 += text;
			text6 += ValueTextHelper.DefaultText;
			of.WriteLine(text6);
			string text7 = string.Empty;
			int num6 = ModelExporter.BeginRecord(StringResolver.Lookup(966213073), ref text7);
			text = string.Format(StringResolver.Lookup(966206038), num5);
			text7 += text;
			text7 += ValueTextHelper.DefaultText;
			of.WriteLine(text7);
			string text8 = string.Empty;
			int num7 = ModelExporter.BeginRecord(StringResolver.Lookup(966213043), ref text8);
			text = string.Format(StringResolver.Lookup(966213060), num6);
			text8 += text;
			text8 += ValueTextHelper.DefaultText;
			of.WriteLine(text8);
			// The caller receives the number of the seventh and last record.
			result = num7;
		}
		return result;
	}

	/// <summary>
	/// P must hold at least three entries. Four lines are written, and the second has nothing
	/// appended but DefaultText.
	/// </summary>
	internal static int WriteThresholdReport(double[] P, double Description)
	{
		StreamWriter of = ModelExporter.GetOutput();
		new ValueTextHelper();
		bool flag = of == null;
		int result;
		if (flag)
		{
			result = 0;
		}
		else
		{
			string text = string.Empty;
			string text2 = string.Empty;
			int num = ModelExporter.BeginRecord(StringResolver.Lookup(966206111), ref text2);
			text = string.Format(StringResolver.Lookup(966206051), new object[]
			{
				P[0].ToString(StringResolver.Lookup(966133613), CultureInfo.InvariantCulture.NumberFormat),
				P[1].ToString(StringResolver.Lookup(966133613), CultureInfo.InvariantCulture.NumberFormat),
				P[2].ToString(StringResolver.Lookup(966133613), CultureInfo.InvariantCulture.NumberFormat)
			});
			text2 += text;
			text2 += ValueTextHelper.DefaultText;
			of.WriteLine(text2);
			string text3 = string.Empty;
			int num2 = ModelExporter.BeginRecord(StringResolver.Lookup(966212968), ref text3);
			text3 += ValueTextHelper.DefaultText;
			of.WriteLine(text3);
			string text4 = string.Empty;
			int num3 = ModelExporter.BeginRecord(StringResolver.Lookup(966212959), ref text4);
			// This line is formatted with the second record's number, Description and the first
			// record's number, so it refers back to two earlier lines.
			text = string.Format(StringResolver.Lookup(966212901), num2, Description.ToString(StringResolver.Lookup(966206136), CultureInfo.InvariantCulture.NumberFormat), num);
			text4 += text;
			text4 += ValueTextHelper.DefaultText;
			of.WriteLine(text4);
			string text5 = string.Empty;
			int num4 = ModelExporter.BeginRecord(StringResolver.Lookup(966213043), ref text5);
			// The fourth line carries the third record's number, and its own number is returned.
			text = string.Format(StringResolver.Lookup(966213060), num3);
			text5 += text;
			text5 += ValueTextHelper.DefaultText;
			of.WriteLine(text5);
			result = num4;
		}
		return result;
	}

	/// <summary>
	/// Writes a single record carrying Text and Number, and returns that record's number.
	/// </summary>
	internal static int WriteLabelReport(string Text, int Number)
	{
		StreamWriter of = ModelExporter.GetOutput();
		bool flag = of == null;
		int result;
		if (flag)
		{
			result = 0;
		}
		else
		{
			string text = string.Empty;
			string text2 = string.Empty;
			int num = ModelExporter.BeginRecord(StringResolver.Lookup(966212882), ref text2);
			text = string.Format(StringResolver.Lookup(966212855), Text, Number);
			text2 += text;
			text2 += ValueTextHelper.DefaultText;
			of.WriteLine(text2);
			result = num;
		}
		return result;
	}
}
