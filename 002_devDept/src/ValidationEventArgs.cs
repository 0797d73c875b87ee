/*
 * Event data that carries a view control, plus the license validator and license component taken
 * from it. The one-argument constructor fills both from the control's context and host, and leaves
 * them null when the control is null. The parameterless constructor leaves all three null for the
 * setters to fill.
 */
using System;
using System.Diagnostics;

internal sealed class ValidationEventArgs : EventArgs
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private LicenseValidator licenseContext;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private LicenseComponent licenseInfo;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ViewControl product;

  public ValidationEventArgs(ViewControl control)
  {
    this.product = control;
    if (control == null)
      return;
    this.licenseContext = control.GetContext().zhq();
    this.licenseInfo = control.GetHost();
  }

  public ValidationEventArgs()
  {
  }

  public LicenseValidator GetLicenseContext() => this.licenseContext;

  public void SetLicenseContext(LicenseValidator value) => this.licenseContext = value;

  public LicenseComponent GetLicenseInfo() => this.licenseInfo;

  public void SetLicenseInfo(LicenseComponent value) => this.licenseInfo = value;

  public ViewControl GetProduct() => this.product;

  public void SetProduct(ViewControl value) => this.product = value;
}
