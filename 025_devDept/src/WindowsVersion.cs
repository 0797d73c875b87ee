/*
 * Describes a Windows installation as a family, edition flags, a version and service-pack text,
 * and tests one description against another. Current() builds the host's description once and
 * caches it, using a system version string, the Win32 GetVersionEx structure and system metrics.
 * Setters check the read-only flag set by IEventSource.Clear2 and raise the change event only on a
 * real change; the detection code and ReadXml write fields directly and bypass both. Matches
 * treats its argument as a pattern whose unset parts match anything. WriteXml and ReadXml carry
 * the four values as attributes.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using ZaltaVex.Licensing.v5;

/// <summary>
/// Represents operating system versioning information.
/// </summary>
internal sealed class WindowsVersion : IEventSource
{
	#region MEMBERS

	const int VER_SUITE_PERSONAL = 0x0200;
	const int SM_TABLETPC = 86;
	const int SM_MEDIACENTER = 87;

	/// <summary>
	/// Only Clear2 sets this flag, and nothing here clears it. Once it is true, every setter throws
	/// through BaseVerify.
	/// </summary>
	bool _isReadOnly;

	//////////////////////////////////////////////

	WindowsFamily _os;
	Version _version;
	/// <summary>
	/// Holds the OS service-pack text, and it is also the value that GetProductName and
	/// SetProductName read and write.
	/// </summary>
	string _servicePack;
	OSEditions _editions;

	#endregion

	//////////////////////////////////////////////

	#region EVENTS

	event StatusChangedHandler onChanged;

	public void AddHandler(StatusChangedHandler handler)
	{
		onChanged += handler;
	}

	public void RemoveHandler(StatusChangedHandler handler)
	{
		onChanged -= handler;
	}

	/// <summary>
	/// Raises onChanged with the property's name; with no subscribers nothing happens.
	/// </summary>
	private void Changed(string propertyName)
	{
		if (onChanged != null)
			onChanged(this, new ChangedEventArgs(propertyName, this));
	}

	#endregion

	#region SET METHODS

	public System.Version GetVersion()
	{
		return _version;
	}

	/// <summary>
	/// Every setter follows one pattern. BaseVerify runs first, so a frozen object throws even when
	/// the value is unchanged. The field is then assigned and the event raised only if the value
	/// differs.
	/// </summary>
	public void SetVersion(System.Version value)
	{
		BaseVerify();

		if (_version != value)
		{
			_version = value;
			Changed(StringLookup.GetString(1159789739));
		}
	}

	//////////////////////////////////////////////

	public string GetProductName()
	{
		return _servicePack;
	}

	public void SetProductName(string value)
	{
		BaseVerify();

		if (_servicePack != value)
		{
			_servicePack = value;
			Changed(StringLookup.GetString(1159787261));
		}
	}

	//////////////////////////////////////////////

	public WindowsFamily GetFamily()
	{
		return _os;
	}

	public void SetFamily(WindowsFamily value)
	{
		BaseVerify();

		if (_os != value)
		{
			_os = value;
			Changed(StringLookup.GetString(1159786767));
		}
	}

	//////////////////////////////////////////////

	public OSEditions GetEditions()
	{
		return _editions;
	}

	public void SetEditions(OSEditions value)
	{
		BaseVerify();

		if (_editions != value)
		{
			_editions = value;
			Changed(StringLookup.GetString(1159786781));
		}
	}

	#endregion

	#region READ-ONLY STATE

	/// <summary>
	/// This explicit interface member freezes the object and can only be called through an
	/// IEventSource reference.
	/// </summary>
	void IEventSource.Clear2()
	{
		_isReadOnly = true;
	}

	private void BaseVerify()
	{
		if (_isReadOnly)
			throw new LicensingException(StringLookup.GetString(1159764982), new object[] { StringLookup.GetString(1159787246) });
	}

	#endregion

	#region STATICS

	static WindowsVersion _currentOSVersion;

	//////////////////////////////////////////////

	public static WindowsVersion Current()
	{
		// Creation is double-checked under LicenseCache.SyncRoot. The outer test skips the lock
		// once the value exists, and the inner test keeps two threads that both saw null from
		// building it twice.
		if (_currentOSVersion == null)
		{
			lock (LicenseCache.SyncRoot)
			{
				if (_currentOSVersion == null)
					_currentOSVersion = CreateCurrentVersion();
			}
		}

		return _currentOSVersion;
	}

	//////////////////////////////////////////////

	static WindowsVersion CreateCurrentVersion()
	{
		WindowsVersion result = new WindowsVersion();

		#region PART 1 - Retrieving basic OS info

		bool retrieved = false;
		try
		{
			char[] allowed = StringLookup.GetString(1159786771).ToCharArray();
			// Keeps only characters from the allowed set, in their original order. If the filtered
			// text is still not a valid version, the constructor throws and the catch falls back
			// to Environment.OSVersion.
			string versionText = new string(LicenseInfo.GetSystemVersion().Where(ch => allowed.Any(c => c == ch)).ToArray());
			result._version = new Version(versionText);
			retrieved = true;
		}
		catch (Exception e)
		{
			if (LicenseSession.IsTraceEnabled())
				devDept.Diagnostic.Logger.Instance.Warn(StringLookup.GetString(1159786814), e);

			result._version = System.Environment.OSVersion.Version;
			retrieved = true;
		}
		finally
		{
			if (LicenseSession.IsTraceEnabled())
			{
				if (retrieved)
					devDept.Diagnostic.Logger.Instance.Info(StringLookup.GetString(1159786871) + result._version);
				else
					devDept.Diagnostic.Logger.Instance.Error(StringLookup.GetString(1159786928), (Exception)null);
			}
		}

		#endregion

		#region PART 2 - Detecting OS type

		switch (System.Environment.OSVersion.Platform)
		{
			case PlatformID.Win32NT:
				// Only NT versions above 4 query the extended structure. For 3 and 4 the family
				// comes from the version alone, and the editions get only the bitness flags below.
				if (result._version.Major > 4)
				{
					// 284 bytes is the size of the Win32 OSVERSIONINFOEXW structure, whose first
					// field holds its own size: bytes 0 and 1 give 0x1C + 0x100 = 284. Offsets
					// read below follow that layout: major at 4, minor at 8, build at 12, CSD text
					// from 20 to 275, suite mask at 280 and product type at 282.
					var versionInfoSize = 284;
					var versionInfo = new byte[versionInfoSize];
					versionInfo[0] = (byte)versionInfoSize;
					versionInfo[1] = 1;

					// The array is pinned so its address stays fixed while native code fills it.
					// The handle is freed in finally even if the call throws.
					var handle = GCHandle.Alloc(versionInfo, GCHandleType.Pinned);
					try
					{
						if (!MemoryProtection.GetVersionEx(handle.AddrOfPinnedObject()))
						{
							// When the first call reports failure, the size field is rewritten to
							// 20 and the call is made once more.
							versionInfo[0] = 20;
							versionInfo[1] = 1;

							MemoryProtection.GetVersionEx(handle.AddrOfPinnedObject());
						}
					}
					finally
					{
						handle.Free();
					}

					// Below 10, the structure's numbers replace the version from part 1; from 10
					// upward the part-1 version is kept.
					if(result._version.Major<10)
					{ 
						int major = BitConverter.ToInt32(versionInfo, 4);
						int minor = BitConverter.ToInt32(versionInfo, 8);
						int build = BitConverter.ToInt32(versionInfo, 12);
						result._version = new Version(major, minor, build);
					}

					var productType = versionInfo[282];
					// Product type 1 marks workstation, 2 domain controller and 3 server; any
					// other value adds no flag.
					switch (productType)
					{
						case 1:
							result._editions |= OSEditions.Workstation;
							break;
						case 2:
							result._editions |= OSEditions.DomainController;
							break;
						case 3:
							result._editions |= OSEditions.Server;
							break;
					}
					
					var suiteMask = BitConverter.ToInt16(versionInfo, 280);
					// Home is chosen by the suite-mask bit. Otherwise any edition without a server
					// or domain-controller flag is marked Professional, including one whose
					// product type was not recognized.
					if ((suiteMask & VER_SUITE_PERSONAL) != 0)
						result._editions |= OSEditions.Home;
					else if ((result._editions & (OSEditions.Server | OSEditions.DomainController)) == 0)
						result._editions |= OSEditions.Professional;

					int lenth = 256;
					// Scans the UTF-16 text two bytes at a time for a zero low byte. For example,
					// characters at 20, 22 and 24 with a zero at 26 give lenth 6, so three
					// characters are decoded. With no zero found, all 256 bytes are decoded.
					for (int i = 20; i < 256 + 20; i+=2)
					{
						if (versionInfo[i] == 0)
						{
							lenth = i - 20;
							break;
						}
					}
					result._servicePack = Encoding.Unicode.GetString(versionInfo, 20, lenth);

					if (MemoryProtection.GetSystemMetrics(SM_MEDIACENTER) != 0)
						result._editions |= OSEditions.MediaCenter;

					if (MemoryProtection.GetSystemMetrics(SM_TABLETPC) != 0)
						result._editions |= OSEditions.TabletPC;
				}
				
				// The family comes from major and minor. Under 5, minor 2 counts as XP for a
				// workstation and 2003 otherwise. Under 6, minors 1 and 2 are handled explicitly,
				// and any other minor, such as 0 or 3, falls to Vista or 2008. Majors not listed,
				// and 5 with a minor above 2, leave _os unchanged.
				switch (result._version.Major)
				{
					case 3:
					case 4:
						result._os = WindowsFamily.WindowsNT;
						break;
					case 5:
						int minor = result.GetVersion().Minor;
						switch (minor)
						{
							case 0:
								result._os = WindowsFamily.Windows2000;
								break;
							case 1:
								result._os = WindowsFamily.WindowsXP;
								break;
							case 2:
								if((result._editions & OSEditions.Workstation)!=0)
									result._os = WindowsFamily.WindowsXP;
								else
									result._os = WindowsFamily.Windows2003;
								break;
						}
						break;
					case 6:
						minor = result.GetVersion().Minor;
						switch (minor)
						{
							case 1:
								result._os = WindowsFamily.Windows7;
								break;
							case 2:
								if ((result._editions & OSEditions.Workstation) != 0)
									result._os = WindowsFamily.Windows8;
								else
									result._os = WindowsFamily.Windows2012;	
								break;
							default:
								if ((result._editions & OSEditions.Workstation) != 0)
									result._os = WindowsFamily.WindowsVista;
								else
									result._os = WindowsFamily.Windows2008;
								break;
						}
						break;

					case 10:
						if ((result._editions & OSEditions.Workstation) != 0)
							result._os = WindowsFamily.Windows10;
						else
							result._os = WindowsFamily.Windows2016;
						break;
				}
				break;
			case PlatformID.Win32Windows:
				result._os = WindowsFamily.Windows9x;
				break;
			case PlatformID.WinCE:
				result._os = WindowsFamily.WindowsCE;
				break;
			case PlatformID.Win32S:
				result._os = WindowsFamily.Windows32s;
				break;
		}

		// A 64-bit process is marked 64-bit directly. A 32-bit process is marked 64-bit when the
		// named environment variable exists, and 32-bit otherwise.
		if (IntPtr.Size == 8)
			result._editions |= OSEditions.SixtyFourBit;
		else
		{
			if (System.Environment.GetEnvironmentVariable(StringLookup.GetString(1159786992)) != null)
				result._editions |= OSEditions.SixtyFourBit;
			else
				result._editions |= OSEditions.ThirtyTwoBit;
		}

		return result;

		#endregion
	}

	#endregion

	#region OPERATORS

	/// <summary>
	/// The receiver is the concrete system and value is the requirement. The family, editions and
	/// version checks are each skipped when either side's part is unset; the service pack is
	/// checked whenever value names one.
	/// </summary>
	public bool Matches(WindowsVersion value)
	{
		// OS
		if (_os != WindowsFamily.NotSet && value._os != WindowsFamily.NotSet &&
			_os != value._os)
			return false;

		// EDITIONS
		if (_editions != OSEditions.NotSet && value._editions != OSEditions.NotSet)
		{
			// Every flag in value must also be present here, while extra flags here are allowed.
			// For example, value Server|SixtyFourBit fails against Workstation|SixtyFourBit.
			foreach (int suiteValue in Enum.GetValues(typeof(OSEditions)))
			{
				if ((value._editions & (OSEditions)suiteValue) != 0 &&
					(_editions & (OSEditions)suiteValue) == 0)
					return false;
			}
		}

		// VERSION
		if (this._version != null && value._version != null)
		{
			if (this._version.Major != value._version.Major)
				return false;

			// System.Version reports -1 for components that were not given. So a requirement
			// parsed from "6.1" leaves the build unchecked and matches 6.1.7601.
			if (value._version.Minor > -1 && this._version.Minor != value._version.Minor)
				return false;

			if (value._version.Build > -1 && this._version.Build != value._version.Build)
				return false;
		}

		// SERVICE PACK
		if (value._servicePack != null)
		{
			// The comparison ignores case, and a missing service pack here fails any requirement
			// that names one.
			if (this._servicePack == null || string.Compare(this._servicePack, value._servicePack, true) != 0)
				return false;
		}

		return true;
	}

	//////////////////////////////////////////////

	public override string ToString()
	{
		StringBuilder s = new StringBuilder(200);

		// Appends the family label first; an unlisted family gets the default label.
		switch (_os)
		{
			case WindowsFamily.NotSet:
				s.Append(StringLookup.GetString(1159786517));
				break;
			case WindowsFamily.Unknown:
				s.Append(StringLookup.GetString(1159786534));
				break;
			case WindowsFamily.Windows32s:
				s.Append(StringLookup.GetString(1159786553));
				break;
			case WindowsFamily.Windows9x:
				s.Append(StringLookup.GetString(1159786571));
				break;
			case WindowsFamily.WindowsCE:
				s.Append(StringLookup.GetString(1159786580));
				break;
			case WindowsFamily.WindowsNT:
				s.Append(StringLookup.GetString(1159786597));
				break;
			case WindowsFamily.Windows2000:
				s.Append(StringLookup.GetString(1159786614));
				break;
			case WindowsFamily.WindowsXP:
				s.Append(StringLookup.GetString(1159786625));
				break;
			case WindowsFamily.Windows2003:
				s.Append(StringLookup.GetString(1159786642));
				break;
			case WindowsFamily.WindowsVista:
				s.Append(StringLookup.GetString(1159786685));
				break;
			case WindowsFamily.Windows7:
				s.Append(StringLookup.GetString(1159786697));
				break;
			case WindowsFamily.Windows2008:
				s.Append(StringLookup.GetString(1159786713));
				break;
			case WindowsFamily.Windows8:
				s.Append(StringLookup.GetString(1159786723));
				break;
			case WindowsFamily.Windows2012:
				s.Append(StringLookup.GetString(1159786739));
				break;
			case WindowsFamily.Windows10:
				s.Append(StringLookup.GetString(1159778069));
				break;
			case WindowsFamily.Windows2016:
				s.Append(StringLookup.GetString(1159778086));
				break;
			default:
				s.Append(StringLookup.GetString(1159778120));
				break;
		}

		// Edition labels are added only for families ordered before Windows2000 in the enum. The
		// server label below is added for every family.
		if (_os < WindowsFamily.Windows2000)
		{
			if ((_editions & OSEditions.Home) != 0)
				s.Append(StringLookup.GetString(1159778139));

			if ((_editions & OSEditions.Professional) != 0)
				s.Append(StringLookup.GetString(1159778159));

			if ((_editions & (OSEditions.Server | OSEditions.DomainController)) != 0)
				s.Append(StringLookup.GetString(1159778171));

			if ((_editions & OSEditions.TabletPC) != 0)
				s.Append(StringLookup.GetString(1159778185));

			if ((_editions & OSEditions.MediaCenter) != 0)
				s.Append(StringLookup.GetString(1159778202));
		}

		if ((_editions & (OSEditions.Server | OSEditions.DomainController)) != 0)
			s.Append(StringLookup.GetString(1159778171));

		if ((_editions & OSEditions.ThirtyTwoBit) != 0)
			s.Append(StringLookup.GetString(1159778214));

		if ((_editions & OSEditions.SixtyFourBit) != 0)
			s.Append(StringLookup.GetString(1159778228));

		if (_servicePack != null && _servicePack.Length > 0)
		{
			s.Append(" ");
			s.Append(_servicePack);
		}

		// The version part appears only when major is positive. Minor and build are appended only
		// when present (not -1), and the closing bracket always ends it.
		if (_version != null && _version.Major > 0)
		{
			s.Append(StringLookup.GetString(1159778250));
			s.Append(_version.Major);

			if (_version.Minor > -1)
			{
				s.Append(".");
				s.Append(_version.Minor);

				if (_version.Build > -1)
				{
					s.Append(StringLookup.GetString(1159778243));
					s.Append(_version.Build);
				}
			}
			s.Append("]");
		}

		return s.ToString();
	}

	#endregion

	#region PERSISTENCE (READ/WRITE)

	public bool WriteXml(XmlWriter writer)
	{
		// Each attribute is written only when set, so ReadXml finds null for a missing one and
		// keeps the default. Enums are written as their integer values.
		writer.WriteStartElement(StringLookup.GetString(1159787246));

		// OS attrib
		if (_os != WindowsFamily.NotSet)
			writer.WriteAttributeString(StringLookup.GetString(1159788056), ((int)_os).ToString());

		// Edition attrib
		if (_editions != OSEditions.NotSet)
			writer.WriteAttributeString(StringLookup.GetString(1159788078), ((int)_editions).ToString());

		// Version attrib
		if (_version != null && _version.Major > 0)
			writer.WriteAttributeString(StringLookup.GetString(1159788092), _version.ToString());

		// Service Pack attrib
		if (_servicePack != null && _servicePack.Length > 0)
			writer.WriteAttributeString(StringLookup.GetString(1159788082), _servicePack);

		writer.WriteEndElement();

		return true;
	}

	//////////////////////////////////////////////

	public bool ReadXml(XmlReader reader)
	{
		// Fields are reset first, so attributes missing from the element leave defaults instead of
		// earlier values. _servicePack is assigned the attribute or null directly. Setters are
		// bypassed here, so even a frozen object is overwritten and no change events fire.
		_os = WindowsFamily.NotSet;
		_editions = OSEditions.NotSet;
		_version = null;

		string attVal = reader.GetAttribute(StringLookup.GetString(1159788056));
		if (attVal != null)
			_os = (WindowsFamily)SecurityConfig.ParseInt(attVal);

		attVal = reader.GetAttribute(StringLookup.GetString(1159788078));
		if (attVal != null)
			_editions = (OSEditions)SecurityConfig.ParseInt(attVal);

		attVal = reader.GetAttribute(StringLookup.GetString(1159788092));
		if (attVal != null)
			_version = new Version(attVal);

		_servicePack = reader.GetAttribute(StringLookup.GetString(1159788082));

		// Moves the reader past the current node after all attributes have been read.
		reader.Read();

		return true;
	}

	#endregion
}
