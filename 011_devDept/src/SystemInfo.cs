/*
 * Collects details about the current machine: operating system, firmware, processor, memory,
 * video, network, user and disk. It returns each one as a display string or as a list of strings.
 * Values come from a Hardware.Info instance, from WMI searchers built only on Windows, and from
 * .NET environment, identity and network APIs. Each public getter stores its first result in a
 * static field and returns that field on later calls; only UserName tries again when its stored
 * value is empty. Most failures are logged through devDept.LicenseManager.Log and become empty
 * strings or empty entries rather than exceptions. Helpers at the end turn numeric language,
 * locale, country and code-page values into resource strings.
 */
#pragma warning disable
using Hardware.Info;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Principal;

/// <summary>
/// A null cache field means the value has not been read yet. An empty string stored after a failure
/// counts as a result and is not queried again, except in UserName. All members are static, so
/// every caller in the process shares the same cached values.
/// </summary>
internal static class SystemInfo
{
    /// <summary>
    /// Runs once, before the first member access. If the HardwareInfo constructor throws,
    /// hardwareInfo stays null and the searcher lines after it are skipped, so the searchers are
    /// also null on Windows. Getters then take their null branches, and QueryFirst falls into its
    /// catch.
    /// </summary>
    static SystemInfo()
    {
        // Construction of HwInfo inside a try to avoid strange PC's blocking in an IO exception
        try
        {
#pragma warning disable
            hardwareInfo = new HardwareInfo();
#pragma warning restore
            // The searchers are built only on Windows and stay null elsewhere. QueryFirst and
            // QueryAll check the platform before touching them, so those null values are never
            // dereferenced off Windows.
            if (PlatformInfo.IsWindows())
            {
                // Each query text comes from the string resources. The query itself runs only when
                // QueryFirst or QueryAll calls Get, not here.
                operatingSystemSearcher = new ManagementObjectSearcher(StringResources.GetString(923194278));
                biosSearcher = new ManagementObjectSearcher(StringResources.GetString(923194236));
                videoSearcher = new ManagementObjectSearcher(StringResources.GetString(923194195));
                diskSearcher = new ManagementObjectSearcher(StringResources.GetString(923194159));
            }
        }
        catch (Exception ex)
        {
            // Logging absorbs the exception, so type initialization still completes. Without this
            // catch, any later call into the class would fail with a type initializer error.
            devDept.LicenseManager.Log(StringResources.GetString(923194117), TraceLevel.Error, ex);
        }
    }

    /// <summary>
    /// Each searcher is created once and reused by every QueryFirst call that reads one of its
    /// properties. OsLanguage, OsLocale, OsLanguageDisplay and OsCodePageDisplay all read from
    /// operatingSystemSearcher, and both BIOS-related getters read from biosSearcher.
    /// </summary>
    private static readonly ManagementObjectSearcher operatingSystemSearcher;
    private static readonly ManagementObjectSearcher biosSearcher;
    private static readonly ManagementObjectSearcher videoSearcher;
    private static readonly ManagementObjectSearcher diskSearcher;

    /// <summary>
    /// Shared Hardware.Info source whose lists the Refresh helpers fill on demand. It is null when
    /// construction failed, so every reader goes through a null-conditional or null check before
    /// using it.
    /// </summary>
    private static readonly IHardwareInfo hardwareInfo;

    /// <summary>
    /// Cached results, one per getter. Null means not computed yet; an empty string records that
    /// the lookup failed or returned nothing.
    /// </summary>
    private static String osName;
    private static string osVersion;
    private static string osArchitecture;
    private static string osLanguage;
    private static string osLocale;
    private static string osLanguageDisplay;
    private static string osCodePageDisplay;
    private static string biosManufacturer;
    private static string boardManufacturer;
    private static string biosSerialNumber;
    private static string machineName;
    private static string cpuName;
    private static string cpuProcessorId;
    private static string cpuLogicalCores;
    private static string cpuMaxClock;
    private static string totalMemory;

    /// <summary>
    /// Cached per-controller lists from the video getters, each built by walking
    /// VideoControllerList in order, so entries at the same index come from the same controller.
    /// When hardwareInfo is null, each of these lists holds a single empty string instead.
    /// </summary>
    static System.Collections.Generic.List<string> videoNames, videoDescriptions, videoManufacturers, videoProcessors, videoTypes, videoDriverVersions, videoDriverDates, videoMemory, videoResolutions;
    private static string userName;
    private static string currentUserIdentity;
    /// <summary>
    /// Null until IsVirtualMachine first runs; afterwards it holds the cached detection result, so
    /// a cached false is distinguishable from not yet checked.
    /// </summary>
    private static bool? isVirtualMachine;
    /// <summary>
    /// Each array holds five strings for one non-loopback interface: type, name, description,
    /// physical address and speed, in that order.
    /// </summary>
    private static List<string[]> networkInterfaces;
    private static string diskSerialNumber;

    /// <summary>
    /// OsName and OsVersion both call this, and the refresh runs only while the name is still
    /// empty. Whichever getter runs first therefore does the query and the other reads the loaded
    /// data. An exception is logged and swallowed, leaving the existing data in place.
    /// </summary>
    private static void RefreshOperatingSystem()
    {
        try
        {
            if (hardwareInfo != null && string.IsNullOrEmpty(hardwareInfo.OperatingSystem.Name))
                hardwareInfo.RefreshOperatingSystem();
        }
        catch (Exception ex)
        {
            devDept.LicenseManager.Log(StringResources.GetString(923194077), TraceLevel.Error, ex);
        }
    }

    private static void RefreshBios()
    {
        try
        {
            // An empty BiosList is the sign that BIOS data has not been loaded. Once it holds an
            // entry, BiosManufacturer and BiosSerialNumber skip the refresh.
            if (hardwareInfo != null && hardwareInfo.BiosList.Count == 0)
                hardwareInfo.RefreshBIOSList();
        }
        catch (Exception ex)
        {
            devDept.LicenseManager.Log(StringResources.GetString(923194044), TraceLevel.Error, ex);
        }
    }

    private static void RefreshCpu()
    {
        try
        {
            // CpuName, CpuProcessorId, CpuLogicalCores and CpuMaxClock all call this. The CPU list
            // is loaded by whichever of them runs first and simply read by the rest.
            if (hardwareInfo != null && hardwareInfo.CpuList.Count == 0)
                hardwareInfo.RefreshCPUList(false, 500, false);
        }
        catch (Exception ex)
        {
            devDept.LicenseManager.Log(StringResources.GetString(923194018), TraceLevel.Error, ex);
        }
    }

    private static void RefreshMemory()
    {
        try
        {
            // A TotalPhysical of 0 stands for memory status that has not been read yet.
            if (hardwareInfo != null && hardwareInfo.MemoryStatus.TotalPhysical == 0)
                hardwareInfo.RefreshMemoryStatus();
        }
        catch (Exception ex)
        {
            devDept.LicenseManager.Log(StringResources.GetString(923193993), TraceLevel.Error, ex);
        }
    }

    private static void RefreshVideoControllers()
    {
        try
        {
            // Shared by all nine video getters. While the controller list stays empty, each
            // getter's first call triggers another refresh, so a machine reporting no controllers
            // is queried up to nine times.
            if (hardwareInfo != null && hardwareInfo.VideoControllerList.Count == 0)
                hardwareInfo.RefreshVideoControllerList();
        }
        catch (Exception ex)
        {
            devDept.LicenseManager.Log(StringResources.GetString(923193963), TraceLevel.Error, ex);
        }
    }

    private static void RefreshDrives()
    {
        try
        {
            // Only DiskSerialNumber calls this, and an empty DriveList triggers the load.
            if (hardwareInfo != null && hardwareInfo.DriveList.Count == 0)
                hardwareInfo.RefreshDriveList();
        }
        catch (Exception ex)
        {
            devDept.LicenseManager.Log(StringResources.GetString(923193926), TraceLevel.Error, ex);
        }
    }

    /// <summary>
    /// Returns the operating-system name from Hardware.Info, or an empty string when hardwareInfo
    /// is null. The result is cached even when it is empty.
    /// </summary>
    public static string OsName()
    {
        if (osName == null)
        {
            RefreshOperatingSystem();
            osName = hardwareInfo?.OperatingSystem.Name ?? string.Empty;
        }

        return osName;
    }

    public static string OsVersion()
    {
        if (osVersion == null)
        {
            RefreshOperatingSystem();
            // Reads the version string from the same refreshed operating-system data as OsName, so
            // no second query is made if OsName ran first.
            osVersion = hardwareInfo?.OperatingSystem.VersionString ?? string.Empty;
        }

        return osVersion;
    }

    /// <summary>
    /// Takes the name of the RuntimeInformation.OSArchitecture enum value, for example X64 or
    /// Arm64, without asking Hardware.Info or WMI. A failure yields an empty string and, unlike
    /// most getters here, is not logged.
    /// </summary>
    public static string OsArchitecture()
    {
        if (osArchitecture == null)
        {
            try
            {
                osArchitecture = RuntimeInformation.OSArchitecture.ToString();
            }
            catch
            {
                osArchitecture = string.Empty;
            }
        }

        return osArchitecture;
    }

    public static string OsLanguage()
    {
        // Reads one property of the first object returned by operatingSystemSearcher and maps it
        // through LanguageName. Off Windows, QueryFirst returns an empty string; that fails
        // LanguageName's integer parse and so yields the fallback resource.
        if (osLanguage == null)
            osLanguage = LanguageName(QueryFirst(operatingSystemSearcher, StringResources.GetString(923193899)));

        return osLanguage;
    }

    public static string OsLocale()
    {
        // The raw value is matched against the resolved keys in LocaleTable. An unmatched value
        // yields the shared fallback resource.
        if (osLocale == null)
            osLocale = LocaleName(QueryFirst(operatingSystemSearcher, StringResources.GetString(923193882)));

        return osLocale;
    }

    public static string OsLanguageDisplay()
    {
        if (osLanguageDisplay == null)
        {
            var code = QueryFirst(operatingSystemSearcher, StringResources.GetString(923193869));
            // The raw code and its CountryName lookup fill the same format resource that
            // OsCodePageDisplay uses, so both display strings share one layout.
            osLanguageDisplay = string.Format(StringResources.GetString(923193851), code, CountryName(code));
        }

        return osLanguageDisplay;
    }

    public static string OsCodePageDisplay()
    {
        if (osCodePageDisplay == null)
        {
            // CodePageName parses this value as a number. A non-numeric or unlisted code page gets
            // the fallback name, while the raw text still appears in the formatted result.
            var code = QueryFirst(operatingSystemSearcher, StringResources.GetString(923193835));
            osCodePageDisplay = string.Format(StringResources.GetString(923193851), code, CodePageName(code));
        }

        return osCodePageDisplay;
    }

    /// <summary>
    /// Tries WMI first and falls back to the first entry of Hardware.Info's BIOS list only when WMI
    /// gives an empty result. Off Windows, QueryFirst always returns empty, so there the value
    /// always comes from Hardware.Info.
    /// </summary>
    public static string BiosManufacturer()
    {
        if (biosManufacturer == null)
        {
            biosManufacturer = QueryFirst(biosSearcher, StringResources.GetString(923193821));

            if (string.IsNullOrEmpty(biosManufacturer))
            {
                RefreshBios();
                // When hardwareInfo or BiosList is null, the lifted comparison with 0 is false, so
                // the empty-string branch is taken instead of indexing.
                biosManufacturer = hardwareInfo?.BiosList?.Count > 0 ? hardwareInfo.BiosList[0].Manufacturer : string.Empty;
            }
        }

        return biosManufacturer;
    }

    public static string BoardManufacturer()
    {
        // Uses WMI alone, with no Hardware.Info fallback, so off Windows this is always an empty
        // string.
        if (boardManufacturer == null)
            boardManufacturer = QueryFirst(biosSearcher, StringResources.GetString(923193802));

        return boardManufacturer;
    }

    public static string BiosSerialNumber()
    {
        if (biosSerialNumber == null)
        {
            // Read from Hardware.Info only. If the BIOS list is still empty after the refresh, an
            // empty string is cached.
            RefreshBios();
            biosSerialNumber = hardwareInfo?.BiosList?.Count > 0 ? hardwareInfo.BiosList[0].SerialNumber : string.Empty;
        }

        return biosSerialNumber;
    }

    public static string MachineName()
    {
        if (machineName == null)
        {
            try
            {
                // A failure reading Environment.MachineName is logged and cached as an empty
                // string.
                machineName = Environment.MachineName;
            }
            catch (Exception ex)
            {
                devDept.LicenseManager.Log(StringResources.GetString(923193790), TraceLevel.Error, ex);
                machineName = string.Empty;
            }
        }

        return machineName;
    }

    public static string CpuName()
    {
        if (cpuName == null)
        {
            RefreshCpu();
            // Only the first processor in CpuList is used, even on machines that report several;
            // the other CPU getters follow the same rule.
            cpuName = hardwareInfo?.CpuList?.Count > 0 ? hardwareInfo.CpuList[0].Name : string.Empty;
        }

        return cpuName;
    }

    public static string CpuProcessorId()
    {
        if (cpuProcessorId == null)
        {
            RefreshCpu();
            cpuProcessorId = hardwareInfo?.CpuList?.Count > 0 ? hardwareInfo.CpuList[0].ProcessorId : string.Empty;
        }

        return cpuProcessorId;
    }

    public static string CpuLogicalCores()
    {
        if (cpuLogicalCores == null)
        {
            RefreshCpu();
            // The logical-processor count of that first CPU is stored as text, for example 16
            // becomes "16".
            cpuLogicalCores = hardwareInfo?.CpuList?.Count > 0 ? hardwareInfo.CpuList[0].NumberOfLogicalProcessors.ToString() : string.Empty;
        }

        return cpuLogicalCores;
    }

    public static string CpuMaxClock()
    {
        if (cpuMaxClock == null)
        {
            RefreshCpu();

            if (hardwareInfo?.CpuList?.Count > 0)
            {
                var clock = hardwareInfo.CpuList[0].MaxClockSpeed;
                // The clock value is divided by 1000 and rounded to one decimal before formatting,
                // so 3600 becomes 3.6 and 2496 becomes 2.5.
                cpuMaxClock = string.Format(StringResources.GetString(923193756), Math.Round(clock / 1000f, 1));
            }
            else
            {
                cpuMaxClock = string.Empty;
            }
        }

        return cpuMaxClock;
    }

    public static string TotalMemory()
    {
        if (totalMemory == null)
        {
            RefreshMemory();

            // A null MemoryStatus leaves an empty string, which fails the parse below and is
            // cached unchanged.
            var memory = hardwareInfo?.MemoryStatus == null ? string.Empty : hardwareInfo.MemoryStatus.TotalPhysical.ToString();

            if (long.TryParse(memory, out var bytes))
                memory = (bytes / (double)1048576).ToString(StringResources.GetString(923162260)) + StringResources.GetString(923193742);

            totalMemory = memory;
        }

        return totalMemory;
    }

    public static List<string> VideoNames()
    {
        if (videoNames == null)
        {
            RefreshVideoControllers();
            videoNames = new List<string>();

            // When hardwareInfo is null, one empty entry is stored so the list has a row. With a
            // valid hardwareInfo but no controllers, the list stays empty.
            if (hardwareInfo == null)
                videoNames.Add(string.Empty);
            else
            {
                foreach (var vc in hardwareInfo.VideoControllerList)
                    videoNames.Add(vc.Name);
            }
        }

        return videoNames;
    }

    public static List<string> VideoDescriptions()
    {
        if (videoDescriptions == null)
        {
            RefreshVideoControllers();
            videoDescriptions = new List<string>();

            if (hardwareInfo == null)
                videoDescriptions.Add(string.Empty);
            else
            {
                foreach (var vc in hardwareInfo.VideoControllerList)
                    videoDescriptions.Add(vc.Description);
            }
        }

        return videoDescriptions;
    }

    public static List<string> VideoManufacturers()
    {
        if (videoManufacturers == null)
        {
            RefreshVideoControllers();
            videoManufacturers = new List<string>();

            if (hardwareInfo == null)
                videoManufacturers.Add(string.Empty);
            else
            {
                foreach (var vc in hardwareInfo.VideoControllerList)
                    videoManufacturers.Add(vc.Manufacturer);
            }
        }

        return videoManufacturers;
    }

    public static List<string> VideoProcessors()
    {
        if (videoProcessors == null)
        {
            RefreshVideoControllers();
            videoProcessors = new List<string>();

            if (hardwareInfo == null)
                videoProcessors.Add(string.Empty);
            else
            {
                foreach (var vc in hardwareInfo.VideoControllerList)
                    videoProcessors.Add(vc.VideoProcessor);
            }
        }

        return videoProcessors;
    }

    public static List<string> VideoTypes()
    {
        if (videoTypes == null)
        {
            RefreshVideoControllers();
            videoTypes = new List<string>();

            if (hardwareInfo == null)
                videoTypes.Add(string.Empty);
            else
            {
                // Adds the same resource string once per controller, so this list lines up by
                // index with the other video lists without reading any controller property.
                foreach (var _ in hardwareInfo.VideoControllerList)
                    videoTypes.Add(StringResources.GetString(923193732));
            }
        }

        return videoTypes;
    }

    public static List<string> VideoDriverVersions()
    {
        if (videoDriverVersions == null)
        {
            RefreshVideoControllers();
            videoDriverVersions = new List<string>();

            if (hardwareInfo == null)
                videoDriverVersions.Add(string.Empty);
            else
            {
                foreach (var vc in hardwareInfo.VideoControllerList)
                    videoDriverVersions.Add(vc.DriverVersion);
            }
        }

        return videoDriverVersions;
    }

    public static List<string> VideoDriverDates()
    {
        if (videoDriverDates == null)
        {
            RefreshVideoControllers();
            videoDriverDates = new List<string>();

            // Raw dates are gathered first and formatted in a second pass. That way the
            // null-hardwareInfo placeholder also goes through FormatDriverDate, where Substring
            // fails on it and the result is an empty string.
            var rawDates = new List<string>();

            if (hardwareInfo == null)
                rawDates.Add(string.Empty);
            else
            {
                foreach (var vc in hardwareInfo.VideoControllerList)
                    rawDates.Add(vc.DriverDate);
            }

            foreach (var rawDate in rawDates)
                videoDriverDates.Add(FormatDriverDate(rawDate));
        }

        return videoDriverDates;
    }

    public static List<string> VideoMemory()
    {
        if (videoMemory == null)
        {
            RefreshVideoControllers();
            videoMemory = new List<string>();

            var rawValues = new List<string>();

            if (hardwareInfo == null)
                rawValues.Add(string.Empty);
            else
            {
                // AdapterRAM is turned into text so that the placeholder and real values share one
                // list. Anything that does not parse back as a number is stored as it is.
                foreach (var vc in hardwareInfo.VideoControllerList)
                    rawValues.Add(vc.AdapterRAM.ToString());
            }

            foreach (var rawValue in rawValues)
            {
                if (double.TryParse(rawValue, out double bytes))
                    videoMemory.Add(string.Format(StringResources.GetString(923193722), bytes / (double)1048576));
                else
                    videoMemory.Add(rawValue);
            }
        }

        return videoMemory;
    }

    public static List<string> VideoResolutions()
    {
        if (videoResolutions == null)
        {
            RefreshVideoControllers();

            var horizontal = new List<string>();
            var vertical = new List<string>();
            var bitsPerPixel = new List<string>();
            var refreshRate = new List<string>();

            try
            {
                // When hardwareInfo is null, this loop throws and the catch below produces the
                // single placeholder row, matching what the other video getters return in that
                // case.
                foreach (var vc in hardwareInfo.VideoControllerList)
                {
                    horizontal.Add(vc.CurrentHorizontalResolution.ToString());
                    vertical.Add(vc.CurrentVerticalResolution.ToString());
                    bitsPerPixel.Add(vc.CurrentBitsPerPixel.ToString());
                    refreshRate.Add(vc.CurrentRefreshRate.ToString());
                }
            }
            catch (Exception ex)
            {
                // One empty entry is appended to each of the four lists together, keeping them the
                // same length so the indexed loop below can read all four at index i. Entries
                // added before a mid-loop failure are kept.
                devDept.LicenseManager.Log(StringResources.GetString(923193707), TraceLevel.Error, ex);
                horizontal.Add(string.Empty);
                vertical.Add(string.Empty);
                bitsPerPixel.Add(string.Empty);
                refreshRate.Add(string.Empty);
            }

            videoResolutions = new List<string>();

            for (var i = 0; i < horizontal.Count; i++)
            {
                // An empty horizontal value marks a placeholder row and becomes an empty
                // resolution. Otherwise the four numbers, for example 1920, 1080, 32 and 60, fill
                // the format resource.
                if (string.IsNullOrEmpty(horizontal[i]))
                    videoResolutions.Add(string.Empty);
                else
                    videoResolutions.Add(string.Format(StringResources.GetString(923193682), horizontal[i], vertical[i], bitsPerPixel[i], refreshRate[i]));
            }
        }

        return videoResolutions;
    }

    public static string UserName()
    {
        // This getter tests for empty rather than null, so a failed or empty lookup is tried again
        // on the next call instead of staying cached.
        if (string.IsNullOrEmpty(userName))
        {
            try
            {
                // The domain name and the user name are joined with a separator taken from the
                // resources.
                userName = Environment.UserDomainName + StringResources.GetString(923154426) + Environment.UserName;
            }
            catch (Exception ex)
            {
                devDept.LicenseManager.Log(StringResources.GetString(923193648), TraceLevel.Error, ex);
                userName = string.Empty;
            }
        }

        return userName;
    }

    public static string CurrentUserIdentity()
    {
        if (currentUserIdentity == null)
        {
            try
            {
                // Off Windows no identity is queried and an empty string is cached. On Windows the
                // name comes from WindowsIdentity.GetCurrent, which reflects impersonation on the
                // calling thread if any.
                currentUserIdentity = PlatformInfo.IsWindows() ? WindowsIdentity.GetCurrent().Name : string.Empty;
            }
            catch (Exception ex)
            {
                devDept.LicenseManager.Log(StringResources.GetString(923193626), TraceLevel.Error, ex);
                currentUserIdentity = string.Empty;
            }
        }

        return currentUserIdentity;
    }

    public static bool IsVirtualMachine()
    {
        // Detection runs only on the first call; every later call returns the stored value,
        // whether true or false.
        if (!isVirtualMachine.HasValue)
            isVirtualMachine = DetectVirtualMachine();

        return isVirtualMachine.Value;
    }

    public static List<string[]> NetworkInterfaces()
    {
        if (networkInterfaces == null)
        {
            // The list is created and cached before enumeration. A failure partway through
            // therefore keeps the interfaces already added, an early failure leaves an empty list
            // rather than null, and neither case is retried.
            networkInterfaces = new List<string[]>();

            try
            {
                foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Loopback adapters are left out. PhysicalAddress.ToString gives the hardware
                    // address as hex digits without separators, and Speed is in bits per second.
                    if (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        networkInterfaces.Add(new[] { nic.NetworkInterfaceType.ToString(), nic.Name, nic.Description, nic.GetPhysicalAddress().ToString(), nic.Speed.ToString() });
                }
            }
            catch (Exception ex)
            {
                devDept.LicenseManager.Log(StringResources.GetString(923193593), TraceLevel.Error, ex);
            }
        }

        return networkInterfaces;
    }

    public static string DiskSerialNumber()
    {
        if (diskSerialNumber == null)
        {
            RefreshDrives();

            Drive drv = null;
            try
            {
                // Picks the first drive whose upper-cased Caption and Model both lack the resource
                // string and that has at least one boot partition. First throws when no drive
                // qualifies; the catch logs it and drv stays null. A null hardwareInfo also leaves
                // drv null, via the null-conditional, without an exception.
                drv = hardwareInfo?.DriveList.First(d => !d.Caption.ToUpper().Contains(StringResources.GetString(923194288)) && !d.Model.ToUpper().Contains(StringResources.GetString(923194288)) && d.PartitionList.Any(p => p.BootPartition));
            }
            catch (Exception ex)
            {
                devDept.LicenseManager.Log(StringResources.GetString(923193562), TraceLevel.Error, ex);
            }
            finally
            {
                // Runs on both paths, so the field is set before returning: the chosen drive's
                // serial number, or an empty string when none was chosen.
                diskSerialNumber = drv != null ? drv.SerialNumber : string.Empty;
            }
        }

        return diskSerialNumber;
    }

    private static bool DetectVirtualMachine()
    {
        try
        {
            // Both manufacturer strings are lower-cased and tested with substring matches. Calling
            // the getters also fills their caches as a side effect.
            var bios = BiosManufacturer().ToLower();
            var board = BoardManufacturer().ToLower();

            // Returns true only when the BIOS manufacturer contains one of four resource strings
            // and the board manufacturer contains one of another four; one resource id appears in
            // both groups. A match on only one side is not enough.
            if ((bios.Contains(StringResources.GetString(923193531)) || bios.Contains(StringResources.GetString(923193503)) || bios.Contains(StringResources.GetString(923193490)) || bios.Contains(StringResources.GetString(923193476))) &&
                (board.Contains(StringResources.GetString(923193460)) || board.Contains(StringResources.GetString(923193446)) || board.Contains(StringResources.GetString(923193503)) || board.Contains(StringResources.GetString(923193432))))
            {
                return true;
            }
        }
        catch (Exception ex)
        {
            // Any exception is logged and the method reports false, which IsVirtualMachine then
            // caches for the rest of the process.
            devDept.LicenseManager.Log(StringResources.GetString(923193422), TraceLevel.Error, ex);
        }

        return false;
    }

    private static string QueryFirst(ManagementObjectSearcher searcher, string pro)
    {
        // Returning before the searcher is used is what allows the searchers to stay null on
        // non-Windows platforms.
        if (!PlatformInfo.IsWindows())
            return string.Empty;

        try
        {
            // Only the first object of the result set is read. Get runs the query each time it is
            // called, and the getters' caches keep that to once per property.
            var mo = searcher.Get().OfType<ManagementObject>().FirstOrDefault();
            // A missing object and a null property value both give an empty string.
            if (mo?[pro] != null)
                return mo[pro].ToString();
            return string.Empty;

        }
        catch (Exception ex)
        {
            // The property name is placed between two resource strings in the log message so the
            // failing property can be identified. The caller still receives an empty string.
            devDept.LicenseManager.Log(StringResources.GetString(923193384) + pro + StringResources.GetString(923193364), TraceLevel.Error, ex);
            return string.Empty;
        }
    }

    /// <summary>
    /// Returns one string per result object, using an empty string for an object whose property is
    /// null or unreadable, so positions follow the result set. Off Windows it returns an empty
    /// list; if the query itself fails, it returns whatever was read before the failure.
    /// </summary>
    private static List<string> QueryAll(ManagementObjectSearcher searcher, string pro)
    {
        var list = new List<string>();

        if (!PlatformInfo.IsWindows())
            return list;

        try
        {
            var moc = searcher.Get();

            foreach (ManagementObject mo in moc)
            {
                // The inner try keeps one unreadable object from ending the loop; it adds a
                // placeholder and moves on to the next object.
                try
                {
                    if (mo?[pro] != null)
                        list.Add(mo[pro].ToString());
                    else
                        list.Add(string.Empty);
                }
                catch
                {
                    list.Add(string.Empty);
                }
            }
        }
        catch (Exception ex)
        {
            devDept.LicenseManager.Log(StringResources.GetString(923193350) + pro + StringResources.GetString(923193364), TraceLevel.Error, ex);
        }

        return list;
    }

    /// <summary>
    /// Parses the text as a whole number and returns the resource string listed for that code page.
    /// Text that does not parse, or a number not listed, falls through to the shared fallback
    /// resource.
    /// </summary>
    private static string CodePageName(string codePageString)
    {
        if (long.TryParse(codePageString, out var codePage))
        {
            switch (codePage)
            {
                case 874:
                    // Several ids returned here, this one included, are also returned by
                    // LanguageName and listed in LocaleTable, so those entries resolve to the same
                    // resource string.
                    return StringResources.GetString(923193329);
                case 932:
                    return StringResources.GetString(923193318);
                case 936:
                    return StringResources.GetString(923193303);
                case 949:
                    return StringResources.GetString(923193259);
                case 950:
                    return StringResources.GetString(923193246);
                case 1200:
                    return StringResources.GetString(923193198);
                case 1201:
                    return StringResources.GetString(923193155);
                case 1250:
                    return StringResources.GetString(923193112);
                case 1251:
                    return StringResources.GetString(923193071);
                case 1252:
                    return StringResources.GetString(923193056);
                case 1253:
                    return StringResources.GetString(923192990);
                case 1254:
                    return StringResources.GetString(923192978);
                case 1255:
                    return StringResources.GetString(923192964);
                case 1256:
                    return StringResources.GetString(923192951);
                case 1257:
                    return StringResources.GetString(923192938);
                case 1258:
                    return StringResources.GetString(923192907);
                case 65000:
                    return StringResources.GetString(923192890);
                case 65001:
                    return StringResources.GetString(923192850);
            }
        }

        // This fallback id is shared with CountryName, LocaleName and LanguageName for input they
        // do not recognize.
        return StringResources.GetString(923192810);
    }

    static string CountryName(string countryCodeString)
    {
        // Works like CodePageName: numeric text is matched against the listed codes, and anything
        // else gets the fallback. OsLanguageDisplay is its only caller.
        if (long.TryParse(countryCodeString, out var countryCode))
        {
            switch (countryCode)
            {
                case 1:
                    return StringResources.GetString(923192796);
                case 2:
                    return StringResources.GetString(923192776);
                case 31:
                    return StringResources.GetString(923192754);
                case 32:
                    return StringResources.GetString(923192736);
                case 33:
                    return StringResources.GetString(923192722);
                case 34:
                    return StringResources.GetString(923192709);
                case 36:
                    return StringResources.GetString(923192697);
                case 39:
                    return StringResources.GetString(923192683);
                case 41:
                    return StringResources.GetString(923192671);
                case 42:
                    return StringResources.GetString(923192653);
                case 44:
                    return StringResources.GetString(923192623);
                case 45:
                    return StringResources.GetString(923192602);
                case 46:
                    return StringResources.GetString(923192588);
                case 47:
                    return StringResources.GetString(923192575);
                case 48:
                    return StringResources.GetString(923192562);
                case 49:
                    return StringResources.GetString(923192549);
                case 55:
                    return StringResources.GetString(923192535);
                case 61:
                    return StringResources.GetString(923192522);
                case 351:
                    return StringResources.GetString(923192494);
                case 358:
                    return StringResources.GetString(923192479);
            }
        }

        return StringResources.GetString(923192810);
    }

    // Pairs of (locale key, display name) resource ids.
    private static readonly int[,] LocaleTable =
    {
        { 923192465, 923190716 },
        { 923192454, 923190700 },
        { 923192443, 923190685 },
        { 923192432, 923190657 },
        { 923192421, 923190637 },
        { 923192410, 923190616 },
        { 923192399, 923190595 },
        { 923192388, 923190572 },
        { 923192377, 923190549 },
        { 923192366, 923190526 },
        { 923192355, 923190506 },
        { 923192344, 923190485 },
        { 923192333, 923190464 },
        { 923192322, 923190442 },
        { 923192311, 923190419 },
        { 923192300, 923190397 },
        { 923192289, 923190378 },
        { 923192278, 923190355 },
        { 923192267, 923190334 },
        { 923192256, 923190319 },
        { 923192245, 923190299 },
        { 923192234, 923190276 },
        { 923192223, 923190263 },
        { 923192212, 923190246 },
        { 923192201, 923190224 },
        { 923192190, 923190202 },
        { 923192179, 923190186 },
        { 923192168, 923190172 },
        { 923192157, 923190149 },
        { 923192146, 923190129 },
        { 923192135, 923190103 },
        { 923192124, 923190077 },
        { 923192113, 923190055 },
        { 923192102, 923190040 },
        { 923192091, 923190004 },
        { 923192080, 923189992 },
        { 923192069, 923189979 },
        { 923192058, 923189966 },
        { 923192047, 923189943 },
        { 923192036, 923189921 },
        { 923192025, 923189891 },
        { 923192014, 923189860 },
        { 923192003, 923189833 },
        { 923191992, 923189808 },
        { 923191981, 923189780 },
        { 923191970, 923189756 },
        { 923191959, 923189727 },
        { 923191948, 923189703 },
        { 923191937, 923189677 },
        { 923191926, 923189654 },
        { 923191915, 923189629 },
        { 923191904, 923189604 },
        { 923191893, 923189576 },
        { 923191882, 923189561 },
        { 923191871, 923189546 },
        { 923191860, 923189534 },
        { 923191849, 923189520 },
        { 923191838, 923189496 },
        { 923191827, 923189473 },
        { 923191816, 923189449 },
        { 923191805, 923189428 },
        { 923191794, 923189402 },
        { 923191783, 923189380 },
        { 923191772, 923189365 },
        { 923191761, 923189350 },
        { 923191750, 923189326 },
        { 923191739, 923189305 },
        { 923191728, 923189281 },
        { 923191717, 923189255 },
        { 923191706, 923192990 },
        { 923191695, 923205610 },
        { 923191684, 923192964 },
        { 923191673, 923205595 },
        { 923191662, 923205583 },
        { 923191651, 923205567 },
        { 923191640, 923205551 },
        { 923191629, 923205534 },
        { 923191618, 923205509 },
        { 923191607, 923193318 },
        { 923191596, 923205487 },
        { 923191585, 923205473 },
        { 923191574, 923205460 },
        { 923191563, 923193259 },
        { 923191552, 923205446 },
        { 923191541, 923205433 },
        { 923191530, 923205419 },
        { 923191519, 923205402 },
        { 923191508, 923205385 },
        { 923191497, 923205362 },
        { 923191486, 923205330 },
        { 923191475, 923205314 },
        { 923191464, 923205300 },
        { 923191453, 923205288 },
        { 923191442, 923205274 },
        { 923191431, 923205258 },
        { 923191420, 923205233 },
        { 923191409, 923205207 },
        { 923191398, 923205194 },
        { 923191387, 923205165 },
        { 923191376, 923205137 },
        { 923191365, 923205123 },
        { 923191354, 923205099 },
        { 923191343, 923205075 },
        { 923191332, 923205054 },
        { 923191321, 923205039 },
        { 923191310, 923205025 },
        { 923191299, 923205006 },
        { 923191288, 923204981 },
        { 923191277, 923204956 },
        { 923191266, 923204926 },
        { 923191255, 923204897 },
        { 923191244, 923204868 },
        { 923191233, 923204849 },
        { 923191222, 923204820 },
        { 923191211, 923204791 },
        { 923191200, 923204776 },
        { 923191189, 923204754 },
        { 923191178, 923204713 },
        { 923191167, 923204688 },
        { 923191156, 923204644 },
        { 923191145, 923204631 },
        { 923191134, 923204615 },
        { 923191123, 923204582 },
        { 923191112, 923204558 },
        { 923191101, 923204530 },
        { 923191090, 923204504 },
        { 923191079, 923204477 },
        { 923191068, 923204454 },
        { 923191057, 923204419 },
        { 923191046, 923204393 },
        { 923191035, 923204368 },
        { 923191024, 923204347 },
        { 923191013, 923204321 },
        { 923191002, 923204297 },
        { 923190991, 923204275 },
        { 923190980, 923204251 },
        { 923190969, 923204226 },
        { 923190958, 923204202 },
        { 923190947, 923204174 },
        { 923190936, 923204149 },
        { 923190925, 923204123 },
        { 923190914, 923204095 },
        { 923190903, 923204081 },
        { 923190892, 923204067 },
        { 923190881, 923204043 },
        { 923190870, 923204030 },
        { 923190859, 923204018 },
        { 923190848, 923204006 },
        { 923190837, 923193329 },
        { 923190826, 923203993 },
        { 923190815, 923203980 },
        { 923190804, 923192978 },
        { 923190793, 923203964 },
        { 923190782, 923203953 },
        { 923190771, 923203933 },
        { 923190760, 923192907 },
        { 923190749, 923203910 },
        { 923190738, 923203898 },
        { 923190727, 923203886 },
    };

    /// <summary>
    /// Linear search of LocaleTable: each row's key id is resolved and compared with the input by
    /// ordinal, case-sensitive string equality, and the first matching row wins. Row n's
    /// display-name id equals the id returned by the nth case of LanguageName, so both helpers
    /// produce the same display strings.
    /// </summary>
    private static string LocaleName(string locale)
    {
        // GetLength(0) is the row count; column 0 holds key ids and column 1 holds display-name
        // ids.
        for (var i = 0; i < LocaleTable.GetLength(0); i++)
        {
            // Every key is resolved again on each call. OsLocale's cache means that happens once
            // per process.
            if (locale == StringResources.GetString(LocaleTable[i, 0]))
                return StringResources.GetString(LocaleTable[i, 1]);
        }

        return StringResources.GetString(923192810);
    }

    private static string LanguageName(string cod)
    {
        // A code that is not an integer becomes -1, which matches no case and so returns the
        // fallback.
        if (!int.TryParse(cod, out var languageId))
            languageId = -1;

        switch (languageId)
        {
            case 1078:
                return StringResources.GetString(923190716);
            case 1052:
                return StringResources.GetString(923190700);
            case 1025:
                return StringResources.GetString(923190685);
            case 2049:
                return StringResources.GetString(923190657);
            case 3073:
                return StringResources.GetString(923190637);
            case 4097:
                return StringResources.GetString(923190616);
            case 5121:
                return StringResources.GetString(923190595);
            case 6145:
                return StringResources.GetString(923190572);
            case 7169:
                return StringResources.GetString(923190549);
            case 8193:
                return StringResources.GetString(923190526);
            case 9217:
                return StringResources.GetString(923190506);
            case 10241:
                return StringResources.GetString(923190485);
            case 11265:
                return StringResources.GetString(923190464);
            case 12289:
                return StringResources.GetString(923190442);
            case 13313:
                return StringResources.GetString(923190419);
            case 14337:
                return StringResources.GetString(923190397);
            case 15361:
                return StringResources.GetString(923190378);
            case 16385:
                return StringResources.GetString(923190355);
            case 1067:
                return StringResources.GetString(923190334);
            case 1068:
                return StringResources.GetString(923190319);
            case 2092:
                return StringResources.GetString(923190299);
            case 1069:
                return StringResources.GetString(923190276);
            case 1059:
                return StringResources.GetString(923190263);
            case 1093:
                return StringResources.GetString(923190246);
            case 5146:
                return StringResources.GetString(923190224);
            case 1026:
                return StringResources.GetString(923190202);
            case 1027:
                return StringResources.GetString(923190186);
            case 1028:
                return StringResources.GetString(923190172);
            case 2052:
                return StringResources.GetString(923190149);
            case 3076:
                return StringResources.GetString(923190129);
            case 4100:
                return StringResources.GetString(923190103);
            case 5124:
                return StringResources.GetString(923190077);
            case 1050:
                return StringResources.GetString(923190055);
            case 4122:
                return StringResources.GetString(923190040);
            case 1029:
                return StringResources.GetString(923190004);
            case 1030:
                return StringResources.GetString(923189992);
            case 1125:
                return StringResources.GetString(923189979);
            case 1043:
                return StringResources.GetString(923189966);
            case 2067:
                return StringResources.GetString(923189943);
            case 1033:
                return StringResources.GetString(923189921);
            case 2057:
                return StringResources.GetString(923189891);
            case 3081:
                return StringResources.GetString(923189860);
            case 4105:
                return StringResources.GetString(923189833);
            case 5129:
                return StringResources.GetString(923189808);
            case 6153:
                return StringResources.GetString(923189780);
            case 7177:
                return StringResources.GetString(923189756);
            case 8201:
                return StringResources.GetString(923189727);
            case 9225:
                return StringResources.GetString(923189703);
            case 10249:
                return StringResources.GetString(923189677);
            case 11273:
                return StringResources.GetString(923189654);
            case 12297:
                return StringResources.GetString(923189629);
            case 13321:
                return StringResources.GetString(923189604);
            case 1061:
                return StringResources.GetString(923189576);
            case 1080:
                return StringResources.GetString(923189561);
            case 1065:
                return StringResources.GetString(923189546);
            case 1035:
                return StringResources.GetString(923189534);
            case 1036:
                return StringResources.GetString(923189520);
            case 2060:
                return StringResources.GetString(923189496);
            case 3084:
                return StringResources.GetString(923189473);
            case 4108:
                return StringResources.GetString(923189449);
            case 5132:
                return StringResources.GetString(923189428);
            case 6156:
                return StringResources.GetString(923189402);
            case 1079:
                return StringResources.GetString(923189380);
            case 1110:
                return StringResources.GetString(923189365);
            case 1031:
                return StringResources.GetString(923189350);
            case 2055:
                return StringResources.GetString(923189326);
            case 3079:
                return StringResources.GetString(923189305);
            case 4103:
                return StringResources.GetString(923189281);
            case 5127:
                return StringResources.GetString(923189255);
            case 1032:
                // Some cases, like this one, return an id that CodePageName also returns for a
                // code page.
                return StringResources.GetString(923192990);
            case 1095:
                return StringResources.GetString(923205610);
            case 1037:
                return StringResources.GetString(923192964);
            case 1081:
                return StringResources.GetString(923205595);
            case 1038:
                return StringResources.GetString(923205583);
            case 1039:
                return StringResources.GetString(923205567);
            case 1057:
                return StringResources.GetString(923205551);
            case 1040:
                return StringResources.GetString(923205534);
            case 2064:
                return StringResources.GetString(923205509);
            case 1041:
                return StringResources.GetString(923193318);
            case 1099:
                return StringResources.GetString(923205487);
            case 1087:
                return StringResources.GetString(923205473);
            case 1111:
                return StringResources.GetString(923205460);
            case 1042:
                return StringResources.GetString(923193259);
            case 1088:
                return StringResources.GetString(923205446);
            case 1062:
                return StringResources.GetString(923205433);
            case 1063:
                return StringResources.GetString(923205419);
            case 1071:
                return StringResources.GetString(923205402);
            case 1086:
                return StringResources.GetString(923205385);
            case 2110:
                return StringResources.GetString(923205362);
            case 1100:
                return StringResources.GetString(923205330);
            case 1082:
                return StringResources.GetString(923205314);
            case 1153:
                return StringResources.GetString(923205300);
            case 1102:
                return StringResources.GetString(923205288);
            case 1104:
                return StringResources.GetString(923205274);
            case 1044:
                return StringResources.GetString(923205258);
            case 2068:
                return StringResources.GetString(923205233);
            case 1045:
                return StringResources.GetString(923205207);
            case 1046:
                return StringResources.GetString(923205194);
            case 2070:
                return StringResources.GetString(923205165);
            case 1094:
                return StringResources.GetString(923205137);
            case 1131:
                return StringResources.GetString(923205123);
            case 2155:
                return StringResources.GetString(923205099);
            case 3179:
                return StringResources.GetString(923205075);
            case 1048:
                return StringResources.GetString(923205054);
            case 1049:
                return StringResources.GetString(923205039);
            case 9275:
                return StringResources.GetString(923205025);
            case 4155:
                return StringResources.GetString(923205006);
            case 5179:
                return StringResources.GetString(923204981);
            case 3131:
                return StringResources.GetString(923204956);
            case 1083:
                return StringResources.GetString(923204926);
            case 2107:
                return StringResources.GetString(923204897);
            case 8251:
                return StringResources.GetString(923204868);
            case 6203:
                return StringResources.GetString(923204849);
            case 7227:
                return StringResources.GetString(923204820);
            case 1103:
                return StringResources.GetString(923204791);
            case 2074:
                return StringResources.GetString(923204776);
            case 6170:
                return StringResources.GetString(923204754);
            case 3098:
                return StringResources.GetString(923204713);
            case 7194:
                return StringResources.GetString(923204688);
            case 1051:
                return StringResources.GetString(923204644);
            case 1060:
                return StringResources.GetString(923204631);
            case 1034:
                return StringResources.GetString(923204615);
            case 2058:
                return StringResources.GetString(923204582);
            case 3082:
                return StringResources.GetString(923204558);
            case 4106:
                return StringResources.GetString(923204530);
            case 5130:
                return StringResources.GetString(923204504);
            case 6154:
                return StringResources.GetString(923204477);
            case 7178:
                return StringResources.GetString(923204454);
            case 8202:
                return StringResources.GetString(923204419);
            case 9226:
                return StringResources.GetString(923204393);
            case 10250:
                return StringResources.GetString(923204368);
            case 11274:
                return StringResources.GetString(923204347);
            case 12298:
                return StringResources.GetString(923204321);
            case 13322:
                return StringResources.GetString(923204297);
            case 14346:
                return StringResources.GetString(923204275);
            case 15370:
                return StringResources.GetString(923204251);
            case 16394:
                return StringResources.GetString(923204226);
            case 17418:
                return StringResources.GetString(923204202);
            case 18442:
                return StringResources.GetString(923204174);
            case 19466:
                return StringResources.GetString(923204149);
            case 20490:
                return StringResources.GetString(923204123);
            case 1089:
                return StringResources.GetString(923204095);
            case 1053:
                return StringResources.GetString(923204081);
            case 2077:
                return StringResources.GetString(923204067);
            case 1114:
                return StringResources.GetString(923204043);
            case 1097:
                return StringResources.GetString(923204030);
            case 1092:
                return StringResources.GetString(923204018);
            case 1098:
                return StringResources.GetString(923204006);
            case 1054:
                return StringResources.GetString(923193329);
            case 1074:
                return StringResources.GetString(923203993);
            case 1058:
                return StringResources.GetString(923203980);
            case 1055:
                return StringResources.GetString(923192978);
            case 1056:
                return StringResources.GetString(923203964);
            case 1091:
                return StringResources.GetString(923203953);
            case 2115:
                return StringResources.GetString(923203933);
            case 1066:
                return StringResources.GetString(923192907);
            case 1106:
                return StringResources.GetString(923203910);
            case 1076:
                return StringResources.GetString(923203898);
            case 1077:
                return StringResources.GetString(923203886);
        }

        // Unlisted ids share the fallback resource used by the other lookup helpers.
        return StringResources.GetString(923192810);

    }

    /// <summary>
    /// Turns a compact timestamp string into display text by reading fixed-width digit fields. The
    /// first four characters are the year, followed by two each for month, day, hour, minute and
    /// second, fourteen characters in all. Anything after those fourteen characters is ignored.
    /// </summary>
    static private string FormatDriverDate(string dmti)
    {
        string hm, hmsfx;

        try
        {
            // A null input, one shorter than fourteen characters, or one with non-digits in a
            // field throws from Substring or int.Parse and ends in the catch.
            var y = int.Parse(dmti.Substring(0, 4));  //Year
            var mo = int.Parse(dmti.Substring(4, 2)); //Month
            var d = int.Parse(dmti.Substring(6, 2)); //Day
            var h = int.Parse(dmti.Substring(8, 2));  //Hour
            var m = int.Parse(dmti.Substring(10, 2)); //Minutes
            var s = int.Parse(dmti.Substring(12, 2)); //Seconds
            // The first suffix resource is the default. It is swapped for the second only when the
            // hour is above 12.
            hmsfx = StringResources.GetString(923203875);

            // Hours 13 to 23 become 1 to 11 with the second suffix. Hour 12 stays 12 and hour 0
            // stays 0, both keeping the first suffix.
            if (h > 12)
            {
                h -= 12;
                hmsfx = StringResources.GetString(923203866);
            }

            // The format resource receives month, day, year, hour, minute, second and suffix as
            // arguments 0 to 6, in that order.
            hm = string.Format(StringResources.GetString(923203857), mo, d, y, h, m, s, hmsfx);
        }
        catch
        {
            // Any parse failure yields an empty string, so VideoDriverDates stores an empty entry
            // for that controller instead of failing.
            hm = string.Empty;
        }

        return hm;
    }
}
