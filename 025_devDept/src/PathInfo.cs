/*
 * Stores a path's segment count, total length and segment list. The count is set separately, not
 * derived from the list, and GetSegments returns the list by reference.
 */
using System.Collections.Generic;

internal sealed class PathInfo
{
	int _segmentCount;
	long _totalLength;
	List<PathSegment> _segments;

	public PathInfo()
	{
		_segmentCount = 0;
		_totalLength = 0L;
		_segments = new List<PathSegment>();
	}

	public int GetSegmentCount()
	{
		return _segmentCount;
	}

	public void SetSegmentCount(int value)
	{
		_segmentCount = value;
	}

	public long GetTotalLength()
	{
		return _totalLength;
	}

	public void SetTotalLength(long value)
	{
		_totalLength = value;
	}

	public List<PathSegment> GetSegments()
	{
		return _segments;
	}
}
