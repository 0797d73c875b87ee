/*
 * Maps license levels to display names, works out the effective license level from the build mode
 * and edition code, and runs a Windows timer that raises a license error when a native debugger is
 * attached without a managed one. The constructor writes a log header and starts the timer. The
 * timer's first tick is skipped, and the timer disposes itself after three clean checks. A static
 * helper fills a caller's dictionary with user, machine, hardware, video and network details. Most
 * other instance methods pass themselves and their arguments to a dispatcher under a string key
 * and cast what it returns.
 */
using devDept.Diagnostic;
using devDept.Eyeshot;
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Globalization;
using System.Collections;
using System.Threading;
using System.Net.Http;

/// <summary>
/// Contains licensing information.
/// </summary>
internal sealed class LicenseChecker
{
	static LicenseChecker()
	{
		// Display names are registered once per type load, before any instance exists, so any
		// later display of a license level sees them.
		devDept.EnumExtender.SetDisplayName(devDept.Eyeshot.licenseType.None, StringResources.GetString(923186550));
		devDept.EnumExtender.SetDisplayName(devDept.Eyeshot.licenseType.Trial, StringResources.GetString(922903764));
		devDept.EnumExtender.SetDisplayName(devDept.Eyeshot.licenseType.Fem, StringResources.GetString(922903739));
		devDept.EnumExtender.SetDisplayName(devDept.Eyeshot.licenseType.Ultimate, StringResources.GetString(922903729));
		devDept.EnumExtender.SetDisplayName(devDept.Eyeshot.licenseType.Pro, StringResources.GetString(922903714));
	}

	public LicenseChecker()
	{
		Logger.Instance.WriteHeader();

		// The check starts at construction, so every instance watches the process from the moment
		// it is created.
		StartDebuggerCheckTimer();
	}

	/// <summary>
	/// Gets the license level; runtime builds get the Fem level.
	/// </summary>
	internal licenseType GetLicenseType()
	{
		if (runMode == BuildMode.Runtime)
			return devDept.Eyeshot.licenseType.Fem;

		// In any mode other than runtime, the level comes only from the edition code.
		return GetEditionLicense();
	}

	internal licenseType GetEditionLicense()
	{
		switch (licenseKind)
		{
			case EditionCode.Pro:
				return devDept.Eyeshot.licenseType.Pro;
			case EditionCode.Ultimate:
				return devDept.Eyeshot.licenseType.Ultimate;
			case EditionCode.Fem:
				return devDept.Eyeshot.licenseType.Fem;
			// Any edition code other than the three above gives None, and no edition code maps to
			// Trial here.
			default:
				return devDept.Eyeshot.licenseType.None;
		}
	}

	private void StartDebuggerCheckTimer()
	{
		// The check relies on a kernel32 call, so on other platforms no timer is started, and a
		// second call does nothing while a timer exists.
		if (PlatformInfo.IsWindows())
		{
			if (timer == null)
			{
				checkIfDebuggerAttached = true;

				// Random.Next excludes its upper bound, so the period is 3000 to 29999 ms and the
				// check times vary between runs.
				int startTick = new Random().Next(3000, 30000);
				// A due time of 0 fires at once, and TimerProc uses up that first tick by clearing
				// the flag.
				timer = new Timer(new TimerCallback(TimerProc), null, 0, startTick);
			}
		}
	}

	private void StopDebuggerCheckTimer()
	{
		// The counter starts at 1, so the first two clean checks only raise it (1→2, 2→3). The
		// third sees 3 and disposes the timer.
		if (dueTimeElapsedTime++ < 3)
			return;

		// The lock is static while the timer belongs to the instance, so disposal is serialized
		// across all instances.
		lock (systemTimerLock)
		{
			if (timer != null)
			{
				timer.Dispose();
				timer = null;
			}
		}
	}

	private void TimerProc(object state)
	{
		// The flag is set only when the timer starts, so only the immediate first tick returns
		// early.
		if (checkIfDebuggerAttached)
		{
			checkIfDebuggerAttached = false;
			return;
		}

		bool checkIfDebuggerPresent = false;
		// The return value is ignored, so if the call fails the flag stays false and the tick
		// counts as clean.
		CheckRemoteDebuggerPresent(Process.GetCurrentProcess().Handle, ref checkIfDebuggerPresent);

		// A managed debugger seen by Debugger.IsAttached keeps this from firing even when the
		// native check reports a debugger.
		if (!Debugger.IsAttached && checkIfDebuggerPresent)
		{
			string message = StringResources.GetString(922903695);
			devDept.LicenseManager.SignalLicenseException(message, TraceLevel.Error, null, false);
			// The exception is thrown on a timer thread and is not caught here.
			throw new InvalidProgramException(message);
		}

		// This is reached only after a clean check, so a detection never counts toward stopping
		// the timer.
		StopDebuggerCheckTimer();
	}

	[DllImport("kernel32.dll", EntryPoint = "CheckRemoteDebuggerPresent", ExactSpelling = true, SetLastError = true)]
	private static extern bool CheckRemoteDebuggerPresent(IntPtr hProcess, ref bool isDebuggerPresent);

	internal static double ParseInvariantDouble(string s)
	{
		// Invariant culture gives "1.5" the same value in every locale. Bad input throws
		// FormatException.
		return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	internal EditionCode licenseKind;
	internal BuildMode runMode;
	internal HostInfo hostInfo;
	internal TelemetrySink telemetry;
	internal UserLevel configStore;

	static readonly object systemTimerLock = new object();
	Timer timer;
	/// <summary>
	/// Together with the early return in StopDebuggerCheckTimer, this start value sets how many
	/// clean checks happen before disposal.
	/// </summary>
	int dueTimeElapsedTime = 1;
	bool checkIfDebuggerAttached;

	internal static double OffsetX;
	internal static double OffsetY;

	internal static double OffsetZ;
	internal static double Scale;

	internal bool isVerified;
	internal PlatformInfo.ActivationKind licenseRecord;

	/// <summary>
	/// The handle is read once per type load on Windows. Elsewhere it is IntPtr.Zero.
	/// </summary>
	internal static readonly IntPtr currentProcessHandle = PlatformInfo.IsWindows() ? Process.GetCurrentProcess().Handle : IntPtr.Zero;
	/// <summary>
	/// One client is shared by all instances, with its timeout taken from the retry interval.
	/// </summary>
	static readonly HttpClient httpClient = new HttpClient { Timeout = AppPaths.RetryInterval };

	internal LicenseData settingsSource;
	internal bool isActivated;
	internal DateTime? expiryDate;
	private bool isRunning;
	private readonly object syncRoot = new object();
	internal static readonly object registryLock = new object();

	private static void SaveCachedLicenseCheck(IDictionary licDetails)
	{
		// When no user name is available, the identity is stored under the same key, and the
		// second key records True to mark that fallback.
		if (!string.IsNullOrEmpty(SystemInfo.UserName()))
		{
			licDetails.Add(StringResources.GetString(922904277), SystemInfo.UserName());
			licDetails.Add(StringResources.GetString(922903636), bool.FalseString);
		}
		else
		{
			licDetails.Add(StringResources.GetString(922904277), SystemInfo.CurrentUserIdentity());
			licDetails.Add(StringResources.GetString(922903636), bool.TrueString);
		}

		licDetails.Add(StringResources.GetString(922903620), SystemInfo.MachineName());
		licDetails.Add(StringResources.GetString(922903602), SystemInfo.IsVirtualMachine().ToString());
		// The OS name and architecture are joined into one value with a separator between them.
		licDetails.Add(StringResources.GetString(922903579), SystemInfo.OsName() + StringResources.GetString(923160859) + SystemInfo.OsArchitecture());
		licDetails.Add(StringResources.GetString(922903557), SystemInfo.BiosManufacturer());
		licDetails.Add(StringResources.GetString(922903538), SystemInfo.BoardManufacturer());
		licDetails.Add(StringResources.GetString(922903526), SystemInfo.CpuName());
		licDetails.Add(StringResources.GetString(922903506), SystemInfo.TotalMemory());
		licDetails.Add(StringResources.GetString(922903485), SystemInfo.CpuProcessorId());
		licDetails.Add(StringResources.GetString(922903467), SystemInfo.BiosSerialNumber());
		licDetails.Add(StringResources.GetString(922903444), SystemInfo.DiskSerialNumber());

		var videoNames = SystemInfo.VideoNames();
		// Each adapter index i adds four keys made of a prefix plus i. The four per-adapter lists
		// are read at i, so they must be at least as long as the name list.
		if (videoNames != null)
		{
			licDetails.Add(StringResources.GetString(922903420), videoNames.Count.ToString());
			for (int i = 0; i < videoNames.Count; i++)
			{
				_ = videoNames[i];

				licDetails.Add($"{StringResources.GetString(922903400)}{i}", SystemInfo.VideoManufacturers()[i]);
				licDetails.Add($"{StringResources.GetString(922903374)}{i}", SystemInfo.VideoProcessors()[i]);
				licDetails.Add($"{StringResources.GetString(922903352)}{i}", SystemInfo.VideoMemory()[i]);
				licDetails.Add($"{StringResources.GetString(922903332)}{i}", SystemInfo.VideoDescriptions()[i]);
			}
		}

		var arrMods = SystemInfo.NetworkInterfaces();

		// Add throws on a key that already exists, so the caller's dictionary must not hold any of
		// these keys beforehand.
		licDetails.Add(StringResources.GetString(922903307), arrMods.Count.ToString());

		for (int i = 0; i < arrMods.Count; i++)
		{
			// Each interface entry is read at indexes 0 to 4, so it must hold at least five
			// values.
			licDetails.Add($"{StringResources.GetString(922903278)}{i}", arrMods[i][0]);
			licDetails.Add($"{StringResources.GetString(922903264)}{i}", arrMods[i][1]);
			licDetails.Add($"{StringResources.GetString(922903250)}{i}", arrMods[i][2]);
			licDetails.Add($"{StringResources.GetString(922903229)}{i}", arrMods[i][3]);
			licDetails.Add($"{StringResources.GetString(922903209)}{i}", arrMods[i][4]);
		}
	}

	internal double[] LoadWeights()
	{
		object[] args = new object[] { this };
		// The instance goes first in the argument array. The dispatcher's result is cast to
		// double[], so any other type throws InvalidCastException.
		return (double[])EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "J&9%;a2Z(U", args);
	}

	internal void SaveWeights()
	{
		object[] args = new object[] { this };
		EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "f##8=a2Z(@", args);
	}

	internal Task DelayAsync(TimeSpan delay)
	{
		object[] args = new object[] { this, delay };
		return (Task)EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "J&9%;a2Z(P", args);
	}

	private Task SendAsync(ActivationMode mode, TimeSpan delay)
	{
		object[] args = new object[] { this, mode, delay };
		return (Task)EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "4i5%Na2Z(^", args);
	}

	private Task ReadAsync(HttpResponseMessage response, ActivationMode mode)
	{
		object[] args = new object[] { this, response, mode };
		return (Task)EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "p;=_^a2Z*D", args);
	}

	internal Task<HttpResponseMessage> PostAsync(string url, object content, TimeSpan timeout)
	{
		object[] args = new object[] { this, url, content, timeout };
		return (Task<HttpResponseMessage>)EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "`P]O-a2Z*I", args);
	}

	internal Task FetchAsync()
	{
		object[] args = new object[] { this };
		return (Task)EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "7DlsWa2Z*\\", args);
	}

	internal Task PollAsync()
	{
		object[] args = new object[] { this };
		return (Task)EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "ahts1a2Z*d", args);
	}

	internal Task<(bool, string)> ValidateAsync()
	{
		object[] args = new object[] { this };
		return (Task<(bool, string)>)EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), ".Ds!;a2Z*j", args);
	}

	internal void ApplyUpdates()
	{
		object[] args = new object[] { this };
		EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "YJS,ka2Z(A", args);
	}

	internal void ResetState()
	{
		object[] args = new object[] { this };
		EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "M8I*Ea2Z(C", args);
	}

	internal bool TryProcess(bool setValue, out bool value)
	{
		// The third slot starts as false and carries the out value back from the dispatcher.
		object[] args = new object[] { this, setValue, false };
		var cache = EventLogger.GetInstance();
		var stream = EventLogger.GetTarget();
		try
		{
			return (bool)cache.Invoke(stream, "5f1@Qa2Z*L", args);
		}
		finally
		{
			// Reading it in finally assigns the out parameter even when the call throws. It stays
			// false if the dispatcher leaves the slot unchanged.
			value = (bool)args[2];
		}
	}

	private async Task RunDelayAsync()
	{
		// ConfigureAwait(false) lets the wait resume off the caller's context, which RunRetryAsync
		// does not do.
		await DelayAsync(AppPaths.RequestTimeout).ConfigureAwait(false);
	}

	internal async Task RunRetryAsync()
	{
		// This waits the retry interval and resumes on the captured context.
		await DelayAsync(AppPaths.RetryInterval);
	}
}
