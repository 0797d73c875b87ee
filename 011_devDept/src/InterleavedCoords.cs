/*
 * Decodes three index lists into coordinate values and merges them into one flat list. FromModel
 * reads a header, a vertex count and three int32 index lists from the reader, in that order.
 * Interleave dequantizes each list against its own header coordinates and emits the values in
 * triples.
 */
using System.Collections.Generic;

/// <summary>
/// Holds three index lists and interleaves their decoded coordinates.
/// </summary>
internal sealed class InterleavedCoords
{
	private TriangleVertices header;
	private IList<int> currentIndices;
	private IList<int> nextIndices;
	private IList<int> previousIndices;

	public InterleavedCoords(TriangleVertices header, int numVertices, System.Collections.Generic.IList<int> loc, System.Collections.Generic.IList<int> locNext, System.Collections.Generic.IList<int> locPrev)
	{
		this.header = header;

		// vertex data is stored within these arrays
		this.currentIndices = loc;
		this.nextIndices = locNext;
		this.previousIndices = locPrev;
	}

	public IList<double> Interleave()
	{
		IList<double> FaceLoops;

		IList<double> dirFLoopCurrX = Codec.Dequantize(this.currentIndices, header.GetFirstCoords(), header.GetCount());
		IList<double> dirFLoopNextX = Codec.Dequantize(this.nextIndices, header.GetSecondCoords(), header.GetCount());
		IList<double> dirFLoopPrevX = Codec.Dequantize(this.previousIndices, header.GetThirdCoords(), header.GetCount());

		FaceLoops = new List<double>();

		// Gives three values per current index; two indices give six values ordered curr, next,
		// prev, curr, next, prev. The next and previous lists must be at least as long as the
		// current list.
		for (int i = 0; i < currentIndices.Count; i++)
		{
			FaceLoops.Add(dirFLoopCurrX[i]);
			FaceLoops.Add(dirFLoopNextX[i]);
			FaceLoops.Add(dirFLoopPrevX[i]);
		}

		return FaceLoops;
	}

	public static InterleavedCoords FromModel(ParameterBlock reader)
	{
		TriangleVertices header = TriangleVertices.Create(reader);

		int numVertices = reader.GetSource().ReadAlignedInt();

		// Arguments are evaluated left to right, so the three lists are read as current, next,
		// previous.
		return new InterleavedCoords(header, numVertices, IndexReader.ReadMappedIndices(reader, ElementKind.TYPE_INT32), IndexReader.ReadMappedIndices(reader, ElementKind.TYPE_INT32), IndexReader.ReadMappedIndices(reader, ElementKind.TYPE_INT32));
	}

}
