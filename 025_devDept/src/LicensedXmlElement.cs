/// <summary>
/// Keeps a list of string entries and an enabled flag, reads and writes them as XML, and uses them
/// to decide whether the running program counts as licensed. IsLicensed grants at design time.
/// Otherwise, when entries exist, it compares the entry assembly's file name, without extension and
/// ignoring case, first against fixed looked-up names (only while enabled) and then against each
/// entry. Changes to the entries or the enabled flag are raised as change notifications.
/// </summary>
[System.Serializable]
abstract class LicensedXmlElement : LicenseComponent2
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private EntryCollection2 entries;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private bool enabled=true;
	protected LicensedXmlElement()
	{
		entries=new EntryCollection2();
		// Subscribing here forwards every entry-collection change as an item-changed notification
		// on this element.
		entries.AddChangedHandler(new ChangeEventHandler(this.OnEntriesChanged));
	}
	void OnEntriesChanged(object a,CollectionChangeArgs b)
	{
		NotifyItemChanged(a,StringLookup.GetString(1159762090),b);
	}
	public EntryCollection2 GetEntries()
	{
		return entries;
	}
	public bool IsEnabled()
	{
		return enabled;
	}
	public void SetEnabled(bool a)
	{
		// The writability check runs before the comparison, so it applies even when the value is
		// unchanged.
		EnsureWritable();
		if(enabled!=a)
		{
			enabled=a;
			NotifyPropertyChanged(StringLookup.GetString(1159762106));
		}
	}
	protected bool IsLicensed(LicenseSession a)
	{
		if(a.UsageMode==System.ComponentModel.LicenseUsageMode.Designtime)
		{
			return true;
		}
		// With no entries the result is false, even while enabled, unless at design time.
		if(entries.Count > 0)
		{
			System.Reflection.Assembly b=System.Reflection.Assembly.GetEntryAssembly();
			if(b != null)
			{
				string c=System.IO.Path.GetFileNameWithoutExtension(b.Location);
				if(c != null)
				{
					// When disabled, the fixed names are skipped but the entries are still
					// matched.
					if(enabled)
					{
						if(string.Compare(c,StringLookup.GetString(1159762140),true)==0)
						{
							return true;
						}
						if(string.Compare(c,StringLookup.GetString(1159762134),true)==0)
						{
							return true;
						}
						if(string.Compare(c,StringLookup.GetString(1159762159),true)==0)
						{
							return true;
						}
						if(string.Compare(c,StringLookup.GetString(1159762145),true)==0)
						{
							return true;
						}
						if(string.Compare(c,StringLookup.GetString(1159762170),true)==0)
						{
							return true;
						}
						if(string.Compare(c,StringLookup.GetString(1159786254),true)==0)
						{
							return true;
						}
					}
					foreach(string e in entries)
					{
						if(string.Compare(e,c,true)==0)
						{
							return true;
						}
						// Also accepts an entry that is the file name plus a four-character suffix
						// equal, ignoring case, to a looked-up string. For example, a
						// ten-character entry can match a six-character name.
						if(e.Length > 4 && e.Length - 4==c.Length && string.Compare(e,e.Length - 4,StringLookup.GetString(1159786240),0,4,true)==0 && string.Compare(e,0,c,0,c.Length,true)==0)
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}
	protected override bool ReadSpecificContent(System.Xml.XmlReader a)
	{
		// A missing attribute gives null, which leaves enabled true. Only the one looked-up value
		// disables it.
		enabled=a.GetAttribute(StringLookup.GetString(1159786267)) != StringLookup.GetString(1159765748);
		entries.Clear();
		if(a.IsEmptyElement)
		{
			a.Read();
			return true;
		}
		a.Read();
		while(!(a.EOF))
		{
			if(a.IsStartElement())
			{
				string b=a.Name;
				if(b==StringLookup.GetString(1159786301))
				{
					if(!entries.ReadEntries(a,null,StringLookup.GetString(1159786301),StringLookup.GetString(1159763770),false))
					{
						return false;
					}
				}
				else if(b==StringLookup.GetString(1159765095))
				{
					if(!ReadChild(a))
					{
						return false;
					}
				}
				else
				{
					a.Skip();
				}
			}
			else
			{
				a.Read();
				break;
			}
		}
		return true;
	}
	protected override bool WriteSpecificContent(System.Xml.XmlWriter a,SaveOptions b)
	{
		// The attribute is written only when disabled, matching the read default of true.
		if(enabled != true)
		{
			a.WriteAttributeString(StringLookup.GetString(1159786267),StringLookup.GetString(1159765748));
		}
		entries.WriteEntries(a,null,StringLookup.GetString(1159786301),StringLookup.GetString(1159763770));
		return true;
	}
	protected internal override void Clear2()
	{
		base.Clear2();
		entries.Clear2();
	}
}
