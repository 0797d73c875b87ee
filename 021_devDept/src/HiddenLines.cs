/*
 * Builds a hidden-line view of 2D screen segments. A quad tree splits the segments until each leaf
 * holds few of them, and records each leaf's path of child indices from the root.
 * ComputeHiddenLines takes such paths and a leaf count, finds each leaf with FindByPath, and
 * processes the leaves in parallel. For each leaf it gathers the polygon faces that overlap it,
 * moves segments lying wholly behind a large face to a hidden list, splits the rest where they
 * cross, and classifies each piece by its midpoint. Each leaf writes to its own output slot, and
 * the slots are merged into the view's line lists after the loop. ShapeWrapper2 presents a stream
 * header's lists as rank, dimensions and strides.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using devDept.Geometry;
using devDept.Eyeshot;

//Quad tree node used by the hidden lines algorithm. Loops inside thread to avoid overheads.
internal sealed class QuadTreeNode : IndexedTreeNode {
	/// <summary>
	/// Segments inside this node's screen rectangle; SplitNode hands them to the four children and
	/// sets this to null, so only leaves keep a list.
	/// </summary>
	internal IList<GfxElement> Segments;
	/// <summary>
	/// Screen-space bounds; children split them at the midpoint on both axes.
	/// </summary>
	internal double MinX;
	internal double MaxX;
	internal double MinY;
	internal double MaxY;

	//Constructor without segments
	public QuadTreeNode(double minX, double maxX, double minY, double maxY)
		: this(minX, maxX, minY, maxY, null) {
	}

	//Constructor
	public QuadTreeNode(double minX, double maxX, double minY, double maxY, List<GfxElement> segments) {
		this.Segments = segments;
		this.MinX = minX;
		this.MaxX = maxX;
		this.MinY = minY;
		this.MaxY = maxY;
		// Always allocated; SplitNode replaces it with null when the node stays a leaf, and
		// Children() then returns null.
		this.children = new QuadTreeNode[4];
	}

	// accessor function for sub nodes
	public QuadTreeNode[] Children() {
		return (QuadTreeNode[])children;
	}

	//Computes node's area
	public double Area() {
		// Width times height in screen units, e.g. bounds 0..40 by 0..25 give 1000;
		// ExtractHiddenSegments uses a tenth of this as its face-area cutoff.
		return (MaxX - MinX) * (MaxY - MinY);
	}

	/// <summary>
	/// Partitions the node and returns the number of leaf nodes
	/// </summary>
	/// <param name="backgroundWorker"></param>
	/// <param name="e"></param>
	/// <param name="hdlView"></param>
	/// <param name="tolerance"></param>
	/// <param name="minNodeSize"></param>
	/// <param name="keptPaths"></param>
	/// <returns></returns>
	public int CountVisible(BackgroundWorker backgroundWorker, DoWorkEventArgs e, HiddenLinesView hdlView, double tolerance, double minNodeSize, List<List<int>> keptPaths)
	{
		// Incremented once per leaf through the ref parameter of the recursion, so it ends as the
		// total leaf count.
		int childNodesExist = 0;

		// Path of child indices from this node to the current one, pushed and popped around each
		// recursive call.
		LinkedList<int> sequence = new LinkedList<int>();
		CreateSubnodes(backgroundWorker, e, hdlView, tolerance, minNodeSize, sequence, keptPaths, ref childNodesExist);

		return childNodesExist;
	}

	/// <summary>
	/// Copies the path so the entry stored in keptPaths stays fixed when the shared linked list is
	/// later popped.
	/// </summary>
	private List<int> ConvertLinkedListSeqToList(LinkedList<int> sequence) {
		List<int> seq = new List<int>();
		LinkedListNode<int> tempSeqNode = sequence.First;

		while (tempSeqNode != null) {
			seq.Add(tempSeqNode.Value);
			tempSeqNode = tempSeqNode.Next;
		}

		return seq;
	}

	private void CreateSubnodes(BackgroundWorker backgroundWorker, DoWorkEventArgs e, HiddenLinesView hdlView, double tolerance, double minNodeSize, LinkedList<int> sequence, List<List<int>> keptPaths, ref int childNodesExist) {
		HiddenLinesViewSettings hdlViewSettings = hdlView.HdlViewSettings;

		// A leaf stores its path and hands its segments to ComputeOverlaps; an interior node
		// recurses into its children instead.
		if (SplitNode(hdlViewSettings, tolerance, minNodeSize, ref childNodesExist) == false) {
			keptPaths.Add(ConvertLinkedListSeqToList(sequence));
			hdlView.ComputeOverlaps(null, null, Segments);
			return;
		}

		// Recursively check which sub nodes exist (have segments) instead of being in empty space
		for (int i = 0; i < 4; i++) {
			// Index order 0..3 matches the child slots SplitNode fills, so a stored path [2, 1]
			// leads to child 2 of this node, then child 1 of that.
			sequence.AddLast(i);
			Children()[i].CreateSubnodes(backgroundWorker, e, hdlView, tolerance, minNodeSize, sequence, keptPaths, ref childNodesExist);
			// Popping restores the path for the next sibling.
			sequence.RemoveLast();
		}
	}

	/// <summary>
	/// Returns false and marks a leaf when the node has at most 25 segments or its half-size falls
	/// under minNodeSize; otherwise builds four children and moves the segments into them.
	/// </summary>
	private bool SplitNode(HiddenLinesViewSettings hdlViewSettings, double tolerance, double minNodeSize, ref int childNodesExist) {
		// If segments are few we can stop partitioning
		if (Segments.Count <= 25) {
			children = null;
			childNodesExist++;
			return false;
		}

		// find split points and bounding boxes
		double splitPointX = (MinX + MaxX) / 2d;
		double splitPointY = (MinY + MaxY) / 2d;

		// We have reached accuracy limit if below minNodeSize at screen
		if (splitPointX - MinX < minNodeSize || splitPointY - MinY < minNodeSize) {
			children = null;
			childNodesExist++;
			return false;
		}

		// Children: 0 is low X and low Y, 1 is high X and low Y, 2 is low X and high Y, 3 is high
		// X and high Y.
		children[0] = new QuadTreeNode(MinX, splitPointX, MinY, splitPointY);
		children[1] = new QuadTreeNode(splitPointX, MaxX, MinY, splitPointY);
		children[2] = new QuadTreeNode(MinX, splitPointX, splitPointY, MaxY);
		children[3] = new QuadTreeNode(splitPointX, MaxX, splitPointY, MaxY);

		#region Subdivide segments
		// Splits at X first (axis 0), then each half at Y (axis 1); the assignments below treat
		// index 0 of each result as the lower side, so overlaps0[1] goes to child 2 and
		// overlaps1[0] to child 1.
		List<GfxElement>[] splitResult = HiddenLinesView.SplitVisDataAtExactX(Segments, 0, splitPointX, hdlViewSettings, tolerance);
		IList<IList<GfxElement>> overlaps0 = HiddenLinesView.SplitVisDataAtExactX(splitResult[0], 1, splitPointY, hdlViewSettings, tolerance);
		IList<IList<GfxElement>> overlaps1 = HiddenLinesView.SplitVisDataAtExactX(splitResult[1], 1, splitPointY, hdlViewSettings, tolerance);

		Children()[0].Segments = overlaps0[0];
		Children()[1].Segments = overlaps1[0];
		Children()[2].Segments = overlaps0[1];
		Children()[3].Segments = overlaps1[1];
		#endregion Subdivide segments

		// The parent drops its list once the children own the pieces.
		Segments = null;

		return true;
	}

	//Collects the faces of each polygon silhouette that fall into the node, sorted by screen area.
	private List<FaceArea> SortFacesByArea(List<PolygonHits> polygonHits) {
		// One entry per polygon and face hit; PolygonIndex points into polygonHits, not into the
		// silhouette list.
		List<FaceArea> faceAreas = new List<FaceArea>();

		for (int i = 0; i < polygonHits.Count; i++) {
			PolygonHits hit = polygonHits[i];

			for (int j = 0; j < hit.faceIndices.Count; j++) {
				int faceIndex = hit.faceIndices[j];
				faceAreas.Add(new FaceArea(faceIndex, i, hit.polygonData.FacesScreenAreas[faceIndex]));
			}
		}

		// Ascending by area; callers walk the list from the end so the largest faces are tried
		// first.
		faceAreas.Sort(FaceArea.CompareByArea);

		return faceAreas;
	}

	internal void ComputeHiddenLines(HiddenLinesView hdlView, double tolerance, BackgroundWorker backgroundWorker, DoWorkEventArgs e, List<List<int>> paths, int totalNodes) {
		hdlView.ProgressMax++;
		hdlView.ProgressMessage = hdlView.ComputingVisibilityText;
		hdlView.UpdateProgress(hdlView.ProgressMax, hdlView.ProgressMaxValue, hdlView.ProgressMessage, backgroundWorker, true);

		bool keepHiddenSegments = hdlView.HdlViewSettings.KeepHiddenSegments;
		// One output slot per leaf; each parallel iteration writes only its own slot, so no
		// locking is needed, and the merge below keeps leaf order.
		LayerOutput[] layers = new LayerOutput[totalNodes];

		HiddenLinesViewSettings settings = hdlView.HdlViewSettings;
		// Polygon screen data is refreshed once here, before the parallel loop that only reads it.
		foreach (SilhoWireData silhoData in hdlView.HdlViewSettings.SilhouetteWireDatas) {
			if (silhoData is SilhoPolygonData) {		// interested in polygon silhouettes only
				SilhoPolygonData silhoPolyData = (SilhoPolygonData)silhoData;

				silhoPolyData.UpdateScreenVerticesDeptValuesAndReverseFaceIfNeeded();
				silhoPolyData.UpdateIsBadParameter();
			}
		}

		int progress = hdlView.GetProgressStep(totalNodes);

		Parallel.For(0, totalNodes, (i, loop) => {
			List<int> path = paths[i];
			QuadTreeNode currNode = (QuadTreeNode)FindByPath(path);

			IList<GfxElement> newNodeOverlaps = currNode.Segments;

			for (int j = 0; j < newNodeOverlaps.Count; j++) {
				GfxElement svd = newNodeOverlaps[j];
				// Points restarts as the segment's two 3D endpoints from coefficients 0..2 and
				// 3..5; crossing points are appended to it later.
				svd.Points = new List<double[]>();
				svd.Points.Add(new double[] { svd.coefficients[0], svd.coefficients[1], svd.coefficients[2] });
				svd.Points.Add(new double[] { svd.coefficients[3], svd.coefficients[4], svd.coefficients[5] });
			}

			List<PolygonHits> polygonHits = null;
			List<FaceArea> faceAreas = null;
			// With no segments, polygonHits and faceAreas stay null; the loops below that use them
			// then run zero times.
			if (newNodeOverlaps.Count > 0) {
				polygonHits = GetTransformedSelectionFacesScreenInNode(currNode, hdlView.HdlViewSettings.SilhouetteWireDatas);
				faceAreas = SortFacesByArea(polygonHits);
			}

			layers[i] = new LayerOutput();

			IList<GfxElement> hiddenSegments;
			// Runs before splitting, so segments wholly hidden by a big face skip the pairwise
			// intersection pass.
			ExtractHiddenSegments(polygonHits, faceAreas, currNode.Area(), newNodeOverlaps, out hiddenSegments);

			if (keepHiddenSegments) {
				AddHiddenSegments(hiddenSegments, layers[i]);
			}

			// Order matters: segment j got its crossings with every earlier segment when those
			// were processed, and gets those with later ones in its own call, so its Points list
			// is complete just before DistributeSegments reads it.
			for (int j = 0; j < newNodeOverlaps.Count; j++) {
				SplitAtIntersections(j, newNodeOverlaps, tolerance);
				DistributeSegments(newNodeOverlaps[j], layers[i], polygonHits, faceAreas, keepHiddenSegments);
			}

			// Stop halts new iterations only; the cancellation check after the loop decides
			// whether results are merged.
			if (!hdlView.UpdateProgressAndCheckCancelledParallel(progress, hdlView.ProgressMessage, backgroundWorker, e)) {
				loop.Stop();
			}
		});

		// A cancelled run returns without merging any partial results.
		if (hdlView.Cancelled(backgroundWorker, e)) {
			return;
		}

		foreach (LayerOutput layer in layers) {
			hdlView.SolidFrontLineEntities.AddRange(layer.visibleSegsIndices);
			hdlView.DashFrontLineEntities.AddRange(layer.visibleDashedSegsIndices);
			hdlView.DashFaceContourLineEntities.AddRange(layer.visibleFaceContourDashedSegsIndices);
		}

		// The hidden lists are merged only when hidden segments are kept; otherwise they stay
		// empty.
		if (settings.KeepHiddenSegments) {
			foreach (LayerOutput layer in layers) {
				hdlView.SolidBackLineEntities.AddRange(layer.hiddenSegsIndices);
				hdlView.DashBackLineEntities.AddRange(layer.hiddenDashedSegsIndices);
				hdlView.DashBackContourLineEntities.AddRange(layer.hiddenFaceContourDashedSegsIndices);
			}
		}
	}

	private List<PolygonHits> GetTransformedSelectionFacesScreenInNode(QuadTreeNode node, IList<SilhoWireData> silhouetteWireDatas) {
		List<PolygonHits> keptFacesInCameraWithinDist = new List<PolygonHits>();

		foreach (SilhoWireData silhoData in silhouetteWireDatas) {
			if (silhoData is SilhoPolygonData) {
				SilhoPolygonData silhoPolyData = (SilhoPolygonData)silhoData;

				// Skips polygons whose screen box does not overlap the node; a box that only
				// touches the node's edge counts as outside.
				if (!(silhoPolyData.screenBoxMin.X >= node.MaxX || silhoPolyData.screenBoxMax.X <= node.MinX ||
					silhoPolyData.screenBoxMin.Y >= node.MaxY || silhoPolyData.screenBoxMax.Y <= node.MinY)) {

					List<int> foundInNode;

					// Check which faces fall into bounding box
					HiddenLinesView.FacesFallingIntoArea(node.MinX, node.MaxX, node.MinY, node.MaxY, silhoPolyData.Faces, silhoPolyData.ScreenVertices, silhoPolyData.ValidFacesIndices, out foundInNode);

					// Polygons with no face in the node are left out, so each hit has at least one
					// face index.
					if (foundInNode.Count > 0) {
						PolygonHits newHit;
						newHit = default(PolygonHits);
						newHit.faceIndices = foundInNode;
						newHit.polygonData = silhoPolyData;

						keptFacesInCameraWithinDist.Add(newHit);
					}
				}
			}
		}

		return keptFacesInCameraWithinDist;
	}

	//Moves the segments lying completely behind a large face to the hidden list.
	private void ExtractHiddenSegments(List<PolygonHits> polygonHits, List<FaceArea> faceAreas, double nodeArea, IList<GfxElement> segments, out IList<GfxElement> hiddenSegments) {
		int count = segments.Count;
		hiddenSegments = new List<GfxElement>(count / 2);
		// Only faces covering at least a tenth of the node are tested; e.g. a node area of 1000
		// ignores faces under 100.
		double minArea = nodeArea / 10d;

		// Walks backwards so RemoveAt(k) does not shift segments still to be visited.
		for (int k = count - 1; k >= 0; k--) {
			GfxElement segment = segments[k];

			for (int o = faceAreas.Count - 1; o >= 0; o--) {
				FaceArea faceArea = faceAreas[o];

				// faceAreas is ascending, so once one face is too small every remaining one is
				// too.
				if (faceArea.Area < minArea) {
					break;
				}

				PolygonHits hit = polygonHits[faceArea.PolygonIndex];
				int faceIndex = faceArea.FaceIndex;
				SilhoPolygonData polygon = hit.polygonData;

				// Skips the face the segment belongs to: the same attributes object and a face
				// index matching its ColorIndex or LineTypeIndex.
				if ((faceIndex != segment.ColorIndex && faceIndex != segment.LineTypeIndex) || !ReferenceEquals(polygon.Attributes, segment.GetAttributes())) {
					int[] outerLoop = polygon.Faces[faceIndex].Loops[0];
					double[] start = segment.Points[0];
					double[] end = segment.Points[1];
					double startDepth = start[2];
					double endDepth = end[2];
					bool inFront = true;

					// If both ends have depth no greater than every outer-loop vertex, the segment
					// counts as in front and the face is not tested further.
					for (int n = 0; n < outerLoop.Length; n++) {
						if (startDepth > polygon.ScreenVertices[outerLoop[n], 2] || endDepth > polygon.ScreenVertices[outerLoop[n], 2]) {
							inFront = false;
							break;
						}
					}

					if (!inFront && SegmentInsideFace(start, end, polygon.ScreenVertices, polygon.Faces[faceIndex].Loops)) {
						double[] origin = new double[] { polygon.ScreenVertices[outerLoop[0], 0], polygon.ScreenVertices[outerLoop[0], 1], polygon.ScreenVertices[outerLoop[0], 2] };
						// Signed distances of the endpoints from the face plane along its Z axis,
						// measured from the first outer-loop vertex.
						double startDistance = Vector3D.Dot(new Point3D(start[0] - origin[0], start[1] - origin[1], start[2] - origin[2]), polygon.FacesAxisZ[faceIndex]);
						double endDistance = Vector3D.Dot(new Point3D(end[0] - origin[0], end[1] - origin[1], end[2] - origin[2]), polygon.FacesAxisZ[faceIndex]);
						// Tolerance grows with depth, e.g. depth 500 gives 0.0005; both ends must
						// clear the plane by more than their own tolerance for the segment to be
						// hidden.
						double startTolerance = startDepth * 1e-06;
						double endTolerance = endDepth * 1e-06;

						if (startDistance > startTolerance && endDistance > endTolerance) {
							hiddenSegments.Add(segment);
							// A hidden segment leaves the node's list, so the later intersection
							// and midpoint steps never see it.
							segments.RemoveAt(k);
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Writes each wholly hidden segment to the hidden list for its style, with z set to 0.
	/// </summary>
	private void AddHiddenSegments(IList<GfxElement> segments, LayerOutput output) {
		foreach (GfxElement segment in segments) {
			IList<CoefficientSet> target;

			switch (segment.Style) {
				case GfxElement.ElementStyle.Dashed:
					target = output.hiddenDashedSegsIndices;
					break;
				case GfxElement.ElementStyle.Solid:
					target = output.hiddenSegsIndices;
					break;
				case GfxElement.ElementStyle.FaceContourDashed:
					target = output.hiddenFaceContourDashedSegsIndices;
					break;
				default:
					return;
			}

			target.Add(new CoefficientSet(new double[] { segment.Points[0][0], segment.Points[0][1], 0d, segment.Points[1][0], segment.Points[1][1], 0d }, segment.GetAttributes(), segment.GetLayer(), segment.GetParent(), segment.GetPriority(), false));
		}
	}

	/// <summary>
	/// Splits a segment at its sorted points and sends each piece to the visible or hidden list for
	/// its style, judging the piece by its midpoint; hidden pieces are dropped unless
	/// keepHiddenSegments is set.
	/// </summary>
	internal void DistributeSegments(GfxElement segment, LayerOutput output, List<PolygonHits> polygonHits, List<FaceArea> faceAreas, bool keepHiddenSegments) {
		IList<CoefficientSet> visible, hidden;

		switch (segment.Style) {
			case GfxElement.ElementStyle.Dashed:
				visible = output.visibleDashedSegsIndices;
				hidden = output.hiddenDashedSegsIndices;
				break;
			case GfxElement.ElementStyle.Solid:
				visible = output.visibleSegsIndices;
				hidden = output.hiddenSegsIndices;
				break;
			case GfxElement.ElementStyle.FaceContourDashed:
				visible = output.visibleFaceContourDashedSegsIndices;
				hidden = output.hiddenFaceContourDashedSegsIndices;
				break;
			default:
				return;
		}

		// Reused buffer; IsPointHidden reads it before the next overwrite.
		double[] midPoint = new double[3];

		// Example: Points (0,0), (4,0), (10,0) give two pieces, tested at midpoints (2,0) and
		// (7,0).
		for (int h = 1; h < segment.Points.Count; h++) {
			double[] prev = segment.Points[h - 1];
			double[] curr = segment.Points[h];

			midPoint[0] = (prev[0] + curr[0]) / 2d;
			midPoint[1] = (prev[1] + curr[1]) / 2d;
			midPoint[2] = (prev[2] + curr[2]) / 2d;

			if (IsPointHidden(polygonHits, faceAreas, segment, midPoint)) {
				if (keepHiddenSegments) {
					hidden.Add(new CoefficientSet(new double[] { prev[0], prev[1], 0d, curr[0], curr[1], 0d }, segment.GetAttributes(), segment.GetLayer(), segment.GetParent(), segment.GetPriority(), false));
				}
			} else {
				visible.Add(new CoefficientSet(new double[] { prev[0], prev[1], 0d, curr[0], curr[1], 0d }, segment.GetAttributes(), segment.GetLayer(), segment.GetParent(), segment.GetPriority(), false));
			}
		}
	}

	//Adds to the segment at the given index the points where it crosses the following segments.
	internal static void SplitAtIntersections(int index, IList<GfxElement> segments, double tolerance) {
		GfxElement current = segments[index];
		double[] coefficients = current.coefficients;
		Segment2D currentSegment = new Segment2D(coefficients[0], coefficients[1], coefficients[3], coefficients[4]);
		Segment2D otherSegment = new Segment2D();
		GfxElement.ElementStyle style = current.Style;

		// Only later segments are tested here; earlier ones already added their crossing points to
		// this segment during their own call.
		for (int f = index + 1; f < segments.Count; f++) {
			GfxElement other = segments[f];

			// Two face-contour dashed segments are never split against each other; any other pair
			// is.
			if (style != GfxElement.ElementStyle.FaceContourDashed || other.Style != GfxElement.ElementStyle.FaceContourDashed) {
				double[] otherCoefficients = other.coefficients;
				otherSegment.P0.X = otherCoefficients[0];
				otherSegment.P0.Y = otherCoefficients[1];
				otherSegment.P1.X = otherCoefficients[3];
				otherSegment.P1.Y = otherCoefficients[4];

				// New arrays each time, since they are stored in Points lists.
				double[] currentPoint = new double[3];
				double[] otherPoint = new double[3];
				double[] currentSecondPoint = null;
				double[] otherSecondPoint = null;

				if (Intersect(index, f, segments, currentSegment, otherSegment, ref currentPoint, ref otherPoint, ref currentSecondPoint, ref otherSecondPoint, tolerance)) {
					current.Points.Add(currentPoint);
					other.Points.Add(otherPoint);

					if (currentSecondPoint != null) {
						current.Points.Add(currentSecondPoint);
						other.Points.Add(otherSecondPoint);
					}
				}
			}
		}

		// The points lie on one 2D line, so ordering by X, then by Y for vertical segments,
		// arranges them along the segment.
		current.Points.Sort(new PointComparer(tolerance));

		if (current.Points.Count > 2) {
			// Near-equal points would otherwise make zero-length pieces in DistributeSegments.
			current.Points = RemoveDuplicates(current.Points, tolerance);
		}
	}

	/// <summary>
	/// Keeps the first point of each run of points equal in 2D within tolerance; sorted input keeps
	/// such points adjacent. Example: A, A2, B with A2 near A gives A, B: the inner loop meets B at
	/// j = 2, sets i = 1, and the outer increment resumes at B.
	/// </summary>
	private static List<double[]> RemoveDuplicates(List<double[]> points, double tolerance) {
		List<double[]> result = new List<double[]>(points.Count);

		for (int i = 0; i < points.Count; i++) {
			double[] point = points[i];

			for (int j = i + 1; j < points.Count; j++) {
				if (!devDept.Geometry.Utility.AreEqual2D(point, points[j], tolerance)) {
					i = j - 1;
					break;
				}

				// A run reaching the end of the list sets i to the last index, so the outer loop
				// ends after adding the run's first point.
				if (j == points.Count - 1) {
					i = j;
				}
			}

			result.Add(point);
		}

		return result;
	}

	/// <summary>
	/// Maps a 2D crossing, touch or overlap of two segments back onto each segment's 3D
	/// coefficients; an overlap also yields its second end as an extra point pair.
	/// </summary>
	private static bool Intersect(int firstIndex, int secondIndex, IList<GfxElement> segments, Segment2D first, Segment2D second, ref double[] firstPoint, ref double[] secondPoint, ref double[] firstOverlapPoint, ref double[] secondOverlapPoint, double tolerance) {
		Point2D intersection, overlapEnd;
		segmentIntersectionType type = Segment2D.Intersection(first, second, out intersection, out overlapEnd, tolerance);

		if (type == segmentIntersectionType.Touch || type == segmentIntersectionType.OverlapInSegment || type == segmentIntersectionType.Cross) {
			InterpolateSegmentPoint(first, intersection, segments[firstIndex].coefficients, ref firstPoint);
			InterpolateSegmentPoint(second, intersection, segments[secondIndex].coefficients, ref secondPoint);

			if (overlapEnd != null) {
				firstOverlapPoint = new double[3];
				secondOverlapPoint = new double[3];
				InterpolateSegmentPoint(first, overlapEnd, segments[firstIndex].coefficients, ref firstOverlapPoint);
				InterpolateSegmentPoint(second, overlapEnd, segments[secondIndex].coefficients, ref secondOverlapPoint);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// t is the 2D distance from P0 to the point over the segment length, and all three coordinates
	/// are interpolated with it. Example: segment (0,0)-(10,0) with z from 2 to 7 and point (4,0)
	/// give t = 0.4 and z = 4. The distance is unsigned, so the point is taken to lie on the
	/// segment.
	/// </summary>
	internal static void InterpolateSegmentPoint(Segment2D segment, Point2D point, double[] coefficients, ref double[] result) {
		double dx = segment.P0.X - point.X;
		double dy = segment.P0.Y - point.Y;
		double t = Math.Sqrt(dx * dx + dy * dy) / segment.Length;

		result[0] = coefficients[0] + t * (coefficients[3] - coefficients[0]);
		result[1] = coefficients[1] + t * (coefficients[4] - coefficients[1]);
		result[2] = coefficients[2] + t * (coefficients[5] - coefficients[2]);
	}

	/// <summary>
	/// Returns true at the first face, largest first, that contains the point in 2D and lies in
	/// front of it by more than depth times 1e-6; unlike ExtractHiddenSegments it applies no area
	/// cutoff.
	/// </summary>
	private static bool IsPointHidden(List<PolygonHits> polygonHits, List<FaceArea> faceAreas, GfxElement segment, double[] point) {
		double depth = point[2];

		for (int h = faceAreas.Count - 1; h >= 0; h--) {
			FaceArea faceArea = faceAreas[h];
			PolygonHits hit = polygonHits[faceArea.PolygonIndex];
			int faceIndex = faceArea.FaceIndex;
			SilhoPolygonData polygon = hit.polygonData;

			if ((faceIndex != segment.ColorIndex && faceIndex != segment.LineTypeIndex) || !ReferenceEquals(polygon.Attributes, segment.GetAttributes())) {
				int[] outerLoop = polygon.Faces[faceIndex].Loops[0];
				bool inFront = true;

				for (int i = 0; i < outerLoop.Length; i++) {
					if (depth > polygon.ScreenVertices[outerLoop[i], 2]) {
						inFront = false;
						break;
					}
				}

				if (!inFront && PointInsideFace(point[0], point[1], polygon.ScreenVertices, polygon.Faces[faceIndex].Loops)) {
					double distance = Vector3D.Dot(new Point3D(point[0] - polygon.ScreenVertices[outerLoop[0], 0], point[1] - polygon.ScreenVertices[outerLoop[0], 1], point[2] - polygon.ScreenVertices[outerLoop[0], 2]), polygon.FacesAxisZ[faceIndex]);
					double tolerance = depth * 1e-06;

					if (distance > tolerance) {
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Needs both ends inside the face and, when the outer loop has four or more vertices, no
	/// crossing with any edge of any loop; for a triangle outer loop the end test alone decides.
	/// </summary>
	private static bool SegmentInsideFace(double[] start, double[] end, double[,] vertices, int[][] loops) {
		if (PointInsideFace(start[0], start[1], vertices, loops) && PointInsideFace(end[0], end[1], vertices, loops)) {
			if (loops[0].Length < 4) {
				return true;
			}

			Segment2D segment = new Segment2D(start[0], start[1], end[0], end[1]);
			Segment2D edge = new Segment2D();

			for (int g = 0; g < loops.Length; g++) {
				edge.P0.X = vertices[loops[g][0], 0];
				edge.P0.Y = vertices[loops[g][0], 1];

				Point2D intersection;

				for (int h = 1; h < loops[g].Length; h++) {
					edge.P1.X = vertices[loops[g][h], 0];
					edge.P1.Y = vertices[loops[g][h], 1];

					if (Segment2D.Intersection(segment, edge, out intersection)) {
						return false;
					}

					edge.P0.X = edge.P1.X;
					edge.P0.Y = edge.P1.Y;
				}

				// Closing edge from the loop's last vertex back to its first.
				edge.P1.X = vertices[loops[g][0], 0];
				edge.P1.Y = vertices[loops[g][0], 1];

				if (Segment2D.Intersection(segment, edge, out intersection)) {
					return false;
				}
			}

			return true;
		}

		return false;
	}

	//Inside the outer loop and outside every inner loop.
	private static bool PointInsideFace(double x, double y, double[,] vertices, int[][] loops) {
		if (PointInPolygon(x, y, vertices, loops[0])) {
			for (int e = 1; e < loops.Length; e++) {
				if (PointInPolygon(x, y, vertices, loops[e])) {
					return false;
				}
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Even-odd ray casting along X. The half-open test yi &lt;= y &lt; yj counts a vertex on the
	/// ray once and never divides by zero on horizontal edges. Example: unit square and point (0.5,
	/// 0.5): only the edges at x = 0 and x = 1 span y, and only x = 1 lies right of 0.5, so one
	/// crossing means inside.
	/// </summary>
	private static bool PointInPolygon(double x, double y, double[,] vertices, int[] loop) {
		int count = loop.Length;
		int crossings = 0;

		for (int i = 0, j = count - 1; i < count; j = i++) {
			double xi = vertices[loop[i], 0];
			double yi = vertices[loop[i], 1];
			double xj = vertices[loop[j], 0];
			double yj = vertices[loop[j], 1];

			if ((yi <= y && y < yj) || (yj <= y && y < yi)) {
				if (x < (xj - xi) * (y - yi) / (yj - yi) + xi) {
					crossings++;
				}
			}
		}

		return (crossings & 1) != 0;
	}

	/// <summary>
	/// Barycentric test of (px, py) against the triangle: u weights the edge to point 2, v the edge
	/// to point 1, and values within 1e-6 of a bound count as inside. Example: triangle (0,0),
	/// (1,0), (0,1) and point (0.25, 0.25) give u = v = 0.25, sum 0.5, so true.
	/// </summary>
	internal static bool ComputeBarycentric(double px, double py, double x0, double y0, double x1, double y1, double x2, double y2, out double u, out double v) {
		double[] v0 = new double[] { x2 - x0, y2 - y0 };
		double[] v1 = new double[] { x1 - x0, y1 - y0 };
		double[] v2 = new double[] { px - x0, py - y0 };

		double dot00 = v0[0] * v0[0] + v0[1] * v0[1];
		double dot11 = v1[0] * v1[0] + v1[1] * v1[1];
		double dot01 = v0[0] * v1[0] + v0[1] * v1[1];
		double dot02 = v0[0] * v2[0] + v0[1] * v2[1];
		double dot12 = v1[0] * v2[0] + v1[1] * v2[1];

		double invDenom = 1d / (dot00 * dot11 - dot01 * dot01);

		u = (dot11 * dot02 - dot01 * dot12) * invDenom;
		v = (dot00 * dot12 - dot01 * dot02) * invDenom;

		if (Math.Abs(u) < 1e-06 || u > 0d) {
			if (Math.Abs(v) < 1e-06 || v > 0d) {
				if (Math.Abs(u + v - 1d) < 1e-06 || u + v < 1d) {
					return true;
				}
			}
		}

		return false;
	}

	// Screen area of a face inside a polygon silhouette
	internal sealed class FaceArea {
		public int FaceIndex;
		public int PolygonIndex;
		public double Area;

		public FaceArea(int faceIndex, int polygonIndex, double area) {
			FaceIndex = faceIndex;
			PolygonIndex = polygonIndex;
			Area = area;
		}

		/// <summary>
		/// Ascending by area; equal areas compare as 0, and List.Sort does not keep their order.
		/// </summary>
		public static int CompareByArea(FaceArea first, FaceArea second) {
			if (first.Area < second.Area)
				return -1;
			else if (first.Area > second.Area)
				return 1;
			else
				return 0;
		}
	}

	//Used by HiddenLines algorithm
	private sealed class PointComparer : IComparer<double[]> {
		private double distance;

		public PointComparer(double diagonal) {
			// Ordering tolerance is 1e-9 of the value passed in; SplitAtIntersections passes its
			// tolerance here.
			this.distance = diagonal * 1e-09;
		}

		/// <summary>
		/// Orders by X, then Y, then Z, treating coordinates within distance of each other as
		/// equal.
		/// </summary>
		public int Compare(double[] o1, double[] o2) {
			if (o1[0] > o2[0] + distance)
				return 1;
			else if (o1[0] < o2[0] - distance)
				return -1;
			else if (o1[1] > o2[1] + distance)
				return 1;
			else if (o1[1] < o2[1] - distance)
				return -1;
			else if (o1[2] > o2[2] + distance)
				return 1;
			else if (o1[2] < o2[2] - distance)
				return -1;
			else
				return 0;
		}
	}
}

// Wraps an existing header so no need for deep clones
internal sealed class ShapeWrapper2 : IndexedArrayBase {

	/// <summary>
	/// Held as given; only CloneWith makes a copy.
	/// </summary>
	private StreamHeader header;

	public ShapeWrapper2(StreamHeader header) {
		this.header = header;
	}

	#region Overrides

	/// <summary>
	/// Rank, dimensions and strides come straight from the header's code count, index list and
	/// offset list.
	/// </summary>
	public override int Rank() {
		return header.GetCodeCount();
	}

	public override int[] Dimensions() {
		return header.GetIndexList();
	}

	public override int[] Strides() {
		return header.GetOffsetList();
	}

	/// <summary>
	/// Clones the header, tag, flags and the whole child tree, giving each cloned child the new
	/// copy as parent.
	/// </summary>
	public override IndexedArrayBase CloneWith(IndexedArrayBase parent) {
		ShapeWrapper2 copy = new ShapeWrapper2(header.Clone());
		copy.SetTag(GetTag());
		copy.SetFlags(GetFlags());
		copy.SetParent(parent);

		foreach (IndexedArrayBase child in GetChildren()) {
			copy.AddChild(child.CloneWith(copy));
		}

		return copy;
	}
	#endregion Overrides

	public static ShapeWrapper2 Read(EntitySnapshot snapshot) {
		return new ShapeWrapper2(StreamHeader.Read(snapshot, false));
	}
}
