/// <summary>
/// Paint modes; each Clip value equals its non-clip counterpart plus 4.
/// </summary>
internal enum PaintMode
{
    Fill = 0,
    Stroke = 1,
    FillThenStroke = 2,
    Neither = 3,
    FillClip = 4,
    StrokeClip = 5,
    FillThenStrokeClip = 6,
    NeitherClip = 7,
}
