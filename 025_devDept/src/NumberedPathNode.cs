/*
 * Holds a position, a parent and two list cursors. Each node is numbered from one static counter
 * that all instances share.
 */
using System.Collections.Generic;

internal sealed class NumberedPathNode
{
	public Vector3D2 Position = new Vector3D2();

	public rb Parent;

	public int Id;

	public static int NextId;

	public List<cfo>.Enumerator LeftCursor;

	public List<cfo>.Enumerator RightCursor;

	public NumberedPathNode()
	{
		AssignId();
	}

	public NumberedPathNode(Vector3D2 position, rb parent)
	{
		// Position is copied into the node's own vector by CopyFrom, not by assigning the reference.
		Position.CopyFrom(position);
		Parent = parent;
		AssignId();
	}

	public NumberedPathNode(Vector3D2 position, rb parent, List<cfo>.Enumerator leftCursor, List<cfo>.Enumerator rightCursor)
	{
		LeftCursor = leftCursor;
		RightCursor = rightCursor;
		Position.CopyFrom(position);
		Parent = parent;
		AssignId();
	}

	/// <summary>
	/// Each call takes the counter's current value and then advances it. With NextId at 5, two new
	/// nodes get 5 and 6, and calling this again gives an existing node a new id.
	/// </summary>
	public void AssignId()
	{
		Id = NextId;
		NextId++;
	}
}
