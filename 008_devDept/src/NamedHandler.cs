using System;
using System.Diagnostics;

/// <summary>
/// Pairs a name with a callback; the name may be null, the callback may not.
/// </summary>
internal sealed class NamedHandler
{
	private readonly Action<ItemIndex> handler;

	private readonly string name;

	public NamedHandler(string name, Action<ItemIndex> handler)
	{
		this.name = name;
		this.handler = handler ?? throw new ArgumentNullException(ResourceStrings.GetString(984707391));
	}

	public string GetName()
	{
		return name;
	}

	[DebuggerStepThrough]
	public void Dispatch(ItemIndex index)
	{
		handler(index);
	}

	/// <summary>Returns the name of this handler.</summary>
	public override string ToString()
	{
		return GetName();
	}
}
