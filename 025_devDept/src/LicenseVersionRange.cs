/*
 * Limits a license to assemblies whose version lies in a stored minimum-to-maximum range,
 * inclusive at both ends, and saves that range as XML attributes. Validate puts the two bounds in
 * order, takes the caller's version from one of two sources, and defers to the base validation
 * only when that version is inside the range. Each setter raises a change notification only when
 * the value actually changes.
 */
using System;
using System.Diagnostics;
using ZaltaVex.Licensing.v5;
using System.Xml;

[Serializable]
internal sealed class LicenseVersionRange : LicenseComponent2
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool useCallerVersion;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Version minimumVersion = new Version(0,
		0);

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Version maximumVersion = new Version(0,
		0);

	[System.ComponentModel.Description("The minimum assembly version allowed to use the license.")]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Version MinimumVersion
	{
		get => minimumVersion;
		set
		{
			if (minimumVersion != value)
			{
				EnsureWritable();
				minimumVersion = value;
				NotifyPropertyChanged(StringLookup.GetString(1159728134));
			}
		}
	}

	public Version GetMaximumVersion() => maximumVersion;

	public void SetMaximumVersion(Version value)
	{
		if (maximumVersion != value)
		{
			EnsureWritable();
			maximumVersion = value;
			NotifyPropertyChanged(StringLookup.GetString(1159728148));
		}
	}

	public bool GetUseCallerVersion() => useCallerVersion;

	public void SetUseCallerVersion(bool value)
	{
		// EnsureWritable runs here even when the flag would not change, unlike in the two version
		// setters.
		EnsureWritable();
		if (useCallerVersion != value)
		{
			useCallerVersion = value;
			NotifyPropertyChanged(StringLookup.GetString(1159728170));
		}
	}

	public override string GetProductCode() => Formatter.FormatMessage(StringLookup.GetString(1159728177));

	public override string GetDefaultName() => StringLookup.GetString(1159789739);

	public override ValidationResult Validate(LicenseSession session)
	{
		CallerGuard.ThrowIfNull(session,
			StringLookup.GetString(1159789983));
		Version lower;
		Version upper;
		// Reversed bounds are swapped instead of rejected, so a minimum of 3.0 with a maximum of
		// 2.0 still accepts 2.5.
		if (maximumVersion < minimumVersion)
		{
			lower = maximumVersion;
			upper = minimumVersion;
		} else
		{
			lower = minimumVersion;
			upper = maximumVersion;
		}

		Version callerVersion;
		if (useCallerVersion)
		{
			callerVersion = TypeResolver.GetAssemblyVersion(session.GetTargetType().Assembly).ToSystemVersion();
		} else
		{
			callerVersion = session.GetTargetType().Assembly.GetName().Version;
		}

		if (callerVersion >= lower && callerVersion <= upper)
		{
			return base.Validate(session);
		}

		// Equal bounds produce a single-version error that carries maximumVersion. Otherwise the
		// range error carries both bounds in their stored order, not the swapped order.
		if (lower.CompareTo(upper) == 0)
		{
			return session.ReportError(StringLookup.GetString(1159728209),
				null,
				null,
				ErrorSeverity.Normal,
				maximumVersion);
		}

		return session.ReportError(StringLookup.GetString(1159728249),
			null,
			null,
			ErrorSeverity.Normal,
			minimumVersion,
			maximumVersion);
	}

	protected override bool ReadSpecificContent(XmlReader reader)
	{
		var minimum = reader.GetAttribute(StringLookup.GetString(1159728286));
		var maximum = reader.GetAttribute(StringLookup.GetString(1159728300));
		// The flag is read before the presence check, so it is updated even when this method
		// returns false.
		useCallerVersion = reader.GetAttribute(StringLookup.GetString(1159728290)) == StringLookup.GetString(1159758045);
		if (minimum == null && maximum == null)
		{
			return false;
		}

		if (minimum != null)
		{
			// A missing attribute sets its bound to null.
			minimumVersion = new Version(minimum);
		} else
		{
			minimumVersion = null;
		}

		if (maximum != null)
		{
			maximumVersion = new Version(maximum);
		} else
		{
			maximumVersion = null;
		}

		return ReadChildren(reader);
	}

	/// <summary>
	/// Writes the maximum before the minimum and adds the caller-version attribute only when the
	/// flag is true. When both bounds are null it writes nothing and returns false.
	/// </summary>
	protected override bool WriteSpecificContent(XmlWriter writer, SaveOptions options)
	{
		if (minimumVersion == null && maximumVersion == null)
		{
			return false;
		}

		if (maximumVersion != null)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159728300),
				maximumVersion.ToString());
		}

		if (minimumVersion != null)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159728286),
				minimumVersion.ToString());
		}

		if (useCallerVersion)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159728290),
				StringLookup.GetString(1159758045));
		}

		return true;
	}
}
