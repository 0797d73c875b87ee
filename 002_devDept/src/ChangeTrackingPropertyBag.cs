/*
 * Keeps a case-insensitive table of named values and raises a change notification each time one is
 * set, with batching and a read-only lock. Handlers are added and removed without locks. SetValue
 * writes or removes an entry and then calls OnChanged, which stays silent while a
 * BeginUpdate/EndUpdate batch is open. The EndUpdate that closes the batch sends one Refresh
 * notification. After Reset, SetValue and Clear2 throw, and XML reading and writing is left to
 * subclasses.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Threading;

[Serializable]        
internal abstract class ChangeTrackingPropertyBag : IChangeNotifier, IXmlPersistable
{
    bool isReadOnly;
    readonly string name;
    int updateCount = 0;
    
    protected ChangeTrackingPropertyBag(string a)
	{
        name = a;
    }
    
    /// <summary>
    /// Retries Delegate.Combine until CompareExchange confirms no other thread swapped the handler
    /// in between, so concurrent subscriptions are not lost.
    /// </summary>
    public void Subscribe(ItemChangedHandler value)
    {
        ItemChangedHandler b = changedHandler;
        ItemChangedHandler c;
        do
        {
            c = b;
            ItemChangedHandler d = (ItemChangedHandler)Delegate.Combine(c, value);
            b = Interlocked.CompareExchange(ref changedHandler, d, c);
        } while (b != c);
    }

    /// <summary>
    /// Uses the same compare-and-swap loop as Subscribe, with Delegate.Remove; removing a handler
    /// that is not present leaves the list unchanged.
    /// </summary>
    public void Unsubscribe(ItemChangedHandler value)
    {
        ItemChangedHandler b = changedHandler;
        ItemChangedHandler c;
        do
        {
            c = b;
            ItemChangedHandler d = (ItemChangedHandler)Delegate.Remove(c, value);
            b = Interlocked.CompareExchange(ref changedHandler, d, c);
        } while (b != c);
    }

	void OnChanged(ChangedEventArgs a)
	{
		// While a batch is open, single changes are dropped, not queued.
		if (updateCount > 0)
			return;
		if (changedHandler != null)
		{
			changedHandler(this, a);
		}
	}

    ItemChangedHandler changedHandler;

    /// <summary>
    /// Keys compare without case, so "Color" and "color" address one entry.
    /// </summary>
    readonly Hashtable entries = new Hashtable(new CaseInsensitiveHashCodeProvider(), 
        new CaseInsensitiveComparer());

    public IDictionary GetEntries() 
    {
        return entries;
    }

    /// <summary>
    /// Tries the primary key, then each fallback name in b in order, and returns null if none has a
    /// value. Example: a="Width", b={"W"} returns entries["W"] when "Width" is absent.
    /// </summary>
    protected virtual object GetValue(string a, string[] b) 
    {
        var c = entries[a];
        if (c != null)
            return c;
        if (b != null) {
            foreach (var v in b) {
                c = entries[v];
                if (c != null)
                    return c;
            }
        }
        return c;
    }

    protected void SetValue(string a, object b)
    {
        ThrowIfReadOnly();
        // A null value removes the key instead of storing null, so GetValue sees absent and null
        // alike.
        if (b == null) {
            entries.Remove(a);
        } else {
            entries[a] = b;
        }
        // The action is Add whether the entry was added, replaced or removed.
        OnChanged(new ChangedEventArgs(null, this, a, CollectionChangeAction.Add));
    }

    public void Clear2()
    {
        ThrowIfReadOnly();
        entries.Clear();
    }

    protected void ThrowIfReadOnly() 
    {
        if (isReadOnly) {
            throw new InvalidOperationException(Formatter.FormatMessage(StringTable.plg(-908950357), new object[] { name + StringTable.plg(-908947189) }));
        }
    }

    public void Reset()
    {
        // This switch is one-way, since no member here clears isReadOnly.
        isReadOnly = true;
    }
    
    bool IXmlPersistable.WriteXml(System.Xml.XmlWriter a, IXmlContext b)
    {
        return WriteXml(a, b);
    }

    bool IXmlPersistable.ReadXml(System.Xml.XmlReader a)
    {
        return ReadXml(a);
    }

    internal abstract bool WriteXml(System.Xml.XmlWriter writer, IXmlContext context);

    internal abstract bool ReadXml(System.Xml.XmlReader reader);

    internal virtual bool HasEntries()
    {
        return GetEntries().Count > 0;
    }

    public void BeginUpdate() {
        Interlocked.Increment(ref updateCount);
    }

    public void EndUpdate() {
        // Only the call that brings the count back to zero notifies, so Begin, Begin, End, End
        // sends one Refresh.
        int a = Interlocked.Decrement(ref updateCount);
        if (a < 0)
            throw new InvalidOperationException(Formatter.FormatMessage(StringTable.plg(-908947074), Array.Empty<object>()));
        if (a == 0)
            OnChanged(new ChangedEventArgs(null, this, StringTable.plg(-908947097), CollectionChangeAction.Refresh));
    }
}
