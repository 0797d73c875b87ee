/// <summary>
/// Marks where something lies relative to two axes: before, after, or none.
/// </summary>
internal enum AxisPosition
{
	None,
	Axis1Before,
	Axis1After,
	Axis2Before,
	Axis2After
}
