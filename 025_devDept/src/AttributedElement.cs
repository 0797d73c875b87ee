/*
 * Stores a license element's string attributes in an observable dictionary. One entry of that
 * dictionary backs Name, and a boolean flag is kept in the owner's cache table. Attribute changes
 * are forwarded through NotifyItemChanged. WriteSpecificContent emits the name and the whole
 * dictionary as XML attributes, choosing what to write by the owner's format version, and
 * ReadSpecificContent rebuilds the dictionary from those attributes.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Text;
using System.Xml;

[Serializable]
internal abstract class AttributedElement : LicenseComponent2, AttributeMap, ILicensed
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly ObservableStringDictionary attributes;

	protected AttributedElement()
	{
		attributes = new ObservableStringDictionary();
		attributes.AddItemChangedHandler(new ChangeEventHandler(OnAttributeChanged));
	}

	private void OnAttributeChanged(object sender, CollectionChangeArgs e)
	{
		// Every attribute change is reported first; the entry's key is then checked, and a change
		// to the key that Name uses raises an extra property notification.
		NotifyItemChanged(sender, StringLookup.GetString(1159740238), e);
		if (e.GetElement() != null)
		{
			// GetElement is cast to DictionaryEntry, so an element of another type throws here,
			// while a null element only gets the item notification.
			if (((DictionaryEntry)e.GetElement()).Key as string == StringLookup.GetString(1159740248))
			{
				NotifyPropertyChanged(StringLookup.GetString(1159740270));
			}
		}
	}

	public string Name
	{
		get
		{
			return attributes[StringLookup.GetString(1159740248)];
		}
		set
		{
			EnsureWritable();
			// An equal value skips the indexer write entirely.
			if (attributes[StringLookup.GetString(1159740248)] != value)
			{
				attributes[StringLookup.GetString(1159740248)] = value;
			}
		}
	}

	public ObservableStringDictionary Attributes
	{
		get
		{
			return attributes;
		}
	}

	public bool IsFlagged
	{
		get
		{
			if (Owner == null)
			{
				return false;
			}
			// The flag lives in the owner's cache table under the qualified id plus a fixed
			// suffix, not on the element; a missing entry reads as false, and without an owner
			// reads give false and writes are dropped.
			object flag = Owner.GetCacheTable()[GetQualifiedId() + StringLookup.GetString(1159740287)];
			return flag != null && (bool)flag;
		}
		set
		{
			if (Owner != null)
			{
				Owner.GetCacheTable()[GetQualifiedId() + StringLookup.GetString(1159740287)] = value;
			}
		}
	}

	string ILicensed.GetName() { return Name; }

	void ILicensed.SetName(string value) { Name = value; }

	bool ILicensed.IsEnabled() { return IsFlagged; }

	void ILicensed.SetEnabled(bool value) { IsFlagged = value; }

	ObservableStringDictionary AttributeMap.GetLicense() { return Attributes; }

	protected override bool WriteSpecificContent(XmlWriter writer, SaveOptions options)
	{
		ActivationLicense license = Owner;
		// With an owner at exactly LatestVersion both this branch and the next run, so a non-null
		// name is written on its own and again inside the packed attribute, since Name is itself a
		// dictionary entry.
		if (license != null && license.GetFormatVersion() <= ActivationLicense.LatestVersion && Name != null)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159740296), Name);
		}
		if (license == null || license.GetFormatVersion() >= ActivationLicense.LatestVersion)
		{
			// Because && binds before ||, this holds whenever the dictionary has any entry; an
			// empty dictionary writes no packed attribute.
			if (Name != null && Attributes.Count > 1 || Attributes.Count > 0)
			{
				StringBuilder builder = new StringBuilder();
				string[] keys = new string[attributes.Keys.Count];
				attributes.Keys.CopyTo(keys, 0);
				// Sorting the copied keys makes the packed text independent of the dictionary's
				// enumeration order.
				Array.Sort<string>(keys);
				foreach (string key in keys)
				{
					if (builder.Length > 0)
					{
						builder.Append('|');
					}
					builder.AppendFormat(StringLookup.GetString(1159740313), key, attributes[key]);
				}
				writer.WriteAttributeString(StringLookup.GetString(1159740335), builder.ToString());
			}
		}
		return true;
	}

	protected override bool ReadSpecificContent(XmlReader reader)
	{
		// Clearing first drops attributes from earlier content; the separate name attribute is
		// assigned next, and a name entry in the packed text then overwrites it.
		Attributes.Clear();
		Name = reader.GetAttribute(StringLookup.GetString(1159740296));
		string text = reader.GetAttribute(StringLookup.GetString(1159740335));
		if (text != null)
		{
			foreach (string pair in text.Split(new char[] { '|' }))
			{
				if (pair != null && pair.Length != 0)
				{
					// Only the first '=' splits, so "a=b=c" yields key "a" and value "b=c"; empty
					// pieces and pieces without '=' are ignored.
					int separator = pair.IndexOf('=');
					if (separator != -1)
					{
						string key = pair.Substring(0, separator);
						string value = pair.Substring(separator + 1);
						Attributes[key] = value;
					}
				}
			}
		}
		return true;
	}

	protected virtual void NotifyChanged(LicenseSession session, string name)
	{
		session.ApplyHandler(this, name);
	}

	protected bool InvokeHandler(LicenseSession session)
	{
		// A configured validate callback receives ShouldHandle's result as an argument, and its
		// return value replaces that result; without a callback ShouldHandle decides alone.
		if (session.GetLicenseSettings().GetValidateCallback() != null)
		{
			return session.GetLicenseSettings().GetValidateCallback().Invoke(this, session, ShouldHandle(session));
		}
		return ShouldHandle(session);
	}

	protected virtual bool ShouldHandle(LicenseSession session)
	{
		return true;
	}

	protected internal override void Clear2()
	{
		base.Clear2();
		((IEventSource)attributes).Clear2();
	}

	public sealed class ExtensionMarker
	{
		public ExtensionMarker()
		{
		}
	}
}
