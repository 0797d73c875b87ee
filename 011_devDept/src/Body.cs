/*
 * Each Body is a node in a doubly linked list, joined through Previous and Next. It pairs a
 * VertexFan block with an optional NodeCursor and carries an Index and a Level. Its get and set
 * methods read and write those fields directly.
 */
using System;

internal sealed class Body
{
	internal int Index;

	internal int Level;

	internal VertexFan Block;

	internal NodeCursor Entity;

	internal Body Previous;

	internal Body Next;

	public Body(VertexFan block)
	{
		Block = block;
	}

	public Body(VertexFan block, NodeCursor entity)
	{
		Block = block;
		Entity = entity;
		// The first Body built for a given cursor becomes that cursor's First, later ones leave it
		// unchanged, and a null cursor is skipped.
		if (entity != null && entity.First == null)
		{
			entity.First = this;
		}
	}

	public int GetIndex()
	{
		return Index;
	}

	public void SetIndex(int value)
	{
		Index = value;
	}

	public int GetLevel()
	{
		return Level;
	}

	public void SetLevel(int value)
	{
		Level = value;
	}

	public VertexFan GetBlock()
	{
		return Block;
	}

	public void SetBlock(VertexFan value)
	{
		Block = value;
	}

	public NodeCursor GetEntity()
	{
		return Entity;
	}

	public void SetEntity(NodeCursor value)
	{
		Entity = value;
	}

	public Body GetPrevious()
	{
		return Previous;
	}

	public void SetPrevious(Body value)
	{
		Previous = value;
	}

	public Body GetNext()
	{
		return Next;
	}

	public void SetNext(Body value)
	{
		Next = value;
	}

	public override string ToString()
	{
		return string.Format(StringResources.GetString(923196739), Index, Block.Id);
	}
}
