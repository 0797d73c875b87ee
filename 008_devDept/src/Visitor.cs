using System.Collections.Generic;

/// <summary>
/// What a content stream operation acts on when it runs: the current path, the graphics and text
/// state, and the marked content and inline data of the page being read.
/// </summary>
internal interface Visitor
{
    /// <summary>The graphics state in force.</summary>
    VisitorGraphicsState GetGraphicsState();

    /// <summary>The graphics state in force, for setting the stroking colour.</summary>
    VisitorGraphicsState __n6c673d9c0db3005ca71a90aa();

    /// <summary>The text state in force.</summary>
    VisitorTextState GetTextState();

    /// <summary>The text state in force, for starting a text object.</summary>
    VisitorTextState __nfc2acb2286f0484818dd77b1();

    /// <summary>The settings the page is read with.</summary>
    VisitorSettings GetSettings();

    void SetFlatness(decimal flatness);

    void SetFont(ComponentTypes font, double size);

    void SetLeading(double leading);

    void SetTextMode(bool value);

    /// <summary>Starts a new subpath at the point.</summary>
    void MoveTo(double x, double y);

    /// <summary>Appends a cubic curve with its two control points and end point.</summary>
    void CurveTo(double x1, double y1, double x2, double y2, double x, double y);

    /// <summary>Ends the current marked-content sequence (the EMC operator).</summary>
    void EndMarkedContent();

    /// <summary>Fills the path by the rule; the flag tells whether it is closed first.</summary>
    void Visit(PathKind rule, bool close);

    /// <summary>Fills and strokes the path by the rule; the flag tells whether it is closed first.</summary>
    void FillAndStrokePath(PathKind rule, bool close);

    void Visit(ComponentTypes name);

    void Visit(LineJoin2 join);

    void SetTextRenderingMode(PaintMode mode);

    void StrokePath(bool value);

    void SetTextRise(double value);

    void Write(double value);

    void VisitDecimalLiteral(decimal value);

    void VisitValues(double x, double y, double z, double w);

    void VisitArray(double[] values);

    /// <summary>Starts marked content with its tag and, where given, its property list.</summary>
    void VisitMarkedContent(ComponentTypes tag, ComponentTypes propertyName, ValueDictionary properties);

    void BeginMarkedContent(ComponentTypes tag, ComponentTypes propertyName, ValueDictionary properties);

    void VisitPointerMarker();

    void VisitSimpleMarker();

    /// <summary>Shows the text the bytes encode.</summary>
    void ShowText(ByteSequenceReader bytes);

    /// <summary>Takes the data of an inline image.</summary>
    void EndInlineImage(IReadOnlyList<byte> data);

    /// <summary>The current point, when there is one.</summary>
    Point2D2? __n37f2caf3283b20815039bda0();

    void __n630ef6aaaa347af730a4e9a7(Point2D2 point);
}

/// <summary>
/// The graphics state an operation reads or changes.
/// </summary>
internal interface VisitorGraphicsState
{
    /// <summary>The non-stroking colour.</summary>
    VisitorColor GetFillColor();

    /// <summary>The stroking colour.</summary>
    VisitorColor otq();
}

/// <summary>
/// One colour of the graphics state.
/// </summary>
internal interface VisitorColor
{
    void SetRgb(decimal red, decimal green, decimal blue);

    void SetColorSpace(ComponentTypes space, ValueDictionary resources);

    void __ndcaefd9d9b6c729d75bca867(decimal cyan, decimal magenta, decimal yellow, decimal black);

    void __ne8b5214601cfc98610952b9c(decimal cyan, decimal magenta, decimal yellow, decimal black);
}

/// <summary>
/// The text and line matrices of the text object being written.
/// </summary>
internal interface VisitorTextState
{
    Catalog GetLineMatrix();

    void SetLineMatrix(Catalog matrix);

    void SetTextMatrix(Catalog matrix);

    /// <summary>Sets the text matrix.</summary>
    void zkv(Catalog matrix);

    /// <summary>Sets the line matrix.</summary>
    void zkx(Catalog matrix);
}

/// <summary>
/// The settings a page is read with.
/// </summary>
internal interface VisitorSettings
{
    VisitorPhysics GetPhysics();
}

/// <summary>
/// The settings of the physical simulation a page's operations drive.
/// </summary>
internal interface VisitorPhysics
{
    void SetGravity(decimal amount);
}
