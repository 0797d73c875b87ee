/// <summary>
/// A licensing feature that holds a set of named bit flags. The flag value is kept in the base
/// class's usage count through ILicenseInfo, and the store maps flag names to bit positions for
/// parsing and formatting. The item list and summary string are cached and dropped by the change
/// handlers that the constructor subscribes. XML reading and writing handle revision entries plus
/// the store's own element. Validation and status go through the virtual IsAllowed, which allows
/// everything here and can be overridden to restrict it.
/// </summary>
[System.Serializable]
internal class FlagSetting : FeatureBase
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string summary;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Collections.Generic.List<string> items;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private BitFlagStringList store;

    public FlagSetting()
    {
        // CreateStore is virtual and called from the constructor, so an override runs before a
        // derived constructor's body and must not depend on that class's fields.
        this.store = this.CreateStore();
        this.store.AddChangedHandler(new ResultEventHandler(this.OnItemsChanged));
        ((IChangeNotifier)this).Subscribe(new ItemChangedHandler(this.OnPropertyChanged));
    }

    private void OnPropertyChanged(object sender, ChangedEventArgs e)
    {
        // Any property change, including a change of flags, drops the cached summary so the next
        // Summary() rebuilds it.
        this.summary = null;
    }

    private void OnItemsChanged(object sender, CollectionChangedArgs e)
    {
        // Forwards store changes to the parent's notification and drops the cached item list.
        this.OnChildChanged(this, StringTable.Get(-908925443), e);
        this.items = null;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string Caption()
    {
        return ResourceFormatter.Format(StringTable.Get(-908925455));
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string Kind()
    {
        return StringTable.Get(-908925487);
    }

    public BitFlagStringList GetStore()
    {
        return this.store;
    }

    public FlagValue GetFlags()
    {
        // The flags live in the base usage count, so getting and setting flags is an integer cast
        // both ways.
        return (FlagValue)((ILicenseInfo)this).GetUsageCount();
    }

    public void SetFlags(FlagValue flags)
    {
        ((ILicenseInfo)this).SetUsageCount((int)flags);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override System.Collections.Generic.IList<string> Items()
    {
        if (this.items == null)
        {
            this.items = new System.Collections.Generic.List<string>();
            // Built lazily from the store's names, each with the same suffix appended; the list is
            // rebuilt only after OnItemsChanged clears it.
            foreach (string item in (System.Collections.IEnumerable)this.store)
            {
                this.items.Add(item + StringTable.Get(-908925497));
            }
        }
        return this.items;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string Summary()
    {
        if (this.summary == null)
        {
            // Caches the formatted names of the currently set flags until OnPropertyChanged clears
            // it.
            this.summary = this.store.Format(this.GetFlags(), StringTable.Get(-908925898), StringTable.Get(-908925497));
        }
        return this.summary;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string Name()
    {
        int lastIndex = this.store.GetLastIndex();
        // A store whose last index is -1 has no names, so there is no combined name.
        if (lastIndex == -1)
        {
            return null;
        }
        FlagValue all = 0;
        int bit = 1;
        // Builds a mask with bits 0 to lastIndex set. Example: lastIndex 2 gives 1|2|4 = 7.
        // Indices past 31 add nothing, because bit has shifted out to zero by then.
        for (int i = 0; i <= lastIndex; i++)
        {
            all = (FlagValue)((int)all | bit);
            bit <<= 1;
        }
        return this.store.Format(all, StringTable.Get(-908939506), null);
    }

    protected virtual BitFlagStringList CreateStore()
    {
        return new BitFlagStringList();
    }

    protected internal override void Reset()
    {
        base.Reset();
        this.store.Reset();
    }

    protected override bool ReadXml(System.Xml.XmlReader reader)
    {
        if (!base.ReadXml(reader))
        {
            return false;
        }
        // The store is emptied before any content is read, so an empty element leaves it empty and
        // counts as success.
        this.store.Clear();
        if (reader.IsEmptyElement)
        {
            reader.Read();
            return true;
        }
        // Revision notifications are suppressed while entries are added and turned back on after
        // the loop.
        this.GetRevision().EnableNotifications(false);
        reader.Read();
        // Each child start element is dispatched by name and unknown ones are skipped; the first
        // node that is not a start element, the parent's end tag, is consumed and ends the loop.
        while (!reader.EOF)
        {
            if (reader.IsStartElement())
            {
                string name = reader.Name;
                if (name == StringTable.Get(-908950667))
                {
                    string value = reader.GetAttribute(StringTable.Get(-908950678));
                    if (value == null)
                    {
                        // An entry without the required attribute fails the whole read.
                        return false;
                    }
                    this.GetRevision().Add(value);
                    reader.Read();
                }
                else if (name == StringTable.Get(-908925905))
                {
                    this.store.ReadXml(reader, StringTable.Get(-908925905), StringTable.Get(-908925487), StringTable.Get(-908944913), false);
                }
                else if (name == StringTable.Get(-908950644))
                {
                    if (!this.ReadCommonElement(reader))
                    {
                        return false;
                    }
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
        this.GetRevision().EnableNotifications(true);
        return true;
    }

    protected override bool WriteXml(System.Xml.XmlWriter writer, IXmlContext context)
    {
        if (context == IXmlContext.Signing)
        {
            // In the signing context the required version is raised before the base class writes
            // anything.
            this.RequireVersion(ProductLicense.Version4);
        }
        if (!base.WriteXml(writer, context))
        {
            return false;
        }
        // Revision entries are written before the store element. The reader dispatches by element
        // name, so it does not depend on this order.
        foreach (string value in (System.Collections.IEnumerable)this.GetRevision())
        {
            writer.WriteStartElement(StringTable.Get(-908950667));
            writer.WriteAttributeString(StringTable.Get(-908950678), value);
            writer.WriteEndElement();
        }
        this.store.WriteXml(writer, StringTable.Get(-908925905), StringTable.Get(-908925487), StringTable.Get(-908944913), 0, -1);
        return true;
    }

    public override ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseValidator validator)
    {
        this.AttachValidator(validator);
        // Unlike ValidateStrict, this attaches the validator before the allowance check.
        if (!this.IsAllowed(validator, true))
        {
            return ZaltaVex.Licensing.v5.ValidationResult.Invalid;
        }
        return base.Validate(validator);
    }

    public override ZaltaVex.Licensing.v5.ValidationResult ValidateStrict(LicenseValidator validator)
    {
        if (!this.IsAllowed(validator, true))
        {
            return ZaltaVex.Licensing.v5.ValidationResult.Invalid;
        }
        return base.ValidateStrict(validator);
    }

    protected virtual bool IsAllowed(LicenseValidator validator, bool strict)
    {
        // The default allows everything; a derived feature overrides this to impose a restriction.
        return true;
    }

    protected override bool IsValidCode(int code)
    {
        // No numeric code is ever accepted by this feature.
        return false;
    }

    public override ValidationStatus GetStatus(LicenseValidator validator)
    {
        // Uses the non-strict check: allowed gives Valid; otherwise a trial gives Trial and
        // anything else gives Invalid.
        if (this.IsAllowed(validator, false))
        {
            return ValidationStatus.Valid;
        }
        if (!this.IsTrial())
        {
            return ValidationStatus.Invalid;
        }
        return ValidationStatus.Trial;
    }

    public override string GetMessage(LicenseValidator validator)
    {
        return null;
    }

    public override void GetRange(LicenseValidator validator, out int minimum, out int maximum, out int current)
    {
        minimum = 0;
        maximum = 134217727;
        // current reports the minimum when allowed and the maximum otherwise.
        current = (this.IsAllowed(validator, false) ? minimum : maximum);
    }

    public bool HasFlags(FlagValue flags, bool all)
    {
        if (flags == 0)
        {
            // An empty mask always answers false, even when all bits are requested.
            return false;
        }
        if (all)
        {
            // With all set, every requested bit must be on; otherwise one is enough. Example:
            // asking for 5 (0b101) with current flags 4 gives false for all and true for any.
            return (flags & this.GetFlags()) == flags;
        }
        return (flags & this.GetFlags()) != 0;
    }

    public bool HasFlags(string flags, bool all)
    {
        // Names are turned into a mask by the store, then tested like a numeric mask.
        return this.HasFlags(this.store.Parse(flags), all);
    }

    public void SetFlag(FlagValue flags, bool enabled)
    {
        if (enabled)
        {
            this.SetFlags(this.GetFlags() | flags);
            return;
        }
        // Clears the given bits by ANDing with their complement. Example: current 7 and flags 2
        // give 5.
        this.SetFlags((FlagValue)((int)this.GetFlags() & ~(int)flags));
    }

    public void SetFlag(FlagValue flags)
    {
        this.SetFlag(flags, true);
    }

    public void SetFlag(string flags, bool enabled)
    {
        this.SetFlag(this.store.Parse(flags), enabled);
    }

    public void SetFlag(string flags)
    {
        this.SetFlag(flags, true);
    }

    public string ToDisplayString()
    {
        return this.ToDisplayString(null);
    }

    public string ToDisplayString(string separator)
    {
        if (separator == null)
        {
            // A null separator falls back to the same string-table separator that Name() uses.
            separator = StringTable.Get(-908939506);
        }
        return this.GetStore().Format(this.GetFlags(), separator);
    }
}
