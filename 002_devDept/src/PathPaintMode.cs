/// <summary>
/// Each clip variant equals its base mode plus 4, for example Fill is 0 and FillClip is 4.
/// </summary>
internal enum PathPaintMode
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
