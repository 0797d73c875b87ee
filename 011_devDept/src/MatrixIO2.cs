/*
 * Reads and writes matrices as text. A reader clears its target and skips blank lines. It takes
 * rows and columns from any line holding the header marker, splits other lines on whitespace and
 * parses each token, and stops once rows * columns values are collected. The target is then sized
 * and filled: the reader returns -199 if sizing fails, -1 if a different number of values was
 * read, and 0 otherwise. Writers emit a header with both dimensions and that marker, then one text
 * row per matrix row or column, then a closing string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

internal static class MatrixIO2
{
	/// <summary>
	/// A null reader leads to Reshape(0, 0) and, if that succeeds, a return of 0.
	/// </summary>
	public static int ReadMatrix(StreamReader reader, Geometry2 matrix)
	{
		string line;
		int rows = 0;
		int columns = 0;
		uint row;
		uint column;
		List<double> values;
		char[] separators;
		double value = 0.0;
		matrix.Clear();
		values = new List<double>();
		if (reader != null)
		{
			while ((line = reader.ReadLine()) != null)
			{
				if (!(line == string.Empty))
				{
					if (line.Contains(StringResources.GetString(923228430)))
					{
						// Leading and trailing ']' characters are trimmed, and the line is still
						// parsed as header or data.
						line = line.Trim(new char[1] { ']' });
					}
					if (line.Contains(StringResources.GetString(923207695)))
					{
						// The dimensions are the first two items of the regex split, rows then
						// columns; a later header line replaces them.
						string[] dimensions = Regex.Split(line, StringResources.GetString(922884844));
						rows = Convert.ToInt32(dimensions[0]);
						columns = Convert.ToInt32(dimensions[1]);
					}
					else
					{
						separators = new char[2]
						{
							'\r',
							' '
						};
						string[] tokens = line.Split(separators).Where((string token) => !string.IsNullOrEmpty(token)).ToArray();
						foreach (string text in tokens)
						{
							// A token the double converter cannot parse throws out of the method.
							TypeConverter converter = TypeDescriptor.GetConverter(typeof(double));
							if (converter.CanConvertFrom(text.GetType()))
							{
								value = (double)converter.ConvertFrom(text);
							}
							values.Add(value);
						}
					}
					// Because of this check, text after the expected number of values is never
					// read.
					if (values.Count == rows * columns)
					{
						break;
					}
				}
			}
		}
		if (!matrix.Reshape(Convert.ToUInt32(rows), Convert.ToUInt32(columns)))
		{
			return -199;
		}
		int index = 0;
		// Values fill the matrix row by row: for 2 rows and 3 columns, values[4] goes to row 1,
		// column 1.
		for (row = 0u; row < rows; row++)
		{
			for (column = 0u; column < columns; column++)
			{
				if (index < values.Count)
				{
					matrix.SetValue(row, column, values[index]);
				}
				index++;
			}
		}
		// Values already written stay in the matrix even when -1 is returned.
		if (values.Count != rows * columns)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Reads the same text as ReadMatrix but stores the transpose. With a 2 by 3 header the matrix
	/// is 3 by 2, and values[2] (file row 0, column 2) lands at matrix (2, 0).
	/// </summary>
	public static int ReadTransposedMatrix(StreamReader reader, Geometry2 matrix)
	{
		string line;
		int rows = 0;
		int columns = 0;
		List<double> values;
		char[] separators;
		uint row;
		uint column;
		int index = 0;
		double value = 0.0;
		matrix.Clear();
		values = new List<double>();
		if (reader != null)
		{
			while ((line = reader.ReadLine()) != null)
			{
				if (!(line == string.Empty) && !Regex.IsMatch(line, StringResources.GetString(922883789)))
				{
					if (line.Contains(StringResources.GetString(923228430)))
					{
						line = line.Trim(new char[1] { ']' });
						// A line left empty by the trim, or matching the skip pattern, is dropped.
						if (line == string.Empty || Regex.IsMatch(line, StringResources.GetString(922883789)))
						{
							continue;
						}
					}
					if (line.Contains(StringResources.GetString(923207695)))
					{
						string[] dimensions = Regex.Split(line, StringResources.GetString(922884844));
						rows = Convert.ToInt32(dimensions[0]);
						columns = Convert.ToInt32(dimensions[1]);
					}
					else
					{
						separators = new char[3]
						{
							'\r',
							' ',
							'\t'
						};
						string[] tokens = line.Split(separators).Where((string token) => !string.IsNullOrEmpty(token)).ToArray();
						foreach (string text in tokens)
						{
							TypeConverter converter = TypeDescriptor.GetConverter(typeof(double));
							if (converter.CanConvertFrom(text.GetType()))
							{
								value = (double)converter.ConvertFrom(text);
							}
							values.Add(value);
						}
					}
					if (values.Count == rows * columns)
					{
						break;
					}
				}
			}
		}
		if (!matrix.Reshape(Convert.ToUInt32(columns), Convert.ToUInt32(rows)))
		{
			return -199;
		}
		for (row = 0u; row < rows; row++)
		{
			for (column = 0u; column < columns; column++)
			{
				// Cells beyond the values read are left as Reshape set them, and -1 is returned below.
				if (index < values.Count)
				{
					matrix.SetValue(column, row, values[index]);
				}
				index++;
			}
		}
		if (values.Count != rows * columns)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Unsigned form of ReadTransposedMatrix for a PixelGrid, with the same skipping and return
	/// codes; Resize and SetElement take the column index first.
	/// </summary>
	public static int ReadTransposedUintMatrix(StreamReader reader, PixelGrid grid)
	{
		string line;
		int rows = 0;
		int columns = 0;
		List<uint> values;
		char[] separators;
		uint row;
		uint column;
		int index = 0;
		uint value = 0u;
		grid.Clear();
		values = new List<uint>();
		if (reader != null)
		{
			while ((line = reader.ReadLine()) != null)
			{
				if (!(line == string.Empty) && !Regex.IsMatch(line, StringResources.GetString(922883789)))
				{
					if (line.Contains(StringResources.GetString(923228430)))
					{
						line = line.Trim(new char[1] { ']' });
						if (line == string.Empty || Regex.IsMatch(line, StringResources.GetString(922883789)))
						{
							continue;
						}
					}
					if (line.Contains(StringResources.GetString(923207695)))
					{
						string[] dimensions = Regex.Split(line, StringResources.GetString(922884844));
						rows = Convert.ToInt32(dimensions[0]);
						columns = Convert.ToInt32(dimensions[1]);
					}
					else
					{
						separators = new char[3]
						{
							'\r',
							' ',
							'\t'
						};
						string[] tokens = line.Split(separators).Where((string token) => !string.IsNullOrEmpty(token)).ToArray();
						foreach (string text in tokens)
						{
							TypeConverter converter = TypeDescriptor.GetConverter(typeof(uint));
							if (converter.CanConvertFrom(text.GetType()))
							{
								value = (uint)converter.ConvertFrom(text);
							}
							values.Add(value);
						}
					}
					if (values.Count == rows * columns)
					{
						break;
					}
				}
			}
		}
		if (!grid.Resize(Convert.ToUInt32(columns), Convert.ToUInt32(rows)))
		{
			return -199;
		}
		for (row = 0u; row < rows; row++)
		{
			for (column = 0u; column < columns; column++)
			{
				if (index < values.Count)
				{
					grid.SetElement(column, row, values[index]);
				}
				index++;
			}
		}
		if (values.Count != rows * columns)
		{
			return -1;
		}
		return 0;
	}

	public static void WriteMatrix(StreamWriter writer, Geometry2 matrix)
	{
		uint rows = matrix.GetRows();
		uint columns = matrix.GetColumns();
		// The header gives rows, then columns, and ends with the marker the readers detect, so
		// ReadMatrix takes the numbers in this order.
		writer.Write(rows.ToString() + StringResources.GetString(923153331) + columns.ToString() + StringResources.GetString(923207695));
		for (uint row = 0u; row < rows; row++)
		{
			// Each matrix row starts with a row prefix, and every value, the last included, is
			// followed by the value separator.
			writer.Write(StringResources.GetString(923156690));
			for (uint column = 0u; column < columns; column++)
			{
				writer.Write(matrix.GetValue(row, column).ToString() + StringResources.GetString(923160859));
			}
		}
		writer.Write(StringResources.GetString(922883778));
	}

	public static void WriteMatrixFormatted(StreamWriter writer, Geometry2 matrix, string format)
	{
		uint rows = matrix.GetRows();
		uint columns = matrix.GetColumns();
		// Columns come first here, and each text row holds one matrix column, the layout
		// ReadTransposedMatrix turns back into the same matrix.
		writer.Write(columns.ToString() + StringResources.GetString(922883769) + rows.ToString() + StringResources.GetString(923207695));
		// Only a format equal to this resource string takes the formatted branch; any other string
		// writes plain ToString output.
		if (format == StringResources.GetString(923258878))
		{
			for (uint column = 0u; column < columns; column++)
			{
				writer.Write(StringResources.GetString(922883759));
				for (uint row = 0u; row < rows; row++)
				{
					double value = matrix.GetValue(row, column);
					writer.Write(string.Format(StringResources.GetString(923151532), value.ToString(StringResources.GetString(922884834)) + StringResources.GetString(923160859)));
				}
			}
		}
		else
		{
			for (uint column = 0u; column < columns; column++)
			{
				writer.Write(StringResources.GetString(922883759));
				for (uint row = 0u; row < rows; row++)
				{
					writer.Write(matrix.GetValue(row, column).ToString() + StringResources.GetString(923160859));
				}
			}
		}
		writer.Write(StringResources.GetString(922883778));
	}

	public static void WriteUintMatrixFormatted(StreamWriter writer, PixelGrid grid, string format)
	{
		uint width = grid.GetWidth();
		uint height = grid.GetHeight();
		// Height comes first, and each text row lists every x for one y, the layout
		// ReadTransposedUintMatrix reads back through SetElement(column, row).
		writer.Write(height.ToString() + StringResources.GetString(922883769) + width.ToString() + StringResources.GetString(923207695));
		if (format == StringResources.GetString(923258878))
		{
			for (uint y = 0u; y < height; y++)
			{
				writer.Write(StringResources.GetString(922883759));
				for (uint x = 0u; x < width; x++)
				{
					uint value = grid.ElementIndex(x, y);
					writer.Write(string.Format(StringResources.GetString(923151532), value.ToString(StringResources.GetString(922884834)) + StringResources.GetString(923160859)));
				}
			}
		}
		else
		{
			for (uint y = 0u; y < height; y++)
			{
				writer.Write(StringResources.GetString(922883759));
				for (uint x = 0u; x < width; x++)
				{
					writer.Write(grid.ElementIndex(x, y).ToString() + StringResources.GetString(923160859));
				}
			}
		}
		writer.Write(StringResources.GetString(922883778));
	}
}
