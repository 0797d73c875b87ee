using System;
using System.Collections.Concurrent;
using System.Diagnostics;

/// <summary>
/// A name object (a slash-prefixed key such as /Type) read from or written to a PDF file. Names are
/// interned: Create returns the same instance for the same text, and equality compares the text
/// ordinally.
/// </summary>
internal sealed class PdfName : IEquatableLookup<string>, Expression2, IEquatable<Expression2>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly ConcurrentDictionary<string, PdfName> names = new ConcurrentDictionary<string, PdfName>();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly string text;

    #region Standard names

    public static readonly PdfName Type = Create("Type");
    public static readonly PdfName Subtype = Create("Subtype");
    public static readonly PdfName Font = Create("Font");
    public static readonly PdfName BaseFont = Create("BaseFont");
    public static readonly PdfName CIDFontType0 = Create("CIDFontType0");
    public static readonly PdfName CIDFontType2 = Create("CIDFontType2");
    public static readonly PdfName CIDToGIDMap = Create("CIDToGIDMap");
    public static readonly PdfName DW = Create("DW");
    public static readonly PdfName DW2 = Create("DW2");
    public static readonly PdfName W2 = Create("W2");
    public static readonly PdfName ColorSpace = Create("ColorSpace");
    public static readonly PdfName Separation = Create("Separation");
    public static readonly PdfName StructParent = Create("StructParent");
    public static readonly PdfName Language = Create("Lang");
    public static readonly PdfName AlternateText = Create("Alt");
    public static readonly PdfName ActualText = Create("ActualText");
    public static readonly PdfName Figure = Create("Figure");
    public static readonly PdfName Placement = Create("Placement");
    public static readonly PdfName Summary = Create("Summary");
    public static readonly PdfName Scope = Create("Scope");
    public static readonly PdfName BBox = Create("BBox");
    public static readonly PdfName CropBox = Create("CropBox");
    public static readonly PdfName MediaBox = Create("MediaBox");
    public static readonly PdfName Size = Create("Size");
    public static readonly PdfName Root = Create("Root");
    public static readonly PdfName Info = Create("Info");
    public static readonly PdfName Id = Create("ID");
    public static readonly PdfName XRef = Create("XRef");

    // Page tree: TypeKey, ChildrenKey and ParentKey are the keys of a node, LeafName and
    // BranchName the two values its Type may hold.
    public static readonly PdfName TypeKey = Type;
    public static readonly PdfName ChildrenKey = Create("Kids");
    public static readonly PdfName ParentKey = Create("Parent");
    public static readonly PdfName LeafName = Create("Page");
    public static readonly PdfName BranchName = Create("Pages");

    // Stream filters and their decode parameters, each under its full key and the abbreviation
    // inline images use.
    public static readonly PdfName Filter = Create("Filter");
    public static readonly PdfName FilterAbbreviation = Create("F");
    public static readonly PdfName DecodeParms = Create("DecodeParms");
    public static readonly PdfName DecodeParmsAbbreviation = Create("DP");

    public static readonly PdfName Default = Create("Default");
    public static readonly PdfName Enabled = Create("Enabled");
    public static readonly PdfName Options = Create("Options");

    // Colour space names (the callers' names for them follow the names' alphabetical order).
    public static readonly PdfName rtu = Create("CalGray");
    public static readonly PdfName rtv = Create("CalRGB");
    public static readonly PdfName rwl = Create("DeviceCMYK");
    public static readonly PdfName rwm = Create("DeviceGray");
    public static readonly PdfName rwn = Create("DeviceN");
    public static readonly PdfName rwo = Create("DeviceRGB");
    public static readonly PdfName sat = Create("ICCBased");
    public static readonly PdfName sbh = Create("Indexed");
    public static readonly PdfName sby = Create("Lab");
    public static readonly PdfName sfw = Create("Pattern");
    public static readonly PdfName shv = Create("Separation");

    // CMap names (the callers' names again follow the names' alphabetical order).
    public static readonly PdfName rum = Create("CIDInit");
    public static readonly PdfName rup = Create("CIDSystemInfo");
    public static readonly PdfName ruv = Create("CMapName");
    public static readonly PdfName ruw = Create("CMapType");
    public static readonly PdfName sfc = Create("Ordering");
    public static readonly PdfName sgl = Create("ProcSet");
    public static readonly PdfName shd = Create("Registry");
    public static readonly PdfName sje = Create("Supplement");

    #endregion

    PdfName(string value)
    {
        text = value;
    }

    /// <summary>
    /// Returns the name with this text, creating and registering it the first time.
    /// </summary>
    public static PdfName Create(string value)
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
