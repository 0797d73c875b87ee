/*
 * Keeps a status string for a license item and exposes a fixed list of five string-table entries
 * through an override. Validate works out the status from the validation context, stores it in
 * licenseType, and then hands over to the base validation. GetStatusText returns that stored
 * value, or the first list entry if Validate has not run yet. ReadExtra passes reading on to rib,
 * and WriteExtra writes nothing.
 */
using ZaltaVex.Licensing.v5;
using System.Collections.Generic;
using System.Xml;

internal sealed class ActivationLicenseItem : LicenseItem
{
    public sealed class DataService
    {
        public DataService()
        {
        }
    }

    /// <summary>
    /// GetLicenseType can only return three of these five entries: the first, the second and the
    /// fifth.
    /// </summary>
    private static readonly List<string> form = new List<string> { StringTable.cyu(1542150699), StringTable.cyu(1542150865), StringTable.cyu(1542150911), StringTable.cyu(1542150889), StringTable.cyu(1542150803) };

    /// <summary>
    /// Stays null until Validate runs, so GetStatusText falls back to the first form entry.
    /// </summary>
    private string licenseType;

    public ActivationLicenseItem()
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetDisplayName()
    {
        return MessageFormatter.gqd(StringTable.cyu(1542150789), new object[0]);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetVendorName() { return StringTable.cyu(1542151005); }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetStatusText() { return licenseType ?? StringTable.cyu(1542150699); }

    [System.Runtime.CompilerServices.SpecialName]
    public override IList<string> __nfcac1bde1f9c80f44cdee222() { return form; }

    public override ValidationResult Validate(ValidationContext context)
    {
        // The status is stored before base.Validate runs, so it reflects this context even if the
        // base call throws.
        this.licenseType = GetLicenseType(context);
        return base.Validate(context);
    }

    private static string GetLicenseType(ValidationContext context)
    {
        // The checks run in order, so ebo wins when both are true. Otherwise, ebp false gives the
        // first entry and ebp true gives the second.
        if (context.ebo())
        {
            return StringTable.cyu(1542150803);
        }
        else if (!context.ebp())
        {
            return StringTable.cyu(1542150699);
        }
        else
        {
            return StringTable.cyu(1542150865);
        }
    }

    protected override bool WriteExtra(XmlWriter xmlWriter, LicenseOptions options)
    {
        return true;
    }

    protected override bool ReadExtra(XmlReader reader)
    {
        return rib(reader);
    }
}
