/*
 * Adds an IsActive flag to InstanceInfo that starts as true; both constructors only forward to the
 * base.
 */
using System.Collections.Generic;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;

internal sealed class InstanceState : InstanceInfo
{
	internal bool IsActive = true;

	public InstanceState() : base()
	{
	}

	public InstanceState(Stack<BlockReference> blockRefs) : base(blockRefs)
	{
	}
}
