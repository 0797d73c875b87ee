/*
 * Keeps one hardware item kind with a level, optional lower and upper level bounds, a display name
 * and a parent, and tells subscribed handlers about each change. The guarded setters call
 * CheckReadOnly first, so after Reset any further change through them throws, and they raise a
 * notification only when the new value differs. WriteXml and ReadXml store the state as attributes
 * of one element, leaving out bounds that are -1 or equal to the level, a null name and a null
 * parent. Clone gives a shallow copy that shares the parent and the handler list held at that
 * moment.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Xml;

[Serializable]
internal sealed class HardwareComponent : IChangeNotifier, ICloneable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	bool isReadOnly = false;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	ItemChangedHandler changedHandler;

	public void Subscribe(ItemChangedHandler value)
	{
		// Adds the handler without locking: it combines onto a snapshot and publishes with
		// CompareExchange. If another thread changed the field in between, the returned value
		// differs from the snapshot and the loop retries with it, so no concurrent subscription is
		// lost.
		ItemChangedHandler handler = changedHandler;
		ItemChangedHandler snapshot;
		do
		{
			snapshot = handler;
			ItemChangedHandler newValue = (ItemChangedHandler)Delegate.Combine(snapshot, value);
			handler = Interlocked.CompareExchange(ref changedHandler, newValue, snapshot);
		}
		while (handler != snapshot);
	}

	public void Unsubscribe(ItemChangedHandler value)
	{
		// Uses the same retry loop as Subscribe. Removing a handler that was never added leaves
		// the list as it was.
		ItemChangedHandler handler = changedHandler;
		ItemChangedHandler snapshot;
		do
		{
			snapshot = handler;
			ItemChangedHandler newValue = (ItemChangedHandler)Delegate.Remove(snapshot, value);
			handler = Interlocked.CompareExchange(ref changedHandler, newValue, snapshot);
		}
		while (handler != snapshot);
	}

	void OnChanged(ChangedEventArgs e)
	{
		// Handlers run synchronously on the thread of the setter, with this component as the
		// sender.
		if (changedHandler != null)
			changedHandler(this, e);
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	HardwareItem kind;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	int level = 2;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	int minLevel = -1;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	int maxLevel = -1;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	string name = null;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	INameProvider parent;

	public HardwareComponent(HardwareItem kind, int level, int minLevel, int maxLevel)
	{
		this.kind = kind;
		this.level = level;
		this.minLevel = minLevel;
		this.maxLevel = maxLevel;
	}

	public HardwareComponent()
	{ }

	public HardwareItem Kind
	{
		get { return kind; }
	}
	public string Name
	{
		// A null name falls back to the enum name of the kind.
		get { return name ?? kind.ToString(); }
		set
		{
			CheckReadOnly();
			if (name != value)
			{
				name = value;
				OnChanged(new ChangedEventArgs(StringTable.plg(-908945506), this));
			}
		}
	}

	public int Level
	{
		get
		{
			return level;
		}
		set
		{
			CheckReadOnly();
			if (level != value)
			{
				level = value;
				OnChanged(new ChangedEventArgs(StringTable.plg(-908931225), this));
			}
		}
	}

	public int MinLevel
	{
		get
		{
			// For example, with level 3 and minLevel -1 the getter returns 3; with minLevel 1 it
			// returns 1.
			if (minLevel != -1)
				return minLevel;
			return level;
		}
		set
		{
			CheckReadOnly();
			if (minLevel != value)
			{
				minLevel = value;
				OnChanged(new ChangedEventArgs(StringTable.plg(-908931244), this));
			}
		}
	}

	public int MaxLevel
	{
		get
		{
			if (maxLevel != -1)
				return maxLevel;
			return level;
		}
		set
		{
			maxLevel = value;
		}
	}

	internal INameProvider Parent
	{
		get { return parent; }
		set
		{
			CheckReadOnly();
			// The parent can be assigned only once: any assignment after a non-null parent throws,
			// even when the value is the same. Setting null while the parent is still null raises
			// no event.
			if (parent != null)
				throw new LicensingException(StringTable.plg(-908950357), new object[] { StringTable.plg(-908931139) });
			if (parent != value)
			{
				parent = value;
				OnChanged(new ChangedEventArgs(StringTable.plg(-908931161), this));
			}
		}
	}

	public override string ToString()
	{
		return Name;
	}

	public void Reset()
	{
		// Nothing in this class clears the flag again, so the component stays read-only from here
		// on.
		isReadOnly = true;
	}

	void CheckReadOnly()
	{
		if (isReadOnly)
			throw new LicensingException(StringTable.plg(-908950357), new object[] { StringTable.plg(-908931139) });
	}

	public void WriteXml(XmlWriter writer)
	{
		ArgumentGuard.vlq(writer, StringTable.plg(-908945194));
		writer.WriteStartElement(StringTable.plg(-908945182));
		writer.WriteAttributeString(StringTable.plg(-908922625), ((int)kind).ToString());
		writer.WriteAttributeString(StringTable.plg(-908931184), level.ToString());
		// For example, level 2 with minLevel 2 writes no minimum attribute, because reading it
		// back as -1 gives the same MinLevel.
		if (minLevel != -1 && minLevel != level)
			writer.WriteAttributeString(StringTable.plg(-908931195), minLevel.ToString());
		if (maxLevel != -1 && maxLevel != level)
			writer.WriteAttributeString(StringTable.plg(-908931087), maxLevel.ToString());
		if (name != null)
			writer.WriteAttributeString(StringTable.plg(-908932676), name);
		// Only the parent's type name is stored. ReadXml creates a new instance through the
		// parameterless constructor, so the parent's state is not kept.
		if (parent != null)
			writer.WriteAttributeString(StringTable.plg(-908931101), parent.GetType().AssemblyQualifiedName);
		writer.WriteEndElement();
	}

	public bool ReadXml(XmlReader reader)
	{
		ArgumentGuard.vlq(reader, StringTable.plg(-908944902));
		// The kind attribute is required. Without it the method returns false before touching any
		// other field.
		string s = reader.GetAttribute(StringTable.plg(-908922625));
		if (s != null)
			kind = (HardwareItem)SupportUtilities.ParseDigits(s);
		else
			return false;
		s = reader.GetAttribute(StringTable.plg(-908931184));
		if (s != null)
			level = SupportUtilities.ParseDigits(s);
		else
			level = 1;
		s = reader.GetAttribute(StringTable.plg(-908931195));
		if (s != null)
			minLevel = SupportUtilities.ParseDigits(s);
		else
			minLevel = -1;
		s = reader.GetAttribute(StringTable.plg(-908931087));
		if (s != null)
			maxLevel = SupportUtilities.ParseDigits(s);
		else
			maxLevel = -1;
		name = reader.GetAttribute(StringTable.plg(-908932676));
		s = reader.GetAttribute(StringTable.plg(-908931101));
		if (s != null)
		{
			var type = TypeNameResolver.ResolveType(s, true);
			// If the created object does not implement INameProvider, the parent becomes null.
			parent = Activator.CreateInstance(type) as INameProvider;
		}
		// Moves the reader past this element's start node so the caller continues after it.
		reader.Read();
		return true;
	}

	object ICloneable.Clone()
	{
		return MemberwiseClone();
	}
}
