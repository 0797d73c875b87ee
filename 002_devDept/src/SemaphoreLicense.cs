/*
 * Limits how many holders may use a license component at once by taking one slot in a named system
 * semaphore whose initial and maximum count come from Count. Validate tries to acquire a slot
 * first and fails when none is free. Each instance remembers the names it acquired, and a static
 * dictionary shared by all instances maps those names to their semaphores. Dispose releases this
 * instance's slots and removes them from the dictionary, while a process-exit handler releases
 * whatever is still in it. Count is stored as an XML attribute that is written only when it is not
 * 1.
 */
using ZaltaVex.Licensing.v5;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Xml;

[Serializable]
internal sealed class SemaphoreLicense : LicenseComponent
{
    /// <summary>
    /// These are the names this instance holds a slot on. They are checked before waiting, so
    /// validating again does not take a second slot.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly List<string> acquiredNames = new List<string>();

    /// <summary>
    /// The name is built on the first TryAcquire and then reused, so it stays fixed for the
    /// instance's lifetime.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string semaphoreName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int count = 1;

    /// <summary>
    /// This is a process-wide map from semaphore name to the handle holding a slot. Because it is
    /// keyed by name, a name has at most one entry.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly Dictionary<string, Semaphore> semaphores;

    public SemaphoreLicense()
    {
        // Every constructed instance subscribes its own handler. After the first handler has run
        // and cleared the dictionary, later ones find nothing to release.
        AppDomain.CurrentDomain.ProcessExit += new EventHandler(this.OnProcessExit);
    }

    private void OnProcessExit(object sender, EventArgs e)
    {
        LicenseValidator.ohv(StringTable.plg(-908943931), Array.Empty<object>());
        foreach (Semaphore value in SemaphoreLicense.semaphores.Values)
        {
            LicenseValidator.ohv(StringTable.plg(-908944358), new object[] { value.SafeWaitHandle });
            // Releases one count for each entry, giving back the slot this process took on that
            // name.
            value.Release();
        }
        SemaphoreLicense.semaphores.Clear();
    }

    protected override void DisposeCore(bool disposing)
    {
        try
        {
            if (disposing)
            {
                LicenseValidator.ohv(StringTable.plg(-908944263), Array.Empty<object>());
                // Only names this instance acquired are released. Names no longer in the shared
                // dictionary, for example because they were already released, are skipped.
                using (List<string>.Enumerator enumerator = acquiredNames.GetEnumerator())
                {
                    Semaphore semaphore;
                    while (enumerator.MoveNext())
                    {
                        string name = enumerator.Current;
                        if (!SemaphoreLicense.semaphores.TryGetValue(name, out semaphore))
                        {
                            continue;
                        }
                        LicenseValidator.ohv(StringTable.plg(-908944279), new object[] { name, semaphore.SafeWaitHandle });
                        semaphore.Release();
                        // Removing the entry stops the exit handler from releasing the same slot a
                        // second time.
                        SemaphoreLicense.semaphores.Remove(name);
                    }
                    // Returning inside the try still runs the finally block, so base disposal
                    // happens on every path.
                    return;
                }
            }
        }
        finally
        {
            base.DisposeCore(disposing);
        }
    }

    public override string GetTypeTag()
    {
        return ResourceFormatter.vmg(StringTable.plg(-908944315), Array.Empty<object>());
    }

    public override string GetName2()
    {
        return StringTable.plg(-908944223);
    }

    public int GetCount()
    {
        return this.count;
    }

    public void SetCount(int value)
    {
        this.EnsureEditable();
        // EnsureEditable runs first, and albp is called only when the value actually changes.
        if (this.count != value)
        {
            this.count = value;
            this.albp(StringTable.plg(-908944237));
        }
    }

    public override string GetSuffix()
    {
        return this.GetCount().ToString();
    }

    public override ValidationResult Validate(LicenseValidator validator)
    {
        // A failed acquire returns Invalid at once, so the base checks run only once a slot is
        // held.
        if (!this.TryAcquire(validator, true))
        {
            return ValidationResult.Invalid;
        }
        return base.Validate(validator);
    }

    protected bool TryAcquire(LicenseValidator validator, bool reportFailure)
    {
        string name;
        if (this.semaphoreName == null)
        {
            // The name combines the instance id, this component's Id and the key value, so
            // components that differ in any of these use separate semaphores.
            this.semaphoreName = string.Format(StringTable.plg(-908944134), this.__nd45f736fabbba7db4fae70d3().GetInstanceId(), this.Id(), this.__nd45f736fabbba7db4fae70d3().GetKeyValue());
        }
        name = this.semaphoreName;
        LicenseValidator.ohv(StringTable.plg(-908944157), new object[] { ProductLicense.alrl(name) });
        Semaphore semaphore;
        // Lookup goes in order: this process's dictionary, then an existing system semaphore with
        // this name, then a new one.
        if (!SemaphoreLicense.semaphores.TryGetValue(name, out semaphore))
        {
            LicenseValidator.ohv(StringTable.plg(-908944177), Array.Empty<object>());
            try
            {
                semaphore = Semaphore.OpenExisting(name, SemaphoreRights.Modify | SemaphoreRights.Synchronize);
                // Reaching this line means OpenExisting returned without throwing. If it throws
                // WaitHandleCannotBeOpenedException, semaphore stays null and the code falls
                // through to creating a new one.
                LicenseValidator.ohv(StringTable.plg(-908946675), Array.Empty<object>());
            }
            catch (WaitHandleCannotBeOpenedException)
            {
            }
            catch (UnauthorizedAccessException unauthorizedAccessException)
            {
                // Lacking the rights to open the existing semaphore fails acquisition, and the
                // error is reported at high severity.
                validator.oiq(StringTable.plg(-908946583), this, unauthorizedAccessException, ErrorSeverity.High, Array.Empty<object>());
                return false;
            }
            catch (Exception exception)
            {
                validator.oiq(StringTable.plg(-908946583), this, exception, ErrorSeverity.High, Array.Empty<object>());
                return false;
            }

            if (semaphore == null)
            {
                try
                {
                    LicenseValidator.ohv(StringTable.plg(-908946622), Array.Empty<object>());
                    SemaphoreSecurity semaphoreSecurity = new SemaphoreSecurity();
                    SecurityIdentifier securityIdentifier = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                    // This grants the world SID the same Modify and Synchronize rights that
                    // OpenExisting requests, so any account can open the semaphore later.
                    semaphoreSecurity.SetAccessRule(new SemaphoreAccessRule(securityIdentifier, SemaphoreRights.Modify | SemaphoreRights.Synchronize, AccessControlType.Allow));
                    bool createdNew;
                    // Initial and maximum count both equal Count. With Count = 3, three holders
                    // can take a slot and a fourth wait fails. If the name already exists, the
                    // system returns that semaphore with its existing counts.
                    semaphore = new Semaphore(this.GetCount(), this.GetCount(), name, out createdNew, semaphoreSecurity);
                }
                catch (Exception exception)
                {
                    validator.oiq(StringTable.plg(-908946583), this, exception, ErrorSeverity.High, Array.Empty<object>());
                    return false;
                }
            }
        }
        else
        {
            LicenseValidator.ohv(StringTable.plg(-908946526), Array.Empty<object>());
        }
        // An instance already holding a slot on this name succeeds without waiting again.
        if (this.acquiredNames.Contains(name))
        {
            LicenseValidator.ohv(StringTable.plg(-908946895), Array.Empty<object>());
        }
        else
        {
            LicenseValidator.ohv(StringTable.plg(-908946557), Array.Empty<object>());
            // A zero timeout makes this a non-blocking try that returns false at once when every
            // slot is taken.
            if (semaphore.WaitOne(0, false))
            {
                LicenseValidator.ohv(StringTable.plg(-908946461), Array.Empty<object>());
                this.acquiredNames.Add(name);
                // Only a semaphore on which the wait succeeded is stored here, which ties each new
                // entry to a slot that was actually taken.
                SemaphoreLicense.semaphores[name] = semaphore;
                return true;
            }
            // When reportFailure is set, a full semaphore is also reported to the validator; the
            // result is false either way.
            if (reportFailure)
            {
                validator.oiq(StringTable.plg(-908946483), this, Array.Empty<object>());
                return false;
            }
            return false;
        }
        return true;
    }

    protected override bool ReadXml(XmlReader reader)
    {
        string attribute = reader.GetAttribute(StringTable.plg(-908946935));
        if (attribute == null)
        {
            // A missing attribute means the default of one holder.
            this.count = 1;
        }
        else
        {
            this.count = SupportUtilities.ParseDigits(attribute);
        }
        return this.ReadChildren(reader);
    }

    protected override bool WriteXml(XmlWriter writer, IXmlContext context)
    {
        // A count of 1 is left out of the XML, which matches ReadXml's fallback when the attribute
        // is absent.
        if (this.count != 1)
        {
            writer.WriteAttributeString(StringTable.plg(-908946935), this.count.ToString());
        }
        return true;
    }

    static SemaphoreLicense()
    {
        semaphores = new Dictionary<string, Semaphore>();
    }
}
