/*
 * Reports a license state as text. Validate stores a description of the validator's state in
 * notes, then returns the base validation result. DescribeState checks expiry before licensing, so
 * an expired validator is described as expired even when it is also unlicensed. Until Validate
 * runs, GetNotes returns the same entry that the unlicensed case uses. WriteXml writes nothing and
 * reports success, while ReadXml passes the reader to ReadChildren.
 */
using ZaltaVex.Licensing.v5;
using System.Collections.Generic;
using System.Xml;

internal sealed class LicenseValidator4 : LicenseComponent
{
    private string notes;

    public override string GetNotes() => notes ?? StringTable.Get(-908946832);

    public override string GetTypeTag() => ResourceFormatter.Format(StringTable.Get(-908946810), System.Array.Empty<object>());

    public override string GetName2() => StringTable.Get(-908946722);

    public override IList<string> GetWarnings() => warnings;

    /// <summary>
    /// The list is static and is filled once by the static constructor with five entries, three of
    /// which are the possible notes. Every instance returns this same mutable list.
    /// </summary>
    private static readonly List<string> warnings = new List<string>();

    public override ValidationResult Validate(LicenseValidator validator)
    {
        notes = DescribeState(validator);
        return base.Validate(validator);
    }

    private static string DescribeState(LicenseValidator validator)
    {
        if (validator.IsExpired())
        {
            return StringTable.Get(-908946792);
        }

        if (!validator.IsLicensed())
        {
            return StringTable.Get(-908946832);
        }

        return StringTable.Get(-908946854);
    }

    public sealed class Placeholder
    {
    }

    protected override bool WriteXml(XmlWriter writer, IXmlContext context) =>
        true;

    protected override bool ReadXml(XmlReader reader) =>
        ReadChildren(reader);

    static LicenseValidator4()
    {
        warnings.Add(StringTable.Get(-908946832));
        warnings.Add(StringTable.Get(-908946854));
        warnings.Add(StringTable.Get(-908946756));
        warnings.Add(StringTable.Get(-908946766));
        warnings.Add(StringTable.Get(-908946792));
    }
}
