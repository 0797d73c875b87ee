/*
 * Keeps a product license node with its activation entries, a list of server strings and a set of
 * settings, and decides whether the license holds on this machine. Validation first looks for an
 * entry that matches the machine, then falls back to activation and unlock keys saved in
 * persistent storage. It then tries server activation, which copies the newest remote entry into
 * the local one, or shows license UI. Deactivation sends a generated activation code to each
 * server in turn. _matched and _matchedEntry carry the matching result between calls. Settings are
 * stored as XML attributes and child elements, and every setter calls AssertNotLocked before it
 * changes anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using ZaltaVex.Licensing.v5;

/// <summary>
/// A license node that owns the activation entries and the server list, and adds activation and
/// deactivation on top of the rule checks done by AttributedNode.
/// </summary>
[Serializable]
internal sealed class ProductLicense2 : AttributedNode, ILicensable {
    /// <summary>
    /// Validate returns this value when an entry matches but the first validation step has no rules
    /// configured, so base.Validate is not run.
    /// </summary>
    private const ValidationResult UncheckedStepResult = (ValidationResult)4;

    /// <summary>
    /// FindMatchingEntry sets this to true when it succeeds, and only SaveActivations sets it back
    /// to false. ValidateCached uses it to skip a fresh search.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _matched;
    /// <summary>
    /// Holds the three step names. IsValidationStep and GetRulesFor throw for any name that is not
    /// in this list.
    /// </summary>
    private static readonly List<string> ValidationSteps;
    /// <summary>
    /// GetDisplayName falls back to this translated name, and SetDisplayName stores null when given
    /// it, so the default name is never written to XML.
    /// </summary>
    public static readonly string DefaultName;
    public static readonly string[] OptionNames;
    /// <summary>
    /// Several of these keys are also passed to Translator in BuildReportLines to produce its label
    /// lines.
    /// </summary>
    public static readonly string[] FieldNames;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int _trialDays;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private CodeAlgorithm _codeAlgorithm;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _productKey;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _isAnonymous;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _serverAddress;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int _activationLimit;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _allowRenewal;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _allowTransfer;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _isActivated;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _allowCancelDeactivation;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _displayName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ActivationEntry _matchedEntry;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _description;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _notes;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _lastValidationStep;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ActivationMode _checkState = ActivationMode.Always;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EntryList _entries = new EntryList();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private FeatureList _features = new FeatureList();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _isEnabled = true;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _autoCreateDefault = true;

    /// <summary>
    /// The handler is registered before the first entry is added, so that entry also gets a
    /// ProfileId and its Owner through OnEntriesChanged.
    /// </summary>
    public ProductLicense2() {
        _entries.AddChangedHandler(new ChangeHandler(OnEntriesChanged));
        _entries.AddEntry(new ActivationEntry());
        // Changes to the server list are forwarded under one fixed property name. The lambda keeps
        // a reference to this instance.
        _features.AddChangedHandler(new ChangeHandler((sender, e) => {
            OnCollectionChanged(sender, StringResolver.Lookup(966136838), e);
        }));
    }

    /// <summary>
    /// Looks up the shared names once per type. All instances share these arrays and this list.
    /// </summary>
    static ProductLicense2() {
        DefaultName = Translator.Translate(StringResolver.Lookup(966139736), new object[0]);
        OptionNames = new string[] {
            StringResolver.Lookup(966139644),
            StringResolver.Lookup(966139599),
            StringResolver.Lookup(966139601)
        };
        FieldNames = new string[] {
            StringResolver.Lookup(966138809), StringResolver.Lookup(966138807), StringResolver.Lookup(966138759),
            StringResolver.Lookup(966138734), StringResolver.Lookup(966138696), StringResolver.Lookup(966138709),
            StringResolver.Lookup(966138671), StringResolver.Lookup(966138679), StringResolver.Lookup(966138945),
            StringResolver.Lookup(966138646), StringResolver.Lookup(966139644), StringResolver.Lookup(966138620),
            StringResolver.Lookup(966139599), StringResolver.Lookup(966138561), StringResolver.Lookup(966138537),
            StringResolver.Lookup(966139863), StringResolver.Lookup(966138510), StringResolver.Lookup(966138515),
            StringResolver.Lookup(966138494), StringResolver.Lookup(966138448), StringResolver.Lookup(966138406),
            StringResolver.Lookup(966138379), StringResolver.Lookup(966138398), StringResolver.Lookup(966137316),
            StringResolver.Lookup(966137335), StringResolver.Lookup(966137300), StringResolver.Lookup(966137273),
            StringResolver.Lookup(966137229), StringResolver.Lookup(966137232), StringResolver.Lookup(966137191),
            StringResolver.Lookup(966137162), StringResolver.Lookup(966137169), StringResolver.Lookup(966137148),
            StringResolver.Lookup(966137115), StringResolver.Lookup(966137082), StringResolver.Lookup(966137024),
            StringResolver.Lookup(966137047), StringResolver.Lookup(966137016), StringResolver.Lookup(966136987),
            StringResolver.Lookup(966136928), StringResolver.Lookup(966136905)
        };
        ValidationSteps = new List<string>();
        ValidationSteps.Add(StringResolver.Lookup(966136922));
        ValidationSteps.Add(StringResolver.Lookup(966136874));
        ValidationSteps.Add(StringResolver.Lookup(966136892));
    }

    /// <summary>
    /// On Add, gives a new entry whose ProfileId is 0 the next free id and sets this license as its
    /// Owner. For every kind of change it then raises the collection event and passes the change up
    /// to the owning document, if there is one.
    /// </summary>
    private void OnEntriesChanged(object sender, CollectionChangeEventArgs e) {
        if (e.GetAction() == System.ComponentModel.CollectionChangeAction.Add) {
            ActivationEntry added = e.GetElement() as ActivationEntry;
            if (added.ProfileId == 0) {
                // next ends up one above the highest non-negative id enumerated, whatever the
                // order. For example, ids 3 then 1 give 4, and ids 1 then 3 also give 4. Negative
                // ids never raise it.
                int next = 0;
                foreach (ActivationEntry entry in _entries) {
                    if (entry.ProfileId >= next) {
                        next = entry.ProfileId + 1;
                    }
                }
                added.ProfileId = next;
            }
            // The entry is owned from here on, so later validation and serialization of the entry
            // can reach this license.
            added.Owner = this;
        }
        OnCollectionChanged(sender, StringResolver.Lookup(966136852), e);
        // A detached license only raises its own event, because there is no document to tell.
        if (GetDocument() != null) {
            GetDocument().OnChildChanged(e);
        }
    }

    public override string GetElementName() {
        return Translator.Translate(StringResolver.Lookup(966137827), new object[0]);
    }

    public override string GetTypeDisplayName() {
        return StringResolver.Lookup(966137798);
    }

    public ActivationMode GetCheckState() {
        return _checkState;
    }

    public void SetCheckState(ActivationMode value) {
        // The lock check runs before the value is compared, so it also runs when the value has not
        // changed.
        AssertNotLocked();
        if (_checkState != value) {
            _checkState = value;
            OnPropertyChanged(StringResolver.Lookup(966137815));
        }
    }

    public EntryList GetEntries() {
        return _entries;
    }

    public FeatureList GetFeatures() {
        return _features;
    }

    public int GetTrialDays() {
        return _trialDays;
    }

    public void SetTrialDays(int value) {
        AssertNotLocked();
        if (_trialDays != value) {
            _trialDays = value;
            OnPropertyChanged(StringResolver.Lookup(966137788));
        }
    }

    public CodeAlgorithm GetCodeAlgorithm() {
        // The default enum value is read as ActivationCode, so callers never see the unset value.
        if (_codeAlgorithm != default(CodeAlgorithm)) {
            return _codeAlgorithm;
        }
        return CodeAlgorithm.ActivationCode;
    }

    public void SetCodeAlgorithm(CodeAlgorithm value) {
        AssertNotLocked();
        if (_codeAlgorithm != value) {
            _codeAlgorithm = value;
            OnPropertyChanged(StringResolver.Lookup(966137728));
        }
    }

    public string GetProductKey() {
        return _productKey;
    }

    public void SetProductKey(string value) {
        AssertNotLocked();
        if (_productKey != value) {
            _productKey = value;
            OnPropertyChanged(StringResolver.Lookup(966137748));
        }
    }

    public bool GetIsAnonymous() {
        return _isAnonymous;
    }

    public void SetIsAnonymous(bool value) {
        AssertNotLocked();
        if (_isAnonymous != value) {
            _isAnonymous = value;
            OnPropertyChanged(StringResolver.Lookup(966137699));
        }
    }

    /// <summary>
    /// True if any entry has a hardware id or an unlock key. ReportNotActivated uses it to choose
    /// its error message, and ValidateEntries uses the same test to choose which entries to
    /// validate.
    /// </summary>
    public bool HasAnyLimit() {
        foreach (ActivationEntry entry in _entries) {
            if (entry.GetHardwareId() != null || entry.GetUnlockKey() != null) {
                return true;
            }
        }
        return false;
    }

    public string GetServerAddress() {
        return _serverAddress;
    }

    public void SetServerAddress(string value) {
        AssertNotLocked();
        if (_serverAddress != value) {
            // The address is checked before it is stored, and only when it differs from the
            // current one.
            ClipboardHelper.ValidateAddress(value, true);
            _serverAddress = value;
            OnPropertyChanged(StringResolver.Lookup(966137718));
        }
    }

    public int GetActivationLimit() {
        return _activationLimit;
    }

    public void SetActivationLimit(int value) {
        AssertNotLocked();
        // The range check runs before the change check, so a negative value is refused before any
        // state changes.
        CallerGuard.RequireGreaterOrEqual(value, 0, StringResolver.Lookup(966137689));
        if (_activationLimit != value) {
            _activationLimit = value;
            OnPropertyChanged(StringResolver.Lookup(966137689));
        }
    }

    public bool GetAllowRenewal() {
        return _allowRenewal;
    }

    public void SetAllowRenewal(bool value) {
        AssertNotLocked();
        if (_allowRenewal != value) {
            _allowRenewal = value;
            OnPropertyChanged(StringResolver.Lookup(966137645));
        }
    }

    public bool GetAllowTransfer() {
        return _allowTransfer;
    }

    public void SetAllowTransfer(bool value) {
        AssertNotLocked();
        if (_allowTransfer != value) {
            _allowTransfer = value;
            OnPropertyChanged(StringResolver.Lookup(966137652));
        }
    }

    public bool GetIsEnabled() {
        return _isEnabled;
    }

    public void SetIsEnabled(bool value) {
        AssertNotLocked();
        if (_isEnabled != value) {
            _isEnabled = value;
            OnPropertyChanged(StringResolver.Lookup(966137627));
        }
    }

    public bool GetIsActivated() {
        return _isActivated;
    }

    public void SetIsActivated(bool value) {
        AssertNotLocked();
        if (_isActivated != value) {
            _isActivated = value;
            OnPropertyChanged(StringResolver.Lookup(966137571));
        }
    }

    public bool GetAllowCancelDeactivation() {
        return _allowCancelDeactivation;
    }

    public void SetAllowCancelDeactivation(bool value) {
        AssertNotLocked();
        if (_allowCancelDeactivation != value) {
            _allowCancelDeactivation = value;
            OnPropertyChanged(StringResolver.Lookup(966137591));
        }
    }

    public bool GetAutoCreateDefault() {
        return _autoCreateDefault;
    }

    public void SetAutoCreateDefault(bool value) {
        AssertNotLocked();
        if (_autoCreateDefault != value) {
            _autoCreateDefault = value;
            OnPropertyChanged(StringResolver.Lookup(966137512));
        }
    }

    public string GetDisplayName() {
        // A null field stands for the default name. See SetDisplayName.
        if (_displayName != null) {
            return _displayName;
        }
        return DefaultName;
    }

    public void SetDisplayName(string value) {
        AssertNotLocked();
        if (_displayName != value) {
            // Passing the default name stores null, so the next read returns DefaultName again and
            // WriteXml skips the element.
            if (value == DefaultName) {
                value = null;
            }
            _displayName = value;
            OnPropertyChanged(StringResolver.Lookup(966137472));
        }
    }

    public ActivationEntry GetMatchedEntry() {
        return _matchedEntry;
    }

    /// <summary>
    /// Returns DateTime.MinValue when there are no entries or when no entry has a later activation
    /// date.
    /// </summary>
    public DateTime GetLatestEntryDate() {
        DateTime latest = DateTime.MinValue;
        foreach (ActivationEntry entry in _entries) {
            if (entry.GetActivationDate() > latest) {
                latest = entry.GetActivationDate();
            }
        }
        return latest;
    }

    public string GetDescription() {
        if (_description != null) {
            return _description;
        }
        // A null field reads back as a looked-up default. SetDescription maps that same default
        // back to null.
        return StringResolver.Lookup(966137450);
    }

    public void SetDescription(string value) {
        AssertNotLocked();
        if (_description != value) {
            // The text is compared with the looked-up default, so setting the default text keeps
            // the field null and out of the XML.
            if (value == StringResolver.Lookup(966137450)) {
                value = null;
            }
            _description = value;
            OnPropertyChanged(StringResolver.Lookup(966143622));
        }
    }

    public string GetNotes() {
        if (_notes != null) {
            return _notes;
        }
        return StringResolver.Lookup(966143599);
    }

    public void SetNotes(string value) {
        AssertNotLocked();
        if (_notes != value) {
            // As with the description, the default notes text is stored as null.
            if (value == StringResolver.Lookup(966143599)) {
                value = null;
            }
            _notes = value;
            OnPropertyChanged(StringResolver.Lookup(966143494));
        }
    }

    public override IList<string> GetValidationMethodNames() {
        return ValidationSteps;
    }

    public override string GetLastValidationStep() {
        // Falls back to the second step name when no validation has run yet.
        return _lastValidationStep ?? StringResolver.Lookup(966136874);
    }

    /// <summary>
    /// Full validation. It records the second step as in progress and tries to match an entry. If
    /// that fails it calls ValidateEntries, which may activate through a server or through UI, and
    /// then runs the base rule checks or reports that the license is not activated. Whatever
    /// happens, the finally block sets a persistent flag when IsEnabled() is true, and
    /// CheckCondition reads that flag for ActivationMode.FirstTime.
    /// </summary>
    public override ValidationResult Validate(LicenseValidator2 validator) {
        try {
            _lastValidationStep = StringResolver.Lookup(966136874);
            GetValidationLevel(validator);
            // A matching entry moves validation to the first step. base.Validate runs only if that
            // step has rules; otherwise UncheckedStepResult is returned.
            if (FindMatchingEntry(validator)) {
                _lastValidationStep = StringResolver.Lookup(966136922);
                return IsValidationStep(_lastValidationStep) ? base.Validate(validator) : UncheckedStepResult;
            }
            ValidationResult result = ValidateEntries(validator);
            // A Retry from activation marks this node invalid and hands Retry back so that the
            // caller can run validation again.
            if (result == ValidationResult.Retry) {
                SetIsValid(false);
                return result;
            }
            if (result == ValidationResult.Valid) {
                // _matched can have been set inside ValidateEntries, through FindMatchingEntry
                // after server activation or after the UI step, so the path through the first step
                // is taken here as well.
                if (_matched) {
                    _lastValidationStep = StringResolver.Lookup(966136922);
                    return IsValidationStep(_lastValidationStep) ? base.Validate(validator) : UncheckedStepResult;
                }
                // On an unsupported host, the result is Valid only if the validator's custom data
                // holds this very instance under this node's id plus a fixed suffix. The check is
                // by reference.
                if (CompatibilityHelper.IsUnsupportedHost() && validator.GetCustomData()[GetId() + StringResolver.Lookup(966142433)] == (object)this) {
                    return ValidationResult.Valid;
                }
            }
            // With limits, the base rules decide first. Any non-default result is returned as it
            // is; only the default result moves on to the third step.
            if (HasLimits()) {
                result = base.Validate(validator);
                if (result != default(ValidationResult)) {
                    return result;
                }
                _lastValidationStep = StringResolver.Lookup(966136892);
                if (IsValidationStep(_lastValidationStep)) {
                    // The not-activated error is reported, but its return value is not used;
                    // base.Validate gives the result for the third step.
                    ReportNotActivated(validator);
                    return base.Validate(validator);
                }
            }
            return ReportNotActivated(validator);
        } finally {
            // Runs on every exit, including exceptions. The flag is what turns
            // ActivationMode.FirstTime off in CheckCondition.
            if (IsEnabled()) {
                SetPersistentValue(StringResolver.Lookup(966142454), true, LicenseScope.SharedOrUser);
            }
        }
    }

    /// <summary>
    /// Reports one of two error keys, chosen by whether any entry has a hardware id or an unlock
    /// key, and returns whatever the validator gives back.
    /// </summary>
    private ValidationResult ReportNotActivated(LicenseValidator2 validator) {
        if (HasAnyLimit()) {
            return validator.ReportError(StringResolver.Lookup(966142406), this, new object[0]);
        }
        return validator.ReportError(StringResolver.Lookup(966142382), this, new object[0]);
    }

    /// <summary>
    /// Cached validation. It follows the same step logic as Validate but never calls
    /// ValidateEntries, so no server or UI is involved. A prior match recorded in _matched is
    /// trusted without another search.
    /// </summary>
    public override ValidationResult ValidateCached(LicenseValidator2 validator) {
        _lastValidationStep = StringResolver.Lookup(966136874);
        if (_matched || FindMatchingEntry(validator)) {
            _lastValidationStep = StringResolver.Lookup(966136922);
            // When the first step has no rules, a matched entry is enough to return Valid.
            if (!IsValidationStep(_lastValidationStep)) {
                return ValidationResult.Valid;
            }
            return base.ValidateCached(validator);
        }
        ValidationResult result = base.ValidateCached(validator);
        // A non-default base result ends the check; only the default result goes on to the third
        // step and the not-activated report.
        if (result != default(ValidationResult)) {
            return result;
        }
        _lastValidationStep = StringResolver.Lookup(966136892);
        if (IsValidationStep(_lastValidationStep)) {
            ReportNotActivated(validator);
            return base.ValidateCached(validator);
        }
        return ReportNotActivated(validator);
    }

    /// <summary>
    /// Decides whether the base rule check applies, in a fixed order. A matching entry or design
    /// mode turns it off, Never turns it off, and Always turns it on. FirstTime turns it on until
    /// the persistent flag written by Validate exists. After that, the two final comparisons both
    /// fail for FirstTime, so it returns false. The last two modes depend on RequiresActivation.
    /// </summary>
    protected override bool CheckCondition(LicenseValidator2 validator) {
        if (FindMatchingEntry(validator)) {
            return false;
        }
        if (validator.GetOptions().IsDesignMode()) {
            return false;
        }
        if (_checkState == ActivationMode.Never) {
            return false;
        }
        if (_checkState == ActivationMode.Always) {
            return true;
        }
        // The cast requires the stored value to be a bool. The default false applies when nothing
        // was stored.
        if (_checkState == ActivationMode.FirstTime && !(bool)GetPersistentValue(StringResolver.Lookup(966142454), false, LicenseScope.SharedOrUser)) {
            return true;
        }
        if (RequiresActivation(validator)) {
            return _checkState == ActivationMode.WhenOtherLimitsExist;
        }
        return _checkState == ActivationMode.WhenNoOtherLimits;
    }

    /// <summary>
    /// Reports how far this license can be resolved. A match defers to the base level, a license
    /// that needs the user reports NeedsUser, one that needs activation reports Unknown, and
    /// anything else is Invalid.
    /// </summary>
    public override ValidationStatus GetValidationLevel(LicenseValidator2 validator) {
        if (FindMatchingEntry(validator)) {
            return base.GetValidationLevel(validator);
        }
        if (InvokeHandler(validator)) {
            return ValidationStatus.NeedsUser;
        }
        if (RequiresActivation(validator)) {
            return ValidationStatus.Unknown;
        }
        return ValidationStatus.Invalid;
    }

    /// <summary>
    /// Sets _matched and _matchedEntry on the first entry that validates live. If none does, it
    /// tries once per document runtime state to restore entries from the activation and unlock keys
    /// saved by SaveEntryActivation, and then validates them again.
    /// </summary>
    protected bool FindMatchingEntry(LicenseValidator2 validator) {
        validator.LogMessage(StringResolver.Lookup(966142346), new object[0]);
        foreach (ActivationEntry entry in _entries) {
            if (entry.Validate(validator)) {
                _matched = true;
                _matchedEntry = entry;
                return true;
            }
        }
        // The stored-key pass is skipped when caching is disabled, under limited trust, when state
        // cannot be persisted, or when the runtime-state marker for this node shows an earlier
        // failed pass.
        if (!validator.GetOptions().DisableCache()
            && GetDocument().GetRuntimeState()[GetId() + StringResolver.Lookup(966142367)] == null
            && !validator.GetOptions().IsLimitedTrust()
            && validator.GetOptions().CanPersistState()) {
            foreach (ActivationEntry entry in _entries) {
                // The key is a prefix followed by the text of the entry's ProfileId and then the
                // text of the license file id, with no separator. For example, profile 2 with file
                // id 7 appends "27". SaveEntryActivation and SaveActivations build the same keys.
                string activationKey = GetPersistentValue(StringResolver.Lookup(966142309) + entry.GetProfileId().ToString() + GetDocument().GetLicenseFile().GetId().ToString(), null, LicenseScope.SharedOrUser) as string;
                string unlockKey = GetPersistentValue(StringResolver.Lookup(966142326) + entry.GetProfileId().ToString() + GetDocument().GetLicenseFile().GetId().ToString(), null, LicenseScope.SharedOrUser) as string;
                // Both keys must be present, must apply to the entry, and must then pass
                // validation. A single missing key skips that entry.
                if (activationKey != null && unlockKey != null && entry.TryApplyCode(validator, activationKey, unlockKey) && entry.Validate(validator)) {
                    _matched = true;
                    _matchedEntry = entry;
                    return true;
                }
            }
            // The marker is set only after a failed pass, so later calls in the same runtime state
            // go straight to the live check.
            GetDocument().GetRuntimeState()[GetId() + StringResolver.Lookup(966142367)] = new object();
        }
        return false;
    }

    /// <summary>
    /// Tries to bring the license into a valid state when no entry matches. It requires an
    /// available entry, validates the entries that have a hardware id or unlock key, may activate
    /// through a server, and otherwise may show license UI. A custom-data marker is set for the
    /// duration of the call and cleared in finally.
    /// </summary>
    public ValidationResult ValidateEntries(LicenseValidator2 validator) {
        try {
            bool hasAvailable = false;
            foreach (ActivationEntry entry in GetEntries()) {
                if (entry.IsAvailable()) {
                    hasAvailable = true;
                    break;
                }
            }
            // With no available entry, it reports an error that names the current device kind.
            if (!hasAvailable) {
                return validator.ReportError(StringResolver.Lookup(966142279), this, new object[] { HostInfoProvider.GetCurrentDeviceKind() });
            }
            foreach (ActivationEntry entry in _entries) {
                if (entry.GetHardwareId() != null || entry.GetUnlockKey() != null) {
                    // The extra true argument is passed only for entries that carry a hardware id
                    // or an unlock key, the same test that HasAnyLimit uses.
                    entry.Validate(validator, true);
                }
            }
            validator.GetCustomData()[StringResolver.Lookup(966142268)] = StringResolver.Lookup(966142221);
            // Server activation is attempted for anonymous licenses, or when the document meta
            // value equals the same constant used as the marker value and at least one server is
            // listed.
            if (_isAnonymous || (GetDocument().GetMetaValues()[StringResolver.Lookup(966142232)] == StringResolver.Lookup(966142221) && _features.Count > 0)) {
                // Errors are reported only when no handler takes over, so a UI flow can show its
                // own messages instead.
                ValidationResult result = ActivateEntry(validator, !InvokeHandler(validator), null);
                if (result == ValidationResult.Valid) {
                    return ValidationResult.Valid;
                }
                // Any result other than Valid or Retry falls through to the UI step below.
                if (result == ValidationResult.Retry) {
                    return result;
                }
            }
            // Automated runs skip UI entirely and end as Invalid.
            if (!validator.IsRunningAutomated()) {
                if (validator.AllowsUnlicensedUse()) {
                    return ValidationResult.Invalid;
                }
                if (InvokeHandler(validator) && validator.ShouldShowLicenseUi()) {
                    switch (ResolveTarget(validator, StringResolver.Lookup(966142188))) {
                        case ResultCode.Retry:
                            return ValidationResult.Retry;
                        case ResultCode.Success:
                            // After the UI succeeds, the entries are searched again because the UI
                            // may have applied a code. Valid also results when activation is still
                            // required.
                            if (FindMatchingEntry(validator)) {
                                return ValidationResult.Valid;
                            }
                            if (RequiresActivation(validator)) {
                                return ValidationResult.Valid;
                            }
                            break;
                    }
                    // A Retry from ResolveTarget is returned above; every other case, including
                    // Success without a match or a need for activation, becomes Invalid.
                    return ValidationResult.Invalid;
                }
                if (RequiresActivation(validator)) {
                    return ValidationResult.Valid;
                }
            }
        } finally {
            // Clearing the marker here also removes the value that ActivateEntryCore sets after a
            // remote copy.
            validator.GetCustomData()[StringResolver.Lookup(966142268)] = null;
        }
        return ValidationResult.Invalid;
    }

    /// <summary>
    /// Wraps the entry in an object array so that the synchronous and background forms share the
    /// ActivateEntryCore signature.
    /// </summary>
    public ValidationResult ActivateEntry(LicenseValidator2 validator, bool reportErrors, ActivationEntry entry) {
        return ActivateEntryCore(validator, reportErrors, new object[] { entry });
    }

    /// <summary>
    /// Activates through the servers in list order. It chooses an entry, sends its ProfileId to
    /// each server until one succeeds, and then copies the newest remote entry into the local entry
    /// with the same ProfileId. Failures from each server are collected under one error node, which
    /// is reported only when reportErrors is true.
    /// </summary>
    private ValidationResult ActivateEntryCore(LicenseValidator2 validator, bool reportErrors, object[] args) {
        ErrorNode errors = new ErrorNode(StringResolver.Lookup(966142202), this, null, ErrorSeverity.Normal, new object[0]);
        try {
            // With no servers, only a low-severity child is added, and the method ends as Invalid.
            if (_features.Count == 0) {
                errors.GetChildren().Add(StringResolver.Lookup(966142171), this, null, ErrorSeverity.Low, new object[0]);
            } else {
                ActivationEntry entry = args[0] as ActivationEntry;
                if (entry == null) {
                    // A choice made earlier and stored in custom data is reused, so the picker
                    // appears at most once per validator.
                    entry = validator.GetCustomData()[StringResolver.Lookup(966142116)] as ActivationEntry;
                }
                if (entry == null) {
                    EntryList candidates = GetSelectableEntries();
                    if (candidates.Count > 0 && validator.GetCustomData()[StringResolver.Lookup(966142116)] == null) {
                        // GetSelectableEntries puts its best candidate first, so taking index 0
                        // picks the closest hardware match when there is only one entry or UI is
                        // not allowed.
                        if (candidates.Count == 1 || !validator.ShouldShowLicenseUi()) {
                            entry = candidates[0];
                        } else {
                            ComboBox combo = new ComboBox();
                            MessageDialog dialog = new MessageDialog((string)null, StringResolver.Lookup(966142088), StringResolver.Lookup(966139769), MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, DialogOptions.None, combo);
                            Panel spacer = new Panel();
                            spacer.Height = 10;
                            dialog.AddContent(spacer);
                            int selectedIndex = 0;
                            foreach (ActivationEntry candidate in candidates) {
                                combo.Items.Add(candidate);
                                // The default selection is the last laptop entry in the list. If
                                // there is none, it stays on the first candidate.
                                if (candidate.GetDeviceKind() == DeviceKind.Laptop) {
                                    selectedIndex = combo.Items.Count - 1;
                                }
                            }
                            if (combo.Items.Count == 0) {
                                combo.Items.Add(Translator.Translate(StringResolver.Lookup(966142057), new object[0]));
                            }
                            combo.SelectedIndex = selectedIndex;
                            combo.DropDownStyle = ComboBoxStyle.DropDownList;
                            dialog.AddContent(combo);
                            if (validator.ShowFormDialog(dialog) == DialogResult.OK) {
                                // The chosen item is stored so that later calls skip the dialog.
                                // Cancel ends the activation as Canceled without reporting
                                // anything.
                                validator.GetCustomData()[StringResolver.Lookup(966142116)] = combo.SelectedItem;
                                entry = combo.SelectedItem as ActivationEntry;
                            } else {
                                return ValidationResult.Canceled;
                            }
                        }
                    }
                }

                LicenseRequest request = new LicenseRequest();
                // The ProfileId is sent as text, or as null when no entry was chosen. This lets
                // the server activate a specific profile.
                request[StringResolver.Lookup(966142116)] = entry == null ? null : entry.GetProfileId().ToString();
                request[StringResolver.Lookup(966139785)] = validator.GetCustomData()[StringResolver.Lookup(966139785)] as string;
                foreach (string server in _features) {
                    ActivationResult response = validator.DispatchToServer(StringResolver.Lookup(966142077), server, this, null, request, false);
                    // The first successful server ends the loop; a failed response adds an error
                    // child and moves on to the next server.
                    if (response.IsSuccess()) {
                        if (response.IsRetry()) {
                            return ValidationResult.Retry;
                        }
                        ProductLicense2 remote = response.GetDocument().GetLicenses().FindById(GetId()) as ProductLicense2;
                        if (remote != null) {
                            ActivationEntry latest = null;
                            foreach (ActivationEntry candidate in remote.GetEntries()) {
                                // Picks the remote entry with the latest activation date. When
                                // dates are equal, the earlier entry in the list is kept.
                                if (latest == null || latest.GetActivationDate() < candidate.GetActivationDate()) {
                                    latest = candidate;
                                }
                            }
                            ActivationEntry target = null;
                            foreach (ActivationEntry existing in _entries) {
                                // No break, so if several local entries share the ProfileId, the
                                // last one receives the copy.
                                if (existing.ProfileId == latest.ProfileId) {
                                    target = existing;
                                }
                            }
                            if (target != null) {
                                // The entry copy and the document content replacement happen under
                                // the shared registry lock, so other holders of that lock see both
                                // or neither.
                                lock (ContextRegistry.SyncRoot) {
                                    target.CopyFrom(latest);
                                    GetDocument().SetContent(response.GetDocument().GetContent());
                                }
                                validator.GetCustomData()[StringResolver.Lookup(966142268)] = StringResolver.Lookup(966142221);
                                // The copied entry must now match this machine; otherwise the
                                // activation is reported as failed with the not-activated key.
                                if (!FindMatchingEntry(validator)) {
                                    errors.GetChildren().Add(StringResolver.Lookup(966142406), this, null, ErrorSeverity.Normal, new object[0]);
                                    if (reportErrors) {
                                        validator.ReportError(errors);
                                    }
                                    return ValidationResult.Invalid;
                                }
                                // A document that is not current is replaced by the server's
                                // license file. Otherwise the local copy is enough.
                                if (validator.GetComponentStatus(GetDocument()) != ValidationStatus2.Current) {
                                    return validator.ApplyLicenseDocument(response.GetDocument().GetLicenseFile(), response.GetDocument().GetSerialNumber());
                                }
                                return ValidationResult.Valid;
                            }
                        }
                        // Reached when the response has no license with this id, or no local entry
                        // has the newest remote ProfileId; the whole returned document is applied
                        // instead.
                        return validator.ApplyLicenseDocument(response.GetDocument().GetLicenseFile(), response.GetDocument().GetSerialNumber());
                    }
                    LocalizedException failure = response.GetException() as LocalizedException;
                    // A server exception's own message key is shown only outside limited trust.
                    // Otherwise a generic key is used with the exception attached.
                    if (failure == null || validator.GetOptions().IsLimitedTrust()) {
                        errors.GetChildren().Add(StringResolver.Lookup(966142028), this, response.GetException(), ErrorSeverity.High, new object[] { server });
                    } else {
                        errors.GetChildren().Add(failure.GetMessageKey(), this, null, ErrorSeverity.High, new object[] { server });
                    }
                }
            }
        } catch (ThreadAbortException ex) {
            // The runtime raises ThreadAbortException again at the end of this catch block unless
            // the abort is reset, so the report below may not run for it.
            errors.GetChildren().Add(StringResolver.Lookup(966141998), this, ex, ErrorSeverity.Low, new object[0]);
        }
        if (reportErrors) {
            validator.ReportError(errors);
        }
        return ValidationResult.Invalid;
    }

    /// <summary>
    /// Runs ActivateEntryCore as a BackgroundTask and calls the completed handler when it finishes.
    /// </summary>
    public BackgroundTask BeginActivateEntry(LicenseValidator2 validator, bool reportErrors, ActivationEntry entry, EventHandler completed) {
        return new BackgroundTask(new InvocationTarget(ActivateEntryCore), validator, reportErrors, new object[] { entry }, completed);
    }

    /// <summary>
    /// Returns true at once if the code applies to the given entry. If it applies only to another
    /// entry, the result is whether a search now finds a matching entry; if it applies to none,
    /// false.
    /// </summary>
    public bool HasConflictingEntry(LicenseValidator2 validator, string code, ActivationEntry entry) {
        if (entry.TryApplyCode(validator, code)) {
            return true;
        }
        foreach (ActivationEntry other in _entries) {
            if (!ReferenceEquals(other, entry) && other.TryApplyCode(validator, code)) {
                return FindMatchingEntry(validator);
            }
        }
        return false;
    }

    /// <summary>
    /// True only when there are limits, the second step has FlagHolder rules, and the base level is
    /// neither Invalid nor NeedsUser.
    /// </summary>
    public bool RequiresActivation(LicenseValidator2 validator) {
        if (!HasLimits()) {
            return false;
        }
        LicenseItem[] rules = GetRulesFor(StringResolver.Lookup(966136874)).FindAll(typeof(FlagHolder), true);
        if (rules == null || rules.Length == 0) {
            return false;
        }
        ValidationStatus status = base.GetValidationLevel(validator);
        if (status == ValidationStatus.Invalid || status == ValidationStatus.NeedsUser) {
            return false;
        }
        return true;
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
    public ValidationResult Deactivate(LicenseValidator2 validator, bool reportErrors, DeactivationPhase phase) {
        return DeactivateCore(validator, reportErrors, new object[] { phase });
    }

    /// <summary>
    /// Deactivates in phases. In the Commit phase the entries' keys are saved and the entries are
    /// reset before the servers are contacted, so the saved codes remain even if the servers fail.
    /// Server failures stop the process only in the default phase, and any exception is reported as
    /// Invalid.
    /// </summary>
    private ValidationResult DeactivateCore(LicenseValidator2 validator, bool reportErrors, object[] args) {
        if (!_isActivated) {
            if (reportErrors) {
                validator.ReportError(StringResolver.Lookup(966142004), this, null, ErrorSeverity.High, new object[0]);
            }
            return ValidationResult.Invalid;
        }
        try {
            // The phase comes through the object array so that BeginDeactivate can use the same
            // method.
            DeactivationPhase phase = (DeactivationPhase)args[0];
            if (phase == DeactivationPhase.Commit) {
                SaveActivations();
                // Called after SaveActivations has reset the entries, so the code is generated
                // from their reset state.
                validator.GenerateActivationCode(this);
            }
            if (_features.Count > 0) {
                ValidationResult result = DeactivateEntries(validator, reportErrors, phase);
                if (result != ValidationResult.Valid && phase == default(DeactivationPhase)) {
                    // A Canceled result is tolerated only when _allowCancelDeactivation is set;
                    // any other failure returns at once.
                    if (!_allowCancelDeactivation || result != ValidationResult.Canceled) {
                        return result;
                    }
                }
            }
            if (phase == DeactivationPhase.Commit) {
                // The validation state is reset only after a committed deactivation, so the next
                // validation starts from scratch.
                GetDocument().ResetValidationState();
            }
        } catch (Exception ex) {
            if (reportErrors) {
                validator.ReportError(StringResolver.Lookup(966141981), this, ex, ErrorSeverity.High, new object[0]);
            }
            return ValidationResult.Invalid;
        }
        return ValidationResult.Valid;
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
    public BackgroundTask BeginDeactivate(LicenseValidator2 validator, bool reportErrors, DeactivationPhase phase, EventHandler completed) {
        return new BackgroundTask(new InvocationTarget(DeactivateCore), validator, reportErrors, new object[] { phase }, completed);
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
    public ValidationResult DeactivateEntries(LicenseValidator2 validator, bool reportErrors, DeactivationPhase phase) {
        return DeactivateEntriesCore(validator, reportErrors, new object[] { phase });
    }

    /// <summary>
    /// Sends the generated activation code and the phase name to each server until one succeeds.
    /// The result is Canceled when every failure was recoverable and Invalid otherwise. For
    /// example, a recoverable failure followed by a non-recoverable one gives Invalid.
    /// </summary>
    private ValidationResult DeactivateEntriesCore(LicenseValidator2 validator, bool reportErrors, object[] args) {
        ErrorNode errors = new ErrorNode(StringResolver.Lookup(966142968), this, null, ErrorSeverity.Normal, new object[0]);
        bool canCancel = true;
        try {
            // A node that is not activated, or one with no servers, adds only a low-severity
            // child, so canCancel stays true and the method returns Canceled.
            if (!_isActivated) {
                errors.GetChildren().Add(StringResolver.Lookup(966142004), this, null, ErrorSeverity.Low, new object[0]);
            } else if (_features.Count == 0) {
                errors.GetChildren().Add(StringResolver.Lookup(966142171), this, null, ErrorSeverity.Low, new object[0]);
            } else {
                LicenseRequest request = new LicenseRequest();
                request[StringResolver.Lookup(966142939)] = validator.GenerateActivationCode(this);
                request[StringResolver.Lookup(966142882)] = ((DeactivationPhase)args[0]).ToString();
                foreach (string server in _features) {
                    validator.LogMessage(StringResolver.Lookup(966142858), new object[] { server, args[0] });
                    ActivationResult response = validator.DispatchToServer(StringResolver.Lookup(966142821), server, this, null, request, false);
                    validator.LogMessage(StringResolver.Lookup(966142838), new object[] { response });
                    if (response.IsSuccess()) {
                        return ValidationResult.Valid;
                    }
                    // canCancel turns false once any server reports a failure it cannot recover
                    // from, and it never turns true again.
                    canCancel &= response.IsRecoverable();
                    LocalizedException failure = response.GetException() as LocalizedException;
                    if (failure == null || validator.GetOptions().IsLimitedTrust()) {
                        errors.GetChildren().Add(StringResolver.Lookup(966142028), this, response.GetException(), ErrorSeverity.High, new object[] { server });
                    } else {
                        errors.GetChildren().Add(failure.GetMessageKey(), this, response.GetException(), ErrorSeverity.High, new object[] { server });
                    }
                }
            }
        } catch (ThreadAbortException ex) {
            errors.GetChildren().Add(StringResolver.Lookup(966141998), this, ex, ErrorSeverity.Low, new object[0]);
        }
        if (reportErrors) {
            validator.ReportError(errors);
        }
        if (!canCancel) {
            return ValidationResult.Invalid;
        }
        return ValidationResult.Canceled;
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
    public BackgroundTask BeginDeactivateEntries(LicenseValidator2 validator, bool reportErrors, DeactivationPhase phase, EventHandler completed) {
        return new BackgroundTask(new InvocationTarget(DeactivateEntriesCore), validator, reportErrors, new object[] { phase }, completed);
    }

    /// <summary>
    /// Callers that pass the assembly check get the persisted code list. Other callers get a list
    /// built from the entries, with the deactivation key before the activation key for each entry.
    /// </summary>
    internal string[] GetStoredActivations() {
        if (CallerGuard.CallerInCallingAssembly()) {
            return GetPersistentValue(StringResolver.Lookup(966142767), LicenseScope.SharedOrUser) as string[];
        }
        ArrayList codes = new ArrayList();
        foreach (ActivationEntry entry in _entries) {
            if (entry.GetDeactivationKey() != null) {
                codes.Add(StringResolver.Lookup(966142769) + entry.GetDeactivationKey());
            }
            if (entry.GetActivationKey() != null) {
                codes.Add(StringResolver.Lookup(966142731) + entry.GetActivationKey());
            }
        }
        return codes.ToArray(typeof(string)) as string[];
    }

    /// <summary>
    /// Moves every entry's keys into the persisted code list, clears the per-entry keys that
    /// FindMatchingEntry reads, and resets each entry. Clearing _matched forces a fresh search on
    /// the next validation.
    /// </summary>
    public void SaveActivations() {
        _matched = false;
        string[] stored = GetPersistentValue(StringResolver.Lookup(966142767), LicenseScope.SharedOrUser) as string[];
        StringItemCollection codes = new StringItemCollection();
        if (stored != null && stored.Length != 0) {
            // Existing stored codes are kept and the new ones are appended after them, so the list
            // grows across deactivations.
            codes.AddStrings(stored);
        }
        foreach (ActivationEntry entry in _entries) {
            SetPersistentValue(StringResolver.Lookup(966142309) + entry.GetProfileId().ToString() + GetDocument().GetLicenseFile().GetId().ToString(), null, LicenseScope.SharedOrUser);
            SetPersistentValue(StringResolver.Lookup(966142326) + entry.GetProfileId().ToString() + GetDocument().GetLicenseFile().GetId().ToString(), null, LicenseScope.SharedOrUser);
            if (entry.GetActivationKey() != null) {
                codes.AddString(StringResolver.Lookup(966142731) + entry.GetActivationKey());
            }
            if (entry.GetDeactivationKey() != null) {
                codes.AddString(StringResolver.Lookup(966142769) + entry.GetDeactivationKey());
            }
            entry.Reset();
        }
        // The list is written back only when it is non-empty. An empty result leaves the stored
        // value as it was.
        if (codes.Count > 0) {
            stored = new string[codes.Count];
            codes.CopyStrings(stored, 0);
            SetPersistentValue(StringResolver.Lookup(966142767), stored, LicenseScope.SharedOrUser);
        }
    }

    /// <summary>
    /// Saves one entry's activation and unlock keys under the keys that FindMatchingEntry reads
    /// back. It does nothing unless the caller passes the assembly check and the options allow
    /// persistent state outside limited trust.
    /// </summary>
    internal void SaveEntryActivation(LicenseValidator2 validator, ActivationEntry entry) {
        if (!CallerGuard.CallerInCallingAssembly()) {
            return;
        }
        if (!validator.GetOptions().IsLimitedTrust() && validator.GetOptions().CanPersistState()) {
            SetPersistentValue(StringResolver.Lookup(966142309) + entry.GetProfileId().ToString() + GetDocument().GetLicenseFile().GetId().ToString(), entry.GetActivationKey());
            SetPersistentValue(StringResolver.Lookup(966142326) + entry.GetProfileId().ToString() + GetDocument().GetLicenseFile().GetId().ToString(), entry.GetUnlockKey());
        }
    }

    /// <summary>
    /// Writes the settings as attributes, then the base content, the entries, the servers and the
    /// CDATA text elements, in the order that ReadXml expects. It first makes sure all entries list
    /// the same component names in the same order. When signing, loose limits are wrapped under the
    /// second step first.
    /// </summary>
    protected override bool WriteXml(XmlWriter writer, SerializationContext context) {
        if (context == SerializationContext.Signing) {
            WrapLimitsInStep();
        }
        // Every entry is compared with the first, by count and then by name at each position. Any
        // difference throws.
        if (_entries.Count > 1) {
            ActivationEntry first = _entries[0];
            for (int i = 1; i < _entries.Count; i++) {
                ActivationEntry other = _entries[i];
                if (other.GetComponents().Count != first.GetComponents().Count) {
                    throw new LocalizedException(StringResolver.Lookup(966142725));
                }
                for (int j = 0; j < first.GetComponents().Count; j++) {
                    if (first.GetComponents()[j].GetName() != other.GetComponents()[j].GetName()) {
                        throw new LocalizedException(StringResolver.Lookup(966142725));
                    }
                }
            }
        }
        if (GetDocument() != null && GetDocument().GetVersion() <= DocumentItem.BasicDeviceVersion) {
            foreach (ActivationEntry entry in _entries) {
                // Entries with device kinds above Desktop require the document version to be
                // raised above BasicDeviceVersion.
                if (entry.GetDeviceKind() > DeviceKind.Desktop) {
                    RequireVersion(DocumentItem.BasicDeviceVersion, StringResolver.Lookup(966142694));
                }
            }
        }
        // Each attribute is written only when it differs from the default that ReadXml assumes
        // when the attribute is missing.
        if (!_isEnabled) {
            writer.WriteAttributeString(StringResolver.Lookup(966142669), StringResolver.Lookup(966142677));
        }
        if (_isActivated) {
            writer.WriteAttributeString(StringResolver.Lookup(966142625), StringResolver.Lookup(966142221));
        }
        if (_allowCancelDeactivation) {
            writer.WriteAttributeString(StringResolver.Lookup(966142645), StringResolver.Lookup(966142221));
        }
        if (_checkState != ActivationMode.Always) {
            writer.WriteAttributeString(StringResolver.Lookup(966142614), ((int)_checkState).ToString());
        }
        if (_allowRenewal) {
            writer.WriteAttributeString(StringResolver.Lookup(966142587), StringResolver.Lookup(966142221));
        }
        if (_allowTransfer) {
            writer.WriteAttributeString(StringResolver.Lookup(966142530), StringResolver.Lookup(966142221));
        }
        if (!_autoCreateDefault) {
            writer.WriteAttributeString(StringResolver.Lookup(966142505), StringResolver.Lookup(966142677));
        }
        if (_isAnonymous) {
            writer.WriteAttributeString(StringResolver.Lookup(966142516), StringResolver.Lookup(966142221));
        }
        if (_trialDays > 0) {
            writer.WriteAttributeString(StringResolver.Lookup(966142471), _trialDays.ToString());
        }
        if (_codeAlgorithm != CodeAlgorithm.ActivationCode && _codeAlgorithm != default(CodeAlgorithm)) {
            writer.WriteAttributeString(StringResolver.Lookup(966141419), ((int)_codeAlgorithm).ToString());
        }
        if (_productKey != null) {
            writer.WriteAttributeString(StringResolver.Lookup(966141435), _productKey);
        }
        if (_activationLimit != 0) {
            writer.WriteAttributeString(StringResolver.Lookup(966141386), _activationLimit.ToString());
        }
        if (_serverAddress != null) {
            writer.WriteAttributeString(StringResolver.Lookup(966141406), _serverAddress);
        }
        // A false result from the base writer stops serialization before any child elements are
        // written.
        if (!base.WriteXml(writer, context)) {
            return false;
        }
        foreach (ActivationEntry entry in _entries) {
            entry.WriteXml(writer, context);
        }
        foreach (string server in _features) {
            writer.WriteStartElement(StringResolver.Lookup(966141345));
            writer.WriteAttributeString(StringResolver.Lookup(966141374), server);
            writer.WriteEndElement();
        }
        if (_displayName != null) {
            writer.WriteStartElement(StringResolver.Lookup(966137472));
            writer.WriteAttributeString(StringResolver.Lookup(966141324), StringResolver.Lookup(966141340));
            writer.WriteCData(_displayName);
            writer.WriteEndElement();
        }
        if (_description != null) {
            writer.WriteStartElement(StringResolver.Lookup(966143622));
            writer.WriteAttributeString(StringResolver.Lookup(966141324), StringResolver.Lookup(966141340));
            writer.WriteCData(_description);
            writer.WriteEndElement();
        }
        if (_notes != null) {
            writer.WriteStartElement(StringResolver.Lookup(966141291));
            writer.WriteAttributeString(StringResolver.Lookup(966141324), StringResolver.Lookup(966141340));
            writer.WriteCData(_notes);
            writer.WriteEndElement();
        }
        return true;
    }

    /// <summary>
    /// Moves every loose limit into a new FeatureExpression tagged with the second step.
    /// IsValidationStep then reports that step as configured in non-legacy documents. Nothing
    /// changes in legacy documents, without limits, with auto-creation off, or when a
    /// FeatureExpression already exists.
    /// </summary>
    private void WrapLimitsInStep() {
        if (GetDocument() != null && GetDocument().GetVersion() == DocumentItem.LegacyVersion) {
            return;
        }
        if (!HasLimits() || !_autoCreateDefault) {
            return;
        }
        bool wrapped = false;
        foreach (LicenseItem item in GetLimits()) {
            if (item is FeatureExpression) {
                wrapped = true;
                break;
            }
        }
        if (wrapped) {
            return;
        }
        FeatureExpression expression = new FeatureExpression();
        expression.GetFeatures().AddString(StringResolver.Lookup(966136874));
        foreach (LicenseItem item in GetLimits()) {
            expression.GetLimits().AddItem(item);
        }
        // Limits are copied into the expression before the list is cleared, so nothing is lost
        // when the list is replaced.
        GetLimits().Clear();
        GetLimits().AddItem(expression);
    }

    /// <summary>
    /// Restores every setting from attributes, using the same defaults that WriteXml leaves out. It
    /// then reads the child elements until the closing tag and skips unknown ones. Entries, servers
    /// and the display name are cleared first. A missing server attribute or an entry that fails to
    /// read makes it return false.
    /// </summary>
    protected override bool ReadXml(XmlReader reader) {
        _isEnabled = reader.GetAttribute(StringResolver.Lookup(966142669)) != StringResolver.Lookup(966142677);
        _isActivated = reader.GetAttribute(StringResolver.Lookup(966142625)) == StringResolver.Lookup(966142221);
        _allowCancelDeactivation = reader.GetAttribute(StringResolver.Lookup(966142645)) == StringResolver.Lookup(966142221);
        _allowRenewal = reader.GetAttribute(StringResolver.Lookup(966142587)) == StringResolver.Lookup(966142221);
        _allowTransfer = reader.GetAttribute(StringResolver.Lookup(966142530)) == StringResolver.Lookup(966142221);
        if (GetDocument() != null && GetDocument().GetVersion() == DocumentItem.LegacyVersion) {
            // Only legacy documents keep the stored auto-create flag; all other versions force it
            // to true.
            _autoCreateDefault = reader.GetAttribute(StringResolver.Lookup(966142505)) != StringResolver.Lookup(966142677);
        } else {
            _autoCreateDefault = true;
        }
        _productKey = reader.GetAttribute(StringResolver.Lookup(966141435));
        _displayName = null;
        _entries.Clear();
        _isAnonymous = reader.GetAttribute(StringResolver.Lookup(966142516)) == StringResolver.Lookup(966142221);
        _features.Clear();
        string value = reader.GetAttribute(StringResolver.Lookup(966142471));
        if (value != null) {
            _trialDays = CompatibilityHelper.ParseDigits(value);
        } else {
            _trialDays = 0;
        }
        value = reader.GetAttribute(StringResolver.Lookup(966141419));
        if (value != null) {
            _codeAlgorithm = (CodeAlgorithm)CompatibilityHelper.ParseDigits(value);
        } else {
            _codeAlgorithm = CodeAlgorithm.NotSet;
        }
        value = reader.GetAttribute(StringResolver.Lookup(966142614));
        if (value != null) {
            _checkState = (ActivationMode)CompatibilityHelper.ParseDigits(value);
        } else {
            _checkState = ActivationMode.Always;
        }
        value = reader.GetAttribute(StringResolver.Lookup(966141386));
        if (value != null) {
            _activationLimit = CompatibilityHelper.ParseDigits(value);
        } else {
            _activationLimit = 0;
        }
        _serverAddress = reader.GetAttribute(StringResolver.Lookup(966141406));
        if (!base.ReadXml(reader)) {
            return false;
        }
        if (!reader.IsEmptyElement) {
            // Server events are silenced while reading. Entry events stay on, so OnEntriesChanged
            // gives each entry read with ProfileId 0 a fresh id and this license as Owner.
            _features.SetRaiseEvents(false);
            reader.Read();
            while (!reader.EOF) {
                if (reader.IsStartElement()) {
                    string name = reader.Name;
                    if (name == StringResolver.Lookup(966141258)) {
                        ActivationEntry entry = new ActivationEntry();
                        if (!entry.ReadXml(reader)) {
                            return false;
                        }
                        _entries.AddEntry(entry);
                    } else if (name == StringResolver.Lookup(966141345)) {
                        value = reader.GetAttribute(StringResolver.Lookup(966141374));
                        if (value == null) {
                            return false;
                        }
                        _features.AddItem(value);
                        reader.Read();
                    } else if (name == StringResolver.Lookup(966141272)) {
                        if (!ReadLimits(reader)) {
                            return false;
                        }
                    } else if (name == StringResolver.Lookup(966137472)) {
                        reader.Read();
                        _displayName = reader.ReadString();
                        reader.Read();
                    } else if (name == StringResolver.Lookup(966143622)) {
                        reader.Read();
                        _description = reader.ReadString();
                        reader.Read();
                    } else if (name == StringResolver.Lookup(966141291)) {
                        reader.Read();
                        _notes = reader.ReadString();
                        reader.Read();
                    } else {
                        reader.Skip();
                    }
                } else {
                    // A node that is not a start element is taken as the closing tag. It is
                    // consumed and the loop ends.
                    reader.Read();
                    break;
                }
            }
            _features.SetRaiseEvents(true);
        } else {
            reader.Read();
        }
        // Keeps the rule that at least one entry exists, which BuildReportLines depends on.
        if (_entries.Count == 0) {
            _entries.AddEntry(new ActivationEntry());
        }
        return true;
    }

    /// <summary>
    /// After the base refresh, both lists are locked so they can no longer be changed.
    /// </summary>
    protected internal override void Refresh() {
        base.Refresh();
        _entries.Lock();
        _features.Lock();
    }

    protected override ThemedUserControl CreateAction(string name, LicenseValidator2 validator) {
        // A name that already has an attribute goes straight to the base method. Otherwise each
        // known name maps to its own UI, and both a null name and one fixed name produce
        // ActivationForm.
        if (Attributes()[name] == null) {
            if (name == null) {
                return new ActivationForm(this);
            }
            if (name == StringResolver.Lookup(966141268)) {
                return new ExportDialog(this);
            }
            if (name == StringResolver.Lookup(966141243)) {
                return new ActivationCodePanel(this);
            }
            if (name == StringResolver.Lookup(966141184)) {
                return new ActivationInfoPanel(this, true);
            }
            if (name == StringResolver.Lookup(966141204)) {
                // The picker page is told whether activation is not required, and is given the
                // FlagHolder rules of the second step.
                return new EntryPickerPage(!RequiresActivation(validator), GetRulesFor(StringResolver.Lookup(966136874)).FindAll(typeof(FlagHolder), true));
            }
            if (name == StringResolver.Lookup(966142821)) {
                return new ConfirmDialog(this);
            }
            if (name == StringResolver.Lookup(966142188)) {
                return new ActivationForm(this);
            }
        }
        return base.CreateAction(name, validator);
    }

    /// <summary>
    /// Builds a readable statement of what activation needs. Without activation it is a single
    /// sentence with the product name. Otherwise the second-step rule messages are joined with a
    /// conjunction that depends on whether a ConstraintAttribute is present, for example A, conj,
    /// B, conj, C, and then a suffix is added. The result goes into a final template with the
    /// product name.
    /// </summary>
    public static string DescribeRequirements(ProductLicense2 license, LicenseValidator2 validator) {
        StringBuilder text = new StringBuilder();
        if (!license.RequiresActivation(validator)) {
            text.Append(Translator.Translate(StringResolver.Lookup(966141153), new object[] { validator.GetProductInfo().GetProductName() }));
        } else {
            RuleSet rules = license.GetRulesFor(StringResolver.Lookup(966136874));
            string conjunction = rules.Find(typeof(ConstraintAttribute), true) == null
                ? Translator.Translate(StringResolver.Lookup(966141137), new object[0])
                : Translator.Translate(StringResolver.Lookup(966141125), new object[0]);
            foreach (FlagHolder flag in rules.GetItems()) {
                // The conjunction goes only between messages, never before the first one.
                if (text.Length > 0) {
                    text.Append(' ');
                    text.Append(conjunction);
                    text.Append(' ');
                }
                text.Append(flag.GetMessage(validator));
            }
            text.Append(Translator.Translate(StringResolver.Lookup(966141100), new object[0]));
        }
        return Translator.Translate(StringResolver.Lookup(966141071), new object[] { text, validator.GetProductInfo().GetProductName() });
    }

    /// <summary>
    /// Returns the fixed, ordered array of strings for an activation report. The array holds ids,
    /// translated labels, the request code, the entry list, a masked product key, requirements,
    /// response info, contacts, the website, theme colors, URIs, the logo and a sequence value.
    /// Consumers depend on each position. With anonymize set, product, company, support and
    /// requirement values are replaced by fixed strings.
    /// </summary>
    public string[] BuildReportLines(LicenseValidator2 validator, string requestCode, string responseInfo, bool anonymize) {
        if (validator == null) {
            // A missing validator is created from the owning document, so the caller may pass
            // null.
            validator = LicenseValidator2.CreateFromComponent(GetDocument());
        }
        StringBuilder entryList = new StringBuilder();
        bool markedFirst = false;
        foreach (ActivationEntry entry in _entries) {
            // Only entries for any device or for the current device kind are listed. The first
            // generic entry uses a different format from the rest.
            if (entry.GetDeviceKind() == DeviceKind.Any || entry.GetDeviceKind() == HostInfoProvider.GetCurrentDeviceKind()) {
                if (entry.IsGeneric() && !markedFirst) {
                    markedFirst = true;
                    entryList.AppendFormat(StringResolver.Lookup(966141031), entry.GetProfileId(), entry.ToString());
                } else {
                    entryList.AppendFormat(StringResolver.Lookup(966141023), entry.GetProfileId(), entry.ToString());
                }
            }
        }
        // An empty list gets a single placeholder line with id 0.
        if (entryList.Length == 0) {
            entryList.AppendFormat(StringResolver.Lookup(966141023), 0, Translator.Translate(StringResolver.Lookup(966142057), new object[0]));
        }

        string website = anonymize ? StringResolver.Lookup(966140990) : validator.GetProductInfo().GetWebsite();
        if (website != null) {
            // The website gets a prefix when it lacks a substring, and is then resolved to a URI
            // against the validator.
            if (website.IndexOf(StringResolver.Lookup(966140955)) == -1) {
                website = StringResolver.Lookup(966140949) + website;
            }
            website = CompatibilityHelper.BuildResourceUri(website, validator).ToString();
        }

        LicenseTheme theme = GetDocument().GetLicenseFile().GetStyle();
        if (theme == null) {
            theme = new LicenseTheme(LicenseTheme.DefaultColor);
        }

        string logo;
        // The server address is used as the logo only when it starts with one of the two prefixes;
        // otherwise the theme value is used, and then a fixed fallback.
        if (_serverAddress != null && (_serverAddress.StartsWith(StringResolver.Lookup(966140949)) || _serverAddress.StartsWith(StringResolver.Lookup(966141923)))) {
            logo = _serverAddress;
        } else {
            logo = theme.GetValueMap().Resolve(StringResolver.Lookup(966141938), new string[0]);
        }
        if (logo == null) {
            logo = StringResolver.Lookup(966141888);
        }
        if (logo != null) {
            logo = string.Format(StringResolver.Lookup(966141882), CompatibilityHelper.BuildResourceUri(logo, validator));
        }

        Uri helpUri = CompatibilityHelper.BuildResourceUri(theme.GetValueMap().Resolve(StringResolver.Lookup(966141825), new string[] { StringResolver.Lookup(966141855) }), validator);
        Uri infoUri = CompatibilityHelper.BuildResourceUri(theme.GetValueMap().Resolve(StringResolver.Lookup(966141802), new string[] { StringResolver.Lookup(966141817), StringResolver.Lookup(966141815), StringResolver.Lookup(966141763) }), validator);

        return new string[] {
            GetId(),
            GetDocument().GetSerialNumber(),
            Translator.Translate(StringResolver.Lookup(966138759), new object[] { validator.GetProductInfo().GetProductName() }),
            Translator.Translate(StringResolver.Lookup(966138734), new object[] { anonymize ? StringResolver.Lookup(966141790) : validator.GetProductInfo().GetProductName() }),
            Translator.Translate(StringResolver.Lookup(966138696), new object[0]),
            requestCode,
            Translator.Translate(StringResolver.Lookup(966138671), new object[0]).Replace(StringResolver.Lookup(966133738), string.Empty),
            Translator.Translate(StringResolver.Lookup(966138679), new object[0]),
            Translator.Translate(StringResolver.Lookup(966138945), new object[] { anonymize ? StringResolver.Lookup(966141790) : validator.GetProductInfo().GetProductName() }),
            Translator.Translate(StringResolver.Lookup(966138646), new object[0]),
            GetDocument().GetComponentName(),
            Translator.Translate(StringResolver.Lookup(966138620), new object[0]),
            _entries[0].GetHardwareProfile().Describe(),
            Translator.Translate(StringResolver.Lookup(966138561), new object[0]).Replace(StringResolver.Lookup(966133738), string.Empty),
            entryList.ToString(),
            Translator.Translate(StringResolver.Lookup(966139863), new object[0]).Replace(StringResolver.Lookup(966133738), string.Empty),
            _productKey == null ? string.Empty : _productKey.Replace(StringResolver.Lookup(966141729), string.Empty).Replace('C', 'X'),
            anonymize ? StringResolver.Lookup(966141753) : DescribeRequirements(this, validator),
            Translator.Translate(StringResolver.Lookup(966138494), new object[0]),
            responseInfo,
            Translator.Translate(StringResolver.Lookup(966138406), new object[0]),
            anonymize ? StringResolver.Lookup(966141674) : validator.GetProductInfo().GetCompanyName(),
            Translator.Translate(StringResolver.Lookup(966138398), new object[0]),
            anonymize ? StringResolver.Lookup(966141695) : validator.GetProductInfo().GetSupportContact(),
            Translator.Translate(StringResolver.Lookup(966137335), new object[0]),
            website,
            ImageEffects.ColorToString(theme.GetColorMap()[StringResolver.Lookup(966141802), new string[] { StringResolver.Lookup(966141817), StringResolver.Lookup(966141815), StringResolver.Lookup(966141657), StringResolver.Lookup(966141763) }]),
            ImageEffects.ColorToString(theme.GetColorMap()[StringResolver.Lookup(966141652), new string[] { StringResolver.Lookup(966132267) }]),
            ImageEffects.ColorToString(theme.GetColorMap()[StringResolver.Lookup(966141602), new string[] { StringResolver.Lookup(966141652), StringResolver.Lookup(966141620), StringResolver.Lookup(966132267) }]),
            ImageEffects.ColorToString(theme.GetColorMap()[StringResolver.Lookup(966141825), new string[] { StringResolver.Lookup(966141802), StringResolver.Lookup(966141817), StringResolver.Lookup(966141815), StringResolver.Lookup(966141657), StringResolver.Lookup(966141763) }]),
            ImageEffects.ColorToString(theme.GetColorMap()[StringResolver.Lookup(966141571), new string[] { StringResolver.Lookup(966141652), StringResolver.Lookup(966132267) }]),
            ImageEffects.ColorToString(theme.GetColorMap()[StringResolver.Lookup(966141589), new string[] { StringResolver.Lookup(966141602), StringResolver.Lookup(966141620), StringResolver.Lookup(966132267) }]),
            ImageEffects.ColorToString(theme.GetColorMap()[StringResolver.Lookup(966141563), new string[] { StringResolver.Lookup(966141509), StringResolver.Lookup(966141484) }]),
            ImageEffects.ColorToString(theme.GetColorMap()[StringResolver.Lookup(966141488), new string[] { StringResolver.Lookup(966141466), StringResolver.Lookup(966140385), StringResolver.Lookup(966132267) }]),
            helpUri == null ? StringResolver.Lookup(966140402) : helpUri.ToString(),
            infoUri == null ? null : infoUri.ToString(),
            logo,
            Translator.Translate(StringResolver.Lookup(966137016), new object[] { anonymize ? StringResolver.Lookup(966140332) : validator.GetProductInfo().GetProductName() }),
            ImageEffects.ColorToString(theme.GetColorMap()[StringResolver.Lookup(966136987), new string[] { StringResolver.Lookup(966141802), StringResolver.Lookup(966141817), StringResolver.Lookup(966141815), StringResolver.Lookup(966141657), StringResolver.Lookup(966141763) }]),
            ImageEffects.ColorToString(theme.GetColorMap()[StringResolver.Lookup(966136928), new string[] { StringResolver.Lookup(966141652), StringResolver.Lookup(966132267) }]),
            TextFormatter.NextSequence(validator)
        };
    }

    /// <summary>
    /// Returns the available entries with the best hardware match moved to the front. Distances
    /// come from CompareHardware and only non-generic entries are compared. If the first available
    /// entry is generic, it stays first until a non-generic entry with any distance below
    /// int.MaxValue replaces it. For example, a generic entry followed by a non-generic one at
    /// distance 3 puts the non-generic one first.
    /// </summary>
    public EntryList GetSelectableEntries() {
        EntryList result = new EntryList();
        ActivationEntry best = null;
        int bestDistance = int.MaxValue;
        foreach (ActivationEntry entry in GetEntries()) {
            if (entry.IsAvailable()) {
                result.AddEntry(entry);
                if (best == null) {
                    best = entry;
                    if (!best.IsGeneric()) {
                        bestDistance = HostInfoProvider.CompareHardware(entry.GetHardwareId(), entry.GetHardwareProfile(), false);
                    }
                } else if (!entry.IsGeneric()) {
                    int distance = HostInfoProvider.CompareHardware(entry.GetHardwareId(), entry.GetHardwareProfile(), false);
                    // Strictly lower wins, so on a tie the earlier entry stays best.
                    if (distance < bestDistance) {
                        bestDistance = distance;
                        best = entry;
                    }
                }
            }
        }
        if (best != null) {
            result.RemoveEntry(best);
            result.InsertEntry(0, best);
        }
        return result;
    }

    /// <summary>
    /// Tells whether a step has rules configured. Null, empty and unknown step names throw. In
    /// legacy documents the first step counts only when auto-create is off and limits exist, and
    /// the other steps count whenever limits exist. In other documents a step counts when some
    /// FeatureExpression lists it.
    /// </summary>
    public bool IsValidationStep(string step) {
        if (step == null || step.Length == 0) {
            throw new ArgumentNullException(StringResolver.Lookup(966140350));
        }
        if (!ValidationSteps.Contains(step)) {
            throw new LocalizedException(StringResolver.Lookup(966140297), new object[] { step, GetTypeDisplayName() });
        }
        if (GetDocument().GetVersion() == DocumentItem.LegacyVersion) {
            if (step == StringResolver.Lookup(966136922)) {
                // With auto-create on, the legacy first step falls through to the final false.
                if (!_autoCreateDefault) {
                    return GetLimits().Count > 0;
                }
            } else {
                return GetLimits().Count > 0;
            }
        } else {
            foreach (LicenseItem item in GetLimits()) {
                FeatureExpression expression = item as FeatureExpression;
                if (expression != null && expression.GetFeatures().ContainsString(step)) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Collects the rules for a step, using the same name checks and legacy branches as
    /// IsValidationStep. Non-legacy documents add the rules shared by all steps (null key) and then
    /// the ones for this step.
    /// </summary>
    public RuleSet GetRulesFor(string step) {
        if (step == null || step.Length == 0) {
            throw new ArgumentNullException(StringResolver.Lookup(966140264));
        }
        if (!ValidationSteps.Contains(step)) {
            throw new LocalizedException(StringResolver.Lookup(966140297), new object[] { step, GetTypeDisplayName() });
        }
        RuleSet rules = new RuleSet();
        if (GetDocument().GetVersion() == DocumentItem.LegacyVersion) {
            if (step == StringResolver.Lookup(966136922)) {
                if (!_autoCreateDefault) {
                    AddAll(rules, GetLimits());
                }
            } else {
                AddAll(rules, GetLimits());
            }
        } else {
            AddAll(rules, GetLimits().GetForStep(null));
            AddAll(rules, GetLimits().GetForStep(step));
        }
        return rules;
    }

    /// <summary>
    /// Adds each item in order. Every item must be a LicenseItem, or the cast in the loop throws.
    /// </summary>
    private void AddAll(RuleSet target, IEnumerable items) {
        foreach (LicenseItem item in items) {
            target.AddItem(item);
        }
    }

    public sealed class ReservedSlotFirst {
    }

    public sealed class ReservedSlotSecond {
    }
}
