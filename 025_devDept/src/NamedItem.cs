/*
 * Stores a name, label, category and description, and notifies registered handlers whenever a
 * setter assigns a different value. Calling Clear2 through the interface freezes the item, after
 * which every setter throws before changing anything. Handlers are added and removed with a
 * lock-free compare-and-swap loop.
 */
using System;
using System.Threading;

[Serializable]
internal sealed class NamedItem : IEventSource
{
	/// <summary>
	/// Set only by Clear2 and never reset here, so freezing is one-way.
	/// </summary>
	private bool _isFrozen;

	private StatusChangedHandler _changed;

	private string _name;

	private string _label;

	private ZaltaVex.Licensing.v5.CustomFieldType _category;

	private string _description;

	public NamedItem()
	{
	}

	public NamedItem(string name, string label, ZaltaVex.Licensing.v5.CustomFieldType category, string description)
	{
		_name = name;
		_label = label;
		_category = category;
		_description = description;
	}

	public void AddHandler(StatusChangedHandler handler)
	{
		StatusChangedHandler current = _changed;
		StatusChangedHandler expected;
		do
		{
			expected = current;
			StatusChangedHandler combined = (StatusChangedHandler)Delegate.Combine(expected, handler);
			// Retries if another thread replaced the delegate between the read and the swap, so
			// concurrent adds are not lost.
			current = Interlocked.CompareExchange(ref _changed, combined, expected);
		}
		while (current != expected);
	}

	public void RemoveHandler(StatusChangedHandler handler)
	{
		StatusChangedHandler current = _changed;
		StatusChangedHandler expected;
		do
		{
			expected = current;
			StatusChangedHandler remaining = (StatusChangedHandler)Delegate.Remove(expected, handler);
			// Same retry as AddHandler; removing a handler that was never added leaves the list as
			// it was.
			current = Interlocked.CompareExchange(ref _changed, remaining, expected);
		}
		while (current != expected);
	}

	private void OnChanged(ChangedEventArgs args)
	{
		if (_changed != null)
		{
			_changed(this, args);
		}
	}

	public string GetName()
	{
		return _name;
	}

	public void SetName(string value)
	{
		EnsureNotFrozen();
		// Equal values, including both null, raise no notification.
		if (_name != value)
		{
			_name = value;
			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159764963), this));
		}
	}

	public string GetLabel()
	{
		return _label;
	}

	public void SetLabel(string value)
	{
		EnsureNotFrozen();
		if (_label != value)
		{
			_label = value;
			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159762681), this));
		}
	}

	public ZaltaVex.Licensing.v5.CustomFieldType GetCategory()
	{
		return _category;
	}

	public void SetCategory(ZaltaVex.Licensing.v5.CustomFieldType value)
	{
		EnsureNotFrozen();
		if (_category != value)
		{
			_category = value;
			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159762187), this));
		}
	}

	public string GetDescription()
	{
		return _description;
	}

	public void SetDescription(string value)
	{
		EnsureNotFrozen();
		if (_description != value)
		{
			_description = value;
			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159762203), this));
		}
	}

	public override string ToString()
	{
		// With a label, formats label and name together; otherwise falls back to the name, then to
		// the type name.
		if (_label != null)
		{
			return string.Format(StringLookup.GetString(1159763542), _label, _name);
		}
		if (_name != null)
		{
			return _name;
		}
		return base.ToString();
	}

	void IEventSource.Clear2()
	{
		_isFrozen = true;
	}

	/// <summary>
	/// Runs before the equality check, so even setting the current value on a frozen item throws.
	/// </summary>
	private void EnsureNotFrozen()
	{
		if (_isFrozen)
		{
			throw new LicensingException(StringLookup.GetString(1159762208));
		}
	}
}
