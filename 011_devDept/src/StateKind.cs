/// <summary>
/// The form a STEP B-spline curve record was read in: not yet known, with its knots, or the
/// alternate (complex entity) form.
/// </summary>
internal enum StateKind
{
	None,
	WithKnots,
	Alternate,
}
