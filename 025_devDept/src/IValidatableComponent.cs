/*
 * Adds required and optional flags to a license component, saves them as XML attributes, and
 * drives validation through a session. Validate either accepts a required component early or runs
 * ValidateChain. ValidateChain runs self-validation, the base check, the rule hook and then the
 * base ordered pass, pausing the session at the first failure. ValidateInOrder uses a marker in
 * the session's custom data, keyed by the identifier plus a suffix, so each component is processed
 * once per session.
 */
using System;
using System.Diagnostics;
using System.Xml;
using ZaltaVex.Licensing.v5;

// ------------------------------------------------------------------------
[Serializable]
internal abstract class IValidatableComponent : LicenseComponent2
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool required;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool optional;

    protected internal abstract ValidationResult ValidateSelf(LicenseSession session);

    protected IValidatableComponent()
    {
    }

    #region Properties -----------------------------------------------------

    public bool IsRequired()
    {
        return this.required;
    }

    public void SetRequired(bool value)
    {
        // The component must be writable before any change; a change notification is raised only
        // when the value actually changes.
        EnsureWritable();
        if (this.required != value) {
            this.required = value;
            NotifyPropertyChanged(StringLookup.GetString(1159762372));
        }
    }

    public bool IsOptional()
    {
        return this.optional;
    }

    public void SetOptional(bool value)
    {
        EnsureWritable();
        if (this.optional != value) {
            this.optional = value;
            NotifyPropertyChanged(StringLookup.GetString(1159762386));
        }
    }

    #endregion

    #region XML Reading/Writing ----------------------------------------------

    protected override bool WriteSpecificContent(XmlWriter w, SaveOptions options)
    {
        // Attributes are written only for flags that are set, so a missing attribute means false.
        if (this.required)
            w.WriteAttributeString(StringLookup.GetString(1159762421), StringLookup.GetString(1159758045));
        if (this.optional)
            w.WriteAttributeString(StringLookup.GetString(1159761923), StringLookup.GetString(1159758045));
        return true;
    }

    protected override bool ReadSpecificContent(XmlReader r)
    {
        // A missing attribute yields null, which never equals the expected text, so the flag reads
        // as false.
        this.required = r.GetAttribute(StringLookup.GetString(1159762421)) == StringLookup.GetString(1159758045);
        this.optional = r.GetAttribute(StringLookup.GetString(1159761923)) == StringLookup.GetString(1159758045);
        return true;
    }

    #endregion

    #region Validation -----------------------------------------------------

    public override ValidationResult Validate(LicenseSession session)
    {
        // A required component under limited settings skips the chain. It reports an error only
        // when no usage handlers are active and it has no features; otherwise it returns Valid.
        if (this.required && !session.GetLicenseSettings().IsUnlimited()) {
            if (!LicenseCache.HasActiveUsageHandlers()) {
                if (GetFeatures() == null || GetFeatures().Count == 0)
                    return session.ReportError(StringLookup.GetString(1159761958), (object)this, Array.Empty<object>());
            }
            return ValidationResult.Valid;
        }
        return ValidateChain(session);
    }

    internal ValidationResult ValidateChain(LicenseSession session)
    {
        // Marks this node as visited for the current session.
        session.GetCustomData()[GetIdentifier() + StringLookup.GetString(1159761990)] = new object();

        ValidationResult r = ValidateSelf(session);
        if (r != ValidationResult.Valid) {
            session.Pause();
            return r;
        }

        r = base.Validate(session);
        if (r != ValidationResult.Valid) {
            session.Pause();
            return r;
        }

        r = ValidateRules(session);
        if (r != ValidationResult.Valid) {
            session.Pause();
            return r;
        }

        return base.ValidateInOrder(session);
    }

    public override ValidationResult ValidateInOrder(LicenseSession session)
    {
        // The marker is absent only on the first visit in this session.
        if (session.GetCustomData()[GetIdentifier() + StringLookup.GetString(1159761990)] == null) {
            session.GetCustomData()[GetIdentifier() + StringLookup.GetString(1159761990)] = new object();

            if (this.required && !session.GetLicenseSettings().IsUnlimited())
            {
                // When the component is not optional, or the success handler has no rules, the
                // session starts validation on this component; both paths return Valid without
                // running the rules.
                if (!this.optional || GetSuccessHandler().Rules == null ||
                    GetSuccessHandler().Rules.Count == 0)
                {
                    session.StartValidation(this);
                    return ValidationResult.Valid;
                }
                return ValidationResult.Valid;
            }

            ValidationResult r = ValidateRules(session);
            if (r != ValidationResult.Valid)
                return r;
            return base.ValidateInOrder(session);
        }

        return ValidationResult.Valid;
    }

    /// <summary>
    /// Default hook that accepts everything; derived components override it to add rule checks.
    /// </summary>
    protected virtual ValidationResult ValidateRules(LicenseSession session)
    {
        return ValidationResult.Valid;
    }

    #endregion
}
