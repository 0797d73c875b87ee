/*
 * Holds the settings of one licensed entry: name, alias, enabled flag, ordinal, limit, step, code
 * algorithm, code characters and up to eight values. Each setter raises a StatusChangedHandler
 * notification only when the stored value actually changes. Most setters first call
 * EnsureEditable. EnsureEditable defers to the parent ActivationLicense when the owner is one, and
 * otherwise throws once Clear2 has been called. SetAlias and SetEnabled skip that check once the
 * parent is activated or absent. WriteXml writes only non-default fields as attributes, and
 * ReadXml resets the entry and reads the same attributes back.
 */
using System;
using System.Xml;
using ZaltaVex.Licensing.v5;

[Serializable]
internal sealed class LicenseInformation : IEventSource
{
	private bool isDisposed;

	private StatusChangedHandler changeHandlers;

	private object owner;

	private ActivationLicense parent;

	private string name;

	private string alias;

	private bool enabled;

	internal int version;

	private int ordinal;

	private string code;

	/// <summary>
	/// Default and largest accepted limit; SetLimit and ReadXml both enforce this bound, and
	/// WriteXml omits the attribute when the limit equals it.
	/// </summary>
	private int limit = 16777215;

	private int step = 1;

	private CodeAlgorithm algorithm = CodeAlgorithm.SerialNumber;

	private EntryCollection2 values = new EntryCollection2();

	public LicenseInformation(object owner)
	{
		this.owner = owner;
		// A non-ActivationLicense owner leaves parent null, so EnsureEditable then depends only on
		// isDisposed.
		parent = owner as ActivationLicense;
		values.AddChangedHandler(new ChangeEventHandler(OnValuesChanged));
	}

	void IEventSource.AddHandler(StatusChangedHandler handler)
	{
		// The lock guards only the combine and remove; RaiseChanged reads the delegate without
		// locking.
		lock (this)
		{
			changeHandlers += handler;
		}
	}

	void IEventSource.RemoveHandler(StatusChangedHandler handler)
	{
		lock (this)
		{
			changeHandlers -= handler;
		}
	}

	private void RaiseChanged(string field)
	{
		if (changeHandlers != null)
		{
			ChangedEventArgs e = new ChangedEventArgs(field, (object)this);
			changeHandlers(this, e);
		}
	}

	private void RaiseChanged(ChangedEventArgs e)
	{
		if (changeHandlers != null)
		{
			changeHandlers(this, e);
		}
	}

	private void OnValuesChanged(object sender, CollectionChangeArgs e)
	{
		// More than eight entries after a collection change throws instead of notifying; ReadXml
		// likewise reads at most eight indexed values.
		if (values.Count > 8)
		{
			throw new LicensingException(StringLookup.GetString(1159733932));
		}
		RaiseChanged(new ChangedEventArgs(StringLookup.GetString(1159733942), (object)this, e.GetElement(), e.GetChangeAction()));
	}

	public object GetOwner()
	{
		return owner;
	}

	public ActivationLicense GetParent()
	{
		return parent;
	}

	public string GetName()
	{
		return name;
	}

	public void SetName(string value)
	{
		EnsureEditable();
		if (name != value)
		{
			name = value;
			RaiseChanged(StringLookup.GetString(1159733958));
		}
	}

	public string GetAlias()
	{
		return alias;
	}

	public void SetAlias(string value)
	{
		// With an unactivated parent, this is an ordinary guarded setter.
		if (parent != null && !parent.IsActivated())
		{
			EnsureEditable();
			if (alias != value)
			{
				alias = value;
				RaiseChanged(StringLookup.GetString(1159761880));
			}
			return;
		}
		// When there is no parent or it is activated, no editability check runs. The change is
		// logged with the value masked, then validated against the name.
		LicenseSession.WriteLog(StringLookup.GetString(1159733979), new object[] { ActivationLicense.MaskKey(value), name });
		if (value != alias)
		{
			// Null, empty, or a value equal to the name clears the alias.
			if (value == name || value == null || value.Length == 0)
			{
				alias = null;
			}
			else
			{
				// Both strings have the same looked-up substring removed before a case-insensitive
				// prefix test. For example, with name "Pro", "pro2" passes and "Lite" throws.
				if (name != null && !value.Replace(StringLookup.GetString(1159788250), string.Empty).StartsWith(name.Replace(StringLookup.GetString(1159788250), string.Empty), StringComparison.InvariantCultureIgnoreCase))
				{
					throw new LicensingException(StringLookup.GetString(1159733530), new object[] { name });
				}
				alias = value;
			}
			RaiseChanged(StringLookup.GetString(1159761880));
			// Any accepted alias change clears enabled, without raising a separate notification
			// for it.
			enabled = false;
		}
	}

	public bool GetEnabled()
	{
		return enabled;
	}

	public void SetEnabled(bool value)
	{
		// With no parent, or an activated one, enabling is not checked for editability.
		if (parent != null && !parent.IsActivated())
		{
			EnsureEditable();
		}
		if (enabled != value)
		{
			enabled = value;
			RaiseChanged(StringLookup.GetString(1159733567));
		}
	}

	public int GetVersion()
	{
		return version;
	}

	public int GetOrdinal()
	{
		return ordinal;
	}

	public void SetOrdinal(int value)
	{
		EnsureEditable();
		if (ordinal != value)
		{
			ordinal = value;
			RaiseChanged(StringLookup.GetString(1159733572));
		}
	}

	public int GetLimit()
	{
		return limit;
	}

	public void SetLimit(int value)
	{
		EnsureEditable();
		CallerGuard.ThrowIfGreaterThan(value, 16777215, StringLookup.GetString(1159733594));
		if (limit != value)
		{
			limit = value;
			RaiseChanged(StringLookup.GetString(1159733594));
		}
	}

	public int GetStep()
	{
		return step;
	}

	public void SetStep(int value)
	{
		EnsureEditable();
		if (step != value)
		{
			step = value;
			RaiseChanged(StringLookup.GetString(1159733608));
		}
	}

	public CodeAlgorithm GetAlgorithm()
	{
		// A zero algorithm is reported as SerialNumber.
		if (algorithm != 0)
		{
			return algorithm;
		}
		return CodeAlgorithm.SerialNumber;
	}

	public void SetAlgorithm(CodeAlgorithm value)
	{
		EnsureEditable();
		if (algorithm != value)
		{
			algorithm = value;
			RaiseChanged(StringLookup.GetString(1159733603));
		}
	}

	public string GetCode()
	{
		if (code != null)
		{
			return code;
		}
		// A null code is reported as this looked-up default, and SetCode turns the same string
		// back into null, so the default is never stored.
		return StringLookup.GetString(1159788393);
	}

	public void SetCode(string value)
	{
		EnsureEditable();
		// Empty is normalized to null before the comparison, so clearing an already-null code
		// raises nothing.
		if (value != null && value.Length == 0)
		{
			value = null;
		}
		if (code != value)
		{
			if (value == StringLookup.GetString(1159788393))
			{
				value = null;
			}
			if (value != null)
			{
				// Every character must be a digit or an uppercase letter and occur only once. For
				// example, "AB1" passes, while "ab" and "AA" both throw.
				for (int i = 0; i < value.Length; i++)
				{
					char c = value[i];
					if (!char.IsDigit(c) && !char.IsLetter(c))
					{
						throw new LicensingException(StringLookup.GetString(1159733619));
					}
					if (char.IsLetter(c) && !char.IsUpper(c))
					{
						throw new LicensingException(StringLookup.GetString(1159733619));
					}
					for (int j = 0; j < value.Length; j++)
					{
						if (j != i && value[j] == c)
						{
							throw new LicensingException(StringLookup.GetString(1159733619));
						}
					}
				}
			}
			code = value;
			RaiseChanged(StringLookup.GetString(1159733655));
		}
	}

	public EntryCollection2 GetValues()
	{
		return values;
	}

	void IEventSource.Clear2()
	{
		isDisposed = true;
	}

	private void EnsureEditable()
	{
		// With a parent, editability is decided entirely by the parent.
		if (parent != null)
		{
			parent.EnsureEditable();
		}
		else if (isDisposed)
		{
			throw new LicensingException(StringLookup.GetString(1159762208));
		}
	}

	internal bool WriteXml(XmlWriter writer, SaveOptions options)
	{
		writer.WriteStartElement(StringLookup.GetString(1159761880));
		// The alias is saved only while the parent is unactivated, or when options is None. The
		// enabled flag is saved only with None.
		if ((parent != null && !parent.IsActivated()) || options == SaveOptions.None)
		{
			if (alias != null && alias.Length > 0)
			{
				writer.WriteAttributeString(StringLookup.GetString(1159767779), alias);
			}
		}
		if (options == SaveOptions.None && enabled)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159733666), StringLookup.GetString(1159758045));
		}
		if (name != null && name.Length > 0)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159790391), name);
		}
		if (code != null)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159733711), code);
		}
		if (step != 1)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159733722), step.ToString());
		}
		if (ordinal != 0)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159733741), ordinal.ToString());
		}
		if (limit != 16777215)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159733735), limit.ToString());
		}
		if (algorithm != 0 && algorithm != CodeAlgorithm.SerialNumber)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159765426), ((int)algorithm).ToString());
		}
		// Values become attributes with suffixes 0 to Count-1. ReadXml stops at the first missing
		// suffix, so the order is preserved.
		for (int i = 0; i < values.Count; i++)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159733753) + i.ToString(), values[i]);
		}
		writer.WriteEndElement();
		return true;
	}

	internal bool ReadXml(XmlReader reader)
	{
		// Reset requires editability, so loading into a locked entry throws. Fields are assigned
		// directly, bypassing setter validation and change events.
		Reset();
		alias = reader.GetAttribute(StringLookup.GetString(1159767779));
		enabled = reader.GetAttribute(StringLookup.GetString(1159733666)) == StringLookup.GetString(1159758045);
		name = reader.GetAttribute(StringLookup.GetString(1159790391));
		code = reader.GetAttribute(StringLookup.GetString(1159733711));
		string attribute;
		for (int i = 0; i < 8; i++)
		{
			attribute = reader.GetAttribute(StringLookup.GetString(1159733753) + i.ToString());
			if (attribute == null)
			{
				break;
			}
			values.Add(attribute);
		}
		attribute = reader.GetAttribute(StringLookup.GetString(1159733722));
		if (attribute != null)
		{
			// A missing attribute leaves the default restored by Reset.
			step = SecurityConfig.ParseInt(attribute);
		}
		attribute = reader.GetAttribute(StringLookup.GetString(1159733741));
		if (attribute != null)
		{
			ordinal = SecurityConfig.ParseInt(attribute);
		}
		// Returning false here skips reader.Skip, and the fields read so far stay assigned.
		if (ordinal < 0)
		{
			return false;
		}
		attribute = reader.GetAttribute(StringLookup.GetString(1159733735));
		if (attribute != null)
		{
			limit = SecurityConfig.ParseInt(attribute);
		}
		if (limit > 16777215)
		{
			return false;
		}
		attribute = reader.GetAttribute(StringLookup.GetString(1159765426));
		if (attribute != null)
		{
			algorithm = (CodeAlgorithm)SecurityConfig.ParseInt(attribute);
		}
		else
		{
			// A missing algorithm attribute stores NotSet rather than SerialNumber.
			algorithm = CodeAlgorithm.NotSet;
		}
		reader.Skip();
		return true;
	}

	/// <summary>
	/// Does not touch code, algorithm or enabled, and raises no change events; ReadXml assigns
	/// those fields itself.
	/// </summary>
	internal void Reset()
	{
		EnsureEditable();
		alias = null;
		name = null;
		values.Clear();
		step = 1;
		ordinal = 0;
		limit = 16777215;
	}
}
