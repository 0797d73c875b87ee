using MIConvexHull;

using devDept.Geometry;


internal static class MeshElementUtils
{
	/// <summary>
	/// In-place Fisher–Yates shuffle over the range from base offset to end offset. Step l draws a
	/// slot from 0 to l-i and swaps, so every element in the range can end up anywhere. Ranges of 0
	/// or 1 elements are left unchanged.
	/// </summary>
	public static void Shuffle(xi apt, xl mp)
	{
		uint i = apt.GetBaseOffset();
		uint s = apt.GetEndOffset();
		if (s - i < 2)
			return;

		// The bound grows by one each step: at l = i+1 it is 2, at i+2 it is 3, and so on.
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

	/// <summary>
	/// Checks that c is non-decreasing over [a, b). An empty range returns true, and b must not be
	/// below a or the loop runs past it.
	/// </summary>
	public static bool IsSorted(uint a, uint b, xi c)
	{
		if (a == b)
			return true;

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
	public static void PartialSums(uint a, uint b, xi c, uint d, xi e)
	{
		if (a < b)
		{
			// A single element gives e[d] = c[a]. An empty range writes nothing, and sums wrap on
			// uint overflow.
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



	public static bool IsSorted(yd apt)
	{
		uint n = 0;
		uint m = (uint)apt.GetLength();

		// Tests n+1 < m rather than n < m-1, so a length of 0 does not underflow.
		for (; n + 1 < m; n++)
			if (!(apt.GetValueAt(n) <= apt.GetValueAt(n + 1)))
				return false;

		return true;
	}

	public static bool IsSorted(xi apt)
	{
		uint n = 0;
		uint m = (uint)apt.GetLength();

		for (; n + 1 < m; n++)
			if (apt.GetValueAt(n) > apt.GetValueAt(n + 1))
				return false;

		return true;
	}

	public static uint GetMaxIndex(bea map)
	{
		return (uint)MeshUtilities2.GetMaxIndex(map);
	}

	public static bool CheckIndices(xi apt, uint maximum)
	{
		uint mySize = (uint)apt.GetLength();
		uint s = apt.GetBaseOffset();
		bool flag = true;

		// empty is always ok
		if (apt.IsEmpty() || maximum < 0)
			return true;

		for (uint n = 0; flag && n < mySize; n++, s++)
		{
			flag = ((apt.GetValueAt(s) < 0) || ((uint)apt.GetValueAt(s) < maximum));
		}
		return flag;
	}
	/// <summary>
	/// Checks that every entry in the row-major map is below maximum, stepping between rows by the
	/// pitch rather than the width. uint.MaxValue entries count as unset and pass.
	/// </summary>
	public static bool CheckIndices(bea map, uint maximum)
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
			j += nRowStride;
		}

		return flag;
	}


	public static void Remap(xi index, xi apt)
	{
		MeshUtilities2.Remap(index, apt);
	}

	public static void Remap(bea map, xi index)
	{
		MeshUtilities2.Remap(map, index);
	}

	/// <summary>
	/// Builds index[value] = row for every map entry. When several entries share a value, the last
	/// row wins. Values at or beyond the index length, or equal to uint.MaxValue, are skipped.
	/// </summary>
	public static int InvertMap(bea mapIn, xi index)
	{
		uint jj, k, nRows, nCols, nRowMapIndex;

		nCols = mapIn.GetWidth();
		nRows = mapIn.GetHeight();
		// The padding gap between rows. After each row's width has been read, jj skips it to reach
		// the next row start.
		nRowMapIndex = mapIn.GetPitch() - nCols;
		jj = mapIn.GetBaseOffset();
		k = index.GetLength();

		if (mapIn.IsEmpty())
			return 0;

		if (index.IsEmpty())
		{
			// An empty index is sized to max+1 and filled with uint.MaxValue, so values never
			// mapped stay marked as unset. Returns -199 if the resize fails.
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

	public static bool CheckIndices(bea map, cbk menumode, uint dim)
	{

		if (map.IsEmpty())
			return true;

		// A mixed mode is narrowed to the fixed shape its column count implies before checking.
		// AssignPaths applies the same narrowing.
		if ((map.GetWidth() == 3) && (menumode == cbk.CM2_FACE_MIX))
			menumode = cbk.CM2_FACET3;

		if ((map.GetWidth() == 4) && (menumode == cbk.CM2_SOLID_MIX))
			menumode = cbk.CM2_TETRA4;

		if ((map.GetWidth() == 5) && (menumode == cbk.CM2_SOLID_MIX))
			menumode = cbk.CM2_PYRAMID5;

		if ((map.GetWidth() == 6) && (menumode == cbk.CM2_SOLID_MIX))
			menumode = cbk.CM2_WEDGE6;


		bool fRet;
		switch (menumode)
		{
			case cbk.CM2_FACE_MIX:
				fRet = GeometryChecks.IsTriangleOrQuadRegion(map, dim);
				break;
			case cbk.CM2_SOLID_MIX:
				fRet = GeometryChecks.IsPolygonRegion(map, dim);
				break;
			default:
				fRet = GeometryChecks.HasValuesBelow(map, dim, (uint)((int)menumode));
				break;
		}
		return fRet;
	}


	/// <summary>
	/// Validates the shapes and index ranges and reports the first mismatch as -1 to -4. Only
	/// TETRA4 reaches the search, and every other mode returns -5. position is cleared and nInDim
	/// reset to 0 before any check.
	/// </summary>
	public static int AssignPaths(
					  bea mapReject,
					  bea mapAll,
					  bea mapElem,
					  xi pos,
					  cbk menumode,
					  xi position,
					  ref uint nInDim)
	{

		uint dim = mapAll.GetHeight();
		ach cool = new ach();

		position.Clear();
		nInDim = 0;

		if (mapReject.IsEmpty())
			return (int)0;

		if ((mapAll.GetWidth() == 3) && (menumode == cbk.CM2_FACE_MIX))
			menumode = cbk.CM2_FACET3;

		if ((mapAll.GetWidth() == 4) && (menumode == cbk.CM2_SOLID_MIX))
			menumode = cbk.CM2_TETRA4;

		if ((mapAll.GetWidth() == 5) && (menumode == cbk.CM2_SOLID_MIX))
			menumode = cbk.CM2_PYRAMID5;

		if ((mapAll.GetWidth() == 6) && (menumode == cbk.CM2_SOLID_MIX))
			menumode = cbk.CM2_WEDGE6;

		if (mapReject.GetWidth() != ElementShapeTable.GetRejectColumns((uint)menumode))
			return -1;

		if (mapAll.GetWidth() != ElementShapeTable.GetNodeCount((uint)menumode))
			return -2;

		if (mapElem.GetHeight() != dim)
			return -3;

		if (mapElem.GetWidth() != ElementShapeTable.GetElementColumns((uint)menumode))
			return -3;

		if (!CheckIndices(mapElem, dim))
			return -3;

		if (!CheckIndices(pos, dim))
			return -4;

		// give back also the dimension
		nInDim = ElementShapeTable.GetElementColumns((uint)menumode);

		int rese;

		if (menumode == cbk.CM2_TETRA4)
		{
			rese = PathSearch.AssignPaths(mapReject,
				mapAll,
				mapElem,
				pos, position, cool, new akk());
		}
		else
		{
			rese = -5;
		}

		return rese;
	}


}
