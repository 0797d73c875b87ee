/*
 * Index-array and pixel-grid helpers for mesh element data. Shuffle reorders a vector's live range
 * in place, and PartialSums writes running totals. The IsSorted overloads test for non-decreasing
 * order, and the CheckIndices overloads check that stored indices are in range or fit an element
 * type. InvertMap builds a reverse lookup from grid values to rows. The value uint.MaxValue serves
 * throughout as an empty slot that the range checks accept and the inversion skips. Most methods
 * read between GetBaseOffset and GetEndOffset or walk rows by GetPitch, so they honour a vector's
 * or grid's view.
 */
using MIConvexHull;

using devDept.Geometry;


internal static partial class MeshElementUtils
{
	public static void Shuffle(UIntVector apt, BoundedRandom mp)
	{
		uint i = apt.GetBaseOffset();
		uint s = apt.GetEndOffset();
		// Ranges with fewer than two elements have nothing to reorder.
		if (s - i < 2)
			return;

		// Step l swaps element l with element i + rc, where rc comes from NextBounded(bound);
		// bound starts at 2 and grows by one each step, so later positions draw from a wider
		// window.
		uint bound = 2;
		for (uint l = i + 1; l != s; l++)
		{
			uint rc = mp.NextBounded(bound);
			uint tmp = apt.GetValueAt(l);
			apt.SetAt(l, apt.GetValueAt(i + rc));
			apt.SetAt(i + rc, tmp);
			bound++;
		}
	}

	public static bool IsSorted(uint a, uint b, UIntVector c)
	{
		if (a == b)
			return true;

		// a moves forward as the previous index, so each element is compared with its neighbour.
		// For c = {1, 3, 2} the check passes at n = 1 and fails at n = 2 because 2 < 3.
		for (uint n = a + 1; n != b; n++)
		{
			if (c.GetValueAt(n) < c.GetValueAt(a))
				return false;
			a = n;
		}

		return true;
	}


	/// *****************************************************
	/// <summary>
	/// Writes the running sums of c[a] ... c[b - 1] into e,
	/// starting at e[d].
	/// </summary>
	/// *****************************************************
	public static void PartialSums(uint a, uint b, UIntVector c, uint d, UIntVector e)
	{
		// For c = {2, 5, 1}, a = 0, b = 3 and d = 4, this writes e[4] = 2, e[5] = 7 and e[6] = 8.
		// When a >= b it writes nothing.
		if (a < b)
		{
			uint k = c[a];
			e[d] = k;
			while ((a = a + 1) < b)
			{
				k += c[a];
				d++;
				e[d] = k;
			}
		}
	}



	public static bool IsSorted(IDoubleVector apt)
	{
		uint n = 0;
		uint m = (uint)apt.GetLength();

		// Testing !(x <= y) rather than x > y also reports false when either neighbour is NaN.
		// Vectors with zero or one element pass.
		for (; n + 1 < m; n++)
			if (!(apt.GetAt(n) <= apt.GetAt(n + 1)))
				return false;

		return true;
	}

	public static bool IsSorted(UIntVector apt)
	{
		uint n = 0;
		uint m = (uint)apt.GetLength();

		for (; n + 1 < m; n++)
			if (apt.GetValueAt(n) > apt.GetValueAt(n + 1))
				return false;

		return true;
	}

	public static uint GetMaxIndex(PixelGrid map)
	{
		return (uint)MeshUtilities2.GetMaxIndex(map);
	}

	public static bool CheckIndices(UIntVector apt, uint maximum)
	{
		uint mySize = (uint)apt.GetLength();
		uint s = apt.GetBaseOffset();
		bool flag = true;

		// empty is always ok
		if (apt.IsEmpty() || maximum < 0)
			return true;

		// Checking stops at the first value that is neither uint.MaxValue nor below maximum.
		for (uint n = 0; flag && n < mySize; n++, s++)
		{
			flag = ((apt.GetValueAt(s) == uint.MaxValue) || ((uint)apt.GetValueAt(s) < maximum));
		}
		return flag;
	}
	public static bool CheckIndices(PixelGrid map, uint maximum)
	{
		uint j;
		bool flag;
		uint nCol;		// current column, indexes
		uint nRow;		// current row, indexes

		uint nCols = map.GetWidth();
		uint nRows = map.GetHeight();
		uint nRowStride = map.GetPitch();

		j = map.GetBaseOffset();
		flag = true;

		// empty is always ok
		if ((map.IsEmpty()) ||
				(maximum == uint.MaxValue))
			return true;

		for (nRow = 0; flag && nRow < nRows; nRow++)
		{
			for (nCol = 0; nCol < nCols; nCol++)
				flag &= ((map.GetValueAt(j + nCol) == uint.MaxValue)
						|| ((uint)map.GetValueAt(j + nCol) < maximum));
			// The pitch moves j to the start of the next row, which skips any padding after nCols
			// cells.
			j += nRowStride;
		}

		return flag;
	}


	public static void Remap(UIntVector index, UIntVector apt)
	{
		MeshUtilities2.Remap(index, apt);
	}

	public static void Remap(PixelGrid map, UIntVector index)
	{
		MeshUtilities2.Remap(map, index);
	}

	public static int InvertMap(PixelGrid mapIn, UIntVector index)
	{
		uint jj, k, nRows, nCols, nRowMapIndex;

		nCols = mapIn.GetWidth();
		nRows = mapIn.GetHeight();
		nRowMapIndex = mapIn.GetPitch() - nCols;
		jj = mapIn.GetBaseOffset();
		// k is the number of slots in index. Map values at or above k are ignored.
		k = index.GetLength();

		if (mapIn.IsEmpty())
			return 0;

		if (index.IsEmpty())
		{
			// An empty index is sized to the grid's largest value plus one and filled with
			// uint.MaxValue, so values that never appear stay marked as unset.
			k = (uint)MeshUtilities2.GetMaxIndex(mapIn) + 1;
			bool se = index.ResizeFill(k, uint.MaxValue);
			if (!se)
				return -199;
		}

		for (uint i = 0; i < nRows; i++)
		{
			for (uint j = 0; j < nCols; j++)
			{
				if ((mapIn.GetValueAt(jj) != uint.MaxValue) &&
					(mapIn.GetValueAt(jj) < k))
					index.SetAt(mapIn.GetValueAt(jj), i);
				jj++;
			}
			jj += nRowMapIndex;
		}

		return 0;
	}

	public static bool CheckIndices(PixelGrid map, Cm2ElementType menumode, uint dim)
	{

		if (map.IsEmpty())
			return true;

		// For mixed modes, a grid width of 3, 4, 5 or 6 selects one fixed element type, so the
		// type-specific check below applies.
		if ((map.GetWidth() == 3) && (menumode == Cm2ElementType.CM2_FACE_MIX))
			menumode = Cm2ElementType.CM2_FACET3;

		if ((map.GetWidth() == 4) && (menumode == Cm2ElementType.CM2_SOLID_MIX))
			menumode = Cm2ElementType.CM2_TETRA4;

		if ((map.GetWidth() == 5) && (menumode == Cm2ElementType.CM2_SOLID_MIX))
			menumode = Cm2ElementType.CM2_PYRAMID5;

		if ((map.GetWidth() == 6) && (menumode == Cm2ElementType.CM2_SOLID_MIX))
			menumode = Cm2ElementType.CM2_WEDGE6;


		bool fRet;
		switch (menumode)
		{
			case Cm2ElementType.CM2_FACE_MIX:
				fRet = GeometryChecks.IsTriangleOrQuadRegion(map, dim);
				break;
			case Cm2ElementType.CM2_SOLID_MIX:
				fRet = GeometryChecks.IsPolygonRegion(map, dim);
				break;
			default:
				// For any other mode, the enum's integer value is passed as the third argument.
				fRet = GeometryChecks.HasValuesBelow(map, dim, (uint)((int)menumode));
				break;
		}
		return fRet;
	}


}
