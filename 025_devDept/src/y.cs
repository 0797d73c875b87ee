/*
 * Defines two license features that load and save their settings as XML attributes and child
 * elements and then defer to their base type's validation, plus a collection that lets each entry
 * belong to at most one container. UsageLimit keeps a count in the base's BuildNumber slot and
 * binds a ProgressTracker that is cached in the owner's table under the feature's identifier, so
 * instances with the same identifier share one tracker. That tracker's position decides whether
 * checks are skipped, what the product key reports and which index counts as out of range.
 * FeatureSet stores a bit mask in the same BuildNumber slot and maps bits to names through a
 * FlagNameTable, caching derived strings until the table or the status changes. Both features
 * switch entry validation off while child elements load and back on once the element is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;

[Serializable()]
internal sealed class UsageLimit : LicenseFeatureBase
{
    /// <summary>
    /// Not serialized, so after deserialization this is null until GetUsageTracker rebinds it from
    /// the owner's cache or creates a new tracker.
    /// </summary>
    [NonSerialized()]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ProgressTracker m_manager;
    /// <summary>
    /// When true, ValidateInOrder advances the tracker only if no instance is registered yet in the
    /// owner's cache under the qualified id. It is written to XML only when true.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool m_uniqueAcrossProcess;

    /// <summary>
    /// Exposed through Get/SetIsPerpetual, and, like the flag above, persisted as an attribute only
    /// when true.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool m_useLocalKeysOnly;

    /// <summary>
    /// Cumulative is the default, and it is the only mode in which GetCumulativeCount reads and
    /// SetCumulativeCount stores the cumulative value.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private CounterMode m_counterType = CounterMode.Cumulative;

    /// <summary>
    /// Defaults to true and is written to XML only when false. When false, CanSkipCheck skips once
    /// the count is zero, and ValidateInOrder never advances the tracker.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool m_shareLicensesWithinApp = true;

    public UsageLimit()
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetProductCode()
    {
        return Formatter.FormatMessage(StringLookup.GetString(1159728725), Array.Empty<object>());
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetDefaultName()
    {
        return StringLookup.GetString(1159789453);
    }

    public CounterMode GetCountMode()
    {
        return m_counterType;
    }

    /// <summary>
    /// Each setter in this class calls EnsureWritable first and raises a change notification only
    /// when the value really differs, so assigning the current value raises nothing.
    /// </summary>
    public void SetCountMode(CounterMode value)
    {
        EnsureWritable();
        if (m_counterType != value)
        {
            m_counterType = value;
            NotifyPropertyChanged(StringLookup.GetString(1159728761));
        }
    }

    public int GetCount()
    {
        // The count lives in the base's BuildNumber, reached through the CountHolder cast.
        // FeatureSet reuses the same slot for its flag bits.
        return ((CountHolder)this).BuildNumber;
    }

    public void SetCount(int value)
    {
        EnsureWritable();
        // Negative counts are rejected: SetCount(-1) throws, and the message cites 0 as the lower
        // bound. Zero itself is accepted.
        if (value < 0) throw new ArgumentOutOfRangeException(StringLookup.GetString(1159728772), value, Formatter.FormatMessage(StringLookup.GetString(1159740006), new object[] { StringLookup.GetString(1159728772), 0 }));
        if (((CountHolder)this).BuildNumber != value)
        {
            ((CountHolder)this).BuildNumber = value;
            NotifyPropertyChanged(StringLookup.GetString(1159728772));
        }
    }

    public bool GetIsEnabled()
    {
        return m_shareLicensesWithinApp;
    }

    public void SetIsEnabled(bool value)
    {
        EnsureWritable();
        if (m_shareLicensesWithinApp != value)
        {
            m_shareLicensesWithinApp = value;
            NotifyPropertyChanged(StringLookup.GetString(1159728799));
        }
    }

    public bool GetIsTrial()
    {
        return m_uniqueAcrossProcess;
    }

    public void SetIsTrial(bool value)
    {
        EnsureWritable();
        if (m_uniqueAcrossProcess != value)
        {
            m_uniqueAcrossProcess = value;
            NotifyPropertyChanged(StringLookup.GetString(1159728807));
        }
    }

    public bool GetIsPerpetual()
    {
        return m_useLocalKeysOnly;
    }

    public void SetIsPerpetual(bool value)
    {
        EnsureWritable();
        if (m_useLocalKeysOnly != value)
        {
            m_useLocalKeysOnly = value;
            NotifyPropertyChanged(StringLookup.GetString(1159728843));
        }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetSubtitle()
    {
        return string.Format(StringLookup.GetString(1159740120), GetCount(), m_counterType);
    }

    /// <summary>
    /// Lazily binds the tracker on first use. Validate, ValidateInOrder, CanSkipCheck and
    /// GetValidationOutcome all rely on m_manager being non-null after this call.
    /// </summary>
    public ProgressTracker GetUsageTracker()
    {
        if (m_manager == null)
        {
            if (m_manager == null)
            {
                // The cache key is the identifier plus a fixed suffix. When a tracker already
                // exists under that key, it is rebound to this instance through SetOwner instead
                // of being replaced.
                m_manager = Owner.GetCacheTable()[GetIdentifier() + StringLookup.GetString(1159740143)] as ProgressTracker;

                if (m_manager == null)
                {
                    m_manager = new ProgressTracker(this);
                    Owner.GetCacheTable()[GetIdentifier() + StringLookup.GetString(1159740143)] = m_manager;

                    // A freshly created tracker gets an immediate outcome computation, but only
                    // when a session is active.
                    var ctx = LicenseSession.GetActiveSession();
                    if (ctx != null)
                        GetValidationOutcome(ctx);
                }
                else
                    m_manager.SetOwner(this);
            }
        }
        return m_manager;
    }

    protected override bool ReadSpecificContent(XmlReader reader)
    {
        if (!base.ReadSpecificContent(reader))
            return false;

        // The counter-mode attribute is mandatory: if it is missing, the whole read fails before
        // any flag is set.
        string s = reader.GetAttribute(StringLookup.GetString(1159728848));
        if (s == null) return false;
        m_counterType = (CounterMode)SecurityConfig.ParseInt(s);

        // Sharing stays on unless the attribute equals the exact off value, so an absent attribute
        // yields true. The next two flags are true only on an exact match, so an absent attribute
        // yields false. This mirrors how WriteSpecificContent omits default values.
        m_shareLicensesWithinApp = (reader.GetAttribute(StringLookup.GetString(1159728867)) != StringLookup.GetString(1159765748));
        m_uniqueAcrossProcess = (reader.GetAttribute(StringLookup.GetString(1159728395)) == StringLookup.GetString(1159758045));
        m_useLocalKeysOnly = (reader.GetAttribute(StringLookup.GetString(1159728431)) == StringLookup.GetString(1159758045));

        // A self-closing element has no children, so the reader is moved past it and the read
        // succeeds.
        if (reader.IsEmptyElement)
        {
            reader.Read();
            return true;
        }

        // Entry validation is suspended while names are added one at a time and restored after the
        // loop.
        GetMode().SetValidateEntries(false);
        reader.Read();

        // Name elements add their key attribute to GetMode, child elements go to ReadChild, and
        // any other start element is skipped with its subtree.
        while (!reader.EOF)
        {

            if (reader.IsStartElement())
            {
                string name = reader.Name;
                if (name == StringLookup.GetString(1159765000))
                {
                    string key = reader.GetAttribute(StringLookup.GetString(1159765021));
                    // A name element without its key attribute aborts the read with false.
                    if (key == null) return false;
                    GetMode().AddName(key);
                    reader.Read();
                    continue;
                }
                else if (name == StringLookup.GetString(1159765095))
                {
                    if (ReadChild(reader))
                        continue;
                    else
                        return false;
                }

                reader.Skip();
            }
            else
            {
                // The first node that is not a start element is taken as this element's closing
                // tag. It is consumed and the loop ends.
                reader.Read();
                break;
            }
        }

        GetMode().SetValidateEntries(true);

        return true;
    }

    protected override bool WriteSpecificContent(XmlWriter writer, SaveOptions mode)
    {
        if (!base.WriteSpecificContent(writer, mode))
            return false;

        // The mode is written as its integer value, the form that ReadSpecificContent parses back
        // with ParseInt.
        writer.WriteAttributeString(StringLookup.GetString(1159728848), ((int)m_counterType).ToString());

        if (!m_shareLicensesWithinApp)
            writer.WriteAttributeString(StringLookup.GetString(1159728867), StringLookup.GetString(1159765748));

        if (m_uniqueAcrossProcess)
            writer.WriteAttributeString(StringLookup.GetString(1159728395), StringLookup.GetString(1159758045));

        if (m_useLocalKeysOnly)
            writer.WriteAttributeString(StringLookup.GetString(1159728431), StringLookup.GetString(1159758045));

        // Every name from GetMode becomes an empty child element carrying the key attribute, which
        // is the shape the read loop recognises.
        foreach (string key in (IEnumerable)GetMode())
        {
            writer.WriteStartElement(StringLookup.GetString(1159765000));
            writer.WriteAttributeString(StringLookup.GetString(1159765021), key);
            writer.WriteEndElement();
        }

        return true;
    }

    public override ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseSession ctx)
    {
        ApplyTags(ctx);

        CallerGuard.ThrowIfNull(ctx, StringLookup.GetString(1159789983));

        // Ensures m_manager is bound before CanSkipCheck dereferences it.
        GetUsageTracker();

        if (!CanSkipCheck())
        {
            var r = ValidateOnce(ctx);
            // A result of 0 is turned into a reported error, and 1 or 2 are returned as they are.
            // Any other value falls through to the base validation.
            switch ((int)r)
            {
                case 0:
                    return ctx.ReportError(StringLookup.GetString(1159728436), this, Array.Empty<object>());
                case 1:
                case 2:
                    return r;
            }

        }

        return base.Validate(ctx);
    }
    public override ZaltaVex.Licensing.v5.ValidationResult ValidateInOrder(LicenseSession ctx)
    {
        CallerGuard.ThrowIfNull(ctx, StringLookup.GetString(1159789983));

        GetUsageTracker();

        if (!CanSkipCheck())
        {
            var r = ValidateOnce(ctx);
            switch ((int)r)
            {
                case 0:
                    return ctx.ReportError(StringLookup.GetString(1159728436), this, Array.Empty<object>());
                case 1:
                case 2:
                    return r;
            }

        }

        // With sharing on, a step is consumed unless uniqueness is required and another instance
        // is already registered under the qualified-id key.
        if (m_shareLicensesWithinApp)
        {
            if ((!m_uniqueAcrossProcess || Owner.GetCacheTable()[GetQualifiedId() + StringLookup.GetString(1159728476)] == null))
            {
                // When the tracker cannot advance, validation is repeated. Only a result outside
                // 0–2 registers this instance in the cache, which then blocks later unique
                // instances.
                if (!m_manager.MoveNext())
                {
                    var r = ValidateOnce(ctx);
                    switch ((int)r)
                    {
                        case 0:
                            return ctx.ReportError(StringLookup.GetString(1159728436), this, Array.Empty<object>());
                        case 1:
                        case 2:
                            return r;
                    }

                    Owner.GetCacheTable()[GetQualifiedId() + StringLookup.GetString(1159728476)] = this;
                }
            }
        }

        return base.ValidateInOrder(ctx);
    }

    /// <summary>
    /// Returns true (skip) whenever the tracker has moved off position -1. At -1 the check is
    /// required when sharing is on. When sharing is off, it is skipped only for a zero count: count
    /// 0 skips, count 3 validates.
    /// </summary>
    private bool CanSkipCheck()
    {
        if (!m_manager.IsAtPosition(-1))
            return true;

        if (m_shareLicensesWithinApp)
            return false;

        return GetCount() == 0;
    }

    /// <summary>
    /// A tracker off position -1 yields Missing. At -1 the result is Denied unless the feature is
    /// both hidden and activated, and Success otherwise.
    /// </summary>
    public override ValidationStatus GetValidationOutcome(LicenseSession ctx)
    {
        GetUsageTracker();

        if (!m_manager.IsAtPosition(-1))
        {
            return ValidationStatus.Missing;
        }
        else if (!IsHidden || !IsActivated)
        {
            return ValidationStatus.Denied;
        }

        return ValidationStatus.Success;
    }

    protected override int ComputeDefault()
    {
        return GetUsageTracker().GetPosition();
    }

    /// <summary>
    /// An index counts as out of range exactly when the tracker sits at that position.
    /// </summary>
    protected override bool IsOutOfRange(int index)
    {
        if (GetUsageTracker().IsAtPosition(index))
            return true;
        return false;
    }

    /// <summary>
    /// Callers other than ProgressTracker or a subtype get MaxBuildNumber. Tracker callers get the
    /// stored cumulative value in Cumulative mode, or 0 when the mode differs or nothing is stored.
    /// </summary>
    internal int GetCumulativeCount()
    {
        if (!CallerGuard.IsCallerOfType(typeof(ProgressTracker)) && !CallerGuard.IsCallerSubtype())
            return ((CountHolder)this).MaxBuildNumber;

        if (m_counterType == CounterMode.Cumulative)
        {
            object cum = GetValue(StringLookup.GetString(1159728467));
            if (cum != null) return (int)cum;
        }

        return 0;
    }

    /// <summary>
    /// Non-tracker callers cannot store a value below MaxBuildNumber: with a maximum of 5, passing
    /// 3 stores 5. In any mode other than Cumulative nothing is stored.
    /// </summary>
    internal void SetCumulativeCount(int value)
    {
        if (CallerGuard.IsCallerOfType(typeof(ProgressTracker)) == false)
            value = Math.Max(value, ((CountHolder)this).MaxBuildNumber);

        if (m_counterType == CounterMode.Cumulative)
            SetValue(StringLookup.GetString(1159728467), value);
    }

    /// <summary>
    /// Reports the count minus the tracker position, floored at 0, and the count minus
    /// BaseBuildNumber. For example, with count 10, position 4 and base 2 it shows 6 and 8, and a
    /// position of 12 gives 0 for the first value.
    /// </summary>
    public override string GetProductKey(LicenseSession ctx)
    {
        ComputeDefault();

        int used = ((CountHolder)this).BaseBuildNumber;
        int all = ((CountHolder)this).BuildNumber;
        return Formatter.FormatMessage(StringLookup.GetString(1159728482), new object[] { Math.Max(0, all - GetUsageTracker().GetPosition()), all - used });
    }

    /// <summary>
    /// Acts only for ProtectedType callers or subtypes and does nothing otherwise. It resets the
    /// base, clears the stored cumulative value and rebinds the tracker to this instance.
    /// </summary>
    public override void ResetTo(LicenseSession ctx, int licenseDuration)
    {
        if (CallerGuard.IsCallerOfType(typeof(ProtectedType)) || CallerGuard.IsCallerSubtype())
        {
            base.ResetTo(ctx, licenseDuration);
            SetValue(StringLookup.GetString(1159728467), null);
            GetUsageTracker().SetOwner(this);
        }
    }
}

[Serializable()]
internal sealed class UsageLimitCollection : ContainerBase
{

    public UsageLimitCollection()
    {
    }

    [System.Runtime.CompilerServices.IndexerName("Item")]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public LicenseEntry2 this[int index] { get { return AsList()[index] as LicenseEntry2; } set { AsList()[index] = value; } }

    /// <summary>
    /// Keeps the back-reference on each entry in step with membership before the base handles the
    /// change.
    /// </summary>
    protected override void OnChanging(CollectionChangeArgs e)
    {
        LicenseEntry2 l = e.GetElement() as LicenseEntry2;

        if (e.GetChangeAction() == CollectionChangeAction.Add)
        {
            // An entry that already has a container cannot be added again, even to the same
            // collection, so each entry belongs to at most one collection.
            if (l.dje_zDRSJ3UC9_ejd != null)
                throw new NotSupportedException();

            l.dje_zDRSJ3UC9_ejd = this;
        }
        else if (e.GetChangeAction() == CollectionChangeAction.Remove)
            l.dje_zDRSJ3UC9_ejd = null;

        base.OnChanging(e);
    }

    public void AddLicenseEntry(LicenseEntry2 item) { AsList().Add(item); }
    public void InsertLicenseEntry(int index, LicenseEntry2 item) { AsList().Insert(index, item); }
    public void RemoveLicenseEntry(LicenseEntry2 item) { AsList().Remove(item); }
    public void CopyLicenseEntriesTo(LicenseEntry2[] array, int index) { AsList().CopyTo(array, index); }
    public int IndexOfLicenseEntry(LicenseEntry2 item) { return AsList().IndexOf(item); }
    public bool ContainsLicenseEntry(LicenseEntry2 item) { return AsList().Contains(item); }
}

[Serializable()]
internal class FeatureSet : LicenseFeatureBase
{

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string m_enabledNames;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private List<String> m_featureList;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private FlagNameTable m_flagTable;

    public FeatureSet()
    {

        // CreateFlagTable is virtual, so a subclass override runs before that subclass's own
        // constructor body has executed.
        m_flagTable = CreateFlagTable();
        m_flagTable.AddChangedHandler(new ChangeEventHandler(OnFlagTableChanged));
        ((IEventSource)this).AddHandler(new StatusChangedHandler(OnStatusChanged));

    }

    void OnStatusChanged(object sender, ChangedEventArgs e)
    {
        // The cached enabled-name string is dropped on any status change. It is rebuilt lazily in
        // GetDescription.
        m_enabledNames = null;
    }

    void OnFlagTableChanged(object sender, CollectionChangeArgs e)
    {
        // Forwards the table change as an item change and drops the cached feature list, so
        // GetFeatures rebuilds it.
        NotifyItemChanged(this, StringLookup.GetString(1159784803), e);
        m_featureList = null;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetProductCode()
    {
        return Formatter.FormatMessage(StringLookup.GetString(1159784823), Array.Empty<object>());
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetDefaultName()
    {
        return StringLookup.GetString(1159784855);
    }

    public FlagNameTable GetFlagTable()
    {
        return m_flagTable;
    }

    public FlagBits GetFlagBits()
    {
        return (FlagBits)((CountHolder)this).BuildNumber;
    }

    public void SetFlagBits(FlagBits value)
    {
        ((CountHolder)this).BuildNumber = (int)value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override IList<String> GetFeatures()
    {
        if (m_featureList == null)
        {
            m_featureList = new List<string>();
            // Each table name gets a fixed suffix appended. The list is built once and reused
            // until the table changes.
            foreach (string feature in (IEnumerable)m_flagTable)
                m_featureList.Add(feature + StringLookup.GetString(1159784869));
        }

        return m_featureList;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetDescription()
    {
        // The text built from the current flag bits is cached until OnStatusChanged clears it.
        if (m_enabledNames == null)
            m_enabledNames = m_flagTable.ToString(GetFlagBits(), StringLookup.GetString(1159784884), StringLookup.GetString(1159784869));

        return m_enabledNames;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetSubtitle()
    {
        // Builds a mask with every bit from 0 up to the returned segment index: a result of 2
        // gives binary 111, which is 7. A result of -1 means there is nothing to show, so null is
        // returned.
        int high = m_flagTable.GetLastDifferentSegment();
        if (high == -1)
            return null;

        FlagBits mask = 0;
        int shift = 1;
        for (int b = 0; b <= high; b++)
        {
            mask = (FlagBits)(((int)mask) | shift);
            shift <<= 1;
        }

        return m_flagTable.ToString(mask, StringLookup.GetString(1159768716), (string)null);

    }

    protected virtual FlagNameTable CreateFlagTable()
    {
        return new FlagNameTable();
    }

    protected internal override void Clear2()
    {
        base.Clear2();

        m_flagTable.Clear2();
    }

    protected override bool ReadSpecificContent(XmlReader reader)
    {
        if (!base.ReadSpecificContent(reader))
            return false;

        // The table is reset before reading so that loaded names replace earlier ones instead of
        // merging with them.
        m_flagTable.Reset();

        if (reader.IsEmptyElement)
        {
            reader.Read();
            return true;
        }

        GetMode().SetValidateEntries(false);
        reader.Read();

        while (!reader.EOF)
        {

            if (reader.IsStartElement())
            {
                string name = reader.Name;
                if (name == StringLookup.GetString(1159765000))
                {
                    string key = reader.GetAttribute(StringLookup.GetString(1159765021));
                    if (key == null) return false;
                    GetMode().AddName(key);
                    reader.Read();
                    continue;
                }
                else if (name == StringLookup.GetString(1159784909))
                {
                    // ReadXml consumes the table element itself, so the loop continues without
                    // calling Read.
                    m_flagTable.ReadXml(reader, StringLookup.GetString(1159784909), StringLookup.GetString(1159784855), StringLookup.GetString(1159763770), false);
                    continue;
                }
                else if (name == StringLookup.GetString(1159765095))
                {
                    if (ReadChild(reader))
                        continue;
                    else
                        return false;
                }

                reader.Skip();
            }
            else
            {
                reader.Read();
                break;
            }
        }

        GetMode().SetValidateEntries(true);

        return true;
    }

    protected override bool WriteSpecificContent(XmlWriter writer, SaveOptions mode)
    {
        // Saving in Licence mode first requires a minimum version, before any attribute is
        // written.
        if (mode == SaveOptions.Licence)
            RequireVersion(ActivationLicense.apps);

        if (!base.WriteSpecificContent(writer, mode))
            return false;

        foreach (string key in (IEnumerable)GetMode())
        {
            writer.WriteStartElement(StringLookup.GetString(1159765000));
            writer.WriteAttributeString(StringLookup.GetString(1159765021), key);
            writer.WriteEndElement();
        }

        // The flag table is written after the name entries, under the same element and attribute
        // names that ReadSpecificContent passes to ReadXml.
        m_flagTable.WriteXml(writer, StringLookup.GetString(1159784909), StringLookup.GetString(1159784855), StringLookup.GetString(1159763770), 0, -1);
        return true;
    }

    public override ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseSession ctx)
    {
        ApplyTags(ctx);

        // A false result from CheckFlags short-circuits to Invalid without reaching the base. The
        // base CheckFlags here always returns true.
        if (!CheckFlags(ctx, true))
            return ZaltaVex.Licensing.v5.ValidationResult.Invalid;

        return base.Validate(ctx);

    }
    public override ZaltaVex.Licensing.v5.ValidationResult ValidateInOrder(LicenseSession ctx)
    {
        if (!CheckFlags(ctx, true))
            return ZaltaVex.Licensing.v5.ValidationResult.Invalid;

        return base.ValidateInOrder(ctx);
    }

    protected virtual bool CheckFlags(LicenseSession ctx, bool validate)
    {
        return true;
    }
    protected override bool IsOutOfRange(int index)
    {
        return false;
    }


    public override ValidationStatus GetValidationOutcome(LicenseSession ctx)
    {
        // A true result from CheckFlags maps to Missing. Otherwise the outcome is Denied unless
        // the feature is activated.
        if (CheckFlags(ctx, false))
            return ValidationStatus.Missing;

        if (!IsActivated)
            return ValidationStatus.Denied;

        return ValidationStatus.Success;

    }

    public override string GetProductKey(LicenseSession ctx)
    {
        return null;
    }
    /// <summary>
    /// Usage is always 0 against a fixed maximum. The match limit is that 0 when CheckFlags passes
    /// and the maximum otherwise.
    /// </summary>
    public override void GetValues(LicenseSession ctx, out int used, out int max, out int maxUnitsForMatch)
    {
        used = 0;
        max = 134217727;

        maxUnitsForMatch = CheckFlags(ctx, false) ? used : max;
    }

    /// <summary>
    /// An empty mask never matches. With requested bits 0101 and set bits 0100, requiring all gives
    /// false and requiring any gives true.
    /// </summary>
    public bool TestFlags(FlagBits featureBits, bool all)
    {
        if (featureBits == 0)
            return false;

        if (all)
            return ((featureBits & GetFlagBits()) == featureBits);
        else
            return ((featureBits & GetFlagBits()) != 0);

    }

    public bool TestFlags(string featureNames, bool all)
    {
        return TestFlags(m_flagTable.ParseFlags(featureNames), all);
    }

    /// <summary>
    /// Setting ORs the bits in, and clearing ANDs with their complement: current 0111 cleared by
    /// 0010 gives 0101.
    /// </summary>
    public void SetFlags(FlagBits featureBits, bool set)
    {
        if (set)
            SetFlagBits(GetFlagBits() | featureBits);
        else
            SetFlagBits((FlagBits)(((int)GetFlagBits()) & (~(int)featureBits)));
    }

    public void SetFlags(FlagBits featureBits)
    {
        SetFlags(featureBits, true);
    }

    public void SetFlags(string featureNames, bool set)
    {
        SetFlags(m_flagTable.ParseFlags(featureNames), set);
    }

    public void SetFlags(string featureNames)
    {
        SetFlags(featureNames, true);

    }

    public string GetFlagString()
    {
        return GetFlagString((string)null);
    }

    public string GetFlagString(string listDelimiter)
    {
        // A null delimiter falls back to the same default separator that GetSubtitle uses.
        if (listDelimiter == null) listDelimiter = StringLookup.GetString(1159768716);
        return GetFlagTable().ToString(GetFlagBits(), listDelimiter);
    }
}
