using System;
using devDept.Eyeshot;

namespace devDept
{
    /// <summary>
    /// Joins LicenseManager to the licence runtime (LicenseCache, ActivationLicense) and to
    /// LicenseChecker. The build leaves this file out until those compile.
    /// </summary>
    public static partial class LicenseManager
    {
        static readonly LicenseChecker checker = new LicenseChecker();

        /// <summary>
        /// The runtime reads the serial number from the state's entries (ActivationLicense,
        /// ValidateLicense) and throws its licence exception when no valid licence is found.
        /// </summary>
        static partial void RequestLicense(Type type, string serialNumber)
        {
            ActivationState2 state = new ActivationState2();
            if (serialNumber != null)
                state.AddEntry(serialNumber);

            LicenseCache.RequestLicense(null, type, state);
        }

        static partial void ReadEdition(ref licenseType edition)
        {
            edition = checker.GetLicenseType();
        }

        static partial void ReadDaysRemaining(ref int days)
        {
            if (checker.expiryDate.HasValue)
                days = (checker.expiryDate.Value.Date - DateTime.Today).Days;
        }
    }
}
