internal sealed class LicenseFeature2 : LicenseComponent2
{

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string featureName;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool isDisabled;
    public LicenseFeature2()
    {
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override string GetProductCode()
    {
        return Formatter.FormatMessage(StringLookup.GetString(1159784262), System.Array.Empty<object>());
    }
    public string GetFeatureName()
    {
        return this.featureName;
    }
    public void SetFeatureName(string value)
    {
        // EnsureWritable runs before the equality check, so even an unchanged value is rejected on
        // a read-only instance. No change notification fires when the value is the same.
        this.EnsureWritable();
        if (this.featureName == value)
        {
            return;
        }
        this.featureName = value;
        this.NotifyPropertyChanged(StringLookup.GetString(1159762887));
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override string GetDefaultName()
    {
        return StringLookup.GetString(1159784294);
    }
    public bool GetIsDisabled()
    {
        return this.isDisabled;
    }

    public void SetIsDisabled(bool value)
    {
        this.EnsureWritable();
        if (this.isDisabled == value)
        {
            return;
        }
        this.isDisabled = value;
        this.NotifyPropertyChanged(StringLookup.GetString(1159784308));
    }

    /// <summary>
    /// A disabled feature returns Invalid without reporting an error. An enabled one always reports
    /// an error naming the feature, with a formatted fallback when no name is set.
    /// </summary>
    public override ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseSession session)
    {
        if (this.isDisabled)
        {
            return ZaltaVex.Licensing.v5.ValidationResult.Invalid;
        }
        return session.ReportError(StringLookup.GetString(1159784325), this, new object[]
        {
            this.featureName ?? Formatter.FormatMessage(StringLookup.GetString(1159784362), System.Array.Empty<object>())
        });
    }

    public override ZaltaVex.Licensing.v5.ValidationResult ValidateInOrder(LicenseSession session)
    {
        if (this.isDisabled)
        {
            return ZaltaVex.Licensing.v5.ValidationResult.Invalid;
        }
        return session.ReportError(StringLookup.GetString(1159784325), this, new object[]
        {
            this.featureName ?? Formatter.FormatMessage(StringLookup.GetString(1159784362), System.Array.Empty<object>())
        });
    }

    protected override bool WriteSpecificContent(System.Xml.XmlWriter xmlWriter, SaveOptions options)
    {
        // Attributes are written only when set, and reading restores missing ones to null and
        // false. This keeps the round trip symmetric.
        if (this.featureName != null)
        {
            xmlWriter.WriteAttributeString(StringLookup.GetString(1159762499), this.featureName);
        }
        if (this.isDisabled)
        {
            xmlWriter.WriteAttributeString(StringLookup.GetString(1159784391), StringLookup.GetString(1159758045));
        }
        return true;
    }
    protected override bool ReadSpecificContent(System.Xml.XmlReader xmlReader)
    {
        this.featureName = xmlReader.GetAttribute(StringLookup.GetString(1159762499));
        this.isDisabled = (xmlReader.GetAttribute(StringLookup.GetString(1159784391)) == StringLookup.GetString(1159758045));
        return this.ReadChildren(xmlReader);
    }
}
