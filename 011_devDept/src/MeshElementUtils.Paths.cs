internal static partial class MeshElementUtils
{
	/// <summary>
	/// Validates the shapes and index ranges and reports the first mismatch as -1 to -4. Only
	/// TETRA4 reaches the search, and every other mode returns -5. position is cleared and nInDim
	/// reset to 0 before any check.
	/// </summary>
	public static int AssignPaths(
					  PixelGrid mapReject,
					  PixelGrid mapAll,
					  PixelGrid mapElem,
					  UIntVector pos,
					  Cm2ElementType menumode,
					  UIntVector position,
					  ref uint nInDim)
	{

		uint dim = mapAll.GetHeight();
		UIntHashSet cool = new UIntHashSet();

		position.Clear();
		nInDim = 0;

		if (mapReject.IsEmpty())
			return (int)0;

		if ((mapAll.GetWidth() == 3) && (menumode == Cm2ElementType.CM2_FACE_MIX))
			menumode = Cm2ElementType.CM2_FACET3;

		if ((mapAll.GetWidth() == 4) && (menumode == Cm2ElementType.CM2_SOLID_MIX))
			menumode = Cm2ElementType.CM2_TETRA4;

		if ((mapAll.GetWidth() == 5) && (menumode == Cm2ElementType.CM2_SOLID_MIX))
			menumode = Cm2ElementType.CM2_PYRAMID5;

		if ((mapAll.GetWidth() == 6) && (menumode == Cm2ElementType.CM2_SOLID_MIX))
			menumode = Cm2ElementType.CM2_WEDGE6;

		if (mapReject.GetWidth() != ElementShapeTable.GetMaxDegree((uint)menumode))
			return -1;

		if (mapAll.GetWidth() != ElementShapeTable.GetMaxNodes((uint)menumode))
			return -2;

		if (mapElem.GetHeight() != dim)
			return -3;

		if (mapElem.GetWidth() != ElementShapeTable.GetMinDegree((uint)menumode))
			return -3;

		if (!CheckIndices(mapElem, dim))
			return -3;

		if (!CheckIndices(pos, dim))
			return -4;

		// give back also the dimension
		nInDim = ElementShapeTable.GetMinDegree((uint)menumode);

		int rese;

		if (menumode == Cm2ElementType.CM2_TETRA4)
		{
			rese = PathSearch.AssignPaths(mapReject,
				mapAll,
				mapElem,
				pos, position, cool, new TetraElement());
		}
		else
		{
			rese = -5;
		}

		return rese;
	}
}
