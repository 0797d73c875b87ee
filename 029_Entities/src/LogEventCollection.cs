using System;
using System.Text;

/// <summary>
/// It's a strong-typed collection of ValidationResult objects
/// </summary>
[Serializable]
internal sealed class LogEventCollection : ItemCollectionBase
{
	/// <summary>
	/// Instantiate an empty LogEventCollection object
	/// </summary>
	public LogEventCollection() { }

	/// <summary>
	/// Instantiate a LogEventCollection object with the items specified
	/// </summary>
	/// <param name="items">Items to add</param>
	public LogEventCollection(params ValidationResult[] items)
	{
		AddRange(items);
	}

	#region Collection methods

	/// <summary>
	/// Standard indexer 
	/// </summary>
	[global::System.Runtime.CompilerServices.IndexerName("bxyn"),
	System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public new ValidationResult this[int index]
	{
		// A stored element that is not a ValidationResult reads back as null.
		get {return GetInnerList()[index] as ValidationResult;}
		set {GetInnerList()[index] = value;}
	}

	/// <summary>
	/// Adds a ValidationResult to the collection
	/// </summary>
	/// <param name="value">A ValidationResult</param>
	/// <returns>Position in collection where the new item is inserted</returns>
	public int AddEvent(ValidationResult value)
	{
		return GetInnerList().Add(value);
	}

	/// <summary>
	/// Adds a ValidationResult to the collection
	/// </summary>
	/// <param name="message">Error message</param>
	/// <param name="errorItem">Entity with the error</param>
	/// <param name="ex">Possible exception</param>
	/// <param name="severity">Error severity</param>
	/// <param name="data">Additional information</param>
	/// <returns>ValidationResult created</returns>
	public ValidationResult LogEvent(string message, object errorItem, Exception ex, Severity severity, object[] data)
	{
		ValidationResult currentError = new ValidationResult(message, errorItem, ex, severity, data);
		// The created result is returned so the caller can keep working with the same instance
		// that was stored.
		AddEvent(currentError);
		return currentError;
	}

	/// <summary>
	/// Adds a ValidationResult to the collection
	/// </summary>
	/// <param name="message">Error message</param>
	/// <param name="errorItem">Entity with the error</param>
	/// <param name="data">Additional information</param>
	/// <returns>ValidationResult created</returns>
	public ValidationResult LogEvent(string message, object errorItem, object[] data)
	{
		// These shorter overloads always log with Severity.NotSet and without an exception where
		// none is given. FindMessage only looks for High, Normal and Low.
		return this.LogEvent(message, errorItem, null, Severity.NotSet, data);
	}

	/// <summary>
	/// Adds a ValidationResult to the collection
	/// </summary>
	/// <param name="message">Error message</param>
	/// <param name="data">Additional information</param>
	/// <returns>ValidationResult created</returns>
	public ValidationResult LogEvent(string message, object[] data)
	{
		return this.LogEvent(message, null, null, Severity.NotSet, data);
	}

	/// <summary>
	/// Adds a ValidationResult to the collection
	/// </summary>
	/// <param name="message">Error message</param>
	/// <param name="errorItem">Entity with the error</param>
	/// <param name="ex">Possible exception</param>
	/// <param name="data">Additional information</param>
	/// <returns>ValidationResult created</returns>
	public ValidationResult LogEvent(string message, object errorItem, Exception ex, object[] data)
	{
		return this.LogEvent(message, errorItem, ex, Severity.NotSet, data);
	}

	/// <summary>
	/// Adds a collection of ValidationResult object to the collection
	/// </summary>
	/// <param name="value"></param>
	public void AddRange(ValidationResult[] value)
	{
		// A null array is ignored rather than treated as an error.
		if(value == null) return;
		foreach(ValidationResult item in value)
			AddEvent(item);
	}

	/// <summary>
	/// Adds a collection of ValidationResult object to the collection
	/// </summary>
	/// <param name="value"></param>
	public void AddRange(LogEventCollection value)
	{
		if(value == null) return;
		foreach(ValidationResult item in value)
			AddEvent(item);
	}

	/// <summary>
	/// Inserts item into the collection at specified position.
	/// </summary>
	/// <param name="index">Index</param>
	/// <param name="item">Item to insert</param>
	public void InsertItem(int index, ValidationResult item)
	{
		GetInnerList().Insert(index, item);
	}

	/// <summary>
	/// Removes item from the collection.
	/// </summary>
	/// <param name="value">Item to remove</param>
	public void RemoveItem(ValidationResult value)
	{
		GetInnerList().Remove(value);
	}

	/// <summary>
	///  Copies the elements of the ICollection to an Array, starting at the specified index of the Array.
	/// </summary>
	/// <param name="array">The one-dimensional Array that is the destination of the elements copied from ICollection. The Array must have zero-based indexing.</param>
	/// <param name="index">The zero-based index in array at which copying begins.</param>
	public void CopyItemsTo(ValidationResult[] array, int index)
	{
		GetInnerList().CopyTo(array, index);
	}

	/// <summary>
	/// Retrieves index of the item specified
	/// </summary>
	/// <param name="value">Item</param>
	/// <returns>Item index. -1 if not found.</returns>
	public int IndexOfItem(ValidationResult value)
	{
		return GetInnerList().IndexOf(value);
	}

	/// <summary>
	/// Determines whether this collection contains the specified value.
	/// </summary>
	/// <param name="value">Value to search for</param>
	/// <returns>true if value is found; otherwise, false.</returns>
	public bool ContainsItem(ValidationResult value)
	{
		return GetInnerList().Contains(value);
	}

	#endregion

	#region Overrides (ToString, AsString)

	/// <summary>
	///  Returns all items as text, one per line.
	/// </summary>
	public override string ToString()
	{
		return this.Format(null);
	}

	/// <summary>
	///  Returns all items as text, one per line.
	/// </summary>
	/// <param name="options">Format options. If null, the default ones are used.</param>
	public string Format(FormatOptions options)
	{
		if (options == null)
				options = FormatOptionsProvider.GetDefault();

		// The starting capacity allows about 128 characters per event. With 10 events the builder
		// starts at 1280 characters, and with none it returns an empty string.
		StringBuilder sb = new StringBuilder(128 * Count);
		for(int i=0; i<Count; i++)
		{
			this[i].AsString(sb, options, 0);
			// The line break goes only between events, so the text has no trailing newline.
			if(i<Count-1)
				sb.Append(Environment.NewLine);
		}	

		return sb.ToString();
	}

	/// <summary>
	/// Returns the main message to be shown on top of errors panel
	/// </summary>
	/// <param name="defValue">Value returned when no message is found</param>
	/// <returns></returns>
	public string FindMessage(string defValue)
	{
		// High events are searched first, then Normal, both from the newest event backward. Low
		// events are searched last, from the oldest forward, skipping events whose code is in the
		// excluded catalog set.
		string ret = GetMainMessage(Severity.High, false, null);
		if (ret != null) return ret;

		ret = GetMainMessage(Severity.Normal, false, null);
		if (ret != null) return ret;

		ret = GetMainMessage(Severity.Low, true, new EventFilter(o => o.GetCode() != MessageCatalog.GetString(-1628311039) && o.GetCode() != MessageCatalog.GetString(-1628312226) && o.GetCode() != MessageCatalog.GetString(-1628309765) && o.GetCode() != MessageCatalog.GetString(-1628369476) && o.GetCode() != MessageCatalog.GetString(-1628309892)));
		if (ret != null) return ret;

		// defValue comes back when no pass finds a message, which includes an empty collection.
		return defValue;
	}

	string GetMainMessage(Severity severity, bool up, EventFilter predicate)
	{
		// A null filter accepts every event.
		predicate = predicate ?? new EventFilter(r => true);
		// With up set, the scan runs from index 0 forward, otherwise from the last index back.
		// With Count 0 the loop never runs and null is returned.
		int start = up ? 0 : Count - 1;
		while (up && start < Count || !up && start >= 0)
		{
			var res = this[start];
			if (predicate(res))
			{
				bool first = false;
				// A top-level event of the wanted severity with no data entries is returned on its
				// own.
				if (res.GetSeverity() == severity)
				{
					first = true;
					if (res.GetData().Count == 0)
						return res.GetMessage();
				}
				// Otherwise the first data entry that passes the filter and has the wanted
				// severity is used. If the parent also matched, both messages are joined with the
				// catalog separator; if not, only the entry's message is returned. A matching
				// parent with no matching entry yields nothing, and the scan goes on. Each data
				// entry is cast to ValidationResult by the foreach.
				foreach (ValidationResult sub in res.GetData())
					if (predicate(sub) && sub.GetSeverity() == severity)
					{
						if (first)
							return res.GetMessage() + MessageCatalog.GetString(-1628343548) + sub.GetMessage();
						else
							return sub.GetMessage();
					}
			}
			start += up ? 1 : -1;
		}
		return null;
	}

	#endregion

	private delegate bool EventFilter(ValidationResult item);
}
