/// <summary>
/// Maps a ComponentTypes name onto the matching AnnotationKind so callers can switch on an enum
/// instead of comparing names. Each test compares the GetValue result of the argument with that of
/// a known ComponentTypes constant, in a fixed order, and the first equal pair decides the result.
/// Any value that matches no branch falls through to AnnotationKind.Other.
/// </summary>
internal static class AnnotationExtensions {
    /// <summary>
    /// Matching uses == on the GetValue results rather than on the ComponentTypes instances
    /// themselves. A separately built ComponentTypes therefore still maps correctly as long as its
    /// value equals one of the constants.
    /// </summary>
    public static AnnotationKind ToAnnotationKind(this ComponentTypes type) {
        if (type.GetValue() == ComponentTypes.Text.GetValue()) {
            return AnnotationKind.Text;
        }
        if (type.GetValue() == ComponentTypes.Link.GetValue()) {
            return AnnotationKind.Link;
        }
        if (type.GetValue() == ComponentTypes.FreeText.GetValue()) {
            return AnnotationKind.FreeText;
        }
        if (type.GetValue() == ComponentTypes.Line.GetValue()) {
            return AnnotationKind.Line;
        }
        if (type.GetValue() == ComponentTypes.Square.GetValue()) {
            return AnnotationKind.Square;
        }
        if (type.GetValue() == ComponentTypes.Circle.GetValue()) {
            return AnnotationKind.Circle;
        }
        if (type.GetValue() == ComponentTypes.Polygon.GetValue()) {
            return AnnotationKind.Polygon;
        }
        if (type.GetValue() == ComponentTypes.PolyLine.GetValue()) {
            return AnnotationKind.PolyLine;
        }
        if (type.GetValue() == ComponentTypes.Highlight.GetValue()) {
            return AnnotationKind.Highlight;
        }
        if (type.GetValue() == ComponentTypes.Underline.GetValue()) {
            return AnnotationKind.Underline;
        }
        if (type.GetValue() == ComponentTypes.Squiggly.GetValue()) {
            return AnnotationKind.Squiggly;
        }
        if (type.GetValue() == ComponentTypes.StrikeOut.GetValue()) {
            return AnnotationKind.StrikeOut;
        }
        if (type.GetValue() == ComponentTypes.Stamp.GetValue()) {
            return AnnotationKind.Stamp;
        }
        if (type.GetValue() == ComponentTypes.Caret.GetValue()) {
            return AnnotationKind.Caret;
        }
        if (type.GetValue() == ComponentTypes.Ink.GetValue()) {
            return AnnotationKind.Ink;
        }
        if (type.GetValue() == ComponentTypes.Popup.GetValue()) {
            return AnnotationKind.Popup;
        }
        if (type.GetValue() == ComponentTypes.FileAttachment.GetValue()) {
            return AnnotationKind.FileAttachment;
        }
        if (type.GetValue() == ComponentTypes.Sound.GetValue()) {
            return AnnotationKind.Sound;
        }
        if (type.GetValue() == ComponentTypes.Movie.GetValue()) {
            return AnnotationKind.Movie;
        }
        if (type.GetValue() == ComponentTypes.Widget.GetValue()) {
            return AnnotationKind.Widget;
        }
        if (type.GetValue() == ComponentTypes.Screen.GetValue()) {
            return AnnotationKind.Screen;
        }
        if (type.GetValue() == ComponentTypes.PrinterMark.GetValue()) {
            return AnnotationKind.PrinterMark;
        }
        if (type.GetValue() == ComponentTypes.TrapNet.GetValue()) {
            return AnnotationKind.TrapNet;
        }
        if (type.GetValue() == ComponentTypes.Watermark.GetValue()) {
            return AnnotationKind.Watermark;
        }
        // This is the only branch whose enum member has a different name from the constant,
        // Artwork3D for ThreeD. Every other branch uses the same name on both sides.
        if (type.GetValue() == ComponentTypes.ThreeD.GetValue()) {
            return AnnotationKind.Artwork3D;
        }
        // Reached for any value matching none of the branches above, so an unlisted name maps to
        // Other instead of throwing. Supporting a new kind needs its own branch above this line.
        return AnnotationKind.Other;
    }
}
