/*
 * Carries one collection change as event data: the action and the affected element. Both are
 * mutable after construction, so a raiser can reuse one instance and switch its action before
 * passing it on.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

internal sealed class CollectionChangeArgs : EventArgs
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] object _element;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] CollectionChangeAction _action;

	public CollectionChangeArgs() { }

	public CollectionChangeArgs(CollectionChangeAction action, object element)
	{
		_element = element;
		_action = action;
	}

	public object GetElement()
	{
		return _element;
	}

	public void SetElement(object element)
	{
		_element = element;
	}

	public CollectionChangeAction GetChangeAction()
	{
		return _action;
	}

	public void SetChangeAction(CollectionChangeAction action)
	{
		_action = action;
	}
}
