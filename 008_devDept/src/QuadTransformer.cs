/// <summary>
/// Maps the four corners of a PdfRectangle through three Catalog transforms in the order first,
/// second, third. Each corner is transformed independently, and a new rectangle is built from the
/// four results, so it need not stay axis-aligned. Order matters: shifting by row2col0 5 and then
/// doubling with row0col0 2 sends (1,2) to (6,2) and then to (12,4).
/// </summary>
internal static class QuadTransformer
{
	public static PdfRectangle TransformQuad(Catalog first, Catalog second, Catalog third, PdfRectangle quad)
	{
		Point2 corner1 = quad.TopLeft;
		Point2 corner2 = quad.TopRight;
		Point2 corner3 = quad.BottomLeft;
		Point2 corner4 = quad.BottomRight;
		double x1 = corner1.X;
		double y1 = corner1.Y;
		double x2 = corner2.X;
		double y2 = corner2.Y;
		double x3 = corner3.X;
		double y3 = corner3.Y;
		double x4 = corner4.X;
		double y4 = corner4.Y;
		Catalog[] transforms = { first, second, third };
		foreach (Catalog transform in transforms)
		{
			ApplyTransform(transform, ref x1, ref y1);
			ApplyTransform(transform, ref x2, ref y2);
			ApplyTransform(transform, ref x3, ref y3);
			ApplyTransform(transform, ref x4, ref y4);
		}
		return new PdfRectangle(new Point2(x1, y1), new Point2(x2, y2), new Point2(x3, y3), new Point2(x4, y4));
	}

	private static void ApplyTransform(Catalog transform, ref double x, ref double y)
	{
		// Affine map: row0col0, row1col0, row0col1 and row1col1 are the linear part and row2col0, row2col1 the shift; with
		// identity and row2col0 5, (1,2) becomes (6,2).
		double newX = transform.row0col0 * x + transform.row1col0 * y + transform.row2col0;
		double newY = transform.row0col1 * x + transform.row1col1 * y + transform.row2col1;
		x = newX;
		y = newY;
	}
}
