using System;
using System.Collections.Concurrent;
using System.Diagnostics;

/// <summary>
/// A name object (a slash-prefixed key such as /Type) read from or written to a PDF file. Names are
/// interned: smd returns the same instance for the same text, and equality compares the text
/// ordinally.
/// </summary>
internal sealed class PdfName : IEquatableLookup<string>, Expression2, IEquatable<Expression2>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly ConcurrentDictionary<string, PdfName> names = new ConcurrentDictionary<string, PdfName>();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly string text;

    #region Standard names

    public static readonly PdfName Type = smd("Type");
    public static readonly PdfName Subtype = smd("Subtype");
    public static readonly PdfName Font = smd("Font");
    public static readonly PdfName BaseFont = smd("BaseFont");
    public static readonly PdfName CIDFontType0 = smd("CIDFontType0");
    public static readonly PdfName CIDFontType2 = smd("CIDFontType2");
    public static readonly PdfName CIDToGIDMap = smd("CIDToGIDMap");
    public static readonly PdfName DW = smd("DW");
    public static readonly PdfName DW2 = smd("DW2");
    public static readonly PdfName W2 = smd("W2");
    public static readonly PdfName ColorSpace = smd("ColorSpace");
    public static readonly PdfName Separation = smd("Separation");
    public static readonly PdfName StructParent = smd("StructParent");
    public static readonly PdfName Language = smd("Lang");
    public static readonly PdfName AlternateText = smd("Alt");
    public static readonly PdfName ActualText = smd("ActualText");
    public static readonly PdfName Figure = smd("Figure");
    public static readonly PdfName Placement = smd("Placement");
    public static readonly PdfName Summary = smd("Summary");
    public static readonly PdfName Scope = smd("Scope");
    public static readonly PdfName BBox = smd("BBox");
    public static readonly PdfName CropBox = smd("CropBox");
    public static readonly PdfName MediaBox = smd("MediaBox");
    public static readonly PdfName Size = smd("Size");
    public static readonly PdfName Root = smd("Root");
    public static readonly PdfName Info = smd("Info");
    public static readonly PdfName Id = smd("ID");
    public static readonly PdfName XRef = smd("XRef");

    // Page tree: TypeKey, ChildrenKey and ParentKey are the keys of a node, LeafName and
    // BranchName the two values its Type may hold.
    public static readonly PdfName TypeKey = Type;
    public static readonly PdfName ChildrenKey = smd("Kids");
    public static readonly PdfName ParentKey = smd("Parent");
    public static readonly PdfName LeafName = smd("Page");
    public static readonly PdfName BranchName = smd("Pages");

    // Stream filters and their decode parameters, each under its full key and the abbreviation
    // inline images use.
    public static readonly PdfName Filter = smd("Filter");
    public static readonly PdfName FilterAbbreviation = smd("F");
    public static readonly PdfName DecodeParms = smd("DecodeParms");
    public static readonly PdfName DecodeParmsAbbreviation = smd("DP");

    public static readonly PdfName Default = smd("Default");
    public static readonly PdfName Enabled = smd("Enabled");
    public static readonly PdfName Options = smd("Options");

    // Colour space names (the callers' names for them follow the names' alphabetical order).
    public static readonly PdfName rtu = smd("CalGray");
    public static readonly PdfName rtv = smd("CalRGB");
    public static readonly PdfName rwl = smd("DeviceCMYK");
    public static readonly PdfName rwm = smd("DeviceGray");
    public static readonly PdfName rwn = smd("DeviceN");
    public static readonly PdfName rwo = smd("DeviceRGB");
    public static readonly PdfName sat = smd("ICCBased");
    public static readonly PdfName sbh = smd("Indexed");
    public static readonly PdfName sby = smd("Lab");
    public static readonly PdfName sfw = smd("Pattern");
    public static readonly PdfName shv = smd("Separation");

    // CMap names (the callers' names again follow the names' alphabetical order).
    public static readonly PdfName rum = smd("CIDInit");
    public static readonly PdfName rup = smd("CIDSystemInfo");
    public static readonly PdfName ruv = smd("CMapName");
    public static readonly PdfName ruw = smd("CMapType");
    public static readonly PdfName sfc = smd("Ordering");
    public static readonly PdfName sgl = smd("ProcSet");
    public static readonly PdfName shd = smd("Registry");
    public static readonly PdfName sje = smd("Supplement");

    #endregion

    PdfName(string value)
    {
        text = value;
    }

    /// <summary>
    /// Returns the name with this text, creating and registering it the first time.
    /// </summary>
    public static PdfName smd(string value)
    {
        if (value == null) throw new ArgumentNullException(nameof(value));
        return names.GetOrAdd(value, v => new PdfName(v));
    }

    public string GetItem() => text;

    public bool Matches(PdfName other) => Equals(other);

    public bool IsSameAs(PdfName other) => Equals(other);

    public bool Equals(PdfName other) => string.Equals(GetItem(), other?.GetItem());

    public bool Equals(Expression2 other) => Equals(other as PdfName);

    public override bool Equals(object obj) => Equals(obj as PdfName);

    public override int GetHashCode() => GetItem().GetHashCode();

    public static bool operator ==(PdfName a, PdfName b)
    {
        if (ReferenceEquals(a, b)) return true;
        return a?.Equals(b) ?? false;
    }

    public static bool operator !=(PdfName a, PdfName b) => !(a == b);

    public static implicit operator string(PdfName name) => name?.GetItem();

    public override string ToString() => "/" + GetItem();
}
