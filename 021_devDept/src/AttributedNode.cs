/*
 * Keeps a string dictionary of attributes for a license item and reports every change to it, with
 * a second notification when the "windowName" entry changes. Name reads and writes that entry. The
 * enabled flag is not kept on the node: it lives in the win() map of the object returned by
 * __n0d70da8223797edb6b81640b, under vrj() plus ".shown". WriteXml and ReadXml save the name as
 * its own attribute and all entries as one "xdata" attribute; the owner's wgu() compared with
 * DocumentItem.wfw decides which of the two is written. CreateAction asks the validator for a
 * configured control first and otherwise builds a fallback for the names "shown" and
 * "alternative".
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Xml;

[Serializable]
internal abstract class AttributedNode : LicenseItem, ILicenseAttributeHost, ILicenseHost
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly LicenseRequest attributes;

	public sealed class Placeholder
	{
		public Placeholder()
		{
		}
	}

	protected AttributedNode()
	{
		attributes = new LicenseRequest();
		// OnAttributesChanged is passed to the dictionary's kfr in the constructor, so it is
		// attached before any entry is set.
		attributes.kfr(OnAttributesChanged);
	}

	private void OnAttributesChanged(object sender, CollectionChangeEventArgs e)
	{
		vrb(sender, "com.xdata.changed", e);
		// A non-null element is cast to DictionaryEntry, so the extra notification goes out only
		// when the changed key is "windowName".
		if (e.GetElement() != null && ((DictionaryEntry)e.GetElement()).Key as string == "windowName")
		{
			vrc("com.win.changed");
		}
	}

	[SpecialName]
	public string Name()
	{
		return attributes["windowName"];
	}

	[SpecialName]
	public void SetName(string value)
	{
		// vsb() runs on every call, even when the new name equals the current one.
		vsb();
		// An equal name does not write to the dictionary again.
		if (attributes["windowName"] != value)
		{
			attributes["windowName"] = value;
		}
	}

	[SpecialName]
	public LicenseRequest Attributes()
	{
		return attributes;
	}

	[SpecialName]
	public bool IsEnabled()
	{
		// With no owner, or with no flag stored yet, the node counts as disabled.
		if (__n0d70da8223797edb6b81640b() == null)
		{
			return false;
		}
		object shown = __n0d70da8223797edb6b81640b().win()[vrj() + ".shown"];
		if (shown == null)
		{
			return false;
		}
		return (bool)shown;
	}

	[SpecialName]
	public void SetEnabled(bool value)
	{
		// Without an owner the value is dropped and IsEnabled keeps returning false.
		if (__n0d70da8223797edb6b81640b() != null)
		{
			__n0d70da8223797edb6b81640b().win()[vrj() + ".shown"] = value;
		}
	}

	protected override bool WriteXml(XmlWriter writer, SerializationContext context)
	{
		// The name is written as its own attribute only when an owner exists, its wgu() is at most
		// wfw, and the name is not null.
		if (__n0d70da8223797edb6b81640b() != null && __n0d70da8223797edb6b81640b().wgu() <= DocumentItem.wfw && Name() != null)
		{
			writer.WriteAttributeString("windowName", Name());
		}
		// xdata is written when there is no owner or wgu() is at least wfw, so when wgu() equals
		// wfw both forms are written.
		if (__n0d70da8223797edb6b81640b() == null || __n0d70da8223797edb6b81640b().wgu() >= DocumentItem.wfw)
		{
			// The first clause implies the second, so xdata is written whenever the dictionary
			// holds any entry.
			if ((Name() != null && Attributes().Count > 1) || Attributes().Count > 0)
			{
				System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
				string[] keys = new string[attributes.Keys.Count];
				attributes.Keys.CopyTo(keys, 0);
				// Sorting keeps the output stable: keys "b" and "a" with values 2 and 1 give
				// "a=1|b=2".
				System.Array.Sort(keys);
				foreach (string key in keys)
				{
					if (stringBuilder.Length > 0)
					{
						stringBuilder.Append('|');
					}
					stringBuilder.AppendFormat("{0}={1}", key, attributes[key]);
				}
				writer.WriteAttributeString("xdata", stringBuilder.ToString());
			}
		}
		return true;
	}

	protected override bool ReadXml(XmlReader reader)
	{
		// Clearing first means entries missing from the XML do not outlive a reload.
		Attributes().Clear();
		SetName(reader.GetAttribute("windowName"));
		string attribute = reader.GetAttribute("xdata");
		if (attribute != null)
		{
			string[] pairs = attribute.Split('|');
			int separator;
			foreach (string pair in pairs)
			{
				if (pair != null && pair.Length != 0)
				{
					// The split is at the first '=', so "k=a=b" gives key "k" and value "a=b".
					// Empty pieces, such as the one in "a=1||b=2", and pieces with no '=' are
					// skipped.
					separator = pair.IndexOf('=');
					if (separator != -1)
					{
						string key = pair.Substring(0, separator);
						string value = pair.Substring(separator + 1);
						// A windowName pair inside xdata overwrites the name read from its own
						// attribute.
						Attributes()[key] = value;
					}
				}
			}
		}
		return true;
	}

	protected virtual ResultCode ResolveTarget(LicenseValidator2 validator, string name)
	{
		return validator.ShowLicenseForm(this, name);
	}

	protected bool InvokeHandler(LicenseValidator2 validator)
	{
		// CheckCondition runs in both branches. When the options supply a jnm delegate, that
		// delegate gets the condition's result and its answer is returned instead.
		if (validator.GetOptions().jnm() != null)
		{
			return validator.GetOptions().jnm()(this, validator, CheckCondition(validator));
		}
		return CheckCondition(validator);
	}

	/// <summary>
	/// The base condition always passes; subclasses override it to add a check.
	/// </summary>
	protected virtual bool CheckCondition(LicenseValidator2 validator)
	{
		return true;
	}

	protected virtual ThemedUserControl CreateAction(string name, LicenseValidator2 validator)
	{
		// A configured instance that is not a ThemedUserControl becomes null here and falls
		// through to the built-in names. Any other name, or a null name, returns null.
		ThemedUserControl control = validator.CreateConfiguredInstance(this, name) as ThemedUserControl;
		if (control != null)
		{
			return control;
		}
		if (name != null)
		{
			if (name == "shown")
			{
				// Unlike IsEnabled, this branch calls the owner without checking it for null.
				return new MessageForm(CompatibilityHelper.BuildResourceUri(__n0d70da8223797edb6b81640b().whp(), validator).ToString(), null);
			}
			if (name == "alternative")
			{
				return new EntryPickerPage(false, vrl().wmk(true));
			}
		}
		return null;
	}

	ThemedUserControl ILicenseHost.CreateAction(string name, LicenseValidator2 validator)
	{
		return CreateAction(name, validator);
	}

	protected internal override void Refresh()
	{
		base.Refresh();
		((IFreezable)attributes).Lock();
	}

	internal bool MatchesInitial(string text, string initial)
	{
		if (!string.IsNullOrEmpty(initial))
		{
			// Only the upper-cased first character of initial is tested, and text is not
			// upper-cased. With initial "apple", "Alpha" matches but "alpha" does not. An empty
			// initial gives false.
			return !string.IsNullOrEmpty(text) && text.StartsWith(initial.Substring(0, 1).ToUpper());
		}
		return false;
	}
}
