/*
 * Decides which license tier applies from the build mode and edition, runs a Windows-only timer
 * that checks for a remote debugger, and gathers machine details into a dictionary. Many queries
 * and actions pack this instance and their arguments into an object array. They pass it, with a
 * target stream and a key string, to the EventLogger instance's Invoke, then read results or out
 * values back from that array. The debugger watch starts in the constructor and stops on the third
 * call to StopDebuggerWatch, whether that call comes from a passing check or from Dispose.
 */
using devDept;
using devDept.Diagnostic;
using devDept.Eyeshot;
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

/// <summary>
/// Derived classes may override CreateHandler and OnDisposing, and each instance starts its own
/// debugger watch when it is constructed.
/// </summary>
abstract class LicenseGuard : IDisposable {
    internal BuildMode femMode;
    internal HostInfo SessionState;
    internal EditionCode phase;
    internal TelemetrySink context;
    internal UserLevel ReportSink;
    /// <summary>
    /// This lock is static, so all instances take the same lock when they dispose their own timers.
    /// </summary>
    static readonly object watchLock = new object();
    Timer watchTimer;
    /// <summary>
    /// Counts calls to StopDebuggerWatch and starts at 1, so the timer is disposed on the third
    /// call, when the value read is 3.
    /// </summary>
    int watchTicks = 1;
    /// <summary>
    /// Set just before the timer is created, so the tick fired at once by due time 0 returns
    /// without checking.
    /// </summary>
    bool skipNextTick = false;

    /// <summary>
    /// The ref flag receives whether a debugger outside this process is attached, and OnWatchTick
    /// ignores the returned success value.
    /// </summary>
    [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
    private protected static extern bool CheckRemoteDebuggerPresent(IntPtr hProcess, [MarshalAs(UnmanagedType.Bool)] ref bool isDebuggerPresent);

    internal DisplayText statusText;
    internal DisplayText primaryText;
    internal DisplayText secondaryText;
    internal DisplayText footerText;
    internal FeatureSet Features = null;
    internal DisplayText extraText;

    FeatureSet descriptor;
    
    string title;
    string subtitle;
    int major;
    int minor;
    static double rangeA;
    static double rangeB;
    static double rangeC;
    static double rangeD;

    static readonly object syncRoot;

    bool isEnabled = true;

    private protected bool Initialized;

    internal bool validated;

    internal PlatformInfo.ActivationKind ActivationMode;

    internal bool IsTrialExpired;
    internal DisplayText SupportText = null;

    /// <summary>
    /// The log header is written first, then the watch starts, so each instance is watched from
    /// construction.
    /// </summary>
    protected LicenseGuard() {
        Logger.Instance.WriteHeader();
        StartDebuggerWatch();
    }

    internal virtual LicenseHandle CreateHandler() {
        return LicenseHandle.Eyeshot;
    }

    /// <summary>
    /// Runtime build mode overrides the edition and yields Fem, and other modes defer to
    /// MapLicenseKind.
    /// </summary>
    internal licenseType ResolveLicenseType() {
        if (femMode == BuildMode.Runtime) {
            return licenseType.Fem;
        } else {
            return MapLicenseKind();
        }
    }

    /// <summary>
    /// Editions other than Pro, Ultimate and Fem map to None, and this switch never returns Trial.
    /// </summary>
    internal licenseType MapLicenseKind() {
        switch (phase) {
            case EditionCode.Pro:
                return licenseType.Pro;
            case EditionCode.Ultimate:
                return licenseType.Ultimate;
            case EditionCode.Fem:
                return licenseType.Fem;
            default:
                return licenseType.None;
        }
    }

    void StartDebuggerWatch() {
        // On other platforms no timer is created, so no check ever runs.
        if (!PlatformInfo.IsWindows()) {
            return;
        }

        // Repeated calls keep the existing timer.
        if (watchTimer == null) {
            skipNextTick = true;
            // Due time 0 fires at once, and the period is chosen once per instance from 3000 to
            // 29999 milliseconds because the upper bound of Random.Next is exclusive.
            watchTimer = new Timer(OnWatchTick, null, 0, new Random().Next(3000, 30000));
        }
    }

    void StopDebuggerWatch() {
        // Post-increment with the start value 1 means the first two calls see 1 and 2 and return,
        // while the third sees 3 and disposes. Later calls find the timer already null.
        if (watchTicks++ < 3) {
            return;
        }

        // The lock and the null check make concurrent calls dispose the timer only once.
        lock (watchLock) {
            if (watchTimer != null) {
                watchTimer.Dispose();
                watchTimer = null;
            }
        }
    }

    /// <summary>
    /// Timer callback, and the state argument is unused.
    /// </summary>
    void OnWatchTick(object a) {
        if (skipNextTick) {
            skipNextTick = false;//Skip first check.
            return;
        }

        bool b = false;
        CheckRemoteDebuggerPresent(Process.GetCurrentProcess().Handle, ref b);
        // A debugger seen by the Win32 check but not by the managed Debugger.IsAttached is treated
        // as a violation. When a managed debugger is attached, the check passes.
        if (!Debugger.IsAttached && b) {
            // The message is resolved through StringLookup, reported to LicenseManager and then
            // thrown from the timer callback, where the thread pool does not catch it.
            var c = StringLookup.GetString(1159913113);
            LicenseManager.SignalLicenseException(c, TraceLevel.Error, null, false);
            throw new InvalidProgramException(c);
        }

        // Only passing checks reach this call, so three passing checks end the watch.
        StopDebuggerWatch();
    }

    /// <summary>
    /// Parsing uses the invariant culture with NumberStyles.Float, so "1.5" gives 1.5 in any locale
    /// and "1e3" gives 1000. An input like "1,5" throws FormatException because thousands
    /// separators are not allowed.
    /// </summary>
    internal static double ParseInvariantDouble(string a) {
        return double.Parse(a, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Passes this as the only argument and casts the returned object to bool, and CanImport works
    /// the same way with another key.
    /// </summary>
    internal bool CanExport {
        get {
            object[] a = new object[1];
            a[0] = this;
            return (bool)EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "n3B?-779Ws", a);
        }
    }

    /// <summary>
    /// Registers display names for all five license types once, before any instance or static
    /// member is used.
    /// </summary>
    static LicenseGuard() {
        devDept.EnumExtender.SetDisplayName(licenseType.None, StringLookup.GetString(1159803270));
        devDept.EnumExtender.SetDisplayName(licenseType.Trial, StringLookup.GetString(1159913052));
        devDept.EnumExtender.SetDisplayName(licenseType.Fem, StringLookup.GetString(1159913061));
        devDept.EnumExtender.SetDisplayName(licenseType.Ultimate, StringLookup.GetString(1159913087));
        devDept.EnumExtender.SetDisplayName(licenseType.Pro, StringLookup.GetString(1159913102));

        syncRoot = new object();
    }

    internal bool IsSupported() => false;

    internal bool CanImport {
        get {
            object[] a = new object[1];
            a[0] = this;
            return (bool)EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), ":d@B7779Wt", a);
        }
    }

    /// <summary>
    /// Requires descriptor to be set, otherwise the call throws NullReferenceException.
    /// </summary>
    public string DescriptorText() => descriptor.GetDescription();

    public string GetTitle() => title;
    private void SetTitle(string a) => title = a;

    public string GetSubtitle() => subtitle;
    private void SetSubtitle(string a) => subtitle = a;

    public int GetMajor() => major;
    private void SetMajor(int a) => major = a;

    public int GetMinor() => minor;
    private void SetMinor(int a) => minor = a;

    /// <summary>
    /// Dispose calls this first, before the watch counter advances.
    /// </summary>
    private protected virtual void OnDisposing() {
        object[] a = new object[1];
        a[0] = this;
        EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "&3rTL779Wj", a);
    }

    /// <summary>
    /// Slot 1 starts null and carries the out result. It is read in finally, so a is assigned even
    /// when Invoke throws, and the exception then continues.
    /// </summary>
    internal void ExportReport(out string a, string b, string c, string d, bool e, bool f) {
        object[] g = new object[7];
        g[0] = this;
        g[1] = null;
        g[2] = b;
        g[3] = c;
        g[4] = d;
        g[5] = e;
        g[6] = f;
        EventLogger h = EventLogger.GetInstance();
        Stream i = EventLogger.GetTarget();
        try {
            h.Invoke(i, "", g);
        } finally {
            a = (string)g[1];
        }
    }

    /// <summary>
    /// Fills the dictionary with user, machine, OS, hardware, video and network entries, then the
    /// optional values. IDictionary.Add throws ArgumentException on a key that is already present,
    /// so the dictionary must not already hold any of these keys.
    /// </summary>
    private protected static void AddLicenseEntries(IDictionary a, string b, string c, string d) {
        // A non-empty user name is stored with the flag entry false, and otherwise the current
        // identity is stored with the flag true.
        if (!string.IsNullOrEmpty(SystemInfo.UserName())) {
            a.Add(StringLookup.GetString(1159912748), SystemInfo.UserName());
            a.Add(StringLookup.GetString(1159912739), bool.FalseString);
        } else {
            a.Add(StringLookup.GetString(1159912748), SystemInfo.CurrentUserIdentity());
            a.Add(StringLookup.GetString(1159912739), bool.TrueString);
        }

        a.Add(StringLookup.GetString(1159912755), SystemInfo.MachineName());
        a.Add(StringLookup.GetString(1159912797), SystemInfo.IsVirtualMachine().ToString());

        a.Add(StringLookup.GetString(1159912804), SystemInfo.OsName() + StringLookup.GetString(1159766025) + SystemInfo.OsArchitecture());

        a.Add(StringLookup.GetString(1159912818), SystemInfo.BiosManufacturer());
        a.Add(StringLookup.GetString(1159912861), SystemInfo.BoardManufacturer());
        a.Add(StringLookup.GetString(1159912849), SystemInfo.CpuName());
        a.Add(StringLookup.GetString(1159912893), SystemInfo.TotalMemory());
        a.Add(StringLookup.GetString(1159912906), SystemInfo.CpuProcessorId());
        a.Add(StringLookup.GetString(1159912916), SystemInfo.BiosSerialNumber());
        a.Add(StringLookup.GetString(1159912931), SystemInfo.DiskSerialNumber());

        // Video entries are skipped when the list is null. Each index i also reads the
        // manufacturer, processor, memory and description lists, which must have at least as many
        // items as the names list.
        var f = SystemInfo.VideoNames();
        if (f != null) {
            a.Add(StringLookup.GetString(1159912459), f.Count.ToString());
            for (int i = 0; i < f.Count; i++) {
                // Formatting the key with i gives each adapter distinct keys, so two adapters
                // yield entries for 0 and 1.
                a.Add(string.Format(StringLookup.GetString(1159912471), i), SystemInfo.VideoManufacturers()[i]);
                a.Add(string.Format(StringLookup.GetString(1159912500), i), SystemInfo.VideoProcessors()[i]);
                a.Add(string.Format(StringLookup.GetString(1159912541), i), SystemInfo.VideoMemory()[i]);
                a.Add(string.Format(StringLookup.GetString(1159912548), i), SystemInfo.VideoDescriptions()[i]);
            }
        }

        // The result must be non-null, and every interface entry must hold at least five items, at
        // indices 0 to 4.
        var h = SystemInfo.NetworkInterfaces();
        a.Add(StringLookup.GetString(1159912584), h.Count.ToString());
        for (int i = 0; i < h.Count; i++) {
            a.Add(string.Format(StringLookup.GetString(1159912621), i), h[i][0]);
            a.Add(string.Format(StringLookup.GetString(1159912638), i), h[i][1]);
            a.Add(string.Format(StringLookup.GetString(1159912655), i), h[i][2]);
            a.Add(string.Format(StringLookup.GetString(1159912663), i), h[i][3]);
            a.Add(string.Format(StringLookup.GetString(1159912702), i), h[i][4]);
        }

        // Optional values are added only when they are non-empty, in the order c, d, b.
        if (!string.IsNullOrEmpty(c)) {
            a.Add(StringLookup.GetString(1159763770), c);
        }
        if (!string.IsNullOrEmpty(d)) {
            a.Add(StringLookup.GetString(1159912200), d);
        }
        if (!string.IsNullOrEmpty(b)) {
            a.Add(StringLookup.GetString(1159785955), b);
        }
    }

    /// <summary>
    /// Returns the bool result of Invoke. b is read from slot 2 in finally, so it stays null when
    /// the call leaves it unset or throws.
    /// </summary>
    public bool TryResolveFlag(bool a, out bool? b) {
        object[] c = new object[3];
        c[0] = this;
        c[1] = a;
        c[2] = null;
        EventLogger d = EventLogger.GetInstance();
        Stream e = EventLogger.GetTarget();
        try {
            return (bool)d.Invoke(e, "Qp=#*779Yc", c);
        } finally {
            b = (bool?)c[2];
        }
    }

    /// <summary>
    /// Uses the same packing as TryReadSetting but returns no result, and b comes from slot 2 even
    /// if Invoke throws.
    /// </summary>
    internal void ReadSetting(string a, out string b) {
        object[] c = new object[3];
        c[0] = this;
        c[1] = a;
        c[2] = null;
        EventLogger d = EventLogger.GetInstance();
        Stream e = EventLogger.GetTarget();
        try {
            d.Invoke(e, "", c);
        } finally {
            b = (string)c[2];
        }
    }

    /// <summary>
    /// Works like ReadSetting with a different key and returns the result of Invoke cast to bool.
    /// </summary>
    bool TryReadSetting(string a, out string b) {
        object[] c = new object[3];
        c[0] = this;
        c[1] = a;
        c[2] = null;
        EventLogger d = EventLogger.GetInstance();
        Stream e = EventLogger.GetTarget();
        try {
            return (bool)d.Invoke(e, ";F!T9779Y^", c);
        } finally {
            b = (string)c[2];
        }
    }

    void ReportFailure() {
        object[] a = new object[1];
        a[0] = this;
        EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "nN]H.779Wu", a);
    }

    /// <summary>
    /// The returned object is cast to double[], so a null return passes through as null.
    /// </summary>
    internal double[] ComputeWeights() {
        object[] a = new object[1];
        a[0] = this;
        return (double[])EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "S3TG.779Y^", a);
    }

    /// <summary>
    /// OnDisposing runs before the watch counter advances, and the timer is disposed here only if
    /// this is the third call to StopDebuggerWatch.
    /// </summary>
    public void Dispose() {
        OnDisposing();
        StopDebuggerWatch();
    }
}
