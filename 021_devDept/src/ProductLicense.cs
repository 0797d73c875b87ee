/// <summary>
/// Licence item that carries a licensed name and a revoked flag.
/// </summary>
internal sealed class ProductLicense : LicenseItem
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string inu;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool inv;

    #region Constructors

    public ProductLicense()
    { }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets the display name of the license key.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public override string GetDisplayName()
    {
        return Translator.Translate("789CE55A0B4FDB4014385B4D6985488A8678C943BFD1822910B71102C4865588A2C02ADD2E0B97605E97B0C6A6EB52E100C35F2E66EA953FC7188C36451A0B78E256320D69403595A40D4D084EC6599AE611061ABFD5768C2E693AD6E9BDE3A31A106C4E8FCEF8C1EB2BC73E76508AFDB2568AF60CFA96C9276A67D7AF71FBB35A5EC757F37CA92A1C990662EEDDB139661F74EC9014F767E7AEBB8BD37B3E29CCF68616002915731C2A4F5E8A5F867ED16D946D3AE39D1C1C9CC840629C04715441CB59B19DBC30ABE817B72BB3B29942088D44A4DFB94A110A3478ACC8C484B2870205129A18B5DA8311B3D4177C2DAD7C7A7149508BE70F9C81BD6A4653D9EE7171FBE16978D174E47BA6ABD8F2B5B6DDE971CB74078FB210878DDA199C0DDC5DC79CBEAE367CFE16", new object[0]);
    }

    /// <summary>
    /// Gets the licensed name.
    /// </summary>
    /// <value></value>
    public string GetName()
    {
        return this.inu;
    }

    /// <summary>
    /// Sets the licensed name.
    /// </summary>
    public void SetName(string value)
    {
        this.vsb();
        if (this.inu == value)
            return;
        this.inu = value;
        this.vrc("4E");
    }

    /// <summary>
    /// Gets the format version.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public override string GetTag()
    {
        return "8";
    }

    /// <summary>
    /// Gets a value indicating whether this license is revoked.
    /// </summary>
    /// <value><c>true</c> if revoked; otherwise, <c>false</c>.</value>
    public bool IsRevoked()
    {
        return this.inv;
    }

    /// <summary>
    /// Sets whether this license is revoked.
    /// </summary>
    /// <param name="value">if set to <c>true</c> the license is revoked.</param>
    public void SetRevoked(bool value)
    {
        this.vsb();
        if (this.inv == value)
            return;
        this.inv = value;
        this.vrc("53");
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Gets the result of the validation.
    /// </summary>
    /// <param name="context">The context used for validation.</param>
    /// <returns>
    /// The validation result. <see cref="ZaltaVex.Licensing.v5.ValidationResult.Valid"/> if validation was successful.
    /// </returns>
    public override ZaltaVex.Licensing.v5.ValidationResult ValidateLicense(LicenseValidator2 context)
    {
        if (inv)
            return ZaltaVex.Licensing.v5.ValidationResult.Invalid;

        return context.ReportError("0DJ~", ((object)this), new object[] { ((inu != null) ? inu : Translator.Translate("7CF", new object[0])) });
    }

    /// <summary>
    /// Gets the result of the validation.
    /// </summary>
    /// <param name="context">The context used for validation.</param>
    /// <returns>
    /// The validation result. <see cref="ZaltaVex.Licensing.v5.ValidationResult.Valid"/> if validation was successful.
    /// </returns>
    public override ZaltaVex.Licensing.v5.ValidationResult ValidateOffline(LicenseValidator2 context)
    {
        if (inv)
            return ZaltaVex.Licensing.v5.ValidationResult.Invalid;

        return context.ReportError("0DJ~", ((object)this), new object[] { ((inu != null) ? inu : Translator.Translate("7CF", new object[0])) });
    }

    /// <summary>
    /// Writes the properties to the XML writer.
    /// </summary>
    protected override bool WriteXmlState(System.Xml.XmlWriter writer, SerializationContext jor)
    {
        if (inu != null)
            writer.WriteAttributeString("LicensedName", ((string)inu));
        if (inv == true)
            writer.WriteAttributeString("Revoked", "True");
        return true;
    }

    /// <summary>
    /// Reads the property value.
    /// </summary>
    protected override bool ReadXmlState(System.Xml.XmlReader reader)
    {
        inu = ((string)reader.GetAttribute("LicensedName"));
        // Only the exact string "True" counts as revoked. Any other value, or no attribute, means
        // not revoked.
        inv = (reader.GetAttribute("Revoked") == "True") ? true : false;
        return this.vrz(reader);
    }

    #endregion Methods
}
