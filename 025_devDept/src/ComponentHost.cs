using System;
using System.ComponentModel;

/// <summary>
/// The licence exception a validation run throws when it ends without a licence. It keeps a
/// read-only copy of the licences the session had registered (see LicenseSession.RegisterWith).
/// </summary>
internal sealed class ComponentHost : LicenseException
{
    readonly ActivationLicenseCollection licenses = new ActivationLicenseCollection();

    internal ComponentHost(LicenseSession session)
        : base(session.GetTargetType(), session.GetTargetInstance(), session.lastMessage)
    {
        session.RegisterWith(this);
    }

    public ActivationLicenseCollection GetLicenses()
    {
        return licenses;
    }
}
