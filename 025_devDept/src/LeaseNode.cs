/*
 * Holds a license key, an enabled flag and a LicenseInformation object whose alias is the
 * currently accepted id. Validate either searches for a new id (settings entries, then cached
 * header values for the target assembly, then a value stored under a revision-qualified name) or
 * rechecks the existing alias. Every candidate goes through ValidateKeyCore, which parses it,
 * checks its version and, when settings are not file-based, stores it under that same name. The
 * key and flag round-trip as XML attributes, and the activation as a child element.
 */
using System;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Xml;
using System.Text;
using System.Security.Cryptography;

[Serializable]
internal sealed class LeaseNode : LicenseComponent2
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string key;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private LicenseInformation activation;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private bool isEnabled;
	public LeaseNode() 
	{ 
		// Changes raised by the activation are re-raised as this node's property changes.
		activation = new LicenseInformation(null);
		((IEventSource)activation).AddHandler(new StatusChangedHandler(delegate(object sender, ChangedEventArgs e)
		{
			this.NotifyPropertyChanged(e);
		}));
	}

	public override string GetProductCode() { return Formatter.FormatMessage(StringLookup.GetString(1159729084), Array.Empty<object>()); }

	public override string GetDefaultName() { return StringLookup.GetString(1159789717); }

	public string GetKey() 
	{
		return key; 
	}

	#region Properties Setter Methods

	public void SetKey(string a) 
	{
		// A notification is raised only when the value actually differs.
		EnsureWritable();
		if (key != a) 
		{ 
			key = a; 
			NotifyPropertyChanged(StringLookup.GetString(1159777067)); 
		} 
	}

	#endregion


	public string GetStoredValue() 
	{
		return activation.GetAlias(); 
	}

	public void SetStoredValue(string a) 
	{
		activation.SetAlias(a); 
	}

	public LicenseInformation GetActivation() { return activation; } 

	public bool GetIsEnabled() 
	{
		return isEnabled; 
	}

	#region Properties Setter Methods

	public void SetIsEnabled(bool a) 
	{
		EnsureWritable();
		if (isEnabled != a) 
		{ 
			isEnabled = a; 
			NotifyPropertyChanged(StringLookup.GetString(1159729116)); 
		} 
	}

	#endregion


	public override string GetSubtitle() { return GetActivation().GetName(); }

	public override ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseSession a) 
	{
		string id;

		// Searches afresh when diagnostics are on, when no alias is set yet, or when the
		// activation is enabled; otherwise it only rechecks the existing alias.
		if (a.GetLicenseSettings().IsDiagnosticsEnabled() || activation.GetAlias() == null || activation.GetEnabled()) 
		{
			id = this.FindValidKey(a);
			// Records whether the id came from the entries or header values rather than from the
			// stored fallback.
			bool foundInSources = id != null;

			if (id == null)
			{
				// The stored name includes the document revision, so a new revision looks up a
				// different stored value.
				string storedId = this.GetValue(StringLookup.GetString(1159761880) + Owner.GetDocument().GetRevision().ToString(), AccessMode.SharedOrUser) as string;
				if (this.ValidateCandidate(a, storedId) == ZaltaVex.Licensing.v5.ValidationResult.Valid)
					id = storedId;
			}

			if (id == null || id.Length == 0) return a.ReportError(a.GetLicenseSettings().IsDiagnosticsEnabled() ? StringLookup.GetString(1159775076) : StringLookup.GetString(1159729121), this, null, ZaltaVex.Licensing.v5.ErrorSeverity.Low, Array.Empty<object>());

			// An unchanged alias keeps its current enabled flag; a new id is enabled only if it
			// was found in the sources.
			if (activation.GetAlias() != id) 
			{ 
				activation.SetAlias(id);
				activation.SetEnabled(foundInSources);
			}
		}
		else
		{
			if (activation.GetAlias() == null && !a.GetLicenseSettings().IsFile())
			{
				string storedId = this.GetValue(StringLookup.GetString(1159761880) + Owner.GetDocument().GetRevision().ToString(), AccessMode.SharedOrUser) as string;
				if (this.ValidateCandidate(a, storedId) == ZaltaVex.Licensing.v5.ValidationResult.Valid)
					activation.SetAlias(storedId);
			}

			if (activation.GetAlias() == null) return a.ReportError(StringLookup.GetString(1159729121), this, null, ZaltaVex.Licensing.v5.ErrorSeverity.Low, Array.Empty<object>());

			ZaltaVex.Licensing.v5.ValidationResult validationResult = this.ValidateCandidate(a, activation.GetAlias());
			if (validationResult != ZaltaVex.Licensing.v5.ValidationResult.Valid) return validationResult;
		}

		return base.Validate(a);
	}

	private ZaltaVex.Licensing.v5.ValidationResult ValidateKeyCore(LicenseSession a, string b) 
	{
		byte[] bytes;

		// TryParseCode writes the parsed version straight into the activation's version field.
		if (!a.TryParseCode(b, activation, out activation.version, out bytes)) 
			return a.ReportError(StringLookup.GetString(1159776594), this, new object[] { ActivationLicense.MaskKey(b) });

		// The version must lie between ordinal and limit on a step grid: with ordinal 3, limit 12
		// and step 3, versions 3, 6, 9 and 12 pass and 7 fails because (7-3)%3 is 1. Step is the
		// divisor here, so it must not be zero.
		if (activation.version < activation.GetOrdinal() || activation.version > activation.GetLimit() || (activation.version - activation.GetOrdinal()) % activation.GetStep() != 0)
				return a.ReportError(StringLookup.GetString(1159776594), this, new object[] { ActivationLicense.MaskKey(b) });

		if (!a.GetLicenseSettings().IsFile())
		{
			// Every successful check persists the key, even one made through IsKeyValid, and
			// Validate later reads it back.
			this.SetValue(StringLookup.GetString(1159761880) + Owner.GetDocument().GetRevision().ToString(), b, AccessMode.SharedOrUser);
		}

		return ZaltaVex.Licensing.v5.ValidationResult.Valid;
	}

	protected ZaltaVex.Licensing.v5.ValidationResult ValidateCandidate(LicenseSession a, string b) { return this.ValidateKeyCore(a, b); }

	public string FindValidKey(LicenseSession a) 
	{
		string validatedId = null;
		string[] ids;

		ids = a.GetLicenseSettings().GetEntries();
		if (ids != null)
		{
			foreach (string id in ids)
			{
				if (id != null)
				{
					// While the activation is disabled, its current alias is skipped so it is not
					// accepted again from these sources.
					if (this.activation.GetEnabled() || id != this.activation.GetAlias()) 
					{
						if (this.ValidateCandidate(a, id) == ZaltaVex.Licensing.v5.ValidationResult.Valid)
						{
							validatedId = id;
							break;
						}
					}
				}
			}
		}

		if (validatedId == null)
		{
			// The second source, queried only when no settings entry validated.
			ids = SettingsCache.GetHeaderValues(a.GetTargetType().Assembly.GetName().Name);
			if (ids != null)
			{
				foreach (string id in ids)
				{
					if (id != null)
					{
						if (this.activation.GetEnabled() || id != this.activation.GetAlias())
						{
							if (this.ValidateCandidate(a, id) == ZaltaVex.Licensing.v5.ValidationResult.Valid)
							{
								validatedId = id;
								break;
							}
						}
					}
				}
			}
		}

		return validatedId;
	}

	public bool TryAcceptKey(LicenseSession a, string b) 
	{ 
		if (this.ValidateCandidate(a, b) == ZaltaVex.Licensing.v5.ValidationResult.Valid) 
		{ 
			// Sets the alias but leaves the enabled flag as it was.
			activation.SetAlias(b); 
			return true; 
		} 
		else 
			return false; 
	}
	public bool IsKeyValid(LicenseSession a, string b) { return this.ValidateCandidate(a, b) == ZaltaVex.Licensing.v5.ValidationResult.Valid; }

	protected override bool ReadSpecificContent(System.Xml.XmlReader a) 
	{
		activation.Reset();
		this.key = a.GetAttribute(StringLookup.GetString(1159728668));
		// The flag is true only for an exact match with the expected value, so a missing attribute
		// reads as false.
		this.isEnabled = a.GetAttribute(StringLookup.GetString(1159728663)) == StringLookup.GetString(1159758045);

		if (a.IsEmptyElement) { a.Read(); return true; }

		a.Read();
		// Reads child elements until the first end tag, which is consumed and ends the loop;
		// unknown children are skipped and a failed activation read aborts with false.
		while (!a.EOF)
		{
			if (a.IsStartElement())
			{
				if (a.Name == StringLookup.GetString(1159761880)) { if (!this.activation.ReadXml(a)) return false; }
				else a.Skip();
			}
			else {
				a.Read();
				break;
			}
		}
		return true;
	}

	protected override bool WriteSpecificContent(System.Xml.XmlWriter a, SaveOptions b) 
	{
		// Attributes are written only for non-default values, matching the defaults
		// ReadSpecificContent assumes when they are absent.
		if (this.key != null) a.WriteAttributeString(StringLookup.GetString(1159728668), this.key);
		if (this.isEnabled) a.WriteAttributeString(StringLookup.GetString(1159728663), StringLookup.GetString(1159758045));

		this.activation.WriteXml(a, b);

		return true;
	}
}
