using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
internal sealed class TagInfo2
{
	private readonly int order;

	private readonly bool enabled;

	private readonly string name;

	private readonly string alias;

	private readonly bool hasAlias;

	public TagInfo2(int order, bool enabled, string name, string alias = null)
	{
		this.order = order;
		this.enabled = enabled;
		this.name = name;
		this.alias = alias;
		// Worked out once here, so HasAlias is true only when an alias was given, even an empty
		// one.
		hasAlias = alias != null;
	}

	public int GetOrder()
	{
		return order;
	}

	public bool GetEnabled()
	{
		return enabled;
	}

	public string GetName()
	{
		return name;
	}

	public string GetAlias()
	{
		return alias;
	}

	public bool HasAlias()
	{
		return hasAlias;
	}

	public override string ToString()
	{
		return string.Format(StringTable.lha(873907118), GetOrder(), GetName(), GetEnabled());
	}
}
