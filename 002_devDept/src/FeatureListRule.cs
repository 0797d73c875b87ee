/*
 * A license rule holding a list of feature strings and a match-all flag. It applies only when a
 * sibling component's notes name those features. Validation finds the sibling through
 * GetSiblings().alvw(), reports an error through the validator when there is none, passes when the
 * notes don't match, and otherwise runs the base checks. Signing output requires version 4 and
 * every feature to appear in the sibling's warnings. Reading XML restores the flag, the list and
 * child elements.
 */
using System.Text;
using System.Xml;
using ZaltaVex.Licensing.v5;

sealed class FeatureListRule : LicenseComponent
{
    readonly StringList features = new StringList();
    bool matchAll;

    public FeatureListRule()
    {
        // Every edit to the collection returned by GetFeatures is forwarded through
        // OnFeaturesChanged, so it is reported like any other child change.
        features.amdb(new ResultEventHandler(OnFeaturesChanged));
    }

    public override string GetTypeTag()
    {
        return ResourceFormatter.vmg(StringTable.plg(-908982271));
    }

    public override string GetName2()
    {
        return StringTable.plg(-908921295);
    }

    public StringList GetFeatures()
    {
        return features;
    }

    public bool GetMatchAll()
    {
        return matchAll;
    }

    public void SetMatchAll(bool value)
    {
        // Editability is checked even when the value is unchanged. A change notification is raised
        // only on a real change.
        EnsureEditable();

        if (this.matchAll == value)
        {
            return;
        }

        this.matchAll = value;
        albp(StringTable.plg(-908982169));
    }

    /// <summary>
    /// Joins the features with a separator between the middle items and a connector before the last
    /// item. The connector string depends on matchAll. For [A, B, C] the result is A, separator, B,
    /// connector, C. For [A, B] only the connector is used.
    /// </summary>
    public override string GetSuffix()
    {
        if (features.Count == 0)
        {
            return string.Empty;
        }

        StringBuilder builder = new StringBuilder();

        for (int index = 0; index < features.Count; index++)
        {
            if (builder.Length > 0)
            {
                if (features.Count > 2 && index != features.Count - 1)
                {
                    builder.Append(StringTable.plg(-908939506));
                }
                else if (matchAll)
                {
                    builder.Append(StringTable.plg(-908982203));
                }
                else
                {
                    builder.Append(StringTable.plg(-908982087));
                }
            }

            builder.Append(features[index]);
        }

        return builder.ToString();
    }

    protected internal override void Reset()
    {
        base.Reset();
        features.Reset();
    }

    public override ValidationResult Validate(LicenseValidator validator)
    {
        // A missing sibling is an error. A sibling whose notes don't match returns Valid without
        // the base checks, so the rule is skipped.
        LicenseComponent actualValue = GetSiblings().alvw() as LicenseComponent;

        if (actualValue == null)
        {
            return validator.oiq(StringTable.plg(-908982100), this);
        }
        else if (!MatchesFeatures(validator, actualValue))
        {
            return ValidationResult.Valid;
        }

        return base.Validate(validator);
    }

    /// <summary>
    /// The notes are tested whole first, then split on ';' with each part trimmed. For notes "X; Y"
    /// and features {X}, the whole string is absent and the parts are "X" and "Y". Without
    /// matchAll, X matches and the result is true. With matchAll, Y fails and the result is false.
    /// Null notes give false, and so does a single part that already failed the whole test.
    /// </summary>
    protected bool MatchesFeatures(LicenseValidator validator, LicenseComponent component)
    {
        if (component.GetNotes() == null)
        {
            return false;
        }
        else if (features.ContainsString(component.GetNotes()))
        {
            return true;
        }

        string[] split = component.GetNotes().Split(';');

        if (split.Length == 1)
        {
            return false;
        }
        else if (matchAll)
        {
            foreach (string part in split)
            {
                if (!features.ContainsString(part.Trim()))
                {
                    return false;
                }
            }

            return true;
        }
        else
        {
            foreach (string part in split)
            {
                if (features.ContainsString(part.Trim()))
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Uses the same sibling lookup and skip rule as Validate, applied to tree validation.
    /// </summary>
    public override ValidationResult ValidateTree(LicenseValidator validator)
    {
        LicenseComponent actualValue = GetSiblings().alvw() as LicenseComponent;

        if (actualValue == null)
        {
            return validator.oiq(StringTable.plg(-908982100), this);
        }
        else if (!MatchesFeatures(validator, actualValue))
        {
            return ValidationResult.Valid;
        }

        return base.ValidateTree(validator);
    }

    protected override bool WriteXml(XmlWriter writer, IXmlContext context)
    {
        // Signing output is refused unless a sibling exists, it has a warnings list, the feature
        // list is non-empty and each feature appears in those warnings. Each failure throws
        // LicensingException.
        if (context == IXmlContext.Signing)
        {
            RequireVersion(ProductLicense.Version4);

            LicenseComponent actualValue = GetSiblings().alvw() as LicenseComponent;

            if (actualValue == null)
            {
                throw new LicensingException(StringTable.plg(-908982100));
            }
            else if (actualValue.GetWarnings() == null)
            {
                throw new LicensingException(StringTable.plg(-908982128), actualValue.GetName2());
            }
            else if (features.Count == 0)
            {
                throw new LicensingException(StringTable.plg(-908982038));
            }

            foreach (string value in features)
            {
                if (!actualValue.GetWarnings().Contains(value))
                {
                    throw new LicensingException(StringTable.plg(-908982064), actualValue.GetName2(), value);
                }
            }
        }

        // The attribute is written only when matchAll is true. ReadXml treats its absence as
        // false.
        if (matchAll)
        {
            writer.WriteAttributeString(StringTable.plg(-908980420), StringTable.plg(-908947495));
        }

        features.WriteXml(writer, StringTable.plg(-908980446), StringTable.plg(-908921295), StringTable.plg(-908944913));
        return true;
    }

    protected override bool ReadXml(XmlReader reader)
    {
        // The list is cleared first, so a read replaces earlier content rather than adding to it.
        features.Clear();
        matchAll = reader.GetAttribute(StringTable.plg(-908980420)) == StringTable.plg(-908947495);

        if (reader.IsEmptyElement)
        {
            reader.Read();

            return true;
        }

        reader.Read();

        // An end element is consumed and stops the loop. The features element and recognised child
        // elements are read by their own readers, which move the reader themselves, so the loop
        // continues without another Read. Any other element is skipped.
        while (!reader.EOF)
        {
            if (!reader.IsStartElement())
            {
                reader.Read();

                break;
            }

            string name = reader.Name;

            if (name == StringTable.plg(-908980446))
            {
                if (!features.ReadXml(reader, StringTable.plg(-908980446), StringTable.plg(-908921295), StringTable.plg(-908944913), false))
                {
                    return false;
                }

                continue;
            }
            else if (name == StringTable.plg(-908950644))
            {
                if (ReadChild(reader))
                {
                    continue;
                }

                return false;
            }

            reader.Skip();
        }

        return true;
    }

    private void OnFeaturesChanged(object sender, CollectionChangedArgs args)
    {
        OnChildChanged(sender, StringTable.plg(-908980446), args);
    }

    public override string GetDisplayNameTruncated(int maxLength)
    {
        string text = GetSuffix();

        // The suffix replaces the name only while the name equals the default from GetName2 and
        // the suffix is non-empty. With maxLength 10 and a 15-character suffix, the first 7
        // characters are kept and the table string is appended. At maxLength 3 or below, the text
        // is cut with nothing appended.
        if (GetNameWithKey() == GetName2() && text != null && text.Length != 0)
        {
            if (text.Length <= maxLength)
            {
                return text;
            }

            if (maxLength <= 3)
            {
                return text.Substring(0, maxLength);
            }

            return text.Substring(0, maxLength - 3) + StringTable.plg(-908921038);
        }

        return base.GetDisplayNameTruncated(maxLength);
    }
}
