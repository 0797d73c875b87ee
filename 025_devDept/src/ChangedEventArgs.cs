using System;

/// <summary>
/// Event data of a value about to change: the old value and the new one. A handler may replace
/// the new value (for example with the instance its collection already holds), and the sender
/// then takes the replaced value.
/// </summary>
internal sealed class ChangedEventArgs<T> : EventArgs
{
	public ChangedEventArgs(T oldValue, T newValue)
	{
		OldValue = oldValue;
		NewValue = newValue;
	}

	public T OldValue { get; private set; }

	public T NewValue { get; set; }

	public T GetOldValue()
	{
		return OldValue;
	}

	public T GetNewValue()
	{
		return NewValue;
	}

	public void SetNewValue(T value)
	{
		NewValue = value;
	}
}
