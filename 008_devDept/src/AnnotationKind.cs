/// <summary>
/// The kind of an annotation, from the subtype its dictionary names; Other for a subtype with
/// no kind here.
/// </summary>
internal enum AnnotationKind
{
    Text,
    Link,
    FreeText,
    Line,
    Square,
    Circle,
    Polygon,
    PolyLine,
    Highlight,
    Underline,
    Squiggly,
    StrikeOut,
    Stamp,
    Caret,
    Ink,
    Popup,
    FileAttachment,
    Sound,
    Movie,
    Widget,
    Screen,
    PrinterMark,
    TrapNet,
    Watermark,
    Artwork3D,
    Other,
}
