/*
 * Keeps a set of feature bit flags for a licensed component, using a ComponentDescriptor that maps
 * flag names to bits and formats flag sets as text. Setters combine bits into the int value held
 * through FlagHolder. The name list and the summary text are cached and dropped when the store or
 * the component reports a change. ReadXml and WriteXml round-trip server entries and the store's
 * items after the base element data, and validation is gated on CheckLicense, which by default
 * accepts every key.
 */
using System;
using System.ComponentModel;
using ZaltaVex.Licensing.v5;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;

[Serializable]
internal class ProductFeatures : LicensedComponent
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _summary;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private List<string> _featureNames;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ComponentDescriptor _featureStore;

	public ProductFeatures()
	{
		// CreateFeatureStore is virtual and is called here, so an override runs before the derived
		// class's constructor body has set its own fields.
		_featureStore = CreateFeatureStore();
		_featureStore.AddChangeHandler(OnFeaturesChanged);
		((IFreezable)this).AddChangedHandler(OnChanged);
	}

	void OnChanged(object sender, ChangeArgs e)
	{
		// Drops the cached Summary text so the next call formats the current flags.
		_summary = null;
	}

	void OnFeaturesChanged(object sender, CollectionChangeEventArgs e)
	{
		RaiseCollectionChanged(this, StringResolver.Lookup(966148905), e);
		// The name list is rebuilt lazily by FeatureNames after the store changes.
		_featureNames = null;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string DisplayName()
	{
		return Translator.Translate(StringResolver.Lookup(966148901), new object[0]);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string SettingsKey()
	{
		return StringResolver.Lookup(966148869);
	}

	public ComponentDescriptor GetFeatureStore()
	{
		return _featureStore;
	}

	public FeatureFlags GetFlags()
	{
		// The flags are held as an int by the FlagHolder side of this object; GetFlags and
		// SetFlags only cast between that int and FeatureFlags.
		return (FeatureFlags)((FlagHolder)this).GetFlagValue();
	}

	public void SetFlags(FeatureFlags value)
	{
		((FlagHolder)this).SetFlagValue((int)value);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override IList<string> FeatureNames()
	{
		if (_featureNames == null)
		{
			_featureNames = new List<string>();
			// Each name is a store key with a fixed suffix appended; the list stays cached until
			// the store raises a change.
			foreach (string k in _featureStore)
			{
				_featureNames.Add(k + StringResolver.Lookup(966148883));
			}
		}
		return _featureNames;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string Summary()
	{
		if (_summary == null)
		{
			_summary = _featureStore.FormatFlags(GetFlags(), StringResolver.Lookup(966148834), StringResolver.Lookup(966148883));
		}
		return _summary;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string FlagNames()
	{
		// Sets one bit for every index from 0 to the highest, so every known flag is formatted;
		// for example, a highest index of 2 gives 1|2|4 = 7. A store with no entries returns null.
		int index = _featureStore.GetHighestIndex();
		if (index == -1)
		{
			return null;
		}
		FeatureFlags all = 0;
		int b = 1;
		for (int i = 0; i <= index; i++)
		{
			all = all | (FeatureFlags)b;
			b <<= 1;
		}
		return _featureStore.FormatFlags(all, StringResolver.Lookup(966134271), null);
	}

	protected virtual ComponentDescriptor CreateFeatureStore()
	{
		return new ComponentDescriptor();
	}

	protected internal override void Refresh()
	{
		base.Refresh();
		_featureStore.Lock();
	}

	protected override bool ReadXml(XmlReader reader)
	{
		if (base.ReadXml(reader) == false)
		{
			return false;
		}
		// The store is emptied whether or not the element has children, so an empty element leaves
		// no features.
		_featureStore.Clear();
		if (reader.IsEmptyElement)
		{
			reader.Read();
			return true;
		}
		// The server list is made writable only while the child elements are read and is set
		// read-only again once the loop ends.
		get_Servers().SetReadOnly(false);
		reader.Read();
		while (!reader.EOF)
		{
			if (reader.IsStartElement())
			{
				string name = reader.Name;
				if (name == StringResolver.Lookup(966141345))
				{
					string key = reader.GetAttribute(StringResolver.Lookup(966141374));
					// A server element without the required attribute aborts the read with false.
					if (key == null)
					{
						return false;
					}
					get_Servers().Add(key);
					reader.Read();
				}
				else if (name == StringResolver.Lookup(966148859))
				{
					_featureStore.ReadXml(reader, StringResolver.Lookup(966148859), StringResolver.Lookup(966148869), StringResolver.Lookup(966147899), false);
				}
				else if (name == StringResolver.Lookup(966141272))
				{
					if (ReadOptionalElement(reader) == false)
					{
						return false;
					}
				}
				else
				{
					reader.Skip();
				}
			}
			else
			{
				// A non-start node, normally the closing tag, is consumed and ends the loop.
				reader.Read();
				break;
			}
		}
		get_Servers().SetReadOnly(true);
		return true;
	}

	protected override bool WriteXml(XmlWriter writer, SerializationContext order)
	{
		if (order == SerializationContext.Signing)
		{
			// In the signing context the document item is reset to Default before the base data is
			// written.
			SetDocumentItem(DocumentItem.Default);
		}
		if (base.WriteXml(writer, order) == false)
		{
			return false;
		}
		foreach (string k in get_Servers())
		{
			writer.WriteStartElement(StringResolver.Lookup(966141345));
			writer.WriteAttributeString(StringResolver.Lookup(966141374), k);
			writer.WriteEndElement();
		}
		_featureStore.WriteItems(writer, StringResolver.Lookup(966148859), StringResolver.Lookup(966148869), StringResolver.Lookup(966147899), 0, -1);
		return true;
	}

	public override ValidationResult Validate(LicenseValidator2 key)
	{
		// Dependencies are validated before the license check, even when that check then fails.
		ValidateDependencies(key);
		if (this.CheckLicense(key, true) == false)
		{
			return ValidationResult.Invalid;
		}
		return base.Validate(key);
	}

	public override ValidationResult ValidateQuick(LicenseValidator2 key)
	{
		if (this.CheckLicense(key, true) == false)
		{
			return ValidationResult.Invalid;
		}
		return base.ValidateQuick(key);
	}

	/// <summary>
	/// Default accepts every key. With it, GetValidationMode reports Licensed and GetValueRange
	/// returns a default of 0.
	/// </summary>
	protected virtual bool CheckLicense(LicenseValidator2 key, bool throwIfInvalid)
	{
		return true;
	}

	protected override bool IsOutOfRange(int i)
	{
		return false;
	}

	public override ValidationStatus GetValidationMode(LicenseValidator2 key)
	{
		if (CheckLicense(key, false))
		{
			return ValidationStatus.Licensed;
		}
		if (get_IsEnabled() == false)
		{
			return ValidationStatus.Disabled;
		}
		return ValidationStatus.Restricted;
	}

	public override string GetMessage(LicenseValidator2 key)
	{
		return null;
	}

	public override void GetValueRange(LicenseValidator2 key, out int min, out int max, out int def)
	{
		min = 0;
		max = 134217727;
		// A passing license makes the minimum the default; a failing one makes the maximum the
		// default.
		def = CheckLicense(key, false) ? min : max;
	}

	public bool HasFeature(FeatureFlags modes, bool any)
	{
		// An empty mask always returns false. With any true, every bit of modes must be set; with
		// any false, one shared bit is enough. Example: flags 0b011 and modes 0b110 give false and
		// true respectively.
		if (modes == 0)
		{
			return false;
		}
		if (any)
		{
			return (modes & GetFlags()) == modes;
		}
		else
		{
			return (modes & GetFlags()) != 0;
		}
	}

	public bool HasFeature(string flagNames, bool any)
	{
		return HasFeature(_featureStore.ParseFlags(flagNames), any);
	}

	/// <param name="modes">The flag(s) to set or clear.</param>
	/// <param name="set">If true, the flag(s) in modes will be set; otherwise, the flag(s) will be cleared.</param>
	public void SetFeature(FeatureFlags modes, bool set)
	{
		// Setting ORs the bits in and clearing ANDs with their complement; for example, flags
		// 0b101 with modes 0b100 cleared gives 0b001.
		if (set)
		{
			SetFlags(GetFlags() | modes);
		}
		else
		{
			SetFlags(GetFlags() & ~modes);
		}
	}

	/// <param name="modes">The flag(s) to set.</param>
	public void SetFeature(FeatureFlags modes)
	{
		SetFeature(modes, true);
	}

	/// <param name="flagNames">The name(s) of the flag(s) to set or clear.</param>
	/// <param name="set">If true, the flag(s) in modes will be set; otherwise, the flag(s) will be cleared.</param>
	public void SetFeature(string flagNames, bool set)
	{
		SetFeature(_featureStore.ParseFlags(flagNames), set);
	}

	/// <param name="flagNames">The name(s) of the flag(s) to set.</param>
	public void SetFeature(string flagNames)
	{
		SetFeature(flagNames, true);
	}

	public string GetFlagNames()
	{
		return GetFlagNames(null);
	}

	public string GetFlagNames(string format)
	{
		if (format == null)
		{
			// A null format falls back to the same format that FlagNames uses.
			format = StringResolver.Lookup(966134271);
		}
		return GetFeatureStore().FormatFlags(GetFlags(), format);
	}
}
