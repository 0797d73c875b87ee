/*
 * Pairs an entity with a stack of block references as a key; two keys are equal only for the same
 * entity instance and stacks with equal elements in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable 1591

internal sealed class EntityStackKey
{
	internal devDept.Eyeshot.Entities.Entity entity;
	internal Stack<devDept.Eyeshot.Entities.BlockReference> blockStack;
	public EntityStackKey(devDept.Eyeshot.Entities.Entity entity, Stack<devDept.Eyeshot.Entities.BlockReference> blockStack)
	{
		this.entity = entity;
		this.blockStack = blockStack;
	}
	public override int GetHashCode()
	{
		// Folds the entity and then each stack element, top of stack first, by multiplying by 397
		// and XORing, so the same references in another order usually hash differently.
		int num = 0;
		num = ((num * 397) ^ entity.GetHashCode());
		foreach ( devDept.Eyeshot.Entities.BlockReference blockReference in this.blockStack )
		{
			num = ((num * 397) ^ blockReference.GetHashCode());
		}
		return num;
	}
	public override bool Equals(object obj)
	{
		EntityStackKey tmp = obj as EntityStackKey;
		return tmp != null && ( tmp.blockStack.SequenceEqual<devDept.Eyeshot.Entities.BlockReference>(this.blockStack) && (object)tmp.entity == (object)this.entity );
	}
}
