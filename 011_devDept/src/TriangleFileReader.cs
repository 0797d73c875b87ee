/*
 * Reads a text file of triangles with a three-state loop. State 0 waits for the opening keyword.
 * State 1 waits for a face line and reads tokens 2 to 4 as its normal. State 2 stores vertex lines
 * until the closing keyword. Each complete face appends three new points, which are not merged
 * with earlier ones, and passes a LevelTriangle with their indices to the collector. The point
 * array is returned through the constructor's out parameter, or as null if the file cannot be
 * opened.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using devDept.Geometry;

internal sealed class TriangleFileReader : IDisposable
{
	public TriangleFileReader()
	{
	}

	public TriangleFileReader(string path, TriangleCollector collector, out Point3D[] points)
	{
		points = ReadTriangles(path, collector);
	}

	public void Dispose()
	{
	}

	private Point3D[] ReadTriangles(string path, TriangleCollector collector)
	{
		int state = 0;
		int vertexCount = 0;
		List<Point3D> list = new List<Point3D>();
		float[] normal = new float[3];
		float[,] vertices = new float[3, 3];
		double x = 0.0;
		double y = 0.0;
		double z = 0.0;
		// Numbers are parsed with one fixed culture, so the decimal separator does not depend on
		// machine settings.
		IFormatProvider provider = new CultureInfo(StringResources.GetString(922952776));
		StreamReader streamReader = null;
		try
		{
			streamReader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read));
		}
		catch (Exception)
		{
			return null;
		}
		while (!streamReader.EndOfStream)
		{
			// Null separators split on whitespace, and empty entries are removed, so blank lines
			// yield no tokens and are skipped.
			string[] array = streamReader.ReadLine().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (array.Length == 0)
			{
				continue;
			}
			switch (state)
			{
			case 0:
				if (array[0].Equals(StringResources.GetString(923258999)))
				{
					state = 1;
				}
				break;
			case 1:
				if (array[0].Equals(StringResources.GetString(923258987)))
				{
					normal[0] = (float)Convert.ToDouble(array[2], provider);
					normal[1] = (float)Convert.ToDouble(array[3], provider);
					normal[2] = (float)Convert.ToDouble(array[4], provider);
					vertexCount = 0;
					state = 2;
				}
				break;
			case 2:
				if (array[0].Equals(StringResources.GetString(923258963)))
				{
					// Vertex lines after the third in a face are ignored. Coordinates pass through
					// float, so they lose precision before becoming Point3D values.
					if (vertexCount <= 2)
					{
						vertices[vertexCount, 0] = (float)Convert.ToDouble(array[1], provider);
						vertices[vertexCount, 1] = (float)Convert.ToDouble(array[2], provider);
						vertices[vertexCount, 2] = (float)Convert.ToDouble(array[3], provider);
						vertexCount++;
					}
				}
				else if (array[0].Equals(StringResources.GetString(923186310)))
				{
					// A face with fewer than three vertices is dropped, but the state still
					// returns to 1 to look for the next face.
					if (vertexCount == 3)
					{
						x = vertices[0, 0];
						y = vertices[0, 1];
						z = vertices[0, 2];
						Point3D item = new Point3D(x, y, z);
						x = vertices[1, 0];
						y = vertices[1, 1];
						z = vertices[1, 2];
						Point3D item2 = new Point3D(x, y, z);
						x = vertices[2, 0];
						y = vertices[2, 1];
						z = vertices[2, 2];
						Point3D item3 = new Point3D(x, y, z);
						int count = list.Count;
						list.Add(item);
						list.Add(item2);
						list.Add(item3);
						LevelTriangle value = new LevelTriangle(count, count + 1, count + 2, list);
						collector.AddFace(value, list);
					}
					state = 1;
				}
				break;
			}
		}
		streamReader.Close();
		return list.ToArray();
	}
}
