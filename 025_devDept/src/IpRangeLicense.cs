/*
 * A license component that fails validation unless one of this machine's resolved IP addresses
 * matches a stored entry built from a start and an end address, and otherwise defers to the base
 * validation. Validate, ValidateInOrder and GetValidationOutcome all pass through
 * IsAddressAllowed, which caches the DNS lookup in the session's custom data. Entries are read
 * from and written to XML as elements carrying start and end attributes, and changes to the entry
 * collection are passed on to the owner.
 */
using System;
using System.Collections;
using System.Net;
using System.Xml;
using ZaltaVex.Licensing.v5;

#pragma warning disable 1591

/// <summary>
/// restricts the application to run on certain IP addresses 
/// </summary>
[Serializable()]
internal sealed class IpRangeLicense : LicenseComponent2
{
	#region implementation

	/// <summary>
	/// Entry collection; its change handler is attached once in the constructor and stays attached
	/// for the object's lifetime.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private UsageLimitCollection m_addresses = new UsageLimitCollection();

	/// <summary>
	/// Subscribing here means collection changes made later, including the Clear at the start of
	/// ReadSpecificContent, reach OnAddressesCollectionChanged.
	/// </summary>
	public IpRangeLicense()
	{
		m_addresses.AddChangedHandler(new ChangeEventHandler(this.OnAddressesCollectionChanged));
	}

	/// <summary>
	/// Raises this component's item-changed notification first, then tells the owner only if one is
	/// attached.
	/// </summary>
	private void OnAddressesCollectionChanged(System.Object sender, CollectionChangeArgs e)
	{
		this.NotifyItemChanged(sender, StringLookup.GetString(1159784559), e);
		if (this.Owner != null)
			this.Owner.OnChanged(e);
	}

	public UsageLimitCollection GetEntries()
	{
		return m_addresses;
	}

	#endregion

	#region overrides

	public override string GetProductCode() { return Formatter.FormatMessage(StringLookup.GetString(1159784572), Array.Empty<object>()); }

	public override string GetDefaultName() { return StringLookup.GetString(1159784583); }

	/// <summary>
	/// A failed address check returns Invalid without running the base checks; the error is logged
	/// because logerror is true.
	/// </summary>
	public override ValidationResult Validate(LicenseSession c)
	{
		if ( this.IsAddressAllowed(c, true) ) return base.Validate(c);
		return ValidationResult.Invalid;
	}

	/// <summary>
	/// Returns true at the first resolved address that any entry matches, scanning addresses in the
	/// outer loop and entries in the inner one. The cache key joins this component's identifier
	/// with a fixed suffix, so each component keeps its own cached lookup per session. When nothing
	/// matches or anything throws, it returns false and reports only if logerror is true.
	/// </summary>
	protected bool IsAddressAllowed(LicenseSession c, bool logerror)
	{
		try
		{
			// Use the session to cache the dns result, since this check may be called frequently
			System.Net.IPHostEntry ipEntry = c.GetCustomData()[(object)(this.GetIdentifier() + StringLookup.GetString(1159784592))] as System.Net.IPHostEntry;
			if ( ipEntry == null )
			{
				// Resolved only on the first check in a session; later checks reuse the stored
				// host entry, so address changes during a session are not seen.
				ipEntry = System.Net.Dns.Resolve(System.Environment.MachineName);
				c.GetCustomData()[(object)(this.GetIdentifier() + StringLookup.GetString(1159784592))] = ipEntry;	
			}
			foreach ( System.Net.IPAddress addr in ipEntry.AddressList )
			{
				foreach ( LicenseEntry2 restriction in (IEnumerable)this.GetEntries() )
				{
					if ( restriction.Matches(addr) )
						return true;
				}
			}

			// Reached only when no address matched any entry, including when the entry list is
			// empty.
			if (logerror) c.ReportError(StringLookup.GetString(1159784609), this, Array.Empty<object>());
		}
		catch ( System.Exception ex )
		{
			// Any failure, such as a DNS error or a throwing Matches, is reported with high
			// severity and then falls through to return false.
			if (logerror) c.ReportError(StringLookup.GetString(1159784609), this, ex, ErrorSeverity.High, Array.Empty<object>());				
		}

		return false;
	}

	public static int CompareAddresses(System.Net.IPAddress x, System.Net.IPAddress y)
	{
		// sort nulls first
		if ( x == null && y == null ) return 0;
		if ( x == null ) return -1;
		if ( y == null ) return 1;

		// IPv6 always sorts after IPv4
		if ( x.AddressFamily != y.AddressFamily ) return x.AddressFamily.CompareTo(y.AddressFamily);

		byte[] bytesx = x.GetAddressBytes();
		byte[] bytesy = y.GetAddressBytes();

		// Both addresses share a family here, so their byte arrays have the same length and
		// indexing bytesy by bytesx's length stays in range.
		for ( int i = 0; i < bytesx.Length; i++ )
		{
			int cmp = bytesx[i].CompareTo(bytesy[i]);
			if ( cmp != 0 ) return cmp;
		}
		
		return 0;
	}

	public override ValidationResult ValidateInOrder(LicenseSession c)
	{
		if ( this.IsAddressAllowed(c, true) ) return base.ValidateInOrder(c);
		return ValidationResult.Invalid;
	}

	/// <summary>
	/// Passes logerror false so asking for the outcome logs nothing; a failed address check yields
	/// the IPAddress status instead of the base result.
	/// </summary>
	public override ValidationStatus GetValidationOutcome(LicenseSession c)
	{
		if ( this.IsAddressAllowed(c, false) ) return base.GetValidationOutcome(c);
		return ValidationStatus.IPAddress;
	}

	/// <summary>
	/// Rebuilds the entries from XML: an empty element is just stepped past, otherwise entries and
	/// child elements are read until the first node that is not a start element, which is consumed
	/// as the closing tag. Returns false when an entry lacks either attribute or ReadChild fails,
	/// leaving the entries read so far in the collection.
	/// </summary>
	protected override bool ReadSpecificContent(System.Xml.XmlReader reader)
	{
		// Clearing first makes a reload replace the earlier entries rather than add to them.
		m_addresses.Clear();
		if ( reader.IsEmptyElement ) 
		{
			reader.Read();
			return true;
		}

		reader.Read(); // <CustomizationName>

		while ( !reader.EOF )
		{
			if ( reader.IsStartElement() )
			{
				string name = reader.Name;
				if ( name == StringLookup.GetString(1159784650) )
				{
					string ipStart = reader.GetAttribute(StringLookup.GetString(1159784670));
					string ipEnd = reader.GetAttribute(StringLookup.GetString(1159784658));

					// An empty attribute is treated like a missing one and aborts the whole read.
					if ( ipStart == null || ipStart.Length == 0 ) return false;
					if ( ipEnd == null || ipEnd.Length == 0 ) return false;

					// IPAddress.Parse throws FormatException on text that is not an address, and
					// that exception is not caught here.
					m_addresses.AddLicenseEntry(new LicenseEntry2(IPAddress.Parse(ipStart), IPAddress.Parse(ipEnd)));
					reader.Read();
					continue;
				}
				// ReadChild must move the reader on itself, since the loop continues without
				// reading.
				if ( name == StringLookup.GetString(1159765095) )
				{
					if ( !this.ReadChild(reader) ) return false;
					continue;
				}
				// Unrecognized elements are skipped together with their whole subtree.
				reader.Skip();
			}
			else
			{
				reader.Read(); // </CustomizationName>
				break;
			}
		}
		return true;
	}

	/// <summary>
	/// Writes one element per entry with the start and end addresses as their ToString text;
	/// returns false at the first entry missing either, after earlier entries have already been
	/// written.
	/// </summary>
	protected override bool WriteSpecificContent(XmlWriter writer, SaveOptions ignore)
	{
		foreach ( LicenseEntry2 addr in (IEnumerable)m_addresses )
		{
			if ( addr.GetStart() == null || addr.GetEnd() == null ) return false;

			writer.WriteStartElement(StringLookup.GetString(1159784650));
			writer.WriteAttributeString(StringLookup.GetString(1159784670), addr.GetStart().ToString());
			writer.WriteAttributeString(StringLookup.GetString(1159784658), addr.GetEnd().ToString());
			writer.WriteEndElement();
		}
		return true;
	}

	#endregion
}
