/*
 * Holds a closed polygon of TaggedPlanePoint vertices, stored without a repeated closing point. It
 * can turn the polygon into PairNode edges that share one tag, or find a point inside it.
 * FindInteriorPoint either averages the vertices or searches near each vertex, testing candidates
 * against the bounding box, an even-odd crossing test and a boundary distance check.
 */
#nullable enable
internal sealed class ModelNode2
{
	private int pairTag;
	private bool useCentroid;
	private System.Collections.Generic.List<TaggedPlanePoint> points;

	public ModelNode2(System.Collections.Generic.IEnumerable<TaggedPlanePoint> source) : this(source, 0, false) {
	}

	public ModelNode2(System.Collections.Generic.IEnumerable<TaggedPlanePoint> source, int tag) : this(source, tag, false) {
	}

	public ModelNode2(System.Collections.Generic.IEnumerable<TaggedPlanePoint> source, int tag, bool centroid) {
		Initialize(source);
		pairTag = tag;
		useCentroid = centroid;
	}

	public System.Collections.Generic.List<TaggedPlanePoint> GetPoints() {
		return points;
	}

	public void SetPoints(System.Collections.Generic.List<TaggedPlanePoint> value) {
		points = value;
	}

	public System.Collections.Generic.List<IElementSource> GetEdges() {
		var vertices = new System.Collections.Generic.List<IElementSource>();
		System.Collections.Generic.List<TaggedPlanePoint> list = GetPoints();
		int last = list.Count - 1;

		for (int i = 0; i < last; i++) {
			vertices.Add(new PairNode(list[i], list[i + 1], pairTag));
		}

		// The closing edge from the last point back to the first completes the ring: points a, b,
		// c give (a,b), (b,c), (c,a).
		vertices.Add(new PairNode(list[last], list[0], pairTag));

		return vertices;
	}

	public PlanePoint FindInteriorPoint(int steps, double tolerance) {
		// The vertex average is returned without checking that it lies inside the polygon.
		if (useCentroid) {
			var vertexCount = GetPoints().Count;
			var centroid = new PlanePoint(0d, 0d);
			for (int i = 0; i < vertexCount; i++) {
				centroid.X += GetPoints()[i].X;
				centroid.Y += GetPoints()[i].Y;
			}
			centroid.X /= vertexCount;
			centroid.Y /= vertexCount;
			return centroid;
		}

		return SearchInteriorPoint(GetPoints(), steps, tolerance);
	}

	private void Initialize(System.Collections.Generic.IEnumerable<TaggedPlanePoint> source) {
		SetPoints(new System.Collections.Generic.List<TaggedPlanePoint>(source));

		int index = GetPoints().Count - 1;
		// Dropping a repeated closing point avoids a zero-length closing edge; an empty source
		// makes the [0] index throw.
		if (GetPoints()[0] == GetPoints()[index]) {
			GetPoints().RemoveAt(index);
		}
	}

	private static PlanePoint SearchInteriorPoint(System.Collections.Generic.List<TaggedPlanePoint> polygon, int steps, double tolerance) {
		PlanePoint candidate;

		double last, dy, dx, eps;
		PlanePoint v0, v1, v2;
		int i;
		BoundingBox2D bounds;
		StrategyFactory strategy;

		bounds = new BoundingBox2D();
		bounds.Extend(polygon);

		int count = polygon.Count;

		candidate = new PlanePoint();

		strategy = new StrategyFactory();

		v0 = polygon[0];
		v1 = polygon[1];

		// For each vertex v1 with neighbours v0 and v2, dy carries the x offset and dx the y
		// offset of the search direction. That direction is perpendicular to v0→v2 when the three
		// points are nearly collinear, and otherwise toward the midpoint of v0 and v2. For the
		// square (0,0),(2,0),(2,2),(0,2), the first vertex tried is (2,0), the offset is (-1,1),
		// and (1,1) is returned at once.
		for (i = 0; i < count; i++) {
			v2 = polygon[(i + 2) % count];

			double cx = v1.X;
			double cy = v1.Y;

			last = strategy.TriangleArea(v0, v1, v2);
			if (System.Math.Abs(last) < tolerance) {
				dy = (v2.Y - v0.Y) / 2.0;
				dx = (v0.X - v2.X) / 2.0;
			} else {
				dy = (v0.X + v2.X) / 2.0 - cx;
				dx = (v0.Y + v2.Y) / 2.0 - cy;
			}

			v0 = v1;
			v1 = v2;

			eps = 1.0;

			// Both sides of the vertex are tried, halving the step up to steps times; if no vertex
			// yields a point, the method throws.
			for (int j = 0; j < steps; j++) {
				candidate.X = cx + dy * eps;
				candidate.Y = cy + dx * eps;

				if (bounds.Contains(candidate) && IsInside(candidate, polygon) && !IsOnBoundary(candidate, polygon, 1e-12)) {
					return candidate;
				}

				candidate.X = cx - dy * eps;
				candidate.Y = cy - dx * eps;

				if (bounds.Contains(candidate) && IsInside(candidate, polygon) && !IsOnBoundary(candidate, polygon, 1e-12)) {
					return candidate;
				}

				eps /= 2.0;
			}
		}

		throw (new System.Exception());
	}

	private static bool IsInside(PlanePoint point, System.Collections.Generic.List<TaggedPlanePoint> polygon) {
		int count, j;
		double y;
		bool isInside = false;
		double x = point.X;
		y = point.Y;
		int polyN = polygon.Count;
		count = 0;
		j = polyN - 1;

		for (; count < polyN; count++) {
			// Half-open comparisons count a vertex lying on the ray once and skip horizontal
			// edges, so the division never has a zero denominator; each crossing left of x flips
			// isInside.
			if ((polygon[count].Y < y) && (polygon[j].Y >= y) || ((polygon[j].Y < y) && (polygon[count].Y >= y))) {
				if ((polygon[count].X <= x) || (polygon[j].X <= x)) {
					isInside ^= (polygon[count].X + (y - polygon[count].Y) / (polygon[j].Y - polygon[count].Y) * (polygon[j].X - polygon[count].X) < x);
				}
			}
			j = count;
		}

		return isInside;
	}

	private static bool IsOnBoundary(PlanePoint point, System.Collections.Generic.List<TaggedPlanePoint> polygon, double tolerance) {
		int count = polygon.Count;
		int j = count - 1;

		for (int i = 0; i < count; i++) {
			if (NodeFactory.IsOnSegment(polygon[j], polygon[i], point, tolerance)) {
				return true;
			}
			j = i;
		}

		return false;
	}
}
