/*
 * Holds a list of CoordinateSystemInfo, which the constructor creates empty.
 */
using System;
using System.Collections.Generic;

[CLSCompliant(false)]
internal sealed class ItemContainer
{
	public ItemContainer()
	{
		this.Items = new List<CoordinateSystemInfo>();
	}

	public List<CoordinateSystemInfo> Items;
}
