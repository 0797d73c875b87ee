/*
 * Partitions screen space into a quadtree of wire segments, then decides leaf by leaf which parts
 * of each segment are visible and which are hidden behind faces of the view's silhouette data.
 * CountLeaves has to run first: it subdivides recursively, records each leaf's path of child
 * indices and returns the leaf count. ComputeVisibility takes that list and count and processes
 * the leaves in parallel. In each leaf, segments wholly covered by one face are pulled out, the
 * rest are split where they cross other segments, and each piece is tested at its midpoint against
 * faces taken from deepest to shallowest. Per-leaf results are then appended to the view's visible
 * and hidden output lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using devDept.Eyeshot;
using devDept.Geometry;

internal sealed class QuadNode : TreeNode3
{
    /// <summary>
    /// Only leaves keep their segments: Subdivide hands them to the four children and sets this to
    /// null on the parent.
    /// </summary>
    internal IList<HiddenLinesWire> Segments;
    /// <summary>
    /// Screen-space bounds of the node; children split them at their midpoints.
    /// </summary>
    internal double MinX;
    internal double MaxX;
    internal double MinY;
    internal double MaxY;

    public QuadNode(double minX, double maxX, double minY, double maxY)
          : this(minX, maxX, minY, maxY, null)
    {
    }

    public QuadNode(double minX, double maxX, double minY, double maxY, List<HiddenLinesWire> segments)
        : base()
    {
        this.Segments = segments;
        this.MinX = minX;
        this.MaxX = maxX;
        this.MinY = minY;
        this.MaxY = maxY;

        // Allocated as a four-slot QuadNode array, which the cast in GetChildren depends on;
        // Subdivide sets it to null when the node stays a leaf.
        this.children = new QuadNode[4];
    }

    public QuadNode[] GetChildren()
    {
        // Returns null on a leaf, because Subdivide cleared children there.
        return (QuadNode[])this.children;
    }

    public double Area()
    {
        // Feeds the occlusion depth cutoff in ExtractOccludedSegments.
        return (MaxX - MinX) * (MaxY - MinY);
    }

    /// <summary>
    /// Returns the number of leaves and appends one path per leaf to postProcessed, in the
    /// depth-first child order 0, 1, 2, 3 used by BuildLeaves; ComputeVisibility indexes both by
    /// leaf number, so they must come from the same call.
    /// </summary>
    public int CountLeaves(BackgroundWorker bw, DoWorkEventArgs e, HiddenLinesView hlView, double divisionTolerance, double similarityTolerance, List<List<int>> postProcessed)
    {
        int totalNodes = 0;

        LinkedList<int> stackOfNodes = new LinkedList<int>();
        BuildLeaves(hlView, divisionTolerance, similarityTolerance, stackOfNodes, postProcessed, ref totalNodes);

        return totalNodes;
    }

    /// <summary>
    /// Copies the current path so that the AddLast and RemoveLast calls made while recursing do not
    /// alter a list already stored for a leaf.
    /// </summary>
    List<int> CloneStack(LinkedList<int> stackOfNodes)
    {
        List<int> clonedStackOfNodes = new List<int>();

        LinkedListNode<int> tmpNode = stackOfNodes.First;
        while (tmpNode != null)
        {
            clonedStackOfNodes.Add(tmpNode.Value);

            tmpNode = tmpNode.Next;
        }

        return clonedStackOfNodes;
    }

    void BuildLeaves(HiddenLinesView hlView, double divisionTolerance, double similarityTolerance, LinkedList<int> stackOfNodes, List<List<int>> postProcessedTrianglesNew, ref int totalNodes)
    {
        HiddenLinesViewSettings settings = hlView.HdlViewSettings;

        if (!Subdivide(settings, divisionTolerance, similarityTolerance, ref totalNodes)) // manage leaf node 
        {
            // stackOfNodes holds the child indices taken from the root to this leaf, for example
            // [2, 0] for the bottom-left child of the top-left quadrant.
            List<int> postProcessedTriangles = CloneStack(stackOfNodes);
            postProcessedTrianglesNew.Add(postProcessedTriangles);

            hlView.agcq(null, null, Segments);
            return;
        }

        // recursive calls
        stackOfNodes.AddLast(0);
        // Each child index is pushed before the recursive call and popped after it, so the path is
        // right for every leaf reached below that child.
        GetChildren()[0].BuildLeaves(hlView, divisionTolerance, similarityTolerance, stackOfNodes, postProcessedTrianglesNew, ref totalNodes);
        stackOfNodes.RemoveLast();

        stackOfNodes.AddLast(1);
        GetChildren()[1].BuildLeaves(hlView, divisionTolerance, similarityTolerance, stackOfNodes, postProcessedTrianglesNew, ref totalNodes);
        stackOfNodes.RemoveLast();

        stackOfNodes.AddLast(2);
        GetChildren()[2].BuildLeaves(hlView, divisionTolerance, similarityTolerance, stackOfNodes, postProcessedTrianglesNew, ref totalNodes);
        stackOfNodes.RemoveLast();

        stackOfNodes.AddLast(3);
        GetChildren()[3].BuildLeaves(hlView, divisionTolerance, similarityTolerance, stackOfNodes, postProcessedTrianglesNew, ref totalNodes);
        stackOfNodes.RemoveLast();
    }

    /// <summary>
    /// Returns false, and counts one leaf, when the node holds 25 or fewer segments or when half
    /// its width or height is below similarityTolerance; for example bounds 0 to 1 give a half
    /// width of 0.5, so a tolerance of 0.6 keeps the node whole. Otherwise it creates four children
    /// and moves the segments into them.
    /// </summary>
    bool Subdivide(HiddenLinesViewSettings settings, double divisionTolerance, double similarityTolerance, ref int totalNodes)
    {
        // don't divide if the segments are few
        if (Segments.Count <= 25)
        {
            this.children = null;

            totalNodes++;

            return false;
        }

        // The midpoints are the split lines shared by all four children.
        double midX = (MinX + MaxX) / 2;
        double midY = (MinY + MaxY) / 2;

        // don't divide if the threshold is reached
        if (midX - MinX < similarityTolerance || midY - MinY < similarityTolerance)
        {
            this.children = null;

            totalNodes++;

            return false;
        }

        // Bottom Left 
        this.children[0] = new QuadNode(MinX, midX, MinY, midY);

        // Bottom Right 
        this.children[1] = new QuadNode(midX, MaxX, MinY, midY);

        // Top Left 
        this.children[2] = new QuadNode(MinX, midX, midY, MaxY);

        // Top Right 
        this.children[3] = new QuadNode(midX, MaxX, midY, MaxY);

        // split silho segments
        var separated = HiddenLinesView.agcy(Segments, 0, midX, settings, divisionTolerance);
        // agcy splits a list at a value along an axis; as the assignments below show, the x split
        // (axis 0) gives left at index 0 and right at index 1, and each y split (axis 1) gives
        // bottom at index 0 and top at index 1, matching child slots 0 bottom left, 1 bottom
        // right, 2 top left, 3 top right.
        var separatedLeft = HiddenLinesView.agcy(separated[0], 1, midY, settings, divisionTolerance);
        var separatedRight = HiddenLinesView.agcy(separated[1], 1, midY, settings, divisionTolerance);

        GetChildren()[0].Segments = separatedLeft[0];
        GetChildren()[1].Segments = separatedRight[0];
        GetChildren()[2].Segments = separatedLeft[1];
        GetChildren()[3].Segments = separatedRight[1];

        Segments = null;

        return true;
    }

    /// <summary>
    /// Flattens every face index of every selection into one entry that remembers the selection's
    /// position in preProcessed, then sorts the entries by the owner's depth for that face,
    /// smallest first; callers scan from the end, so the deepest faces are tried first.
    /// </summary>
    List<VisibilityEntry> OrderByDepth(List<IndexedSelection> preProcessed)
    {
        List<VisibilityEntry> ordered = new List<VisibilityEntry>();

        for (int i = 0; i < preProcessed.Count; i++)
        {
            IndexedSelection silhoPre = preProcessed[i];
            for (int j = 0; j < silhoPre.Indices.Count; j++)
            {
                int faceId = silhoPre.Indices[j];

                ordered.Add(new VisibilityEntry(faceId, i, silhoPre.Owner.Depths[faceId]));
            }
        }

        ordered.Sort(VisibilityEntry.CompareDepth);

        return ordered;
    }

    /// <summary>
    /// postProcessed and totalNodes must come from CountLeaves on this same tree: leaf h is reached
    /// by following postProcessed[h], and its results go into childrenData[h].
    /// </summary>
    internal void ComputeVisibility(HiddenLinesView hlView, double tolerance, BackgroundWorker bw, DoWorkEventArgs e, List<List<int>> postProcessed, int totalNodes)
    {
        // Advances the shared progress step and label before the parallel work begins.
        hlView.afzy++;
        hlView.afzz = hlView.ComputingVisibilityText;

        hlView.UpdateProgress(hlView.afzy, hlView.afzx, hlView.afzz, bw, true);

        bool keepHiddenLines = hlView.HdlViewSettings.KeepHiddenSegments;

        ElementGroups[] childrenData = new ElementGroups[totalNodes];
        HiddenLinesViewSettings settings = hlView.HdlViewSettings;

        // we need to compute screen data for silhouettes here not to have to recompute it for each and every lines->surfaces segment
        foreach (SilhoWireData silho in hlView.HdlViewSettings.aggu)
        {
            if (silho is HiddenLineWireData)
            {
                HiddenLineWireData wireData = silho as HiddenLineWireData;

                wireData.BuildVisibleIndices();
                wireData.ComputeFaceNormals();
            }
        }

        int workersCount = hlView.agaw(totalNodes);
        // Each iteration writes its results only to its own childrenData slot; the view's output
        // lists are filled after the loop, one leaf after another.
        Parallel.For(0, totalNodes,
                                    (h, parallelLoopState) =>
                                    {
                                        // collect from leaves
                                        List<int> triangles = postProcessed[h];

                                        // Descend receives the path that BuildLeaves recorded for
                                        // leaf h, and the node it returns is cast to QuadNode.
                                        QuadNode thisNode = (QuadNode)Descend(triangles);

                                        var swd = thisNode.Segments;
                                        // Each segment restarts from just its two 3D endpoints,
                                        // values 0 to 2 and 3 to 5 of xim; SplitLineAtCrossings
                                        // later adds crossing points to this list.
                                        foreach (var segment in swd)
                                            segment.Segments = new List<double[]> { new double[] { segment.xim[0], segment.xim[1], segment.xim[2] }, new double[] { segment.xim[3], segment.xim[4], segment.xim[5] } };

                                        List<IndexedSelection> allPreProcessed = null;
                                        List<VisibilityEntry> orderedTriangles = null;
                                        // With no segments both silhouette lists stay null, which
                                        // does no harm: ExtractOccludedSegments and the split loop
                                        // below both iterate over swd and do nothing when it is
                                        // empty.
                                        if (swd.Count > 0)
                                        {
                                            allPreProcessed = CollectSilhouettes(thisNode, hlView.HdlViewSettings.aggu);
                                            orderedTriangles = OrderByDepth(allPreProcessed);
                                        }

                                        childrenData[h] = new ElementGroups();
                                        IList<HiddenLinesWire> postProcessedSegments;

                                        // Wholly covered segments are removed from swd here, so
                                        // only the remaining ones are split and classified below;
                                        // when hidden segments are kept, the removed ones go into
                                        // the hidden groups.
                                        ExtractOccludedSegments(allPreProcessed, orderedTriangles, thisNode.Area(), swd, out postProcessedSegments, hlView.afzw);

                                        if (keepHiddenLines)
                                            AddHiddenSegments(postProcessedSegments, childrenData[h]);

                                        // split at crossings, then classify hide/show
                                        for (int i = 0; i < swd.Count; i++)
                                        {
                                            // Line i is classified right after its own pass.
                                            // Crossings with earlier lines were added to it during
                                            // their passes, and crossings with later lines are
                                            // added now, so its point list is complete when it is
                                            // classified.
                                            QuadNode.SplitLineAtCrossings(i, swd, tolerance);
                                            ClassifyLineSegments(swd[i], childrenData[h], allPreProcessed, orderedTriangles, keepHiddenLines, hlView.afzw);
                                        }

                                        // A false result stops the loop for the leaves not yet
                                        // started.
                                        if (!hlView.UpdateProgressAndCheckCancelledParallel(workersCount, hlView.afzz, bw, e))
                                            parallelLoopState.Stop();
                                    });

        // A cancelled run returns before anything is appended to the view's lists.
        if (hlView.Cancelled(bw, e)) return;

        // gather results
        List<OutputSegment> visibleSilhoSegments = hlView.afyu;
        List<OutputSegment> visibleEdgeSegments = hlView.afyv;
        List<OutputSegment> visibleWireSegments = hlView.afyw;

        List<OutputSegment> hiddenSilhoSegments = hlView.afyz;
        List<OutputSegment> hiddenEdgeSegments = hlView.afza;
        List<OutputSegment> hiddenWireSegments = hlView.afzb;
        // ElementGroups fields serve as buckets: Points, Lines and Triangles hold visible
        // silhouette, edge and wire pieces, and Quads, Tetrahedra and Hexahedra hold the hidden
        // ones. ClassifyLineSegments and AddHiddenSegments use the same mapping.
        foreach (ElementGroups groups in childrenData)
        {
            visibleSilhoSegments.AddRange(groups.Points);
            visibleEdgeSegments.AddRange(groups.Lines);
            visibleWireSegments.AddRange(groups.Triangles);
        }

        if (settings.KeepHiddenSegments)
        {
            foreach (ElementGroups groups in childrenData)
            {
                hiddenSilhoSegments.AddRange(groups.Quads);
                hiddenEdgeSegments.AddRange(groups.Tetrahedra);
                hiddenWireSegments.AddRange(groups.Hexahedra);
            }
        }
    }

    /// <summary>
    /// Keeps only HiddenLineWireData whose screen box overlaps the node's rectangle, with boxes
    /// that merely touch an edge counted as outside, and asks agcw for the face indices that
    /// concern the rectangle; a selection with no faces is dropped, so every entry returned has at
    /// least one index.
    /// </summary>
    List<IndexedSelection> CollectSilhouettes(QuadNode node, IList<SilhoWireData> silhos)
    {
        List<IndexedSelection> result = new List<IndexedSelection>();
        foreach (var silho in silhos)
        {
            if (silho is HiddenLineWireData)
            {
                var silhoData = silho as HiddenLineWireData;

                if (silhoData.screenBoxMin.X >= node.MaxX || silhoData.screenBoxMax.X <= node.MinX || silhoData.screenBoxMin.Y >= node.MaxY || silhoData.screenBoxMax.Y <= node.MinY)
                    continue; // completely outside

                List<int> visibility;
                HiddenLinesView.agcw(node.MinX, node.MaxX, node.MinY, node.MaxY, silhoData.Faces, silhoData.ScreenVertices, silhoData.VisibleIndices, out visibility);

                if (visibility.Count > 0)
                {
                    IndexedSelection preProcessed = new IndexedSelection();

                    preProcessed.Indices = visibility;
                    preProcessed.Owner = silhoData;

                    result.Add(preProcessed);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Moves into occluded each segment that a single face hides completely. Faces are tried from
    /// the deepest entry down, and the scan stops at the first entry whose depth is below a tenth
    /// of the node area; for example, area 200 gives a cutoff of 20.
    /// </summary>
    void ExtractOccludedSegments(List<IndexedSelection> preProcessed, List<VisibilityEntry> ordered, double area, IList<HiddenLinesWire> segments, out IList<HiddenLinesWire> occluded, double minDepth)
    {
        int count = segments.Count;
        occluded = new List<HiddenLinesWire>(count / 2);
        double depthLimit = area / 10;

        // Walking backwards lets RemoveAt drop the current segment without shifting segments that
        // are still to be checked.
        for (int l = count - 1; l >= 0; l--)
        {
            HiddenLinesWire segment = segments[l];
            for (int p = ordered.Count - 1; p >= 0; p--)
            {
                VisibilityEntry entry = ordered[p];
                if (entry.Depth < depthLimit)
                    break;

                IndexedSelection selection = preProcessed[entry.BatchIndex];
                int faceIndex = entry.LineIndex;
                HiddenLineWireData wireData = selection.Owner;

                // A face is skipped only when it is one of the segment's own faces, offsetOne or
                // offsetTwo, on the same Attributes object.
                if ((faceIndex != segment.offsetOne && faceIndex != segment.offsetTwo) || !ReferenceEquals(wireData.Attributes, segment.pun()))
                {
                    int[] outer = wireData.Faces[faceIndex].Rows[0];
                    double[] start = segment.Segments[0];
                    double[] end = segment.Segments[1];
                    double startDepth = start[2];
                    double endDepth = end[2];

                    // inFront stays true when neither endpoint's z exceeds the z of any outer-loop
                    // vertex; only otherwise can this face hide the segment.
                    bool inFront = true;
                    for (int o = 0; o < outer.Length; o++)
                    {
                        if (startDepth > wireData.ScreenVertices[outer[o], 2] || endDepth > wireData.ScreenVertices[outer[o], 2])
                        {
                            inFront = false;
                            break;
                        }
                    }

                    if (!inFront && IsSegmentInsideFace(wireData, faceIndex, start, end, minDepth))
                    {
                        double[] origin = new double[] { wireData.ScreenVertices[outer[0], 0], wireData.ScreenVertices[outer[0], 1], wireData.ScreenVertices[outer[0], 2] };
                        // These are the signed distances of both endpoints from the face plane,
                        // measured through the first outer vertex along FaceNormals. The segment
                        // counts as hidden only when both exceed a margin relative to its own
                        // depth; for example, an endpoint at depth 500 needs a distance above
                        // 0.0005.
                        double startDistance = Vector3D.Dot(new Point3D(start[0] - origin[0], start[1] - origin[1], start[2] - origin[2]), wireData.FaceNormals[faceIndex]);
                        double endDistance = Vector3D.Dot(new Point3D(end[0] - origin[0], end[1] - origin[1], end[2] - origin[2]), wireData.FaceNormals[faceIndex]);

                        if (startDistance > startDepth * 1e-6 && endDistance > endDepth * 1e-6)
                        {
                            occluded.Add(segment);
                            segments.RemoveAt(l);
                            // One covering face is enough, so the face scan for this segment ends
                            // here.
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes each removed segment as one hidden piece from its two endpoints, flattened to z 0,
    /// into the group for its line type.
    /// </summary>
    void AddHiddenSegments(IList<HiddenLinesWire> segments, ElementGroups groups)
    {
        foreach (HiddenLinesWire segment in segments)
        {
            IList<OutputSegment> target;
            switch (segment.LineType)
            {
                case HiddenLinesViewSettings.lineType.Edge:
                    target = groups.Tetrahedra;
                    break;
                case HiddenLinesViewSettings.lineType.Silho:
                    target = groups.Quads;
                    break;
                case HiddenLinesViewSettings.lineType.Wire:
                    target = groups.Hexahedra;
                    break;
                default:
                    return;
            }

            target.Add(new OutputSegment(new double[] { segment.Segments[0][0], segment.Segments[0][1], 0, segment.Segments[1][0], segment.Segments[1][1], 0 }, segment.pun(), segment.xiu(), segment.pul(), segment.puj(), segment.xis()));
        }
    }

    internal void ClassifyLineSegments(HiddenLinesWire line, ElementGroups groups, List<IndexedSelection> preProcessed, List<VisibilityEntry> ordered, bool keepHidden, double minDepth)
    {
        // Lines marked showBackEdges produce no output here.
        if (line.showBackEdges)
            return;

        IList<OutputSegment> visible, hidden;
        switch (line.LineType)
        {
            case HiddenLinesViewSettings.lineType.Edge:
                visible = groups.Lines;
                hidden = groups.Tetrahedra;
                break;
            case HiddenLinesViewSettings.lineType.Silho:
                visible = groups.Points;
                hidden = groups.Quads;
                break;
            case HiddenLinesViewSettings.lineType.Wire:
                visible = groups.Triangles;
                hidden = groups.Hexahedra;
                break;
            default:
                return;
        }

        // Each consecutive pair of sorted points is one piece, and its midpoint decides the whole
        // piece; pieces whose midpoint z is below minDepth go to neither output.
        double[] mid = new double[3];
        for (int j = 1; j < line.Segments.Count; j++)
        {
            double[] p0 = line.Segments[j - 1];
            double[] p1 = line.Segments[j];

            mid[0] = (p0[0] + p1[0]) / 2;
            mid[1] = (p0[1] + p1[1]) / 2;
            mid[2] = (p0[2] + p1[2]) / 2;

            if (!(mid[2] < minDepth))
            {
                // showHiddenEdges puts the piece in the hidden group without testing faces; hidden
                // pieces are stored only when keepHidden is set.
                if (line.showHiddenEdges || IsPointHidden(preProcessed, ordered, line, mid, minDepth))
                {
                    if (keepHidden)
                        hidden.Add(new OutputSegment(new double[] { p0[0], p0[1], 0, p1[0], p1[1], 0 }, line.pun(), line.xiu(), line.pul(), line.puj(), line.xis()));
                }
                else
                {
                    visible.Add(new OutputSegment(new double[] { p0[0], p0[1], 0, p1[0], p1[1], 0 }, line.pun(), line.xiu(), line.pul(), line.puj(), line.xis()));
                }
            }
        }
    }

    /// <summary>
    /// Tests line index only against the lines after it, so each pair is handled once and the
    /// crossing is added to both lines, each interpolated in 3D along its own endpoints. Lines
    /// flagged by xis are left out, and two Wire lines are never split against each other.
    /// Afterwards the points are sorted and near duplicates are merged.
    /// </summary>
    internal static void SplitLineAtCrossings(int index, IList<HiddenLinesWire> lines, double tolerance)
    {
        HiddenLinesWire line = lines[index];
        if (line.xis())
            return;

        double[] coords = line.xim;
        Segment2D segment = new Segment2D(coords[0], coords[1], coords[3], coords[4]);
        Segment2D other = new Segment2D();
        HiddenLinesViewSettings.lineType lineType = line.LineType;

        for (int j = index + 1; j < lines.Count; j++)
        {
            HiddenLinesWire otherLine = lines[j];
            if (otherLine.xis())
                continue;

            if (lineType == HiddenLinesViewSettings.lineType.Wire && otherLine.LineType == HiddenLinesViewSettings.lineType.Wire)
                continue;

            double[] otherCoords = otherLine.xim;
            other.P0.X = otherCoords[0];
            other.P0.Y = otherCoords[1];
            other.P1.X = otherCoords[3];
            other.P1.Y = otherCoords[4];

            double[] first = new double[3];
            double[] second = new double[3];
            double[] firstOverlap = null;
            double[] secondOverlap = null;

            if (IntersectSegments(index, j, lines, segment, other, ref first, ref second, ref firstOverlap, ref secondOverlap, tolerance))
            {
                line.Segments.Add(first);
                otherLine.Segments.Add(second);

                if (firstOverlap != null)
                {
                    line.Segments.Add(firstOverlap);
                    otherLine.Segments.Add(secondOverlap);
                }
            }
        }

        // Sorting by x, then y, then z within tolerance puts the points in order along a straight
        // segment, falling back to y when the segment is vertical; the pieces may run from end to
        // start, which classification does not depend on.
        line.Segments.Sort(new ToleranceComparer(tolerance));

        // Two points are just the endpoints, so duplicates can only appear once crossings were
        // added.
        if (line.Segments.Count > 2)
            line.Segments = RemoveDuplicatePoints(line.Segments, tolerance);
    }

    /// <summary>
    /// Keeps the first point of each run of points that match it in 2D within tolerance; later
    /// points are compared with that first point, not with the one before them. Example: A, then A2
    /// close to A, then B gives A, B; if every point matches A, the inner loop sets i to the last
    /// index and only A is kept.
    /// </summary>
    static List<double[]> RemoveDuplicatePoints(List<double[]> points, double tolerance)
    {
        List<double[]> result = new List<double[]>(points.Count);

        for (int i = 0; i < points.Count; i++)
        {
            double[] current = points[i];
            for (int j = i + 1; j < points.Count; j++)
            {
                double[] next = points[j];
                if (!Utility.AreEqual2D(current, next, tolerance))
                {
                    // After the outer loop's i++, scanning resumes at j, the first point that
                    // differs.
                    i = j - 1;
                    break;
                }

                if (j == points.Count - 1)
                    i = j;
            }

            result.Add(current);
        }

        return result;
    }

    /// <summary>
    /// Accepts crossing, touching and in-segment overlap results. An overlap also yields
    /// overlapEnd, and its interpolated points are returned through the overlap arguments, which
    /// stay null otherwise.
    /// </summary>
    static bool IntersectSegments(int firstIndex, int secondIndex, IList<HiddenLinesWire> lines, Segment2D firstSegment, Segment2D secondSegment, ref double[] firstPoint, ref double[] secondPoint, ref double[] firstOverlap, ref double[] secondOverlap, double tolerance)
    {
        Point2D crossing, overlapEnd;
        segmentIntersectionType type = Segment2D.Intersection(firstSegment, secondSegment, out crossing, out overlapEnd, tolerance, 1e-9);

        if (type == segmentIntersectionType.Cross || type == segmentIntersectionType.OverlapInSegment || type == segmentIntersectionType.Touch)
        {
            ComputeInterpolatedPoint(firstSegment, crossing, lines[firstIndex].xim, ref firstPoint);
            ComputeInterpolatedPoint(secondSegment, crossing, lines[secondIndex].xim, ref secondPoint);

            if (overlapEnd != null)
            {
                firstOverlap = new double[3];
                secondOverlap = new double[3];

                ComputeInterpolatedPoint(firstSegment, overlapEnd, lines[firstIndex].xim, ref firstOverlap);
                ComputeInterpolatedPoint(secondSegment, overlapEnd, lines[secondIndex].xim, ref secondOverlap);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Turns a 2D point on the segment into a 3D point on the line's own coordinates, using the
    /// fraction of the 2D length measured from P0. Example: a segment from (0,0) to (4,0) and the
    /// point (1,0) give t 0.25, so z becomes z0 plus a quarter of z1 minus z0.
    /// </summary>
    internal static void ComputeInterpolatedPoint(Segment2D segment, Point2D point, double[] coords, ref double[] result)
    {
        double dx = segment.P0.X - point.X;
        double dy = segment.P0.Y - point.Y;
        double t = Math.Sqrt(dx * dx + dy * dy) / segment.Length;

        result[0] = coords[0] + t * (coords[3] - coords[0]);
        result[1] = coords[1] + t * (coords[4] - coords[1]);
        result[2] = coords[2] + t * (coords[5] - coords[2]);
    }

    /// <summary>
    /// Applies the face test of ExtractOccludedSegments to a single point: faces are scanned from
    /// the deepest, the line's own faces are skipped, and the first face that contains the point on
    /// screen and lies in front of it by more than depth times 1e-6 makes it hidden. There is no
    /// depth cutoff here, so every entry can be checked.
    /// </summary>
    static bool IsPointHidden(List<IndexedSelection> preProcessed, List<VisibilityEntry> ordered, HiddenLinesWire line, double[] point, double tolerance)
    {
        double depth = point[2];

        for (int i = ordered.Count - 1; i >= 0; i--)
        {
            VisibilityEntry entry = ordered[i];
            IndexedSelection selection = preProcessed[entry.BatchIndex];
            int faceIndex = entry.LineIndex;
            HiddenLineWireData wireData = selection.Owner;

            if ((faceIndex != line.offsetOne && faceIndex != line.offsetTwo) || !ReferenceEquals(wireData.Attributes, line.pun()))
            {
                int[] outer = wireData.Faces[faceIndex].Rows[0];

                bool inFront = true;
                for (int j = 0; j < outer.Length; j++)
                {
                    if (depth > wireData.ScreenVertices[outer[j], 2])
                    {
                        inFront = false;
                        break;
                    }
                }

                if (!inFront && IsPointInsideFace(wireData, faceIndex, point[0], point[1], tolerance))
                {
                    double distance = Vector3D.Dot(new Point3D(point[0] - wireData.ScreenVertices[outer[0], 0], point[1] - wireData.ScreenVertices[outer[0], 1], point[2] - wireData.ScreenVertices[outer[0], 2]), wireData.FaceNormals[faceIndex]);

                    if (distance > depth * 1e-6)
                        return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Both endpoints must be inside the face, and for a triangular outer loop, which is convex,
    /// that is enough. For larger loops the segment must also cross no edge of any loop, including
    /// the closing edge from the last vertex back to the first.
    /// </summary>
    static bool IsSegmentInsideFace(HiddenLineWireData wireData, int faceIndex, double[] start, double[] end, double tolerance)
    {
        if (IsPointInsideFace(wireData, faceIndex, start[0], start[1], tolerance) && IsPointInsideFace(wireData, faceIndex, end[0], end[1], tolerance))
        {
            int[][] loops = wireData.Faces[faceIndex].Rows;

            if (loops[0].Length < 4)
                return true;

            Segment2D segment = new Segment2D(start[0], start[1], end[0], end[1]);
            Segment2D edge = new Segment2D();

            for (int g = 0; g < loops.Length; g++)
            {
                edge.P0.X = wireData.ScreenVertices[loops[g][0], 0];
                edge.P0.Y = wireData.ScreenVertices[loops[g][0], 1];

                Point2D crossing;
                for (int i = 1; i < loops[g].Length; i++)
                {
                    edge.P1.X = wireData.ScreenVertices[loops[g][i], 0];
                    edge.P1.Y = wireData.ScreenVertices[loops[g][i], 1];

                    if (Segment2D.Intersection(segment, edge, out crossing))
                        return false;

                    edge.P0.X = edge.P1.X;
                    edge.P0.Y = edge.P1.Y;
                }

                edge.P1.X = wireData.ScreenVertices[loops[g][0], 0];
                edge.P1.Y = wireData.ScreenVertices[loops[g][0], 1];

                if (Segment2D.Intersection(segment, edge, out crossing))
                    return false;
            }

            return true;
        }

        return false;
    }

    static bool IsPointInsideFace(HiddenLineWireData wireData, int faceIndex, double x, double y, double tolerance)
    {
        SpatialRows face = wireData.Faces[faceIndex];

        if (IsPointInPolygon(x, y, wireData.ScreenVertices, face.Rows[0]))
        {
            // For faces flagged in PlaneFlags the screen point is projected onto the face plane,
            // and a projected point whose z is below tolerance counts as outside.
            if (wireData.PlaneFlags[faceIndex])
            {
                Plane plane = wireData.FacePlanes[faceIndex];
                Point3D point = new Point3D(x, y, 0);

                if (plane.PointAt(plane.Project(point)).Z < tolerance)
                    return false;
            }

            // Rows after the first are holes, and a point inside any of them is outside the face.
            for (int h = 1; h < face.Rows.Length; h++)
            {
                if (IsPointInPolygon(x, y, wireData.ScreenVertices, face.Rows[h]))
                    return false;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Even-odd test with a ray toward +x. An edge counts when it spans y under the half-open rule,
    /// which skips horizontal edges and counts a shared vertex once, and when its crossing lies to
    /// the right of x. Example: the unit square and (0.5, 0.5) cross only the edge at x 1, one
    /// crossing, so the point is inside.
    /// </summary>
    static bool IsPointInPolygon(double x, double y, double[,] vertices, int[] polygon)
    {
        int count = polygon.Length;
        int crossings = 0;

        for (int i = 0, j = count - 1; i < count; j = i++)
        {
            double xi = vertices[polygon[i], 0];
            double yi = vertices[polygon[i], 1];
            double xj = vertices[polygon[j], 0];
            double yj = vertices[polygon[j], 1];

            if ((yi <= y && y < yj) || (yj <= y && y < yi))
            {
                if (x < (xj - xi) * (y - yi) / (yj - yi) + xi)
                    crossings++;
            }
        }

        return (crossings & 1) != 0;
    }

    /// <summary>
    /// Barycentric test: u is the weight along the edge toward (x3, y3) and v the weight along the
    /// edge toward (x2, y2). The point is inside when u and v are not negative and u plus v is at
    /// most 1, each with 1e-6 slack. Example: triangle (0,0), (1,0), (0,1) and point (0.25, 0.25)
    /// give u 0.25, v 0.25 and a sum of 0.5, so the point is inside.
    /// </summary>
    internal static bool IsInsideTriangle(double x, double y, double x1, double y1, double x2, double y2, double x3, double y3, out double u, out double v)
    {
        double[] v0 = new double[] { x3 - x1, y3 - y1 };
        double[] v1 = new double[] { x2 - x1, y2 - y1 };
        double[] v2 = new double[] { x - x1, y - y1 };

        double dot00 = v0[0] * v0[0] + v0[1] * v0[1];
        double dot11 = v1[0] * v1[0] + v1[1] * v1[1];
        double dot01 = v0[0] * v1[0] + v0[1] * v1[1];
        double dot02 = v0[0] * v2[0] + v0[1] * v2[1];
        double dot12 = v1[0] * v2[0] + v1[1] * v2[1];

        double invDenom = 1 / (dot00 * dot11 - dot01 * dot01);

        u = (dot11 * dot02 - dot01 * dot12) * invDenom;
        v = (dot00 * dot12 - dot01 * dot02) * invDenom;

        if (Math.Abs(u) < 1e-6 || u > 0)
        {
            if (Math.Abs(v) < 1e-6 || v > 0)
            {
                if (Math.Abs(u + v - 1) < 1e-6 || u + v < 1)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// LineIndex holds a face index within its owner's Faces, BatchIndex holds the position of that
    /// owner's selection in the preProcessed list, and Depth holds the owner's depth for that face.
    /// </summary>
    internal sealed class VisibilityEntry
    {
        public int LineIndex;
        public int BatchIndex;
        public double Depth;

        public VisibilityEntry(int lineIndex, int batchIndex, double depth)
        {
            LineIndex = lineIndex;
            BatchIndex = batchIndex;
            Depth = depth;
        }

        /// <summary>
        /// Orders entries by ascending Depth; OrderByDepth sorts with it.
        /// </summary>
        public static int CompareDepth(VisibilityEntry first, VisibilityEntry second)
        {
            if (first.Depth < second.Depth)
                return -1;

            if (first.Depth > second.Depth)
                return 1;

            return 0;
        }
    }

    /// <summary>
    /// Orders 3D points by x, then y, then z, treating coordinates within tolerance as equal; the
    /// tolerance is the given factor scaled by Utility.also.
    /// </summary>
    private sealed class ToleranceComparer : IComparer<double[]>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double tolerance;

        public ToleranceComparer(double factor)
        {
            tolerance = factor * Utility.also;
        }

        public int Compare(double[] first, double[] second)
        {
            if (first[0] > second[0] + tolerance)
                return 1;

            if (first[0] < second[0] - tolerance)
                return -1;

            if (first[1] > second[1] + tolerance)
                return 1;

            if (first[1] < second[1] - tolerance)
                return -1;

            if (first[2] > second[2] + tolerance)
                return 1;

            if (first[2] < second[2] - tolerance)
                return -1;

            return 0;
        }
    }
}
