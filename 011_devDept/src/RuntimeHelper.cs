using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using devDept;
using devDept.Diagnostic;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Serialization;
using LicenseManager = devDept.LicenseManager;
internal static class RuntimeHelper
{
    internal static object CachedObject;
    internal static MethodInfo CachedMethodOne;
    internal static MethodInfo CachedMethodTwo;
    private static MethodInfo cachedMethodThree;
    internal static MethodInfo CachedMethodFour;

    private readonly static bool isWindows = OperatingSystem.IsWindows();

    private readonly static bool isBrowser = OperatingSystem.IsBrowser();

    private static bool? cachedCheck;

    internal static bool? CachedCheckResult;

    internal static bool IsWindows()
    {
        return RuntimeHelper.isWindows;
    }

    internal static bool IsBrowser()
    {
        return RuntimeHelper.isBrowser;
    }

    private static MethodInfo GetMethod(int index)
    {
        return (MethodInfo)ResourceHelper.dje_zCA775533HXNMQ3KT5Y8548LERCGH7RD8HK7BR8W2BDB3FCT2GEF38XYKN28A_ejd().anju(ResourceHelper.GetResourceStream(), "F2Gc/a2Z)P", new object[]
        {
            index
        });
    }

    internal static double[] GetDoubleArray()
    {
        return (double[])ResourceHelper.dje_zCA775533HXNMQ3KT5Y8548LERCGH7RD8HK7BR8W2BDB3FCT2GEF38XYKN28A_ejd().anju(ResourceHelper.GetResourceStream(), "ikiOIa2Z)K", null);
    }

    internal static bool ValidateWithOutput(bool value, out bool output)
    {
        object[] arguments = new object[]
        {
            value,
            null
        };
        CacheSlots cacheSlots = ResourceHelper.dje_zCA775533HXNMQ3KT5Y8548LERCGH7RD8HK7BR8W2BDB3FCT2GEF38XYKN28A_ejd();
        Stream stream = ResourceHelper.GetResourceStream();
        bool result;
        try
        {
            result = (bool)cacheSlots.anju(stream, "%`6&ta2Z)M", arguments);
        }
        finally
        {
            // Reading the out value in finally means output is assigned even if the call throws,
            // as the language requires for an out parameter before the method exits.
            output = (bool)arguments[1];
        }
        return result;
    }

    internal static bool[] GetBoolArray()
    {
        return (bool[])ResourceHelper.dje_zCA775533HXNMQ3KT5Y8548LERCGH7RD8HK7BR8W2BDB3FCT2GEF38XYKN28A_ejd().anju(ResourceHelper.GetResourceStream(), "YJS,ka2Z)X", null);
    }

    internal static bool GetBool()
    {
        return (bool)ResourceHelper.dje_zCA775533HXNMQ3KT5Y8548LERCGH7RD8HK7BR8W2BDB3FCT2GEF38XYKN28A_ejd().anju(ResourceHelper.GetResourceStream(), "o>8>Za2Z*q", null);
    }

    /// <summary>
    /// Throws NotAvailableException when the edition check fails; whether it is also logged depends
    /// on a separate flag.
    /// </summary>
    internal static void RequireLicense(byte edition, object product)
    {
        bool notLicensed = !RuntimeHelper.IsLicensed(edition);
        if (notLicensed)
        {
            NotAvailableException ex = new NotAvailableException();
            bool logError = (bool)ResourceHelper.dje_zCA775533HXNMQ3KT5Y8548LERCGH7RD8HK7BR8W2BDB3FCT2GEF38XYKN28A_ejd().anju(ResourceHelper.GetResourceStream(), "Bu7^%a2Z*h", null);
            if (logError)
            {
                Logger.Instance.Error(string.Format("{0}\nProduct: '{1}' - Product Edition: '{2}'", new object[]
                {
                    ex.Message,
                    product.GetType().Name,
                    LicenseManager.ProductEdition
                }), null, new object[0]);
            }
            throw ex;
        }
    }

    private static bool IsLicensed(byte edition)
    {
        // A Pro edition with a non-empty logger stack always counts as licensed, whatever edition
        // is required.
        bool proWithStack = LicenseManager.ProductEdition == licenseType.Pro && !Logger.Instance.stack.IsEmpty;
        bool result;
        if (proWithStack)
        {
            result = true;
        }
        else
        {
            licenseType required = (licenseType)edition;
            // A required value of 0, or a current edition of 0 or 1, always passes. Otherwise the
            // current edition must be at least the required one. Example: a requirement of 4 fails
            // for edition 3.
            bool insufficient = (byte)required != 0 && (byte)LicenseManager.ProductEdition > 1 && (byte)LicenseManager.ProductEdition < (byte)required;
            if (insufficient)
            {
                result = false;
            }
            else
            {
                result = true;
            }
        }
        return result;
    }

    internal static bool HasStandardLicense()
    {
        return RuntimeHelper.IsLicensed(3);
    }

    internal static bool HasAdvancedLicense()
    {
        return RuntimeHelper.IsLicensed(4);
    }

    internal sealed class ParameterCountFilter
    {
        public int ParameterCount;

        internal bool MatchesParameterCount(MethodInfo method)
        {
            return method.GetParameters().Length == this.ParameterCount;
        }
    }

    [Serializable]
    internal sealed class AmbientValueFilter
    {
        public readonly static AmbientValueFilter Instance = new AmbientValueFilter();

        public static Func<MethodInfo, bool> Predicate;

        internal bool HasAmbientValue(MethodInfo method)
        {
            return method.GetCustomAttributes(typeof(AmbientValueAttribute), false).Length != 0;
        }
    }
}
