/*
 * Validates node indices stored in a PixelGrid. Each check starts at the grid's base offset and
 * steps one row at a time by pitch. It requires an accepted row width and every stored value in a
 * row to be below a limit. The two region checks let CM2_NONE mark unused slots only in set
 * trailing columns.
 */
using System;

internal static class GeometryChecks
{
	public static bool HasValuesBelow(PixelGrid geomInfo, uint maxValue, uint elementType)
	{
		uint height = geomInfo.GetHeight();
		uint width = geomInfo.GetWidth();
		uint pitch = geomInfo.GetPitch();
		uint offset = geomInfo.GetBaseOffset();
		// The width must equal the node count of elementType. Once result turns false, the outer
		// loop stops scanning rows.
		bool result = width == ElementShapeTable.GetMaxNodes(elementType);
		for (uint row = 0u; result && row < height; row++, offset += pitch)
		{
			for (uint col = 0u; col < width; col++)
			{
				result &= geomInfo.GetValueAt(offset + col) < maxValue;
			}
		}
		return result;
	}

	public static bool IsTriangleOrQuadRegion(PixelGrid geomInfo, uint nodeCount)
	{
		uint height = geomInfo.GetHeight();
		uint width = geomInfo.GetWidth();
		uint pitch = geomInfo.GetPitch();
		uint offset = geomInfo.GetBaseOffset();
		bool result = width == 3u || width == 4u;
		for (uint row = 0u; result && row < height; row++, offset += pitch)
		{
			for (uint col = 0u; col < width; col++)
			{
				// A CM2_NONE in column 3 ends the row, so a 4-wide row {0, 1, 2, CM2_NONE} passes
				// as a triangle when nodeCount is 3 or more.
				if (geomInfo.GetValueAt(offset + col) == Convert.ToUInt32(Cm2ElementType.CM2_NONE) && col == 3u)
				{
					break;
				}
				// This checks the stored value against nodeCount.
				result &= geomInfo.GetValueAt(offset + col) < nodeCount;
			}
		}
		return result;
	}

	public static bool IsPolygonRegion(PixelGrid geomInfo, uint nodeCount)
	{
		uint height = geomInfo.GetHeight();
		uint width = geomInfo.GetWidth();
		uint pitch = geomInfo.GetPitch();
		uint offset = geomInfo.GetBaseOffset();
		bool result = width == 4u || width == 5u || width == 6u || width == 8u;
		for (uint row = 0u; result && row < height; row++, offset += pitch)
		{
			for (uint col = 0u; col < width; col++)
			{
				// A CM2_NONE in column 4, 5 or 6 passes only if every later column in the row also
				// holds CM2_NONE.
				if (geomInfo.GetValueAt(offset + col) == Convert.ToUInt32(Cm2ElementType.CM2_NONE) && (col == 4u || col == 5u || col == 6u))
				{
					for (uint rest = col + 1u; rest < width; rest++)
					{
						result &= geomInfo.GetValueAt(offset + rest) == Convert.ToUInt32(Cm2ElementType.CM2_NONE);
					}
					break;
				}
				result &= geomInfo.GetValueAt(offset + col) < nodeCount;
			}
		}
		return result;
	}

	public static int CompareElements(UIntVector a, UIntVector b)
	{
		return MeshUtilities2.Reindex(a, b);
	}
}
