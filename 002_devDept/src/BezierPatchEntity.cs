using System;
using System.Collections.Generic;
using devDept.Geometry;

internal sealed class BezierPatchEntity : ElementBase2
{
	private int m_type;

	private int m_first;

	private int m_second;

	private double[] m_knots;

	private Vector3D[][] m_points;

	public BezierPatchEntity(bool isItalic, string text, System.Drawing.Color color, bool bold)
		: base(StringTable.GetString(-908933875), isItalic, text, color)
	{
		// Fixed entity code and name for this entity kind.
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
	public void GetData(out int bits4, out double[] widths, out Vector3D[][] worldSpaceCoordinates)
	{
		bits4 = m_type;
		widths = m_knots;
		worldSpaceCoordinates = m_points;
	}

	public override void ReadParameters(string string1, List<ElementBase2> paths)
	{
		string[] array = ElementBase2.SplitFields(string1);
		m_type = SerialHelper.ParseLeadingInt(array[1]);
		// Only type 3 carries knots and points. Other types keep just the type and leave the
		// arrays untouched.
		if (m_type != 3)
		{
			return;
		}
		m_first = SerialHelper.ParseLeadingInt(array[2]);
		m_second = SerialHelper.ParseLeadingInt(array[3]);
		int num = SerialHelper.ParseLeadingInt(array[4]);
		// Field count needed is 5 header fields, n+1 knots and 12 values per segment. With n=2
		// that is 5+3+24=32. The long arithmetic keeps a huge n from overflowing the check.
		if (num < 0 || 5L + (num + 1L) + 12L * num > array.Length)
		{
			throw new FormatException();
		}
		m_knots = new double[num + 1];
		int num2 = 5;
		for (int i = 0; i < num + 1; i++)
		{
			m_knots[i] = Utility.DoubleParse(array[num2++]);
		}
		m_points = new Vector3D[num][];
		for (int j = 0; j < num; j++)
		{
			m_points[j] = new Vector3D[4];
			// Each 12-value block is four x values, then four y values, then four z values. Point
			// k takes its x, y and z from offsets k, k+4 and k+8.
			m_points[j][0] = new Vector3D(Utility.DoubleParse(array[num2]), Utility.DoubleParse(array[num2 + 4]), Utility.DoubleParse(array[num2 + 8]));
			m_points[j][1] = new Vector3D(Utility.DoubleParse(array[num2 + 1]), Utility.DoubleParse(array[num2 + 5]), Utility.DoubleParse(array[num2 + 9]));
			m_points[j][2] = new Vector3D(Utility.DoubleParse(array[num2 + 2]), Utility.DoubleParse(array[num2 + 6]), Utility.DoubleParse(array[num2 + 10]));
			m_points[j][3] = new Vector3D(Utility.DoubleParse(array[num2 + 3]), Utility.DoubleParse(array[num2 + 7]), Utility.DoubleParse(array[num2 + 11]));
			num2 += 12;
		}
	}
}
