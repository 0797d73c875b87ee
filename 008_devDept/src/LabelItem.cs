/*
 * Holds a named text value together with its owner rectangle, shape items and FontFaceInfo; the
 * value is the only field that can change after construction. The constructor turns a null name or
 * value into an empty string and throws for null items or a null handler.
 */
using System;
using System.Collections.Generic;

internal sealed class LabelItem
{
    private readonly PdfRectangle owner;
    private readonly string name;
    private readonly IReadOnlyList<ShapeElement> items;
    private string value;
    private readonly FontFaceInfo handler;

    public LabelItem(PdfRectangle owner, IReadOnlyList<ShapeElement> items, string name, string value, FontFaceInfo handler)
    {
        this.owner = owner;
        this.name = name ?? string.Empty;
        this.items = items ?? throw new ArgumentNullException(ResourceStrings.GetString(984741843));
        // Only the constructor replaces null; later SetValue calls store null as given.
        SetValue(value ?? string.Empty);
        this.handler = handler ?? throw new ArgumentNullException(ResourceStrings.GetString(984741828));
    }

    public PdfRectangle GetOwner()
    {
        return owner;
    }

    public string GetName()
    {
        return name;
    }

    public IReadOnlyList<ShapeElement> GetItems()
    {
        return items;
    }

    public string GetValue()
    {
        return value;
    }

    public void SetValue(string value)
    {
        this.value = value;
    }

    public FontFaceInfo GetHandler()
    {
        return handler;
    }

    public override string ToString()
    {
        // Concatenates resource strings around the name and the value.
        return ResourceStrings.GetString(984741881) + GetName() + ResourceStrings.GetString(984741868) + GetValue() + ResourceStrings.GetString(984722770);
    }
}
