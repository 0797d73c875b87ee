/// <summary>
/// Holds a hash value, point slots, edge references and ring entries for one curve set; it starts
/// with four point slots and two of each reference kind. GetPart returns a ring entry's node only
/// when that node's Id is not -1, otherwise null.
/// </summary>
internal sealed class CurveSet : IIndexedSource, Base2
{
	internal int HashValue;
	internal HalfEdgeRef[] edges;
	internal Element3[] points;
	internal RingEntry[] halfEdges;
	internal int PointCount;

	public CurveSet()
	{
		points = new Element3[4];
		PointCount = 0;
		edges = new HalfEdgeRef[2];
		halfEdges = new RingEntry[2];
	}

	public int GetStartPointX()
	{
		return points[0].Index;
	}

	public int GetEndPointX()
	{
		return points[1].Index;
	}

	public int GetSegmentCount()
	{
		return PointCount;
	}

	public Element3 GetSlot(int index)
	{
		return points[index];
	}

	public FaceInput GetPart(int index)
	{
		if (halfEdges[index].Node.Id != -1)
			return halfEdges[index].Node;
		return null;
	}

	public override int GetHashCode()
	{
		return HashValue;
	}

	public override string ToString()
	{
		return string.Format(StringLookup.GetString(1159851580), HashValue);
	}
}
