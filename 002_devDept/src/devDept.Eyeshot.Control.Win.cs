/*
 * Describes the host operating system, tracks a usage-time licence's expiry, collects indexed
 * triangles into a mesh, and parses scale records. OperatingSystemInfo.Detect builds one
 * descriptor from MachineInfo, Environment and native calls, and GetCurrent caches it. Matches
 * treats its argument as a pattern in which unset parts match anything, and ReadXml/WriteXml
 * round-trip the same fields as attributes. ExpirationTimer re-arms a one-shot timer against its
 * UsageTimeLimit until the limit passes, then raises Expired. ScaleRecord links to a MatrixRecord
 * in two Resolve calls and writes one report line through GeometryExporter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;
using ZaltaVex.Licensing.v5;
using devDept.Diagnostic;
using devDept.Geometry;

/// <summary>
/// Mutable OS descriptor whose setters raise change notifications until IChangeNotifier.Reset
/// freezes it, after which every setter throws.
/// </summary>
internal sealed class OperatingSystemInfo : IChangeNotifier {
	/// <summary>
	/// Set only by IChangeNotifier.Reset and checked by EnsureNotFrozen in each setter; ReadXml
	/// assigns fields directly and bypasses it.
	/// </summary>
	private bool frozen;
	private ItemChangedHandler changed;
	private Version version;
	private String productName;
	private WindowsVersion family;
	private OSEditions editions;
	/// <summary>
	/// Lazily filled by GetCurrent; stays null until the first call.
	/// </summary>
	private static OperatingSystemInfo current;
	
	public OperatingSystemInfo ( ) {
	}

	/// <summary>
	/// Lock-free add: if another thread swaps the delegate between the read and CompareExchange,
	/// the loop retries with the newer value, so no concurrent subscription is lost.
	/// </summary>
	public void Subscribe ( ItemChangedHandler value ) {
		ItemChangedHandler location = this.changed;
		ItemChangedHandler handler;
		do {
			handler = location;
			ItemChangedHandler combined = (ItemChangedHandler)Delegate.Combine(handler, value);
			location = Interlocked.CompareExchange<ItemChangedHandler>(ref this.changed, combined, handler);
		}
		while ((object)location != (object)handler);
	}

	/// <summary>
	/// Same retry loop as Subscribe, using Delegate.Remove; removing an absent handler leaves the
	/// list unchanged.
	/// </summary>
	public void Unsubscribe ( ItemChangedHandler value ) {
		ItemChangedHandler location = this.changed;
		ItemChangedHandler handler;
		do {
			handler = location;
			ItemChangedHandler remaining = (ItemChangedHandler)Delegate.Remove(handler, value);
			location = Interlocked.CompareExchange<ItemChangedHandler>(ref this.changed, remaining, handler);
		}
		while ((object)location != (object)handler);
	}

	private void OnChanged ( String propertyName ) {
		if (this.changed != null) {
			this.changed(this, new ChangedEventArgs(propertyName, (Object)this));
		}
	}

	public Version GetVersion ( ) {
		return this.version;
	}

	public void SetVersion ( Version value ) {
		this.EnsureNotFrozen();
		// Version and String both compare by value, so setting an equal value raises no
		// notification.
		if (this.version != value) {
			this.version = value;
			this.OnChanged(StringTable.Get(-908924525));
		}
	}

	public String GetProductName ( ) {
		return this.productName;
	}

	public void SetProductName ( String value ) {
		this.EnsureNotFrozen();
		if (this.productName != value) {
			this.productName = value;
			this.OnChanged(StringTable.Get(-908934515));
		}
	}

	public WindowsVersion GetFamily ( ) {
		return this.family;
	}

	public void SetFamily ( WindowsVersion value ) {
		this.EnsureNotFrozen();
		if (this.family != value) {
			this.family = value;
			this.OnChanged(StringTable.Get(-908934401));
		}
	}

	public OSEditions GetEditions ( ) {
		return this.editions;
	}

	public void SetEditions ( OSEditions value ) {
		this.EnsureNotFrozen();
		if (this.editions != value) {
			this.editions = value;
			this.OnChanged(StringTable.Get(-908934419));
		}
	}

	/// <summary>
	/// Double-checked lookup: the lock on CachingLicenseProvider.syncRoot makes concurrent first
	/// callers run Detect once and share the result.
	/// </summary>
	public static OperatingSystemInfo GetCurrent ( ) {
		if (OperatingSystemInfo.current == null) {
			lock (CachingLicenseProvider.syncRoot) {
				if (OperatingSystemInfo.current == null) {
					OperatingSystemInfo.current = OperatingSystemInfo.Detect();
				}
			}
		}
		return OperatingSystemInfo.current;
	}

	/// <summary>
	/// Fills a new descriptor in order: version, then on NT the edition flags, product name and
	/// family, and finally the bitness flag.
	/// </summary>
	private static OperatingSystemInfo Detect ( ) {
		OperatingSystemInfo operatingSystemInfo = new OperatingSystemInfo();
		bool versionKnown = false;
		try {
			operatingSystemInfo.version = new Version(MachineInfo.OsVersion);
			versionKnown = true;
		}
		catch (Exception exception) {
			if (LicenseValidator.IsLoggingEnabled()) {
				Logger.Instance.Warn(StringTable.Get(-908934429), exception, Array.Empty<Object>());
			}
			// If MachineInfo.OsVersion cannot be parsed, the runtime's reported version is used,
			// so version is non-null before the switch reads Major.
			operatingSystemInfo.version = Environment.OSVersion.Version;
			versionKnown = true;
		}
		finally {
			if (LicenseValidator.IsLoggingEnabled()) {
				if (versionKnown) {
					Logger.Instance.Info(StringTable.Get(-908934892) + operatingSystemInfo.version?.ToString(), Array.Empty<Object>());
				}
				else {
					Logger.Instance.Error(StringTable.Get(-908934827), (Exception)null, Array.Empty<Object>());
				}
			}
		}
		switch (Environment.OSVersion.Platform) {
			case PlatformID.Win32NT: {
				// NT 3 and 4 skip the native query, so they get no edition flags apart from
				// bitness and keep a null product name.
				if (operatingSystemInfo.version.Major > 4) {
					// The first two bytes hold the buffer size little-endian: 28 + 1×256 = 284,
					// matching the array length; the array is pinned so the native pointer stays
					// valid during the call.
					Byte[] numArray = new Byte[284];
					numArray[0] = 28;
					numArray[1] = 1;
					GCHandle gCHandle = GCHandle.Alloc(numArray, GCHandleType.Pinned);
					try {
						if (!NativeMethods.GetVersionEx(gCHandle.AddrOfPinnedObject())) {
							// Retry declares size 20 + 256 = 276; after that call bytes 280–283
							// stay zero, so no product type matches and the Home test fails,
							// leading to Professional.
							numArray[0] = 20;
							numArray[1] = 1;
							NativeMethods.GetVersionEx(gCHandle.AddrOfPinnedObject());
						}
					}
					finally {
						gCHandle.Free();
					}
					// For major 10 and above the version from MachineInfo is kept; below that,
					// major, minor and build are read as Int32 values at offsets 4, 8 and 12 of
					// the buffer.
					if (operatingSystemInfo.version.Major < 10) {
						Int32 major = BitConverter.ToInt32(numArray, 4);
						Int32 minor = BitConverter.ToInt32(numArray, 8);
						Int32 build = BitConverter.ToInt32(numArray, 12);
						operatingSystemInfo.version = new Version(major, minor, build);
					}
					// Product type byte: 1 sets Workstation, 2 DomainController, 3 Server; other
					// values add no flag.
					Byte productType = numArray[282];
					switch (productType) {
						case 1: {
							operatingSystemInfo.editions |= OSEditions.Workstation;
							break;
						}
						case 2: {
							operatingSystemInfo.editions |= OSEditions.DomainController;
							break;
						}
						case 3: {
							operatingSystemInfo.editions |= OSEditions.Server;
							break;
						}
					}
					// Home comes from bit 512 of the 16-bit value at offset 280; without it,
					// Professional is added only when neither Server nor DomainController is set.
					if ((BitConverter.ToInt16(numArray, 280) & 512) != 0) {
						operatingSystemInfo.editions |= OSEditions.Home;
					}
					else if ((operatingSystemInfo.editions & (OSEditions.Server | OSEditions.DomainController)) == 0) {
						operatingSystemInfo.editions |= OSEditions.Professional;
					}
					// The name starts at offset 20 as UTF-16; the scan stops at the first zero
					// byte at an even offset, and with none found all 256 bytes (128 characters)
					// are decoded.
					Int32 length = 256;
					for (Int32 offset = 20; offset < 276; offset += 2) {
						if (numArray[offset] == 0) {
							length = offset - 20;
							break;
						}
					}
					operatingSystemInfo.productName = Encoding.Unicode.GetString(numArray, 20, length);
					// Nonzero results from GetSystemMetrics with 87 and 86 add MediaCenter and
					// TabletPC respectively.
					if (NativeMethods.GetSystemMetrics(87) != 0) {
						operatingSystemInfo.editions |= OSEditions.MediaCenter;
					}
					if (NativeMethods.GetSystemMetrics(86) != 0) {
						operatingSystemInfo.editions |= OSEditions.TabletPC;
					}
				}
				// Family comes from major and minor, with the Workstation flag separating client
				// from server where both share a number; majors not listed leave family NotSet.
				switch (operatingSystemInfo.version.Major) {
					case 3:
					case 4: {
						operatingSystemInfo.family = WindowsVersion.WindowsNT;
						break;
					}
					case 5: {
						Int32 minor = operatingSystemInfo.GetVersion().Minor;
						switch (minor) {
							case 0: {
								operatingSystemInfo.family = WindowsVersion.Windows2000;
								break;
							}
							case 1: {
								operatingSystemInfo.family = WindowsVersion.WindowsXP;
								break;
							}
							case 2: {
								if ((operatingSystemInfo.editions & OSEditions.Workstation) != 0) {
									operatingSystemInfo.family = WindowsVersion.WindowsXP;
								}
								else {
									operatingSystemInfo.family = WindowsVersion.Windows2003;
								}
								break;
							}
						}
						break;
					}
					case 6: {
						Int32 minor = operatingSystemInfo.GetVersion().Minor;
						switch (minor) {
							case 1: {
								operatingSystemInfo.family = WindowsVersion.Windows7;
								break;
							}
							case 2: {
								if ((operatingSystemInfo.editions & OSEditions.Workstation) != 0) {
									operatingSystemInfo.family = WindowsVersion.Windows8;
								}
								else {
									operatingSystemInfo.family = WindowsVersion.Windows2012;
								}
								break;
							}
							default: {
								if ((operatingSystemInfo.editions & OSEditions.Workstation) != 0) {
									operatingSystemInfo.family = WindowsVersion.WindowsVista;
								}
								else {
									operatingSystemInfo.family = WindowsVersion.Windows2008;
								}
								break;
							}
						}
						break;
					}
					case 10: {
						if ((operatingSystemInfo.editions & OSEditions.Workstation) != 0) {
							operatingSystemInfo.family = WindowsVersion.Windows10;
						}
						else {
							operatingSystemInfo.family = WindowsVersion.Windows2016;
						}
						break;
					}
				}
				break;
			}
			case PlatformID.Win32Windows: {
				operatingSystemInfo.family = WindowsVersion.Windows9x;
				break;
			}
			case PlatformID.WinCE: {
				operatingSystemInfo.family = WindowsVersion.WindowsCE;
				break;
			}
			case PlatformID.Win32S: {
				operatingSystemInfo.family = WindowsVersion.Windows32s;
				break;
			}
		}
		// A 64-bit process is always SixtyFourBit; a 32-bit process counts as SixtyFourBit only
		// when the named environment variable exists, otherwise ThirtyTwoBit.
		if (IntPtr.Size == 8) {
			operatingSystemInfo.editions |= OSEditions.SixtyFourBit;
		}
		else if (Environment.GetEnvironmentVariable(StringTable.Get(-908934763)) != null) {
			operatingSystemInfo.editions |= OSEditions.SixtyFourBit;
		}
		else {
			operatingSystemInfo.editions |= OSEditions.ThirtyTwoBit;
		}
		return operatingSystemInfo;
	}

	/// <summary>
	/// Checks this descriptor against a pattern: each part is compared only when set on both sides
	/// (family, editions, version) or on the pattern (product name).
	/// </summary>
	public Boolean Matches ( OperatingSystemInfo other ) {
		if ((int)this.family != 0 && (int)other.family != 0 && this.family != other.family) {
			return false;
		}
		if (this.editions != OSEditions.NotSet && other.editions != OSEditions.NotSet) {
			// Every flag set on the pattern must also be set here; extra flags here are allowed,
			// e.g. pattern Workstation matches Workstation|SixtyFourBit.
			foreach (Int32 num in Enum.GetValues(typeof(OSEditions))) {
				if (((int)other.editions & num) != 0 && ((int)this.editions & num) == 0) {
					return false;
				}
			}
		}
		if (this.version != null && other.version != null) {
			if (this.version.Major != other.version.Major) {
				return false;
			}
			// System.Version reports an unspecified minor or build as -1, so pattern "6.1" matches
			// 6.1.7601 while major must always agree.
			if (other.version.Minor > -1 && this.version.Minor != other.version.Minor) {
				return false;
			}
			if (other.version.Build > -1 && this.version.Build != other.version.Build) {
				return false;
			}
		}
		// Product name compares case-insensitively; a pattern with a name never matches a
		// descriptor without one.
		if (other.productName != null && (this.productName == null || String.Compare(this.productName, other.productName, true) != 0)) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Builds family text, edition suffixes, bitness, product name, then a bracketed version.
	/// </summary>
	public override String ToString ( ) {
		StringBuilder stringBuilder = new StringBuilder(200);
		switch (this.family) {
			case WindowsVersion.NotSet: {
				stringBuilder.Append(StringTable.Get(-908934662));
				break;
			}
			case WindowsVersion.Unknown: {
				stringBuilder.Append(StringTable.Get(-908934677));
				break;
			}
			case WindowsVersion.Windows32s: {
				stringBuilder.Append(StringTable.Get(-908934690));
				break;
			}
			case WindowsVersion.Windows9x: {
				stringBuilder.Append(StringTable.Get(-908934712));
				break;
			}
			case WindowsVersion.WindowsCE: {
				stringBuilder.Append(StringTable.Get(-908935111));
				break;
			}
			case WindowsVersion.WindowsNT: {
				stringBuilder.Append(StringTable.Get(-908935126));
				break;
			}
			case WindowsVersion.Windows2000: {
				stringBuilder.Append(StringTable.Get(-908935141));
				break;
			}
			case WindowsVersion.WindowsXP: {
				stringBuilder.Append(StringTable.Get(-908935162));
				break;
			}
			case WindowsVersion.Windows2003: {
				stringBuilder.Append(StringTable.Get(-908935049));
				break;
			}
			case WindowsVersion.WindowsVista: {
				stringBuilder.Append(StringTable.Get(-908935070));
				break;
			}
			case WindowsVersion.Windows7: {
				stringBuilder.Append(StringTable.Get(-908935090));
				break;
			}
			case WindowsVersion.Windows2008: {
				stringBuilder.Append(StringTable.Get(-908934978));
				break;
			}
			case WindowsVersion.Windows8: {
				stringBuilder.Append(StringTable.Get(-908935008));
				break;
			}
			case WindowsVersion.Windows2012: {
				stringBuilder.Append(StringTable.Get(-908935024));
				break;
			}
			case WindowsVersion.Windows10: {
				stringBuilder.Append(StringTable.Get(-908934918));
				break;
			}
			case WindowsVersion.Windows2016: {
				stringBuilder.Append(StringTable.Get(-908934933));
				break;
			}
			default: {
				stringBuilder.Append(StringTable.Get(-908934963));
				break;
			}
		}
		if ((int)this.family < 96) {
			if ((this.editions & OSEditions.Home) != 0) {
				stringBuilder.Append(StringTable.Get(-908933320));
			}
			if ((this.editions & OSEditions.Professional) != 0) {
				stringBuilder.Append(StringTable.Get(-908933332));
			}
			if ((this.editions & (OSEditions.Server | OSEditions.DomainController)) != 0) {
				stringBuilder.Append(StringTable.Get(-908933352));
			}
			if ((this.editions & OSEditions.TabletPC) != 0) {
				stringBuilder.Append(StringTable.Get(-908933362));
			}
			if ((this.editions & OSEditions.MediaCenter) != 0) {
				stringBuilder.Append(StringTable.Get(-908933249));
			}
		}
		if ((this.editions & (OSEditions.Server | OSEditions.DomainController)) != 0) {
			stringBuilder.Append(StringTable.Get(-908933352));
		}
		if ((this.editions & OSEditions.ThirtyTwoBit) != 0) {
			stringBuilder.Append(StringTable.Get(-908933269));
		}
		if ((this.editions & OSEditions.SixtyFourBit) != 0) {
			stringBuilder.Append(StringTable.Get(-908933287));
		}
		if (this.productName != null && this.productName.Length > 0) {
			stringBuilder.Append(' ');
			stringBuilder.Append(this.productName);
		}
		// Version is shown only for major above zero; minor and build are added only when defined
		// (above -1), e.g. 6.1 prints major, '.', minor and ']' with no build.
		if (this.version != null && this.version.Major > 0) {
			stringBuilder.Append(StringTable.Get(-908933297));
			stringBuilder.Append(this.version.Major);
			if (this.version.Minor > -1) {
				stringBuilder.Append('.');
				stringBuilder.Append(this.version.Minor);
				if (this.version.Build > -1) {
					stringBuilder.Append(StringTable.Get(-908933312));
					stringBuilder.Append(this.version.Build);
				}
			}
			stringBuilder.Append(']');
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Writes family and editions as their integer values and omits each part that is unset, so
	/// ReadXml restores it as unset.
	/// </summary>
	public Boolean WriteXml ( XmlWriter writer ) {
		writer.WriteStartElement(StringTable.Get(-908934498));
		if ((int)this.family != 0) {
			writer.WriteAttributeString(StringTable.Get(-908932399), ((Int32)this.family).ToString());
		}
		if (this.editions != OSEditions.NotSet) {
			writer.WriteAttributeString(StringTable.Get(-908932409), ((Int32)this.editions).ToString());
		}
		if (this.version != null && this.version.Major > 0) {
			writer.WriteAttributeString(StringTable.Get(-908932811), this.version.ToString());
		}
		if (this.productName != null && this.productName.Length > 0) {
			writer.WriteAttributeString(StringTable.Get(-908932821), this.productName);
		}
		writer.WriteEndElement();
		return true;
	}

	/// <summary>
	/// Resets family, editions and version first so attributes absent from the element leave them
	/// unset; productName becomes null when its attribute is missing.
	/// </summary>
	public Boolean ReadXml ( XmlReader reader ) {
		this.family = WindowsVersion.NotSet;
		this.editions = OSEditions.NotSet;
		this.version = null;
		String attribute = reader.GetAttribute(StringTable.Get(-908932399));
		if (attribute != null) {
			this.family = (WindowsVersion)SupportUtilities.ParseDigits(attribute);
		}
		attribute = reader.GetAttribute(StringTable.Get(-908932409));
		if (attribute != null) {
			this.editions = (OSEditions)SupportUtilities.ParseDigits(attribute);
		}
		attribute = reader.GetAttribute(StringTable.Get(-908932811));
		if (attribute != null) {
			this.version = new Version(attribute);
		}
		this.productName = reader.GetAttribute(StringTable.Get(-908932821));
		// Advances past the current element so the caller's reader is positioned on the following
		// node.
		reader.Read();
		return true;
	}

	/// <summary>
	/// Freezing is one-way: nothing in this class clears the flag.
	/// </summary>
	void IChangeNotifier.Reset ( ) {
		this.frozen = true;
	}

	private void EnsureNotFrozen ( ) {
		if (this.frozen) {
			throw new LicensingException(StringTable.Get(-908950357), new Object[]
			{
				StringTable.Get(-908934498)
			});
		}
	}
}

/// <summary>
/// Keeps each added IndexLine2 in insertion order and builds a matching triangle in mesh from the
/// referenced points.
/// </summary>
internal sealed class IndexLineCollector : IDisposable {
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public LinkedList<IndexLine2> Lines = new LinkedList<IndexLine2>();
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public MeshBuilder mesh = new MeshBuilder();
	
	public IndexLineCollector ( ) {
	}

	public void Dispose ( ) {
	}

	/// <summary>
	/// The line is appended before its V1, V2 and V3 indices are looked up in list, so a failing
	/// lookup leaves the line in Lines without a triangle in mesh.
	/// </summary>
	public void AddLine ( IndexLine2 index, IList<Point3D> list ) {
		this.Lines.AddLast(index);
		Point3D point3D = list[((IndexLine)index).V1];
		Point3D point3D1 = list[((IndexLine)index).V2];
		Point3D point3D2 = list[index.V3];
		this.mesh.AddTriangle(new Distance(point3D.X, point3D.Y, point3D.Z), new Distance(point3D1.X, point3D1.Y, point3D1.Z), new Distance(point3D2.X, point3D2.Y, point3D2.Z));
	}

	public UInt32 GetLineCount ( ) {
		return (UInt32)this.Lines.Count;
	}

	public override String ToString ( ) {
		StringBuilder stringBuilder = new StringBuilder(StringTable.Get(-908640459));
		stringBuilder.Append(this.Lines.Count);
		stringBuilder.Append(StringTable.Get(-908939401));
		return stringBuilder.ToString();
	}
}

/// <summary>
/// Watches one UsageTimeLimit with a one-shot timer, raising Expired once the computed seconds
/// exceed the licence's limit.
/// </summary>
internal sealed class ExpirationTimer : IDisposable {
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Timer timer;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private EventHandler expired;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private UsageTimeLimit license;
	
	/// <summary>
	/// The timer starts before the unload and exit handlers are attached; both handlers read the
	/// current license field.
	/// </summary>
	internal ExpirationTimer ( UsageTimeLimit usageTimeLimit ) {
		this.license = usageTimeLimit;
		this.StartTimer();
		AppDomain.CurrentDomain.DomainUnload += new EventHandler(this.OnDomainUnload);
		AppDomain.CurrentDomain.ProcessExit += new EventHandler(this.OnProcessExit);
	}

	public void AddExpiredHandler ( EventHandler handler ) {
		EventHandler location = this.expired;
		EventHandler eventHandler;
		do {
			eventHandler = location;
			EventHandler combined = (EventHandler)Delegate.Combine(eventHandler, handler);
			location = Interlocked.CompareExchange<EventHandler>(ref this.expired, combined, eventHandler);
		}
		while ((object)location != (object)eventHandler);
	}

	public void RemoveExpiredHandler ( EventHandler handler ) {
		EventHandler location = this.expired;
		EventHandler eventHandler;
		do {
			eventHandler = location;
			EventHandler remaining = (EventHandler)Delegate.Remove(eventHandler, handler);
			location = Interlocked.CompareExchange<EventHandler>(ref this.expired, remaining, eventHandler);
		}
		while ((object)location != (object)eventHandler);
	}

	private void OnExpired ( EventArgs eventArgs ) {
		if (this.expired != null) {
			this.expired(this, eventArgs);
		}
	}

	/// <summary>
	/// Unlike OnDomainUnload, this also requires HasFirstUse before recomputing.
	/// </summary>
	private void OnProcessExit ( Object sender, EventArgs eventArgs ) {
		if (!this.license.IsClosed() && this.license.HasFirstUse()) {
			this.license.ComputeRemainingSeconds();
		}
	}

	private void OnDomainUnload ( Object sender, EventArgs eventArgs ) {
		if (!this.license.IsClosed()) {
			this.license.ComputeRemainingSeconds();
		}
	}

	public UsageTimeLimit GetLicense ( ) {
		return this.license;
	}

	/// <summary>
	/// In SpecificDate mode the stored seconds are returned as is; otherwise remaining = limit −
	/// computed, floored at 0, e.g. 3600 − 1000 = 2600 s.
	/// </summary>
	public TimeSpan GetRemainingTime ( ) {
		if (this.license.GetMode() == TrialCountMode.SpecificDate) {
			return TimeSpan.FromSeconds((Double)this.license.GetRemainingSecondsLong());
		}
		return TimeSpan.FromSeconds((Double)Math.Max(0L, this.license.GetRemainingSecondsLong() - this.license.ComputeRemainingSeconds()));
	}

	public TimeSpan GetLifetime ( ) {
		return TimeSpan.FromSeconds((Double)this.license.GetRemainingSecondsLong());
	}

	public TimeSpan GetElapsedTime ( ) {
		return TimeSpan.FromSeconds((Double)this.license.ComputeRemainingSeconds());
	}

	private void StartTimer ( ) {
		// A period of -1 disables repetition; OnTimerTick re-arms the timer itself with a fresh
		// due time.
		this.timer = new Timer(new TimerCallback(this.OnTimerTick), null, this.GetDueTime(), -1);
	}

	/// <summary>
	/// Expiry fires only when computed seconds strictly exceed the limit; equal values re-arm the
	/// timer, and once remaining time reaches 0 the due time is 0.
	/// </summary>
	private void OnTimerTick ( Object state ) {
		if (this.license.ComputeRemainingSeconds() > this.license.GetRemainingSecondsLong()) {
			this.OnExpired(EventArgs.Empty);
			this.Dispose();
			return;
		}
		this.timer.Change(this.GetDueTime(), -1);
	}

	/// <summary>
	/// Caps the delay at 86,400,000 ms (one day), so long remaining times are rechecked daily and
	/// the cast stays inside Int32 range.
	/// </summary>
	private Int32 GetDueTime ( ) {
		return (Int32)Math.Min(this.GetRemainingTime().TotalMilliseconds, 86400000d);
	}

	internal void Close ( ) {
		this.Dispose();
	}

	/// <summary>
	/// Replaces the watched licence without re-arming; the next tick and later handler calls use
	/// the new one.
	/// </summary>
	internal void SetLicense ( UsageTimeLimit usageTimeLimit ) {
		this.license = usageTimeLimit;
	}

	/// <summary>
	/// Asks CachingLicenseProvider for a licence using the currently watched UsageTimeLimit.
	/// </summary>
	public ProductLicense ResolveService ( Object instance, Type type, ElementSettings settings ) {
		return CachingLicenseProvider.RequestLicenseFromProvider(this.license, StringTable.Get(-908950592), instance, type, settings, null);
	}

	public void Dispose ( ) {
		if (ArgumentGuard.IsEnabled()) {
			if (this.timer != null) {
				this.timer.Dispose();
			}
			this.timer = null;
		}
	}
}

/// <summary>
/// Record holding a scale factor and the MatrixRecord it applies to, found by id in the shared
/// registry.
/// </summary>
internal sealed class ScaleRecord : CachedNode {
	internal Double scale;
	internal MatrixRecord source;
	private Int32 targetId;
	
	/// <summary>
	/// Resolve runs once here, which only parses the body; a later Resolve call is needed to link
	/// source.
	/// </summary>
	internal ScaleRecord ( Int32 id, String body, String name, Hashtable registry ) : base(id, body, name, registry) {
		this.targetId = -1;
		this.scale = 0;
		this.source = null;
		this.Resolve();
	}

	internal ScaleRecord ( MatrixRecord matrixRecord, Double value ) {
		this.source = matrixRecord;
		this.scale = value;
	}

	/// <summary>
	/// State machine: Unparsed parses the body into Parsed, Parsed links source into Resolved, and
	/// IsActive ends true only when source is linked.
	/// </summary>
	internal override void Resolve ( ) {
		this.IsActive = false;
		switch (this.Kind) {
			case ParseState2.Unparsed: {
				String str = this.Body;
				// Drops characters from the front while the token still occurs, removing
				// everything up to and including its last occurrence.
				Int32 num = str.IndexOf(StringTable.Get(-908939393));
				while (num > -1) {
					str = str.Remove(0, 1);
					num = str.IndexOf(StringTable.Get(-908939393));
				}
				// Removes every occurrence of this second token from what remains.
				num = str.IndexOf(StringTable.Get(-908939401));
				while (num > -1) {
					str = str.Remove(num, 1);
					num = str.IndexOf(StringTable.Get(-908939401));
				}
				String str1 = String.Empty;
				// First field, trimmed and with its first character removed, is the target id; a
				// non-numeric id becomes -1, which is still looked up later. The second field is
				// parsed as the scale.
				ArgumentText.SplitFirstField(ref str, ref str1);
				str1 = str1.Trim();
				str1 = str1.Remove(0, 1);
				if (!Int32.TryParse(str1, out this.targetId)) {
					this.targetId = -1;
				}
				String str2 = String.Empty;
				ArgumentText.SplitFirstField(ref str, ref str2);
				str2 = str2.Trim();
				this.scale = Utility.DoubleParse(str2);
				this.IsActive = false;
				this.Kind = ParseState2.Parsed;
				return;
			}
			case ParseState2.Parsed: {
				// If no MatrixRecord has targetId, the state stays Parsed and inactive, so a later
				// Resolve retries the lookup.
				this.source = this.FindById(this.targetId, this.Registry) as MatrixRecord;
				if (this.source != null) {
					this.IsActive = true;
					this.Kind = ParseState2.Resolved;
					return;
				}
				break;
			}
			case ParseState2.Resolved: {
				this.IsActive = true;
				break;
			}
		}
	}

	/// <summary>
	/// Needs source set, either by Resolve or the second constructor; source.Emit supplies the
	/// index referenced in the written line, and the WriteLabel result is returned.
	/// </summary>
	internal Int32 WriteReport ( ) {
		Double num = this.scale;
		Int32 index = this.source.Emit();
		String empty = String.Empty;
		Int32 result = GeometryExporter.WriteLabel(StringTable.Get(-908859298), ref empty);
		// The scale is formatted with the invariant culture, so the decimal separator is the same
		// on every system locale.
		String text = String.Format(StringTable.Get(-908858999), index, num.ToString(StringTable.Get(-908884892), CultureInfo.InvariantCulture.NumberFormat));
		empty += text;
		GeometryExporter.GetWriter().WriteLine(empty);
		return result;
	}
}
