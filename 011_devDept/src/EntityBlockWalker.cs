/*
 * Passes its parent entity, block-reference stack and update flag unchanged to NestedBlockEntity.
 */
using System.Collections.Generic;

using devDept.Eyeshot.Entities;

internal sealed class EntityBlockWalker : NestedBlockEntity
{
	public EntityBlockWalker(Entity parent, Stack<BlockReference> stackCopy, bool markForUpdate) :
		base(parent, stackCopy, markForUpdate)
	{ }
}
