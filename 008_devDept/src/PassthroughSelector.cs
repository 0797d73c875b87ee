using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

/// <summary>
/// A node mapper that returns the input list object itself, unchanged and not copied.
/// </summary>
internal sealed class PassthroughSelector : INodeMapper
{
	public PassthroughSelector()
	{

	}

	private static readonly PassthroughSelector instance = new PassthroughSelector();

	public static PassthroughSelector GetInstance()
	{
		return instance;
	}

	public IEnumerable<ResourceRecord> Map(IReadOnlyList<ResourceRecord> connections)
	{
		return connections;
	}
}
