using System;
using System.Diagnostics;

internal sealed class TypedValueEventArgs : EventArgs
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Type eventType;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private object eventValue;

	public TypedValueEventArgs(Type type, object value)
	{
		SetEventType(type);
		SetEventValue(value);
	}

	public Type GetEventType()
	{
		return eventType;
	}

	private void SetEventType(Type type)
	{
		eventType = type;
	}

	public object GetEventValue()
	{
		return eventValue;
	}

	private void SetEventValue(object value)
	{
		eventValue = value;
	}
}
