/*
 * Walks the edges around a vertex of a ContourData mesh, whose vertices the constructor maps,
 * yielding their previous vertices or their cells. Both iterators share the edges list, which is
 * filled on the first MoveNext, so interleaved enumerations on one instance overwrite each other.
 */
#nullable enable
internal sealed class EdgeRing
{
	private System.Collections.Generic.List<Edge3> edges = new System.Collections.Generic.List<Edge3>();

	public EdgeRing(ContourData model)
	{
		model.MapVertices();
	}

	public System.Collections.Generic.IEnumerable<TaggedPlanePoint> EnumerateVertices(TaggedPlanePoint vertex)
	{ //points around a vertex (iterator)
		CollectEdges(vertex, true);

		foreach (Edge3 edge in edges) {
			yield return edge.GetPreviousVertex();
		}
	}

	public System.Collections.Generic.IEnumerable<IIndexedValues> EnumerateSegments(TaggedPlanePoint vertex)
	{
		CollectEdges(vertex, false);
		foreach (Edge3 edge in edges) {
			yield return edge.Cell;
		}
	}

	private void CollectEdges(TaggedPlanePoint vertex, bool includeLast)
	{
		edges.Clear();

		Edge3 qe = vertex.tag;
		Edge3 qe2, qe3;

		qe2 = default(Edge3);
		qe3 = default(Edge3);

		qe.CopyTo(ref qe2);

		while (qe2.Cell.level != - 1) {
			edges.Add(qe2);
			qe2.CopyTo(ref qe3);
			qe2.RotatePreviousTwin();

			if (qe2.IsSameEdge(qe)) {
				break;
			}

		}

		// Level -1 stopped the forward walk, so the fan is open: optionally append the far
		// neighbour, then walk backward from the start edge, inserting at the front to keep the
		// order.
		if (qe2.Cell.level == - 1) {
			qe.CopyTo(ref qe2);

			if (includeLast) {
				qe3.RotateNext();
				edges.Add(qe3);
			}

			qe2.TwinThenNext();

			while (qe2.Cell.level != - 1) {
				edges.Insert(0, qe2);
				qe2.TwinThenNext();

				if (qe2.IsSameEdge(qe)) {
					break;
				}
			}
		}
	}
}
