/*
 * Parses a text record into a patch built from Bezier segments, each with four 3D control points.
 * ReadParameters fills the knot and point arrays only for type 3, and GetData returns them
 * together with the type.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry;

internal sealed class BezierPatchEntity : ElementBase2
{
	/// <summary>
	/// Type code taken from field 1; only the value 3 causes the remaining fields to be parsed.
	/// </summary>
	private int m_type;

	private int m_first;

	private int m_second;

	private double[] m_knots;

	private Vector3D[][] m_points;

	public BezierPatchEntity(bool isItalic, string text, System.Drawing.Color color, bool bold)
		: base(StringTable.GetString(-908933875), isItalic, text, color)
	{
		// Entities made with this constructor get a fixed entity type number and label.
		EntityType = 112;
		EntityLabel = "DYNBASE";
	}

	public BezierPatchEntity(int featureType, int segmentCount, int subPathIndex, int dxfProcessingFlags, bool generateBitmap, bool generateOutline, int drawDispatcherFlags)
		: base(featureType, segmentCount, subPathIndex, dxfProcessingFlags, generateBitmap, generateOutline, drawDispatcherFlags)
	{
	}

	/// <summary>
	/// Hands out the internal arrays themselves, and they are null unless ReadParameters read type 3.
	/// </summary>
	public void GetData(out int patchType, out double[] knots, out Vector3D[][] points)
	{
		patchType = m_type;
		knots = m_knots;
		points = m_points;
	}

	public override void ReadParameters(string text, List<ElementBase2> elements)
	{
		string[] fields = ElementBase2.SplitFields(text);
		m_type = SerialHelper.ParseLeadingInt(fields[1]);
		if (m_type != 3)
		{
			return;
		}
		m_first = SerialHelper.ParseLeadingInt(fields[2]);
		m_second = SerialHelper.ParseLeadingInt(fields[3]);
		int segmentCount = SerialHelper.ParseLeadingInt(fields[4]);
		// The record needs 5 leading fields, segmentCount + 1 knots and 12 values per segment, so
		// 2 segments need 5 + 3 + 24 = 32 fields. The long arithmetic keeps a huge count from
		// overflowing past this check.
		if (segmentCount < 0 || 5L + (segmentCount + 1L) + 12L * segmentCount > fields.Length)
		{
			throw new FormatException();
		}
		m_knots = new double[segmentCount + 1];
		int fieldIndex = 5;
		// The knots start at field 5, right after the segment count.
		for (int i = 0; i < segmentCount + 1; i++)
		{
			m_knots[i] = Utility.DoubleParse(fields[fieldIndex++]);
		}
		m_points = new Vector3D[segmentCount][];
		for (int j = 0; j < segmentCount; j++)
		{
			m_points[j] = new Vector3D[4];
			// Each segment's 12 fields hold four x values, then four y values, then four z values,
			// so point k takes the fields at offsets k, k+4 and k+8.
			m_points[j][0] = new Vector3D(Utility.DoubleParse(fields[fieldIndex]), Utility.DoubleParse(fields[fieldIndex + 4]), Utility.DoubleParse(fields[fieldIndex + 8]));
			m_points[j][1] = new Vector3D(Utility.DoubleParse(fields[fieldIndex + 1]), Utility.DoubleParse(fields[fieldIndex + 5]), Utility.DoubleParse(fields[fieldIndex + 9]));
			m_points[j][2] = new Vector3D(Utility.DoubleParse(fields[fieldIndex + 2]), Utility.DoubleParse(fields[fieldIndex + 6]), Utility.DoubleParse(fields[fieldIndex + 10]));
			m_points[j][3] = new Vector3D(Utility.DoubleParse(fields[fieldIndex + 3]), Utility.DoubleParse(fields[fieldIndex + 7]), Utility.DoubleParse(fields[fieldIndex + 11]));
			fieldIndex += 12;
		}
	}
}
