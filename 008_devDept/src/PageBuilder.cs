using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RawGeometry;

/// <summary>
/// Collects page and document settings and turns them into one ItemRecord. Fields left unset keep
/// their defaults, which are zero, null or false, except enabled, which starts true.
/// </summary>
internal sealed class PageBuilder
{
    private readonly decimal width;
    private readonly List<string> names;
    private readonly List<Binding> items = new List<Binding>();
    private string title;
    private string author;
    private string subject;
    private string keywords;
    private decimal scale;
    private bool locked;
    private PdfRectangle mediaBox;
    private decimal offsetX;
    private decimal offsetY;
    private string creator;
    private string producer;
    private string language;
    private int pageCount;
    private string version;
    private bool enabled = true;
    private decimal bleedLeft;
    private decimal bleedTop;
    private decimal bleedRight;
    private decimal bleedBottom;
    private decimal trimWidth;
    private decimal trimHeight;
    private int rotation;
    private DoublePair2 pageSize;
    private int firstPage;
    private ViewBounds2 origin;
    private bool encrypted;

    /// <summary>
    /// The width and name list are fixed at construction. The caller fills the name list and the
    /// item list through the lists returned by GetNames and GetItems.
    /// </summary>
    public PageBuilder(decimal width)
    {
        this.width = width;
        names = new List<string>();
    }

    public decimal GetWidth() => width;

    public List<string> GetNames() => names;

    public List<Binding> GetItems() => items;

    public string GetTitle() => title;

    public void SetTitle(string value) => title = value;

    public string GetAuthor() => author;

    public void SetAuthor(string value) => author = value;

    public string GetSubject() => subject;

    public void SetSubject(string value) => subject = value;

    public string GetKeywords() => keywords;

    public void SetKeywords(string value) => keywords = value;

    public decimal GetScale() => scale;

    public void SetScale(decimal value) => scale = value;

    public bool IsLocked() => locked;

    public void SetLocked(bool value) => locked = value;

    public PdfRectangle GetMediaBox() => mediaBox;

    /// <summary>
    /// Kept private so the box can only be set from four coordinates through the public overload.
    /// </summary>
    private void SetMediaBox(PdfRectangle value) => mediaBox = value;

    public decimal GetOffsetX() => offsetX;

    public void SetOffsetX(decimal value) => offsetX = value;

    public decimal GetOffsetY() => offsetY;

    public void SetOffsetY(decimal value) => offsetY = value;

    public string GetCreator() => creator;

    public void SetCreator(string value) => creator = value;

    public string GetProducer() => producer;

    public void SetProducer(string value) => producer = value;

    public string GetLanguage() => language;

    public void SetLanguage(string value) => language = value;

    public int GetPageCount() => pageCount;

    public void SetPageCount(int value) => pageCount = value;

    public string GetVersion() => version;

    public void SetVersion(string value) => version = value;

    public bool IsEnabled() => enabled;

    public void SetEnabled(bool value) => enabled = value;

    public decimal GetBleedLeft() => bleedLeft;

    public void SetBleedLeft(decimal value) => bleedLeft = value;

    public decimal GetBleedTop() => bleedTop;

    public void SetBleedTop(decimal value) => bleedTop = value;

    public decimal GetBleedRight() => bleedRight;

    public void SetBleedRight(decimal value) => bleedRight = value;

    public decimal GetBleedBottom() => bleedBottom;

    public void SetBleedBottom(decimal value) => bleedBottom = value;

    public decimal GetTrimWidth() => trimWidth;

    public void SetTrimWidth(decimal value) => trimWidth = value;

    public decimal GetTrimHeight() => trimHeight;

    public void SetTrimHeight(decimal value) => trimHeight = value;

    public int GetRotation() => rotation;

    public void SetRotation(int value) => rotation = value;

    public DoublePair2 GetPageSize() => pageSize;

    /// <summary>
    /// Kept private, like SetMediaBox and SetOrigin, so callers always pass plain numbers.
    /// </summary>
    private void SetPageSize(DoublePair2 value) => pageSize = value;

    public int GetFirstPage() => firstPage;

    public void SetFirstPage(int value) => firstPage = value;

    public ViewBounds2 GetOrigin() => origin;

    private void SetOrigin(ViewBounds2 value) => origin = value;

    public bool IsEncrypted() => encrypted;

    public void SetEncrypted(bool value) => encrypted = value;

    public void SetMediaBox(double left, double bottom, double right, double top)
    {
        SetMediaBox(new PdfRectangle(left, bottom, right, top));
    }

    public void SetPageSize(double width, double height)
    {
        SetPageSize(new DoublePair2(width, height));
    }

    public void SetOrigin(double x, double y)
    {
        SetOrigin(new ViewBounds2(x, y));
    }

    /// <summary>
    /// Call this only after all setters and item additions are done. The record is built from the
    /// state at this moment.
    /// </summary>
    public ItemRecord Build()
    {
        // ToDictionary throws ArgumentException if two items share a name, and it throws if an
        // item's name is null, so item names must be unique and non-null.
        Dictionary<string, Binding> itemsByName = GetItems().ToDictionary(item => item.GetName());

        return new ItemRecord(GetWidth(), GetNames(), 0, GetTitle(), GetAuthor(), GetSubject(), GetKeywords(), GetMediaBox(),
            GetCreator(), GetProducer(), GetLanguage(), GetPageCount(), GetRotation(), GetVersion(), GetFirstPage(), IsEnabled(),
            GetOrigin(), IsEncrypted(), GetBleedLeft(), GetBleedTop(), GetBleedRight(), GetBleedBottom(), GetOffsetX(), GetOffsetY(),
            GetScale(), GetPageSize(), GetTrimWidth(), GetTrimHeight(), itemsByName);
    }
}
