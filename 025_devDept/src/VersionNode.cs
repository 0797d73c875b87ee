/*
 * Licensed XML element whose product code and default name come from looked-up strings and whose
 * checks depend on IsLicensed. Validate defers to the base class when the session is not licensed
 * and otherwise reports a low-severity error. GetValidationOutcome returns Valid when licensed and
 * defers to the base class otherwise.
 */
using System;
using System.Runtime.CompilerServices;
using ZaltaVex.Licensing.v5;

[Serializable]
internal sealed class VersionNode : LicensedXmlElement
{
  public VersionNode()
  {
  }

  [SpecialName]
  public override string GetProductCode()
  {
    return Formatter.FormatMessage(StringLookup.GetString(1159776414), Array.Empty<object>());
  }

  [SpecialName]
  public override string GetDefaultName()
  {
    return StringLookup.GetString(1159789681);
  }

  public override ValidationResult Validate(LicenseSession session)
  {
    if (!this.IsLicensed(session))
    {
      return base.Validate(session);
    }
    return session.ReportError(StringLookup.GetString(1159776446), this, null, ErrorSeverity.Low, Array.Empty<object>());
  }

  public override ValidationStatus GetValidationOutcome(LicenseSession session)
  {
    if (this.IsLicensed(session))
    {
      return ValidationStatus.Valid;
    }
    return base.GetValidationOutcome(session);
  }
}
