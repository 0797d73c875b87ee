/// <summary>
/// Works on the fan of cells around one chosen vertex. Select must come first: it stores the vertex
/// and its sample, then rebuilds the fan rows. Locate finds the fan cell for a point and turns its
/// three coordinates into a scale and two clamped parameters. It blends the samples of the cell's
/// other three nodes and sets up the interpolator from the vertex's sample to that blend.
/// TryEvaluate passes t times that scale to the interpolator.
/// </summary>
internal sealed class TriangleLocator
{
	private readonly Context2 context;
	private readonly BoundedWork samples;
	private uint currentVertex;
	private double scale;
	private bool hasResult;
	private readonly TetraElement element = new TetraElement();
	private PixelGrid cells = new PixelGrid();
	private Sample origin = new Sample();
	private Sample.Interpolator interpolator = new Sample.Interpolator();

	public TriangleLocator(Context2 context, BoundedWork samples)
	{
		this.context = context;
		this.samples = samples;
		// uint.MaxValue marks that no vertex has been selected yet.
		currentVertex = uint.MaxValue;
		scale = 0d;
		hasResult = false;
	}

	public void Select(uint vertex, PixelGrid elements)
	{
		currentVertex = vertex;
		samples.CopyValueTo(vertex, origin);
		scale = 0d;
		hasResult = false;
		// Each call rebuilds the fan from the given elements, so cells from a previous vertex are
		// discarded.
		BuildFan(vertex, elements, cells);
	}

	public bool Locate(double[] point)
	{
		uint cell = FindStartCell(point);
		Sample first = new Sample();
		Sample second = new Sample();
		Sample third = new Sample();
		Sample target = new Sample();
		double u = 0d;
		double v = 0d;
		double[] coordinates = new double[3];
		scale = 0d;
		hasResult = false;

		// With no start cell, returns false with scale 0 and no result, so TryEvaluate then fails.
		if (cell == uint.MaxValue)
		{
			return false;
		}

		uint offset = cells.RowOffset(cell);
		TetraElement.CosNodalNormal(context, offset, cells, point, coordinates);
		// scale is 1 minus the first coordinate, and the other two are divided by it to give u and
		// v. For example, (0.5, 0.25, 0.25) gives scale 0.5, u 0.5 and v 0.5. When scale is not
		// positive, u and v stay 0.
		scale = 1d - coordinates[0];
		if (scale > 0d)
		{
			double inverse = 1d / scale;
			u = coordinates[1] * inverse;
			v = coordinates[2] * inverse;
		}

		if (u < 0d)
		{
			u = 0d;
		}
		else if (u > 1d)
		{
			u = 1d;
		}

		if (v < 0d)
		{
			v = 0d;
		}
		else if (v > 1d)
		{
			v = 1d;
		}

		// Entries 1 to 3 of the cell row are the non-vertex nodes whose samples are blended at (u,
		// v). The interpolator is set up only if that blend succeeds.
		samples.CopyValueTo(cells.GetValueAt(offset + 1u), first);
		samples.CopyValueTo(cells.GetValueAt(offset + 2u), second);
		samples.CopyValueTo(cells.GetValueAt(offset + 3u), third);
		hasResult = Sample.Interpolate(u, v, first, second, third, target);
		if (hasResult)
		{
			hasResult = interpolator.Setup(origin, target);
		}
		return hasResult;
	}

	public bool TryEvaluate(double t, Sample result)
	{
		// Fails unless Locate succeeded and t * scale is at most 1. With scale 0.5, any t up to 2
		// is evaluated at t * 0.5.
		bool found = hasResult && t * scale <= 1d;
		if (found)
		{
			found = interpolator.Evaluate(t * scale, result);
		}
		return found;
	}

	/// <summary>
	/// For each element, the selected vertex's local index picks a face node list. A three-node
	/// face gives one row: vertex plus nodes 0, 2, 1. A four-node face is split into two rows:
	/// vertex with 0, 1, 2, and vertex with 0, 2, 3.
	/// </summary>
	private void BuildFan(uint vertex, PixelGrid source, PixelGrid target)
	{
		uint count = source.GetHeight();
		uint pitch = source.GetPitch();
		uint offset = source.GetBaseOffset();
		uint[] face = new uint[4];
		ArrayHelpers.FillUintArray(face, uint.MaxValue);
		target.Clear();

		for (uint index = 0u; index < count; index++, offset += pitch)
		{
			uint localVertex = TetraElement.WhichN(vertex, offset, source);
			// Reset on each element so a four-node face from an earlier element is not mistaken
			// for the current one.
			face[3] = uint.MaxValue;
			TetraElement.NodeIndicesFromLocalFaceNumber(localVertex, offset, source, 0u, ref face);
			if (face[3] == uint.MaxValue)
			{
				target.MatchesMask(new uint[] { vertex, face[0], face[2], face[1] }, 1u);
			}
			else
			{
				target.MatchesMask(new uint[] { vertex, face[0], face[1], face[2] }, 1u);
				target.MatchesMask(new uint[] { vertex, face[0], face[2], face[3] }, 1u);
			}
		}
	}

	private uint FindStartCell(double[] point)
	{
		// The start cell comes from PathSearch over the fan rows with tolerance 1e-10; Locate
		// treats uint.MaxValue as no cell.
		return PathSearch.FindUnreachableStart(context, cells, point, 1e-10, element, new ElementFilter());
	}
}
