/*
 * Reads and writes uint, int and double vectors as text. The readers skip empty lines and treat a
 * line containing a resource marker as a header whose fields, split by a resource regex, give the
 * expected count. They turn the remaining whitespace-separated tokens into values with
 * TypeDescriptor converters, buffer them in a list, and stop once the expected count is reached.
 * The buffer is then copied into the target vector, which is cleared first. The writers emit the
 * length and the header marker, then the values in rows of valuesperline, closing rows and the
 * whole block with resource strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

internal static class MatrixIO
{
	/// <summary>
	/// Returns 0 only when the number of parsed values equals num * declaredCount, and -1 otherwise. x is
	/// cleared first.
	/// </summary>
	public static int ReadDoubleList(StreamReader inputstream, IDoubleVector x)
	{
		x.Clear();
		int num = 0;
		int declaredCount = 0;
		List<double> values = new List<double>();
		if (inputstream != null)
		{
			string line;
			while ((line = inputstream.ReadLine()) != null)
			{
				if (line != string.Empty)
				{
					if (line.Contains(StringResources.GetString(923207695)))
					{
						// Only the first field and whether the second is empty are used; num stays
						// 0 unless the second field is empty, which makes the target num *
						// declaredCount equal to 0.
						string[] headerParts = Regex.Split(line, StringResources.GetString(922884844));
						declaredCount = Convert.ToInt32(headerParts[0]);
						if (headerParts[1] == string.Empty)
						{
							num = 1;
						}
						// A header that also holds the closing marker ends reading at once, so
						// values on that line are not parsed.
						if (line.Contains(StringResources.GetString(923228430)))
						{
							break;
						}
					}
					else
					{
						char[] separator = new char[2] { '\r', ' ' };
						string[] tokens = line.Split(separator);
						foreach (string token in (from r in tokens
												  where !string.IsNullOrEmpty(r)
												  select r).ToArray())
						{
							// A token the converter cannot take is stored as 0, which keeps later
							// values in their positions.
							double value = 0.0;
							TypeConverter converter = TypeDescriptor.GetConverter(typeof(double));
							if (converter.CanConvertFrom(token.GetType()))
							{
								value = (double)converter.ConvertFrom(token);
							}
							values.Add(value);
						}
					}
					// The check runs after each whole line, so a line that overshoots is kept:
					// with a target of 4, lines of 3 and 3 values give 6, reading goes on to the
					// end, and -1 is returned.
					if (values.Count == num * declaredCount)
					{
						break;
					}
				}
			}
		}
		// Values are copied even on failure, so x can hold partial data when -1 is returned.
		foreach (double item in values)
		{
			x.Add(item);
		}
		if (values.Count != num * declaredCount)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Uses the same parsing and return rule as ReadDoubleList, for uint values appended to v.
	/// </summary>
	public static int ReadUIntList(StreamReader inputstream, UIntVector v)
	{
		v.Clear();
		int num = 0;
		int declaredCount = 0;
		List<uint> values = new List<uint>();
		if (inputstream != null)
		{
			string line;
			while ((line = inputstream.ReadLine()) != null)
			{
				if (line != string.Empty)
				{
					if (line.Contains(StringResources.GetString(923207695)))
					{
						string[] headerParts = Regex.Split(line, StringResources.GetString(922884844));
						declaredCount = Convert.ToInt32(headerParts[0]);
						if (headerParts[1] == string.Empty)
						{
							num = 1;
						}
						if (line.Contains(StringResources.GetString(923228430)))
						{
							break;
						}
					}
					else
					{
						char[] separator = new char[2] { '\r', ' ' };
						string[] tokens = line.Split(separator);
						foreach (string token in (from r in tokens
												  where !string.IsNullOrEmpty(r)
												  select r).ToArray())
						{
							uint value = 0u;
							TypeConverter converter = TypeDescriptor.GetConverter(typeof(uint));
							if (converter.CanConvertFrom(token.GetType()))
							{
								value = (uint)converter.ConvertFrom(token);
							}
							values.Add(value);
						}
					}
					if (values.Count == num * declaredCount)
					{
						break;
					}
				}
			}
		}
		foreach (uint item in values)
		{
			v.Append(item);
		}
		if (values.Count != num * declaredCount)
		{
			return -1;
		}
		return 0;
	}

	public static int ReadDoubleValues(StreamReader inputstream, IDoubleVector x, string dataformat)
	{
		x.Clear();
		List<double> values = new List<double>();
		int expectedCount = 0;
		if (inputstream != null)
		{
			string line;
			while ((line = inputstream.ReadLine()) != null)
			{
				if (line != string.Empty)
				{
					if (line.Contains(StringResources.GetString(923207695)))
					{
						// Only the count is taken from the header, and it is used directly as the
						// target.
						expectedCount = Convert.ToInt32(Regex.Split(line, StringResources.GetString(922884844))[0]);
					}
					char[] anyOf = new char[2] { '\r', ' ' };
					if (line.Contains(StringResources.GetString(923207695)))
					{
						// The header line is not skipped: its text after the first '[' is parsed
						// as values too.
						line = line.Split(new[] { '[' }, StringSplitOptions.None)[1];
					}
					string[] pieces;
					if (line.Contains(StringResources.GetString(923228430)))
					{
						// On a line with the closing marker, ']' also acts as a separator, so a
						// trailing bracket does not become a token.
						char[] separator = new char[3] { '\r', ' ', ']' };
						pieces = line.Split(separator);
						pieces = (from r in pieces
								 where !string.IsNullOrEmpty(r)
								 select r).ToArray();
					}
					else
					{
						pieces = line.Split(anyOf);
						pieces = (from r in pieces
								 where !string.IsNullOrEmpty(r)
								 select r).ToArray();
					}
					string[] tokens = pieces;
					foreach (string token in tokens)
					{
						TypeConverter converter = TypeDescriptor.GetConverter(typeof(double));
						// Tokens the converter will not take go through Convert.ToInt32 and are
						// stored as that whole number.
						if (converter.CanConvertFrom(token.GetType()))
						{
							double item = (double)converter.ConvertFrom(token);
							values.Add(item);
						}
						else
						{
							int item2 = Convert.ToInt32(token);
							values.Add(item2);
						}
					}
					// Reading stops at the first line after which the total equals expectedCount;
					// the method returns 0 whatever count was reached.
					if (values.Count == expectedCount)
					{
						break;
					}
				}
			}
			// Values reach x only when a stream was given; a null stream leaves x cleared.
			foreach (double item3 in values)
			{
				x.Add(item3);
			}
		}
		return 0;
	}

	/// <summary>
	/// Works like ReadDoubleValues, for int values added to v through TryAppend after Reset.
	/// </summary>
	public static int ReadIntValues(StreamReader inputstream, IIntVector v, string dataformat)
	{
		v.Reset();
		List<int> values = new List<int>();
		int expectedCount = 0;
		if (inputstream != null)
		{
			string line;
			while ((line = inputstream.ReadLine()) != null)
			{
				if (line != string.Empty)
				{
					if (line.Contains(StringResources.GetString(923207695)))
					{
						expectedCount = Convert.ToInt32(Regex.Split(line, StringResources.GetString(922884844))[0]);
					}
					char[] anyOf = new char[2] { '\r', ' ' };
					if (line.Contains(StringResources.GetString(923207695)))
					{
						line = line.Split(new[] { '[' }, StringSplitOptions.None)[1];
					}
					string[] pieces;
					if (line.Contains(StringResources.GetString(923228430)))
					{
						char[] separator = new char[3] { '\r', ' ', ']' };
						pieces = line.Split(separator);
						pieces = (from r in pieces
								 where !string.IsNullOrEmpty(r)
								 select r).ToArray();
					}
					else
					{
						pieces = line.Split(anyOf);
						pieces = (from r in pieces
								 where !string.IsNullOrEmpty(r)
								 select r).ToArray();
					}
					string[] tokens = pieces;
					foreach (string token in tokens)
					{
						TypeConverter converter = TypeDescriptor.GetConverter(typeof(int));
						if (converter.CanConvertFrom(token.GetType()))
						{
							int item = (int)converter.ConvertFrom(token);
							values.Add(item);
						}
						else
						{
							int item2 = Convert.ToInt32(token);
							values.Add(item2);
						}
					}
					if (values.Count == expectedCount)
					{
						break;
					}
				}
			}
			foreach (int item3 in values)
			{
				v.TryAppend(item3);
			}
		}
		return 0;
	}

	/// <summary>
	/// Writes each value at a running index through SetAt. Success is judged by v.GetLength()
	/// matching the product of the header's first two fields; for example, fields 3 and 4 give 12.
	/// </summary>
	public static int ReadUIntMatrix(UIntVector v, StreamReader inputstream)
	{
		v.Clear();
		uint index = 0u;
		uint expectedCount = 0u;
		uint newvalue = 0u;
		expectedCount = 0u;
		if (inputstream != null)
		{
			string line;
			while ((line = inputstream.ReadLine()) != null)
			{
				if (line != string.Empty)
				{
					if (line.Contains(StringResources.GetString(923228430)))
					{
						// Brackets are trimmed from both ends first, so a trailing ']' is not part
						// of the last token.
						line = line.Trim(']');
					}
					if (line.Contains(StringResources.GetString(923207695)))
					{
						string[] headerParts = Regex.Split(line, StringResources.GetString(922884844));
						expectedCount = Convert.ToUInt32(headerParts[0]) * Convert.ToUInt32(headerParts[1]);
					}
					else
					{
						char[] separator = new char[2] { '\r', ' ' };
						string[] tokens = (from r in line.Split(separator)
										   where !string.IsNullOrEmpty(r)
										   select r).ToArray();
						foreach (string token in tokens)
						{
							TypeConverter converter = TypeDescriptor.GetConverter(typeof(uint));
							if (converter.CanConvertFrom(token.GetType()))
							{
								// newvalue is declared outside the loop, so it keeps the previous
								// token's value when a token cannot be converted.
								newvalue = (uint)converter.ConvertFrom(token);
							}
							v.SetAt(index, newvalue);
							index++;
						}
					}
					if (v.GetLength() == expectedCount)
					{
						break;
					}
				}
			}
			// Returns 0 only when the length matches; a null stream or a short read gives -1.
			if (v.GetLength() == expectedCount)
			{
				return 0;
			}
		}
		return -1;
	}

	/// <summary>
	/// Writes from v.GetBaseOffset() onward. For example, 7 values with valuesperline 3 give two
	/// full rows, each ended by the row terminator, then one value with no terminator, then the
	/// closing string. A dataformat equal to a resource value selects the resource format string;
	/// any other value uses plain ToString.
	/// </summary>
	public static void WriteUIntMatrix(StreamWriter outputstream, UIntVector v, string dataformat, uint valuesperline)
	{
		uint remaining = v.GetLength();
		uint index = v.GetBaseOffset();
		outputstream.Write(remaining.ToString() + StringResources.GetString(923207695));
		if (dataformat == StringResources.GetString(922884905))
		{
			while (remaining >= valuesperline)
			{
				remaining -= valuesperline;
				for (uint column = 0u; column < valuesperline; column++)
				{
					uint value = v.GetValueAt(index);
					// Every value is followed by the separator string, including the last one in a
					// row.
					outputstream.Write(string.Format(StringResources.GetString(923151532), value.ToString(StringResources.GetString(922884834))) + StringResources.GetString(923160859));
					index++;
				}
				outputstream.Write(StringResources.GetString(923156690));
			}
			// After the loop remaining has wrapped below zero, but it is not read again.
			while (remaining-- > 0)
			{
				uint value = v.GetValueAt(index);
				outputstream.Write(string.Format(StringResources.GetString(923151532), value.ToString(StringResources.GetString(922884834))) + StringResources.GetString(923160859));
				index++;
			}
		}
		else
		{
			while (remaining >= valuesperline)
			{
				remaining -= valuesperline;
				for (uint column = 0u; column < valuesperline; column++)
				{
					outputstream.Write(v.GetValueAt(index).ToString() + StringResources.GetString(923160859));
					index++;
				}
				outputstream.Write(StringResources.GetString(923156690));
			}
			while (remaining-- > 0)
			{
				outputstream.Write(v.GetValueAt(index).ToString() + StringResources.GetString(923160859));
				index++;
			}
		}
		outputstream.Write(StringResources.GetString(922884805));
	}

	/// <summary>
	/// Uses the same layout as WriteUIntMatrix, writing v.Size() values from v.GetStartIndex().
	/// </summary>
	public static void WriteIntMatrix(StreamWriter outputstream, IIntVector v, string dataformat, uint valuesperline)
	{
		uint remaining = v.Size();
		uint index = v.GetStartIndex();
		outputstream.Write(remaining.ToString() + StringResources.GetString(923207695));
		if (dataformat == StringResources.GetString(922884905))
		{
			while (remaining >= valuesperline)
			{
				remaining -= valuesperline;
				for (uint column = 0u; column < valuesperline; column++)
				{
					int value = v.GetAt(index);
					outputstream.Write(string.Format(StringResources.GetString(923151532), value.ToString(StringResources.GetString(922884834))) + StringResources.GetString(923160859));
					index++;
				}
				outputstream.Write(StringResources.GetString(923156690));
			}
			while (remaining-- > 0)
			{
				int value = v.GetAt(index);
				outputstream.Write(string.Format(StringResources.GetString(923151532), value.ToString(StringResources.GetString(922884834))) + StringResources.GetString(923160859));
				index++;
			}
		}
		else
		{
			while (remaining >= valuesperline)
			{
				remaining -= valuesperline;
				for (uint column = 0u; column < valuesperline; column++)
				{
					outputstream.Write(v.GetAt(index).ToString() + StringResources.GetString(923160859));
					index++;
				}
				outputstream.Write(StringResources.GetString(923156690));
			}
			while (remaining-- > 0)
			{
				outputstream.Write(v.GetAt(index).ToString() + StringResources.GetString(923160859));
				index++;
			}
		}
		outputstream.Write(StringResources.GetString(922884805));
	}

	/// <summary>
	/// Uses the same layout for doubles; the plain branch formats with double.ToString, which
	/// follows the current culture.
	/// </summary>
	public static void WriteDoubleMatrix(StreamWriter outputstream, IDoubleVector v, string dataformat, uint valuesperline)
	{
		uint remaining = v.GetLength();
		uint index = v.GetStartIndex();
		outputstream.Write(remaining.ToString() + StringResources.GetString(923207695));
		if (dataformat == StringResources.GetString(922884905))
		{
			while (remaining >= valuesperline)
			{
				remaining -= valuesperline;
				for (uint column = 0u; column < valuesperline; column++)
				{
					double value = v.GetAt(index);
					outputstream.Write(string.Format(StringResources.GetString(923151532), value.ToString(StringResources.GetString(922884834))) + StringResources.GetString(923160859));
					index++;
				}
				outputstream.Write(StringResources.GetString(923156690));
			}
			while (remaining-- > 0)
			{
				double value = v.GetAt(index);
				outputstream.Write(string.Format(StringResources.GetString(923151532), value.ToString(StringResources.GetString(922884834))) + StringResources.GetString(923160859));
				index++;
			}
		}
		else
		{
			while (remaining >= valuesperline)
			{
				remaining -= valuesperline;
				for (uint column = 0u; column < valuesperline; column++)
				{
					outputstream.Write(v.GetAt(index).ToString() + StringResources.GetString(923160859));
					index++;
				}
				outputstream.Write(StringResources.GetString(923156690));
			}
			while (remaining-- > 0)
			{
				outputstream.Write(v.GetAt(index).ToString() + StringResources.GetString(923160859));
				index++;
			}
		}
		outputstream.Write(StringResources.GetString(922884805));
	}

	/// <summary>
	/// Console form of WriteUIntMatrix's plain branch: rows end with a new line, and the closing
	/// marker is written with a final line break.
	/// </summary>
	public static void PrintUIntMatrix(UIntVector v, uint valuesperline)
	{
		uint remaining = v.GetLength();
		uint index = v.GetBaseOffset();
		Console.Write(remaining.ToString() + StringResources.GetString(923207695));
		while (remaining >= valuesperline)
		{
			remaining -= valuesperline;
			for (uint column = 0u; column < valuesperline; column++)
			{
				Console.Write(v.GetValueAt(index).ToString() + StringResources.GetString(923160859));
				index++;
			}
			Console.WriteLine();
		}
		while (remaining-- > 0)
		{
			Console.Write(v.GetValueAt(index).ToString() + StringResources.GetString(923160859));
			index++;
		}
		Console.WriteLine(StringResources.GetString(923228430));
	}
}
