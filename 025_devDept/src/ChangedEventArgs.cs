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

/// <summary>
/// Event data of a changed property of a licence component: the property name, the component it
/// was raised on, and for collection changes the element and the action. Each component that
/// passes the event on to its own listeners pushes itself on the source stack, so the stack holds
/// the path from the changed component up.
/// </summary>
internal sealed class ChangedEventArgs : EventArgs
{
	private string propertyName;
	private readonly object element;
	private readonly System.ComponentModel.CollectionChangeAction action;
	private readonly System.Collections.Generic.Stack<object> sourceStack = new System.Collections.Generic.Stack<object>();

	public ChangedEventArgs(string propertyName, object source)
	{
		this.propertyName = propertyName;
		sourceStack.Push(source);
	}

	public ChangedEventArgs(string propertyName, object source, object element, System.ComponentModel.CollectionChangeAction action) : this(propertyName, source)
	{
		this.element = element;
		this.action = action;
	}

	public string GetPropertyName()
	{
		return propertyName;
	}

	/// <summary>Renames the change as a component passes it on under its own property.</summary>
	public void SetPropertyName(string value)
	{
		propertyName = value;
	}

	public object GetElement()
	{
		return element;
	}

	public System.ComponentModel.CollectionChangeAction GetChangeAction()
	{
		return action;
	}

	public System.Collections.Generic.Stack<object> GetSourceStack()
	{
		return sourceStack;
	}
}
