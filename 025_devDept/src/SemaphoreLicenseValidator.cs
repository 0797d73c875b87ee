/*
 * Limits how many uses of a license can run at the same time by means of a named system semaphore.
 * The semaphore's starting and maximum count come from a setting read from XML and written back to
 * it. Validation first tries to take one slot without waiting: failure makes the result invalid,
 * and success passes on to the base validation. Opened semaphores are cached by name in a static
 * dictionary that all instances share, and each instance records the names it has taken. Disposing
 * with true releases this instance's semaphores and removes them from the cache, and at process
 * exit every cached semaphore is released.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Xml;

/// <summary>
/// License limiting the number of concurrent uses by means of a named system semaphore.
/// </summary>
[Serializable]
internal sealed class SemaphoreLicenseValidator : LicenseComponent2
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string semaphoreName;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly List<string> acquiredNames = new List<string>();
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int maxCount = 1;

	public SemaphoreLicenseValidator()
	{
		AppDomain.CurrentDomain.ProcessExit += delegate
		{
			LicenseSession.WriteLog(StringLookup.GetString(1159763558));

			foreach (Semaphore s in semaphores.Values)
			{
				LicenseSession.WriteLog(StringLookup.GetString(1159763611), s.SafeWaitHandle);
				s.Release();
			}
			semaphores.Clear();
		};
	}

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private static readonly Dictionary<string /* semaphore name */, Semaphore> semaphores = new Dictionary<string, Semaphore>();

	protected override void Dispose2(bool a)
	{
		try
		{
			// Only an explicit dispose, with a set to true, releases slots, while the base cleanup
			// in the finally block runs in either case.
			if (!a)
				return;

			LicenseSession.WriteLog(StringLookup.GetString(1159763642));

			foreach (string semName in acquiredNames)
			{
				// A recorded name whose semaphore is no longer in the shared cache is skipped
				// rather than released.
				if (!semaphores.TryGetValue(semName, out Semaphore s))
					continue;
				LicenseSession.WriteLog(StringLookup.GetString(1159763658), semName, s.SafeWaitHandle);
				s.Release();
				semaphores.Remove(semName);
			}
		}
		finally
		{
			base.Dispose2(a);
		}
	}

	public override string GetProductCode()
	{
		return Formatter.FormatMessage(StringLookup.GetString(1159763686));
	}

	public override string GetDefaultName()
	{
		return StringLookup.GetString(1159763202);
	}

	public int MaxCount()
	{
		return maxCount;
	}

	public void SetMaxCount(int a)
	{
		EnsureWritable();
		// The change notification fires only when the new count differs from the current one.
		if (maxCount != a)
		{
			maxCount = a;
			NotifyPropertyChanged(StringLookup.GetString(1159763244));
		}
	}

	public override string GetSubtitle()
	{
		return MaxCount().ToString();
	}

	public override ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseSession a)
	{
		if (!TryAcquire(a, true))
			return ZaltaVex.Licensing.v5.ValidationResult.Invalid;

		return base.Validate(a);
	}

	protected bool TryAcquire(LicenseSession a, bool b)
	{
		// The name is built once from the owner's instance id, this component's identifier and the
		// stored key, and then reused, so instances with the same three values open the same
		// system-wide semaphore.
		if (semaphoreName == null)
			semaphoreName = string.Format(StringLookup.GetString(1159763259), Owner.GetInstanceId(), GetIdentifier(), Owner.GetStoredKey());

		string semName = semaphoreName;

		LicenseSession.WriteLog(StringLookup.GetString(1159763292), ActivationLicense.MaskKey(semName));

		Semaphore s;
		// On a cache miss the code tries to open an existing semaphore. A
		// WaitHandleCannotBeOpenedException leaves s null, so the semaphore is created below.
		// Access or other errors are reported with high severity and make acquisition fail.
		if (!semaphores.TryGetValue(semName, out s))
		{
			LicenseSession.WriteLog(StringLookup.GetString(1159763304));
			try
			{
				s = Semaphore.OpenExisting(semName, SemaphoreRights.Modify | SemaphoreRights.Synchronize);
				LicenseSession.WriteLog(StringLookup.GetString(1159763374));
			}
			catch (WaitHandleCannotBeOpenedException) { }
			catch (UnauthorizedAccessException e)
			{
				a.ReportError(StringLookup.GetString(1159763402), this, e, ZaltaVex.Licensing.v5.ErrorSeverity.High);
				return false;
			}
			catch (Exception e)
			{
				a.ReportError(StringLookup.GetString(1159763402), this, e, ZaltaVex.Licensing.v5.ErrorSeverity.High);
				return false;
			}
			if (s == null)
			{
				// if it's not cached and it doesn't exist now, create it.
				try
				{
					LicenseSession.WriteLog(StringLookup.GetString(1159763427));
					SemaphoreSecurity semsec = new SemaphoreSecurity();
					// this lets the semaphore be shared across users
					SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
					semsec.SetAccessRule(new SemaphoreAccessRule(everyone, SemaphoreRights.Modify | SemaphoreRights.Synchronize, AccessControlType.Allow));
					bool created;
					// The semaphore starts with all MaxCount slots free. If another process
					// created the same name in the meantime, the existing semaphore is opened and
					// created is false.
					s = new Semaphore(MaxCount(), MaxCount(), semName, out created, semsec);
				}
				catch (Exception e)
				{
					a.ReportError(StringLookup.GetString(1159763402), this, e, ZaltaVex.Licensing.v5.ErrorSeverity.High);
					return false;
				}
			}
		}
		else
			LicenseSession.WriteLog(StringLookup.GetString(1159762947));

		// if the semaphore is not already acquired, try to acquire it.
		if (!acquiredNames.Contains(semName))
		{
			LicenseSession.WriteLog(StringLookup.GetString(1159763004));
			// A timeout of 0 means no waiting: when every slot is taken the call returns false at
			// once. Only a semaphore that was actually acquired gets cached.
			if (s.WaitOne(0, false))
			{
				LicenseSession.WriteLog(StringLookup.GetString(1159763036));

				acquiredNames.Add(semName);
				// save this so we don't look it up again.
				semaphores[semName] = s;
			}
			else
			{
				// b decides only whether the failure is reported to the session, and the result is
				// false either way.
				if (b)
					a.ReportError(StringLookup.GetString(1159763054), this);
				return false;
			}
		}
		else
			LicenseSession.WriteLog(StringLookup.GetString(1159763058));
		// Already holding this name counts as success without taking a second slot.
		return true;
	}

	protected override bool ReadSpecificContent(XmlReader a)
	{
		var v = a.GetAttribute(StringLookup.GetString(1159763114));
		// A missing attribute gives a count of 1, which matches the writer leaving the attribute
		// out when the count is 1.
		if (v == null)
			maxCount = 1;
		else
			maxCount = SecurityConfig.ParseInt(v);
		return ReadChildren(a);
	}

	protected override bool WriteSpecificContent(XmlWriter a, SaveOptions b)
	{
		if (maxCount != 1)
			a.WriteAttributeString(StringLookup.GetString(1159763114), maxCount.ToString());

		return true;
	}
}
