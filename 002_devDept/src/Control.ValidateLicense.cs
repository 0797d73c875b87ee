/*
 * Models one licensable feature: lock, use, trial, strict and enabled flags, a grace period, an
 * expiry time, several text values and three lists (entries, children, revisions). It takes part
 * in license validation, activation and XML persistence. Every setter calls EnsureEditable and
 * raises NotifyChanged only when the value really changes, and the three list change handlers
 * forward to OnChildChanged. ValidateCore does the activation: it may switch to another activated
 * license in the same file, copies the caller's properties into it, then dispatches to each
 * revision address until one succeeds or fails transiently, marking the feature used.
 * WriteAttributes and ReadAttributes mirror each other, so an omitted attribute reads back as its
 * default.
 */
using ZaltaVex.Licensing.v5;
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.Xml;

internal sealed class LicenseFeature2 : ElementBase, ILabelHolder, IVersionedItem
{
    public sealed class Placeholder
    {
    }
    /// <summary>
    /// Once set, ValidateLicense reports an error unless the feature is used, CanRun returns true
    /// without checking expiry, and TryExtendTrial and TryConsume refuse to act.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]bool locked;
    /// <summary>
    /// Days added to the validator's expiry time by TryExtendTrial; SetGraceDays rejects values
    /// below zero, and zero means no extension.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    int graceDays;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly EntryList entries;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string licenseKey;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string accessKey;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string labelValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool strict;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    int count;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string comment;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly StringList children;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string owner;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool used;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool trial;

    /// <summary>
    /// Addresses tried in order by ValidateCore; during XML loading, item validation is switched
    /// off while items are added.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly DelimitedStringList revisions =
        new DelimitedStringList();

    /// <summary>
    /// DateTime.MinValue means no expiry is set, so WriteAttributes leaves the attribute out and
    /// ReadAttributes restores MinValue when it is missing.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    DateTime expiresOn = DateTime.MinValue;

    /// <summary>
    /// Starts true, so a new feature counts as supported and runnable; it is written to XML only
    /// when false.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool enabled = true;
    /// <summary>
    /// Each collection gets its own handler so that OnChildChanged receives a name identifying
    /// which list changed.
    /// </summary>
    public LicenseFeature2()
    {
        entries = new EntryList();
        entries.AddChangeHandler(new ResultEventHandler(OnEntriesChanged));
        children = new StringList();
        children.AddChangeHandler(new ResultEventHandler(OnChildrenChanged));
        revisions.AddChangeHandler(new ResultEventHandler(OnRevisionsChanged));
    }
    void OnChildrenChanged(object sender, CollectionChangedArgs args)
    {
        OnChildChanged(sender, StringTable.Get(-908928040), args);
    }
    void OnEntriesChanged(object sender, CollectionChangedArgs args)
    {
        OnChildChanged(sender, StringTable.Get(-908928059), args);
    }
    public bool IsLocked()
    {
        var result = locked;
        return result;
    }
    public void SetLocked(bool value)
    {
        EnsureEditable();
        if(locked != value)
        {
            locked = value;
            NotifyChanged(StringTable.Get(-908928464));
        }
    }
    public int GetGraceDays()
    {
        var result = graceDays;
        return result;
    }
    /// <summary>
    /// The guard runs before the comparison, so a negative value throws even if it matches nothing
    /// stored.
    /// </summary>
    public void SetGraceDays(int value)
    {
        EnsureEditable();
        ArgumentGuard.AtLeast(value, 0, StringTable.Get(-908928478));
        if(graceDays != value)
        {
            graceDays = value;
            NotifyChanged(StringTable.Get(-908928478));
        }
    }
    public EntryList GetEntries()
    {
        var result = entries;
        return result;
    }
    public string GetLicenseKey()
    {
        var result = licenseKey;
        return result;
    }
    public void SetLicenseKey(string value)
    {
        EnsureEditable();
        // The text check runs only for a new value, so setting the same value again neither
        // validates nor notifies.
        if(licenseKey != value)
        {
            ClipboardHelper.ValidateText(value, true);
            licenseKey = value;
            NotifyChanged(StringTable.Get(-908928497));
        }
    }
    public string GetAccessKey()
    {
        var result = accessKey;
        return result;
    }
    public void SetAccessKey(string value)
    {
        EnsureEditable();
        if(accessKey != value)
        {
            ClipboardHelper.ValidateText(value, true);
            accessKey = value;
            NotifyChanged(StringTable.Get(-908928391));
        }
    }
    public string GetValue()
    {
        return labelValue;
    }
    public void SetValue(string value)
    {
        EnsureEditable();
        if(labelValue != value)
        {
            ClipboardHelper.ValidateText(value, true);
            labelValue = value;
            NotifyChanged(StringTable.Get(-908923628));
        }
    }
    void OnRevisionsChanged(object sender, CollectionChangedArgs args)
    {
        OnChildChanged(sender, StringTable.Get(-908938542), args);
    }
    public DelimitedStringList GetRevision()
    {
        return revisions;
    }
    public bool IsStrict()
    {
        var result = strict;
        return result;
    }
    public void SetStrict(bool value)
    {
        EnsureEditable();
        if(strict != value)
        {
            strict = value;
            NotifyChanged(StringTable.Get(-908928420));
        }
    }
    public int GetCount()
    {
        return count;
    }
    /// <summary>
    /// Stores into count, the same field GetCount returns and that XML persists only when greater
    /// than zero.
    /// </summary>
    public void SetVersion(int value)
    {
        EnsureEditable();
        if(count != value)
        {
            count = value;
            NotifyChanged(StringTable.Get(-908938904));
        }
    }
    public string GetComment()
    {
        var result = comment;
        return result;
    }
    public void SetComment(string value)
    {
        EnsureEditable();
        if(comment != value)
        {
            ClipboardHelper.ValidateText(value, true);
            comment = value;
            NotifyChanged(StringTable.Get(-908938846));
        }
    }
    public StringList GetChildren()
    {
        var result = children;
        return result;
    }
    public string GetOwner()
    {
        var result = owner;
        return result;
    }
    public void SetOwner(string value)
    {
        EnsureEditable();
        if(owner != value)
        {
            owner = value;
            NotifyChanged(StringTable.Get(-908928440));
        }
    }
    public bool IsUsed()
    {
        var result = used;
        return result;
    }
    public void SetUsed(bool value)
    {
        EnsureEditable();
        if(used != value)
        {
            used = value;
            NotifyChanged(StringTable.Get(-908928329));
        }
    }
    public DateTime GetExpiresOn()
    {
        var result = expiresOn;
        return result;
    }
    public void SetExpiresOn(DateTime value)
    {
        EnsureEditable();
        if(expiresOn != value)
        {
            expiresOn = value;
            NotifyChanged(StringTable.Get(-908928350));
        }
    }
    public bool IsTrial()
    {
        var result = trial;
        return result;
    }
    public void SetTrial(bool value)
    {
        EnsureEditable();
        if(trial != value)
        {
            trial = value;
            NotifyChanged(StringTable.Get(-908928371));
        }
    }
    public override string GetDisplayText()
    {
        return ResourceFormatter.Format(StringTable.Get(-908928272), new object[] { });
    }
    public override string GetTypeName()
    {
        return StringTable.Get(-908920946);
    }
    /// <summary>
    /// An enabled feature is supported outright; a disabled one defers to the base class.
    /// </summary>
    public override bool IsSupported()
    {
        if(enabled)
        {
            return true;
        }
        return base.IsSupported();
    }
    public bool IsEnabled()
    {
        var result = enabled;
        return result;
    }
    public void SetEnabled(bool value)
    {
        EnsureEditable();
        if(enabled != value)
        {
            enabled = value;
            NotifyChanged(StringTable.Get(-908928307));
        }
    }
    protected internal override void RefreshNested()
    {
        base.RefreshNested();
        entries.Reset();
        children.Reset();
    }
    /// <summary>
    /// A used feature goes straight to the base check. Otherwise an optional interactive check may
    /// ask for a retry, and only after that does a locked feature produce an error.
    /// </summary>
    public override ValidationResult ValidateLicense(LicenseValidator validator)
    {
        if(used)
        {
            return base.ValidateLicense(validator);
        }
        if(ShouldCheck(validator) && validator.CanShowUi() && EvaluateCheck(validator) == ResultCode.Retry)
        {
            return ValidationResult.Retry;
        }
        // The not-used test is already guaranteed by the early return above, so this branch hinges
        // on locked alone.
        if(locked && !used)
        {
            return validator.ReportError(StringTable.Get(-908928712), this, new object[] { });
        }
        return base.ValidateLicense(validator);
    }
    /// <summary>
    /// The order matters: locked wins over everything. Otherwise the feature may not run if it has
    /// expired or its expiry lies after the validator's expiry time, and only then does enabled
    /// decide.
    /// </summary>
    protected override bool CanRun(LicenseValidator validator)
    {
        if(locked)
        {
            return true;
        }
        if(HasExpired() || expiresOn > validator.GetExpiryTime())
        {
            return false;
        }
        return enabled;
    }
    /// <summary>
    /// An unused, enabled feature falls back to Available; any other state uses the base result.
    /// </summary>
    public override ValidationStatus GetFallbackResult(LicenseValidator validator)
    {
        if(!used && enabled)
        {
            return ValidationStatus.Available;
        }
        return base.GetFallbackResult(validator);
    }
    /// <summary>
    /// Boolean flags are written only when they differ from the default, numbers only when positive
    /// and strings only when not null, so ReadAttributes can restore defaults from missing
    /// attributes. The used flag and the expiry are written only in the Normal context.
    /// </summary>
    protected override bool WriteAttributes(XmlWriter writer, IXmlContext context)
    {
        if(context == IXmlContext.Normal && used)
        {
            writer.WriteAttributeString(StringTable.Get(-908928730), StringTable.Get(-908947495));
        }
        if(locked)
        {
            writer.WriteAttributeString(StringTable.Get(-908928751), StringTable.Get(-908947495));
        }
        if(trial)
        {
            writer.WriteAttributeString(StringTable.Get(-908928765), StringTable.Get(-908947495));
        }
        if(strict)
        {
            writer.WriteAttributeString(StringTable.Get(-908928666), StringTable.Get(-908947495));
        }
        if(count > 0)
        {
            writer.WriteAttributeString(StringTable.Get(-908948269), count.ToString());
        }
        if(!enabled)
        {
            writer.WriteAttributeString(StringTable.Get(-908928686), StringTable.Get(-908948479));
        }
        if(graceDays > 0)
        {
            writer.WriteAttributeString(StringTable.Get(-908928579), graceDays.ToString());
        }
        if(context == IXmlContext.Normal && expiresOn != DateTime.MinValue)
        {
            writer.WriteAttributeString(StringTable.Get(-908928598), SupportUtilities.FormatTimestamp(expiresOn));
        }
        if(owner != null)
        {
            writer.WriteAttributeString(StringTable.Get(-908928619), owner);
        }
        if(labelValue != null)
        {
            writer.WriteAttributeString(StringTable.Get(-908926252), labelValue);
        }
        if(licenseKey != null)
        {
            writer.WriteAttributeString(StringTable.Get(-908928516), licenseKey);
        }
        if(accessKey != null)
        {
            writer.WriteAttributeString(StringTable.Get(-908928530), accessKey);
        }
        if(comment != null)
        {
            writer.WriteAttributeString(StringTable.Get(-908950774), comment);
        }
        // Nested elements follow the base attributes, because attributes must be written before
        // any child element starts.
        if(!base.WriteAttributes(writer, context))
        {
            return false;
        }
        if(children.Count > 0)
        {
            children.WriteXml(writer, null, StringTable.Get(-908928559), StringTable.Get(-908928576));
        }
        // Each entry becomes one child element carrying its name, an optional description and its
        // kind as an integer. The value is written only for Custom entries.
        foreach(FieldDescriptor entry in entries)
        {
            writer.WriteStartElement(StringTable.Get(-908928972));
            if(entry.GetName() == null)
            {
                // An entry without a name stops writing and reports failure to the caller.
                return false;
            }
            writer.WriteAttributeString(StringTable.Get(-908928576), entry.GetName());
            if(entry.GetDescription() != null)
            {
                writer.WriteAttributeString(StringTable.Get(-908932676), entry.GetDescription());
            }
            writer.WriteAttributeString(StringTable.Get(-908922625), ((int)entry.GetKind()).ToString());
            if(entry.GetValue() != null && entry.GetKind() == EntryKind.Custom)
            {
                writer.WriteAttributeString(StringTable.Get(-908928983), entry.GetValue());
            }
            writer.WriteEndElement();
        }
        foreach(string revision in revisions)
        {
            writer.WriteStartElement(StringTable.Get(-908950667));
            writer.WriteAttributeString(StringTable.Get(-908950678), revision);
            writer.WriteEndElement();
        }
        return true;
    }
    /// <summary>
    /// Collections are cleared and every field is reassigned, so nothing from an earlier load
    /// survives. Missing attributes give the same defaults that WriteAttributes leaves out: false
    /// flags, enabled true, zero counts and DateTime.MinValue for the expiry.
    /// </summary>
    protected override bool ReadAttributes(XmlReader reader)
    {
        revisions.Clear();
        strict = reader.GetAttribute(StringTable.Get(-908928666)) == StringTable.Get(-908947495);
        string text = reader.GetAttribute(StringTable.Get(-908948269));
        if(text != null)
        {
            count = SupportUtilities.ParseDigits(text);
        }
        else
        {
            count = 0;
        }
        entries.Clear();
        children.Clear();
        locked = reader.GetAttribute(StringTable.Get(-908928751)) == StringTable.Get(-908947495);
        // Uses inequality, so enabled becomes false only when the attribute holds exactly the
        // value written for a disabled feature; a missing attribute leaves it true.
        enabled = reader.GetAttribute(StringTable.Get(-908928686)) != StringTable.Get(-908948479);
        used =
            reader.GetAttribute(StringTable.Get(-908928730)) == StringTable.Get(-908947495);
        owner = reader.GetAttribute(StringTable.Get(-908928619));
        trial =
            reader.GetAttribute(StringTable.Get(-908928765)) == StringTable.Get(-908947495);
        text = reader.GetAttribute(StringTable.Get(-908928579));
        if(text != null)
        {
            graceDays = SupportUtilities.ParseDigits(text);
        }
        else
        {
            graceDays = 0;
        }
        text = reader.GetAttribute(StringTable.Get(-908928598));
        if(text != null)
        {
            expiresOn = SupportUtilities.ParseUtcTimestamp(text);
        }
        else
        {
            expiresOn = DateTime.MinValue;
        }
        labelValue = reader.GetAttribute(StringTable.Get(-908926252));
        licenseKey = reader.GetAttribute(StringTable.Get(-908928516));
        accessKey = reader.GetAttribute(StringTable.Get(-908928530));
        comment = reader.GetAttribute(StringTable.Get(-908950774));
        if(!base.ReadAttributes(reader))
        {
            return false;
        }
        // A self-closing element has no children; reading past it leaves the reader on the next
        // node.
        if(reader.IsEmptyElement)
        {
            reader.Read();
            return true;
        }
        // Revision items are added without per-item validation while loading, and validation is
        // switched back on once the loop ends.
        revisions.SetValidateItems(false);
        reader.Read();
        // Recognized child elements are consumed and the loop continues; unknown ones are skipped
        // with their subtree; the first non-start node is taken as the closing tag, read past, and
        // ends the loop.
        while(!reader.EOF)
        {
            if(reader.IsStartElement())
            {
                string name = reader.Name;
                if(name != null)
                {
                    if(name == StringTable.Get(-908950667))
                    {
                        text = reader.GetAttribute(StringTable.Get(-908950678));
                        // A revision element without its address attribute fails the whole load.
                        if(text == null)
                        {
                            return false;
                        }
                        revisions.AddItem(text);
                        reader.Read();
                        continue;
                    }
                    if(name == StringTable.Get(-908928972))
                    {
                        string entryName = reader.GetAttribute(StringTable.Get(-908928576));
                        // Entries need both a name and a kind; the description and value
                        // attributes are optional.
                        if(entryName == null)
                        {
                            return false;
                        }
                        string description = reader.GetAttribute(StringTable.Get(-908932676));
                        text = reader.GetAttribute(StringTable.Get(-908922625));
                        if(text == null)
                        {
                            return false;
                        }
                        string entryValue = reader.GetAttribute(StringTable.Get(-908928983));
                        entries.alxn(
                        new FieldDescriptor(entryName,
                        description,
                        (EntryKind)SupportUtilities.ParseDigits(text),
                        entryValue));
                        reader.Read();
                        continue;
                    }
                    if(name == StringTable.Get(-908928559))
                    {
                        // The list reader advances the reader itself, so no extra Read follows
                        // before continuing.
                        children.ReadXml(
                        reader,
                        null,
                        StringTable.Get(-908928559),
                        StringTable.Get(-908928576),
                        false);
                        continue;
                    }
                    if(name == StringTable.Get(-908950644))
                    {
                        // Elements of this kind are handed to ReadChild; a false result fails the
                        // load.
                        if(ReadChild(reader))
                        {
                            continue;
                        }
                        return false;
                    }
                }
                reader.Skip();
            }
            else
            {
                reader.Read();
                break;
            }
        }
        revisions.SetValidateItems(true);
        return true;
    }
    /// <summary>
    /// Shows the check page. Success marks the feature checked, and so does any other result when
    /// the feature is not locked, so only a locked feature can stay unchecked after a failed check.
    /// </summary>
    public ResultCode EvaluateCheck(LicenseValidator validator)
    {
        ResultCode result = ShowPage(validator, StringTable.Get(-908947912));
        if(result == ResultCode.Success)
        {
            SetChecked(true);
            return result;
        }
        if(!locked)
        {
            SetChecked(true);
        }
        return result;
    }
    /// <summary>
    /// With graceDays at 14, the new expiry is the validator's expiry time plus 14 days. With zero,
    /// nothing changes but the call still succeeds; only a locked feature returns false.
    /// </summary>
    public bool TryExtendTrial(LicenseValidator validator)
    {
        if(locked)
        {
            return false;
        }
        if(graceDays > 0)
        {
            expiresOn = validator.GetExpiryTime().AddDays(graceDays);
            NotifyChanged(StringTable.Get(-908928350));
        }
        return true;
    }
    /// <summary>
    /// Marks the feature used and notifies, unless it is locked.
    /// </summary>
    public bool TryConsume(LicenseValidator validator)
    {
        if(locked)
        {
            return false;
        }
        used = true;
        NotifyChanged(StringTable.Get(-908928329));
        return true;
    }
    /// <summary>
    /// Runs the activation synchronously; the properties travel in a one-element array so that the
    /// same core method can also back BeginValidate.
    /// </summary>
    public ValidationResult Validate(LicenseValidator validator, bool reportErrors, PropertyBag properties)
    {
        return ValidateCore(validator, reportErrors, new object[] { properties });
    }
    /// <summary>
    /// Works on this feature's own license by default. If another license in the same file is
    /// already activated, it switches to the provider found for the key property and activates that
    /// key, and it cancels if either step fails.
    /// </summary>
    ValidationResult ValidateCore(LicenseValidator validator, bool reportErrors, object[] args)
    {
        ProductLicense task;
        try
        {
            PropertyBag param;
            ActivationOutcome outcome;
            bool otherActivated = false;
            task = GetLicense();
            LicenseComponent source = this;
            param = args[0] as PropertyBag;
            // Collects one child record per failed address so that all failures are reported
            // together after the loop.
            var ex =
            new ValidationRecord(StringTable.Get(-908928998),
            this,
            null,
            ErrorSeverity.Normal,
            new object[] { });
            foreach(ProductLicense other in GetLicense().GetLicenseFile().GetLicenses())
            {
                if(other != GetLicense() && other.GetIsActivated())
                {
                    otherActivated = true;
                    break;
                }
            }
            // Clearing source means dispatches below run without this feature as their origin.
            if(otherActivated)
            {
                source = null;
                var keyName = StringTable.Get(-908923691);
                var key = param[keyName] as string;
                task = FindProvider(validator, key);
                if(task == null)
                {
                    return ValidationResult.Canceled;
                }
                if(!task.TryActivateKey(validator, key))
                {
                    return ValidationResult.Canceled;
                }
            }
            // Every caller property is copied into the chosen license's notices; keys or values
            // that are not strings are stored through a null cast result.
            foreach(DictionaryEntry item in param)
            {
                task.GetNotices()[item.Key as string] = item.Value as string;
            }
            // Addresses are tried only if there are any and the license does not already hold a
            // certain key; otherwise the success path runs directly without any dispatch.
            if(revisions.Count > 0 && !task.ContainsKey(StringTable.Get(-908929021)))
            {
                outcome = null;
                foreach(string address in revisions)
                {
                    outcome = validator.Dispatch(StringTable.Get(-908928955), address, source, task, null, false);
                    // A transient outcome stops the loop at once with Retry, leaving later
                    // addresses untried.
                    if(outcome.IsTransient())
                    {
                        return ValidationResult.Retry;
                    }
                    if(outcome.Succeeded())
                    {
                        // After a success, an optional evaluation license with revisions is
                        // validated, a checker is applied when a different license was chosen, and
                        // the feature is marked used only when no other license was activated
                        // before. The same steps appear in the no-dispatch branch below.
                        if(param[StringTable.Get(-908947508)] == StringTable.Get(-908947495) && SupportUtilities.CanReachUri(null))
                        {
                            var evaluation =
                            task.GetComponents().FindFirst(typeof(ActivationLicense),
                            true) as ActivationLicense;
                            if(evaluation != null && evaluation.GetRevision().Count > 0)
                            {
                                evaluation.ValidateWithCallback(validator, true, null);
                            }
                        }
                        if(task != GetLicense())
                        {
                            var checker =
                            FindChecker(validator, task, param[StringTable.Get(-908928925)]);
                            // Only a checker that is found and then rejects the code cancels; no
                            // checker at all is not an error.
                            if(checker != null && !checker.TrySetKey(validator, param[StringTable.Get(-908928925)]))
                            {
                                return ValidationResult.Canceled;
                            }
                        }
                        if(!otherActivated)
                        {
                            used = true;
                        }
                        NotifyChanged(StringTable.Get(-908928329));
                        if(licenseKey != null)
                        {
                            ClipboardHelper.ValidateUrl(SupportUtilities.BuildResourceUri(licenseKey, LicenseValidator.ForLicense(task, validator)).ToString(), true);
                        }
                        if(task != GetLicense())
                        {
                            // When another license was chosen, the result comes from applying that
                            // license's file and instance rather than plain Valid.
                            return validator.ApplyLicense(task.GetLicenseFile(), task.GetInstanceId());
                        }
                        return ValidationResult.Valid;
                    }
                    // A network fault in strict mode is recorded with severity 1, any other
                    // failure with 3.
                    ex.GetChildren().Add(StringTable.Get(-908928844),
                    this,
                    outcome.Error(),
                    (ErrorSeverity)(strict && outcome.IsNetworkFault() ? 1 : 3),
                    new object[] { });
                }
                if(reportErrors)
                {
                    validator.ReportError(ex);
                }
                // Only the last address's outcome is tested: if it was a network fault and the
                // feature is strict, the activation still counts as valid even though the feature
                // is not marked used.
                if(outcome.IsNetworkFault() && strict)
                {
                    if(licenseKey != null)
                    {
                        ClipboardHelper.ValidateUrl(SupportUtilities.BuildResourceUri(licenseKey, validator).ToString(), true);
                    }
                    if(task != GetLicense())
                    {
                        return validator.ApplyLicense(task.GetLicenseFile(), task.GetInstanceId());
                    }
                    return ValidationResult.Valid;
                }
            }
            else
            {
                if(param[StringTable.Get(-908947508)] == StringTable.Get(-908947495) && SupportUtilities.CanReachUri(null))
                {
                    var evaluation2 =
                    task.GetComponents().FindFirst(typeof(ActivationLicense),
                    true) as ActivationLicense;
                    if(evaluation2 != null && evaluation2.GetRevision().Count > 0)
                    {
                        evaluation2.ValidateWithCallback(validator, true, null);
                    }
                }
                if(task != GetLicense())
                {
                    var checker2 = FindChecker(validator, task, param[StringTable.Get(-908928925)]);
                    if(checker2 != null && !checker2.TrySetKey(validator, param[StringTable.Get(-908928925)]))
                    {
                        return ValidationResult.Canceled;
                    }
                }
                if(!otherActivated)
                {
                    used = true;
                }
                NotifyChanged(StringTable.Get(-908928329));
                if(licenseKey != null)
                {
                    ClipboardHelper.ValidateUrl(SupportUtilities.BuildResourceUri(licenseKey, LicenseValidator.ForLicense(task, validator)).ToString(), true);
                }
                if(task != GetLicense())
                {
                    return validator.ApplyLicense(task.GetLicenseFile(), task.GetInstanceId());
                }
                return ValidationResult.Valid;
            }
            // Reached when every address failed without a strict network fault.
            return ValidationResult.Invalid;
        }
        catch(ThreadAbortException)
        {
            // A thread abort, as when a background validation is stopped, clears the lock flag and
            // reports Canceled.
            locked = false;
            return ValidationResult.Canceled;
        }
    }
    /// <summary>
    /// Runs ValidateCore through a ValidationWorker, passing the same one-element argument array as
    /// Validate, and hands completion to the supplied handler.
    /// </summary>
    public ValidationWorker BeginValidate(LicenseValidator validator, bool reportErrors, PropertyBag properties, EventHandler completed)
    {
        return new
        ValidationWorker(new
        LicenseValidator3(ValidateCore),
        validator,
        reportErrors,
        new object[] { properties },
        completed);
    }
    /// <summary>
    /// Scans the other activated licenses in this file for one that allows the validator's target
    /// type and loads validation data for the key, and returns the first such license. If some
    /// allowed the type but none loaded the key, it reports an error and returns null. If none
    /// allowed it, it returns this feature's own license.
    /// </summary>
    public ProductLicense FindProvider(LicenseValidator validator, string key)
    {
        ArgumentGuard.NotNull(validator, StringTable.Get(-908922802));
        ArgumentGuard.NotNull(key, StringTable.Get(-908923691));
        bool found = false;
        foreach(ProductLicense item in GetLicense().GetLicenseFile().GetLicenses())
        {
            if(!item.GetIsActivated())
            {
                continue;
            }
            if(item == GetLicense())
            {
                continue;
            }
            if(item.IsAssemblyAllowed(validator.GetTargetType().FullName))
            {
                found = true;
                if(item.LoadValidationData(validator, key))
                {
                    return item;
                }
            }
        }
        if(found)
        {
            validator.ReportError(StringTable.Get(-908928873),
            this,
            new object[] { ProductLicense.FormatKey(key) });
            return null;
        }
        return GetLicense();
    }
    /// <summary>
    /// Returns the first ProductLicense2 component whose storage lets the validator read the code,
    /// or null. A null code returns null without searching. An error is reported only when the
    /// license is activated and had candidates but none matched.
    /// </summary>
    public ProductLicense2 FindChecker(LicenseValidator validator, ProductLicense license, string code)
    {
        ArgumentGuard.NotNull(validator, StringTable.Get(-908922802));
        ArgumentGuard.NotNull(license, StringTable.Get(-908920124));
        if(code == null)
        {
            return null;
        }
        var checkers =
        license.GetComponents().FindAll(typeof(ProductLicense2), true);
        foreach(ProductLicense2 item in checkers)
        {
            if(validator.TryReadCode(code, item.GetStorage(), out var version, out var _))
            {
                return item;
            }
        }
        if(license.GetIsActivated() && checkers.Length != 0)
        {
            validator.ReportError(StringTable.Get(-908928873),
            license,
            new object[] { ProductLicense.FormatKey(code) });
        }
        return null;
    }
    /// <summary>
    /// Builds pages that do not exist yet: one name gives a license key page for the license found
    /// in the validator's context items, another a link dialog for the access key's resource URI, a
    /// third (or a null name) the entry editor. Any other name, or one already present, goes to the
    /// base class.
    /// </summary>
    protected override ViewControl CreateElement(string name, LicenseValidator validator)
    {
        if(GetPages()[name] == null)
        {
            var text = name;
            if(text != null)
            {
                if(text == StringTable.Get(-908928773))
                {
                    return
                    new
                    LicenseKeyPage(validator.GetContextItems()[
                    StringTable.Get(-908928811)] as ProductLicense,
                    this);
                }
                if(text == StringTable.Get(-908928791))
                {
                    return new LinkDialog(SupportUtilities.BuildResourceUri(GetAccessKey(), validator).ToString(), null);
                }
                if(text != StringTable.Get(-908947912))
                {
                    return base.CreateElement(name, validator);
                }
            }
            return new EntryEditorForm(this);
        }
        return base.CreateElement(name, validator);
    }
}
