/*
 * Runs a number of smoothing passes over a tessellation. Each pass moves every node whose owner is
 * in group 0 to the area centroid of the ring around it. The updated vertices, contours and points
 * are then rebuilt into a new mesh through ShapeBuilder, and the mesh builder is reset. After the
 * last pass the result is copied back into the caller's object. The constraint set supplies the
 * geometry factory, and its state factory returns copies of this smoother's cell pool.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot.v2025;

internal sealed class MeshSmoother : IProgressiveLoader
{
	private CellPool state;

	private ConstraintSet constraints;

	private IMeshBuilder meshBuilder;

	private BuildOptions buildOptions;

	public MeshSmoother()
		: this((IMeshBuilder)new ItemPools())
	{
	}

	public MeshSmoother(IMeshBuilder iterativeStrategy)
	{
		meshBuilder = iterativeStrategy;
		state = new CellPool();
		constraints = new ConstraintSet(() => StrategyFactory.Create(), CreateState);
		BuildOptions options = new BuildOptions();
		options.SetEnabled(true);
		buildOptions = options;
	}

	public MeshSmoother(IMeshBuilder iterativeStrategy, ConstraintSet processingPipeline)
	{
		meshBuilder = iterativeStrategy;
		constraints = processingPipeline;
		BuildOptions options = new BuildOptions();
		options.SetEnabled(true);
		buildOptions = options;
	}

	public void Smooth(IBodyModel tessellation, IProgress<double>? progress = null)
	{
		// Defaults to 10 passes.
		Smooth(tessellation, 10, progress);
	}

	public void Smooth(IBodyModel tessellation, int iterations, IProgress<double>? progress = null)
	{
		// The tessellation must actually be a ContourData, or this cast throws
		// InvalidCastException.
		ContourData contour = (ContourData)(object)tessellation;
		ShapeBuilder builder = new ShapeBuilder(constraints);
		IPointGeometry context = constraints.GetGeometryFactory().Invoke();
		// The lookup mode is read once from the input's options; the meshes rebuilt in later
		// passes are not consulted.
		buildOptions.Configure(contour.Options.GetLookupMode());
		for (int i = 0; i < iterations; i++)
		{
			SmoothStep(contour, meshBuilder, context, progress, i, iterations);
			contour = (ContourData)(object)builder.BuildMesh((IDocumentModel)BuildGraph(contour), buildOptions);
			meshBuilder.Reset();
		}
		contour.CopyTo((ContourData)(object)tessellation);
	}

	private void SmoothStep(ContourData m, IMeshBuilder strategy, IPointGeometry context, IProgress<double> progress, int current, int steps)
	{
		SmoothingGraph graph = new SmoothingGraph(m, strategy, context);
		for (int i = 0; i < graph.GetNodes().Count; i++)
		{
			NodeCursor node = graph.GetNodes()[i];
			// Only nodes whose owner is in group 0 move; all other nodes keep their positions.
			if (node.Owner.Group == 0)
			{
				ComputeCentroid(node, out var x, out var y);
				node.Owner.X = x;
				node.Owner.Y = y;
			}
			if (progress != null)
			{
				// Progress is the overall fraction done. Pass 2 of 10 at node 50 of 100 reports (2
				// + 0.5) / 10 = 0.25.
				progress.Report((current + (double)(i + 1) / (double)graph.GetNodes().Count) / steps);
			}
		}
	}

	/// <summary>
	/// Shoelace centroid: each edge adds its cross product to the signed area sum and weights the
	/// summed endpoint coordinates by it. For the square (0,0),(1,0),(1,1),(0,1) the area sum is -2
	/// and both coordinate sums are -3, giving -3 / (3 × -2) = 0.5 for x and y. A ring with zero
	/// signed area divides by zero and yields a non-finite coordinate.
	/// </summary>
	private void ComputeCentroid(NodeCursor ch, out double x, out double y)
	{
		Body val;
		double num = 0.0;
		PlanePoint current;
		PlanePoint previous;
		double sumX = 0.0;
		double sumY = 0.0;
		val = ch.GetFirst();
		double num3;
		int num2 = val.GetNext().GetIndex();
		do
		{
			current = val.GetBlock();
			previous = val.GetPrevious().GetBlock();
			num3 = current.X * previous.Y - previous.X * current.Y;
			num += num3;
			sumX += (previous.X + current.X) * num3;
			sumY += (previous.Y + current.Y) * num3;
			val = val.GetNext();
		}
		while (val.GetNext().GetIndex() != num2);
		x = sumX / (3.0 * num);
		y = sumY / (3.0 * num);
	}

	private Graph BuildGraph(ContourData co)
	{
		Graph val = new Graph(co.Vertices.Count);
		foreach (TaggedPlanePoint value in co.Vertices.Values)
		{
			// Edge kinds are cleared before the vertices are added to the new graph.
			value.kind = EdgeKind2.None;
			val.GetElements().Add(value);
		}
		val.GetViews().AddRange((IEnumerable<IElementSource>)co.Contours.Values);
		val.GetPoints().AddRange((IEnumerable<PlanePoint>)co.AddedPoints);
		val.GetSections().AddRange((IEnumerable<WeightedPoint>)co.WeightedPoints);
		return val;
	}

	private CellPool CreateState()
	{
		// Each call returns a copy of the cell pool held by this smoother.
		return state.CreateCopy();
	}
}
