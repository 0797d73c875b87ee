/*
 * Decodes a table of 3D coordinate values from a DataSource into one flat list. Read chooses the
 * decoding from the triple's common value: zero joins pairs of high and low index lists into
 * integers, a positive value scales three index lists against the triple's coordinates, and a
 * negative value throws. The constructor keeps only the flat list.
 */
using System;
using System.Collections.Generic;

internal sealed class CurveDataTable
{
	/// <summary>
	/// Three entries per point, taken in turn from the first, second and third decoded lists.
	/// </summary>
	private IList<double> m_values;

	public CurveDataTable(int version, int count, CoordinateTriple triple, IList<IList<int>> highParts, IList<IList<int>> lowParts, IList<IList<int>> convertedValues, long position, IList<double> values)
	{
		m_values = values;
	}

	public IList<double> GetValues()
	{
		return m_values;
	}

	public static CurveDataTable Read(DataSource source)
	{
		BinaryReader2 reader = source.GetReader();
		int version = reader.ReadVersion();
		int count = reader.ReadCount();
		CoordinateTriple triple = CoordinateTriple.Create(source);
		IList<IList<int>> list = new List<IList<int>>();
		IList<IList<int>> list2 = new List<IList<int>>();
		IList<IList<int>> list3 = new List<IList<int>>();
		IList<double> values = new List<double>();
		int commonValue = triple.GetCommonValue();
		if (commonValue == 0)
		{
			// Each iteration reads a high list and then a low list; the loop indexes low by high's
			// length, so low must be at least as long as high.
			for (int num = 0; num < count; num++)
			{
				IList<int> high = IndexListReader.ReadIndicesMapped(source, ReadMode.Default);
				IList<int> low = IndexListReader.ReadIndicesMapped(source, ReadMode.Default);
				List<int> list5 = new List<int>();
				for (int num9 = 0; num9 < high.Count; num9++)
				{
					// The high part sits above a 23-bit low part, so high 2 and low 5 give 2 << 23
					// | 5 = 16777221; a low value of 2^23 or more would overlap the high part.
					list5.Add(high[num9] << 23 | low[num9]);
				}
				list.Add(high);
				list2.Add(low);
				list3.Add(list5);
			}
			// Only the first three joined lists are used, so count must be at least 3, and the
			// second and third lists must be at least as long as the first.
			IList<int> list6 = list3[0];
			IList<int> list7 = list3[1];
			IList<int> list8 = list3[2];
			for (int num8 = 0; num8 < list6.Count; num8++)
			{
				values.Add(ArrayCopier.ToValue(list6[num8]));
				values.Add(ArrayCopier.ToValue(list7[num8]));
				values.Add(ArrayCopier.ToValue(list8[num8]));
			}
		}
		else if (commonValue > 0)
		{
			list3.Add(IndexListReader.ReadIndicesMapped(source, ReadMode.Default));
			list3.Add(IndexListReader.ReadIndicesMapped(source, ReadMode.Default));
			list3.Add(IndexListReader.ReadIndicesMapped(source, ReadMode.Default));
			// Each list is scaled with its own coordinate set and the common value, and the loop
			// below follows list4's length.
			IList<double> list4 = ArrayCopier.ScaleValues(list3[0], triple.GetFirstCoordinates(), commonValue);
			IList<double> list9 = ArrayCopier.ScaleValues(list3[1], triple.GetSecondCoordinates(), commonValue);
			IList<double> list10 = ArrayCopier.ScaleValues(list3[2], triple.GetThirdCoordinates(), commonValue);
			for (int num6 = 0; num6 < list4.Count; num6++)
			{
				values.Add(list4[num6]);
				values.Add(list9[num6]);
				values.Add(list10[num6]);
			}
		}
		else
		{
			// A negative common value fails, with the value appended to the message.
			throw new ArgumentException(StringTable.GetString(-908867172) + commonValue.ToString());
		}
		long position = reader.GetPosition();
		return new CurveDataTable(version, count, triple, list, list2, list3, position, values);
	}
}
