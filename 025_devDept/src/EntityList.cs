/*
 * Holds a LinkRef list that the constructor creates empty rather than leaving null.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591

[CLSCompliantAttribute(false)]
internal sealed class EntityList
{
	public List<LinkRef> Blocks;
	public EntityList()
	{
		this.Blocks = new List<LinkRef>();
	}
}
