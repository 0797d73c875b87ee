/*
 * Keeps the activation settings of one license element: a list of machine activation entries, a
 * list of activation servers, and a set of flags and texts. Validation first tries to match an
 * entry, either directly or from a token and code pair persisted in shared data. If that fails,
 * ValidateEntries may contact the servers through ValidateWithCallbackCore, copy the newest entry
 * from the server reply back into the local entry with the same Index, and match again. If that
 * also fails, it may show a UI page. Deactivation sends a code to the servers, and SaveKeys moves
 * entry keys into a shared stored list. Phases decide which child components take part, and
 * WriteContent/ReadContent save these settings to XML and load them back.
 */
#pragma warning disable
using System;
using System.Xml;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.Threading;
using ZaltaVex.Licensing.v5;

/// <summary>
/// Every setter calls EnsureEditable before comparing values, so even a call that sets the current
/// value again still goes through that check. Property-change notification is raised only when the
/// value actually changes.
/// </summary>
[System.SerializableAttribute()]
internal sealed class ActivationLicense : ElementBase, IVersionedItem {

    /// <summary>
    /// Set by TryMatchEntry when an entry validates and cleared by SaveKeys. ValidateQuick reads it
    /// to skip matching again, and Validate reads it after ValidateEntries to decide whether to
    /// evaluate the first phase.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool _matched;

    /// <summary>
    /// Holds the three phase names set in the static constructor. IsPhaseActive and GetCollection
    /// throw LicensingException for any other name. The second name is the starting step used by
    /// GetLastStep, Validate and EnsureFeatureRule.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private static readonly List<string> _knownPhases;

    /// <summary>
    /// GetNotes shows this placeholder when no notes are stored. SetNotes turns it back into null,
    /// so the placeholder is never kept in _notes or written to XML.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public static readonly string NullMarker;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public static readonly string[] PrimaryKeys;

    /// <summary>
    /// Has 41 entries, the same count as the array BuildReport returns. Several string ids (for
    /// example the third to fifth and the seventh to tenth) appear at the same positions in both,
    /// so reordering one without the other breaks that alignment.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public static readonly string[] ConfigKeys;

    /// <summary>
    /// Read through GetCount and changed through SetVersion. WriteContent writes it only when it is
    /// greater than 0, and ReadContent resets it to 0 when the attribute is missing.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int _version;

    /// <summary>
    /// An integer value of 0 means unset: GetAlgorithm then reports ActivationCode. WriteContent
    /// skips the attribute both for 0 and for ActivationCode, so the two read back the same way.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private CodeAlgorithm _codeAlgorithm;

    /// <summary>
    /// Written as an attribute when not null. BuildReport shows it with one substring removed and
    /// every 'C' replaced by 'X'.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string _licenseKey;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool _isFloating;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string _productVersion;

    /// <summary>
    /// SetUsageCount keeps this non-negative. A value of 0 is not written to XML and is restored as
    /// 0 on read.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int _usageCount;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool _isOfflineAllowed;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool _allowsDowngrade;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool _isActive;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool _requiresNetwork;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string _notes;

    /// <summary>
    /// The entry that last passed validation in TryMatchEntry, whether found directly or through
    /// the persisted token and code.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ActivationEntry _matchedEntry;

    /// <summary>
    /// A null value stands for the default text from the string table, which GetSummary returns
    /// instead. _details follows the same rule with its own default text.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string _summary;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string _details;

    /// <summary>
    /// The phase name reached by the latest Validate or ValidateQuick. Before either has run it is
    /// null, and GetLastStep then reports the starting phase.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string _lastStep;

    /// <summary>
    /// Controls NeedsRevalidation. Because Always is the default, WriteContent omits the attribute
    /// for Always and ReadContent falls back to Always when the attribute is absent.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ActivationMode _activationMode = ActivationMode.Always;

    /// <summary>
    /// The constructor adds one default entry and ReadContent adds one whenever none was read.
    /// BuildReport relies on this when it reads _entries[0].
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private NamedItemCollection _entries = new NamedItemCollection();

    /// <summary>
    /// Activation server addresses. Activation and deactivation try them in list order and stop at
    /// the first server that succeeds.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private DelimitedStringList _servers = new DelimitedStringList();

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool _isEnabled = true;

    /// <summary>
    /// Defaults to true. It is written only when false and read from XML only for the Version3
    /// format; other formats always load it as true.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool _allowsOverride = true;

    /// <summary>
    /// The change handler is registered before the default entry is added, so that first entry also
    /// passes through it and gets its Owner set.
    /// </summary>
    public ActivationLicense() {
        _entries.AddChangedHandler(new ResultEventHandler((object sender, CollectionChangedArgs e) => {
            if (e.GetAction() == CollectionChangeAction.Add) {
                ActivationEntry added = e.GetValue() as ActivationEntry;
                // An Index of 0 means the entry has no number yet; it receives one more than the
                // highest Index in the collection. For example, with existing entries indexed 1
                // and 3 the new entry becomes 4. Entries that arrive with a nonzero Index keep it.
                if (added.Index == 0) {
                    int next = 0;
                    foreach (ActivationEntry entry in _entries) {
                        if (entry.Index >= next) {
                            next = entry.Index + 1;
                        }
                    }
                    added.Index = next;
                }
                added.Owner = this;
            }
            // Every change, not only an addition, is passed up as a child change and then to the
            // owning product, when this element is attached to one.
            OnChildChanged(sender, StringTable.Get(-908938560), e);
            if (GetProduct() != null) {
                GetProduct().OnComponentsChanged(e);
            }
        }));
        _entries.AddItem(new ActivationEntry());
        // Server list changes are passed up under their own property name through
        // OnServersChanged.
        _servers.AddChangedHandler(new ResultEventHandler(OnServersChanged));
    }

    /// <summary>
    /// Builds the shared tables once per type: the notes placeholder, the key lists and the three
    /// phase names.
    /// </summary>
    static ActivationLicense() {
        NullMarker = ResourceFormatter.Format(StringTable.Get(-908936820));
        PrimaryKeys = new string[] {
            StringTable.Get(-908937176),
            StringTable.Get(-908937189),
            StringTable.Get(-908937211)};
        ConfigKeys = new string[] {
            StringTable.Get(-908935827),
            StringTable.Get(-908935837),
            StringTable.Get(-908935853),
            StringTable.Get(-908935750),
            StringTable.Get(-908935780),
            StringTable.Get(-908935807),
            StringTable.Get(-908935685),
            StringTable.Get(-908935709),
            StringTable.Get(-908936555),
            StringTable.Get(-908935742),
            StringTable.Get(-908937176),
            StringTable.Get(-908936152),
            StringTable.Get(-908937189),
            StringTable.Get(-908936171),
            StringTable.Get(-908936067),
            StringTable.Get(-908936957),
            StringTable.Get(-908936102),
            StringTable.Get(-908936121),
            StringTable.Get(-908936022),
            StringTable.Get(-908936060),
            StringTable.Get(-908935950),
            StringTable.Get(-908935969),
            StringTable.Get(-908935990),
            StringTable.Get(-908938448),
            StringTable.Get(-908938461),
            StringTable.Get(-908938496),
            StringTable.Get(-908938387),
            StringTable.Get(-908938407),
            StringTable.Get(-908938428),
            StringTable.Get(-908938317),
            StringTable.Get(-908938338),
            StringTable.Get(-908938363),
            StringTable.Get(-908938264),
            StringTable.Get(-908938289),
            StringTable.Get(-908938706),
            StringTable.Get(-908938732),
            StringTable.Get(-908938749),
            StringTable.Get(-908938644),
            StringTable.Get(-908938673),
            StringTable.Get(-908938572),
            StringTable.Get(-908938595)};
        _knownPhases = new List<string>();
        _knownPhases.Add(StringTable.Get(-908938610));
        _knownPhases.Add(StringTable.Get(-908938498));
        _knownPhases.Add(StringTable.Get(-908938520));
    }

    private void OnServersChanged(object sender, CollectionChangedArgs e) {
        OnChildChanged(sender, StringTable.Get(-908938542), e);
    }

    public override string GetTypeTag() {
        return ResourceFormatter.Format(StringTable.Get(-908938953));
    }

    /// <summary>
    /// Used as the element name in the LicensingException that IsPhaseActive and GetCollection
    /// throw for an unknown phase.
    /// </summary>
    public override string GetName2() {
        return StringTable.Get(-908938990);
    }

    public ActivationMode GetActivationMode() {
        return _activationMode;
    }

    public void SetActivationMode(ActivationMode value) {
        EnsureEditable();
        if ((_activationMode != value)) {
            _activationMode = value;
            OnPropertyChanged(StringTable.Get(-908939005));
        }
    }

    public NamedItemCollection GetEntries() {
        return _entries;
    }

    public DelimitedStringList GetRevision() {
        return _servers;
    }

    /// <summary>
    /// Returns _version, the same value SetVersion changes and WriteContent writes.
    /// </summary>
    public int GetCount() {
        return _version;
    }

    public void SetVersion(int value) {
        EnsureEditable();
        if ((_version != value)) {
            _version = value;
            OnPropertyChanged(StringTable.Get(-908938904));
        }
    }

    /// <summary>
    /// Any stored value other than 0 is returned as it is; 0 is reported as ActivationCode.
    /// </summary>
    public CodeAlgorithm GetAlgorithm() {
        if (((int)_codeAlgorithm != 0)) {
            return _codeAlgorithm;
        }
        return CodeAlgorithm.ActivationCode;
    }

    public void SetAlgorithm(CodeAlgorithm value) {
        EnsureEditable();
        if ((_codeAlgorithm != value)) {
            _codeAlgorithm = value;
            OnPropertyChanged(StringTable.Get(-908938924));
        }
    }

    public string GetLicenseKey() {
        return _licenseKey;
    }

    public void SetLicenseKey(string value) {
        EnsureEditable();
        if ((_licenseKey != value)) {
            _licenseKey = value;
            OnPropertyChanged(StringTable.Get(-908938944));
        }
    }

    public bool GetIsFloating() {
        return _isFloating;
    }

    public void SetIsFloating(bool value) {
        EnsureEditable();
        if ((_isFloating != value)) {
            _isFloating = value;
            OnPropertyChanged(StringTable.Get(-908938825));
        }
    }

    /// <summary>
    /// True as soon as one entry has a key or a code. ReportFailure uses it to choose between its
    /// two failure messages.
    /// </summary>
    public bool HasCredentials() {
        foreach (ActivationEntry entry in _entries) {
            if ((entry.GetKey() != null || entry.GetCode() != null)) {
                return true;
            }
        }
        return false;
    }

    public string GetProductVersion() {
        return _productVersion;
    }

    /// <summary>
    /// The value is checked by ClipboardHelper.CheckAddress before it is stored, so if that check
    /// throws, the old value stays. BuildReport later uses this value as the logo address when it
    /// starts with one of two prefixes.
    /// </summary>
    public void SetProductVersion(string value) {
        EnsureEditable();
        if ((_productVersion != value)) {
            ClipboardHelper.CheckAddress(value, true);
            _productVersion = value;
            OnPropertyChanged(StringTable.Get(-908938846));
        }
    }

    public int GetUsageCount() {
        return _usageCount;
    }

    public void SetUsageCount(int value) {
        EnsureEditable();
        // The range check runs before the equality test, so a negative value is rejected even if
        // nothing else would change.
        ArgumentGuard.NotLessThan(value, 0, StringTable.Get(-908938867));
        if ((_usageCount != value)) {
            _usageCount = value;
            OnPropertyChanged(StringTable.Get(-908938867));
        }
    }

    public bool GetIsOfflineAllowed() {
        return _isOfflineAllowed;
    }

    public void SetIsOfflineAllowed(bool value) {
        EnsureEditable();
        if ((_isOfflineAllowed != value)) {
            _isOfflineAllowed = value;
            OnPropertyChanged(StringTable.Get(-908938759));
        }
    }

    public bool GetAllowsDowngrade() {
        return _allowsDowngrade;
    }

    public void SetAllowsDowngrade(bool value) {
        EnsureEditable();
        if ((_allowsDowngrade != value)) {
            _allowsDowngrade = value;
            OnPropertyChanged(StringTable.Get(-908938784));
        }
    }

    public bool GetIsEnabled() {
        return _isEnabled;
    }

    public void SetIsEnabled(bool value) {
        EnsureEditable();
        if ((_isEnabled != value)) {
            _isEnabled = value;
            OnPropertyChanged(StringTable.Get(-908938801));
        }
    }

    public bool GetIsActive() {
        return _isActive;
    }

    public void SetIsActive(bool value) {
        EnsureEditable();
        if ((_isActive != value)) {
            _isActive = value;
            OnPropertyChanged(StringTable.Get(-908939209));
        }
    }

    public bool GetRequiresNetwork() {
        return _requiresNetwork;
    }

    public void SetRequiresNetwork(bool value) {
        EnsureEditable();
        if ((_requiresNetwork != value)) {
            _requiresNetwork = value;
            OnPropertyChanged(StringTable.Get(-908939229));
        }
    }

    public bool GetAllowsOverride() {
        return _allowsOverride;
    }

    public void SetAllowsOverride(bool value) {
        EnsureEditable();
        if ((_allowsOverride != value)) {
            _allowsOverride = value;
            OnPropertyChanged(StringTable.Get(-908939140));
        }
    }

    public string GetNotes() {
        if ((_notes != null)) {
            return _notes;
        }
        return NullMarker;
    }

    public void SetNotes(string value) {
        EnsureEditable();
        if ((_notes != value)) {
            // Setting the placeholder that GetNotes returns clears the notes instead of storing
            // the placeholder text.
            if ((value == NullMarker)) {
                value = null;
            }
            _notes = value;
            OnPropertyChanged(StringTable.Get(-908939180));
        }
    }

    public ActivationEntry GetMatchedEntry() {
        return _matchedEntry;
    }

    /// <summary>
    /// Returns the newest activation date among the entries, or DateTime.MinValue when no entry has
    /// a later date, for example when the collection is empty.
    /// </summary>
    public DateTime GetLatestDate() {
        DateTime latest = DateTime.MinValue;
        foreach (ActivationEntry entry in _entries) {
            if ((entry.GetActivationDate() > latest)) {
                latest = entry.GetActivationDate();
            }
        }
        return latest;
    }

    public string GetSummary() {
        if ((_summary != null)) {
            return _summary;
        }
        return StringTable.Get(-908939074);
    }

    public void SetSummary(string value) {
        EnsureEditable();
        if ((_summary != value)) {
            // Setting the default text clears the summary, so after a get/set round trip it is
            // still not written to XML.
            if ((value == StringTable.Get(-908939074))) {
                value = null;
            }
            _summary = value;
            OnPropertyChanged(StringTable.Get(-908949422));
        }
    }

    public string GetDetails() {
        if ((_details != null)) {
            return _details;
        }
        return StringTable.Get(-908949317);
    }

    public void SetDetails(string value) {
        EnsureEditable();
        if ((_details != value)) {
            if ((value == StringTable.Get(-908949317))) {
                value = null;
            }
            _details = value;
            OnPropertyChanged(StringTable.Get(-908949294));
        }
    }

    public override IList<string> GetKnownPhases() {
        return _knownPhases;
    }

    public override string GetLastStep() {
        return _lastStep ?? StringTable.Get(-908938498);
    }

    /// <summary>
    /// The finally block runs on every exit path. In a shared context it sets the shared flag that
    /// NeedsRevalidation reads in Once mode, so Once mode stops asking for revalidation after a
    /// Validate has run there.
    /// </summary>
    public override ValidationResult Validate(LicenseValidator validator) {
        try {
            _lastStep = StringTable.Get(-908938498);
            // The returned status is not used here, but the call runs TryMatchEntry and may set
            // _matched and _matchedEntry before the explicit match just below.
            GetRequiredAction(validator);
            if (TryMatchEntry(validator)) {
                _lastStep = StringTable.Get(-908938610);
                // A matched entry moves to the first phase. Child components are evaluated only if
                // that phase is active; otherwise the result is the enum value 4 cast directly.
                return IsPhaseActive(_lastStep) ? base.Validate(validator) : (ValidationResult)4;
            }
            ValidationResult result = ValidateEntries(validator);
            // Retry clears the cache with false and returns at once, so the next attempt starts
            // fresh.
            if ((result == ValidationResult.Retry)) {
                ClearCache(false);
                return result;
            }
            if ((result == ValidationResult.Valid)) {
                if (_matched) {
                    _lastStep = StringTable.Get(-908938610);
                    return IsPhaseActive(_lastStep) ? base.Validate(validator) : (ValidationResult)4;
                }
                // A Valid result without a match can still pass on a disabled host, but only when
                // the validator state entry keyed by this Id plus a suffix refers to this same
                // object.
                if (SupportUtilities.IsDisabledHost() && validator.GetState()[Id() + StringTable.Get(-908947659)] == this) {
                    return ValidationResult.Valid;
                }
            }
            // Children are evaluated first, and any result whose integer value is nonzero is
            // returned unchanged. On zero the third phase is tried: if it is active, the failure
            // is still reported, but the result of evaluating children again is returned.
            if (HasChildren()) {
                result = base.Validate(validator);
                if (((int)result != 0)) {
                    return result;
                }
                _lastStep = StringTable.Get(-908938520);
                if (IsPhaseActive(_lastStep)) {
                    ReportFailure(validator);
                    return base.Validate(validator);
                }
            }
            return ReportFailure(validator);
        } finally {
            if (IsSharedContext()) {
                SetSharedData(StringTable.Get(-908947678), true, SettingsScope.SharedOrUser);
            }
        }
    }

    /// <summary>
    /// The message depends on whether any entry holds a key or code. The validator's Report result
    /// becomes the result of the validation.
    /// </summary>
    private ValidationResult ReportFailure(LicenseValidator validator) {
        if (HasCredentials()) {
            return validator.Report(StringTable.Get(-908947694), this);
        }
        return validator.Report(StringTable.Get(-908947590), this);
    }

    /// <summary>
    /// Like Validate, but a match cached in _matched skips matching again, no server or UI step
    /// runs, and an inactive first phase yields Valid instead of the enum value 4.
    /// </summary>
    public override ValidationResult ValidateQuick(LicenseValidator validator) {
        _lastStep = StringTable.Get(-908938498);
        if (_matched || TryMatchEntry(validator)) {
            _lastStep = StringTable.Get(-908938610);
            if (!IsPhaseActive(_lastStep)) {
                return ValidationResult.Valid;
            }
            return base.ValidateQuick(validator);
        }
        ValidationResult result = base.ValidateQuick(validator);
        if (((int)result != 0)) {
            return result;
        }
        _lastStep = StringTable.Get(-908938520);
        if (IsPhaseActive(_lastStep)) {
            ReportFailure(validator);
            return base.ValidateQuick(validator);
        }
        return ReportFailure(validator);
    }

    /// <summary>
    /// The checks run in order: a match, design mode and Never all mean false, and Always means
    /// true. Once means true until the shared flag written by Validate is set. After that, the
    /// answer depends on HasRequiredAttribute. For example, in Once mode with the flag set and a
    /// required attribute present, the result is false because the mode is not WhenLicensed.
    /// </summary>
    protected override bool NeedsRevalidation(LicenseValidator validator) {
        if (TryMatchEntry(validator)) {
            return false;
        }
        if (validator.GetOptions().IsDesignMode()) {
            return false;
        }
        if ((_activationMode == ActivationMode.Never)) {
            return false;
        }
        if ((_activationMode == ActivationMode.Always)) {
            return true;
        }
        if ((_activationMode == ActivationMode.Once) && !(bool)GetSharedData(StringTable.Get(-908947678), false, SettingsScope.SharedOrUser)) {
            return true;
        }
        if (HasRequiredAttribute(validator)) {
            return _activationMode == ActivationMode.WhenLicensed;
        }
        return _activationMode == ActivationMode.WhenUnlicensed;
    }

    /// <summary>
    /// Without a match: Unavailable if pages would be shown, otherwise Limited when
    /// HasRequiredAttribute holds and NotLicensed when it does not. With a match the base class
    /// decides.
    /// </summary>
    public override ValidationStatus GetRequiredAction(LicenseValidator validator) {
        if (!TryMatchEntry(validator)) {
            if (!ShowsPages(validator)) {
                if (!HasRequiredAttribute(validator)) {
                    return ValidationStatus.NotLicensed;
                }
                return ValidationStatus.Limited;
            }
            return ValidationStatus.Unavailable;
        }
        return base.GetRequiredAction(validator);
    }

    /// <summary>
    /// The first pass accepts the first entry whose IsValid succeeds. Entry order therefore decides
    /// which entry becomes _matchedEntry when several are valid.
    /// </summary>
    protected bool TryMatchEntry(LicenseValidator validator) {
        validator.Trace(StringTable.Get(-908947618));
        foreach (ActivationEntry entry in _entries) {
            if (entry.IsValid(validator)) {
                _matched = true;
                _matchedEntry = entry;
                return true;
            }
        }
        // The persisted fallback needs a writable, non-debug validator that can persist, and no
        // marker yet in the product cache table for this Id. GetProduct must not be null here.
        if (!validator.GetOptions().IsReadOnly() && GetProduct().GetCacheEntryTable()[Id() + StringTable.Get(-908947637)] == null && !validator.GetOptions().IsDebugMode() && validator.GetOptions().CanPersist()) {
            foreach (ActivationEntry entry in _entries) {
                // Keys are formed as a prefix plus the entry Index plus the license serial. For an
                // entry with Index 2 and serial 12345, the prefix is followed by "212345".
                // StoreEntryKeys writes and SaveKeys clears these same keys.
                string token = GetSharedData(StringTable.Get(-908947535) + entry.GetIndex().ToString() + GetProduct().GetLicenseFile().GetSerial().ToString(), null, SettingsScope.SharedOrUser) as string;
                string code = GetSharedData(StringTable.Get(-908947550) + entry.GetIndex().ToString() + GetProduct().GetLicenseFile().GetSerial().ToString(), null, SettingsScope.SharedOrUser) as string;
                // A stored pair counts only if both halves exist, the entry accepts them through
                // Matches, and the entry then validates.
                if (token != null && code != null && entry.Matches(validator, token, code) && entry.IsValid(validator)) {
                    _matched = true;
                    _matchedEntry = entry;
                    return true;
                }
            }
            // After a failed persisted lookup the marker is stored, so later calls skip the
            // shared-data reads while that cache table keeps the marker.
            GetProduct().GetCacheEntryTable()[Id() + StringTable.Get(-908947637)] = new object();
        }
        return false;
    }

    /// <summary>
    /// The validator state key set below is cleared in finally on every path, including early
    /// returns and exceptions.
    /// </summary>
    public ValidationResult ValidateEntries(LicenseValidator validator) {
        try {
            bool applicable = false;
            foreach (ActivationEntry entry in GetEntries()) {
                if (entry.IsApplicable()) {
                    applicable = true;
                    break;
                }
            }
            // If no entry applies to this machine, a report naming the machine kind ends
            // validation before any server or UI step.
            if (!applicable) {
                return validator.Report(StringTable.Get(-908947565), this, ExtendedDiagnostics.GetMachineKind());
            }
            foreach (ActivationEntry entry in _entries) {
                // Entries holding a key or code are validated again with the extra true argument.
                // Their results are not used here, but the calls run before the server or UI step.
                if (entry.GetKey() != null || entry.GetCode() != null) {
                    entry.IsValid(validator, true);
                }
            }
            // This marker uses the same string that WriteContent writes for flags set to true.
            // ValidateWithCallbackCore sets it again after copying an entry from a server.
            validator.GetState()[StringTable.Get(-908947480)] = StringTable.Get(-908947495);
            // Servers are contacted when the element is floating, or when a product notice holds
            // the same value as the marker and at least one server exists. Errors are reported
            // only when no UI page will be shown afterwards.
            if (_isFloating || (GetProduct().GetNotices()[StringTable.Get(-908947508)] == StringTable.Get(-908947495) && _servers.Count > 0)) {
                ValidationResult result = ValidateWithCallback(validator, !ShowsPages(validator), null);
                if ((result == ValidationResult.Valid)) {
                    return ValidationResult.Valid;
                }
                if ((result == ValidationResult.Retry)) {
                    return result;
                }
            }
            // A quiet validator skips both UI and the required-attribute check and ends with
            // Invalid.
            if (!validator.IsQuiet()) {
                if (validator.IsAborted()) {
                    return ValidationResult.Invalid;
                }
                if (ShowsPages(validator) && validator.CanShowUi()) {
                    // After a successful page, a new match gives Valid. Without a match, the
                    // result is Valid only if HasRequiredAttribute holds. Any other page result
                    // ends with Invalid.
                    switch (ShowPage(validator, StringTable.Get(-908947912))) {
                        case ResultCode.Retry:
                            return ValidationResult.Retry;
                        case ResultCode.Success:
                            if (TryMatchEntry(validator)) {
                                return ValidationResult.Valid;
                            }
                            if (!HasRequiredAttribute(validator)) {
                                return ValidationResult.Invalid;
                            }
                            return ValidationResult.Valid;
                    }
                    return ValidationResult.Invalid;
                }
                if (HasRequiredAttribute(validator)) {
                    return ValidationResult.Valid;
                }
            }
        } finally {
            validator.GetState()[StringTable.Get(-908947480)] = null;
        }
        return ValidationResult.Invalid;
    }

    /// <summary>
    /// The entry is wrapped in an object array so the core method also fits the LicenseValidator3
    /// delegate used by BeginValidate.
    /// </summary>
    public ValidationResult ValidateWithCallback(LicenseValidator validator, bool reportErrors, ActivationEntry entry) {
        return ValidateWithCallbackCore(validator, reportErrors, new object[] { entry });
    }

    /// <summary>
    /// Entry selection order: the entry passed in, then a choice already stored in the validator
    /// state, then one chosen from GetValidEntries. Each server is then tried in order; the first
    /// success decides the result, and failures are collected into errors.
    /// </summary>
    private ValidationResult ValidateWithCallbackCore(LicenseValidator validator, bool reportErrors, object[] args) {
        ErrorCollection errors = new ErrorCollection(StringTable.Get(-908947922), this, null, ErrorSeverity.Normal);
        try {
            if ((_servers.Count == 0)) {
                errors.GetChildren().AddError(StringTable.Get(-908947953), this, null, ErrorSeverity.Low);
            } else {
                ActivationEntry selected = args[0] as ActivationEntry;
                if (selected == null) {
                    selected = validator.GetState()[StringTable.Get(-908947856)] as ActivationEntry;
                }
                if ((selected == null)) {
                    NamedItemCollection candidates = GetValidEntries();
                    if (candidates.Count > 0 && validator.GetState()[StringTable.Get(-908947856)] == null) {
                        // With one candidate, or when no UI may be shown, the first candidate is
                        // used; GetValidEntries puts its best entry there.
                        if (candidates.Count == 1 || !validator.CanShowUi()) {
                            selected = candidates[0];
                        } else {
                            ComboBox picker = new ComboBox();
                            ErrorLogger dialog = new ErrorLogger(null,
                                StringTable.Get(-908947876),
                                StringTable.Get(-908936787),
                                MessageBoxButtons.OKCancel, MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button1,
                                DialogOptions.None, picker);

                            Panel spacer = new Panel();
                            spacer.Height = 10;
                            dialog.AddControl(spacer);
                            int index = 0;
                            foreach (ActivationEntry candidate in candidates) {
                                picker.Items.Add(candidate);
                                // The last laptop candidate is preselected, otherwise the first
                                // one.
                                if (candidate.GetKind() == MachineKind.Laptop) {
                                    index = picker.Items.Count - 1;
                                }
                            }
                            if (picker.Items.Count == 0) {
                                picker.Items.Add(ResourceFormatter.Format(StringTable.Get(-908947779)));
                            }
                            picker.SelectedIndex = index;
                            picker.DropDownStyle = ComboBoxStyle.DropDownList;
                            dialog.AddControl(picker);
                            if ((validator.ShowDialogSafely(dialog) == DialogResult.OK)) {
                                // The choice is stored in the validator state so later calls in
                                // this validation reuse it without asking again. Cancelling
                                // returns Canceled before any server is contacted.
                                validator.GetState()[StringTable.Get(-908947856)] = picker.SelectedItem;
                                selected = picker.SelectedItem as ActivationEntry;
                            } else {
                                return ValidationResult.Canceled;
                            }
                        }
                    }
                }

                PropertyBag request = new PropertyBag();
                // The request carries the selected entry's Index as text, or null when nothing was
                // selected, together with a value copied from the validator state.
                request[StringTable.Get(-908947856)] = selected == null ? null : selected.GetIndex().ToString();
                request[StringTable.Get(-908936867)] = validator.GetState()[StringTable.Get(-908936867)] as string;
                foreach (string server in _servers) {
                    ActivationOutcome outcome = validator.Dispatch(StringTable.Get(-908947799), server, this, null, request, false);
                    if (outcome.Succeeded()) {
                        if (outcome.IsTransient()) {
                            return ValidationResult.Retry;
                        }
                        ActivationLicense received = outcome.Detail().GetComponents().FindById(Id()) as ActivationLicense;
                        if ((received != null)) {
                            ActivationEntry latest = null;
                            foreach (ActivationEntry candidate in received.GetEntries()) {
                                // The returned entry with the latest activation date wins; on
                                // equal dates the earlier one in the list is kept.
                                if (latest == null || latest.GetActivationDate() < candidate.GetActivationDate()) {
                                    latest = candidate;
                                }
                            }
                            ActivationEntry local = null;
                            foreach (ActivationEntry candidate in _entries) {
                                // Local and returned entries are paired by Index. If several local
                                // entries share that Index, the last one found is used.
                                if (candidate.Index == latest.Index) {
                                    local = candidate;
                                }
                            }
                            if (local != null) {
                                // The copy and the product id update happen under a shared lock so
                                // other threads do not see one without the other.
                                lock (CachingLicenseProvider.guard) {
                                    local.CopyFrom(latest);
                                    GetProduct().SetProductId(outcome.Detail().GetProductId());
                                }
                                validator.GetState()[StringTable.Get(-908947480)] = StringTable.Get(-908947495);
                                // The copied entry must now match. If it does not, the error is
                                // reported when requested and the result is Invalid, without
                                // trying further servers.
                                if (!TryMatchEntry(validator)) {
                                    errors.GetChildren().AddError(StringTable.Get(-908947694), this, null, ErrorSeverity.Normal);
                                    if (reportErrors) {
                                        validator.Report(errors);
                                    }
                                    return ValidationResult.Invalid;
                                }
                                // Unless validation is already at the Complete level, the license
                                // file and instance id from the reply are applied, and that result
                                // is returned.
                                if (validator.GetValidationLevel(GetProduct()) != ValidationLevel.Complete) {
                                    return validator.ApplyLicense(outcome.Detail().GetLicenseFile(), outcome.Detail().GetInstanceId());
                                }
                                return ValidationResult.Valid;
                            }
                        }
                        // Reached when the reply has no component with this Id or no local entry
                        // with the same Index; the returned license file is then applied directly.
                        return validator.ApplyLicense(outcome.Detail().GetLicenseFile(), outcome.Detail().GetInstanceId());
                    }
                    LicensingException failure = outcome.Error() as LicensingException;
                    // Outside debug mode a LicensingException contributes only its message
                    // template. Other errors, and every error in debug mode, are recorded with the
                    // exception under a generic message. The loop then moves on to the next
                    // server.
                    if ((failure == null || validator.GetOptions().IsDebugMode())) {
                        errors.GetChildren().AddError(StringTable.Get(-908947816), this, outcome.Error(), ErrorSeverity.High, server);
                    } else {
                        errors.GetChildren().AddError(failure.GetMessageTemplate(), this, null, ErrorSeverity.High, server);
                    }
                }
            }
        } catch (ThreadAbortException e) {
            // An abort of the worker thread is recorded as a low-severity error in the collection.
            errors.GetChildren().AddError(StringTable.Get(-908947718), this, e, ErrorSeverity.Low);
        }
        if (reportErrors) {
            validator.Report(errors);
        }
        return ValidationResult.Invalid;
    }

    /// <summary>
    /// Runs the same core as ValidateWithCallback through a ValidationWorker, which receives the
    /// handler and the packed arguments.
    /// </summary>
    public ValidationWorker BeginValidate(LicenseValidator validator, bool reportErrors, ActivationEntry entry, EventHandler handler) {
        return new ValidationWorker(new LicenseValidator3(ValidateWithCallbackCore), validator, reportErrors, new object[] { entry }, handler);
    }

    /// <summary>
    /// True when the given entry itself matches the key. Otherwise, if another entry matches, the
    /// answer comes from TryMatchEntry. False when no entry matches.
    /// </summary>
    public bool HasDuplicateKey(LicenseValidator validator, string key, ActivationEntry entry) {
        if (!entry.Matches(validator, key)) {
            foreach (ActivationEntry other in _entries) {
                if (!ReferenceEquals(other, entry) && other.Matches(validator, key)) {
                    return TryMatchEntry(validator);
                }
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// True only when children exist, the starting phase's collection contains at least one
    /// ILicenseInfo component (searched with the recursive flag), and the base status is neither
    /// NotLicensed nor Unavailable.
    /// </summary>
    public bool HasRequiredAttribute(LicenseValidator validator) {
        if (!HasChildren()) {
            return false;
        }
        LicenseComponent[] infos = GetCollection(StringTable.Get(-908938498)).FindAll(typeof(ILicenseInfo), true);
        if (infos == null || infos.Length == 0) {
            return false;
        }
        ValidationStatus status = base.GetRequiredAction(validator);
        if (status == ValidationStatus.NotLicensed || status == ValidationStatus.Unavailable) {
            return false;
        }
        return true;
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public ValidationResult Deactivate(LicenseValidator validator, bool reportErrors, DeactivationPhase phase) {
        return DeactivateCore(validator, reportErrors, new object[] { phase });
    }

    /// <summary>
    /// An inactive element fails at once. In the Commit phase the keys are saved and cleared before
    /// any server is contacted, so they are cleared even if the server step later fails.
    /// </summary>
    private ValidationResult DeactivateCore(LicenseValidator validator, bool reportErrors, object[] args) {
        if (!_isActive) {
            if (reportErrors) {
                validator.Report(StringTable.Get(-908947744), this, null, ErrorSeverity.High);
            }
            return ValidationResult.Invalid;
        }
        try {
            DeactivationPhase phase = (DeactivationPhase)args[0];
            if (phase == DeactivationPhase.Commit) {
                SaveKeys();
                validator.CreateCode(this);
            }

            if (_servers.Count > 0) {
                ValidationResult result = DeactivateEntries(validator, reportErrors, phase);
                // A failed server step ends deactivation only when the phase has integer value 0.
                // Even then, a Canceled result does not end it when _requiresNetwork is set.
                if ((result != ValidationResult.Valid) && (int)phase == 0) {
                    if (!_requiresNetwork || result != ValidationResult.Canceled) {
                        return result;
                    }
                }
            }

            if ((phase == DeactivationPhase.Commit)) {
                GetProduct().SaveIfDirty();
            }
        } catch (Exception e) {
            // Any exception, including one from SaveKeys or SaveIfDirty, becomes an Invalid
            // result, reported only when requested.
            if ((reportErrors)) {
                validator.Report(StringTable.Get(-908947767), this, e, ErrorSeverity.High);
            }
            return ValidationResult.Invalid;
        }
        return ValidationResult.Valid;
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public ValidationWorker BeginDeactivate(LicenseValidator validator, bool reportErrors, DeactivationPhase phase, EventHandler handler) {
        return new ValidationWorker(new LicenseValidator3(DeactivateCore), validator, reportErrors, new object[] { phase }, handler);
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public ValidationResult DeactivateEntries(LicenseValidator validator, bool reportErrors, DeactivationPhase phase) {
        return DeactivateEntriesCore(validator, reportErrors, new object[] { phase });
    }

    /// <summary>
    /// Returns Valid at the first server that succeeds, without reporting the collected errors.
    /// Otherwise it returns Canceled when every failure was a network fault, and Invalid otherwise.
    /// </summary>
    private ValidationResult DeactivateEntriesCore(LicenseValidator validator, bool reportErrors, object[] args) {
        ErrorCollection errors = new ErrorCollection(StringTable.Get(-908948180), this, null, ErrorSeverity.Normal);
        // Starts true and is ANDed with each failure, so it stays true when no server was tried,
        // for example when the element is inactive or has no servers. With two servers, a network
        // fault followed by a rejection gives false and the result is Invalid.
        bool networkFault = true;
        try {
            if (!_isActive) {
                errors.GetChildren().AddError(StringTable.Get(-908947744), this, null, ErrorSeverity.Low);
            } else if (_servers.Count == 0) {
                errors.GetChildren().AddError(StringTable.Get(-908947953), this, null, ErrorSeverity.Low);
            } else {
                PropertyBag request = new PropertyBag();
                // The request carries a code created for this element and the phase name as text.
                request[StringTable.Get(-908948209)] = validator.CreateCode(this);
                request[StringTable.Get(-908948106)] = ((DeactivationPhase)args[0]).ToString();
                foreach (string server in _servers) {
                    validator.Trace(StringTable.Get(-908948130), server, args[0]);
                    ActivationOutcome outcome = validator.Dispatch(StringTable.Get(-908948047), server, this, null, request, false);
                    validator.Trace(StringTable.Get(-908948062), outcome);
                    if ((outcome.Succeeded())) {
                        return ValidationResult.Valid;
                    }
                    networkFault &= outcome.IsNetworkFault();
                    LicensingException failure = outcome.Error() as LicensingException;
                    if ((failure == null || validator.GetOptions().IsDebugMode())) {
                        errors.GetChildren().AddError(StringTable.Get(-908947816), this, outcome.Error(), ErrorSeverity.High, server);
                    } else {
                        errors.GetChildren().AddError(failure.GetMessageTemplate(), this, outcome.Error(), ErrorSeverity.High, server);
                    }
                }
            }
        } catch (ThreadAbortException e) {
            errors.GetChildren().AddError(StringTable.Get(-908947718), this, e, ErrorSeverity.Low);
        }
        if ((reportErrors)) {
            validator.Report(errors);
        }
        if (!networkFault) {
            return ValidationResult.Invalid;
        }
        return ValidationResult.Canceled;
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public ValidationWorker BeginDeactivateEntries(LicenseValidator validator, bool reportErrors, DeactivationPhase phase, EventHandler handler) {
        return new ValidationWorker(new LicenseValidator3(DeactivateEntriesCore), validator, reportErrors, new object[] { phase }, handler);
    }

    /// <summary>
    /// With a shared store the stored array is returned as read, and it can be null. Otherwise the
    /// list is built from each entry's session and then its token, each with its own prefix.
    /// </summary>
    internal string[] LoadStoredKeys() {
        if (ArgumentGuard.HasSharedStore()) {
            return GetSharedData(StringTable.Get(-908947973), SettingsScope.SharedOrUser) as string[];
        }
        ArrayList keys = new ArrayList();
        foreach (ActivationEntry entry in _entries) {
            if ((entry.GetSession() != null)) {
                keys.Add(StringTable.Get(-908947995) + entry.GetSession());
            }
            if ((entry.GetToken() != null)) {
                keys.Add(StringTable.Get(-908948001) + entry.GetToken());
            }
        }
        return keys.ToArray(typeof(string)) as string[];
    }

    /// <summary>
    /// Clears _matched, erases each entry's persisted token and code, and resets every entry.
    /// Tokens and sessions are added after the previously stored strings, so the stored list only
    /// grows. For example, 2 stored strings plus one entry with a token and a session give 4. When
    /// the combined list is empty, nothing is written.
    /// </summary>
    public void SaveKeys() {
        _matched = false;
        string[] stored = GetSharedData(StringTable.Get(-908947973), SettingsScope.SharedOrUser) as string[];
        StringList keys = new StringList();
        if ((stored != null) && (stored.Length != 0)) {
            keys.AddRange(stored);
        }
        foreach (ActivationEntry entry in _entries) {
            SetSharedData(StringTable.Get(-908947535) + entry.GetIndex().ToString() + GetProduct().GetLicenseFile().GetSerial().ToString(), null, SettingsScope.SharedOrUser);
            SetSharedData(StringTable.Get(-908947550) + entry.GetIndex().ToString() + GetProduct().GetLicenseFile().GetSerial().ToString(), null, SettingsScope.SharedOrUser);
            if ((entry.GetToken() != null)) {
                keys.AddString(StringTable.Get(-908948001) + entry.GetToken());
            }
            if ((entry.GetSession() != null)) {
                keys.AddString(StringTable.Get(-908947995) + entry.GetSession());
            }
            entry.Reset();
        }
        if ((keys.Count > 0)) {
            stored = new string[keys.Count];
            keys.CopyStringsTo(stored, 0);
            SetSharedData(StringTable.Get(-908947973), stored, SettingsScope.SharedOrUser);
        }
    }

    /// <summary>
    /// Persists the token and code under the keys TryMatchEntry reads. This needs a shared store, a
    /// non-debug validator and permission to persist.
    /// </summary>
    internal void StoreEntryKeys(LicenseValidator validator, ActivationEntry entry) {
        if (!ArgumentGuard.HasSharedStore()) {
            return;
        }
        if (!validator.GetOptions().IsDebugMode() && validator.GetOptions().CanPersist()) {
            SetSharedData(StringTable.Get(-908947535) + entry.GetIndex().ToString() + GetProduct().GetLicenseFile().GetSerial().ToString(), entry.GetToken());
            SetSharedData(StringTable.Get(-908947550) + entry.GetIndex().ToString() + GetProduct().GetLicenseFile().GetSerial().ToString(), entry.GetCode());
        }
    }

    /// <summary>
    /// For the signature context, the children are first rearranged under a feature rule. The
    /// content is then written in a fixed order: attributes, base content, entries, servers, and
    /// text elements.
    /// </summary>
    protected override bool WriteContent(XmlWriter writer, IXmlContext context) {
        if (context == IXmlContext.Signature) {
            EnsureFeatureRule();
        }
        // Every entry must carry the same features in the same order with the same values,
        // compared with !=. For example, features [a, b] in the first entry and [a] in the second
        // throw.
        if ((_entries.Count > 1)) {
            ActivationEntry first = _entries[0];
            for (int i = 1; i < _entries.Count; i++) {
                ActivationEntry other = _entries[i];
                if ((other.GetFeatures().Count != first.GetFeatures().Count)) {
                    throw new LicensingException(StringTable.Get(-908948015));
                }
                for (int j = 0; j < first.GetFeatures().Count; j++) {
                    if ((first.GetFeatures()[j].GetValue() != other.GetFeatures()[j].GetValue())) {
                        throw new LicensingException(StringTable.Get(-908948015));
                    }
                }
            }
        }

        // For formats up to Version5, an entry whose kind is above Workstation requires Version5.
        if (GetProduct() != null && GetProduct().GetFormatVersion() <= ProductLicense.Version5) {
            foreach (ActivationEntry entry in _entries) {
                if (entry.GetKind() > MachineKind.Workstation) {
                    RequireVersion(ProductLicense.Version5, StringTable.Get(-908948430));
                }
            }
        }

        // Each flag is written only when it differs from its default, and ReadContent restores the
        // same defaults when an attribute is missing.
        if ((!_isEnabled)) {
            writer.WriteAttributeString(StringTable.Get(-908948455), StringTable.Get(-908948479));
        }
        if ((_isActive)) {
            writer.WriteAttributeString(StringTable.Get(-908948363), StringTable.Get(-908947495));
        }
        if ((_requiresNetwork)) {
            writer.WriteAttributeString(StringTable.Get(-908948383), StringTable.Get(-908947495));
        }
        if ((_activationMode != ActivationMode.Always)) {
            writer.WriteAttributeString(StringTable.Get(-908948414), ((int)_activationMode).ToString());
        }
        if ((_isOfflineAllowed)) {
            writer.WriteAttributeString(StringTable.Get(-908948305), StringTable.Get(-908947495));
        }
        if ((_allowsDowngrade)) {
            writer.WriteAttributeString(StringTable.Get(-908948330), StringTable.Get(-908947495));
        }
        if ((!_allowsOverride)) {
            writer.WriteAttributeString(StringTable.Get(-908948227), StringTable.Get(-908948479));
        }
        if ((_isFloating)) {
            writer.WriteAttributeString(StringTable.Get(-908948256), StringTable.Get(-908947495));
        }
        if ((_version > 0)) {
            writer.WriteAttributeString(StringTable.Get(-908948269), _version.ToString());
        }
        if ((_codeAlgorithm != CodeAlgorithm.ActivationCode) && (int)_codeAlgorithm != 0) {
            writer.WriteAttributeString(StringTable.Get(-908950721), ((int)_codeAlgorithm).ToString());
        }
        if ((_licenseKey != null)) {
            writer.WriteAttributeString(StringTable.Get(-908950737), _licenseKey);
        }
        if ((_usageCount != 0)) {
            writer.WriteAttributeString(StringTable.Get(-908950754), _usageCount.ToString());
        }
        if ((_productVersion != null)) {
            writer.WriteAttributeString(StringTable.Get(-908950774), _productVersion.ToString());
        }

        if ((!base.WriteContent(writer, context))) {
            return false;
        }

        foreach (ActivationEntry entry in _entries) {
            entry.WriteXml(writer, context);
        }

        foreach (string server in _servers) {
            writer.WriteStartElement(StringTable.Get(-908950667));
            writer.WriteAttributeString(StringTable.Get(-908950678), server);
            writer.WriteEndElement();
        }

        // Notes, summary and details are written as CDATA elements that carry one fixed attribute,
        // and only when they hold a value.
        if ((_notes != null)) {
            writer.WriteStartElement(StringTable.Get(-908939180));
            writer.WriteAttributeString(StringTable.Get(-908950696), StringTable.Get(-908950712));
            writer.WriteCData(_notes);
            writer.WriteEndElement();
        }
        if ((_summary != null)) {
            writer.WriteStartElement(StringTable.Get(-908949422));
            writer.WriteAttributeString(StringTable.Get(-908950696), StringTable.Get(-908950712));
            writer.WriteCData(_summary);
            writer.WriteEndElement();
        }
        if ((_details != null)) {
            writer.WriteStartElement(StringTable.Get(-908950593));
            writer.WriteAttributeString(StringTable.Get(-908950696), StringTable.Get(-908950712));
            writer.WriteCData(_details);
            writer.WriteEndElement();
        }

        return true;
    }

    /// <summary>
    /// Does nothing for the Version3 format, with no children, when overrides are off, or when a
    /// FeatureListRule child already exists. Otherwise it moves every child under a new rule tagged
    /// with the starting phase, so that phase becomes active in IsPhaseActive.
    /// </summary>
    private void EnsureFeatureRule() {
        if (GetProduct() != null && GetProduct().GetFormatVersion() == ProductLicense.Version3) {
            return;
        }

        if ((!HasChildren() || !_allowsOverride)) {
            return;
        }

        bool hasRule = false;
        foreach (LicenseComponent child in GetChildren()) {
            if (child is FeatureListRule) {
                hasRule = true;
                break;
            }
        }
        if ((hasRule)) {
            return;
        }

        FeatureListRule rule = new FeatureListRule();
        rule.GetFeatures().AddString(StringTable.Get(-908938498));
        foreach (LicenseComponent child in GetChildren()) {
            // The children are copied into the rule before the list is cleared; clearing first
            // would lose them.
            rule.GetChildren().AddComponent(child);
        }
        GetChildren().Clear();
        GetChildren().AddComponent(rule);
    }

    /// <summary>
    /// All attributes are read before base.ReadContent is called, and every one that is missing
    /// resets its field to the default that WriteContent leaves out.
    /// </summary>
    protected override bool ReadContent(XmlReader reader) {
        _isEnabled = reader.GetAttribute(StringTable.Get(-908948455)) != StringTable.Get(-908948479);
        _isActive = reader.GetAttribute(StringTable.Get(-908948363)) == StringTable.Get(-908947495);
        _requiresNetwork = reader.GetAttribute(StringTable.Get(-908948383)) == StringTable.Get(-908947495);
        _isOfflineAllowed = reader.GetAttribute(StringTable.Get(-908948305)) == StringTable.Get(-908947495);
        _allowsDowngrade = reader.GetAttribute(StringTable.Get(-908948330)) == StringTable.Get(-908947495);
        // The override flag is read from XML only for the Version3 format; otherwise it is forced
        // to true, matching EnsureFeatureRule and IsPhaseActive.
        if (GetProduct() != null && GetProduct().GetFormatVersion() == ProductLicense.Version3) {
            _allowsOverride = reader.GetAttribute(StringTable.Get(-908948227)) != StringTable.Get(-908948479);
        } else {
            _allowsOverride = true;
        }
        _licenseKey = reader.GetAttribute(StringTable.Get(-908950737));
        _notes = null;
        _entries.Clear();
        _isFloating = reader.GetAttribute(StringTable.Get(-908948256)) == StringTable.Get(-908947495);
        _servers.Clear();
        string attr = reader.GetAttribute(StringTable.Get(-908948269));
        if ((attr != null)) {
            _version = SupportUtilities.ParseDigits(attr);
        } else {
            _version = 0;
        }
        attr = reader.GetAttribute(StringTable.Get(-908950721));
        if ((attr != null)) {
            _codeAlgorithm = (CodeAlgorithm)SupportUtilities.ParseDigits(attr);
        } else {
            _codeAlgorithm = CodeAlgorithm.NotSet;
        }
        attr = reader.GetAttribute(StringTable.Get(-908948414));
        if ((attr != null)) {
            _activationMode = (ActivationMode)SupportUtilities.ParseDigits(attr);
        } else {
            _activationMode = ActivationMode.Always;
        }
        attr = reader.GetAttribute(StringTable.Get(-908950754));
        if ((attr != null)) {
            _usageCount = SupportUtilities.ParseDigits(attr);
        } else {
            _usageCount = 0;
        }
        _productVersion = reader.GetAttribute(StringTable.Get(-908950774));

        if ((!base.ReadContent(reader))) {
            return false;
        }
        if ((!reader.IsEmptyElement)) {
            // Server validation is switched off while servers are loaded and switched back on
            // after the loop.
            _servers.SetValidateItems(false);
            reader.Read();
            while ((!reader.EOF)) {
                if ((reader.IsStartElement())) {
                    string name = reader.Name;
                    if (name == StringTable.Get(-908950626)) {
                        ActivationEntry entry = new ActivationEntry();
                        // ReadXml leaves the reader past the entry, so the loop continues without
                        // an extra Read. Adding the entry goes through the change handler, which
                        // sets its Owner and numbers it if its Index is 0.
                        if ((!entry.ReadXml(reader))) {
                            return false;
                        }
                        _entries.AddItem(entry);
                        continue;
                    }
                    if (name == StringTable.Get(-908950667)) {
                        attr = reader.GetAttribute(StringTable.Get(-908950678));
                        // A server element without its address attribute makes the whole read
                        // fail.
                        if ((attr == null)) {
                            return false;
                        }
                        _servers.AddItem(attr);
                        reader.Read();
                        continue;
                    }
                    if (name == StringTable.Get(-908950644)) {
                        if (ReadChild(reader)) {
                            continue;
                        }
                        return false;
                    }
                    if (name == StringTable.Get(-908939180)) {
                        // Moves into the element, reads its text, then reads past the end tag.
                        // Summary and details below use the same three steps.
                        reader.Read();
                        _notes = reader.ReadString();
                        reader.Read();
                        continue;
                    }
                    if (name == StringTable.Get(-908949422)) {
                        reader.Read();
                        _summary = reader.ReadString();
                        reader.Read();
                        continue;
                    }
                    if (name == StringTable.Get(-908950593)) {
                        reader.Read();
                        _details = reader.ReadString();
                        reader.Read();
                        continue;
                    }
                    reader.Skip();
                } else {
                    // An end tag closes this element: the reader moves past it and the loop stops.
                    reader.Read();
                    break;
                }
            }
            _servers.SetValidateItems(true);
        } else {
            reader.Read();
        }
        // Guarantees at least one entry after reading, as the constructor does.
        if ((_entries.Count == 0)) {
            _entries.AddItem(new ActivationEntry());
        }
        return true;
    }

    protected internal override void ResetCollections() {
        base.ResetCollections();
        _entries.Reset();
        _servers.Reset();
    }

    /// <summary>
    /// A page override registered under the same name disables the built-in page for that name. A
    /// null name gives the authentication page, and any name not handled here goes to the base
    /// class.
    /// </summary>
    protected override ViewControl CreateComponent(string name, LicenseValidator validator) {
        if (GetPageOverrides()[name] == null) {
            if (name == StringTable.Get(-908950656)) {
                return new LicenseKeyPage(this);
            }
            if (name == StringTable.Get(-908950545)) {
                return new ActivationForm2(this);
            }
            if (name == StringTable.Get(-908950572)) {
                return new ActivationPanel(this, true);
            }
            if (name == StringTable.Get(-908950592)) {
                // The selection page receives the inverse of HasRequiredAttribute and the
                // ILicenseInfo components of the starting phase.
                return new ItemSelectionPage(!HasRequiredAttribute(validator), GetCollection(StringTable.Get(-908938498)).FindAll(typeof(ILicenseInfo), true));
            }
            if (name == StringTable.Get(-908948047)) {
                return new DeactivationPage(this);
            }
            if (name == null || name == StringTable.Get(-908947912)) {
                return new AuthenticationPage(this);
            }
        }
        return base.CreateComponent(name, validator);
    }

    /// <summary>
    /// Without a required attribute the text is a single message with the product name. Otherwise
    /// the product codes are joined by a separator chosen by whether a MarkerAttribute is present,
    /// and a suffix is appended. Codes A and B give "A sep B" plus the suffix, and that text is
    /// then placed in the outer format with the product name.
    /// </summary>
    public static string BuildKeyDescription(ActivationLicense license, LicenseValidator validator) {
        StringBuilder text = new StringBuilder();
        if (!license.HasRequiredAttribute(validator)) {
            text.Append(ResourceFormatter.Format(StringTable.Get(-908950987), validator.GetProperties().GetProductName()));
        } else {
            ComponentCollection infos = license.GetCollection(StringTable.Get(-908938498));
            string separator = infos.FindFirst(typeof(MarkerAttribute), true) == null ? ResourceFormatter.Format(StringTable.Get(-908951035)) : ResourceFormatter.Format(StringTable.Get(-908951023));
            foreach (ILicenseInfo info in infos.GetLicenseInfos()) {
                if (text.Length > 0) {
                    text.Append(' ');
                    text.Append(separator);
                    text.Append(' ');
                }
                text.Append(info.GetProductCode(validator));
            }
            text.Append(ResourceFormatter.Format(StringTable.Get(-908950920)));
        }
        return ResourceFormatter.Format(StringTable.Get(-908950949), text, validator.GetProperties().GetProductName());
    }

    public string[] BuildReport(LicenseValidator validator, string code, string comment, bool preview) {
        // A missing validator is replaced by one created for the owning product.
        if (validator == null) {
            validator = LicenseValidator.Create(GetProduct());
        }
        StringBuilder entries = new StringBuilder();
        bool preferredShown = false;
        foreach (ActivationEntry entry in _entries) {
            // Only entries of unknown kind or of the current machine's kind are listed. The first
            // preferred one uses a distinct format, and later preferred ones use the normal
            // format.
            if (entry.GetKind() == MachineKind.Unknown || entry.GetKind() == ExtendedDiagnostics.GetMachineKind()) {
                if (entry.IsPreferred() && !preferredShown) {
                    preferredShown = true;
                    entries.AppendFormat(StringTable.Get(-908950861), entry.GetIndex(), entry.ToString());
                } else {
                    entries.AppendFormat(StringTable.Get(-908950901), entry.GetIndex(), entry.ToString());
                }
            }
        }
        // When nothing was listed, a placeholder line with index 0 keeps the list from being
        // empty.
        if (entries.Length == 0) {
            entries.AppendFormat(StringTable.Get(-908950901), 0, ResourceFormatter.Format(StringTable.Get(-908947779)));
        }

        // Preview mode uses a fixed address. An address without the marker substring gets a prefix
        // before it is turned into a resource URI.
        string helpAddress = preview ? StringTable.Get(-908950806) : validator.GetProperties().GetHelpAddress();
        if (helpAddress != null) {
            if (helpAddress.IndexOf(StringTable.Get(-908950833)) == -1) {
                helpAddress = StringTable.Get(-908950847) + helpAddress;
            }
            helpAddress = SupportUtilities.BuildResourceUri(helpAddress, validator).ToString();
        }

        BrandingInfo branding = GetProduct().GetLicenseFile().GetBranding();
        if (branding == null) {
            branding = new BrandingInfo(BrandingInfo.Default);
        }

        string logo = null;
        // The product version is used as the logo address when it starts with either prefix.
        // Otherwise the branding label is used, and if that is missing, a fixed fallback.
        if (_productVersion != null && (_productVersion.StartsWith(StringTable.Get(-908950847)) || _productVersion.StartsWith(StringTable.Get(-908951241)))) {
            logo = _productVersion;
        } else {
            logo = branding.GetLabelMap().Lookup(StringTable.Get(-908951258));
        }
        if (logo == null) {
            logo = StringTable.Get(-908951276);
        }
        if (logo != null) {
            logo = string.Format(StringTable.Get(-908951186), SupportUtilities.BuildResourceUri(logo, validator));
        }

        Uri headerUri = SupportUtilities.BuildResourceUri(branding.GetLabelMap().Lookup(StringTable.Get(-908951211), StringTable.Get(-908951221)), validator);
        Uri footerUri = SupportUtilities.BuildResourceUri(branding.GetLabelMap().Lookup(StringTable.Get(-908951106), StringTable.Get(-908951123), StringTable.Get(-908951133), StringTable.Get(-908951145)), validator);

        // The positions in this array follow ConfigKeys. Preview mode swaps names, publisher and
        // contact for sample strings. Colors are looked up with a key and a list of fallback keys,
        // and the last element is a sequence number from the validator.
        return new string[] {
            Id(),
            GetProduct().GetInstanceId(),
            ResourceFormatter.Format(StringTable.Get(-908935853), validator.GetProperties().GetProductName()),
            ResourceFormatter.Format(StringTable.Get(-908935750), preview ? StringTable.Get(-908951158) : validator.GetProperties().GetProductName()),
            ResourceFormatter.Format(StringTable.Get(-908935780)),
            code,
            ResourceFormatter.Format(StringTable.Get(-908935685)).Replace(StringTable.Get(-908943042), string.Empty),
            ResourceFormatter.Format(StringTable.Get(-908935709)),
            ResourceFormatter.Format(StringTable.Get(-908936555), preview ? StringTable.Get(-908951158) : validator.GetProperties().GetProductName()),
            ResourceFormatter.Format(StringTable.Get(-908935742)),
            GetProduct().GetKeyValue(),
            ResourceFormatter.Format(StringTable.Get(-908936152)),
            _entries[0].GetHardware().ToDisplayString(),
            ResourceFormatter.Format(StringTable.Get(-908936171)).Replace(StringTable.Get(-908943042), string.Empty),
            entries.ToString(),
            ResourceFormatter.Format(StringTable.Get(-908936957)).Replace(StringTable.Get(-908943042), string.Empty),
            _licenseKey == null ? string.Empty : _licenseKey.Replace(StringTable.Get(-908951051), string.Empty).Replace('C', 'X'),
            preview ? StringTable.Get(-908951059) : BuildKeyDescription(this, validator),
            ResourceFormatter.Format(StringTable.Get(-908936022)),
            comment,
            ResourceFormatter.Format(StringTable.Get(-908935950)),
            preview ? StringTable.Get(-908951490) : validator.GetProperties().GetPublisher(),
            ResourceFormatter.Format(StringTable.Get(-908935990)),
            preview ? StringTable.Get(-908951509) : validator.GetProperties().GetContact(),
            ResourceFormatter.Format(StringTable.Get(-908938461)),
            helpAddress,
            ColorConverter.ToHtml(branding.GetColorMap()[StringTable.Get(-908951106), new string[] { StringTable.Get(-908951123), StringTable.Get(-908951133), StringTable.Get(-908951539), StringTable.Get(-908951145) }]),
            ColorConverter.ToHtml(branding.GetColorMap()[StringTable.Get(-908951552), new string[] { StringTable.Get(-908942081) }]),
            ColorConverter.ToHtml(branding.GetColorMap()[StringTable.Get(-908951434), new string[] { StringTable.Get(-908951552), StringTable.Get(-908951456), StringTable.Get(-908942081) }]),
            ColorConverter.ToHtml(branding.GetColorMap()[StringTable.Get(-908951211), new string[] { StringTable.Get(-908951106), StringTable.Get(-908951123), StringTable.Get(-908951133), StringTable.Get(-908951539), StringTable.Get(-908951145) }]),
            ColorConverter.ToHtml(branding.GetColorMap()[StringTable.Get(-908951465), new string[] { StringTable.Get(-908951552), StringTable.Get(-908942081) }]),
            ColorConverter.ToHtml(branding.GetColorMap()[StringTable.Get(-908951487), new string[] { StringTable.Get(-908951434), StringTable.Get(-908951456), StringTable.Get(-908942081) }]),
            ColorConverter.ToHtml(branding.GetColorMap()[StringTable.Get(-908951377), new string[] { StringTable.Get(-908951407), StringTable.Get(-908951304) }]),
            ColorConverter.ToHtml(branding.GetColorMap()[StringTable.Get(-908951324), new string[] { StringTable.Get(-908951346), StringTable.Get(-908949707), StringTable.Get(-908942081) }]),
            headerUri == null ? StringTable.Get(-908949722) : headerUri.ToString(),
            footerUri == null ? null : footerUri.ToString(),
            logo,
            ResourceFormatter.Format(StringTable.Get(-908938644), preview ? StringTable.Get(-908949640) : validator.GetProperties().GetProductName()),
            ColorConverter.ToHtml(branding.GetColorMap()[StringTable.Get(-908938673), new string[] { StringTable.Get(-908951106), StringTable.Get(-908951123), StringTable.Get(-908951133), StringTable.Get(-908951539), StringTable.Get(-908951145) }]),
            ColorConverter.ToHtml(branding.GetColorMap()[StringTable.Get(-908938572), new string[] { StringTable.Get(-908951552), StringTable.Get(-908942081) }]),
            TextFormatter.NextSequenceNumber(validator)};
    }

    /// <summary>
    /// Collects the applicable entries and moves one chosen entry to the front. The first
    /// applicable entry starts as the choice. A later non-preferred entry replaces it when its
    /// distance is smaller, and if the first was preferred its distance counts as int.MaxValue, so
    /// any later non-preferred entry replaces it. For example, A (distance 5), preferred B, and C
    /// (distance 2) give C, A, B.
    /// </summary>
    public NamedItemCollection GetValidEntries() {
        NamedItemCollection result = new NamedItemCollection();
        ActivationEntry best = null;
        int bestDistance = int.MaxValue;
        foreach (ActivationEntry entry in GetEntries()) {
            if (entry.IsApplicable()) {
                result.AddItem(entry);
                if (best == null) {
                    best = entry;
                    if (!best.IsPreferred()) {
                        bestDistance = ExtendedDiagnostics.Distance(entry.GetKey(), entry.GetHardware(), false);
                    }
                } else if (!entry.IsPreferred()) {
                    int distance = ExtendedDiagnostics.Distance(entry.GetKey(), entry.GetHardware(), false);
                    if (distance < bestDistance) {
                        bestDistance = distance;
                        best = entry;
                    }
                }
            }
        }
        if (best != null) {
            result.RemoveItem(best);
            result.InsertItem(0, best);
        }
        return result;
    }

    /// <summary>
    /// Empty or unknown phases throw. For the Version3 format, the first phase is active only when
    /// overrides are off and children exist, and any other phase is active when children exist.
    /// Other formats need a direct FeatureListRule child that lists the phase.
    /// </summary>
    public bool IsPhaseActive(string phase) {
        if (phase == null || phase.Length == 0) {
            throw new ArgumentNullException(StringTable.Get(-908949654));
        }

        if (!_knownPhases.Contains(phase)) {
            throw new LicensingException(StringTable.Get(-908949667), phase, GetName2());
        }

        if (GetProduct().GetFormatVersion() == ProductLicense.Version3) {
            if (phase == StringTable.Get(-908938610)) {
                if (!_allowsOverride) {
                    return GetChildren().Count > 0;
                }
            } else {
                return GetChildren().Count > 0;
            }
        } else {
            foreach (LicenseComponent child in GetChildren()) {
                FeatureListRule rule = child as FeatureListRule;
                if (rule != null && rule.GetFeatures().ContainsString(phase)) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Follows the same Version3 rules as IsPhaseActive. For other formats it returns the children
    /// matched by Filter(null) followed by those matched by Filter(phase).
    /// </summary>
    public ComponentCollection GetCollection(string phase) {
        if (phase == null || phase.Length == 0) {
            throw new ArgumentNullException(StringTable.Get(-908949572));
        }

        if (!_knownPhases.Contains(phase)) {
            throw new LicensingException(StringTable.Get(-908949667), phase, GetName2());
        }

        ComponentCollection results = new ComponentCollection();
        if (GetProduct().GetFormatVersion() == ProductLicense.Version3) {
            if (phase == StringTable.Get(-908938610)) {
                if (!_allowsOverride) {
                    AddAll(results, GetChildren());
                }
            } else {
                AddAll(results, GetChildren());
            }
        } else {
            AddAll(results, GetChildren().Filter(null));
            AddAll(results, GetChildren().Filter(phase));
        }

        return results;
    }

    /// <summary>
    /// Adds each component in enumeration order to the given collection.
    /// </summary>
    private void AddAll(ComponentCollection results, IEnumerable components) {
        foreach (LicenseComponent component in components) {
            results.AddComponent(component);
        }
    }
}
