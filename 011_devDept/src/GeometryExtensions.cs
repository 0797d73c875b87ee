/// <summary>
/// Extension helpers. The Build overloads pass a document model to BuildMesh on a new ShapeBuilder,
/// with null for any options left out and an optional factory handed to the builder's constructor.
/// Other helpers run 2D tests on three-point shapes read through GetPoint(0) to GetPoint(2).
/// </summary>
internal static class GeometryExtensions
{
	public static IBodyModel Build(this IDocumentModel model)
	{
		return new ShapeBuilder().BuildMesh(model, null, null);
	}

	public static IBodyModel Build(this IDocumentModel model, BuildOptions options)
	{
		return new ShapeBuilder().BuildMesh(model, options, null);
	}

	public static IBodyModel Build(this IDocumentModel model, ScanOptions scan)
	{
		return new ShapeBuilder().BuildMesh(model, null, scan);
	}

	public static IBodyModel Build(this IDocumentModel model, BuildOptions options, ScanOptions scan)
	{
		return new ShapeBuilder().BuildMesh(model, options, scan);
	}

	public static IBodyModel Build(this IDocumentModel model, BuildOptions options, ScanOptions scan, IBodyFactory factory)
	{
		return new ShapeBuilder(factory).BuildMesh(model, options, scan);
	}

	public static bool ContainsPoint(this IIndexedValues tri, PlanePoint pt)
	{
		return tri.ContainsPoint(pt.GetX(), pt.GetY());
	}
	/// <summary>
	/// Barycentric test: s and t weight the edges a→b and a→c and are found with perpendicular dot
	/// products; the point counts as inside, edges included, when both weights are non-negative and
	/// sum to at most 1. For a (0,0), b (1,0), c (0,1) and point (0.25, 0.25), s = 0.25 and t =
	/// 0.25, so it returns true. A degenerate triangle gives zero denominators, and the resulting
	/// infinite or NaN weights always fail the test.
	/// </summary>
	public static bool ContainsPoint(this IIndexedValues tri, double x, double y)
	{
		var a = tri.GetPoint(0);

		PlanePoint v0, v1;
		var b = tri.GetPoint(1);
		var c = tri.GetPoint(2);

		v0 = new PlanePoint(b.GetX() - a.GetX(), b.GetY() - a.GetY());
		v1 = new PlanePoint(c.GetX() - a.GetX(), c.GetY() - a.GetY());

		var newVec = new PlanePoint(x - a.GetX(), y - a.GetY());

		var vec1 = new PlanePoint(-v0.GetY(), v0.GetX());
		var vec2 = new PlanePoint(-v1.GetY(), v1.GetX());

		var s = Dot(newVec, vec2) / Dot(v0, vec2);
		var t = Dot(newVec, vec1) / Dot(v1, vec1);

		if ((s >= 0) && (t >= 0) && (s + t <= 1))
			return true;

		return false;
	}

	public static BoundingBox2D ToPolyline(this IIndexedValues tri)
	{
		// Extends a BoundingBox2D by the three points and returns the box.
		var vs = new BoundingBox2D();

		for (int i = 0; i < 3; i++)
			vs.Extend(tri.GetPoint(i));
		return vs;
	}

	internal static double Dot(PlanePoint vec0, PlanePoint vec1)
	{
		return vec0.GetX() * vec1.GetX() + vec0.GetY() * vec1.GetY();
	}
}
