/// <summary>
/// Combines planar contours with boolean operations (union, difference, intersection, xor) and a
/// split mode that groups the pieces into outer and inner contours. Combine first computes a
/// PairingResult of contact points between the two sets. A resolver for each operation then either
/// decides from start-point wire tests when there are no links, or builds a segment graph. In that
/// graph, TraceChains cuts each contour at its hits into open chains, filtered by a mode string and
/// a midpoint test. BuildSegmentGraph gathers these chains with the pairing's leftovers into a
/// PathSet laid out in index ranges. TraverseRegions then joins chains whose start points fall
/// within 0.0001 of a chain tail into closed contours.
/// </summary>
internal sealed class ContourBoolean {
	/// <summary>
	/// Empties the userData of every segment that VerticesCopy returns for the contour;
	/// LinkSharedVertices writes cross-references into userData, and this removes them.
	/// </summary>
	private static void ClearLinks(Contour contour) {
		foreach (BulgedSegment segment in contour.VerticesCopy()) {
			segment.userData.Clear();
		}
	}

	/// <summary>
	/// Wraps each contour in a one-element array, runs the list overload and returns its first
	/// group; the separated flag is dropped.
	/// </summary>
	internal static CurvePair Combine(Contour first, Contour second, OperationKind operation) {
		bool separated;
		return Combine(new Contour[] { first }, new Contour[] { second }, operation, out separated)[0];
	}

	/// <summary>
	/// Only Split reads more than first[0] and second[0]; the other operations resolve the two lead
	/// contours. The last argument to PairingResult.Compute is true for every operation except
	/// Split.
	/// </summary>
	internal static System.Collections.Generic.List<CurvePair> Combine(System.Collections.Generic.IList<Contour> first, System.Collections.Generic.IList<Contour> second, OperationKind operation, out bool separated) {
		System.Collections.Generic.List<Contour> outer;
		System.Collections.Generic.List<Contour> inner;
		System.Collections.Generic.List<CurvePair> groups = new System.Collections.Generic.List<CurvePair>();
		CurvePair pair = new CurvePair();
		// Starts true; only the Split branch can change it, through BuildSeparatedChains, the
		// empty-result exit and GroupByOuter.
		separated = true;
		BoundaryPath[] boundaries = Contour.ToCurveBoundaries(first, true);
		// Read only by Split: a negative signed area for first[0] swaps which side of splitPair is
		// treated as outer.
		bool firstNegative = Contour.Area(first[0]) < 0.0;
		bool[] firstMatched;
		bool[] secondMatched;
		// firstMatched and secondMatched hold one flag per input contour, and the Split helpers
		// read them by the same index as first and second.
		PairingResult pairing = PairingResult.Compute(first, second, boundaries, operation != OperationKind.Split, out firstMatched, out secondMatched);
		CurvePair splitPair = new CurvePair();
		switch (operation) {
		case OperationKind.Union:
			ResolveUnion(pairing, pair, first[0], second[0]);
			break;
		case OperationKind.Difference:
			ResolveDifference(pairing, pair, first[0], second[0]);
			break;
		case OperationKind.Intersection:
			ResolveIntersection(pairing, pair, first[0], second[0]);
			break;
		case OperationKind.Xor:
			ResolveXor(pairing, pair, first[0], second[0]);
			break;
		case OperationKind.Split:
			// Fills splitPair with closed chains sorted by area sign, and sets separated to
			// whether any traversal closed a contour.
			BuildSeparatedChains(pairing, splitPair, first, second, out separated);
			outer = new System.Collections.Generic.List<Contour>();
			inner = new System.Collections.Generic.List<Contour>();
			// Example: if first[0] has area -10, the right curves become the outers and the left
			// curves become the holes.
			if (firstNegative) {
				outer.AddRange(splitPair.RightCurves);
				inner.AddRange(splitPair.LeftCurves);
			}
			else {
				outer.AddRange(splitPair.LeftCurves);
				inner.AddRange(splitPair.RightCurves);
			}
			// Adds unmatched closed second contours whose start touches first[0]: those with
			// positive area go to outer, the others to inner.
			SortSecondContours(second, first[0], secondMatched, outer, inner, out var noCandidates, out var anyPositive);
			// noCandidates stays true only when every second contour is both unmatched and open,
			// or when second is empty; then an empty list is returned with separated false.
			if (noCandidates) {
				separated = false;
				return new System.Collections.Generic.List<CurvePair>();
			}
			// first[0] may be inserted at index 0 of outer, and that position is what
			// SelectIndependentOuters checks when firstAdded is true.
			MergeFirstContours(first, anyPositive, firstMatched, outer, inner, out var firstAdded);
			bool[] keep = SelectIndependentOuters(outer, inner, firstAdded);
			groups = GroupByOuter(outer, inner, keep, ref separated);
			break;
		}
		if (operation == OperationKind.Split) {
			return groups;
		}
		// Non-split operations clear the links on both lead contours before returning their single
		// pair.
		ClearLinks(first[0]);
		ClearLinks(second[0]);
		return new System.Collections.Generic.List<CurvePair> { pair };
	}

	/// <summary>
	/// first[0] becomes the leading outer only when no unmatched closed second contour has positive
	/// area and first[0] is itself unmatched. Every other unmatched first contour, from index 1 on,
	/// is added as an inner. matched must have one entry per first contour.
	/// </summary>
	private static void MergeFirstContours(System.Collections.Generic.IList<Contour> first, bool anyPositive, bool[] matched, System.Collections.Generic.List<Contour> outer, System.Collections.Generic.List<Contour> inner, out bool firstAdded) {
		firstAdded = !anyPositive && !matched[0];
		if (firstAdded) {
			outer.Insert(0, first[0]);
		}
		for (int i = 1; i < matched.Length; i++) {
			if (!matched[i]) {
				inner.Add(first[i]);
			}
		}
	}

	/// <summary>
	/// anyPositive counts every unmatched closed contour with positive area, whether or not its
	/// start touches outerFirst; the touch test only decides whether the contour is added. Example:
	/// for a single open unmatched contour, both flags keep their initial values (false and true).
	/// </summary>
	private static void SortSecondContours(System.Collections.Generic.IList<Contour> second, Contour outerFirst, bool[] matched, System.Collections.Generic.List<Contour> outer, System.Collections.Generic.List<Contour> inner, out bool noCandidates, out bool anyPositive) {
		anyPositive = false;
		noCandidates = true;
		for (int i = 0; i < matched.Length; i++) {
			if (!matched[i]) {
				if (second[i].IsClosed()) {
					noCandidates = false;
					bool inside = StartTouchesOther(second[i], outerFirst);
					bool positive = Contour.Area(second[i]) > 0.0;
					anyPositive |= positive;
					if (inside) {
						if (positive) {
							outer.Add(second[i]);
						}
						else {
							inner.Add(second[i]);
						}
					}
				}
			}
			else {
				noCandidates = false;
			}
		}
	}

	/// <summary>
	/// Puts every kept outer into the LeftCurves of one shared CurvePair. Each inner goes to the
	/// first kept outer, in list order, whose wire its start point touches; used stops an inner
	/// from being assigned twice, and an inner that touches no kept outer is dropped. The returned
	/// list always holds exactly one pair, and separated is set true once any outer is kept.
	/// </summary>
	private static System.Collections.Generic.List<CurvePair> GroupByOuter(System.Collections.Generic.IList<Contour> outer, System.Collections.Generic.IList<Contour> inner, bool[] keep, ref bool separated) {
		System.Collections.Generic.List<CurvePair> groups = new System.Collections.Generic.List<CurvePair>();
		CurvePair pair = new CurvePair();
		bool[] used = new bool[inner.Count];
		for (int i = 0; i < outer.Count; i++) {
			if (!keep[i]) {
				continue;
			}
			separated = true;
			pair.LeftCurves.Add(outer[i]);
			for (int j = 0; j < inner.Count; j++) {
				if (!used[j] && StartTouchesOther(inner[j], outer[i])) {
					pair.RightCurves.Add(inner[j]);
					used[j] = true;
				}
			}
		}
		groups.Add(pair);
		return groups;
	}

	/// <summary>
	/// Starting from all true, compares every pair of outers. An outer whose every vertex origin
	/// hits the other outer's wire is dropped, so if two outers cover each other, both are dropped.
	/// When firstAdded is true, index 0 is left out of the pairwise loop and CheckFirstContains
	/// decides it instead.
	/// </summary>
	private static bool[] SelectIndependentOuters(System.Collections.Generic.IList<Contour> outer, System.Collections.Generic.IList<Contour> inner, bool firstAdded) {
		bool[] keep = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(true, outer.Count));
		int start = 0;
		if (firstAdded) {
			CheckFirstContains(outer, inner, keep);
			start = 1;
		}
		for (int i = start; i < outer.Count; i++) {
			for (int j = i + 1; j < outer.Count; j++) {
				keep[j] &= !AllPointsOn(outer[j], outer[i]);
				keep[i] &= !AllPointsOn(outer[i], outer[j]);
			}
		}
		return keep;
	}

	/// <summary>
	/// Drops outer[0] when any other outer's start point hits none of the inners. Example: for
	/// outers [F, P1, P2], if P1 starts on hole H and P2 starts on no inner, keep[0] becomes false.
	/// With only F in outer, the loop does not run and F is kept.
	/// </summary>
	private static void CheckFirstContains(System.Collections.Generic.IList<Contour> outer, System.Collections.Generic.IList<Contour> inner, bool[] keep) {
		for (int i = 1; i < outer.Count; i++) {
			bool found = false;
			for (int j = 0; j < inner.Count; j++) {
				if (StartsOnOther(outer[i], inner[j])) {
					found = true;
					break;
				}
			}
			if (!found) {
				keep[0] = false;
			}
		}
	}

	/// <summary>
	/// True when CountCrossings gives a nonzero count for the point against the contour; chain
	/// filtering and grouping use it as the touch test.
	/// </summary>
	public static bool PointTouchesWire(Vector2 point, Contour contour) {
		return Contour.CountCrossings(contour, point) != 0;
	}

	/// <summary>
	/// Computes the same crossing-count test as PointTouchesWire; the filters choose this one for
	/// the hit marker.
	/// </summary>
	public static bool PointHitsWire(Vector2 point, Contour contour) {
		return Contour.CountCrossings(contour, point) != 0;
	}

	/// <summary>
	/// Tests only the origin of the contour's first segment, so it needs a contour with at least
	/// one vertex.
	/// </summary>
	public static bool StartsOnOther(Contour contour, Contour other) {
		return PointHitsWire(contour[0].GetOrigin(), other);
	}

	public static bool StartTouchesOther(Contour contour, Contour other) {
		return PointTouchesWire(contour[0].GetOrigin(), other);
	}

	/// <summary>
	/// Stops at the first origin that fails the test; a contour with no vertices returns true.
	/// </summary>
	public static bool AllPointsOn(Contour contour, Contour other) {
		bool result = true;
		foreach (BulgedSegment item in contour.VerticesCopy()) {
			if (!PointHitsWire(item.GetOrigin(), other)) {
				result = false;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Builds the graph for both full contour lists, with mode resource 923196097 for first (which
	/// keeps every traced chain) and no reversal. A traced path is marked when one of its segments
	/// has a start anchor equal to that of any segment of any second contour. Only marked paths may
	/// start a traversal, and the closed chains are split into left and right by area sign.
	/// </summary>
	internal static void BuildSeparatedChains(PairingResult pairing, CurvePair result, System.Collections.Generic.IList<Contour> first, System.Collections.Generic.IList<Contour> second, out bool closed) {
		PathSet paths = BuildSegmentGraph(first, second, pairing, StringResources.GetString(923196097), StringResources.GetString(923196083), false, true, out var _, out var _, out var leftoverStart);
		bool[] marks = new bool[paths.Paths.Count];
		// Paths before leftoverStart are traced chains and the first copy of leftovers; the Min
		// keeps the index inside marks.
		for (int i = 0; i < System.Math.Min(leftoverStart, marks.Length); i++) {
			foreach (Contour item in second) {
				for (int j = 0; j < item.VerticesCopy().Count; j++) {
					for (int k = 0; k < paths.Paths[i].VerticesCopy().Count; k++) {
						// break only leaves the k loop; the outer loops keep running, but |= keeps
						// a mark once it is set.
						marks[i] |= paths.Paths[i][k].GetStartAnchor() == item[j].GetStartAnchor();
						if (marks[i]) {
							break;
						}
					}
				}
			}
		}
		// Every path in the second, flag-reversed copy of the leftovers may start a traversal.
		for (int l = leftoverStart; l < marks.Length; l++) {
			marks[l] = true;
		}
		System.Collections.Generic.List<Contour> chains = TraverseRegions(paths, paths.Paths, ChainSearch.NextInOrder, out closed, marks);
		for (uint index = 0u; index < chains.Count; index++) {
			// Example: with firstOriented true, a chain of area -5 gives true != true, which is
			// false, so it goes left; a chain of area +5 goes right.
			if ((Contour.Area(chains[(int)index]) < 0.0) != pairing.firstOriented) {
				result.RightCurves.Add(chains[(int)index]);
			}
			else {
				result.LeftCurves.Add(chains[(int)index]);
			}
		}
	}

	/// <summary>
	/// One link returns first alone. With no links, the start-point tests decide: if first's start
	/// hits second, only second is returned; if second's start touches first, only first is
	/// returned; otherwise both are returned. In all other cases a graph is traversed, and the
	/// chains are split by area sign as in BuildSeparatedChains.
	/// </summary>
	internal static void ResolveUnion(PairingResult pairing, CurvePair result, Contour first, Contour second) {
		if (pairing.HasSingleLink()) {
			result.LeftCurves.Add(first);
			return;
		}
		if (!pairing.HasAny()) {
			if (StartsOnOther(first, second)) {
				result.LeftCurves.Add(second);
				return;
			}
			if (StartTouchesOther(second, first)) {
				result.LeftCurves.Add(first);
				return;
			}
			result.LeftCurves.Add(first);
			result.LeftCurves.Add(second);
			return;
		}
		PathSet paths = BuildSegmentGraph(new Contour[1] { first }, new Contour[1] { second }, pairing, StringResources.GetString(923196068), StringResources.GetString(923196052), false, false, out var _, out var _, out var _);
		System.Collections.Generic.List<Contour> chains = TraverseRegions(paths, paths.Paths, ChainSearch.NextInOrder, out var _);
		for (uint index = 0u; index < chains.Count; index++) {
			if ((Contour.Area(chains[(int)index]) < 0.0) != pairing.firstOriented) {
				result.RightCurves.Add(chains[(int)index]);
			}
			else {
				result.LeftCurves.Add(chains[(int)index]);
			}
		}
	}

	/// <summary>
	/// One link leaves the result empty. With no links: if first's start hits second, the result is
	/// empty; if second's start touches first, first goes left and second goes right; otherwise
	/// first is returned alone. A graph case builds a reversed graph and replaces LeftCurves with a
	/// boundary-guided traversal.
	/// </summary>
	internal static void ResolveDifference(PairingResult pairing, CurvePair result, Contour first, Contour second) {
		if (pairing.HasSingleLink()) {
			return;
		}
		if (!pairing.HasAny()) {
			if (!StartsOnOther(first, second)) {
				if (StartTouchesOther(second, first)) {
					result.LeftCurves.Add(first);
					result.RightCurves.Add(second);
				}
				else {
					result.LeftCurves.Add(first);
				}
			}
			return;
		}
		// The three counts returned here become the boundaries that NextByBoundary uses to tell
		// first chains, second chains and leftovers apart.
		PathSet paths = BuildSegmentGraph(new Contour[1] { first }, new Contour[1] { second }, pairing, StringResources.GetString(923196068), StringResources.GetString(923196083), true, false, out var firstCount, out var secondCount, out var leftoverStart);
		result.LeftCurves = TraverseRegions(paths, paths.Paths, ChainSearch.NextByBoundary, out var _, null, (uint)firstCount, (uint)secondCount, (uint)leftoverStart);
	}

	/// <summary>
	/// One link returns first. With no links, first is returned when its start hits second, second
	/// is returned when its start touches first, and otherwise the result stays empty. A graph case
	/// replaces LeftCurves with an in-order traversal.
	/// </summary>
	internal static void ResolveIntersection(PairingResult pairing, CurvePair result, Contour first, Contour second) {
		if (pairing.HasSingleLink()) {
			result.LeftCurves.Add(first);
			return;
		}
		if (!pairing.HasAny()) {
			if (StartsOnOther(first, second)) {
				result.LeftCurves.Add(first);
				return;
			}
			if (StartTouchesOther(second, first)) {
				result.LeftCurves.Add(second);
				return;
			}
		}
		else {
			PathSet paths = BuildSegmentGraph(new Contour[1] { first }, new Contour[1] { second }, pairing, StringResources.GetString(923196036), StringResources.GetString(923196083), false, false, out var _, out var _, out var _);
			result.LeftCurves = TraverseRegions(paths, paths.Paths, ChainSearch.NextInOrder, out var _);
		}
	}

	/// <summary>
	/// With no links, a nested pair returns the containing contour on the left and the contained
	/// one on the right, and a disjoint pair returns both on the left. A graph case runs two
	/// reversed, boundary-guided traversals with different mode pairs and adds both results to
	/// LeftCurves.
	/// </summary>
	internal static void ResolveXor(PairingResult pairing, CurvePair result, Contour first, Contour second) {
		if (pairing.HasSingleLink()) {
			return;
		}
		if (!pairing.HasAny()) {
			if (StartsOnOther(first, second)) {
				result.LeftCurves.Add(second);
				result.RightCurves.Add(first);
			}
			else if (StartTouchesOther(second, first)) {
				result.LeftCurves.Add(first);
				result.RightCurves.Add(second);
			}
			else {
				result.LeftCurves.Add(first);
				result.LeftCurves.Add(second);
			}
		}
		else {
			PathSet paths = BuildSegmentGraph(new Contour[1] { first }, new Contour[1] { second }, pairing, StringResources.GetString(923196068), StringResources.GetString(923196083), true, false, out var firstCount, out var secondCount, out var leftoverStart);
			result.LeftCurves = TraverseRegions(paths, paths.Paths, ChainSearch.NextByBoundary, out var _, null, (uint)firstCount, (uint)secondCount, (uint)leftoverStart);
			PathSet paths2 = BuildSegmentGraph(new Contour[1] { first }, new Contour[1] { second }, pairing, StringResources.GetString(923196036), StringResources.GetString(923196052), true, false, out var firstCount2, out var secondCount2, out var leftoverStart2);
			foreach (Contour item in TraverseRegions(paths2, paths2.Paths, ChainSearch.NextByBoundary, out var _, null, (uint)firstCount2, (uint)secondCount2, (uint)leftoverStart2)) {
				result.LeftCurves.Add(item);
			}
		}
	}

	/// <summary>
	/// The returned Paths list is laid out as follows: [0, FirstCount) holds chains traced from
	/// first contours; [FirstCount, SecondCount) holds second-contour chains that do not lie on a
	/// hole of first; [SecondCount, leftoverStart) holds pairing.leftovers as given;
	/// [leftoverStart, end) holds the leftovers again, with the flagged ones reversed. The out
	/// counts mirror these bounds for TraverseRegions.
	/// </summary>
	public static PathSet BuildSegmentGraph(System.Collections.Generic.IList<Contour> first, System.Collections.Generic.IList<Contour> second, PairingResult pairing, string firstMode, string secondMode, bool reverse, bool separate, out int firstCount, out int secondCount, out int leftoverStart) {
		PathSet set = new PathSet();
		set.ReverseFrom = uint.MaxValue;
		System.Collections.Generic.List<Contour> paths = set.Paths;
		bool[][] firstUsed = new bool[first.Count][];
		bool[][] secondUsed = new bool[second.Count][];
		for (int k = 0; k < first.Count; k++) {
			Contour contour = first[k];
			firstUsed[k] = new bool[contour.VerticesCopy().Count];
			for (int l = 0; l < second.Count; l++) {
				Contour other = second[l];
				// Links are written before tracing because traced pieces copy the segments'
				// userData.
				LinkSharedVertices(contour, other, pairing, k, l);
			}
			// Each first contour is traced against second[0] only; its used array has one slot per
			// vertex.
			TraceChains(contour, pairing, false, firstMode, paths, second[0], (uint)k, 0u, firstUsed[k]);
		}
		set.FirstCount = (uint)paths.Count;
		firstCount = paths.Count;
		System.Collections.Generic.List<Contour> secondChains = new System.Collections.Generic.List<Contour>();
		for (int m = 0; m < second.Count; m++) {
			Contour contour = second[m];
			secondUsed[m] = new bool[contour.VerticesCopy().Count];
			// Every second contour is tested against first[0], and the contour index is passed so
			// only its own matches and edges are collected.
			TraceChains(contour, pairing, true, secondMode, secondChains, first[0], 0u, (uint)m, secondUsed[m]);
		}
		foreach (Contour item in secondChains) {
			bool insideHole = false;
			for (int n = 1; n < first.Count; n++) {
				// The test point is the midpoint of the chain's last two vertices. Only contours
				// from index 1 on are checked, so with a single first contour no chain is dropped.
				if (PointTouchesWire(CurveGeometry.ComputeMidpoint(item[(int)item.VertexCount() - 2], item.TailVertex()), first[n])) {
					insideHole = true;
					break;
				}
			}
			if (!insideHole) {
				paths.Add(item);
			}
		}
		set.SecondCount = (uint)paths.Count;
		secondCount = paths.Count;
		paths.AddRange(pairing.leftovers);
		int reversedStart = paths.Count;
		leftoverStart = paths.Count;
		paths.AddRange(pairing.leftovers);
		uint flagIndex = 0u;
		// flags is read from index 0 in step with the second leftover copy, so it needs at least
		// as many entries as leftovers.
		for (uint index = (uint)reversedStart; index < paths.Count; index++) {
			if (pairing.flags[(int)flagIndex]) {
				Contour reversed = (Contour)paths[(int)index].Clone();
				Contour.Reverse2(reversed);
				paths[(int)index] = reversed;
			}
			flagIndex++;
		}
		// Reverses when a reversal is requested and the orientations agree, or when none is
		// requested and they differ.
		if (reverse != pairing.OrientationDiffers()) {
			for (uint index = set.ReverseFrom; index < set.SecondCount; index++) {
				Contour reversed = (Contour)paths[(int)index].Clone();
				Contour.Reverse2(reversed);
				paths[(int)index] = reversed;
			}
			// This pass reverses everything from FirstCount on: the second-contour chains and both
			// leftover copies.
			for (uint index = set.FirstCount; index < paths.Count; index++) {
				Contour reversed = (Contour)paths[(int)index].Clone();
				Contour.Reverse2(reversed);
				paths[(int)index] = reversed;
			}
		}
		return set;
	}

	/// <summary>
	/// For each match of this contour pair, or for every match when both indices are -1, stores
	/// each side's start anchor in the other segment's userData. Segment A's entry is keyed by
	/// segment B's index, and segment B's entry by segment A's index.
	/// </summary>
	public static void LinkSharedVertices(Contour first, Contour second, PairingResult pairing, int firstIndex, int secondIndex) {
		for (int i = 0; i < pairing.matches.Count; i++) {
			if ((firstIndex == -1 && secondIndex == -1) || (firstIndex == (long)pairing.matches[i].ContourA && secondIndex == (long)pairing.matches[i].ContourB)) {
				uint segmentA = pairing.matches[i].SegmentA;
				uint segmentB = pairing.matches[i].SegmentB;
				BulgedSegment left = first[segmentA];
				BulgedSegment right = second[segmentB];
				left.userData[segmentB] = right.GetStartAnchor();
				right.userData[segmentA] = left.GetStartAnchor();
			}
		}
	}

	/// <summary>
	/// Collects this contour's hit points for each segment, orders them along the segment and cuts
	/// the contour into chains. Between two hits on one segment it emits a two-vertex piece. From
	/// the last hit it walks forward until the first segment with hits. A piece or chain is added
	/// only if the mode's midpoint test against other passes. A hit whose Skip flag is set
	/// suppresses the piece that starts at it.
	/// </summary>
	public static void TraceChains(Contour contour, PairingResult pairing, bool isSecond, string mode, System.Collections.Generic.List<Contour> chains, Contour other, uint firstIndex, uint secondIndex, bool[] used) {
		System.Collections.Generic.Dictionary<uint, System.Collections.Generic.List<ParamHit>> hits = new System.Collections.Generic.Dictionary<uint, System.Collections.Generic.List<ParamHit>>(pairing.matches.Count + pairing.startEdges.Count + pairing.endEdges.Count);
		// Scales with contour length; it drops degenerate pieces and chains that are too short.
		double tolerance = Contour.Length(contour) * devDept.Geometry.Utility.RelativeTolerance;
		if (isSecond) {
			foreach (Link2 link in pairing.matches) {
				if (link.ContourB != secondIndex) {
					continue;
				}
				if (hits.ContainsKey(link.SegmentB)) {
					hits[link.SegmentB].Add(new ParamHit(link.Point, false));
				}
				else {
					hits.Add(link.SegmentB, new System.Collections.Generic.List<ParamHit> {
						new ParamHit(link.Point, false)
					});
				}
			}
			// startEdges and endEdges are parallel lists read at the same index, and second
			// contours also require a matching first index.
			for (uint index = 0u; index < pairing.startEdges.Count; index++) {
				if (pairing.startEdges[(int)index].ContourB != secondIndex || pairing.startEdges[(int)index].ContourA != firstIndex) {
					continue;
				}
				Link2 start = pairing.startEdges[(int)index];
				Link2 end = pairing.endEdges[(int)index];
				// A set flag moves Skip from the start hit to the end hit. Example: an unflagged
				// edge suppresses the piece that begins at its start point.
				if (pairing.flags[(int)index]) {
					if (hits.ContainsKey(start.SegmentB)) {
						hits[start.SegmentB].Add(new ParamHit(start.Point, false));
					}
					else {
						hits.Add(start.SegmentB, new System.Collections.Generic.List<ParamHit> {
							new ParamHit(start.Point, false)
						});
					}
					if (hits.ContainsKey(end.SegmentB)) {
						hits[end.SegmentB].Add(new ParamHit(end.Point, true));
					}
					else {
						hits.Add(end.SegmentB, new System.Collections.Generic.List<ParamHit> {
							new ParamHit(end.Point, true)
						});
					}
					continue;
				}
				if (hits.ContainsKey(start.SegmentB)) {
					hits[start.SegmentB].Add(new ParamHit(start.Point, true));
				}
				else {
					hits.Add(start.SegmentB, new System.Collections.Generic.List<ParamHit> {
						new ParamHit(start.Point, true)
					});
				}
				if (hits.ContainsKey(end.SegmentB)) {
					hits[end.SegmentB].Add(new ParamHit(end.Point, false));
				}
				else {
					hits.Add(end.SegmentB, new System.Collections.Generic.List<ParamHit> {
						new ParamHit(end.Point, false)
					});
				}
			}
		}
		else {
			// For first contours, start edges always carry Skip and end edges never do; here only
			// ContourA is filtered.
			foreach (Link2 link in pairing.matches) {
				if (link.ContourA != firstIndex) {
					continue;
				}
				if (hits.ContainsKey(link.SegmentA)) {
					hits[link.SegmentA].Add(new ParamHit(link.Point, false));
				}
				else {
					hits.Add(link.SegmentA, new System.Collections.Generic.List<ParamHit> {
						new ParamHit(link.Point, false)
					});
				}
			}
			foreach (Link2 link in pairing.startEdges) {
				if (link.ContourA != firstIndex) {
					continue;
				}
				if (hits.ContainsKey(link.SegmentA)) {
					hits[link.SegmentA].Add(new ParamHit(link.Point, true));
				}
				else {
					hits.Add(link.SegmentA, new System.Collections.Generic.List<ParamHit> {
						new ParamHit(link.Point, true)
					});
				}
			}
			foreach (Link2 link in pairing.endEdges) {
				if (link.ContourA != firstIndex) {
					continue;
				}
				if (hits.ContainsKey(link.SegmentA)) {
					hits[link.SegmentA].Add(new ParamHit(link.Point, false));
				}
				else {
					hits.Add(link.SegmentA, new System.Collections.Generic.List<ParamHit> {
						new ParamHit(link.Point, false)
					});
				}
			}
		}
		foreach (System.Collections.Generic.KeyValuePair<uint, System.Collections.Generic.List<ParamHit>> entry in hits) {
			BulgedSegment segment = contour[(int)entry.Key];
			// Segments whose kind is 2 sort their hits with CurveProjectionComparer on their flat
			// curve; all others sort by distance from the segment's origin.
			if (segment.GetSegmentKind() == 2) {
				entry.Value.Sort(0, entry.Value.Count, new CurveProjectionComparer(segment.GetFlatCurve()));
			}
			else {
				Vector2 origin = segment.GetOrigin();
				entry.Value.Sort(0, entry.Value.Count, new DistanceComparer(origin));
			}
		}
		foreach (System.Collections.Generic.KeyValuePair<uint, System.Collections.Generic.List<ParamHit>> entry in hits) {
			uint key = entry.Key;
			System.Collections.Generic.List<ParamHit> entryHits = entry.Value;
			BulgedSegment segment = contour[(int)key];
			// A segment with no following vertex (NextIndex returns uint.MaxValue) produces no
			// chains.
			uint nextIndex = AngleMath.NextIndex(key, contour);
			if (nextIndex == uint.MaxValue) {
				continue;
			}
			BulgedSegment nextSegment = contour[(int)nextIndex];
			// Example: hits h0, h1 and h2 give pieces h0 to h1 and h1 to h2, while rest moves
			// forward each time; the trailing chain later starts at h2.
			if (entryHits.Count != 1) {
				BulgedSegment rest = CurveGeometry.TrimSegments(segment, nextSegment, entryHits[0].Point, null).Second;
				for (int j = 1; j < entryHits.Count; j++) {
					EdgePair pieces = CurveGeometry.TrimSegments(rest, nextSegment, entryHits[j].Point, null);
					// Pieces carry the original segment's userData and anchors, so later joins
					// compare the same anchor values.
					pieces.First.userData = segment.userData;
					pieces.First.SetStartAnchor(segment.GetStartAnchor());
					pieces.First.SetEndAnchor(segment.GetEndAnchor());
					pieces.Second.userData = segment.userData;
					pieces.Second.SetStartAnchor(segment.GetStartAnchor());
					pieces.Second.SetEndAnchor(segment.GetEndAnchor());
					rest = pieces.Second;
					// Skips a piece that follows a Skip hit, or one whose two origins coincide
					// within the tolerance.
					if (entryHits[j - 1].Skip || Vector2.AreEqualWithTolerance(pieces.First.GetOrigin(), pieces.Second.GetOrigin(), tolerance)) {
						continue;
					}
					Vector2 pieceMiddle = CurveGeometry.ComputeMidpoint(pieces.First, pieces.Second);
					// Mode resource 923196036 filters with PointHitsWire and resource 923196083
					// with PointTouchesWire; when the mode also contains resource 923196021, the
					// condition is inverted.
					if (mode.Contains(StringResources.GetString(923196036))) {
						if (mode.Contains(StringResources.GetString(923196021))) {
							if (PointHitsWire(pieceMiddle, other)) {
								continue;
							}
						}
						else if (!PointHitsWire(pieceMiddle, other)) {
							continue;
						}
					}
					else if (mode.Contains(StringResources.GetString(923196083))) {
						if (mode.Contains(StringResources.GetString(923196021))) {
							if (PointTouchesWire(pieceMiddle, other)) {
								continue;
							}
						}
						else if (!PointTouchesWire(pieceMiddle, other)) {
							continue;
						}
					}
					// Each piece becomes its own chain, and each vertex's end anchor is set to its
					// own start anchor.
					chains.Add(new Contour());
					chains[chains.Count - 1].AddVertex(pieces.First);
					chains[chains.Count - 1].AddVertex(pieces.Second);
					chains[chains.Count - 1][0].SetStartAnchor(pieces.First.GetStartAnchor());
					chains[chains.Count - 1][0].SetEndAnchor(pieces.First.GetStartAnchor());
					chains[chains.Count - 1][0].userData = pieces.First.userData;
					chains[chains.Count - 1][1].SetStartAnchor(pieces.Second.GetStartAnchor());
					chains[chains.Count - 1][1].SetEndAnchor(pieces.Second.GetStartAnchor());
					chains[chains.Count - 1][1].userData = pieces.Second.userData;
				}
			}
			if (entryHits[entryHits.Count - 1].Skip) {
				continue;
			}
			Contour chain = new Contour();
			// The trailing chain starts with the part of the key segment after its last sorted
			// hit.
			chain.AddVertex(CurveGeometry.TrimSegments(segment, nextSegment, entryHits[entryHits.Count - 1].Point, null).Second);
			chain.LastVertex().SetStartAnchor(segment.GetStartAnchor());
			chain.LastVertex().SetEndAnchor(segment.GetStartAnchor());
			chain.LastVertex().userData = contour[(int)key].userData;
			uint current = nextIndex;
			uint steps = 0u;
			// Bounds the walk so a contour with no further hits cannot loop forever: at most
			// VertexCount()+1 vertices are appended.
			uint limit = contour.VertexCount();
			do {
				if (steps++ > limit) {
					break;
				}
				Contour.AppendPoint(chain, contour[(int)current]);
				chain.LastVertex().SetStartAnchor(contour[(int)current].GetStartAnchor());
				// Each appended vertex takes the start anchor of the vertex before it as its end
				// anchor; the modulo keeps the index valid.
				chain.LastVertex().SetEndAnchor(chain.VerticesCopy()[(chain.VerticesCopy().Count - 2) % chain.VerticesCopy().Count].GetStartAnchor());
				chain.LastVertex().userData = contour[(int)current].userData;
				System.Collections.Generic.List<ParamHit> currentHits = new System.Collections.Generic.List<ParamHit>();
				// TryGetValue sets currentHits to null when the segment has no hits, replacing the
				// list created above.
				hits.TryGetValue(current, out currentHits);
				// The walk stops at the first segment with hits, which can be the key segment
				// itself on a closed contour. Its tail is trimmed at the first sorted hit, and a
				// zero-bulge closing vertex at that point is appended.
				if (currentHits != null) {
					Vector2 point = currentHits[0].Point;
					BulgedSegment closing = new BulgedSegment(point, 0.0);
					uint following = AngleMath.NextIndex(current, contour);
					if (following == uint.MaxValue) {
						break;
					}
					EdgePair split = CurveGeometry.TrimSegments(chain.TailVertex(), contour[(int)following], point, null);
					split.First.SetStartAnchor(chain.LastVertex().GetStartAnchor());
					split.First.SetEndAnchor(chain.LastVertex().GetEndAnchor());
					split.First.userData = chain.LastVertex().userData;
					chain.SetTailVertex(split.First);
					Contour.AppendPoint(chain, closing);
					chain.LastVertex().SetStartAnchor(contour[(int)following].GetEndAnchor());
					chain.LastVertex().SetEndAnchor(chain.VerticesCopy()[(chain.VerticesCopy().Count - 2) % chain.VerticesCopy().Count].GetStartAnchor());
					chain.LastVertex().userData = contour[(int)current].userData;
					break;
				}
				current = AngleMath.NextIndex(current, contour);
			}
			while (current != uint.MaxValue);
			// Discards chains with a single vertex or a length not above the tolerance.
			if (!(chain.VertexCount() > 1u) || !(Contour.Length(chain) > tolerance)) {
				continue;
			}
			Vector2 chainMiddle = CurveGeometry.ComputeMidpoint(chain[(int)chain.VertexCount() - 2], chain.TailVertex());
			// used marks segments whose trailing chain was kept in an earlier pass.
			if (used[(int)entry.Key]) {
				continue;
			}
			bool added = false;
			if (mode.Contains(StringResources.GetString(923196036))) {
				if (mode.Contains(StringResources.GetString(923196021))) {
					if (!PointHitsWire(chainMiddle, other)) {
						chains.Add(chain);
						added = true;
					}
				}
				else if (PointHitsWire(chainMiddle, other)) {
					chains.Add(chain);
					added = true;
				}
			}
			else if (mode.Contains(StringResources.GetString(923196083))) {
				if (mode.Contains(StringResources.GetString(923196021))) {
					if (!PointTouchesWire(chainMiddle, other)) {
						chains.Add(chain);
						added = true;
					}
				}
				else if (PointTouchesWire(chainMiddle, other)) {
					chains.Add(chain);
					added = true;
				}
			}
			else if (mode.Contains(StringResources.GetString(923196097))) {
				chains.Add(chain);
				added = true;
			}
			if (added) {
				used[(int)entry.Key] = true;
			}
		}
	}

	/// <summary>
	/// Orders two hits by their squared distance from the plane.
	/// </summary>
	public static bool IsBefore(PlanarOps plane, ParamHit first, ParamHit second) {
		return PlanarOps.SquaredDistance(first.Point, plane) < PlanarOps.SquaredDistance(second.Point, plane);
	}

	/// <summary>
	/// Picks the next candidate by where current falls among the three boundaries. For current in
	/// [second, third), it tries FindFirstInRange over first and second, then FindFirstGreater than
	/// first. For current at or above third, it tries greater than first, then greater than second.
	/// For current below first, it tries the range search and falls back to candidates[0]. For
	/// current in [first, second), it tries greater than first and falls back to candidates[0].
	/// TraverseRegions calls this only with a non-empty candidate list.
	/// </summary>
	public static uint ChooseNearestBoundary(uint first, uint second, uint third, uint current, System.Collections.Generic.List<uint> candidates) {
		if (current >= second) {
			if (current < third) {
				uint found = ListHelpers.FindFirstInRange(0u, (uint)candidates.Count, candidates, first, second);
				if (Vector2.IsDifferent(found, uint.MaxValue)) {
					return candidates[(int)found];
				}
				found = ListHelpers.FindFirstGreater(0u, (uint)candidates.Count, candidates, first);
				if (Vector2.IsDifferent(found, uint.MaxValue)) {
					return candidates[(int)found];
				}
				return uint.MaxValue;
			}
			uint found2 = ListHelpers.FindFirstGreater(0u, (uint)candidates.Count, candidates, first);
			if (Vector2.IsDifferent(found2, uint.MaxValue)) {
				return candidates[(int)found2];
			}
			found2 = ListHelpers.FindFirstGreater(0u, (uint)candidates.Count, candidates, second);
			if (Vector2.IsDifferent(found2, uint.MaxValue)) {
				return candidates[(int)found2];
			}
			return uint.MaxValue;
		}
		if (current < first) {
			uint found3 = ListHelpers.FindFirstInRange(0u, (uint)candidates.Count, candidates, first, second);
			if (Vector2.IsDifferent(found3, uint.MaxValue)) {
				return candidates[(int)found3];
			}
			return candidates[0];
		}
		uint found4 = ListHelpers.FindFirstGreater(0u, (uint)candidates.Count, candidates, first);
		if (Vector2.IsDifferent(found4, uint.MaxValue)) {
			return candidates[(int)found4];
		}
		return candidates[0];
	}

	/// <summary>
	/// Wraps around: when nothing is greater than current, it returns candidates[0] only if start
	/// is below current, and otherwise uint.MaxValue to end the walk.
	/// </summary>
	public static uint ChooseFollowingIndex(uint current, uint start, System.Collections.Generic.List<uint> candidates) {
		uint found = ListHelpers.FindFirstGreater(0u, (uint)candidates.Count, candidates, current);
		if (found == uint.MaxValue) {
			if (start >= current) {
				return uint.MaxValue;
			}
			return candidates[0];
		}
		return candidates[(int)found];
	}

	/// <summary>
	/// Indexes each path's start point in boxes of half-width 0.0001. Each eligible unvisited path
	/// then starts a chain, and paths whose start lies near the chain tail are appended as
	/// chooseNext picks them. When chooseNext returns the start path, the chain is closed into
	/// result. The state type is chosen by comparing chooseNext with NextInOrder: an index state
	/// over paths, or otherwise a state carrying the three boundaries.
	/// </summary>
	public static System.Collections.Generic.List<Contour> TraverseRegions(PathSet paths, System.Collections.Generic.List<Contour> segments, ChainSearch.ChooseNext chooseNext, out bool closed, bool[] flags = null, uint firstBoundary = uint.MaxValue, uint secondBoundary = uint.MaxValue, uint thirdBoundary = uint.MaxValue) {
		closed = false;
		double tolerance = 0.0001;
		System.Collections.Generic.List<Contour> result = new System.Collections.Generic.List<Contour>();
		if (segments.Count == 0) {
			return new System.Collections.Generic.List<Contour>(result);
		}
		BoundaryPath spatialIndex = new BoundaryPath((uint)segments.Count);
		foreach (Contour item in segments) {
			AddPointToIndex(item[0].GetOrigin(), spatialIndex, tolerance);
		}
		spatialIndex.Build();
		System.Collections.Generic.List<bool> visited = new System.Collections.Generic.List<bool>(segments.Count);
		for (int i = 0; i < segments.Count; i++) {
			visited.Add(false);
		}
		ChainSearch.SearchState state = null;
		state = ((chooseNext != (ChainSearch.ChooseNext)ChainSearch.NextInOrder) ? ((ChainSearch.SearchState)new ChainSearch.DistanceSearchState {
			FirstBoundary = firstBoundary,
			SecondBoundary = secondBoundary,
			ThirdBoundary = thirdBoundary
		}) : new ChainSearch.IndexSearchState {
			Paths = paths
		});
		state.Candidates = new System.Collections.Generic.List<uint>();
		System.Collections.Generic.List<uint> candidates = state.Candidates;
		System.Collections.Generic.List<uint> stack = new System.Collections.Generic.List<uint>();
		stack.Capacity = 8;
		for (uint start = 0u; start < segments.Count; start++) {
			if (visited[(int)start]) {
				continue;
			}
			// When flags is given, only flagged paths may start a chain.
			if (flags != null && !flags[(int)start]) {
				continue;
			}
			visited[(int)start] = true;
			bool flagged = flags != null && flags[(int)start];
			Contour chain = new Contour();
			chain.SetVertices(segments[(int)start].VerticesCopy());
			uint first = start;
			uint current = start;
			uint steps = 0u;
			uint limit = (uint)segments.Count;
			int[] owners = ((flags == null) ? null : System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(-1, segments.Count)));
			System.Collections.Generic.List<int> taken = new System.Collections.Generic.List<int>();
			while (true) {
				// Stops after segments.Count+1 steps. For a flagged start, the paths taken in this
				// attempt are unmarked so other starts can reuse them; the start path stays
				// visited.
				if (steps++ > limit) {
					if (flagged) {
						ClearFlags(visited, taken);
					}
					break;
				}
				Vector2 tail = chain.TailVertex().GetOrigin();
				candidates.Clear();
				// Queries a square of the same half-width around the tail, so boxes overlap when
				// coordinates differ by up to 0.0002 on each axis.
				spatialIndex.Query(tail.GetX() - tolerance, tail.GetY() - tolerance, tail.GetX() + tolerance, tail.GetY() + tolerance, candidates, stack);
				if (flagged) {
					for (int j = 0; j < candidates.Count; j++) {
						if (owners[(int)candidates[j]] != -1) {
							candidates[j] = uint.MaxValue;
						}
					}
					candidates.RemoveAll((uint candidate) => candidate == uint.MaxValue);
				}
				// CompactUnmarked moves the candidates it keeps, judged by the start index and
				// visited, to the front and returns their count; the rest are cut off.
				int kept = (int)ListHelpers.CompactUnmarked(0u, (uint)candidates.Count, candidates, first, visited);
				candidates.RemoveRange(kept, candidates.Count - kept);
				if (candidates.Count == 0) {
					if (flagged) {
						ClearFlags(visited, taken);
					}
					break;
				}
				if (flagged) {
					// Orders candidates by turning angle so chooseNext sees the preferred
					// continuation first.
					candidates.Sort((uint left, uint right) => CompareByAngle(chain, segments, flags, left, right));
				}
				state.Current = current;
				uint next = chooseNext(state);
				if (next == uint.MaxValue) {
					if (flagged) {
						ClearFlags(visited, taken);
					}
					break;
				}
				if (next == first) {
					// A chain of fewer than three vertices is not closed, and the attempt ends
					// without adding a result.
					if (!TryCloseContour(ref chain, result)) {
						break;
					}
					// Links the first vertex's end anchor to the new last vertex, keeping the rule
					// that each end anchor is the previous vertex's start anchor.
					result[result.Count - 1][0].SetEndAnchor(result[result.Count - 1].LastVertex().GetStartAnchor());
					closed = true;
					break;
				}
				Contour segment = segments[(int)next];
				System.Collections.Generic.List<BulgedSegment> vertices = chain.VerticesCopy();
				BulgedSegment head = segment.VerticesCopy()[0];
				// The chain's tail vertex and the next path's head share a point, so the tail is
				// replaced by a copy of the head that keeps the chain's end anchor, and the rest
				// of the path is appended after it.
				BulgedSegment joint = new BulgedSegment(head);
				joint.SetClosed(head.IsClosed());
				joint.SetCurve(head.GetCurve());
				joint.SetEndAnchor(chain.LastVertex().GetEndAnchor());
				joint.SetStartAnchor(head.GetStartAnchor());
				vertices[vertices.Count - 1] = joint;
				for (int k = 1; k < segment.VerticesCopy().Count; k++) {
					BulgedSegment item = segment.VerticesCopy()[k];
					vertices.Add(item);
				}
				chain.SetVertices(vertices);
				visited[(int)next] = true;
				// taken lists the paths joined in this attempt, for ClearFlags.
				taken.Add((int)next);
				current = next;
			}
		}
		return result;
	}

	/// <summary>
	/// Measures the signed angle from the end tangent of the chain's second-to-last vertex to each
	/// candidate's start tangent. An angle of ±π sorts first. When both angles are nonzero and
	/// differ, the larger angle comes first; example: 1.2 against 0.5 puts left first. Ties, zero
	/// angles and null curves fall back to placing flagged candidates first.
	/// </summary>
	private static int CompareByAngle(Contour chain, System.Collections.Generic.List<Contour> segments, bool[] flags, uint left, uint right) {
		devDept.Eyeshot.Entities.Curve incoming = chain.VerticesCopy()[chain.VerticesCopy().Count - 2].GetCurve();
		devDept.Eyeshot.Entities.Curve leftCurve = segments[(int)left].VerticesCopy()[0].GetCurve();
		devDept.Eyeshot.Entities.Curve rightCurve = segments[(int)right].VerticesCopy()[0].GetCurve();
		if (incoming == null || leftCurve == null || rightCurve == null) {
			return flags[(int)right].CompareTo(flags[(int)left]);
		}
		double leftAngle = devDept.Geometry.Vector2D.SignedAngleBetween(incoming.EndTangent, leftCurve.StartTangent);
		double rightAngle = devDept.Geometry.Vector2D.SignedAngleBetween(incoming.EndTangent, rightCurve.StartTangent);
		if (System.Math.Abs(leftAngle - rightAngle) > 1E-06) {
			if (IsStraightAngle(leftAngle)) {
				return -1;
			}
			if (IsStraightAngle(rightAngle)) {
				return 1;
			}
			if (System.Math.Abs(leftAngle) > 1E-06 && System.Math.Abs(rightAngle) > 1E-06) {
				return rightAngle.CompareTo(leftAngle);
			}
		}
		return flags[(int)right].CompareTo(flags[(int)left]);
	}

	/// <summary>
	/// Resets visited only for the listed indices.
	/// </summary>
	public static void ClearFlags(System.Collections.Generic.List<bool> visited, System.Collections.Generic.List<int> taken) {
		foreach (int item in taken) {
			visited[item] = false;
		}
	}

	/// <summary>
	/// Inserts a square of side 2·tolerance centered on the point.
	/// </summary>
	public static void AddPointToIndex(Vector2 point, BoundaryPath index, double tolerance) {
		index.Insert(point.GetX() - tolerance, point.GetY() - tolerance, point.GetX() + tolerance, point.GetY() + tolerance);
	}

	/// <summary>
	/// Marks the contour closed before the size check, so a rejected contour is also marked. The
	/// last vertex is dropped, and AngleMath.SwapAt places the contour in the new result slot.
	/// </summary>
	public static bool TryCloseContour(ref Contour contour, System.Collections.Generic.List<Contour> result) {
		contour.SetClosed(true);
		if (contour.VertexCount() < 3u) {
			return false;
		}
		System.Collections.Generic.List<BulgedSegment> vertices = contour.VerticesCopy();
		vertices.RemoveAt(contour.Vertices().Count - 1);
		contour.SetVertices(vertices);
		result.Add(new Contour());
		AngleMath.SwapAt(ref contour, result, result.Count - 1);
		return true;
	}

	/// <summary>
	/// True when the angle lies within 1e-6 of π or -π.
	/// </summary>
	internal static bool IsStraightAngle(double angle) {
		if (!(System.Math.Abs(angle - System.Math.PI) < 1E-06)) {
			return System.Math.Abs(angle + System.Math.PI) < 1E-06;
		}
		return true;
	}
}
