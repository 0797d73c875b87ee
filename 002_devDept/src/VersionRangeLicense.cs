/*
 * License component that passes validation only when the target type's assembly version lies
 * within a minimum-maximum range; it then defers to the base checks. The version comes from the
 * assembly name, or from TypeNameResolver when the file-version flag is set. Setters guard changes
 * with EnsureEditable and report each change through albp. The bounds and the flag are saved and
 * loaded as XML attributes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using ZaltaVex.Licensing.v5;

[Serializable]
internal sealed class VersionRangeLicense : LicenseComponent
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Version minimumVersion = new Version(0, 0);

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Version maximumVersion = new Version(0, 0);

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool useFileVersion;

	[Description("The minimum assembly version allowed to use the license."), DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Version MinimumVersion
	{
		get
		{
			return minimumVersion;
		}
		set
		{
			// EnsureEditable and the change notice run only when the new value differs.
			if (minimumVersion != value)
			{
				EnsureEditable();
				minimumVersion = value;
				albp(StringTable.plg(-908979517));
			}
		}
	}

	public Version GetMaximumVersion()
	{
		return maximumVersion;
	}

	public void SetMaximumVersion(Version value)
	{
		if (maximumVersion != value)
		{
			EnsureEditable();
			maximumVersion = value;
			albp(StringTable.plg(-908979919));
		}
	}

	public bool GetUseFileVersion()
	{
		return useFileVersion;
	}

	public void SetUseFileVersion(bool value)
	{
		// Unlike the version setters, this runs EnsureEditable even when the value is unchanged.
		EnsureEditable();
		if (useFileVersion != value)
		{
			useFileVersion = value;
			albp(StringTable.plg(-908979929));
		}
	}

	public VersionRangeLicense()
	{
	}

	public override string GetTypeTag()
	{
		return ResourceFormatter.vmg(StringTable.plg(-908979954), new object[0]);
	}

	public override string GetName2()
	{
		return StringTable.plg(-908924525);
	}

	public override ValidationResult Validate(LicenseValidator validator)
	{
		ArgumentGuard.vlq(validator, StringTable.plg(-908922802));
		Version lower;
		Version upper;
		// Reversed bounds are swapped rather than rejected. For example, a minimum of 2.0 with a
		// maximum of 1.0 checks against 1.0 to 2.0.
		if (maximumVersion < minimumVersion)
		{
			lower = maximumVersion;
			upper = minimumVersion;
		}
		else
		{
			lower = minimumVersion;
			upper = maximumVersion;
		}
		Version current;
		if (useFileVersion)
		{
			current = TypeNameResolver.GetAssemblyVersion(validator.GetTargetType().Assembly).icd();
		}
		else
		{
			current = validator.GetTargetType().Assembly.GetName().Version;
		}
		// Both ends of the range are inclusive. Version comparison ranks a missing component below
		// 0, so 1.5 falls below a lower bound of 1.5.0.
		if (current >= lower && current <= upper)
		{
			return base.Validate(validator);
		}
		// Equal bounds get the single-version message, which shows that one version.
		if (lower.CompareTo(upper) == 0)
		{
			return validator.oiq(StringTable.plg(-908979858), null, null, ErrorSeverity.Normal, maximumVersion);
		}
		return validator.oiq(StringTable.plg(-908979882), null, null, ErrorSeverity.Normal, minimumVersion, maximumVersion);
	}

	protected override bool ReadXml(XmlReader reader)
	{
		string minimum = reader.GetAttribute(StringTable.plg(-908979781));
		string maximum = reader.GetAttribute(StringTable.plg(-908979799));
		// The flag is read before the empty check, so it is set even when the method returns
		// false. Only the exact expected attribute value turns it on.
		useFileVersion = reader.GetAttribute(StringTable.plg(-908979809)) == StringTable.plg(-908947495);
		if (minimum == null && maximum == null)
		{
			return false;
		}
		// A missing attribute sets that bound to null. A malformed one makes the Version
		// constructor throw.
		if (minimum != null)
		{
			minimumVersion = new Version(minimum);
		}
		else
		{
			minimumVersion = null;
		}
		if (maximum != null)
		{
			maximumVersion = new Version(maximum);
		}
		else
		{
			maximumVersion = null;
		}
		return ReadChildren(reader);
	}

	protected override bool WriteXml(XmlWriter writer, IXmlContext context)
	{
		if (minimumVersion == null && maximumVersion == null)
		{
			return false;
		}
		if (maximumVersion != null)
		{
			// The attribute keys must match those used in ReadXml. The flag is written only when
			// true, and ReadXml reads an absent flag as false.
			writer.WriteAttributeString(StringTable.plg(-908979799), maximumVersion.ToString());
		}
		if (minimumVersion != null)
		{
			writer.WriteAttributeString(StringTable.plg(-908979781), minimumVersion.ToString());
		}
		if (useFileVersion)
		{
			writer.WriteAttributeString(StringTable.plg(-908979809), StringTable.plg(-908947495));
		}
		return true;
	}
}
