/*
 * Builds half-edge triangles from index triangles and, as each triangle is added, links every edge
 * to an edge running the opposite way between the same two vertices.
 */
using devDept.Geometry;
using System.Collections.Generic;

internal static class TriangleEdgeLinker
{
	private static void ProcessEdge(TriangleEdge line, Dictionary<int, LinkedList<TriangleEdge>> dic)
	{
		// Unpaired edges wait in a list keyed by their start vertex. A new edge V1→V2 looks in
		// V2's list for an edge ending at V1, links both through NeighborA and removes both; edges
		// that find no partner stay unlinked.
		if (!dic.ContainsKey(line.V1)) dic[line.V1] = new LinkedList<TriangleEdge>();
		dic[line.V1].AddLast(line);
		if (!dic.ContainsKey(line.V2)) return;
		TriangleEdge pair = null;
		for (var element = dic[line.V2].First; pair == null && element != null; element = element.Next) if (element.Value.V2 == line.V1) pair = element.Value;
		if (pair == null) return;
		pair.NeighborA = line;
		line.NeighborA = pair;
		dic[line.V1].Remove(line);
		dic[line.V2].Remove(pair);
	}
	internal static HalfEdgeTriangle[] BuildTriangleLinks(IList<IndexTriangle> indexTriangles)
	{
		var newtri = new HalfEdgeTriangle[indexTriangles.Count];
		var lineDic = new Dictionary<int, LinkedList<TriangleEdge>>();
		for (var i = 0; i < indexTriangles.Count; i++)
		{
			newtri[i] = new HalfEdgeTriangle(indexTriangles[i]);
			ProcessEdge(newtri[i].EdgeAB, lineDic);
			ProcessEdge(newtri[i].EdgeBC, lineDic);
			ProcessEdge(newtri[i].EdgeCA, lineDic);
		}
		return newtri;
	}
}
