/// <summary>
/// How a HyperlinkLabel treats its text. HTML turns AutoEllipsis on (single line with an end
/// ellipsis); Multiline is set by the confirmation page for its message.
/// </summary>
internal enum LabelTextMode
{
    None,
    HTML,
    Multiline
}
