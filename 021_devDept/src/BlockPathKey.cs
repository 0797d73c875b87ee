/*
 * Lets an entity and the stack of block references leading to it act as one dictionary key. Two
 * keys are equal when they hold the same entity instance and equal references in the same order.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using System.Linq;

internal sealed class BlockPathKey
{
	internal Entity entity;

	internal Stack<BlockReference> blockPath;

	public BlockPathKey(Entity target, Stack<BlockReference> path)
	{
		entity = target;
		blockPath = path;
	}

	public override int GetHashCode()
	{
		int hash = 0;
		// Hashes the entity, then each reference in stack enumeration order with a multiplier of
		// 397, so the same references in another order usually hash differently.
		hash = (hash * 397) ^ entity.GetHashCode();
		foreach (BlockReference reference in blockPath)
		{
			hash = (hash * 397) ^ reference.GetHashCode();
		}
		return hash;
	}

	public override bool Equals(object obj)
	{
		BlockPathKey other = obj as BlockPathKey;
		return other != null && System.Linq.Enumerable.SequenceEqual<BlockReference>(other.blockPath, blockPath) && other.entity == entity;
	}
}
