using System;
using System.Reflection;
using System.Threading;

// Stand-in: the machine fingerprint (the hardware values a key is bound to, their binding rules
// and the comparison of two fingerprints) is not in the code base; this refuses every
// key/caller/trial. No fingerprint is made (NotSupportedException) and no two fingerprints are
// ever within a tolerance. The plain facts (product name, threading model, virtual machine) are
// real.
internal sealed class ApplicationInfo
{
    private readonly ElementCollection rules;

    public ApplicationInfo(ElementCollection Rules)
    {
        rules = Rules;
    }

    public static ApplicationInfo GetCurrent()
    {
        return new ApplicationInfo(null);
    }

    /// <summary>
    /// The binding rules are part of the fingerprint; none are known, so the set is empty.
    /// </summary>
    public ElementCollection CreateRules()
    {
        return new ElementCollection();
    }

    public static bool IsDefaultRules(ElementCollection Rules)
    {
        return false;
    }

    public string GetFingerprint(bool OldBuild, object Options) => throw new NotSupportedException();

    public string GetMachineId(bool OldBuild, object Options) => throw new NotSupportedException();

    public string GetValuesText() => throw new NotSupportedException();

    public string GetDescription() => throw new NotSupportedException();

    public static bool IsLaptopFingerprint(string Fingerprint) => throw new NotSupportedException();

    public static bool IsLaptop() => throw new NotSupportedException();

    /// <summary>
    /// Never within any tolerance.
    /// </summary>
    public static int CountDifferences(string Fingerprint, ApplicationInfo Machine, bool OldBuild)
    {
        return int.MaxValue;
    }

    /// <summary>
    /// Never within any tolerance.
    /// </summary>
    public static int GetCodeRank(string Fingerprint, string CurrentFingerprint, bool OldBuild)
    {
        return int.MaxValue;
    }

    public static bool IsVirtualMachine()
    {
        return SystemInfo.IsVirtualMachine();
    }

    public static string GetProductName()
    {
        return (Assembly.GetEntryAssembly() ?? typeof(ApplicationInfo).Assembly).GetName().Name;
    }

    public static ApartmentState GetThreadingModel()
    {
        return Thread.CurrentThread.GetApartmentState();
    }
}
