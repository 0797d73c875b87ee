/// <summary>
/// Paint modes 0 to 7; each Clip member equals its plain counterpart plus 4.
/// </summary>
internal enum PaintMode
{
	Fill,
	Stroke,
	FillThenStroke,
	Neither,
	FillClip,
	StrokeClip,
	FillThenStrokeClip,
	NeitherClip
}
