/*
 * Models a license-activation entry whose settings are read from and written to XML attributes and
 * changed through tracked setters. Each setter calls vsb first and calls vrc with a property key
 * only when the new value differs from the stored one. Validate consults InvokeHandler and the
 * validator's UI flag to decide whether to run a license UI, then maps its outcome to a result,
 * and otherwise falls back to IsValidFor and base validation. GetStatus layers the activation mode
 * over the base status, while IsValidFor and CheckCondition decide validity and whether activation
 * is called for.
 */
using System.Diagnostics;
using System.Xml;
using ZaltaVex.Licensing.v5;

internal sealed class LicenseEntry : AttributedNode, ILicense
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string licenseKey;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string productName;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string companyName;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string edition;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string website;

	/// <summary>
	/// Must be zero or more, which SetTrialDays enforces; zero is not written to XML.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int trialDays;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool offline;

	/// <summary>
	/// Always is both the field default and the value ReadXml assumes when the attribute is absent,
	/// so WriteXml omits it.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ActivationMode activationMode = ActivationMode.Always;

	/// <summary>
	/// This flag and the next two default to true, and XML stores them only when they are false.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool active = true;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool enabled = true;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool shared = true;

	public LicenseEntry()
	{
	}

	public string GetEdition()
	{
		return this.edition;
	}

	public void SetEdition(string value)
	{
		this.vsb();
		if (this.edition != value)
		{
			// The new value goes to ClipboardHelper.dzp before it is stored; every string setter
			// except SetLicenseKey makes the same call.
			ClipboardHelper.dzp(value, true);
			this.edition = value;
			// Because vrc sits inside the comparison, assigning an equal value skips it.
			this.vrc(StringResolver.Lookup(966180394));
		}
	}

	public int GetTrialDays()
	{
		return this.trialDays;
	}

	public void SetTrialDays(int value)
	{
		this.vsb();
		// Negative day counts are rejected before any comparison; zero is allowed.
		CallerGuard.RequireGreaterOrEqual(value, 0, StringResolver.Lookup(966137689));
		if (this.trialDays != value)
		{
			this.trialDays = value;
			this.vrc(StringResolver.Lookup(966137689));
		}
	}

	public override string GetTitle()
	{
		return Translator.Translate(StringResolver.Lookup(966180415), new object[0]);
	}

	public bool GetEnabled()
	{
		return this.enabled;
	}

	public void SetEnabled(bool value)
	{
		this.vsb();
		if (this.enabled != value)
		{
			this.enabled = value;
			this.vrc(StringResolver.Lookup(966180381));
		}
	}

	public bool GetOffline()
	{
		return this.offline;
	}

	public void SetOffline(bool value)
	{
		this.vsb();
		if (this.offline != value)
		{
			this.offline = value;
			this.vrc(StringResolver.Lookup(966137645));
		}
	}

	public string GetCompanyName()
	{
		return this.companyName;
	}

	public void SetCompanyName(string value)
	{
		this.vsb();
		if (this.companyName != value)
		{
			ClipboardHelper.dzp(value, true);
			this.companyName = value;
			this.vrc(StringResolver.Lookup(966179326));
		}
	}

	public override bool IsEnabledByDefault()
	{
		return true;
	}

	public string GetWebsite()
	{
		return this.website;
	}

	public void SetWebsite(string value)
	{
		this.vsb();
		if (this.website != value)
		{
			ClipboardHelper.dzp(value, true);
			this.website = value;
			this.vrc(StringResolver.Lookup(966137718));
		}
	}

	public override string GetXmlElementName()
	{
		return StringResolver.Lookup(966152413);
	}

	public string GetProductName()
	{
		return this.productName;
	}

	public void SetProductName(string value)
	{
		this.vsb();
		if (this.productName != value)
		{
			ClipboardHelper.dzp(value, true);
			this.productName = value;
			this.vrc(StringResolver.Lookup(966151104));
		}
	}

	public ActivationMode GetActivationMode()
	{
		return this.activationMode;
	}

	public void SetActivationMode(ActivationMode value)
	{
		this.vsb();
		if (this.activationMode != value)
		{
			this.activationMode = value;
			this.vrc(StringResolver.Lookup(966137815));
		}
	}

	public bool GetActive()
	{
		return this.active;
	}

	public void SetActive(bool value)
	{
		this.vsb();
		if (this.active != value)
		{
			this.active = value;
			this.vrc(StringResolver.Lookup(966175850));
		}
	}

	public string GetLicenseKey()
	{
		return this.licenseKey;
	}

	public void SetLicenseKey(string value)
	{
		this.vsb();
		if (this.licenseKey != value)
		{
			this.licenseKey = value;
			this.vrc(StringResolver.Lookup(966179265));
		}
	}

	public bool GetShared()
	{
		return this.shared;
	}

	public void SetShared(bool value)
	{
		this.vsb();
		if (this.shared != value)
		{
			this.shared = value;
			this.vrc(StringResolver.Lookup(966179293));
		}
	}

	public override ValidationResult Validate(LicenseValidator2 validator)
	{
		try
		{
			// The UI path runs only when InvokeHandler returns true and the validator allows
			// license UI; otherwise control falls through to the IsValidFor check.
			if (this.InvokeHandler(validator) && validator.ShouldShowLicenseUi())
			{
				// Retry returns at once without touching the suppressed flag; Success sets the
				// flag and defers to base validation; Failure and Closed set it and report an
				// error. Any other code falls through to IsValidFor.
				switch (this.ResolveTarget(validator, StringResolver.Lookup(966142188)))
				{
					case ResultCode.Retry:
						{
							return ValidationResult.Retry;
						}
					case ResultCode.Success:
						{
							validator.SetSuppressed(true);
							return base.Validate(validator);
						}
					case ResultCode.Failure:
					case ResultCode.Closed:
						{
							validator.SetSuppressed(true);
							return validator.ReportError(StringResolver.Lookup(966179259), this, new object[0]);
						}
				}
			}
			if (!this.IsValidFor(validator))
			{
				// The reported result is not used; Invalid is returned instead.
				validator.ReportError(StringResolver.Lookup(966179205), this, new object[0]);
				return ValidationResult.Invalid;
			}
			return base.Validate(validator);
		}
		finally
		{
			// Runs on every exit, including early returns and exceptions, but only when IsEnabled
			// is true; it passes true under the same key and scope that CheckCondition reads
			// through vsg for FirstUse mode.
			if (this.IsEnabled())
			{
				this.vsh(StringResolver.Lookup(966142454), true, LicenseScope.SharedOrUser);
			}
		}
	}

	public override ValidationStatus GetStatus(LicenseValidator2 validator)
	{
		// None returns the base status unchanged, and Always reports NotActivated without
		// consulting the base.
		if (this.activationMode == ActivationMode.None)
		{
			return base.GetStatus(validator);
		}
		if (this.activationMode == ActivationMode.Always)
		{
			return ValidationStatus.NotActivated;
		}
		// For the other modes, WhenUnlicensed turns any non-Licensed status into NotActivated,
		// WhenLicensed turns Licensed into NotActivated, and every other case, FirstUse included,
		// keeps the base status. Example: WhenLicensed with a base status of Expired returns
		// Expired.
		ValidationStatus result = base.GetStatus(validator);
		if (result != ValidationStatus.Licensed)
		{
			if (this.activationMode == ActivationMode.WhenUnlicensed)
			{
				return ValidationStatus.NotActivated;
			}
			return result;
		}
		if (this.activationMode == ActivationMode.WhenLicensed)
		{
			return ValidationStatus.NotActivated;
		}
		return result;
	}

	public bool IsValidFor(LicenseValidator2 validator)
	{
		// Reads the base status rather than GetStatus, so the activation-mode overlay does not
		// affect it; only Expired and NotActivated count as invalid.
		ValidationStatus status = base.GetStatus(validator);
		if (status == ValidationStatus.Expired || status == ValidationStatus.NotActivated)
		{
			return false;
		}
		return true;
	}

	protected override bool CheckCondition(LicenseValidator2 validator)
	{
		// Returns true when the mode calls for activation; None never does.
		if (this.activationMode == ActivationMode.None)
		{
			return false;
		}
		// An enabled entry whose validator has already warned sets the validator's suppressed flag
		// and returns false before any other mode check.
		if (this.enabled && validator.HasWarned())
		{
			validator.SetSuppressed(true);
			return false;
		}
		// Always asks for activation when the entry is inactive or IsEnabled returns false.
		if (this.activationMode == ActivationMode.Always)
		{
			if (!this.active)
			{
				return true;
			}
			return !this.IsEnabled();
		}
		// FirstUse returns true until the flag written in Validate's finally block is set; vsg is
		// given false as the default.
		if (this.activationMode == ActivationMode.FirstUse && !(bool)this.vsg(StringResolver.Lookup(966142454), false, LicenseScope.SharedOrUser))
		{
			return true;
		}
		// In the remaining cases a valid entry returns true only for WhenLicensed, and an invalid
		// one returns true for WhenUnlicensed or FirstUse.
		if (this.IsValidFor(validator))
		{
			return this.activationMode == ActivationMode.WhenLicensed;
		}
		return this.activationMode == ActivationMode.WhenUnlicensed || this.activationMode == ActivationMode.FirstUse;
	}

	protected override bool ReadXml(XmlReader reader)
	{
		// A missing string attribute leaves its field null, and WriteXml skips null fields.
		this.licenseKey = reader.GetAttribute(StringResolver.Lookup(966179178));
		this.productName = reader.GetAttribute(StringResolver.Lookup(966149120));
		this.companyName = reader.GetAttribute(StringResolver.Lookup(966179174));
		this.edition = reader.GetAttribute(StringResolver.Lookup(966179145));
		this.website = reader.GetAttribute(StringResolver.Lookup(966141406));
		string attribute = reader.GetAttribute(StringResolver.Lookup(966142614));
		if (attribute != null)
		{
			// The mode is kept as the enum's integer value, matching the number WriteXml writes.
			this.activationMode = (ActivationMode)CompatibilityHelper.ParseDigits(attribute);
		}
		else
		{
			this.activationMode = ActivationMode.Always;
		}
		// The true-by-default flags become false only when the attribute equals one particular
		// string, and offline becomes true only when it equals another, so missing attributes
		// yield the defaults.
		this.active = reader.GetAttribute(StringResolver.Lookup(966175766)) != StringResolver.Lookup(966142677);
		this.offline = reader.GetAttribute(StringResolver.Lookup(966142587)) == StringResolver.Lookup(966142221);
		this.enabled = reader.GetAttribute(StringResolver.Lookup(966179166)) != StringResolver.Lookup(966142677);
		this.shared = reader.GetAttribute(StringResolver.Lookup(966179135)) != StringResolver.Lookup(966142677);
		attribute = reader.GetAttribute(StringResolver.Lookup(966141386));
		if (attribute != null)
		{
			this.trialDays = CompatibilityHelper.ParseDigits(attribute);
		}
		else
		{
			this.trialDays = 0;
		}
		// Base reading runs after this entry's own attributes, and a false result from it returns
		// before vrz is called.
		if (!base.ReadXml(reader))
		{
			return false;
		}
		return this.vrz(reader);
	}

	protected override bool WriteXml(XmlWriter writer, SerializationContext context)
	{
		// Each attribute is written only when it differs from what ReadXml assumes on absence, so
		// an entry with all defaults writes none of its own.
		if (this.licenseKey != null)
		{
			writer.WriteAttributeString(StringResolver.Lookup(966179178), this.licenseKey);
		}
		if (this.activationMode != ActivationMode.Always)
		{
			writer.WriteAttributeString(StringResolver.Lookup(966142614), ((int)this.activationMode).ToString());
		}
		if (this.offline)
		{
			writer.WriteAttributeString(StringResolver.Lookup(966142587), StringResolver.Lookup(966142221));
		}
		if (!this.active)
		{
			writer.WriteAttributeString(StringResolver.Lookup(966175766), StringResolver.Lookup(966142677));
		}
		if (this.productName != null)
		{
			writer.WriteAttributeString(StringResolver.Lookup(966149120), this.productName);
		}
		if (this.companyName != null)
		{
			writer.WriteAttributeString(StringResolver.Lookup(966179174), this.companyName);
		}
		if (this.edition != null)
		{
			writer.WriteAttributeString(StringResolver.Lookup(966179145), this.edition);
		}
		if (this.website != null)
		{
			writer.WriteAttributeString(StringResolver.Lookup(966141406), this.website);
		}
		if (!this.shared)
		{
			writer.WriteAttributeString(StringResolver.Lookup(966179135), StringResolver.Lookup(966142677));
		}
		if (this.trialDays != 0)
		{
			writer.WriteAttributeString(StringResolver.Lookup(966141386), this.trialDays.ToString());
		}
		if (!this.enabled)
		{
			writer.WriteAttributeString(StringResolver.Lookup(966179166), StringResolver.Lookup(966142677));
		}
		return base.WriteXml(writer, context);
	}

	protected override ThemedUserControl CreateAction(string name, LicenseValidator2 validator)
	{
		// Custom actions are built here only when Attributes has no entry under the name; a null
		// name or the key that Validate passes to ResolveTarget opens the wizard.
		if (this.Attributes()[name] == null)
		{
			if (name == StringResolver.Lookup(966141204))
			{
				// The picker page is told whether the entry is currently invalid.
				return new EntryPickerPage(!this.IsValidFor(validator), this.vrl().wma(typeof(FlagHolder), true));
			}
			if (name == null || name == StringResolver.Lookup(966142188))
			{
				return new WizardForm(this);
			}
		}
		return base.CreateAction(name, validator);
	}

	public sealed class EmptyMarker
	{
		public EmptyMarker()
		{
		}
	}
}
