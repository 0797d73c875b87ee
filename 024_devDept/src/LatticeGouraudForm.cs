/// <summary>Render data of a lattice form drawn with Gouraud shading.</summary>
internal sealed class LatticeGouraudForm : ColorTransformBase
{
	/// <summary>
	/// Orders along the three lattice directions, stored as given with no range check.
	/// </summary>
	private readonly int orderU;
	private readonly int orderV;
	private readonly int orderW;
	private readonly double[] knots;
	private readonly Brush3[] brushes;

	/// <summary>
	/// The shading kind is fixed for this class; the dictionary comes from the cached value, and
	/// the knot and brush arrays are kept by reference, so later changes to them by the caller show
	/// here.
	/// </summary>
	public LatticeGouraudForm(bool visible, CachedValue cached, BindingResult binding, RotatedRectangle? bounds, double[] values, int orderU, int orderV, int orderW, double[] knots, Brush3[] brushes)
		: base(ShadingKind.LatticeFormGouraud, visible, cached.GetDictionary(), binding, bounds, values)
	{
		this.orderU = orderU;
		this.orderV = orderV;
		this.orderW = orderW;
		this.knots = knots;
		this.brushes = brushes;
	}

	public int GetOrderU()
	{
		return orderU;
	}

	public int GetOrderV()
	{
		return orderV;
	}

	public int GetOrderW()
	{
		return orderW;
	}

	public double[] GetKnots()
	{
		return knots;
	}

	/// <summary>
	/// Hands back the brush array given to the constructor, not a copy.
	/// </summary>
	public override Brush3[] GetTransforms()
	{
		return brushes;
	}
}
