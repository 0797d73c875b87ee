/*
 * Limits how many holders may validate one license item at once by taking a slot on a named system
 * semaphore whose name is formatted from the license serial number, item id and version. Validate
 * calls TryAcquire, which opens the semaphore or creates it with maxCount free slots and then
 * waits zero time for a slot; without a slot, validation returns Invalid. Acquired semaphores go
 * into a static dictionary keyed by name, and each instance also records its own names. Disposing
 * releases only this instance's slots, while process exit releases every stored one.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Xml;
using ZaltaVex.Licensing.v5;

[Serializable]
internal sealed class LicenseSemaphoreValidator : LicenseItem
{
	/// <summary>
	/// Built on the first TryAcquire and reused afterwards, so later changes to the serial number,
	/// item id or version do not rename it.
	/// </summary>
	private string semaphoreName;
	/// <summary>
	/// Checked before waiting, so repeated Validate calls on one instance take one slot rather than
	/// one per call.
	/// </summary>
	private readonly List<string> ownedNames = new List<string>();
	/// <summary>
	/// Used as the slot count only when this instance creates the semaphore; an existing one keeps
	/// the count it was created with.
	/// </summary>
	private int maxCount = 1;
	/// <summary>
	/// Static, so every instance in the AppDomain shares it; an entry is added only after a
	/// successful wait.
	/// </summary>
	private static readonly Dictionary<string, Semaphore> semaphores = new Dictionary<string, Semaphore>();

	public LicenseSemaphoreValidator()
	{
		// Registered once per constructed instance; the first handler to run releases one slot per
		// stored semaphore and clears the dictionary, so later handlers find nothing.
		AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
		{
			LicenseValidator2.WriteLog(StringResolver.Lookup(966146833), new object[0]);
			foreach (Semaphore semaphore in semaphores.Values)
			{
				LicenseValidator2.WriteLog(StringResolver.Lookup(966146766), new object[] { semaphore.SafeWaitHandle });
				semaphore.Release();
			}
			semaphores.Clear();
		};
	}

	/// <summary>
	/// When disposing, each owned name gets one Release and leaves the shared dictionary; the
	/// finally still runs the base cleanup if a Release throws.
	/// </summary>
	protected override void ReleaseSemaphores(bool disposing)
	{
		try
		{
			if (disposing)
			{
				LicenseValidator2.WriteLog(StringResolver.Lookup(966146733), new object[0]);
				foreach (string name in this.ownedNames)
				{
					Semaphore semaphore;
					if (semaphores.TryGetValue(name, out semaphore))
					{
						LicenseValidator2.WriteLog(StringResolver.Lookup(966146749), new object[] { name, semaphore.SafeWaitHandle });
						semaphore.Release();
						semaphores.Remove(name);
					}
				}
			}
		}
		finally
		{
			base.ReleaseSemaphores(disposing);
		}
	}

	public override string GetDisplayName()
	{
		return Translator.Translate(StringResolver.Lookup(966146705), new object[0]);
	}

	public override string GetKeyName()
	{
		return StringResolver.Lookup(966146677);
	}

	public int GetMaxCount()
	{
		return this.maxCount;
	}

	public void SetMaxCount(int value)
	{
		// Rejected once locked; PropertyChanged fires only when the value really changes.
		this.AssertNotLocked();
		if (this.maxCount != value)
		{
			this.maxCount = value;
			this.OnPropertyChanged(StringResolver.Lookup(966146631));
		}
	}

	public override string GetValueText()
	{
		return this.GetMaxCount().ToString();
	}

	public override ValidationResult Validate(LicenseValidator2 validator)
	{
		if (this.TryAcquire(validator, true))
		{
			return base.Validate(validator);
		}
		return ValidationResult.Invalid;
	}

	/// <summary>
	/// Returns true when this instance holds a slot afterwards. Open and create failures are always
	/// reported; reportErrors only controls the report for a full semaphore.
	/// </summary>
	protected bool TryAcquire(LicenseValidator2 validator, bool reportErrors)
	{
		if (this.semaphoreName == null)
		{
			this.semaphoreName = string.Format(StringResolver.Lookup(966146606), this.GetLicense().GetSerialNumber(), this.GetItemId(), this.GetLicense().GetVersion());
		}
		string name = this.semaphoreName;
		LicenseValidator2.WriteLog(StringResolver.Lookup(966146615), new object[] { DocumentItem.FormatForLog(name) });
		Semaphore semaphore;
		if (!semaphores.TryGetValue(name, out semaphore))
		{
			LicenseValidator2.WriteLog(StringResolver.Lookup(966146587), new object[0]);
			try
			{
				// Requests the same rights the creation rule grants; the not-found exception is
				// swallowed so semaphore stays null and the block below creates it.
				semaphore = Semaphore.OpenExisting(name, SemaphoreRights.Modify | SemaphoreRights.Synchronize);
				LicenseValidator2.WriteLog(StringResolver.Lookup(966145497), new object[0]);
			}
			catch (WaitHandleCannotBeOpenedException)
			{
			}
			catch (UnauthorizedAccessException ex)
			{
				validator.ReportError(StringResolver.Lookup(966145469), this, ex, ErrorSeverity.High, new object[0]);
				return false;
			}
			catch (Exception ex)
			{
				validator.ReportError(StringResolver.Lookup(966145469), this, ex, ErrorSeverity.High, new object[0]);
				return false;
			}
			if (semaphore == null)
			{
				try
				{
					LicenseValidator2.WriteLog(StringResolver.Lookup(966145430), new object[0]);
					SemaphoreSecurity security = new SemaphoreSecurity();
					SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
					// Granting Modify and Synchronize to the world SID lets processes under other
					// accounts open it with the rights requested above.
					security.SetAccessRule(new SemaphoreAccessRule(everyone, SemaphoreRights.Modify | SemaphoreRights.Synchronize, AccessControlType.Allow));
					bool createdNew;
					// All maxCount slots start free; if another process created the name
					// meanwhile, this opens that semaphore and createdNew is not checked.
					semaphore = new Semaphore(this.GetMaxCount(), this.GetMaxCount(), name, out createdNew, security);
				}
				catch (Exception ex)
				{
					validator.ReportError(StringResolver.Lookup(966145469), this, ex, ErrorSeverity.High, new object[0]);
					return false;
				}
			}
		}
		else
		{
			LicenseValidator2.WriteLog(StringResolver.Lookup(966145398), new object[0]);
		}
		if (!this.ownedNames.Contains(name))
		{
			LicenseValidator2.WriteLog(StringResolver.Lookup(966145367), new object[0]);
			// A zero timeout never blocks: with maxCount 2 and two holders, a third caller gets
			// false and TryAcquire fails.
			if (semaphore.WaitOne(0, false))
			{
				LicenseValidator2.WriteLog(StringResolver.Lookup(966145335), new object[0]);
				this.ownedNames.Add(name);
				semaphores[name] = semaphore;
			}
			else
			{
				if (reportErrors)
				{
					validator.ReportError(StringResolver.Lookup(966145305), this, new object[0]);
				}
				return false;
			}
		}
		else
		{
			LicenseValidator2.WriteLog(StringResolver.Lookup(966145253), new object[0]);
		}
		return true;
	}

	protected override bool ReadXmlSettings(XmlReader reader)
	{
		string value = reader.GetAttribute(StringResolver.Lookup(966145245));
		if (value == null)
		{
			// A missing attribute means 1, matching WriteXmlSettings, which omits the default.
			this.maxCount = 1;
		}
		else
		{
			this.maxCount = CompatibilityHelper.ParseDigits(value);
		}
		return this.ReadChildren(reader);
	}

	protected override bool WriteXmlSettings(XmlWriter writer, SerializationContext context)
	{
		if (this.maxCount != 1)
		{
			writer.WriteAttributeString(StringResolver.Lookup(966145245), this.maxCount.ToString());
		}
		return true;
	}
}
