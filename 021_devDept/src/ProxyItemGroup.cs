/*
 * A license item that groups other items by id under one slot number and a required flag. Members
 * are stored as names in a string collection whose changes are forwarded as collection-change
 * notifications. Serialization writes slot, required and the member list as XML and reads them
 * back. Validation checks each member's slot either before or after the base checks, depending on
 * required. RemapMembers points the member names at copied items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

internal sealed class ProxyItemGroup : LicenseItem
{
    private readonly StringItemCollection members;
    private bool required;
    private int slot = -1;

    public ProxyItemGroup()
    {
        members = new StringItemCollection();
        members.AddChangeHandler(new ChangeHandler(OnListItemsChanged));
    }

    public override string GetDisplayName()
    {
        return Translator.Translate(StringResolver.Lookup(966163190), new object[0]);
    }

    public StringItemCollection GetMemberNames()
    {
        return members;
    }

    public override string GetKind()
    {
        return StringResolver.Lookup(966152497);
    }

    /// <summary>
    /// When exactly one member exists and resolves to an item, the description names that item's
    /// kind; any other count, or an unknown single id, gives the count form.
    /// </summary>
    public override string GetDescription()
    {
        if (members.Count == 1)
        {
            LicenseItem item =
                (GetRoot().GetItems())[members[0]];
            if (item != null)
            {
                return string.Format(StringResolver.Lookup(966163156), item.GetKind());
            }
        }

        return string.Format(StringResolver.Lookup(966163108), members.Count);
    }

    public int GetSlot()
    {
        return slot;
    }

    /// <summary>
    /// EnsureEditable runs first, so even an unchanged value on a read-only item reaches it. A
    /// change notification is raised only when the value actually differs.
    /// </summary>
    public void SetSlot(int value)
    {
        EnsureEditable();
        if (slot == value)
        {
            return;
        }

        slot = value;
        OnPropertyChanged(StringResolver.Lookup(966153324));
    }

    public bool GetRequired()
    {
        return required;
    }

    /// <summary>
    /// Same pattern as SetSlot: edit check first, then a notification only on a real change.
    /// </summary>
    public void SetRequired(bool value)
    {
        EnsureEditable();
        if (required == value)
        {
            return;
        }

        required = value;
        OnPropertyChanged(StringResolver.Lookup(966163125));
    }

    private void OnListItemsChanged(object sender, CollectionChangeEventArgs e)
    {
        OnCollectionChanged(sender, StringResolver.Lookup(966163100), e);
    }

    /// <summary>
    /// For Release output every member name must resolve to an item in the root, or a
    /// LocalizedException naming the missing member is thrown before anything is written.
    /// </summary>
    protected override bool WriteXml(System.Xml.XmlWriter writer, SerializationContext context)
    {
        if (context == SerializationContext.Release)
        {
            RequireVersion(DocumentItem.Latest);

            foreach (string memberName in members)
            {
                if ((GetRoot().GetItems())[memberName] == null)
                {
                    throw new LocalizedException(StringResolver.Lookup(966163051), new object[] { memberName });
                }
            }
        }

        // Slot is written only when non-negative and required only when true; ReadXml turns the
        // missing attributes back into -1 and false.
        if (slot >= 0)
        {
            writer.WriteAttributeString(StringResolver.Lookup(966153336), slot.ToString());
        }

        if (required)
        {
            writer.WriteAttributeString(StringResolver.Lookup(966163008), StringResolver.Lookup(966142221));
        }

        members.WriteItems(writer, StringResolver.Lookup(966163100), StringResolver.Lookup(966156192),
                                          StringResolver.Lookup(966153336));

        return true;
    }

    /// <summary>
    /// Members are cleared first so reading replaces the list. A missing slot attribute gives -1,
    /// and required is true only when its attribute equals the same text WriteXml writes.
    /// </summary>
    protected override bool ReadXml(System.Xml.XmlReader reader)
    {
        members.Clear();
        string s = reader.GetAttribute(StringResolver.Lookup(966153336));
        slot = s == null ? -1 : CompatibilityHelper.ParseDigits(s);
        required = reader.GetAttribute(StringResolver.Lookup(966163008)) == StringResolver.Lookup(966142221);

        // An empty element has no children, so the reader moves past it and the defaults above
        // stand.
        if (reader.IsEmptyElement)
        {
            reader.Read();
            return true;
        }

        reader.Read();
        while (!reader.EOF)
        {
            if (reader.IsStartElement())
            {
                string elementName = reader.Name;
                if (elementName == StringResolver.Lookup(966163100))
                {
                    members.ReadItems(reader, StringResolver.Lookup(966163100), StringResolver.Lookup(966156192),
                        StringResolver.Lookup(966153336), false);
                }
                else if (elementName == StringResolver.Lookup(966141272))
                {
                    // A failed base element read aborts the whole read with false.
                    if (!ReadBaseElement(reader))
                    {
                        return false;
                    }
                }
            }
            else
            {
                // The first non-start node ends the element; it is consumed and the loop stops.
                reader.Read();
                break;
            }
        }

        return true;
    }

    protected internal override void Refresh()
    {
        base.Refresh();
        members.Refresh();
    }

    /// <summary>
    /// A required group checks its members before the base validation runs.
    /// </summary>
    public override ZaltaVex.Licensing.v5.ValidationResult ValidateFirst(LicenseValidator2 validator)
    {
        if (required)
        {
            ValidateMembers(validator);
        }

        return base.ValidateFirst(validator);
    }

    /// <summary>
    /// A group that is not required checks its members only after the base validation returns
    /// Valid; otherwise the base result is returned unchanged.
    /// </summary>
    public override ZaltaVex.Licensing.v5.ValidationResult ValidateAfter(LicenseValidator2 validator)
    {
        ZaltaVex.Licensing.v5.ValidationResult result = base.ValidateAfter(validator);
        if (result != ZaltaVex.Licensing.v5.ValidationResult.Valid)
        {
            return result;
        }

        if (!required)
        {
            ValidateMembers(validator);
        }

        return ZaltaVex.Licensing.v5.ValidationResult.Valid;
    }

    /// <summary>
    /// Every member id that does not resolve to a SlotAwareItem is reported as an error; each one
    /// found has its slot checked against this group's slot.
    /// </summary>
    private void ValidateMembers(LicenseValidator2 validator)
    {
        foreach (string id in members)
        {
            SlotAwareItem item = ((GetRoot().GetItems())[id] as SlotAwareItem);
            if (item == null)
            {
                validator.ReportError(StringResolver.Lookup(966163031), this, new object[] { id });
            }
            else
            {
                item.ValidateSlot(validator, slot);
            }
        }
    }

    /// <summary>
    /// The dictionary maps each new item to its original, so the original group's member names are
    /// matched against the values, and the keys' ids become the new members. Original member "A",
    /// mapped from copy "A2", becomes "A2". A name with no match is dropped, and several matches
    /// add several ids.
    /// </summary>
    protected override void RemapMembers(IDictionary<LicenseItem, LicenseItem> dictionary)
    {
        LicenseItem original = dictionary[this];
        members.Clear();
        foreach (string memberName in ((ProxyItemGroup) original).members)
        {
            foreach (KeyValuePair<LicenseItem, LicenseItem> kvp in dictionary)
            {
                if (kvp.Value.GetId() == memberName)
                {
                    members.AddString(kvp.Key.GetId());
                }
            }
        }
    }
}
