using System;
using System.ComponentModel;
using devDept.Eyeshot;

namespace devDept
{
    /// <summary>
    /// Product licence entry point. Unlock keeps the serial number and hands it, with the licensed
    /// type, to the licence runtime (LicenseManager.Runtime.cs); the edition is read back from the
    /// licence checker. Until both are in the build, no licence is granted and ProductEdition
    /// stays None.
    /// </summary>
    public static partial class LicenseManager
    {
        /// <summary>
        /// The serial number of the last Unlock that gave one; null before. Workspace validates
        /// nothing while it is empty.
        /// </summary>
        public static string SerialNumber { get; private set; }

        /// <summary>
        /// The edition the licence checker grants; None while no licence has been validated.
        /// </summary>
        public static licenseType ProductEdition
        {
            get
            {
                licenseType edition = licenseType.None;
                ReadEdition(ref edition);
                return edition;
            }
        }

        /// <summary>
        /// Whole days until the validated licence expires; 0 while there is none.
        /// </summary>
        public static int DaysRemaining
        {
            get
            {
                int days = 0;
                ReadDaysRemaining(ref days);
                return days;
            }
        }

        /// <summary>
        /// Whether the code runs in a designer or at run time, as the framework reports it.
        /// </summary>
        public static LicenseUsageMode UsageMode => System.ComponentModel.LicenseManager.UsageMode;

        /// <summary>
        /// Whether the validated licence runs in offline mode; false while there is none.
        /// </summary>
        public static bool IsOffline
        {
            get
            {
                bool offline = false;
                ReadOffline(ref offline);
                return offline;
            }
        }

        /// <summary>
        /// Unlocks type with serialNumber. A null serial number keeps the one given before, so
        /// the library's own Unlock(null) does not drop the application's key.
        /// </summary>
        public static void Unlock(Type type, string serialNumber)
        {
            if (serialNumber != null)
                SerialNumber = serialNumber;

            RequestLicense(type, SerialNumber);
        }

        /// <summary>
        /// Unlocks the types of this library with serialNumber.
        /// </summary>
        public static void Unlock(string serialNumber)
        {
            Unlock(typeof(LicenseManager), serialNumber);
        }

        static partial void RequestLicense(Type type, string serialNumber);

        static partial void ReadEdition(ref licenseType edition);

        static partial void ReadDaysRemaining(ref int days);

        static partial void ReadOffline(ref bool offline);
    }
}
