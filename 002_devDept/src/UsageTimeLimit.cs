/*
 * Enforces a time-limited trial on a license feature and reports how much of it is left. The usage
 * count holds the limit, either as seconds of allowed use in the counting modes or as hours after
 * BaseDate in SpecificDate mode. ComputeRemainingSeconds measures the time already used and
 * persists a start time or a running total under a key chosen per mode. IsStillValid compares that
 * figure with GetRemainingSecondsLong, and Validate, ValidateTree and GetStatus decide validity
 * through it. GetNow, IsClockConsistent and RecordCheckTime look for a clock set backwards.
 * firstUseTime must be set, by Initialize or IsStillValid, before ComputeRemainingSeconds is
 * called.
 */
using System;
using System.Collections;
using System.IO;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Text;

/// <summary>
/// The timer field is not serialized, so after deserialization GetTracker fetches or creates it
/// again.
/// </summary>
[Serializable()]
internal sealed class UsageTimeLimit : FeatureBase {
	/// <summary>
	/// One tracker is shared per license through the license state cache, keyed by Id() plus a
	/// fixed suffix.
	/// </summary>
	[NonSerialized()]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ExpirationTimer timer;

	/// <summary>
	/// Built once by EnsureStorageKey from a fixed prefix and the mode number, and not rebuilt
	/// while it is non-null.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string storageKey;

	/// <summary>
	/// GetNow runs its file-timestamp check when this is a multiple of five, and increments it only
	/// inside that check.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int clockCheckCounter;

	/// <summary>
	/// MinValue means no first use has been recorded yet, which HasFirstUse tests and
	/// ComputeRemainingSeconds rejects.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private DateTime firstUseTime = DateTime.MinValue;

	/// <summary>
	/// Added to UtcNow in GetNow. It is set from the context's time whenever the options carry a
	/// network time.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal TimeSpan clockOffset = TimeSpan.Zero;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private TrialCountMode mode = TrialCountMode.FromFirstUse;

	/// <summary>
	/// Cumulative mode adds the time elapsed since this moment to its persisted total. MinValue
	/// means it has not been seeded from firstUseTime yet.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private DateTime lastCheckTime = DateTime.MinValue;

	public UsageTimeLimit() {
	}

	/// <summary>
	/// Origin for SpecificDate mode, whose end is BaseDate plus the usage count in hours.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly DateTime BaseDate = SupportUtilities.ParseUtcTimestamp(StringTable.GetString(-908984023));

	/// <summary>
	/// Takes one last measurement before disposal so Cumulative mode stores the final interval, but
	/// only once a check has run. The base cleanup runs in finally even if that measurement throws.
	/// </summary>
	protected override void DisposeCore(bool disposing) {
		try {
			if (disposing) {
				if (GetLicense() != null && lastCheckTime != DateTime.MinValue) {
					ComputeRemainingSeconds();
				}
				if (timer != null) {
					timer.Dispose();
					timer = null;
				}
			}
		}
		finally {
			base.DisposeCore(disposing);
		}
	}

	public bool HasFirstUse() {
		return firstUseTime != DateTime.MinValue;
	}

	[SpecialName()]
	public override string GetTypeTag() {
		return ResourceFormatter.Format(StringTable.GetString(-908984045), Array.Empty<object>());
	}

	[SpecialName()]
	public override string GetName2() {
		return StringTable.GetString(-908921307);
	}

	public TrialCountMode GetMode() {
		return mode;
	}

	public void SetMode(TrialCountMode value) {
		EnsureEditable();
		if (mode != value) {
			mode = value;
			OnPropertyChanged(StringTable.GetString(-908983952));
		}
	}

	/// <summary>
	/// Returns the raw usage count: hours after BaseDate in SpecificDate mode, otherwise a limit in
	/// seconds, as SetRemainingDays multiplies days by 86400.
	/// </summary>
	public int GetElapsedHours() {
		return ((ILicenseInfo)this).GetUsageCount();
	}

	/// <summary>
	/// Rejects negatives and notifies only on a real change. For example, SetRemainingDays(30)
	/// stores 2,592,000.
	/// </summary>
	public void SetElapsedHours(int value) {
		EnsureEditable();
		if (value < 0) {
			throw new ArgumentOutOfRangeException(StringTable.GetString(-908921307), (object)value, ResourceFormatter.Format(StringTable.GetString(-908983972), new object[]{StringTable.GetString(-908921307), 0}));
		}
		if (((ILicenseInfo)this).GetUsageCount() != value) {
			((ILicenseInfo)this).SetUsageCount(value);
			OnPropertyChanged(StringTable.GetString(-908921307));
		}
	}

	/// <summary>
	/// Throws instead of truncating when the value exceeds int.MaxValue.
	/// </summary>
	public int GetRemainingSeconds() {
		long seconds = GetRemainingSecondsLong();
		if (seconds > 2147483647L) {
			throw new LicensingException(StringTable.GetString(-908983996));
		}
		return (int)seconds;
	}

	/// <summary>
	/// Counting modes return the stored limit unchanged. SpecificDate returns the seconds from
	/// GetNow to the target, clamped at zero: a target two hours ahead gives 7200, and a count of
	/// zero gives 0.
	/// </summary>
	public long GetRemainingSecondsLong() {
		long num = (long)((ILicenseInfo)this).GetUsageCount();
		if (mode == TrialCountMode.SpecificDate) {
			if (GetElapsedHours() == 0) {
				num = 0L;
			} else {
				DateTime t = BaseDate.AddHours((double)GetElapsedHours());
				TimeSpan t2 = t - (DateTime)GetNow();
				num = (long)t2.TotalSeconds;
				if (num < 0L) {
					num = 0L;
				}
			}
		}
		return num;
	}

	/// <summary>
	/// Floors the count in days, so in counting modes 200,000 seconds gives 2.
	/// </summary>
	public int GetRemainingDays() {
		if (mode == TrialCountMode.SpecificDate) {
			return (int)System.Math.Floor((double)GetElapsedHours() / 1440.0);
		}
		return (int)System.Math.Floor((double)GetElapsedHours() / 86400.0);
	}

	public void SetRemainingDays(int value) {
		SetElapsedHours(value * 86400);
	}

	public DateTime GetSpecificDate() {
		if (mode != TrialCountMode.SpecificDate) {
			throw new LicensingException(StringTable.GetString(-908983901));
		}
		return BaseDate.AddHours((double)GetElapsedHours());
	}

	/// <summary>
	/// Switches the mode directly, with no EnsureEditable call or notification for the mode itself,
	/// then stores whole UTC hours after BaseDate. For example, 36.5 hours is truncated to 36.
	/// </summary>
	public void SetSpecificDate(DateTime value) {
		mode = TrialCountMode.SpecificDate;
		SetElapsedHours((int)(value.ToUniversalTime() - BaseDate).TotalHours);
	}

	[SpecialName()]
	public override string GetSuffix() {
		string text;
		if (mode == TrialCountMode.SpecificDate) {
			DateTime t = GetSpecificDate();
			text = t.ToString(StringTable.GetString(-908983925));
		} else {
			text = SupportUtilities.FormatDuration(GetElapsedHours(), GetElapsedHours(), true);
		}
		return string.Format(StringTable.GetString(-908983818), text, mode);
	}

	/// <summary>
	/// A cached tracker that is found is rebound to this instance. A new one is cached, and
	/// GetStatus runs if a validator is active.
	/// </summary>
	public ExpirationTimer GetTracker() {
		if (timer == null) {
			timer = (GetLicense().GetStateCache()[Id() + StringTable.GetString(-908983835)] as ExpirationTimer);
			if (timer == null) {
				timer = new ExpirationTimer(this);
				GetLicense().GetStateCache()[Id() + StringTable.GetString(-908983835)] = timer;
				LicenseValidator active = LicenseValidator.GetActive();
				if (active != null) {
					GetStatus(active);
				}
			} else {
				timer.SetLicense(this);
			}
		}
		return timer;
	}

	/// <summary>
	/// The mode attribute is required. Revision children must carry a value attribute, a second
	/// named child goes to ReadChild, other elements are skipped, and the first non-start node ends
	/// the loop. The dirty flag is cleared before and after the loop so that loading does not mark
	/// the revision changed.
	/// </summary>
	protected override bool ReadXml(XmlReader reader) {
		if (!base.ReadXml(reader)) {
			return false;
		}
		string value = reader.GetAttribute(StringTable.GetString(-908983852));
		if (value == null) {
			return false;
		}
		mode = (TrialCountMode)SupportUtilities.ParseDigits(value);
		if (reader.IsEmptyElement) {
			reader.Read();
		} else {
			reader.Read();
			GetRevision().SetDirty(false);
			while (!reader.EOF) {
				if (reader.IsStartElement()) {
					string name = reader.Name;
					if (name != null) {
						if (!(name == StringTable.GetString(-908950667))) {
							if (name == StringTable.GetString(-908950644)) {
								if (!ReadChild(reader)) {
									return false;
								}
								continue;
							}
						} else {
							value = reader.GetAttribute(StringTable.GetString(-908950678));
							if (value == null) {
								return false;
							}
							GetRevision().Add(value);
							reader.Read();
							continue;
						}
					}
					reader.Skip();
				} else {
					reader.Read();
					break;
				}
			}
			GetRevision().SetDirty(false);
		}
		return true;
	}

	/// <summary>
	/// Mirrors ReadXml by writing the mode as an integer and one child element per revision value.
	/// </summary>
	protected override bool WriteXml(XmlWriter writer, IXmlContext element) {
		if (!base.WriteXml(writer, element)) {
			return false;
		}
		writer.WriteAttributeString(StringTable.GetString(-908983852), ((int)mode).ToString());
		foreach (string value in (IEnumerable)GetRevision()) {
			writer.WriteStartElement(StringTable.GetString(-908950667));
			writer.WriteAttributeString(StringTable.GetString(-908950678), value);
			writer.WriteEndElement();
		}
		return true;
	}

	/// <summary>
	/// Caches whether time is verified, either by the context or by a NetworkTimeLicenseRule
	/// feature. That flag lets IsClockConsistent and RecordCheckTime skip the persisted check time.
	/// When the feature is invalid, an extension is requested: Retry is returned without an error,
	/// and Valid is checked again.
	/// </summary>
	public override ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseValidator context) {
		BeginValidation(context);
		GetLicense().GetStateCache()[BuildPath() + StringTable.GetString(-908983872)] = ((context.GetProperties().IsTimeVerified() || GetLicense().GetFeatures()[typeof(NetworkTimeLicenseRule)] != null));
		if (context.GetOptions().GetNetworkTime() != DateTime.MinValue) {
			clockOffset = context.GetExpiryTime() - DateTime.UtcNow;
		}
		if (!IsStillValid(context, false)) {
			ZaltaVex.Licensing.v5.ValidationResult validationResult = RequestExtension(context);
			if (validationResult != ZaltaVex.Licensing.v5.ValidationResult.Valid) {
				if (validationResult != ZaltaVex.Licensing.v5.ValidationResult.Retry) {
					context.AddError(StringTable.GetString(-908984261), (object)this, Array.Empty<object>());
				}
				return validationResult;
			}
			if (!IsStillValid(context, false)) {
				return context.AddError(StringTable.GetString(-908984261), (object)this, Array.Empty<object>());
			}
		}
		return base.Validate(context);
	}

	public override ZaltaVex.Licensing.v5.ValidationResult ValidateTree(LicenseValidator context) {
		if (!IsStillValid(context, true)) {
			return ZaltaVex.Licensing.v5.ValidationResult.Invalid;
		}
		return base.ValidateTree(context);
	}

	private void EnsureStorageKey() {
		if (storageKey == null) {
			storageKey = StringTable.GetString(-908984281) + ((int)mode).ToString();
		}
	}

	/// <summary>
	/// Seeds firstUseTime from the context when it is unset. SpecificDate is valid while seconds
	/// remain and adds an error otherwise. Counting modes fail once used time reaches the limit,
	/// for example 3600 used against a limit of 3600, and add an error only when reportFailure is
	/// true.
	/// </summary>
	protected bool IsStillValid(LicenseValidator context, bool reportFailure) {
		if (context.GetOptions().GetNetworkTime() != DateTime.MinValue) {
			clockOffset = context.GetExpiryTime() - DateTime.UtcNow;
		}
		if (firstUseTime == DateTime.MinValue) {
			firstUseTime = context.GetExpiryTime();
		}
		long num = GetRemainingSecondsLong();
		DateTime t = (DateTime)GetNow();
		context.Trace(StringTable.GetString(-908984302), new object[]{num, t});
		if (mode == TrialCountMode.SpecificDate) {
			context.Trace(StringTable.GetString(-908984219), new object[]{num > 0L});
			if (num > 0L) {
				return true;
			}
			context.AddError(StringTable.GetString(-908984261), (object)this, Array.Empty<object>());
			return false;
		} else {
			long num2 = ComputeRemainingSeconds();
			context.Trace(StringTable.GetString(-908984254), new object[]{num2, num, num2 >= num});
			if (num2 >= num) {
				if (reportFailure) {
					context.AddError(StringTable.GetString(-908984261), (object)this, Array.Empty<object>());
				}
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Returns the used seconds, capped to fit an int.
	/// </summary>
	protected override int GetRemainingCapped() {
		return (int)System.Math.Min(ComputeRemainingSeconds(), 2147483647L);
	}

	/// <summary>
	/// Returns silently unless called from HostComponent or from this class. It resets both
	/// timestamps to the context time and clears the persisted value, the first time with whatever
	/// key exists before EnsureStorageKey. It then rebinds the tracker and takes a first
	/// measurement.
	/// </summary>
	public override void Initialize(LicenseValidator context, int binding) {
		if (!ArgumentGuard.IsCalledFrom(typeof(HostComponent)) && !ArgumentGuard.IsCalledFromSelf()) {
			return;
		}
		base.Initialize(context, binding);
		SetPersistentValue(storageKey, null);
		firstUseTime = context.GetExpiryTime();
		lastCheckTime = context.GetExpiryTime();
		EnsureStorageKey();
		SetPersistentValue(storageKey, null);
		GetTracker().SetLicense(this);
		ComputeRemainingSeconds();
	}

	/// <summary>
	/// Returns the seconds used so far, under a lock shared with CachingLicenseProvider.guard.
	/// </summary>
	internal long ComputeRemainingSeconds() {
		if (firstUseTime == DateTime.MinValue) {
			throw new LicensingException(StringTable.GetString(-908984187));
		}
		EnsureStorageKey();
		lock (CachingLicenseProvider.guard) {
			if (lastCheckTime == DateTime.MinValue) {
				lastCheckTime = firstUseTime;
			}
			bool flag = false;
			// When the clock looks inconsistent, returns the limit, which counting modes treat as
			// used up. If isWindowsDisabled is set, it measures anyway and traces that fact.
			if (!IsClockConsistent()) {
				LicenseValidator.ReportError(StringTable.GetString(-908984082), this, null, ZaltaVex.Licensing.v5.ErrorSeverity.High, true, Array.Empty<object>());
				CachingLicenseProvider.GetCurrentSession().AddError(StringTable.GetString(-908984082), this, null, ZaltaVex.Licensing.v5.ErrorSeverity.High, new object[]{true});
				if (!LicenseValidator.isWindowsDisabled) {
					long result = GetRemainingSecondsLong();
					return result;
				}
				flag = true;
			}
			RecordCheckTime();
			DateTime t = (DateTime)GetNow();
			// A time of MaxValue skips measurement and falls through to return the limit.
			if (t != DateTime.MaxValue) {
				if (flag) {
					LicenseValidator.WriteTrace(StringTable.GetString(-908984101), Array.Empty<object>());
				}
				LicenseValidator.WriteTrace(StringTable.GetString(-908982473), new object[]{mode});
				switch (mode) {
				// The start time is persisted as a file time on the first call, and used time is
				// now minus that start. A start later than now yields 0 under strict time options,
				// and otherwise the limit.
				case TrialCountMode.FromFirstUse:
				case TrialCountMode.SpecificDate:
				{
					object obj = GetPersistentValue(storageKey);
					LicenseValidator.WriteTrace(StringTable.GetString(-908982503), new object[]{obj});
					DateTime t2;
					if (obj == null) {
						t2 = firstUseTime;
						SetPersistentValue(storageKey, t2.ToFileTimeUtc());
					} else {
						t2 = DateTime.FromFileTimeUtc((long)obj);
					}
					LicenseValidator.WriteTrace(StringTable.GetString(-908982423), new object[]{t2, t});
					if (t2 > t) {
						LicenseValidator current = LicenseValidator.GetCurrent();
						if (current != null && current.GetOptions() != null && current.GetOptions().IsTimeStrict()) {
							return 0L;
						}
						long result = GetRemainingSecondsLong();
						return result;
					} else {
						TimeSpan t3 = t - t2;
						long result = (long)t3.TotalSeconds;
						return result;
					}
				}
				// Keeps a total in milliseconds. For example, a stored 5000 plus 2500.4 ms elapsed
				// is ceiled to 2501, giving 7501, which is stored and returned as 7 seconds.
				case TrialCountMode.Cumulative:
				{
					object obj = GetPersistentValue(storageKey);
					long num = (long)System.Math.Ceiling((t - lastCheckTime).TotalMilliseconds);
					lastCheckTime = (DateTime)GetNow();
					if (obj != null) {
						num += (long)obj;
					}
					SetPersistentValue(storageKey, num);
					long result = (long)System.Math.Floor((double)num / 1000.0);
					return result;
				}
				// Nothing is persisted here, so the count restarts whenever Initialize resets
				// firstUseTime.
				case TrialCountMode.AtATime:
				{
					TimeSpan t4 = t - firstUseTime;
					long result = (long)t4.TotalSeconds;
					return result;
				}
				// An unknown mode returns int.MaxValue, which is at least any int limit.
				default:
					return 2147483647L;
				}
			}
		}
		long result2 = GetRemainingSecondsLong();
		return result2;
	}

	/// <summary>
	/// Returns a boxed DateTime that callers cast back.
	/// </summary>
	private object GetNow() {
		DateTime now = DateTime.UtcNow;
		if (clockOffset != TimeSpan.Zero) {
			now += clockOffset;
		}
		DateTime minValue = DateTime.MinValue;
		DateTime minValue2 = DateTime.MinValue;
		if (clockCheckCounter % 5 == 0) {
			clockCheckCounter++;
			try {
				string[] logicalDrives = Environment.GetLogicalDrives();
				foreach (string text in logicalDrives) {
					// Drive type 3 is a fixed disk. A file that cannot be opened for writing has
					// its last write time read, and the latest such time is kept.
					if (NativeMethods.GetDriveType(text) == 3) {
						string text2 = Path.Combine(text, StringTable.GetString(-908982454) + StringTable.GetString(-908982339) + StringTable.GetString(-908939513) + StringTable.GetString(-908982352));
						if (File.Exists(text2)) {
							try {
								using (File.OpenWrite(text2)) {
								}
							} catch {
								DateTime lastWriteTimeUtc = File.GetLastWriteTimeUtc(text2);
								if (lastWriteTimeUtc > minValue) {
									minValue = lastWriteTimeUtc;
								}
							}
						}
					}
				}
			} catch {
			}
			try {
				StringBuilder stringBuilder = new StringBuilder(256);
				// A return of 0 means the folder path was found, and the same
				// open-or-read-timestamp probe runs on a file under it.
				if (NativeMethods.SHGetFolderPath(IntPtr.Zero, 40, IntPtr.Zero, 0, stringBuilder) == 0) {
					stringBuilder.Append('\\');
					stringBuilder.Append(StringTable.GetString(-908982358));
					stringBuilder.Append(StringTable.GetString(-908982365));
					stringBuilder.Append('.');
					stringBuilder.Append(StringTable.GetString(-908982378));
					string text2 = stringBuilder.ToString();
					try {
						using (File.OpenWrite(text2)) {
						}
					} catch {
						minValue2 = File.GetLastWriteTimeUtc(text2);
					}
				}
			} catch {
			}
			if (minValue < minValue2) {
				minValue = minValue2;
			}
			// Now being more than two hours before the newest timestamp, for example 09:30 against
			// 12:00, reports an error and resets validation. The returned time is not changed.
			if (now < minValue && (minValue - now).TotalHours > 2.0) {
				LicenseValidator.ReportError(StringTable.GetString(-908984082), this, new LicensingException(StringTable.GetString(-908982392)), ZaltaVex.Licensing.v5.ErrorSeverity.High, true, Array.Empty<object>());
				GetLicense().ResetValidation(null);
			}
		}
		return now;
	}

	/// <summary>
	/// Trusts the clock when time is verified. Otherwise a stored check time ahead of UtcNow must
	/// lie within the allowed slack: 7200 s when the limit exceeds a day, else limit/20. For
	/// example, a limit of 3600 allows 180 s.
	/// </summary>
	private bool IsClockConsistent() {
		object obj = GetLicense().GetStateCache()[BuildPath() + StringTable.GetString(-908983872)];
		if (obj != null && (bool)obj) {
			return true;
		}
		object obj2 = GetPersistentValue(StringTable.GetString(-908982289) + GetLicense().GetKey(), null, SettingsScope.SharedOrUser);
		if (obj2 != null) {
			System.TimeSpan t = DateTime.FromFileTimeUtc((long)obj2) - DateTime.UtcNow;
			long num;
			if (GetRemainingSecondsLong() > 86400L) {
				num = 7200L;
			} else {
				num = GetRemainingSecondsLong() / 20L;
			}
			if (t.TotalSeconds > (double)num) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Stores the current UTC file time per license key in shared-or-user scope, unless time is
	/// verified.
	/// </summary>
	private void RecordCheckTime() {
		object obj = GetLicense().GetStateCache()[BuildPath() + StringTable.GetString(-908983872)];
		if (obj != null && (bool)obj) {
			return;
		}
		SetPersistentValue(StringTable.GetString(-908982289) + GetLicense().GetKey(), DateTime.UtcNow.ToFileTimeUtc(), SettingsScope.SharedOrUser);
	}

	/// <summary>
	/// SpecificDate licenses can never be extended.
	/// </summary>
	protected override bool CanExtend(int days) {
		return mode != TrialCountMode.SpecificDate && base.CanExtend(days);
	}

	/// <summary>
	/// A failed check maps to TrialExpired for trials and to Expired otherwise.
	/// </summary>
	public override ValidationStatus GetStatus(LicenseValidator context) {
		if (IsStillValid(context, false)) {
			return ValidationStatus.Valid;
		}
		if (!IsTrial()) {
			return ValidationStatus.Expired;
		}
		return ValidationStatus.TrialExpired;
	}

	/// <summary>
	/// Counting modes show max(0, limit − used) against the limit, so 3600 and 1000 give 2600 of
	/// 3600. SpecificDate shows the seconds to the target against that value plus the measured
	/// time.
	/// </summary>
	public override string GetUsageMessage(LicenseValidator context) {
		long num = GetRemainingSecondsLong();
		long num2 = ComputeRemainingSeconds();
		if (mode == TrialCountMode.SpecificDate) {
			return ResourceFormatter.Format(StringTable.GetString(-908982307), new object[]{
				SupportUtilities.FormatDuration(num, num, false),
				SupportUtilities.FormatDuration(num + num2, num + num2, true)
			});
		}
		return ResourceFormatter.Format(StringTable.GetString(-908982307), new object[]{
			SupportUtilities.FormatDuration(System.Math.Max(0L, num - num2), num, false),
			SupportUtilities.FormatDuration(num, num, true)
		});
	}

	/// <summary>
	/// minimum is always 0. While valid, current is min(used, maximum), and SpecificDate first adds
	/// the used time to maximum. When invalid, current equals maximum. All outputs are capped at
	/// int.MaxValue.
	/// </summary>
	public override void GetCounts(LicenseValidator context, out int minimum, out int maximum, out int current) {
		long num = 0L;
		long num2 = GetRemainingSecondsLong();
		long num3 = ComputeRemainingSeconds();
		long num4;
		if (IsStillValid(context, false)) {
			if (mode == TrialCountMode.SpecificDate) {
				num2 += num3;
			}
			num4 = System.Math.Min(num3, num2);
		} else {
			num4 = num2;
		}
		current = (int)System.Math.Min(num4, 2147483647L);
		maximum = (int)System.Math.Min(num2, 2147483647L);
		minimum = (int)System.Math.Min(num, 2147483647L);
	}
}
