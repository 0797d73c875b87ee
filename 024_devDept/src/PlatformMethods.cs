/*
 * Platform and edition checks. IsWindows returns an operating system test cached at type load.
 * Several helpers call aibv on the EventLogger host with a stream and a key string, casting the
 * result to a table, flag or MethodInfo. RequireLicense throws NotAvailableException when
 * IsEditionAllowed rejects the requested edition, logging first if the host says to. The two
 * nested classes are MethodInfo predicates, one on parameter count and one on
 * AmbientValueAttribute.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using devDept;
using devDept.Diagnostic;
using devDept.Eyeshot;
using LicenseManager = devDept.LicenseManager;


internal static class PlatformMethods
{
    /// <summary>
    /// Matches methods whose parameter count equals ExpectedParameterCount, which must be set
    /// before use.
    /// </summary>
    internal sealed class ParameterCountFilter
    {
        public int ExpectedParameterCount;

        internal bool HasExpectedParameters(MethodInfo method)
        {
            return method.GetParameters().Length == ExpectedParameterCount;
        }
    }

    /// <summary>
    /// HasAmbientValueAttribute looks only at attributes declared directly on the method, since
    /// inherit is passed as false.
    /// </summary>
    [Serializable]
    internal sealed class AmbientAttributeFilter
    {
        public static Func<MethodInfo, bool> Predicate;

        public static readonly AmbientAttributeFilter Instance = new AmbientAttributeFilter();

        internal bool HasAmbientValueAttribute(MethodInfo method)
        {
            return method.GetCustomAttributes(typeof(AmbientValueAttribute), false).Length != 0;
        }
    }

    internal static object CachedHost;

    private static MethodInfo cachedMethod;

    internal static MethodInfo LookupMethod;

    internal static MethodInfo FlagMethod;

    private static MethodInfo validateMethod;

    private static MethodInfo editionMethod;

    /// <summary>
    /// Evaluated once when the type initializes; the operating system does not change during a run.
    /// </summary>
    private static readonly bool isWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

    private static bool? cachedFlag = default;

    private static bool? cachedEnabled = default;

    internal static bool IsWindows()
    {
        return isWindows;
    }

    private static MethodInfo ResolveMethod(int token)
    {
        object[] args = new object[1] { token };
        return (MethodInfo)EventLogger.dje_zEXQB9YZ8RLWFTZRQKG38UE6ZDWGBHHPWNJEN3JA7KGJ9BCF98AP7E26RQZSA_ejd().aibv(EventLogger.yxr(), "qIa>M@UidH", args);
    }

    internal static double[] LoadDoubleTable()
    {
        return (double[])EventLogger.dje_zEXQB9YZ8RLWFTZRQKG38UE6ZDWGBHHPWNJEN3JA7KGJ9BCF98AP7E26RQZSA_ejd().aibv(EventLogger.yxr(), "MJ$I2@UidJ", null);
    }

    /// <summary>
    /// args[1] starts as false and carries the host's second result back; copying it in finally
    /// assigns result on every exit path.
    /// </summary>
    internal static bool ValidateFlag(bool flag, out bool result)
    {
        object[] args = new object[2] { flag, false };
        EventLogger host = EventLogger.dje_zEXQB9YZ8RLWFTZRQKG38UE6ZDWGBHHPWNJEN3JA7KGJ9BCF98AP7E26RQZSA_ejd();
        Stream stream = EventLogger.yxr();
        try
        {
            return (bool)host.aibv(stream, "FD#,q@UidK", args);
        }
        finally
        {
            result = (bool)args[1];
        }
    }

    internal static bool[] LoadBoolTable()
    {
        return (bool[])EventLogger.dje_zEXQB9YZ8RLWFTZRQKG38UE6ZDWGBHHPWNJEN3JA7KGJ9BCF98AP7E26RQZSA_ejd().aibv(EventLogger.yxr(), "r+BPO@UidM", null);
    }

    internal static bool IsEnabled()
    {
        return (bool)EventLogger.dje_zEXQB9YZ8RLWFTZRQKG38UE6ZDWGBHHPWNJEN3JA7KGJ9BCF98AP7E26RQZSA_ejd().aibv(EventLogger.yxr(), ";J0NO@Uie1", null);
    }

    internal static bool HasNamedFeature(string name)
    {
        object[] args = new object[1] { name };
        return (bool)EventLogger.dje_zEXQB9YZ8RLWFTZRQKG38UE6ZDWGBHHPWNJEN3JA7KGJ9BCF98AP7E26RQZSA_ejd().aibv(EventLogger.yxr(), "nRlBD@UidY", args);
    }

    /// <summary>
    /// Returns silently when allowed. Otherwise the exception is created before logging so its
    /// Message can be logged with the caller's type name and the current edition.
    /// </summary>
    internal static void RequireLicense(byte edition, object caller)
    {
        if (IsEditionAllowed(edition))
        {
            return;
        }
        NotAvailableException ex = new NotAvailableException();
        if ((bool)EventLogger.dje_zEXQB9YZ8RLWFTZRQKG38UE6ZDWGBHHPWNJEN3JA7KGJ9BCF98AP7E26RQZSA_ejd().aibv(EventLogger.yxr(), "P@nE;@Uie)", null))
        {
            Logger.Instance.Error(string.Format(StringTable.GetString(873627266), ex.Message, caller.GetType().Name, LicenseManager.ProductEdition), null, Array.Empty<object>());
        }
        throw ex;
    }

    /// <summary>
    /// Checked in order: edition value 2 with a non-empty Logger stack allows anything, and a
    /// required value of 0 always passes. A product edition of 0 or 1 also passes. Otherwise the
    /// product must be at least the required value, so product 3 against required 4 is refused.
    /// </summary>
    private static bool IsEditionAllowed(byte edition)
    {
        if (LicenseManager.ProductEdition == (licenseType)2 && !Logger.Instance.stack.IsEmpty)
        {
            return true;
        }
        licenseType requiredEdition = (licenseType)edition;
        if (requiredEdition != 0 && (int)LicenseManager.ProductEdition > 1 && (int)LicenseManager.ProductEdition < (int)requiredEdition)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Checks against required edition value 3; AllowsEnterpriseFeatures below uses 4.
    /// </summary>
    internal static bool AllowsProFeatures()
    {
        return IsEditionAllowed(3);
    }

    internal static bool AllowsEnterpriseFeatures()
    {
        return IsEditionAllowed(4);
    }
}
