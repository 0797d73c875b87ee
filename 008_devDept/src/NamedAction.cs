/*
 * Pairs a name with a callback on PathBuilder that runs only when the builder's path commands
 * report a level at least equal to requiredLevel.
 */
using System;
using System.Diagnostics;

internal sealed class NamedAction
{
	public NamedAction(string name, int requiredLevel, Action<PathBuilder> impl)
	{
		this.name = (name ?? throw new ArgumentNullException(ResourceStrings.GetString(984687893)));
		this.requiredLevel = requiredLevel;
		this.impl = (impl ?? throw new ArgumentNullException(ResourceStrings.GetString(984687886)));
	}

	public string GetName()
	{
		return this.name;
	}

	[DebuggerStepThrough]
	public void Execute(PathBuilder packet)
	{
		if (packet == null)
		{
			throw new ArgumentNullException(ResourceStrings.GetString(984687875));
		}
		// With requiredLevel 3 and joe() returning 2, jok() is called instead and impl is skipped;
		// with joe() returning 3, impl runs.
		if (packet.GetPathCommands().joe() < this.requiredLevel)
		{
			packet.GetPathCommands().jok();
			return;
		}
		this.impl(packet);
	}

	public override string ToString()
	{
		return this.GetName();
	}

	private readonly int requiredLevel;

	private readonly Action<PathBuilder> impl;

	private readonly string name;
}
