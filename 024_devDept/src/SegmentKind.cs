/// <summary>
/// The way a run of text reads along its baseline.
/// </summary>
internal enum SegmentKind
{
    Unknown,
    LeftToRight,
    RightToLeft,
    BottomToTop,
    TopToBottom
}
