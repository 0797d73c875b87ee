using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// Reads and writes integer and real vectors as text. A header line carries the element count, and
/// that count decides when reading stops.
/// </summary>
internal static class MatrixIO
{
	/// <summary>
	/// Returns 0 only when the number of parsed values equals num * num2, and -1 otherwise. x is
	/// cleared first.
	/// </summary>
	public static int ReadDoubleList(StreamReader inputstream, IDoubleVector x)
	{
		x.Clear();
		int num = 0;
		int num2 = 0;
		List<double> list = new List<double>();
		if (inputstream != null)
		{
			string text;
			while ((text = inputstream.ReadLine()) != null)
			{
				if (text != string.Empty)
				{
					// A line containing the header marker gives the count from the first piece of
					// the regex split. It contributes no values itself.
					if (text.Contains(StringResources.GetString(923207695)))
					{
						string[] array = Regex.Split(text, StringResources.GetString(922884844));
						num2 = Convert.ToInt32(array[0]);
						if (array[1] == string.Empty)
						{
							num = 1;
						}
						// A header that also holds the closing marker ends reading at once.
						if (text.Contains(StringResources.GetString(923228430)))
						{
							break;
						}
					}
					else
					{
						// Runs of spaces leave empty pieces, and these are dropped before
						// conversion.
						char[] separator = new char[2] { '\r', ' ' };
						string[] array2 = text.Split(separator);
						foreach (string text2 in (from r in array2
												  where !string.IsNullOrEmpty(r)
												  select r).ToArray())
						{
							double num3 = 0.0;
							TypeConverter converter = TypeDescriptor.GetConverter(typeof(double));
							// The double converter reads text in the current culture, so the
							// decimal separator depends on it. Malformed text makes ConvertFrom
							// throw.
							if (converter.CanConvertFrom(text2.GetType()))
							{
								num3 = (double)converter.ConvertFrom(text2);
							}
							list.Add(num3);
						}
					}
					// Reading stops as soon as the expected count is reached, and later lines stay
					// in the stream.
					if (list.Count == num * num2)
					{
						break;
					}
				}
			}
		}
		foreach (double item in list)
		{
			x.Add(item);
		}
		if (list.Count != num * num2)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Same rules as ReadDoubleList, for unsigned values. Negative or non-numeric text makes the
	/// converter throw.
	/// </summary>
	public static int ReadUIntList(StreamReader inputstream, UIntVector v)
	{
		v.Clear();
		int num = 0;
		int num2 = 0;
		List<uint> list = new List<uint>();
		if (inputstream != null)
		{
			string text;
			while ((text = inputstream.ReadLine()) != null)
			{
				if (text != string.Empty)
				{
					if (text.Contains(StringResources.GetString(923207695)))
					{
						string[] array = Regex.Split(text, StringResources.GetString(922884844));
						num2 = Convert.ToInt32(array[0]);
						if (array[1] == string.Empty)
						{
							num = 1;
						}
						if (text.Contains(StringResources.GetString(923228430)))
						{
							break;
						}
					}
					else
					{
						char[] separator = new char[2] { '\r', ' ' };
						string[] array2 = text.Split(separator);
						foreach (string text2 in (from r in array2
												  where !string.IsNullOrEmpty(r)
												  select r).ToArray())
						{
							uint num3 = 0u;
							TypeConverter converter = TypeDescriptor.GetConverter(typeof(uint));
							if (converter.CanConvertFrom(text2.GetType()))
							{
								num3 = (uint)converter.ConvertFrom(text2);
							}
							list.Add(num3);
						}
					}
					if (list.Count == num * num2)
					{
						break;
					}
				}
			}
		}
		foreach (uint item in list)
		{
			v.Append(item);
		}
		if (list.Count != num * num2)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Values are collected in a local list and appended to x only after reading ends. The method
	/// always returns 0.
	/// </summary>
	public static int ReadDoubleValues(StreamReader inputstream, IDoubleVector x, string dataformat)
	{
		x.Clear();
		List<double> list = new List<double>();
		int num = 0;
		if (inputstream != null)
		{
			string text;
			while ((text = inputstream.ReadLine()) != null)
			{
				if (text != string.Empty)
				{
					// Without a header line the expected count stays 0.
					if (text.Contains(StringResources.GetString(923207695)))
					{
						num = Convert.ToInt32(Regex.Split(text, StringResources.GetString(922884844))[0]);
					}
					char[] anyOf = new char[2] { '\r', ' ' };
					if (text.Contains(StringResources.GetString(923207695)))
					{
						// Keeps only the text after the first '['. A header without '[' makes the
						// index [1] throw.
						text = text.Split(new[] { '[' }, StringSplitOptions.None)[1];
					}
					string[] array;
					// On the closing line ']' is also a separator, so a value written directly
					// against it still parses.
					if (text.Contains(StringResources.GetString(923228430)))
					{
						char[] separator = new char[3] { '\r', ' ', ']' };
						array = text.Split(separator);
						array = (from r in array
								 where !string.IsNullOrEmpty(r)
								 select r).ToArray();
					}
					else
					{
						array = text.Split(anyOf);
						array = (from r in array
								 where !string.IsNullOrEmpty(r)
								 select r).ToArray();
					}
					string[] array2 = array;
					foreach (string text2 in array2)
					{
						TypeConverter converter = TypeDescriptor.GetConverter(typeof(double));
						if (converter.CanConvertFrom(text2.GetType()))
						{
							double item = (double)converter.ConvertFrom(text2);
							list.Add(item);
						}
						else
						{
							int item2 = Convert.ToInt32(text2);
							list.Add(item2);
						}
					}
					// The loop stops once the header count is reached. With no header it runs to
					// the end of the stream.
					if (list.Count == num)
					{
						break;
					}
				}
			}
			foreach (double item3 in list)
			{
				x.Add(item3);
			}
		}
		return 0;
	}

	/// <summary>
	/// Same rules as ReadDoubleValues for integers. v is reset first and filled through TryAppend
	/// after reading ends.
	/// </summary>
	public static int ReadIntValues(StreamReader inputstream, IIntVector v, string dataformat)
	{
		v.Reset();
		List<int> list = new List<int>();
		int num = 0;
		if (inputstream != null)
		{
			string text;
			while ((text = inputstream.ReadLine()) != null)
			{
				if (text != string.Empty)
				{
					if (text.Contains(StringResources.GetString(923207695)))
					{
						num = Convert.ToInt32(Regex.Split(text, StringResources.GetString(922884844))[0]);
					}
					char[] anyOf = new char[2] { '\r', ' ' };
					if (text.Contains(StringResources.GetString(923207695)))
					{
						text = text.Split(new[] { '[' }, StringSplitOptions.None)[1];
					}
					string[] array;
					if (text.Contains(StringResources.GetString(923228430)))
					{
						char[] separator = new char[3] { '\r', ' ', ']' };
						array = text.Split(separator);
						array = (from r in array
								 where !string.IsNullOrEmpty(r)
								 select r).ToArray();
					}
					else
					{
						array = text.Split(anyOf);
						array = (from r in array
								 where !string.IsNullOrEmpty(r)
								 select r).ToArray();
					}
					string[] array2 = array;
					foreach (string text2 in array2)
					{
						TypeConverter converter = TypeDescriptor.GetConverter(typeof(int));
						if (converter.CanConvertFrom(text2.GetType()))
						{
							int item = (int)converter.ConvertFrom(text2);
							list.Add(item);
						}
						else
						{
							int item2 = Convert.ToInt32(text2);
							list.Add(item2);
						}
					}
					if (list.Count == num)
					{
						break;
					}
				}
			}
			foreach (int item3 in list)
			{
				v.TryAppend(item3);
			}
		}
		return 0;
	}

	/// <summary>
	/// The header gives rows and columns, and their product is the expected total. Returns 0 only
	/// when v's length reaches that total.
	/// </summary>
	public static int ReadUIntMatrix(UIntVector v, StreamReader inputstream)
	{
		v.Clear();
		uint num = 0u;
		uint num2 = 0u;
		uint newvalue = 0u;
		num2 = 0u;
		if (inputstream != null)
		{
			string text;
			while ((text = inputstream.ReadLine()) != null)
			{
				if (text != string.Empty)
				{
					// Trim removes ']' only at the ends of the line.
					if (text.Contains(StringResources.GetString(923228430)))
					{
						text = text.Trim(']');
					}
					if (text.Contains(StringResources.GetString(923207695)))
					{
						string[] array = Regex.Split(text, StringResources.GetString(922884844));
						// For example, rows 3 and columns 4 give 12 expected values. The product
						// is unsigned and unchecked, so huge sizes wrap.
						num2 = Convert.ToUInt32(array[0]) * Convert.ToUInt32(array[1]);
					}
					else
					{
						char[] separator = new char[2] { '\r', ' ' };
						string[] array2 = (from r in text.Split(separator)
										   where !string.IsNullOrEmpty(r)
										   select r).ToArray();
						foreach (string text2 in array2)
						{
							TypeConverter converter = TypeDescriptor.GetConverter(typeof(uint));
							if (converter.CanConvertFrom(text2.GetType()))
							{
								newvalue = (uint)converter.ConvertFrom(text2);
							}
							// Values are stored from index 0 upward in file order, across all
							// lines.
							v.SetAt(num, newvalue);
							num++;
						}
					}
					if (v.GetLength() == num2)
					{
						break;
					}
				}
			}
			if (v.GetLength() == num2)
			{
				return 0;
			}
		}
		return -1;
	}

	/// <summary>
	/// Writes the length, then rows of valuesperline values, then a closing marker. valuesperline
	/// must be nonzero, because with 0 the first loop never ends. For example, length 10 with 4 per
	/// line gives two full rows and then 2 trailing values.
	/// </summary>
	public static void WriteUIntMatrix(StreamWriter outputstream, UIntVector v, string dataformat, uint valuesperline)
	{
		uint num = v.GetLength();
		// Values are read starting from the vector's base offset, not from 0.
		uint num2 = v.GetBaseOffset();
		outputstream.Write(num.ToString() + StringResources.GetString(923207695));
		// Only this dataformat applies the format string to each value. Any other value writes
		// plain ToString output.
		if (dataformat == StringResources.GetString(922884905))
		{
			while (num >= valuesperline)
			{
				num -= valuesperline;
				for (uint num3 = 0u; num3 < valuesperline; num3++)
				{
					uint num4 = v.GetValueAt(num2);
					outputstream.Write(string.Format(StringResources.GetString(923151532), num4.ToString(StringResources.GetString(922884834))) + StringResources.GetString(923160859));
					num2++;
				}
				outputstream.Write(StringResources.GetString(923156690));
			}
			// After the loop num has wrapped below zero, but it is not read again.
			while (num-- > 0)
			{
				uint num4 = v.GetValueAt(num2);
				outputstream.Write(string.Format(StringResources.GetString(923151532), num4.ToString(StringResources.GetString(922884834))) + StringResources.GetString(923160859));
				num2++;
			}
		}
		else
		{
			while (num >= valuesperline)
			{
				num -= valuesperline;
				for (uint num5 = 0u; num5 < valuesperline; num5++)
				{
					outputstream.Write(v.GetValueAt(num2).ToString() + StringResources.GetString(923160859));
					num2++;
				}
				outputstream.Write(StringResources.GetString(923156690));
			}
			while (num-- > 0)
			{
				outputstream.Write(v.GetValueAt(num2).ToString() + StringResources.GetString(923160859));
				num2++;
			}
		}
		outputstream.Write(StringResources.GetString(922884805));
	}

	/// <summary>
	/// Same layout as WriteUIntMatrix, reading from GetStartIndex.
	/// </summary>
	public static void WriteIntMatrix(StreamWriter outputstream, IIntVector v, string dataformat, uint valuesperline)
	{
		uint num = v.Size();
		uint num2 = v.GetStartIndex();
		outputstream.Write(num.ToString() + StringResources.GetString(923207695));
		if (dataformat == StringResources.GetString(922884905))
		{
			while (num >= valuesperline)
			{
				num -= valuesperline;
				for (uint num3 = 0u; num3 < valuesperline; num3++)
				{
					int num4 = v.GetAt(num2);
					outputstream.Write(string.Format(StringResources.GetString(923151532), num4.ToString(StringResources.GetString(922884834))) + StringResources.GetString(923160859));
					num2++;
				}
				outputstream.Write(StringResources.GetString(923156690));
			}
			while (num-- > 0)
			{
				int num4 = v.GetAt(num2);
				outputstream.Write(string.Format(StringResources.GetString(923151532), num4.ToString(StringResources.GetString(922884834))) + StringResources.GetString(923160859));
				num2++;
			}
		}
		else
		{
			while (num >= valuesperline)
			{
				num -= valuesperline;
				for (uint num5 = 0u; num5 < valuesperline; num5++)
				{
					outputstream.Write(v.GetAt(num2).ToString() + StringResources.GetString(923160859));
					num2++;
				}
				outputstream.Write(StringResources.GetString(923156690));
			}
			while (num-- > 0)
			{
				outputstream.Write(v.GetAt(num2).ToString() + StringResources.GetString(923160859));
				num2++;
			}
		}
		outputstream.Write(StringResources.GetString(922884805));
	}

	/// <summary>
	/// Same layout as WriteUIntMatrix. Plain ToString output of doubles follows the current
	/// culture.
	/// </summary>
	public static void WriteDoubleMatrix(StreamWriter outputstream, IDoubleVector v, string dataformat, uint valuesperline)
	{
		uint num = v.GetLength();
		uint num2 = v.GetStartIndex();
		outputstream.Write(num.ToString() + StringResources.GetString(923207695));
		if (dataformat == StringResources.GetString(922884905))
		{
			while (num >= valuesperline)
			{
				num -= valuesperline;
				for (uint num3 = 0u; num3 < valuesperline; num3++)
				{
					double num4 = v.GetAt(num2);
					outputstream.Write(string.Format(StringResources.GetString(923151532), num4.ToString(StringResources.GetString(922884834))) + StringResources.GetString(923160859));
					num2++;
				}
				outputstream.Write(StringResources.GetString(923156690));
			}
			while (num-- > 0)
			{
				double num4 = v.GetAt(num2);
				outputstream.Write(string.Format(StringResources.GetString(923151532), num4.ToString(StringResources.GetString(922884834))) + StringResources.GetString(923160859));
				num2++;
			}
		}
		else
		{
			while (num >= valuesperline)
			{
				num -= valuesperline;
				for (uint num5 = 0u; num5 < valuesperline; num5++)
				{
					outputstream.Write(v.GetAt(num2).ToString() + StringResources.GetString(923160859));
					num2++;
				}
				outputstream.Write(StringResources.GetString(923156690));
			}
			while (num-- > 0)
			{
				outputstream.Write(v.GetAt(num2).ToString() + StringResources.GetString(923160859));
				num2++;
			}
		}
		outputstream.Write(StringResources.GetString(922884805));
	}

	/// <summary>
	/// Console form of WriteUIntMatrix with no formatting option. Rows end with a newline.
	/// </summary>
	public static void PrintUIntMatrix(UIntVector v, uint valuesperline)
	{
		uint num = v.GetLength();
		uint num2 = v.GetBaseOffset();
		Console.Write(num.ToString() + StringResources.GetString(923207695));
		while (num >= valuesperline)
		{
			num -= valuesperline;
			for (uint num3 = 0u; num3 < valuesperline; num3++)
			{
				Console.Write(v.GetValueAt(num2).ToString() + StringResources.GetString(923160859));
				num2++;
			}
			Console.WriteLine();
		}
		while (num-- > 0)
		{
			Console.Write(v.GetValueAt(num2).ToString() + StringResources.GetString(923160859));
			num2++;
		}
		Console.WriteLine(StringResources.GetString(923228430));
	}
}
