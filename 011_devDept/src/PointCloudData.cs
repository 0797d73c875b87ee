/*
 * Decodes a point cloud from a parameter block into one flat list holding x, y and z for each
 * point. The block starts with an int version, then two bytes: a component count and a precision.
 * Precision selects the encoding, either raw float bit patterns or quantized values that
 * CoordinateDecoder turns into points. An unsigned checksum is read last, and the constructor
 * keeps only the coordinates.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry;

internal sealed class PointCloudData
{
	private IList<double> coordinates;

	public PointCloudData(int version, int count, int precision, IList<IList<int>> highParts, IList<IList<int>> lowParts, IList<int> xValues, IList<int> yValues, IList<int> zValues, IList<int> keys, long checksum, IList<IList<int>> combined, IList<double> coordinates)
	{
		this.coordinates = coordinates;
	}

	public IList<double> GetCoordinates()
	{
		return coordinates;
	}

	public static PointCloudData ReadFrom(ParameterBlock block)
	{
		ByteBuffer buffer = block.GetSource();
		int version = buffer.ReadAlignedInt();
		int count = buffer.ReadAlignedByte();
		int precision = buffer.ReadAlignedByte();
		IList<IList<int>> highParts = new List<IList<int>>();
		IList<IList<int>> lowParts = new List<IList<int>>();
		IList<int> xValues = new List<int>();
		IList<int> yValues = new List<int>();
		IList<int> zValues = new List<int>();
		IList<int> keys = new List<int>();
		IList<double> coordinates = new List<double>();
		IList<IList<int>> combined = new List<IList<int>>();

		// With precision zero, each component arrives as two index lists that are joined into
		// 32-bit float patterns. combined[0], [1] and [2] are then read as x, y and z, so count
		// must be at least three.
		if (precision == 0)
		{
			for (int m = 0; m < count; m++)
			{
				IList<int> high = IndexReader.ReadMappedIndices(block, ElementKind.Int32);
				IList<int> low = IndexReader.ReadMappedIndices(block, ElementKind.Int32);
				IList<int> values = new List<int>();
				for (int f = 0; f < high.Count; f++)
				{
					// The high part fills bit 23 and up and the low part is ORed in below; for
					// example, high 1 and low 5 give 8388613. The loop runs over high.Count, so
					// low must be at least that long.
					values.Add(high[f] << 23 | low[f]);
				}
				combined.Add(values);
				highParts.Add(high);
				lowParts.Add(low);
			}

			IList<int> xs = combined[0];
			IList<int> ys = combined[1];
			IList<int> zs = combined[2];
			for (int d = 0; d < xs.Count; d++)
			{
				coordinates.Add(Codec.ReinterpretFloat(xs[d]));
				coordinates.Add(Codec.ReinterpretFloat(ys[d]));
				coordinates.Add(Codec.ReinterpretFloat(zs[d]));
			}
		}
		else if (precision > 0)
		{
			xValues = IndexReader.ReadMappedIndices(block, ElementKind.Int32);
			yValues = IndexReader.ReadMappedIndices(block, ElementKind.Int32);
			zValues = IndexReader.ReadMappedIndices(block, ElementKind.Int32);
			keys = IndexReader.ReadMappedIndices(block, ElementKind.Int32);
			CoordinateDecoder decoder = new CoordinateDecoder(precision);
			// keys.Count sets the number of points, so the x, y and z lists must each be at least
			// that long.
			for (int c = 0; c < keys.Count; c++)
			{
				Point3D point = decoder.ToPoint(xValues[c], yValues[c], zValues[c], keys[c]);
				coordinates.Add(point.X);
				coordinates.Add(point.Y);
				coordinates.Add(point.Z);
			}
		}
		else
		{
			// A negative precision throws, with the value appended to the message.
			throw new ArgumentException(StringResources.Resolve(923153380) + precision.ToString());
		}

		long checksum = buffer.ReadAlignedUInt();
		return new PointCloudData(version, count, precision, highParts, lowParts, xValues, yValues, zValues, keys, checksum, combined, coordinates);
	}
}
