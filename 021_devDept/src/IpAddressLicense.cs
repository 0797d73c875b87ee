/*
 * License item that is valid only when one of this machine's IP addresses falls inside a
 * configured list of address ranges. The ranges are loaded from and saved to XML as begin/end
 * attribute pairs, and changes to the list go through a change handler. Each validation path first
 * runs CheckLocalAddress and only then defers to the base item's own check. The resolved host
 * entry is cached in the validator's custom data, so later checks with the same validator do not
 * resolve the host again.
 */
using System;
using System.Net;
using System.Xml;
using ZaltaVex.Licensing.v5;

[Serializable]
internal sealed class IpAddressLicense : LicenseItem {

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private RangeOptions AuthorizedIPAddresses = new RangeOptions();


    public IpAddressLicense() {
        // Registers the change handler so that edits to the range list reach vrb and the
        // forwarding call below it.
        AuthorizedIPAddresses.wsp(new ChangeHandler(CopyFieldsEventHandler));
    }

    private void CopyFieldsEventHandler(Object sender, CollectionChangeEventArgs ce) {
        vrb(sender, StringResolver.Lookup(966148701), ce);

        if (this.__n0d70da8223797edb6b81640b() != null) {
            this.__n0d70da8223797edb6b81640b().wkr(ce);
        }
    }


    public RangeOptions GetEntries(){
        return AuthorizedIPAddresses;
    }


	public override string GetDisplayName(){
		return Translator.Translate(StringResolver.Lookup(966148650), new object[0]);
	}

	public override string GetDescription(){
		return StringResolver.Lookup(966148661);
	}


	/// <summary>
	/// This method and ValidateOffline both report a failed address check through the validator
	/// before returning Invalid.
	/// </summary>
	public override ValidationResult ValidateLicense(LicenseValidator2 BindKey){
		if (CheckLocalAddress(BindKey, true)){
			return base.ValidateLicense(BindKey);
		} else{
			return ValidationResult.Invalid;
		}
	}

	/// <summary>
	/// Returns true on the first local address that any range accepts through vok.
	/// TruncateException decides only whether failures are reported: with false, a miss or an
	/// exception returns false silently. An exception, for example from name resolution, is caught
	/// and reported with High severity.
	/// </summary>
	protected bool CheckLocalAddress(LicenseValidator2 BindKey, bool TruncateException){
		try{
			// Get host name and IP
			System.Net.IPHostEntry ipHost = BindKey.GetCustomData()[this.vrh() + StringResolver.Lookup(966148614)] as IPHostEntry;
			// Resolution runs only when the validator holds no entry under this key, and the
			// result is stored back for later calls.
			if (ipHost == null){
				ipHost = Dns.Resolve(Environment.MachineName);
				BindKey.GetCustomData()[this.vrh() + StringResolver.Lookup(966148614)] = ipHost;
			}
			
			foreach (IPAddress addr in ipHost.AddressList)
			{
				foreach (IPAddressRange range in GetEntries())
				{
					if (range.vok(addr))
					{
						return true;
					}
				}
			}

			if (TruncateException){
				BindKey.ReportError(StringResolver.Lookup(966148631), this, new Object[]{ });
			}
		} catch (Exception ex){
			if (TruncateException){
				BindKey.ReportError(StringResolver.Lookup(966148631), this, ex, ErrorSeverity.High, new Object[]{ });
			}
		}

		return false;
	}

    public static int CompareAddresses(IPAddress a, IPAddress b) {
		if (a == null && b == null){
			return(0);							
		}

		if (a == null){
			return(-1);						
		}

		if (b == null){
			return(1);							
		}

		if (a.AddressFamily != b.AddressFamily){
			return(a.AddressFamily.CompareTo(b.AddressFamily));				
		}

		byte[] aBytes = a.GetAddressBytes();
		byte[] bBytes = b.GetAddressBytes();
        int i;
        int result;
        for (i =0; i<aBytes.Length;i++) {
			result = aBytes[i].CompareTo(bBytes[i]);
            if (result != 0) {
                return result;
            }
        }
		
		return(0);			
	}

	public override ValidationResult ValidateOffline(LicenseValidator2 BindKey){
		if (CheckLocalAddress(BindKey, true)){
			return base.ValidateOffline(BindKey);
		} else{
			return ValidationResult.Invalid;
		}
	}

	/// <summary>
	/// Uses the non-reporting check, so a status query never reports an error; a miss gives
	/// Unpermitted.
	/// </summary>
	public override ValidationStatus CheckStatus(LicenseValidator2 BindKey){
		if (CheckLocalAddress(BindKey, false)){
			return base.CheckStatus(BindKey);
		} else{
			return ValidationStatus.Unpermitted;
		}
	}

	/// <summary>
	/// Clears the list first, so a false return leaves only the ranges read before the failing
	/// element. A range element with a missing or empty bound returns false, and an unparsable
	/// bound makes IPAddress.Parse throw. Unknown child elements are skipped together with their
	/// subtrees. The first node that is not a start tag, normally the parent's end tag, is consumed
	/// and ends the loop.
	/// </summary>
	protected override bool ReadXmlContent(XmlReader rx){
		AuthorizedIPAddresses.Clear();

		if (rx.IsEmptyElement){
			rx.Read();
			return(true);
		}

		rx.Read();

		while (!rx.EOF){
			if (rx.IsStartElement()){
				string name = rx.Name;
				if (name == StringResolver.Lookup(966155760)){
					string IPAddressBegin = rx.GetAttribute(StringResolver.Lookup(966155724));
					string IPAddressEnd = rx.GetAttribute(StringResolver.Lookup(966155736));

					if (IPAddressBegin == null || IPAddressBegin.Length == 0){
						return(false);
					}
					if (IPAddressEnd == null || IPAddressEnd.Length == 0){
						return(false);
					}

					AuthorizedIPAddresses.vme(new IPAddressRange(IPAddress.Parse(IPAddressBegin), IPAddress.Parse(IPAddressEnd)));
					rx.Read();
				} else if (name == StringResolver.Lookup(966141272)){
					// Another known child element is read by vry, and its failure fails the whole
					// read.
					if (!vry(rx)){
						return(false);
					}
				} else{
					rx.Skip();
				}
			} else{
				rx.Read();
				break;
			}
		}
		
		return(true);
	}

    /// <summary>
    /// Writes one element per range. A range missing either bound stops the method with false,
    /// after earlier ranges have already been written.
    /// </summary>
    protected override bool WriteXmlContent(XmlWriter rx, SerializationContext ws) {
		foreach (IPAddressRange range in GetEntries()){
			if (range.vog() == null || range.voi() == null){
				return(false);
			}

			rx.WriteStartElement(StringResolver.Lookup(966155760));
			rx.WriteAttributeString(StringResolver.Lookup(966155724), range.vog().ToString());
			rx.WriteAttributeString(StringResolver.Lookup(966155736), range.voi().ToString());
			rx.WriteEndElement();
		}
		return(true);
	}
}
