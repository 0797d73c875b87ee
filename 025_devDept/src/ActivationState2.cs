/*
 * Holds one activation's settings: the license, key, identity, feature lists, mode flags, expiry
 * and callbacks, each behind a get/set pair. Calling Lock freezes a guarded subset: after it,
 * SetLicense, SetRequiresValidation, SetActivated, SetUpdateAllowed, SetTransferAllowed and
 * SetIdentity throw LicensingException, while MarkActivated can still set the activated flag. The
 * update and transfer permissions depend on activation: they can be set only after activation, and
 * they read as false until it happens. License and identity can be assigned once; after that,
 * assigning them again is allowed only with the same reference or the same string.
 */
using System;
using System.ComponentModel;

internal sealed partial class ActivationState2
{
    public bool ShowWarning;
    public bool AllowOffline;
    public bool AllowNetwork;
    private bool locked;
    private LicenseProfile host;
    /// <summary>
    /// Holds three states: 0 means never set, so IsActive asks the host; 1 is set by
    /// SetActive(true) and -1 by SetActive(false).
    /// </summary>
    private int activeState;
    private LicenseDocument license;
    private string key;
    private bool requiresValidation;
    private string[] features;
    private string[] modules;
    private bool diagnosticMode;
    private bool activated;
    private bool updateAllowed;
    private bool transferAllowed;
    private bool designMode;
    private bool hostedMode;
    private bool serverMode;
    private string[] entryArray;
    private bool silentMode;
    private bool trialMode;
    private bool cachedMode;
    private string identity;
    private bool sharedMode;
    private FilterPredicate filter;
    private ActivationHandler handler;
    private ValidateCallback validateCallback;
    private EntryCollection2 entries = new EntryCollection2();
    private ObservableStringDictionary properties = new ObservableStringDictionary();
    private ObservableStringDictionary settings = new ObservableStringDictionary();
    /// <summary>
    /// DateTime.MinValue means no expiry has been set, and GetExpiry returns it unchanged.
    /// </summary>
    private DateTime expiry = DateTime.MinValue;
    private DateTime expirySetAt = DateTime.MinValue;

    public LicenseProfile GetHost()
    {
        return host;
    }

    public void SetHost(LicenseProfile value)
    {
        host = value;
    }

    /// <summary>
    /// If SetActive was never called and a host exists, the host's IsValid decides. Without a host
    /// the unset state counts as active, because 0 is not -1; only SetActive(false) yields false.
    /// </summary>
    public bool IsActive()
    {
        if (activeState == 0 && GetHost() != null)
            return GetHost().IsValid();

        return activeState != -1;
    }

    public void SetActive(bool value)
    {
        activeState = value ? 1 : -1;
    }

    public LicenseDocument GetLicense()
    {
        return license;
    }

    public void SetLicense(LicenseDocument value)
    {
        // A second call passing the same instance goes through; passing a different instance, or
        // calling after Lock, throws.
        if (locked || license != null && !ReferenceEquals(license, value))
            throw new LicensingException(StringLookup.GetString(1159782433), new object[] { StringLookup.GetString(1159783686) });

        license = value;
    }

    public string GetKey()
    {
        return key;
    }

    public void SetKey(string value)
    {
        key = value;
    }

    public bool RequiresValidation()
    {
        return requiresValidation;
    }

    public void SetRequiresValidation(bool value)
    {
        if (locked)
            throw new LicensingException(StringLookup.GetString(1159782433), new object[] { StringLookup.GetString(1159782474) });

        requiresValidation = value;
    }

    public string[] GetFeatures()
    {
        return features;
    }

    public void SetFeatures(string[] value)
    {
        features = value;
    }

    public string[] GetModules()
    {
        return modules;
    }

    public void SetModules(string[] value)
    {
        modules = value;
    }

    public bool IsDiagnosticsEnabled()
    {
        return diagnosticMode;
    }

    public void SetDiagnosticMode(bool value)
    {
        diagnosticMode = value;
    }

    public bool IsActivated()
    {
        return activated;
    }

    public void SetActivated(bool value)
    {
        if (locked)
            throw new LicensingException(StringLookup.GetString(1159782433), new object[] { StringLookup.GetString(1159782507) });

        activated = value;
    }

    public bool IsUpdateAllowed()
    {
        // The stored flag is ANDed with activated, so a permission granted earlier reads false if
        // the activated flag is false.
        return updateAllowed && activated;
    }

    public void SetUpdateAllowed(bool value)
    {
        if (locked)
            throw new LicensingException(StringLookup.GetString(1159782433), new object[] { StringLookup.GetString(1159782519) });

        // Order matters: SetActivated(true) or MarkActivated must run before this setter, or it
        // throws even when the object is not locked.
        if (!activated)
            throw new LicensingException(StringLookup.GetString(1159782554));

        updateAllowed = value;
    }

    public bool IsTransferAllowed()
    {
        return transferAllowed && activated;
    }

    public void SetTransferAllowed(bool value)
    {
        if (locked)
            throw new LicensingException(StringLookup.GetString(1159782433), new object[] { StringLookup.GetString(1159782584) });

        // Same precondition as SetUpdateAllowed: the instance must already be activated.
        if (!activated)
            throw new LicensingException(StringLookup.GetString(1159782554));

        transferAllowed = value;
    }

    public bool IsDesignMode()
    {
        return designMode;
    }

    public void SetDesignMode(bool value)
    {
        designMode = value;
    }

    public bool IsHostedMode()
    {
        return hostedMode;
    }

    public void SetHostedMode(bool value)
    {
        hostedMode = value;
    }

    public bool IsServerMode()
    {
        return serverMode;
    }

    public void SetServerMode(bool value)
    {
        serverMode = value;
    }

    /// <summary>
    /// Builds the array once and caches it, so repeated calls return the same array instance;
    /// AddEntry clears the cache so that the next call rebuilds the array with the new entry.
    /// </summary>
    public string[] GetEntries()
    {
        if (entryArray != null)
            return entryArray;

        entryArray = new string[entries.Count];
        entries.CopyTo(entryArray, 0);
        return entryArray;
    }

    public ObservableStringDictionary GetProperties()
    {
        return properties;
    }

    public ObservableStringDictionary GetSettings()
    {
        return settings;
    }

    public bool IsSilentMode()
    {
        return silentMode;
    }

    public void SetSilentMode(bool value)
    {
        silentMode = value;
    }

    public bool IsTrialMode()
    {
        return trialMode;
    }

    public void SetTrialMode(bool value)
    {
        trialMode = value;
    }

    public bool IsCachedMode()
    {
        return cachedMode;
    }

    public void SetCachedMode(bool value)
    {
        cachedMode = value;
    }

    public string GetIdentity()
    {
        return identity;
    }

    public void SetIdentity(string value)
    {
        // Uses string value equality, so setting an equal identity string again is accepted; a
        // different one, or any call after Lock, throws.
        if (locked || identity != null && identity != value)
            throw new LicensingException(StringLookup.GetString(1159782433), new object[] { StringLookup.GetString(1159782598) });

        identity = value;
    }

    public bool IsSharedMode()
    {
        return sharedMode;
    }

    public void SetSharedMode(bool value)
    {
        sharedMode = value;
    }

    public DateTime GetExpiry()
    {
        // Returns the stored UTC expiry moved forward by the time elapsed since SetExpiry stored
        // it.
        if (expiry == DateTime.MinValue)
            return expiry;

        return expiry + (DateTime.UtcNow - expirySetAt);
    }

    public void SetExpiry(DateTime value)
    {
        // Converts the value to UTC before comparing it with UtcNow, so local and UTC inputs are
        // checked the same way; a time already past throws, and nothing is stored.
        value = value.ToUniversalTime();
        if (value < DateTime.UtcNow)
            throw new LicensingException(StringLookup.GetString(1159782637));

        expiry = value;
        // Records when the expiry was set; GetExpiry measures elapsed time from this.
        expirySetAt = DateTime.UtcNow;
        LicenseSession.WriteLog(StringLookup.GetString(1159790351), new object[] { value });
    }

    public FilterPredicate GetFilter()
    {
        return filter;
    }

    public void SetFilter(FilterPredicate value)
    {
        filter = value;
    }

    public ActivationHandler GetErrorReporter()
    {
        return handler;
    }

    public void SetHandler(ActivationHandler value)
    {
        handler = value;
    }

    public ValidateCallback GetValidateCallback()
    {
        return validateCallback;
    }

    public void SetValidateCallback(ValidateCallback value)
    {
        validateCallback = value;
    }

    public void AddEntry(string value)
    {
        CallerGuard.ThrowIfNull(value, StringLookup.GetString(1159790355));
        // Clears the cached array before adding, so GetEntries cannot return a stale copy.
        entryArray = null;
        entries.Add(value);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void Lock()
    {
        locked = true;
    }

    internal void MarkActivated()
    {
        // Sets the flag directly, skipping the lock check that SetActivated performs.
        activated = true;
    }
}
