/*
 * A reference to one side of a CurveSet, whose owner keeps per-side links (edges), ring entries
 * (halfEdges) and faces (points). Side selects this side's entry and 1 - Side the twin's entry.
 * Every method reads or rewrites that per-owner storage, so a change made through one reference
 * shows through every reference to the same owner.
 */
using System.Diagnostics;

internal struct HalfEdgeRef
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal CurveSet Owner;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int Side;

	public CurveSet GetOwner()
	{
		return Owner;
	}

	public override string ToString()
	{
		if (Owner == null)
		{
			return StringLookup.GetString(1159852017);
		}
		return string.Format(StringLookup.GetString(1159851548), Owner.HashValue);
	}

	public void CopyTo(ref HalfEdgeRef target)
	{
		target.Owner = Owner;
		// Writes the twin into target: same owner, other side.
		target.Side = 1 - Side;
	}

	public void Flip()
	{
		Side = 1 - Side;
	}

	public void Next(ref HalfEdgeRef target)
	{
		target = Owner.edges[Side];
	}

	internal void Next(ref RingEntry target)
	{
		target = Owner.halfEdges[Side];
	}

	public void Previous(ref HalfEdgeRef target)
	{
		target = Owner.edges[1 - Side];
	}

	/// <summary>
	/// Moves this reference itself to the entry stored at the twin side.
	/// </summary>
	public void Previous()
	{
		this = Owner.edges[1 - Side];
	}

	/// <summary>
	/// points holds four faces per owner. With Side 0 the face is at 0, its opposite at 1, the
	/// inner face at 2 and the opposite inner face at 3; Side 1 swaps each pair.
	/// </summary>
	public Element3 GetFace()
	{
		return Owner.points[Side];
	}

	public Element3 GetOppositeFace()
	{
		return Owner.points[1 - Side];
	}

	internal void SetFace(Element3 face)
	{
		Owner.points[Side] = face;
	}

	internal void SetOppositeFace(Element3 face)
	{
		Owner.points[1 - Side] = face;
	}

	internal Element3 GetInnerFace()
	{
		return Owner.points[2 + Side];
	}

	internal Element3 GetOppositeInnerFace()
	{
		return Owner.points[3 - Side];
	}

	internal void SetInnerFace(Element3 face)
	{
		Owner.points[2 + Side] = face;
	}

	internal void SetOppositeInnerFace(Element3 face)
	{
		Owner.points[3 - Side] = face;
	}

	/// <summary>
	/// Links in both directions: this side now stores other, and other's side stores a copy of this
	/// reference.
	/// </summary>
	internal void Link(ref HalfEdgeRef other)
	{
		Owner.edges[Side] = other;
		other.Owner.edges[other.Side] = this;
	}

	internal void SetNextOwner(CurveSet owner)
	{
		Owner.edges[Side].Owner = owner;
	}

	internal bool Equals(HalfEdgeRef other)
	{
		if (Owner == other.Owner)
		{
			return Side == other.Side;
		}
		return false;
	}

	internal void SetRingNode(SolverNode node)
	{
		Owner.halfEdges[Side].Node = node;
	}

	/// <summary>
	/// Only edges[0] is checked, while Detach clears both.
	/// </summary>
	internal static bool IsDetached(CurveSet owner)
	{
		return owner.edges[0].Owner == null;
	}

	internal static void Detach(CurveSet owner)
	{
		owner.edges[0].Owner = null;
		owner.edges[1].Owner = null;
	}
}
