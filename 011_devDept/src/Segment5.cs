/// <summary>
/// Holds start and end vectors, a length, a curvature and a MaterialDesc.
/// </summary>
internal sealed class Segment5
{
	public MaterialDesc Extent;

	public Vector33 Start;

	public Vector33 End;

	public double Length;

	public double Curvature;
}
