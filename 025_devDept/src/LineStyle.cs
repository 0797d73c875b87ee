/// <summary>
/// A plain data record for a line style, with no behavior beyond creating a new bxl for Dimensions.
/// </summary>
internal sealed class LineStyle
{
	public double Thickness;

	public ushort Pattern;

	public BlockInfo Color;

	public double OffsetX;

	public double OffsetY;

	public double Length;

	public double Angle;

	public ushort Weight;

	public string Name;

	public bxl Dimensions = new bxl();
}
