/*
 * Implements a validation rule governed by two flags: one requires a license and one allows trial
 * use. The setters raise a change notice only when a value actually changes. The XML round trip
 * writes a flag as an attribute only when it is true. Validation records the rule in the
 * validator's shared state under its Id plus a fixed suffix, so ValidateTree works on a rule at
 * most once per validator. The steps run in order through ValidateCore, base Validate,
 * ValidateExtra and the base tree walk, stopping at the first failure.
 */
using ZaltaVex.Licensing.v5;
using System;
using System.Diagnostics;
using System.Xml;

/// <summary>
/// Defines a license rule.
/// </summary>
[Serializable]
internal abstract class LicenseRuleBase : LicenseComponent {

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool requiresLicense;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool allowsTrial;

    /// <summary>
    /// Rule-specific check that RunValidationSteps runs first; any result other than Valid suspends
    /// the validator and skips the remaining steps.
    /// </summary>
    protected internal abstract ValidationResult ValidateCore(LicenseValidator validator);

    protected LicenseRuleBase() {
    }

    public bool GetRequiresLicense() {
        return this.requiresLicense;
    }

    public void SetRequiresLicense(bool value) {
        // Runs before the equality test, so it is reached even when the value would not change.
        EnsureEditable();
        // Only a real change calls NotifyChanged, so setting the same value twice sends one
        // notice.
        if (this.requiresLicense != value) {
            this.requiresLicense = value;
            NotifyChanged(StringTable.Get(-908946022));
        }
    }

    public bool GetAllowsTrial() {
        return this.allowsTrial;
    }

    public void SetAllowsTrial(bool value) {
        EnsureEditable();
        if (this.allowsTrial != value) {
            this.allowsTrial = value;
            NotifyChanged(StringTable.Get(-908946048));
        }
    }

    /// <summary>
    /// A false flag writes no attribute at all; ReadXml then reads the absence as false.
    /// </summary>
    protected override bool WriteXml(XmlWriter w, IXmlContext context) {
        if (this.requiresLicense) {
            w.WriteAttributeString(StringTable.Get(-908945941), StringTable.Get(-908947495));
        }
        if (this.allowsTrial) {
            w.WriteAttributeString(StringTable.Get(-908945967), StringTable.Get(-908947495));
        }
        return true;
    }

    protected override bool ReadXml(XmlReader xr) {
        // GetAttribute returns null for a missing attribute, and null never equals the marker
        // string, so an absent or differently valued attribute gives false.
        this.requiresLicense = (xr.GetAttribute(StringTable.Get(-908945941)) == StringTable.Get(-908947495));
        this.allowsTrial = (xr.GetAttribute(StringTable.Get(-908945967)) == StringTable.Get(-908947495));
        return true;
    }

    public override ValidationResult Validate(LicenseValidator validator) {
        // When a license is required outside evaluation mode, the rule's own steps are skipped. It
        // fails only if there are no live handlers and no warnings; for example, one warning
        // returns Valid.
        if (this.requiresLicense && !validator.GetOptions().IsEvaluation()) {
            if (!CachingLicenseProvider.HasLiveHandlers()) {
                if (GetWarnings() == null || GetWarnings().Count == 0) {
                    return validator.Fail(StringTable.Get(-908946380), this, Array.Empty<object>());
                }
            }
            return ValidationResult.Valid;
        }
        return RunValidationSteps(validator);
    }

    internal ValidationResult RunValidationSteps(LicenseValidator validator) {
        // Marks this rule as visited in the shared state, so a later ValidateTree for the same Id
        // returns Valid without repeating work.
        validator.GetState()[Id() + StringTable.Get(-908946412)] = new object();
        ValidationResult result = ValidateCore(validator);
        // The first non-Valid result suspends the validator and is returned, so the later steps
        // and the tree walk do not run.
        if (result != ValidationResult.Valid) {
            validator.Suspend();
            return result;
        }
        result = base.Validate(validator);
        if (result != ValidationResult.Valid) {
            validator.Suspend();
            return result;
        }
        result = ValidateExtra(validator);
        if (result != ValidationResult.Valid) {
            validator.Suspend();
            return result;
        }
        // The tree walk runs only after all three checks pass, and its result is returned without
        // suspending.
        return base.ValidateTree(validator);
    }

    public override ValidationResult ValidateTree(LicenseValidator validator) {
        // This is the same key that RunValidationSteps sets, so a rule already validated or walked
        // returns Valid here.
        if (validator.GetState()[Id() + StringTable.Get(-908946412)] == null) {
            validator.GetState()[Id() + StringTable.Get(-908946412)] = new object();
            if (this.requiresLicense && !validator.GetOptions().IsEvaluation()) {
                // Both branches return Valid and differ only in starting a worker: this happens
                // when trial is disallowed or the owner has no dependencies. With trial allowed
                // and two dependencies, no worker starts.
                if (!this.allowsTrial || GetOwner().Dependencies == null || GetOwner().Dependencies.Count == 0) {
                    validator.StartWorker(this);
                    return ValidationResult.Valid;
                }
                return ValidationResult.Valid;
            }
            // Unlike RunValidationSteps, a failure here is returned without suspending the
            // validator.
            ValidationResult result = ValidateExtra(validator);
            if (result != ValidationResult.Valid) {
                return result;
            }
            return base.ValidateTree(validator);
        }
        return ValidationResult.Valid;
    }

    /// <summary>
    /// Subclass hook; the base version returns Valid and adds no check.
    /// </summary>
    protected virtual ValidationResult ValidateExtra(LicenseValidator validator) {
        return ValidationResult.Valid;
    }

}
