/*
 * Keeps one license entry's settings (flags, grace period, expiration, text fields, requirements,
 * sub-licenses and modes), raises change notifications, stores them as XML attributes and child
 * elements, and runs activation. Every setter calls EnsureWritable and notifies only on an actual
 * change, while the three collections forward their own changes through handlers wired in the
 * constructor. ReadSpecificContent resets all state and reads back what WriteSpecificContent
 * emits, where defaults are left out. ValidateCore activates directly, or, when another license in
 * the document is already activated, through a validator from FindValidator and a lease from
 * FindLicenseFor, trying each mode as a license request.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.Xml;
using ZaltaVex.Licensing.v5;

internal sealed class ProductLicense : AttributedElement, INamed, IIndexedValue
{
    /// <summary>
    /// When set, ApplyGrace and Activate refuse, ShouldHandle returns true, and Validate reports an
    /// error for an unactivated license.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool locked;
    /// <summary>
    /// Never negative; ApplyGrace turns a positive count into an expiration that many days after
    /// the session's issue time.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int graceDays;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly NamedItemList requirements;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string serialNumber;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string holder;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string name;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool enforced;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int index;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string notes;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly EntryCollection2 subLicenses;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string customData;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool activated;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool offline;
    /// <summary>
    /// Each mode is a string that ValidateCore sends as one request, in order; an empty set lets
    /// activation go ahead without any request.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ChangeNotifier modes = new ChangeNotifier();
    /// <summary>
    /// DateTime.MinValue means unset: it is then neither written out nor later than any issue time.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DateTime expiration = DateTime.MinValue;
    /// <summary>
    /// Starts true and is written out only when false.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool permitted = true;

    public ProductLicense()
    {
        requirements = new NamedItemList();
        // Collection changes surface as item changes of this element, each under its own looked-up
        // property name.
        requirements.AddChangedHandler(new ChangeEventHandler((sender, args) =>
        {
            NotifyItemChanged(sender, StringLookup.GetString(1159777440), args);
        }));
        subLicenses = new EntryCollection2();
        subLicenses.AddChangedHandler(new ChangeEventHandler(OnSubLicensesChanged));
        modes.AddChangedHandler(new ChangeEventHandler(OnModesChanged));
    }

    private void OnSubLicensesChanged(object sender, CollectionChangeArgs args)
    {
        NotifyItemChanged(sender, StringLookup.GetString(1159777435), args);
    }

    public bool GetLocked()
    {
        return locked;
    }

    public void SetLocked(bool value)
    {
        EnsureWritable();
        if (locked != value)
        {
            locked = value;
            NotifyPropertyChanged(StringLookup.GetString(1159777459));
        }
    }

    public int GetGraceDays()
    {
        return graceDays;
    }

    public void SetGraceDays(int value)
    {
        EnsureWritable();
        // The range check runs before the equality test, so a negative value throws even when the
        // stored value is unchanged.
        CallerGuard.ThrowIfLessThan(value, 0, StringLookup.GetString(1159777501));
        if (graceDays != value)
        {
            graceDays = value;
            NotifyPropertyChanged(StringLookup.GetString(1159777501));
        }
    }

    public NamedItemList GetRequirements()
    {
        return requirements;
    }

    public string GetSerialNumber()
    {
        return serialNumber;
    }

    public void SetSerialNumber(string value)
    {
        EnsureWritable();
        if (serialNumber != value)
        {
            // The text check runs only when the value differs, so setting the current value again
            // never fails it; the holder, name and notes setters follow the same order.
            ArgumentGuard.CheckText(value, true);
            serialNumber = value;
            NotifyPropertyChanged(StringLookup.GetString(1159777514));
        }
    }

    public string GetHolder()
    {
        return holder;
    }

    public void SetHolder(string value)
    {
        EnsureWritable();
        if (holder != value)
        {
            ArgumentGuard.CheckText(value, true);
            holder = value;
            NotifyPropertyChanged(StringLookup.GetString(1159777524));
        }
    }

    public string GetName2()
    {
        return name;
    }

    public void SetName(string value)
    {
        EnsureWritable();
        if (name != value)
        {
            ArgumentGuard.CheckText(value, true);
            name = value;
            NotifyPropertyChanged(StringLookup.GetString(1159786018));
        }
    }

    private void OnModesChanged(object sender, CollectionChangeArgs args)
    {
        NotifyItemChanged(sender, StringLookup.GetString(1159760854), args);
    }

    public ChangeNotifier GetMode()
    {
        return modes;
    }

    public bool GetEnforced()
    {
        return enforced;
    }

    public void SetEnforced(bool value)
    {
        EnsureWritable();
        if (enforced != value)
        {
            enforced = value;
            NotifyPropertyChanged(StringLookup.GetString(1159777055));
        }
    }

    public int GetIndex()
    {
        return index;
    }

    public void SetIndex(int value)
    {
        EnsureWritable();
        if (index != value)
        {
            index = value;
            NotifyPropertyChanged(StringLookup.GetString(1159760460));
        }
    }

    public string GetNotes()
    {
        return notes;
    }

    public void SetNotes(string value)
    {
        EnsureWritable();
        if (notes != value)
        {
            ArgumentGuard.CheckText(value, true);
            notes = value;
            NotifyPropertyChanged(StringLookup.GetString(1159760518));
        }
    }

    public EntryCollection2 GetSubLicenses()
    {
        return subLicenses;
    }

    public string GetCustomData()
    {
        return customData;
    }

    /// <summary>
    /// Unlike the serial number, holder, name and notes setters, this one applies no ArgumentGuard
    /// text check.
    /// </summary>
    public void SetCustomData(string value)
    {
        EnsureWritable();
        if (customData != value)
        {
            customData = value;
            NotifyPropertyChanged(StringLookup.GetString(1159777067));
        }
    }

    public bool GetActivated()
    {
        return activated;
    }

    public void SetActivated(bool value)
    {
        EnsureWritable();
        if (activated != value)
        {
            activated = value;
            NotifyPropertyChanged(StringLookup.GetString(1159777074));
        }
    }

    public DateTime GetExpiration()
    {
        return expiration;
    }

    public void SetExpiration(DateTime value)
    {
        EnsureWritable();
        if (expiration != value)
        {
            expiration = value;
            NotifyPropertyChanged(StringLookup.GetString(1159777117));
        }
    }

    public bool GetOffline()
    {
        return offline;
    }

    public void SetOffline(bool value)
    {
        EnsureWritable();
        if (offline != value)
        {
            offline = value;
            NotifyPropertyChanged(StringLookup.GetString(1159777128));
        }
    }

    public override string GetProductCode()
    {
        return Formatter.FormatMessage(StringLookup.GetString(1159777139), Array.Empty<object>());
    }

    public override string GetDefaultName()
    {
        return StringLookup.GetString(1159789382);
    }

    /// <summary>
    /// A permitted license answers true outright; only an unpermitted one defers to the base check.
    /// </summary>
    public override bool HasInvalidDescendant()
    {
        if (permitted)
            return true;
        return base.HasInvalidDescendant();
    }

    public bool GetPermitted()
    {
        return permitted;
    }

    public void SetPermitted(bool value)
    {
        EnsureWritable();
        if (permitted != value)
        {
            permitted = value;
            NotifyPropertyChanged(StringLookup.GetString(1159777192));
        }
    }

    protected internal override void Clear2()
    {
        base.Clear2();
        requirements.Clear2();
        subLicenses.Clear2();
    }

    /// <summary>
    /// An activated license goes straight to base validation; otherwise InvokeHandler may first
    /// trigger the session's environment check, whose return value is discarded.
    /// </summary>
    public override ValidationResult Validate(LicenseSession session)
    {
        if (activated)
            return base.Validate(session);
        if (InvokeHandler(session))
            session.IsEnvironmentUnsafe();
        // activated is always false at this point, so any locked license that was never activated
        // is reported as an error.
        if (locked && !activated)
            return session.ReportError(StringLookup.GetString(1159777211), this, Array.Empty<object>());
        return base.Validate(session);
    }

    /// <summary>
    /// Order matters: locked wins; then a flagged element, or one expiring after the issue time, is
    /// not handled; otherwise permitted decides. With expiration at MinValue the middle test
    /// depends only on IsFlagged.
    /// </summary>
    protected override bool ShouldHandle(LicenseSession session)
    {
        if (locked)
            return true;
        if (IsFlagged || expiration > session.GetIssueTime())
            return false;
        return permitted;
    }

    public override ValidationStatus GetValidationOutcome(LicenseSession session)
    {
        // An unactivated, permitted license stays Pending whatever the base outcome would be.
        if (!activated && permitted)
            return ValidationStatus.Pending;
        return base.GetValidationOutcome(session);
    }

    /// <summary>
    /// Attributes are written only when they differ from the defaults that ReadSpecificContent
    /// restores for absent attributes; activated and expiration are written only for
    /// SaveOptions.Full.
    /// </summary>
    protected override bool WriteSpecificContent(XmlWriter writer, SaveOptions options)
    {
        if (options == SaveOptions.Full && activated)
            writer.WriteAttributeString(StringLookup.GetString(1159777217), StringLookup.GetString(1159758045));
        if (locked)
            writer.WriteAttributeString(StringLookup.GetString(1159777260), StringLookup.GetString(1159758045));
        if (offline)
            writer.WriteAttributeString(StringLookup.GetString(1159777278), StringLookup.GetString(1159758045));
        if (enforced)
            writer.WriteAttributeString(StringLookup.GetString(1159776769), StringLookup.GetString(1159758045));
        if (index > 0)
            writer.WriteAttributeString(StringLookup.GetString(1159765414), index.ToString());
        if (!permitted)
            writer.WriteAttributeString(StringLookup.GetString(1159776813), StringLookup.GetString(1159765748));
        if (graceDays > 0)
            writer.WriteAttributeString(StringLookup.GetString(1159776824), graceDays.ToString());
        // Written in SecurityConfig's date format, which ReadSpecificContent reads back with
        // ParseUtcDateTime.
        if (options == SaveOptions.Full && expiration != DateTime.MinValue)
            writer.WriteAttributeString(StringLookup.GetString(1159776837), SecurityConfig.FormatDateTime(expiration));
        if (customData != null)
            writer.WriteAttributeString(StringLookup.GetString(1159776848), customData);
        if (name != null)
            writer.WriteAttributeString(StringLookup.GetString(1159785463), name);
        if (serialNumber != null)
            writer.WriteAttributeString(StringLookup.GetString(1159776895), serialNumber);
        if (holder != null)
            writer.WriteAttributeString(StringLookup.GetString(1159776905), holder);
        if (notes != null)
            writer.WriteAttributeString(StringLookup.GetString(1159765501), notes);
        // All of this element's attributes come before base content and child elements, as
        // XmlWriter accepts attributes only before element content; a false from the base stops
        // the write before any child is emitted.
        if (!base.WriteSpecificContent(writer, options))
            return false;
        if (subLicenses.Count > 0)
            subLicenses.WriteEntries(writer, null, StringLookup.GetString(1159776940), StringLookup.GetString(1159776931));
        // Each requirement becomes one element with its name, an optional label and the category
        // as an integer; a requirement without a name ends the write with false.
        foreach (NamedItem item in requirements)
        {
            writer.WriteStartElement(StringLookup.GetString(1159776951));
            if (item.GetName() == null)
                return false;
            writer.WriteAttributeString(StringLookup.GetString(1159776931), item.GetName());
            if (item.GetLabel() != null)
                writer.WriteAttributeString(StringLookup.GetString(1159788203), item.GetLabel());
            writer.WriteAttributeString(StringLookup.GetString(1159790056), ((int)item.GetCategory()).ToString());
            // The description is written only for the Custom category, so for other categories it
            // is not stored.
            if (item.GetDescription() != null && item.GetCategory() == ZaltaVex.Licensing.v5.CustomFieldType.Custom)
                writer.WriteAttributeString(StringLookup.GetString(1159776964), item.GetDescription());
            writer.WriteEndElement();
        }
        foreach (string mode in modes)
        {
            writer.WriteStartElement(StringLookup.GetString(1159765000));
            writer.WriteAttributeString(StringLookup.GetString(1159765021), mode);
            writer.WriteEndElement();
        }
        return true;
    }

    /// <summary>
    /// Collections are cleared and every attribute is read again, so nothing survives from an
    /// earlier load; absent attributes give index 0, graceDays 0, expiration MinValue and null text
    /// fields.
    /// </summary>
    protected override bool ReadSpecificContent(XmlReader reader)
    {
        modes.Clear();
        enforced = reader.GetAttribute(StringLookup.GetString(1159776769)) == StringLookup.GetString(1159758045);
        string value = reader.GetAttribute(StringLookup.GetString(1159765414));
        if (value != null)
            index = SecurityConfig.ParseInt(value);
        else
            index = 0;
        requirements.Clear();
        subLicenses.Clear();
        locked = reader.GetAttribute(StringLookup.GetString(1159777260)) == StringLookup.GetString(1159758045);
        // Inverted test: permitted stays true unless the attribute holds the one disallowing
        // value, so a missing attribute means permitted.
        permitted = reader.GetAttribute(StringLookup.GetString(1159776813)) != StringLookup.GetString(1159765748);
        activated = reader.GetAttribute(StringLookup.GetString(1159777217)) == StringLookup.GetString(1159758045);
        customData = reader.GetAttribute(StringLookup.GetString(1159776848));
        offline = reader.GetAttribute(StringLookup.GetString(1159777278)) == StringLookup.GetString(1159758045);
        value = reader.GetAttribute(StringLookup.GetString(1159776824));
        if (value != null)
            graceDays = SecurityConfig.ParseInt(value);
        else
            graceDays = 0;
        value = reader.GetAttribute(StringLookup.GetString(1159776837));
        if (value != null)
            expiration = SecurityConfig.ParseUtcDateTime(value);
        else
            expiration = DateTime.MinValue;
        name = reader.GetAttribute(StringLookup.GetString(1159785463));
        serialNumber = reader.GetAttribute(StringLookup.GetString(1159776895));
        holder = reader.GetAttribute(StringLookup.GetString(1159776905));
        notes = reader.GetAttribute(StringLookup.GetString(1159765501));
        if (!base.ReadSpecificContent(reader))
            return false;
        // A self-closing element has no children; reading past it leaves the reader on the
        // following node.
        if (reader.IsEmptyElement)
        {
            reader.Read();
            return true;
        }
        // Mode entry validation is off while modes come from the file and is switched back on once
        // the loop ends normally.
        modes.SetValidateEntries(false);
        reader.Read();
        // Each recognized child is consumed by its branch (Read after an attribute-only element,
        // ReadEntries or ReadChild for nested content, Skip for unknown names); the first node
        // that is not a start element is taken as this element's end, read past, and ends the
        // loop.
        while (!reader.EOF)
        {
            if (reader.IsStartElement())
            {
                string elementName = reader.Name;
                if (elementName == StringLookup.GetString(1159765000))
                {
                    value = reader.GetAttribute(StringLookup.GetString(1159765021));
                    // A mode, or a requirement without its name or category attribute, aborts the
                    // load with false.
                    if (value == null)
                        return false;
                    modes.AddName(value);
                    reader.Read();
                }
                else if (elementName == StringLookup.GetString(1159776951))
                {
                    string key = reader.GetAttribute(StringLookup.GetString(1159776931));
                    if (key == null)
                        return false;
                    string description = reader.GetAttribute(StringLookup.GetString(1159788203));
                    value = reader.GetAttribute(StringLookup.GetString(1159790056));
                    if (value == null)
                        return false;
                    string itemValue = reader.GetAttribute(StringLookup.GetString(1159776964));
                    // The category attribute is parsed as an integer and cast straight to the
                    // enum; label and description may be null.
                    requirements.Add6(new NamedItem(key, description, (ZaltaVex.Licensing.v5.CustomFieldType)SecurityConfig.ParseInt(value), itemValue));
                    reader.Read();
                }
                else if (elementName == StringLookup.GetString(1159776940))
                {
                    subLicenses.ReadEntries(reader, null, StringLookup.GetString(1159776940), StringLookup.GetString(1159776931), false);
                }
                else if (elementName == StringLookup.GetString(1159765095))
                {
                    if (!ReadChild(reader))
                        return false;
                }
                else
                {
                    reader.Skip();
                }
            }
            else
            {
                reader.Read();
                break;
            }
        }
        modes.SetValidateEntries(true);
        return true;
    }

    /// <summary>
    /// Example: graceDays 30 sets expiration to the issue time plus 30 days. The field is assigned
    /// directly, so EnsureWritable does not run; with graceDays 0 expiration is left as is and true
    /// is still returned.
    /// </summary>
    public bool ApplyGrace(LicenseSession session)
    {
        if (locked)
            return false;
        if (graceDays > 0)
        {
            expiration = session.GetIssueTime().AddDays(graceDays);
            NotifyPropertyChanged(StringLookup.GetString(1159777117));
        }
        return true;
    }

    /// <summary>
    /// Sets activated and notifies even if it was already true; only a lock makes it return false.
    /// </summary>
    public bool Activate(LicenseSession session)
    {
        if (locked)
            return false;
        activated = true;
        NotifyPropertyChanged(StringLookup.GetString(1159777074));
        return true;
    }

    /// <summary>
    /// Values go in a one-element array because ValidateCore has the ValidationCallback shape that
    /// BeginValidate hands to ValidationWorker; both paths read them back from args[0].
    /// </summary>
    public ValidationResult ValidateWithOptions(LicenseSession session, bool reportErrors, ObservableStringDictionary values)
    {
        return ValidateCore(session, reportErrors, new object[] { values });
    }

    private ValidationResult ValidateCore(LicenseSession session, bool reportErrors, object[] args)
    {
        try
        {
            bool delegated = false;
            ActivationLicense license = Owner;
            LicenseComponent2 requester = this;
            ObservableStringDictionary values = args[0] as ObservableStringDictionary;
            ValidationError errors = new ValidationError(StringLookup.GetString(1159776981), this, null, ErrorSeverity.Normal, Array.Empty<object>());
            // If any other license in the document is already activated, activation is delegated:
            // the key in values must be accepted by a validator license, and this element is no
            // longer passed as the requester.
            foreach (ActivationLicense other in Owner.GetDocument().GetAllLicenses())
            {
                if (!ReferenceEquals(other, Owner) && other.IsActivated())
                {
                    delegated = true;
                    break;
                }
            }
            if (delegated)
            {
                requester = null;
                string key = values[StringLookup.GetString(1159785955)];
                license = FindValidator(session, key);
                if (license == null || !license.TryActivateKey(session, key))
                    return ValidationResult.Canceled;
            }
            // Every entry of values is copied into the chosen license's properties before anything
            // is activated or requested.
            foreach (DictionaryEntry entry in values)
                license.GetProperties()[entry.Key as string] = entry.Value as string;

            // With no modes, or when the license carries the named flag, no request is sent: an
            // optional first LicenseItem activation, a lease key check for a license other than
            // Owner, then the same finish as a successful mode.
            if (modes.Count <= 0 || license.HasFlagByName(StringLookup.GetString(1159777022)))
            {
                if (values[StringLookup.GetString(1159758032)] == StringLookup.GetString(1159758045) && SecurityConfig.IsUrlReachable(null))
                {
                    LicenseItem item = license.GetLicenses().FindFirst(typeof(LicenseItem), true) as LicenseItem;
                    if (item != null && item.GetMode().Count > 0)
                        item.ActivateWithRecord(session, true, null);
                }
                if (!ReferenceEquals(license, Owner))
                {
                    LeaseNode lease = FindLicenseFor(session, license, values[StringLookup.GetString(1159776542)]);
                    if (lease != null && !lease.TryAcceptKey(session, values[StringLookup.GetString(1159776542)]))
                        return ValidationResult.Canceled;
                }
                // A delegated activation leaves this element's activated flag untouched, though
                // the change notification is still raised.
                if (!delegated)
                    activated = true;
                NotifyPropertyChanged(StringLookup.GetString(1159777074));
                if (serialNumber != null)
                    ArgumentGuard.CheckUrl(SecurityConfig.ResolveUri(serialNumber, LicenseSession.Create(license, session)).ToString(), true);
                // Valid when Owner itself was used; otherwise the outcome comes from applying the
                // validator license's document to the session.
                return ReferenceEquals(license, Owner) ? ValidationResult.Valid : session.ApplyDocument(license.GetDocument(), license.GetInstanceId());
            }

            FeatureResult result = null;
            // Modes are tried in order: the first success finishes as above, a retry request
            // returns Retry at once, and each failure adds a detail whose severity is Low only for
            // a communication failure on an enforced license.
            foreach (string mode in modes)
            {
                result = session.SendLicenseRequest(StringLookup.GetString(1159776544), mode, requester, license, null, false);
                if (result.ShouldRetry())
                    return ValidationResult.Retry;
                if (result.IsSuccess())
                {
                    if (values[StringLookup.GetString(1159758032)] == StringLookup.GetString(1159758045) && SecurityConfig.IsUrlReachable(null))
                    {
                        LicenseItem item = license.GetLicenses().FindFirst(typeof(LicenseItem), true) as LicenseItem;
                        if (item != null && item.GetMode().Count > 0)
                            item.ActivateWithRecord(session, true, null);
                    }
                    if (!ReferenceEquals(license, Owner))
                    {
                        LeaseNode lease = FindLicenseFor(session, license, values[StringLookup.GetString(1159776542)]);
                        if (lease != null && !lease.TryAcceptKey(session, values[StringLookup.GetString(1159776542)]))
                            return ValidationResult.Canceled;
                    }
                    if (!delegated)
                        activated = true;
                    NotifyPropertyChanged(StringLookup.GetString(1159777074));
                    if (serialNumber != null)
                        ArgumentGuard.CheckUrl(SecurityConfig.ResolveUri(serialNumber, LicenseSession.Create(license, session)).ToString(), true);
                    return ReferenceEquals(license, Owner) ? ValidationResult.Valid : session.ApplyDocument(license.GetDocument(), license.GetInstanceId());
                }
                errors.GetDetails().Add(StringLookup.GetString(1159776567), this, result.GetException(), enforced && result.IsCommunicationFailure() ? ErrorSeverity.Low : ErrorSeverity.High, Array.Empty<object>());
            }
            // modes is non-empty on this path, so result holds the last attempt's outcome and is
            // not null.
            if (reportErrors)
                session.ReportError(errors);
            // An enforced license whose last attempt failed to communicate is accepted anyway
            // without setting activated; the serial number is resolved against the session itself
            // rather than one created for the license.
            if (result.IsCommunicationFailure() && enforced)
            {
                if (serialNumber != null)
                    ArgumentGuard.CheckUrl(SecurityConfig.ResolveUri(serialNumber, session).ToString(), true);
                return ReferenceEquals(license, Owner) ? ValidationResult.Valid : session.ApplyDocument(license.GetDocument(), license.GetInstanceId());
            }
            return ValidationResult.Invalid;
        }
        catch (ThreadAbortException)
        {
            // A thread abort during validation clears locked and yields Canceled.
            locked = false;
            return ValidationResult.Canceled;
        }
    }

    public ValidationWorker BeginValidate(LicenseSession session, bool reportErrors, ObservableStringDictionary values, EventHandler completed)
    {
        // Same ValidateCore as ValidateWithOptions, run by a ValidationWorker that is also given
        // the completed handler.
        return new ValidationWorker(new ValidationCallback(ValidateCore), session, reportErrors, new object[] { values }, completed);
    }

    /// <summary>
    /// Candidates are activated licenses other than Owner that trust the session's target type; the
    /// first that reads the key's data is returned.
    /// </summary>
    public ActivationLicense FindValidator(LicenseSession session, string key)
    {
        CallerGuard.ThrowIfNull(session, StringLookup.GetString(1159789983));
        // The key may be null only when the current component has a license check.
        if (!session.GetCurrentComponent().HasLicenseCheck())
            CallerGuard.ThrowIfNull(key, StringLookup.GetString(1159785955));
        bool exists = false;
        foreach (ActivationLicense candidate in Owner.GetDocument().GetAllLicenses())
        {
            if (candidate.IsActivated() && !ReferenceEquals(candidate, Owner) && candidate.IsAssemblyTrusted(session.GetTargetType().FullName))
            {
                exists = true;
                if (candidate.TryReadKeyData(session, key))
                    return candidate;
            }
        }
        // Candidates existed but none accepted the key: the failure is reported with the key
        // masked and null comes back. With no candidates at all, Owner itself is the validator.
        if (exists)
        {
            session.ReportError(StringLookup.GetString(1159776594), this, new object[] { ActivationLicense.MaskKey(key) });
            return null;
        }
        return Owner;
    }

    public LeaseNode FindLicenseFor(LicenseSession session, ActivationLicense license, string code)
    {
        CallerGuard.ThrowIfNull(session, StringLookup.GetString(1159789983));
        CallerGuard.ThrowIfNull(license, StringLookup.GetString(1159784447));
        // A null code means no lease applies; otherwise every LeaseNode under the license,
        // searched recursively, tries to parse the code against its activation, and the first
        // match wins.
        if (code == null)
            return null;
        LicenseComponent2[] candidates = license.GetLicenses().GetAllOfType(typeof(LeaseNode), true);
        foreach (LeaseNode node in candidates)
        {
            int value;
            byte[] data;
            if (session.TryParseCode(code, node.GetActivation(), out value, out data))
                return node;
        }
        // An unmatched code is reported, masked, only when the license is activated and has at
        // least one lease node; null comes back either way, which ValidateCore treats as no lease
        // check.
        if (license.IsActivated() && candidates.Length != 0)
            session.ReportError(StringLookup.GetString(1159776594), license, new object[] { ActivationLicense.MaskKey(code) });
        return null;
    }

    public sealed class NullState
    {
        public NullState()
        {
        }
    }
}
