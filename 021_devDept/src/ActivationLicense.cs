/*
 * Makes the base license component's validation and status depend on IsAuthorizedHost. On an
 * unauthorized host, Validate reports a low-severity error and GetStatus returns Invalid; on an
 * authorized host both defer to LicenseCheckedComponent.
 */
using System;

#region [Class ActivationLicense]

[Serializable]
internal sealed class ActivationLicense : LicenseCheckedComponent
{
    public ActivationLicense()
    {
    }

    #region Methods

    public override string Title
    {
        get
        {
            return Translator.Translate(StringResolver.Lookup(966144721), new object[0]);
        }
    }

    public override string Identifier
    {
        get
        {
            return StringResolver.Lookup(966144692);
        }
    }

    public override ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseValidator2 info)
    {
        // The host check comes first, so base.Validate never runs for an unauthorized host; the
        // error result from ReportError is returned in its place.
        if (IsAuthorizedHost(info))
            return base.Validate(info);
        else
            return info.ReportError(StringResolver.Lookup(966144645), this, null, ZaltaVex.Licensing.v5.ErrorSeverity.Low, new object[0]);
    }

    public override ValidationStatus GetStatus(LicenseValidator2 info)
    {
        if (!IsAuthorizedHost(info))
            return ValidationStatus.Invalid;
        return base.GetStatus(info);
    }

    #endregion
}
#endregion
