/*
 * Enumerates the edges of a node ring structure, each once, as GridDimensions built from the start
 * index, the end index and the owner's point count. Each node is visited in three steps (0 to 2).
 * A step's edge is reported only when its node index is lower than its twin's, or when the twin's
 * index is -1, so shared edges are not repeated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class SegmentEnumerator : IEnumerator<GridDimensions>, IDisposable, IEnumerator
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] IEnumerator<SolverNode> _nodes;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] RingEntry _entry;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] RingEntry _twin;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] HalfEdgeRef _edge;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] GridDimensions _current;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] Element3 _start;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] Element3 _end;

	/// <summary>
	/// The constructor already advances to the first node; Reset rewinds only the node enumerator
	/// and leaves the entry step unchanged.
	/// </summary>
	public SegmentEnumerator(Context3 context)
	{
		_nodes = context.Nodes.GetEnumerator();
		_nodes.MoveNext();
		_entry.Node = _nodes.Current;
		_entry.Step = 0;
	}

	public GridDimensions Current
	{
		get { return _current; }
	}

	public void Dispose()
	{
		_nodes.Dispose();
	}

	object IEnumerator.Current
	{
		get { return _current; }
	}

	public bool MoveNext()
	{
		// An empty node sequence leaves Node null, so enumeration ends immediately.
		if (_entry.Node == null) return false;
		_current = null;
		while (_current == null)
		{
			if (_entry.Step == 3)
			{
				if (!_nodes.MoveNext()) return false;
				_entry.Node = _nodes.Current;
				_entry.Step = 0;
			}
			_entry.GetTwin(ref _twin);
			if (_entry.Node.Index < _twin.Node.Index || _twin.Node.Index == -1)
			{
				_start = _entry.GetStart();
				_end = _entry.GetEnd();
				_entry.GetEdge(ref _edge);
				_current = new GridDimensions(_start.Index, _end.Index, _edge.Owner.PointCount);
			}
			_entry.Step++;
		}
		return true;
	}

	public void Reset()
	{
		_nodes.Reset();
	}
}
