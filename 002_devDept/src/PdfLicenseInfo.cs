/*
 * An immutable record of eight optional license text fields plus a PdfDictionary. The constructor
 * builds the ToString text once, listing each non-null field as label, separator, value and end
 * string. The two date fields are kept as text and parsed on every call through PdfDateParser,
 * giving null when parsing fails. GetEmpty returns one shared instance with every field null.
 */
using System;
using System.Collections.Generic;
using System.Text;

sealed class PdfLicenseInfo
{
    internal PdfLicenseInfo(PdfDictionary a, string b, string c, string d, string e, string f, string g, string h, string i)
    {
        // A null dictionary is replaced by a new empty one, so GetStore never returns null.
        store = a ?? new PdfDictionary(new Dictionary<PdfName, Expression2>());
        productName = b;
        customerName = c;
        customerEmail = d;
        orderNumber = e;
        edition = f;
        pricingTier = g;
        issueDateText = h;
        expiryDateText = i;

        // Entries follow a fixed order and a null field is left out, so with only b and c set the
        // text holds two entries. An empty string is not null and still produces an entry with an
        // empty value.
        var j = new StringBuilder();
        AppendEntry(StringTable.plg(-908864108), b, j);
        AppendEntry(StringTable.plg(-908864120), c, j);
        AppendEntry(StringTable.plg(-908864003), d, j);
        AppendEntry(StringTable.plg(-908864013), e, j);
        AppendEntry(StringTable.plg(-908864030), f, j);
        AppendEntry(StringTable.plg(-908864048), g, j);
        AppendEntry(StringTable.plg(-908954918), h, j);
        AppendEntry(StringTable.plg(-908864057), i, j);
        text = j.ToString();
    }

    readonly string text;
    readonly PdfDictionary store;
    readonly string productName;
    readonly string customerName;
    readonly string customerEmail;
    readonly string orderNumber;
    readonly string edition;
    readonly string pricingTier;
    readonly string issueDateText;
    readonly string expiryDateText;

    /// <summary>
    /// Since all of its values are null, this shared instance's text is an empty string and its
    /// dictionary is empty.
    /// </summary>
    static readonly PdfLicenseInfo empty = new PdfLicenseInfo(null, null, null, null, null, null, null, null, null);

    internal static PdfLicenseInfo GetEmpty()
    {
        return empty;
    }

    public PdfDictionary GetStore() => store;

    [DebugHidden]
    public string ProductName => productName;

    [DebugHidden]
    public string CustomerName => customerName;

    [DebugHidden]
    public string CustomerEmail => customerEmail;

    [DebugHidden]
    public string OrderNumber => orderNumber;

    [DebugHidden]
    public string Edition => edition;

    [DebugHidden]
    public string PricingTier => pricingTier;

    [DebugHidden]
    public string IssueDateText => issueDateText;

    [DebugHidden]
    public string ExpiryDateText => expiryDateText;

    public DateTimeOffset? GetIssueDate()
    {
        // Nothing is cached here: each call parses the text again, and text that is null or cannot
        // be parsed gives null.
        return PdfDateParser.TryParsePdfDate(IssueDateText, out DateTimeOffset f) ? f : (DateTimeOffset?) null;
    }

    public DateTimeOffset? GetExpiryDate()
    {
        return PdfDateParser.TryParsePdfDate(ExpiryDateText, out DateTimeOffset f) ? f : (DateTimeOffset?) null;
    }

    public override string ToString()
    {
        return text;
    }

    static void AppendEntry(string a, string b, StringBuilder c)
    {
        if (b == null) return;

        c.Append(a).Append(StringTable.plg(-908977507)).Append(b).Append(StringTable.plg(-908925898));
    }
}
