using System;
using System.Collections;
using System.ComponentModel;
using System.Threading;

/// <summary>
/// Serializable bag of named values.
/// </summary>
[System.Serializable()]
internal abstract class StateBag : IFreezable, IXmlPersistable
{
	bool _locked;
	readonly string _name;
	int _updating;
	ChangeHandler2 _changed;

	/// <summary>
	/// Writes the object to XML.
	/// </summary>
	/// <param name="element"></param>
	/// <param name="context"></param>
	/// <returns></returns>
	internal abstract bool WriteXml(System.Xml.XmlWriter element, IXmlContext context);

	/// <summary>
	/// Reads the object from XML.
	/// </summary>
	/// <param name="reader"></param>
	/// <returns></returns>
	internal abstract bool ReadXml(System.Xml.XmlReader reader);

	/// <summary>
	/// Collection of properties
	/// </summary>
	readonly Hashtable _properties = new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());

	/// <summary>
	/// 
	/// </summary>
	/// <param name="name"></param>
	protected StateBag(string name)
	{
		_name = name;
	}

	#region Events
	/// <summary>
	/// Adds a listener that is notified when the values change.
	/// </summary>
	/// <param name="handler"></param>
	public void AddChangeHandler(ChangeHandler2 handler)
	{
		// Lock-free add: the combined delegate is published only if no other thread replaced
		// _changed in the meantime, otherwise the loop retries with the newer list.
		ChangeHandler2 current = _changed;
		ChangeHandler2 previous;
		do
		{
			previous = current;
			ChangeHandler2 combined = (ChangeHandler2)Delegate.Combine(previous, handler);
			current = Interlocked.CompareExchange(ref _changed, combined, previous);
		} while (current != previous);
	}

	/// <summary>
	/// Removes a listener added with <see cref="AddChangeHandler"/>.
	/// </summary>
	/// <param name="handler"></param>
	public void RemoveChangeHandler(ChangeHandler2 handler)
	{
		ChangeHandler2 current = _changed;
		ChangeHandler2 previous;
		do
		{
			previous = current;
			ChangeHandler2 reduced = (ChangeHandler2)Delegate.Remove(previous, handler);
			current = Interlocked.CompareExchange(ref _changed, reduced, previous);
		} while (current != previous);
	}

	///<summary>
	///Sends an event to all listeners, unless an update is in progress.
	///</summary>
	///<param name="e">The <see cref="ChangeArgs"/> to send as part of the event.</param>
	void OnChanged(ChangeArgs e)
	{
		if (this._updating > 0)
		{
			return;
		}

		// The field is read twice, so a handler removed on another thread between the check and
		// the call could leave this call with null.
		if (this._changed != null)
		{
			this._changed(this, e);
		}
	}
	#endregion

	/// <summary>
	/// Returns a dictionary of properties
	/// </summary>
	/// <returns></returns>
	public IDictionary GetItems()
	{
		return _properties;
	}

	///<summary>Gets the value of the property, trying the aliases when the name is not found.</summary>
	///<returns>The value of the property, or null.</returns>
	///<param name="name">The name of the property.</param>
	///<param name="aliases">Alternative names of the property.</param>
	protected virtual object GetValue(string name, string[] aliases)
	{
		// The Hashtable compares keys without regard to case, so "Color" and "color" are the same
		// property. A non-null name always wins over any alias.
		object v = _properties[name];
		if (v != null)
			return v;
		if (aliases != null)
			foreach (string alias in aliases)
			{
				v = _properties[alias];
				if (v != null)
					return v;
			}
		return v;
	}

	/// <summary>
	/// Sets the value of the property.
	/// </summary>
	/// <param name="name"></param>
	/// <param name="value"></param>
	protected void SetValue(string name, object value)
	{
		EnsureNotLocked();

		// A null value removes the key, so a stored value is never null and GetValue's null means
		// "not found".
		if (value == null)
			_properties.Remove(name);
		else
			_properties[name] = value;

		// Removals also report CollectionChangeAction.Add, so listeners cannot tell a set from a
		// removal by the action.
		OnChanged(new ChangeArgs(null, this, name, CollectionChangeAction.Add));
	}

	/// <summary>
	/// Removes all items from the collection.
	/// </summary>
	public void ClearValues()
	{
		EnsureNotLocked();

		// Clearing raises no change notice, unlike SetValue.
		_properties.Clear();
	}

	/// <summary>
	/// 
	/// </summary>
	protected void EnsureNotLocked()
	{
		if (_locked)
			throw new InvalidOperationException(Translator.Translate(StringResolver.Lookup(966140543), new object[] { _name + StringResolver.Lookup(966146015) }));
	}

	///<summary>Locking an item prevents changes made to that item.</summary>
	public void Lock()
	{
		// There is no unlock, so once locked, SetValue and ClearValues always throw.
		_locked = true;
	}

	#region Serialization members
	bool IXmlPersistable.WriteXml(System.Xml.XmlWriter element, IXmlContext context)
	{
		return this.WriteXml(element, context);
	}

	bool IXmlPersistable.ReadXml(System.Xml.XmlReader reader)
	{
		return this.ReadXml(reader);
	}

	/// <summary>
	/// 
	/// </summary>
	/// <returns></returns>
	internal virtual bool HasItems()
	{
		return GetItems().Count > 0;
	}
	#endregion

	/// <summary>
	/// 
	/// </summary>
	public void BeginUpdate()
	{
		Interlocked.Increment(ref this._updating);
	}

	/// <summary>
	/// 
	/// </summary>
	public void EndUpdate()
	{
		// Decrementing first means a call with no matching BeginUpdate leaves the counter at -1
		// when it throws, so every later OnChanged is suppressed until another BeginUpdate brings
		// it back to zero.
		int num = Interlocked.Decrement(ref this._updating);
		if (num < 0)
		{
			throw new InvalidOperationException(Translator.Translate(StringResolver.Lookup(966145962), new object[0]));
		}

		// Only the outermost EndUpdate sends a notice, and it is one Refresh in place of the
		// notices that nested updates held back.
		if (num == 0)
		{
			OnChanged(new ChangeArgs(null, this, StringResolver.Lookup(966145971), CollectionChangeAction.Refresh));
		}
	}
}
