/*
 * A license rule that holds a list of feature names and a flag saying whether all of them or any
 * of them must be requested. During license and runtime validation it reads the requested features
 * from the manager's transient item; on a match it defers to the base validation, and otherwise it
 * returns Valid. When signing, WriteXml checks each listed feature against the item's available
 * features before writing, and ReadXml restores the list and the flag. Edits to the list or the
 * flag are reported through the modification hooks.
 */
using System;
using System.Xml;

internal sealed class FeatureLicenseRule : LicenseItem
{
    private readonly NameList features;
    private bool requireAll;

    public FeatureLicenseRule()
    {
        this.features = new NameList();
        // Forwards list edits to OnFeaturesChanged, which reports them as a child modification of
        // this rule.
        this.features.AddChangedHandler(new FeatureChangedHandler(OnFeaturesChanged));
    }

    public override string Description()
    {
        return MessageFormatter.Format(StringTable.Get(1542177127), new object[0]);
    }

    public override string Name()
    {
        return StringTable.Get(1542143589);
    }

    public NameList GetFeatures()
    {
        return (this.features);
    }

    public bool GetRequireAll()
    {
        return (this.requireAll);
    }

    public void SetRequireAll(bool value)
    {
        this.AssertNotLocked();
        // Setting the same value does nothing, so no modification is reported.
        if (this.requireAll == value)
            return;

        this.requireAll = value;
        this.MarkAsModified(StringTable.Get(1542177025));
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string ToString()
    {
        if (this.features.Count == 0)
            return string.Empty;

        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        // Separators go only between names. With more than two names, every gap except the last
        // uses one separator, and the last gap, or the only gap when there are two names, uses the
        // all or any form chosen by requireAll. A, B, C gives A sep B all/any C.
        for(int i = 0; i < this.features.Count; i++)
        {
            if (builder.Length > 0)
            {
                if (this.features.Count > 2 && i != this.features.Count - 1)
                    builder.Append(StringTable.Get(1542152321));
                else if (this.requireAll)
                    builder.Append(StringTable.Get(1542177059));
                else
                    builder.Append(StringTable.Get(1542177247));
            }
            builder.Append(this.features[i]);
        }
        return (builder.ToString());
    }

    protected internal override void Initialize()
    {
        base.Initialize();

        this.features.Initialize();
    }

    public override ZaltaVex.Licensing.v5.ValidationResult ValidateLicense(ValidationContext msg)
    {
        // Without a transient item, validation fails with an invalid result.
        LicenseItem item = this.GetManager().GetTransient() as LicenseItem;
        if (item == null)
            return msg.CreateInvalidResult(StringTable.Get(1542177226), this, new object[0]);

        // When the requested features do not match, the rule does not apply and returns Valid
        // without running the base checks.
        if (this.SatisfiesFeatures(msg, item) == false)
            return ZaltaVex.Licensing.v5.ValidationResult.Valid;

        return base.ValidateLicense(msg);
    }

    protected bool SatisfiesFeatures(ValidationContext msg, LicenseItem configuration)
    {
        if (configuration.RequestedFeatures() == null)
            return (false);

        // The whole requested string is tried first as one name, untrimmed.
        if (this.features.ContainsName(configuration.RequestedFeatures()) == true)
            return (true);

        string[] named = configuration.RequestedFeatures().Split(';');
        // Without a semicolon, the single name has already failed the whole-string check.
        if (named.Length == 1)
            return (false);

        // Each part is trimmed. requireAll needs every part to be listed; otherwise one listed
        // part is enough. With the list {a, b}, "a; c" passes only when requireAll is false.
        if (this.requireAll == true)
        {
            foreach (string feature in named)
            {
                if (this.features.ContainsName(feature.Trim()) == false)
                    return (false);
            }
            return (true);
        }
        else
        {
            foreach (string featurex in named)
            {
                if (this.features.ContainsName(featurex.Trim()) == true)
                    return (true);
            }
            return (false);
        }
    }

    public override ZaltaVex.Licensing.v5.ValidationResult ValidateRuntime(ValidationContext msg)
    {
        LicenseItem item = this.GetManager().GetTransient() as LicenseItem;
        if (item == null)
            return msg.CreateInvalidResult(StringTable.Get(1542177226), this, new object[0]);

        if (this.SatisfiesFeatures(msg, item) == false)
            return ZaltaVex.Licensing.v5.ValidationResult.Valid;

        return base.ValidateRuntime(msg);
    }

    protected override bool WriteXml(XmlWriter writer, LicenseOptions options)
    {
        // Signing is refused unless the item exists, declares its available features and contains
        // every listed feature, and unless the list is non-empty.
        if (options == LicenseOptions.ForSigning)
        {
            this.RequireCapability(ItemContainer.SigningCapability);

            LicenseItem item = this.GetManager().GetTransient() as LicenseItem;
            if (item == null)
                throw new LicenseException2(StringTable.Get(1542177226));

            if (item.AvailableFeatures() == null)
                throw new LicenseException2(StringTable.Get(1542177270), new object[] { item.Name() });
            if (this.features.Count == 0)
                throw new LicenseException2(StringTable.Get(1542177164));

            foreach (string featurex in this.features)
            {
                if (item.AvailableFeatures().Contains(featurex) == false)
                    throw new LicenseException2(StringTable.Get(1542177206), new object[] { item.Name(), featurex });
            }
        }

        // The attribute is written only when true, and ReadXml reads its absence as false.
        if (this.requireAll == true)
            writer.WriteAttributeString(StringTable.Get(1542178394), StringTable.Get(1542145616));

        this.features.WriteXml(writer, StringTable.Get(1542178372), StringTable.Get(1542143589), StringTable.Get(1542149026));

        return (true);
    }

    protected override bool ReadXml(XmlReader reader)
    {
        // Clearing first keeps a re-read from merging with earlier names.
        this.features.Clear();
        this.requireAll = reader.GetAttribute(StringTable.Get(1542178394)) == StringTable.Get(1542145616);

        if (reader.IsEmptyElement)
        {
            reader.Read();
            return true;
        }

        reader.Read();
        // Reads child elements until the first node that is not a start element, which is consumed
        // as the closing tag. Unknown children are skipped, and a failing sub-reader stops the
        // read with false.
        while (!reader.EOF)
        {
            if (!reader.IsStartElement())
            {
                reader.Read();
                break;
            }

            string name = reader.Name;
            if (name == StringTable.Get(1542178372))
            {
                if (this.features.ReadXml(reader, StringTable.Get(1542178372), StringTable.Get(1542143589), StringTable.Get(1542149026), false) == false)
                    return false;
            }
            else if (name == StringTable.Get(1542145423))
            {
                if (this.ReadCommonElement(reader) == false)
                    return false;
            }
            else
            {
                reader.Skip();
            }
        }
        return (true);
    }

    void OnFeaturesChanged(object sender, FeatureChangedArgs e)
    {
        this.OnChildModified(sender, StringTable.Get(1542178372), e);
    }

    public override string ToShortString(int limit)
    {
        string details = this.ToString();
        // The rule text replaces the base short form only when GetDisplayName equals Name() and
        // the text is non-empty.
        if (this.GetDisplayName() == this.Name() &&
              details != null && details.Length > 0)
        {
            // Longer text is cut to limit-3 characters plus a suffix, so limit 10 with 15
            // characters keeps 7. A limit of 3 or less cuts the text without a suffix.
            if (details.Length <= limit)
                return details;
            else if (limit <= 3)
                return details.Substring(0, limit);
            else
                return (details.Substring(0, limit - 3) + StringTable.Get(1542142234));
        }
        return (base.ToShortString(limit));
    }
}
