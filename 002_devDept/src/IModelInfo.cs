/// <summary>
/// Model description contract with fixed headers, settings and kind, plus lookups of width, height,
/// record, column and row that each take an int index.
/// </summary>
internal interface IModelInfo
{
    PdfName GetPrimaryHeader();
    PdfName GetSecondaryHeader();
    PdfName GetFooter();
    PageSettings GetSettings();
    ViewOptions GetViewOptions();
    PdfMatrix GetContextRef();
    ModelKind GetKind();
    Descriptor GetDescriptor();
    double GetWidthAt(int index);
    double GetHeightAt(int index);
    PdfRectangle GetRecordAt(int index);
    Vector2D2 GetColumnAt(int index);
    Vector2D2 GetRowAt(int index);
}
