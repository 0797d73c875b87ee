/*
 * Adds a list of host program names and a licensed flag to a license item, and uses them to decide
 * whether the running entry assembly may use the component. Changes to the host list are forwarded
 * as a collection-change event, and changes to the flag as a property-change event. Both the list
 * and the flag round-trip through XML, where the flag is written only when it is false.
 * ResetInternal locks the host list after the base reset.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Xml;

[Serializable]
internal abstract class LicenseCheckedComponent : LicenseItem
{
	private static readonly int[] BuiltInHostIds = { 966144582, 966144592, 966144553, 966144547, 966144572, 966144520 };

	private StringItemCollection hosts;
	private bool licensed = true;

	protected LicenseCheckedComponent()
	{
		hosts = new StringItemCollection();
		hosts.AddChangedHandler(new ChangeHandler(OnHostsChanged));
	}

	private void OnHostsChanged(object sender, CollectionChangeEventArgs e)
	{
		RaiseCollectionChanged(sender, StringResolver.Lookup(966144620), e);
	}

	public StringItemCollection GetLicenseList()
	{
		return hosts;
	}

	public bool IsLicensed()
	{
		return licensed;
	}

	public void SetLicensed(bool value)
	{
		ThrowIfLocked();
		if (licensed != value)
		{
			licensed = value;
			RaisePropertyChanged(StringResolver.Lookup(966144636));
		}
	}

	protected bool IsAuthorizedHost(LicenseValidator2 validator)
	{
		if (validator.UsageMode == LicenseUsageMode.Designtime)
		{
			return true;
		}
		// Design-time use always passes. At run time an empty host list rejects every host,
		// including the built-in ones.
		if (hosts.Count > 0)
		{
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			if (entryAssembly != null)
			{
				string hostName = Path.GetFileNameWithoutExtension(entryAssembly.Location);
				if (hostName != null)
				{
					// Built-in host names are accepted only while the flag is true; the listed
					// hosts are checked either way, case-insensitively.
					if (licensed)
					{
						foreach (int id in BuiltInHostIds)
						{
							if (string.Compare(hostName, StringResolver.Lookup(id), true) == 0)
							{
								return true;
							}
						}
					}
					foreach (string host in hosts)
					{
						if (string.Compare(host, hostName, true) == 0)
						{
							return true;
						}
						// An entry that ends with a four-character suffix from the string table
						// matches when the entry begins with the host name. Anything, including
						// that suffix, may follow the host name in the entry.
						if (host.Length > 4 && string.Compare(host, host.Length - 4, StringResolver.Lookup(966144514), 0, 4, true) == 0 && string.Compare(host, 0, hostName, 0, hostName.Length, true) == 0)
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	protected override bool ReadXmlContent(XmlReader reader)
	{
		// The flag is false only when the attribute holds one particular string; a missing
		// attribute leaves it true, which matches WriteXmlContent.
		licensed = reader.GetAttribute(StringResolver.Lookup(966144541)) != StringResolver.Lookup(966142677);
		hosts.Clear();
		// An empty element has no children; reading past it leaves the reader on the next node for
		// the caller.
		if (reader.IsEmptyElement)
		{
			reader.Read();
			return true;
		}
		reader.Read();
		while (!reader.EOF)
		{
			if (reader.IsStartElement())
			{
				string name = reader.Name;
				if (name == StringResolver.Lookup(966151655))
				{
					if (!hosts.ReadItems(reader, null, StringResolver.Lookup(966151655), StringResolver.Lookup(966147899), false))
					{
						return false;
					}
				}
				else if (name == StringResolver.Lookup(966141272))
				{
					if (!ReadCommonElement(reader))
					{
						return false;
					}
				}
				else
				{
					// Unknown child elements are skipped together with their whole subtree.
					reader.Skip();
				}
			}
			else
			{
				// The first node that is not a start element, normally the end tag, is consumed
				// and ends the loop.
				reader.Read();
				break;
			}
		}
		return true;
	}

	protected override bool WriteXmlContent(XmlWriter writer, SerializationContext context)
	{
		if (!licensed)
		{
			writer.WriteAttributeString(StringResolver.Lookup(966144541), StringResolver.Lookup(966142677));
		}
		hosts.WriteItems(writer, null, StringResolver.Lookup(966151655), StringResolver.Lookup(966147899));
		return true;
	}

	protected internal override void ResetInternal()
	{
		base.ResetInternal();
		hosts.Lock();
	}
}
