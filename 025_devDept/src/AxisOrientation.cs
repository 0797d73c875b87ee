/// <summary>
/// Direction of the axis-aligned line a LineIntersector cuts with: Horizontal is the line
/// y = Offset, Vertical the line x = Offset.
/// </summary>
internal enum AxisOrientation
{
	Horizontal,
	Vertical
}
