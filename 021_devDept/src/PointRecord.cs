/*
 * Models a record that holds a reference id and a measure, turns the id into an AxisVector in
 * stages, and writes vectors out as text through ModelExporter. Parsing is a small state machine:
 * Initial reads the two text fields, Resolving looks the id up, and Resolved is final. Each call
 * to ResolveState advances one stage at most. The write methods each emit three coordinate lines
 * tagged 200, 210 and 220 with a hex id, followed by a "1011" record that holds the id and one
 * scalar.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using devDept.Geometry;

internal sealed class PointRecord : Element2
{
	private int pointId;

	internal double measure;

	public AxisVector point;

	/// <summary>
	/// Parsing starts right away, but one call only handles the Initial stage, so the point is
	/// still null afterward.
	/// </summary>
	internal PointRecord(int id, string type, string text, Hashtable records)
		: base(id, type, text, records)
	{
		pointId = -1;
		measure = 0.0;
		point = null;
		ResolveState();
	}

	/// <summary>
	/// Builds a ready point from values and skips parsing; pointId keeps the int default of 0.
	/// </summary>
	internal PointRecord(ref double measure, ref double[] coordinates)
	{
		this.measure = measure;
		point = new AxisVector(coordinates);
	}

	internal override void ResolveState()
	{
		// lpw is cleared first and set to true only once the state is Resolved.
		lpw = false;
		switch (lpr)
		{
		case ParseState.Initial:
			{
				string text = lpv;
				string part = string.Empty;
				// The first top-level field loses its first character before parsing, so "#12"
				// becomes 12. A non-numeric id becomes -1.
				ValueTextHelper.SplitTopLevelComma(ref text, ref part);
				part = part.Trim();
				part = part.Remove(0, 1);
				if (!int.TryParse(part, out pointId))
				{
					pointId = -1;
				}
				ValueTextHelper.SplitTopLevelComma(ref text, ref part);
				part = part.Trim();
				measure = Utility.DoubleParse(part);
				lpw = false;
				// No lookup happens here; a later call does it.
				lpr = ParseState.Resolving;
				break;
			}
		case ParseState.Resolving:
			// Only an AxisVector is accepted. Otherwise the state stays Resolving, and the next
			// call tries again.
			point = lqf(pointId, lpx) as AxisVector;
			if (point != null)
			{
				lpw = true;
				lpr = ParseState.Resolved;
			}
			break;
		case ParseState.Resolved:
			lpw = true;
			break;
		}
	}

	/// <summary>
	/// Normalizes the vector and writes the original length as the scalar: (3, 0, 4) is written as
	/// 0.6, 0, 0.8 with 5. A vector of length 1E-09 or less is written as given. At least three
	/// elements are required.
	/// </summary>
	internal static void WriteVector(double[] vector, ref int recordId)
	{
		if (vector == null)
		{
			return;
		}
		double x = vector[0];
		double y = vector[1];
		double z = vector[2];
		double length = GetLength(vector);
		if (length > 1E-09)
		{
			x /= length;
			y /= length;
			z /= length;
		}
		int id = ModelExporter.NextId();
		// Each line carries the id in hex, so id 26 appears as "1A". Values use 19 decimals in the
		// invariant culture. The trailing "\r" comes before the terminator that WriteLine adds.
		string value = string.Format("200{0:X}{1}\r\n" + "210{0:X}{2}\r\n" + "220{0:X}{3}\r", id, x.ToString("0.0000000000000000000", CultureInfo.InvariantCulture.NumberFormat), y.ToString("0.0000000000000000000", CultureInfo.InvariantCulture.NumberFormat), z.ToString("0.0000000000000000000", CultureInfo.InvariantCulture.NumberFormat));
		StreamWriter streamWriter = ModelExporter.GetOutput();
		streamWriter.WriteLine(value);
		string record = string.Empty;
		// recordId receives the id that BeginRecord returns for the "1011" record.
		recordId = ModelExporter.BeginRecord("1011", ref record);
		string value2 = string.Format("{0}{1}\r", id, length.ToString("0.0000000000000000000", CultureInfo.InvariantCulture.NumberFormat));
		record += value2;
		streamWriter.WriteLine(record);
	}

	/// <summary>
	/// Same layout as WriteVector, but the components are not normalized and the scalar is the
	/// caller's scale.
	/// </summary>
	internal static void WriteScaledVector(double[] vector, double scale, ref int recordId)
	{
		if (vector == null)
		{
			return;
		}
		double x = vector[0];
		double y = vector[1];
		double z = vector[2];
		int id = ModelExporter.NextId();
		string value = string.Format("200{0:X}{1}\r\n" + "210{0:X}{2}\r\n" + "220{0:X}{3}\r", id, x.ToString("0.0000000000000000000", CultureInfo.InvariantCulture.NumberFormat), y.ToString("0.0000000000000000000", CultureInfo.InvariantCulture.NumberFormat), z.ToString("0.0000000000000000000", CultureInfo.InvariantCulture.NumberFormat));
		StreamWriter streamWriter = ModelExporter.GetOutput();
		streamWriter.WriteLine(value);
		string record = string.Empty;
		recordId = ModelExporter.BeginRecord("1011", ref record);
		string value2 = string.Format("{0}{1}\r", id, scale.ToString("0.0000000000000000000", CultureInfo.InvariantCulture.NumberFormat));
		record += value2;
		streamWriter.WriteLine(record);
	}

	private static double GetLength(double[] vector)
	{
		double x = vector[0];
		double y = vector[1];
		double z = vector[2];
		return Math.Sqrt(x * x + y * y + z * z);
	}

	/// <summary>
	/// Needs point to be set, either by resolution or by the value constructor. It writes the
	/// point's coordinates and the measure, then returns the record id.
	/// </summary>
	internal int WriteRecord()
	{
		double x = point.lox[0];
		double y = point.lox[1];
		double z = point.lox[2];
		int id = ModelExporter.NextId();
		string value = string.Format("200{0:X}{1}\r\n" + "210{0:X}{2}\r\n" + "220{0:X}{3}\r", id, x.ToString("0.0000000000000000000", CultureInfo.InvariantCulture.NumberFormat), y.ToString("0.0000000000000000000", CultureInfo.InvariantCulture.NumberFormat), z.ToString("0.0000000000000000000", CultureInfo.InvariantCulture.NumberFormat));
		StreamWriter streamWriter = ModelExporter.GetOutput();
		streamWriter.WriteLine(value);
		string record = string.Empty;
		int result = ModelExporter.BeginRecord("1011", ref record);
		double value3 = measure;
		string value2 = string.Format("{0}{1}\r", id, value3.ToString("0.0000000000000000000", CultureInfo.InvariantCulture.NumberFormat));
		record += value2;
		streamWriter.WriteLine(record);
		return result;
	}
}
