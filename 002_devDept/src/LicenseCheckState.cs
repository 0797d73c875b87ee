/*
 * A serializable validation state that defers to the base Validate and CheckStatus only when
 * IsSupported accepts the validator. Otherwise Validate reports a low-severity error and
 * CheckStatus returns Unavailable.
 */
using System;
using ZaltaVex.Licensing.v5;

[Serializable]
internal sealed class LicenseCheckState : ValidationStateBase
{
	public LicenseCheckState()
	{
	}

	public override string DisplayName
	{
		// DisplayName goes through the formatter with no arguments, while Description is returned
		// unformatted.
		get { return ResourceFormatter.Format(StringTable.Get(-908946427), Array.Empty<object>()); }
	}

	public override string Description
	{
		get { return StringTable.Get(-908946336); }
	}

	public override ValidationResult Validate(LicenseValidator validator)
	{
		if (IsSupported(validator))
		{
			return base.Validate(validator);
		}
		return validator.ReportError(StringTable.Get(-908946351), this, null, ErrorSeverity.Low, Array.Empty<object>());
	}

	public override ValidationStatus CheckStatus(LicenseValidator validator)
	{
		if (!IsSupported(validator))
		{
			return ValidationStatus.Unavailable;
		}
		return base.CheckStatus(validator);
	}
}
