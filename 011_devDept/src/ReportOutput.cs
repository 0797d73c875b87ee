/*
 * Formats a report of mesh counts, quality and angle statistics, timing and error or warning
 * status from an ErrorCatalog. One overload writes each line both to the console and to a stream.
 * The other writes only to the console, using its own set of label resources. All text comes from
 * StringResources, and numbers are joined to it with shared separator resources. Static header and
 * footer buffers are kept alongside and are grown by prepending.
 */
using System;
using System.IO;

internal static class ReportOutput
{
	/// <summary>
	/// The title resource is read once, when the class is first used.
	/// </summary>
	private static string title = StringResources.GetString(922883692);

	public static string headerBuffer = string.Empty;

	private static string footerBuffer = string.Empty;

	public static string GetTitle()
	{
		return title;
	}

	/// <summary>
	/// Prepends rather than appends. Calling with "A" and then "B" leaves "BA" in the header
	/// buffer, and the footer buffer works the same way.
	/// </summary>
	public static void InsertLeading(string header, string footer)
	{
		headerBuffer = headerBuffer.Insert(0, header);
		footerBuffer = footerBuffer.Insert(0, footer);
	}

	public static void WriteReport(Configuration.ErrorCatalog report, StreamWriter writer)
	{
		string text = new string(new char[256]);
		// The section heading goes to the stream first, built from MeshUtilities' resource text
		// with a width argument of 40.
		ReportWriter4.WriteSection(writer, StringResources.GetString(922885838), MeshUtilities.GetResourceText(), 40);
		// Each count line prints the after value, a shared separator resource and then the before
		// value.
		Console.Write(StringResources.GetString(922885797) + report.NodesAfter.ToString() + StringResources.GetString(923154578) + report.NodesBefore.ToString() + StringResources.GetString(922885772));
		Console.Write(StringResources.GetString(922885760) + report.FacesAfter.ToString() + StringResources.GetString(923154578) + report.FacesBefore.ToString() + StringResources.GetString(922885772));
		Console.Write(StringResources.GetString(922885735) + report.TetrasAfter.ToString() + StringResources.GetString(923154578) + report.TetrasBefore.ToString() + StringResources.GetString(922885772));
		Console.Write(StringResources.GetString(922885710) + report.RejectedCount.ToString() + StringResources.GetString(923156690));
		Console.Write(StringResources.GetString(922885685) + report.ProcessedCount.ToString() + StringResources.GetString(923156690));
		Console.Write(StringResources.GetString(922885660) + report.EdgeFlags.GetCount().ToString() + StringResources.GetString(923156690));
		// The unsigned cast means a negative count of -1 would print as 4294967295.
		Console.Write(StringResources.GetString(922885635) + ((uint)report.InvertedCount).ToString() + StringResources.GetString(923156690));
		// The minimum and the mean quality use the same numeric format resource. The spread is
		// formatted first and concatenated into the format string itself, which is then formatted
		// with no arguments.
		text = string.Format(StringResources.GetString(922885585), report.MinQuality.ToString(StringResources.GetString(923210057)));
		Console.Write(text + StringResources.GetString(923156690));
		string arg = string.Format(StringResources.GetString(922885542), report.QualityMean.ToString(StringResources.GetString(923210057)));
		string arg2 = string.Format(StringResources.GetString(923210583) + report.QualitySpread.ToString(StringResources.GetString(923210057)) + StringResources.GetString(923163380), new object[0]);
		// Mean and spread are joined onto a single line.
		text = arg + arg2;
		Console.Write(text + StringResources.GetString(923156690));
		Console.Write(StringResources.GetString(922885505) + report.EdgeCount.ToString() + StringResources.GetString(923156690));
		// Angles are narrowed to float, so they print with single-precision digits.
		Console.Write(StringResources.GetString(922883663) + ((float)report.MinAngle).ToString() + StringResources.GetString(922885440));
		Console.Write(StringResources.GetString(922883638) + ((float)report.MaxAngle).ToString() + StringResources.GetString(922885440));
		Console.Write(StringResources.GetString(922883613) + ((float)report.MeanAngle).ToString() + StringResources.GetString(922885440));
		// The same figures are then repeated to the stream in the same order.
		writer.Write(StringResources.GetString(922885797) + report.NodesAfter.ToString() + StringResources.GetString(923154578) + report.NodesBefore.ToString() + StringResources.GetString(922885772));
		writer.Write(StringResources.GetString(922885760) + report.FacesAfter.ToString() + StringResources.GetString(923154578) + report.FacesBefore.ToString() + StringResources.GetString(922885772));
		writer.Write(StringResources.GetString(922885735) + report.TetrasAfter.ToString() + StringResources.GetString(923154578) + report.TetrasBefore.ToString() + StringResources.GetString(922885772));
		writer.Write(StringResources.GetString(922885710) + report.RejectedCount.ToString() + StringResources.GetString(923156690));
		writer.Write(StringResources.GetString(922885685) + report.ProcessedCount.ToString() + StringResources.GetString(923156690));
		writer.Write(StringResources.GetString(922885660) + report.EdgeFlags.GetCount().ToString() + StringResources.GetString(923156690));
		writer.Write(StringResources.GetString(922885635) + ((uint)report.InvertedCount).ToString() + StringResources.GetString(923156690));
		text = string.Format(StringResources.GetString(922885585), report.MinQuality.ToString(StringResources.GetString(923210057)));
		// On the stream, the two quality lines end with WriteLine's line terminator instead of the
		// separator resource used on the console.
		writer.WriteLine(text);
		string arg3 = string.Format(StringResources.GetString(922885542), report.QualityMean.ToString(StringResources.GetString(923210057)));
		arg2 = string.Format(StringResources.GetString(923210583) + report.QualitySpread.ToString(StringResources.GetString(923210057)) + StringResources.GetString(923163380), new object[0]);
		text = arg3 + arg2;
		writer.WriteLine(text);
		writer.Write(StringResources.GetString(922885505) + report.EdgeCount.ToString() + StringResources.GetString(923156690));
		writer.Write(StringResources.GetString(922883663) + ((float)report.MinAngle).ToString() + StringResources.GetString(922885440));
		writer.Write(StringResources.GetString(922883638) + ((float)report.MaxAngle).ToString() + StringResources.GetString(922885440));
		writer.Write(StringResources.GetString(922883613) + ((float)report.MeanAngle).ToString() + StringResources.GetString(922885440));
		// The threshold is float.MaxValue. A rate at or above it, such as infinity, prints only
		// the elapsed time and omits the rate.
		if (report.ElementsPerSecond < 3.4028234663852886E+38)
		{
			Console.Write(StringResources.GetString(922883588) + ((float)report.ElapsedSeconds).ToString() + StringResources.GetString(923210435) + ((float)report.ElementsPerSecond).ToString() + StringResources.GetString(922885332));
			writer.Write(StringResources.GetString(922883588) + ((float)report.ElapsedSeconds).ToString() + StringResources.GetString(923210435) + ((float)report.ElementsPerSecond).ToString() + StringResources.GetString(922885332));
		}
		else
		{
			Console.Write(StringResources.GetString(922883588) + ((float)report.ElapsedSeconds).ToString() + StringResources.GetString(922885317));
			writer.Write(StringResources.GetString(922883588) + ((float)report.ElapsedSeconds).ToString() + StringResources.GetString(922885317));
		}
		int num;
		// A nonzero error takes precedence over a warning, and both branches print the error
		// message and the warning message.
		if ((int)report.Error != 0)
		{
			num = (int)report.Error;
			Console.Write(StringResources.GetString(923210332) + num.ToString() + StringResources.GetString(923154578) + report.ErrorMessage + StringResources.GetString(922885294));
			Console.Write(report.WarningMessage + StringResources.GetString(923156690));
			writer.Write(StringResources.GetString(923210332) + num.ToString() + StringResources.GetString(923154578) + report.ErrorMessage + StringResources.GetString(922885294));
			writer.Write(report.WarningMessage + StringResources.GetString(923156690));
		}
		else if ((int)report.Warning != 0)
		{
			num = (int)report.Warning;
			Console.Write(StringResources.GetString(923210318) + num.ToString() + StringResources.GetString(923154578) + report.ErrorMessage + StringResources.GetString(922885294));
			Console.Write(report.WarningMessage + StringResources.GetString(923156690));
			writer.Write(StringResources.GetString(923210318) + num.ToString() + StringResources.GetString(923154578) + report.ErrorMessage + StringResources.GetString(922885294));
			writer.Write(report.WarningMessage + StringResources.GetString(923156690));
		}
	}

	/// <summary>
	/// Console-only variant. Its labels come from different resources, and it writes nothing to a
	/// stream.
	/// </summary>
	public static void WriteReport(Configuration.ErrorCatalog report)
	{
		ReportWriter4.WriteSection(StringResources.GetString(922885838), MeshUtilities.GetResourceText(), 40);
		Console.Write(StringResources.GetString(922883563) + report.NodesAfter.ToString() + StringResources.GetString(923154578) + report.NodesBefore.ToString() + StringResources.GetString(922885772));
		Console.Write(StringResources.GetString(922883534) + report.FacesAfter.ToString() + StringResources.GetString(923154578) + report.FacesBefore.ToString() + StringResources.GetString(922885772));
		Console.Write(StringResources.GetString(922883505) + report.TetrasAfter.ToString() + StringResources.GetString(923154578) + report.TetrasBefore.ToString() + StringResources.GetString(922885772));
		Console.Write(StringResources.GetString(922883476) + report.RejectedCount.ToString() + StringResources.GetString(923156690));
		Console.Write(StringResources.GetString(922883447) + report.ProcessedCount.ToString() + StringResources.GetString(923156690));
		Console.Write(StringResources.GetString(922883418) + report.EdgeFlags.GetCount().ToString() + StringResources.GetString(923156690));
		Console.Write(StringResources.GetString(922883389) + ((uint)report.InvertedCount).ToString() + StringResources.GetString(923156690));
		// Unlike the stream overload, quality values here use the default ToString with no format
		// resource, and the mean and spread share one Console.Write.
		Console.Write(StringResources.GetString(922883360) + report.MinQuality.ToString() + StringResources.GetString(923156690));
		Console.Write(StringResources.GetString(922883331) + report.QualityMean.ToString() + StringResources.GetString(922883302) + report.QualitySpread.ToString() + StringResources.GetString(923156690));
		Console.Write(StringResources.GetString(922883282) + report.EdgeCount.ToString() + StringResources.GetString(923156690));
		Console.Write(StringResources.GetString(922883253) + ((float)report.MinAngle).ToString() + StringResources.GetString(922885440));
		Console.Write(StringResources.GetString(922883224) + ((float)report.MaxAngle).ToString() + StringResources.GetString(922885440));
		Console.Write(StringResources.GetString(922883195) + ((float)report.MeanAngle).ToString() + StringResources.GetString(922885440));
		// Uses the same float.MaxValue threshold for whether the rate is printed.
		if (report.ElementsPerSecond < 3.4028234663852886E+38)
		{
			Console.Write(StringResources.GetString(922883167) + ((float)report.ElapsedSeconds).ToString() + StringResources.GetString(923210435) + ((float)report.ElementsPerSecond).ToString() + StringResources.GetString(922885332));
		}
		else
		{
			Console.Write(StringResources.GetString(922883167) + ((float)report.ElapsedSeconds).ToString() + StringResources.GetString(922885317));
		}
		// Error again takes precedence over warning.
		if ((int)report.Error != 0)
		{
			int num = (int)report.Error;
			Console.Write(StringResources.GetString(923210332) + num.ToString() + StringResources.GetString(923154578) + report.ErrorMessage + StringResources.GetString(922885294));
			Console.Write(report.WarningMessage + StringResources.GetString(923156690));
		}
		else if ((int)report.Warning != 0)
		{
			int num = (int)report.Warning;
			Console.Write(StringResources.GetString(923210318) + num.ToString() + StringResources.GetString(923154578) + report.ErrorMessage + StringResources.GetString(922885294));
			Console.Write(report.WarningMessage + StringResources.GetString(923156690));
		}
	}
}
