/*
 * Holds a list node with parent, child and next links, a vertex, visited flag, index, state and
 * weight.
 */
using System;

internal sealed class LinkedNode
{
	internal LinkedNode Parent, Child;
	internal Vertex2 Vertex;
	internal bool IsVisited;
	internal int Index;
	internal NodeState State;
	internal double Weight;
	internal LinkedNode Next;
	internal LinkedNode() 
	{
		this.Next = null;
	}
}
