/*
 * Builds a screen-space quadtree over hidden-line segments and decides which pieces of each
 * segment are visible. ComputeVisibility recursively splits nodes into four quadrants until a node
 * holds 25 or fewer segments or its halves would be narrower than minSize, and records each leaf's
 * child-index path in faceIndices. ProcessRegions then takes those paths in parallel, one leaf per
 * iteration, and gathers the faces whose screen boxes overlap that leaf. It sorts the faces by
 * depth and removes segments lying entirely behind a face. It splits the remaining segments at
 * their mutual intersections and classifies each piece by testing its midpoint against the faces.
 * Each leaf writes into its own aho, and these are appended to the view's lists afterwards, so
 * ProcessRegions must receive the faceIndices and leaf count produced by ComputeVisibility.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using devDept.Eyeshot;
using devDept.Geometry;

internal sealed class HiddenLinesQuadNode : PartitionNodeBase
{
    /// <summary>
    /// Pairs a face index with the position of its group and that face's depth, so faces from many
    /// groups can be ordered in one list.
    /// </summary>
    internal sealed class SortKey
    {
        /// <summary>
        /// Holds a face index taken from group.Indices in BuildSortKeys, not an edge index; callers
        /// use it to index Faces and Normals.
        /// </summary>
        public int EdgeIndex;
        public int GroupIndex;
        public double Distance;

        public SortKey(int edgeIndex, int groupIndex, double distance)
        {
            this.EdgeIndex = edgeIndex;
            this.GroupIndex = groupIndex;
            this.Distance = distance;
        }

        /// <summary>
        /// Orders keys by ascending Distance; if either Distance is NaN, both tests fail and the
        /// pair compares as equal.
        /// </summary>
        public static int CompareByDistance(SortKey first, SortKey second)
        {
            if (first.Distance < second.Distance)
                return -1;

            if (first.Distance > second.Distance)
                return 1;

            return 0;
        }
    }

    /// <summary>
    /// Orders points by x, then y, then z, treating coordinates within the tolerance band as equal
    /// so the next axis decides; it is used to sort the points collected along one segment.
    /// </summary>
    private sealed class PointTolerantComparer : IComparer<double[]>
    {
        private double tolerance;

        public PointTolerantComparer(double tolerance)
        {
            // The band is the given tolerance multiplied by Utility.CosineTolerance, not the raw
            // tolerance.
            this.tolerance = tolerance * Utility.CosineTolerance;
        }

        /// <summary>
        /// Example with a band of 0.01: a=(1.005,2,0), b=(1,3,0) have equal x within the band, then
        /// 2 &lt; 3-0.01 so the result is -1.
        /// </summary>
        public int Compare(double[] a, double[] b)
        {
            if (a[0] > b[0] + tolerance)
                return 1;

            if (a[0] < b[0] - tolerance)
                return -1;

            if (a[1] > b[1] + tolerance)
                return 1;

            if (a[1] < b[1] - tolerance)
                return -1;

            if (a[2] > b[2] + tolerance)
                return 1;

            if (a[2] < b[2] - tolerance)
                return -1;

            return 0;
        }
    }

    /// <summary>
    /// Only leaves keep a segment list; TrySplit hands a parent's segments to its children and sets
    /// this field to null.
    /// </summary>
    internal IList<HiddenLineSegment> Segments;
    internal double MinX;
    internal double MaxX;
    internal double MinY;
    internal double MaxY;

    public HiddenLinesQuadNode(double minX, double maxX, double minY, double maxY) : this(minX, maxX, minY, maxY, null) { }

    /// <summary>
    /// The four-slot child array is allocated up front and set to null by TrySplit when the node
    /// turns out to be a leaf.
    /// </summary>
    public HiddenLinesQuadNode(double minX, double maxX, double minY, double maxY, List<HiddenLineSegment> segments)
    {
        Segments = segments;
        this.MinX = minX;
        this.MaxX = maxX;
        this.MinY = minY;
        this.MaxY = maxY;

        this.ptm = new HiddenLinesQuadNode[4];
    }

    /// <summary>
    /// Returns null for a node that TrySplit has made a leaf, so call it only on nodes that were
    /// split.
    /// </summary>
    public HiddenLinesQuadNode[] GetChildren()
    {
        return (HiddenLinesQuadNode[])(this.ptm);
    }

    public double Area()
    {
        return (MaxX - MinX) * (MaxY - MinY);
    }

    /// <summary>
    /// Entry point for the subdivision. faceIndices gets one path per leaf in depth-first order,
    /// visiting children 0 to 3, and the return value counts those leaves, so it equals
    /// faceIndices.Count when the list starts empty.
    /// </summary>
    public int ComputeVisibility(BackgroundWorker worker, DoWorkEventArgs e, HiddenLinesView hlView, double tolerance, double minSize, List<List<int>> faceIndices)
    {
        int leaves = 0;
        // Holds the child indices from this node down to the node currently being visited; the
        // root's path is empty.
        LinkedList<int> path = new LinkedList<int>();

        Subdivide(worker, e, hlView, tolerance, minSize, path, faceIndices, ref leaves);

        return leaves;
    }

    private List<int> PathToList(LinkedList<int> path)
    {
        List<int> output = new List<int>();

        for (LinkedListNode<int> curr = path.First; curr != null; curr = curr.Next)
        {
            output.Add(curr.Value);
        }

        return output;
    }

    /// <summary>
    /// Depth-first recursion that shares one path list. A leaf stores a copy of the path and passes
    /// its segments to hlView.ajbg; a split node recurses into its four children.
    /// </summary>
    private void Subdivide(BackgroundWorker worker, DoWorkEventArgs e, HiddenLinesView hlView, double tolerance, double minSize, LinkedList<int> path, List<List<int>> faceIndices, ref int leaves)
    {
        HiddenLinesViewSettings settings = hlView.HdlViewSettings;

        if (!TrySplit(settings, tolerance, minSize, ref leaves))
        {
            // it is a leaf node - process it

            List<int> pathIndeces = PathToList(path);

            faceIndices.Add(pathIndeces);

            hlView.ajbg(null, null, Segments);

            return;
        }

        for (int i = 0; i < 4; i++)
        {
            // Push before and pop after each child so path always equals the route from the root
            // to the node being visited.
            path.AddLast(i);
            this.GetChildren()[i].Subdivide(worker, e, hlView, tolerance, minSize, path, faceIndices, ref leaves);
            path.RemoveLast();
        }
    }

    /// <summary>
    /// Decides whether this node becomes a leaf (incrementing leaves) or creates four children and
    /// distributes its segments among them.
    /// </summary>
    private bool TrySplit(HiddenLinesViewSettings settings, double tolerance, double minSize, ref int leaves)
    {
        // Leaf threshold: a node with 25 segments stops here, while one with 26 may still split if
        // the size test allows it.
        if (Segments.Count <= 25)
        {
            ptm = null;
            leaves++;
            return false;
        }

        // Example: MinX 0 and MaxX 10 give midX 5 and halves 5 wide; with minSize 6, 5 < 6 so the
        // node becomes a leaf.
        double midX = (MinX + MaxX) / 2;
        double midY = (MinY + MaxY) / 2;

        // if making any of the two sub-nodes smaller than 'minSize' then stop here.
        if (midX - MinX < minSize || midY - MinY < minSize)
        {
            ptm = null;
            leaves++;
            return false;
        }

        // Child numbering, which leaf paths record: 0 has low x and low y, 1 has high x and low y,
        // 2 has low x and high y, 3 has high x and high y.
        ptm[0] = new HiddenLinesQuadNode(this.MinX, midX, this.MinY, midY);
        ptm[1] = new HiddenLinesQuadNode(midX, this.MaxX, this.MinY, midY);
        ptm[2] = new HiddenLinesQuadNode(this.MinX, midX, midY, this.MaxY);
        ptm[3] = new HiddenLinesQuadNode(midX, this.MaxX, midY, this.MaxY);

        // Index 0 of the x split feeds children 0 and 2 (MinX..midX) and index 1 feeds children 1
        // and 3; in each y split, index 0 goes to the low-y child and index 1 to the high-y child.
        List<HiddenLineSegment>[] splitX = HiddenLinesView.ajbo(Segments, 0, midX, settings, tolerance);
        IList<IList<HiddenLineSegment>> splitY0 = HiddenLinesView.ajbo(splitX[0], 1, midY, settings, tolerance);
        IList<IList<HiddenLineSegment>> splitY1 = HiddenLinesView.ajbo(splitX[1], 1, midY, settings, tolerance);

        this.GetChildren()[0].Segments = splitY0[0];
        this.GetChildren()[1].Segments = splitY1[0];
        this.GetChildren()[2].Segments = splitY0[1];
        this.GetChildren()[3].Segments = splitY1[1];

        // The parent drops its list so segments live only in leaves, which ProcessRegions relies
        // on when it reads node.Segments.
        this.Segments = null;

        return true;
    }

    /// <summary>
    /// Builds one key per face index in every group, with GroupIndex set to the group's position in
    /// groups and Distance read from group.Ranges.Depths. The ascending sort lets callers scan from
    /// the end to meet the largest Distance first.
    /// </summary>
    private List<SortKey> BuildSortKeys(List<IndexedList> groups)
    {
        List<SortKey> keys = new List<SortKey>();

        for (int i = 0; i < groups.Count; i++)
        {
            IndexedList group = groups[i];

            for (int j = 0; j < group.Indices.Count; j++)
            {
                int face = group.Indices[j];

                keys.Add(new SortKey(face, i, group.Ranges.Depths[face]));
            }
        }

        keys.Sort(SortKey.CompareByDistance);

        return keys;
    }

    internal void ProcessRegions(HiddenLinesView hlView, double tolerance, BackgroundWorker worker, DoWorkEventArgs e, List<List<int>> faceIndices, int leaves)
    {
        List<List<int>> ffp = faceIndices;

        HiddenLinesView view = hlView;
        double internalTolerance = tolerance;
        BackgroundWorker workerr = worker;
        DoWorkEventArgs args = e;

        // Advances view.aiyp and reports it, with view.aiyq set to ComputingVisibilityText, before
        // the parallel work starts.
        view.aiyp += 1;

        view.aiyq = view.ComputingVisibilityText;

        view.UpdateProgress(view.aiyp, view.aiyo, view.aiyq, workerr, true);

        bool keepHidden = view.HdlViewSettings.KeepHiddenSegments;

        // Gives each leaf its own aho so parallel iterations never write to shared lists. Merging
        // them in leaf order afterwards makes the output order independent of thread scheduling.
        aho[] segmentCreation = new aho[leaves];

        HiddenLinesViewSettings settings = view.HdlViewSettings;

        // Runs once, before the parallel loop, on every SilhouetteFaceData; the loop later reads
        // VisibleIndices and Normals of these objects.
        foreach (SilhoWireData misd in view.HdlViewSettings.ajfa)
        {
            if (misd is SilhouetteFaceData)
            {
                SilhouetteFaceData gd = (SilhouetteFaceData)(misd);
                gd.CollectVisibleIndices();
                gd.ComputeNormals();
            }
        }

        // Progress step reported by each parallel iteration, obtained from view.aizm for the given
        // leaf count.
        int increment = view.aizm(leaves);

        // Iteration i handles the leaf whose path was recorded at ffp[i], reaching the node
        // through this.ptn.
        System.Threading.Tasks.Parallel.For(0, leaves, (i, state) =>
        {
            List<int> faceInd = ffp[i];

            HiddenLinesQuadNode node = (HiddenLinesQuadNode)this.ptn(faceInd);

            // assign hllines in node to split line
            IList<HiddenLineSegment> hLines = node.Segments;

            // Resets each segment's Points to its two endpoints, taken from joc[0..2] and
            // joc[3..5]. MergeCollinearSegments later adds intersection points, and
            // AddSplitSegments emits the pieces between consecutive points.
            for (int k = 0; k < hLines.Count; k++)
            {
                HiddenLineSegment hLine = hLines[k];
                hLine.Points = new List<double[]>();
                hLine.Points.Add(new double[] { hLine.joc[0], hLine.joc[1], hLine.joc[2] });
                hLine.Points.Add(new double[] { hLine.joc[3], hLine.joc[4], hLine.joc[5] });
            }

            List<IndexedList> instanceFaces = null;
            List<SortKey> faceDistance = null;

            // With no segments the face lists stay null; this is harmless because
            // ExtractHiddenLines and the loop below both iterate over zero segments and never read
            // them.
            if (hLines.Count > 0)
            {
                instanceFaces = this.CollectIntersectingFaces(node, view.HdlViewSettings.ajfa);

                faceDistance = this.BuildSortKeys(instanceFaces);
            }

            segmentCreation[i] = new aho();

            IList<HiddenLineSegment> hiddenLines;

            this.ExtractHiddenLines(instanceFaces, faceDistance, node.Area(), hLines, out hiddenLines);

            // Segments found to lie wholly behind a face are emitted whole only when hidden
            // segments are kept.
            if (keepHidden)
                this.AddHiddenSegments(hiddenLines, segmentCreation[i]);

            // The call for j splits segment j against every later segment and adds points to both.
            // By the time AddSplitSegments runs for j, each earlier segment has already added its
            // intersection points to j.
            for (int j = 0; j < hLines.Count; j++)
            {
                MergeCollinearSegments(j, hLines, internalTolerance);

                this.AddSplitSegments(hLines[j], segmentCreation[i], instanceFaces, faceDistance, keepHidden);
            }

            // A false result stops new iterations from starting; iterations already running still
            // finish.
            if (!view.UpdateProgressAndCheckCancelledParallel(increment, view.aiyq, workerr, args))
            {
                state.Stop();
            }
        });

        // After cancellation none of the per-leaf results are copied into the view.
        if (view.Cancelled(workerr, args))
        {
            return;
        }

        // Visible pieces: silhouette pieces (mtv) go to aixp, edge pieces (mtw) to aixq and wire
        // pieces (mtx) to aixr, in leaf order.
        foreach (aho iul in segmentCreation)
        {
            view.aixp.AddRange(iul.mtv);

            view.aixq.AddRange(iul.mtw);

            view.aixr.AddRange(iul.mtx);
        }

        // Hidden pieces: silhouette (mty) to aixu, edge (mtz) to aixv and wire (mua) to aixw,
        // copied only when hidden segments are kept.
        if (settings.KeepHiddenSegments)
        {
            foreach (aho hlsegmentCreation2 in segmentCreation)
            {
                view.aixu.AddRange(hlsegmentCreation2.mty);

                view.aixv.AddRange(hlsegmentCreation2.mtz);

                view.aixw.AddRange(hlsegmentCreation2.mua);
            }
        }
    }

    /// <summary>
    /// Returns one group per SilhouetteFaceData whose screen box overlaps the node and for which
    /// ajbm reports at least one face index; other silhouette data is skipped.
    /// </summary>
    private List<IndexedList> CollectIntersectingFaces(HiddenLinesQuadNode node, IList<SilhoWireData> silhouettes)
    {
        List<IndexedList> groups = new List<IndexedList>();

        //Filter instances that are not intersecting the node
        for (int k = 0; k < silhouettes.Count; k++)
        {
            // The screen box test uses >= and <=, so a box that only touches the node's border is
            // rejected; for example, a node with MaxX 10 rejects a box whose min X is 10.
            SilhoWireData sixd = (SilhoWireData)silhouettes[k];

            if (!(sixd is SilhouetteFaceData))
            {
                continue;
            }

            SilhouetteFaceData faceData = (SilhouetteFaceData)sixd;

            // check intersection with node
            if ((faceData.screenBoxMin.X >= node.MaxX) || (faceData.screenBoxMax.X <= node.MinX) ||
                (faceData.screenBoxMin.Y >= node.MaxY) || (faceData.screenBoxMax.Y <= node.MinY))
                continue;

            List<int> faceInd;

            HiddenLinesView.ajbm(node.MinX, node.MaxX, node.MinY, node.MaxY, faceData.Faces, faceData.ScreenVertices, faceData.VisibleIndices, out faceInd);

            if (faceInd.Count > 0)
            {
                //get instance faces that needs to be sorted now for speed/accurancy
                IndexedList group = new IndexedList();
                group.Indices = faceInd;
                group.Ranges = faceData;
                groups.Add(group);
            }
        }

        return groups;
    }

    /// <summary>
    /// Moves into hiddenLines every segment that lies wholly behind one face. The loop walks the
    /// segments backwards so that RemoveAt(i) never shifts a segment still waiting to be checked.
    /// For each segment, faces are scanned from the largest Distance down.
    /// </summary>
    private void ExtractHiddenLines(List<IndexedList> groups, List<SortKey> sortKeys, double size, IList<HiddenLineSegment> hLines, out IList<HiddenLineSegment> hiddenLines)
    {
        int totLines = hLines.Count;
        hiddenLines = new List<HiddenLineSegment>(totLines / 2);

        SilhouetteFaceData instance;
        HiddenLineSegment hLine;
        int faceNum;
        int[] faceIndices;
        double[] p0, p1;

        // ideally we should check all the faces in all the instances
        // that contain the node (z also need to be checked).
        // To speed-up we do not consider the smallest instances.

        double instSizeLimit = size / 10;

        // Faces with Distance below a tenth of the node size are never tested. For example, an
        // Area() of 400 gives a limit of 40, and because the keys are sorted, the break skips that
        // key and every key after it in scan order.
        double z0, z1;
        bool inConvexFace;

        for (int i = totLines - 1; i >= 0; i--)
        {
            hLine = hLines[i];

            for (int j = sortKeys.Count - 1; j >= 0; j--)
            {
                SortKey key = sortKeys[j];

                if (key.Distance < instSizeLimit)
                    break;

                IndexedList group = groups[key.GroupIndex];

                faceNum = key.EdgeIndex;
                instance = group.Ranges;

                // Skips the face the segment belongs to: its index matches PatternIndex or
                // ColorIndex and its Attributes is the same object as hLine.imu().
                if ((faceNum == hLine.PatternIndex || faceNum == hLine.ColorIndex) && (object)instance.Attributes == (object)hLine.imu())
                    continue;

                // Vertex indices of the face's outer loop, used for the depth test and for the
                // plane reference point.
                faceIndices = instance.Faces[faceNum].acju[0];

                p0 = hLine.Points[0];
                p1 = hLine.Points[1];

                // check whether HLline is inside closest convex polygon
                z0 = p0[2];
                z1 = p1[2];
                inConvexFace = true;
                // The face is skipped when neither endpoint's z exceeds any outer vertex z. For
                // example, with vertex z values 5, 6 and 7, endpoints at z 4 and 5 skip the face,
                // while z 5.5 keeps it under test.
                for (int k = 0; k < faceIndices.Length; k++)
                {
                    if (z0 > instance.ScreenVertices[faceIndices[k], 2] || z1 > instance.ScreenVertices[faceIndices[k], 2])
                    {
                        inConvexFace = false;

                        break;
                    }
                }

                if (inConvexFace)
                    continue;

                // Test if segment is effectively in front or behind the polygon and discard it in the latter case.

                if (!IsSegmentInsideFace(p0, p1, instance.ScreenVertices, instance.Faces[faceNum].acju))
                {
                    continue;
                }

                #region Do not automatically consider an hline hidden if it is behind a face (to the observer).
                // The first outer vertex serves as a point on the face plane. The sign of each dot
                // product between the normal and the vector from that vertex to an endpoint tells
                // which side of the plane the endpoint is on.
                double[] vertex = new double[] { instance.ScreenVertices[faceIndices[0], 0], instance.ScreenVertices[faceIndices[0], 1], instance.ScreenVertices[faceIndices[0], 2] };

                // Begin of header and vector H description
                //  P1    P2
                //  o     o  
                //    \ H /  
                //     \ /   
                //      X     
                // ---> N    
                // End Header
                Point3D vectorH1 = new Point3D(p0[0] - vertex[0], p0[1] - vertex[1], p0[2] - vertex[2]);
                Point3D vectorH2 = new Point3D(p1[0] - vertex[0], p1[1] - vertex[1], p1[2] - vertex[2]);

                double dotProduct = Vector3D.Dot(vectorH1, instance.Normals[faceNum]);
                double dotProduct2 = Vector3D.Dot(vectorH2, instance.Normals[faceNum]);

                // The threshold scales with depth; for example, z0 = 200 gives 0.0002.
                double comparisonTolerance1 = z0 * 0.000001;
                double comparisonTolerance2 = z1 * 0.000001;

                // With tolerance comparison
                if (dotProduct > comparisonTolerance1 && dotProduct2 > comparisonTolerance2)
                {
                    // Both endpoints are beyond the plane, so the segment is hidden. It is moved
                    // to hiddenLines, and the break stops testing further faces for it.
                    hiddenLines.Add(hLine);
                    hLines.RemoveAt(i);
                    break;
                }
                #endregion
            }
        }
    }

    /// <summary>
    /// Emits each hidden segment as one piece from Points[0] to Points[1] with z zeroed, into mtz,
    /// mty or mua by line kind. These segments still hold only their endpoints, because
    /// ExtractHiddenLines runs before MergeCollinearSegments.
    /// </summary>
    private void AddHiddenSegments(IList<HiddenLineSegment> hLines, aho creation)
    {
        foreach (HiddenLineSegment item in hLines)
        {
            switch (item.LineKind)
            {
                case HiddenLinesViewSettings.lineType.Edge:
                    creation.mtz.Add(new SegmentBase(new double[]
                    {
                        item.Points[0][0],
                        item.Points[0][1],
                        0,
                        item.Points[1][0],
                        item.Points[1][1],
                        0
                    }, item.imu(), item.jok(), item.ims(), item.imq(), item.joi()));
                    break;
                case HiddenLinesViewSettings.lineType.Silho:
                    creation.mty.Add(new SegmentBase(new double[]
                    {
                        item.Points[0][0],
                        item.Points[0][1],
                        0,
                        item.Points[1][0],
                        item.Points[1][1],
                        0
                    }, item.imu(), item.jok(), item.ims(), item.imq(), item.joi()));
                    break;
                case HiddenLinesViewSettings.lineType.Wire:
                    creation.mua.Add(new SegmentBase(new double[]
                    {
                        item.Points[0][0],
                        item.Points[0][1],
                        0,
                        item.Points[1][0],
                        item.Points[1][1],
                        0
                    }, item.imu(), item.jok(), item.ims(), item.imq(), item.joi()));
                    break;
                default:
                    return;
            }
        }
    }

    /// <summary>
    /// Picks the visible and hidden output lists by line kind, then tests each piece between
    /// consecutive points through its 3D midpoint. For example, (0,0,1) and (2,0,3) give the
    /// midpoint (1,0,2).
    /// </summary>
    internal void AddSplitSegments(HiddenLineSegment line, aho creation, List<IndexedList> groups, List<SortKey> sortKeys, bool keepHidden)
    {
        // Subdivide visible line depending on whether it is in front of other lines.
        // Each element in the new line is tested to determine its visiblity.
        // The element is added to visible segments list if visible , to hidden one otherwise.

        double[] t0, t1;
        int i;
        IList<SegmentBase> visible, hidden;

        switch (line.LineKind)
        {
            case HiddenLinesViewSettings.lineType.Edge:
                visible = creation.mtw;
                hidden = creation.mtz;
                break;
            case HiddenLinesViewSettings.lineType.Silho:
                visible = creation.mtv;
                hidden = creation.mty;
                break;
            case HiddenLinesViewSettings.lineType.Wire:
                visible = creation.mtx;
                hidden = creation.mua;
                break;
            default:
                return;
        }

        double[] pp = new double[3];

        // Relies on MergeCollinearSegments having sorted Points, so that consecutive entries are
        // neighbours along the segment.
        for (i = 1; i < line.Points.Count; i++)
        {
            t0 = line.Points[i - 1];
            t1 = line.Points[i];

            pp[0] = (t0[0] + t1[0]) / 2;
            pp[1] = (t0[1] + t1[1]) / 2;
            pp[2] = (t0[2] + t1[2]) / 2;

            // if testpoint is inside an instance then HLline is hidden
            if (IsPointHidden(groups, sortKeys, line, pp))
            {
                if (keepHidden)
                {
                    // Output pieces keep only x and y; both z slots are written as 0.
                    hidden.Add(new SegmentBase(new double[] { t0[0], t0[1], 0, t1[0], t1[1], 0 }, line.imu(), line.jok(), line.ims(), line.imq(), line.joi()));
                }
            }
            else
            {
                visible.Add(new SegmentBase(new double[] { t0[0], t0[1], 0, t1[0], t1[1], 0 }, line.imu(), line.jok(), line.ims(), line.imq(), line.joi()));
            }
        }
    }

    /// <summary>
    /// Segments for which joi() is true are skipped both as the current line and as a partner.
    /// Pairs of two wire lines are never intersected. Only the current line's points are sorted
    /// here; points added to a later segment are sorted when that segment's own call runs.
    /// </summary>
    internal static void MergeCollinearSegments(int i, IList<HiddenLineSegment> hLines, double _tolerance)
    {
        // Split hLines[i] and every following line hLines[j] (i < j) at their intersections.
        HiddenLineSegment line = hLines[i];

        if (line.joi())
            return;

        double[] array = line.joc;
        Segment2D segment2D = new Segment2D(array[0], array[1], array[3], array[4]);
        // One Segment2D is reused for every partner, with its endpoints overwritten at each
        // iteration.
        Segment2D segment2D2 = new Segment2D();
        HiddenLinesViewSettings.lineType lineType = line.LineKind;

        for (int j = i + 1; j < hLines.Count; j++)
        {
            HiddenLineSegment other = hLines[j];

            if (other.joi())
                continue;

            if (!(lineType == HiddenLinesViewSettings.lineType.Wire && other.LineKind == HiddenLinesViewSettings.lineType.Wire))
            {
                double[] array2 = other.joc;
                segment2D2.P0.X = array2[0];
                segment2D2.P0.Y = array2[1];
                segment2D2.P1.X = array2[3];
                segment2D2.P1.Y = array2[4];

                // Fresh arrays are made for each pair because they are stored directly in Points
                // lists; reusing them would make entries share storage.
                double[] new1 = new double[3];
                double[] new2 = new double[3];
                double[] newA1 = null;
                double[] newA2 = null;

                // On success new1 and new2 hold the first intersection on each segment, and newA1
                // and newA2 hold the second when one exists.
                if (TryIntersect(i, j, hLines, segment2D, segment2D2, ref new1, ref new2, ref newA1, ref newA2, _tolerance))
                {
                    line.Points.Add(new1);
                    other.Points.Add(new2);

                    if (newA1 != null)
                    {
                        line.Points.Add(newA1);
                        other.Points.Add(newA2);
                    }
                }
            }
        }

        // sort
        line.Points.Sort(new PointTolerantComparer(_tolerance));

        // Sometimes a double hidden point can create duplicated mid-points between 2 consecutive hidden points. This causes the hash hidden line to appear doubled. We remove double mid points right here.
        if (line.Points.Count > 2)
        {
            // Points are only deduplicated when intersections were added, that is, when the list
            // holds more than the two endpoints.
            line.Points = RemoveDuplicatePoints(line.Points, _tolerance);
        }
    }

    /// <summary>
    /// Keeps the first point of each run of consecutive points that are equal in 2D within
    /// tolerance. Setting i to next - 1 makes the loop's increment land on the first differing
    /// point. Example: A, A2, B with A2 near A keeps A, sets next to 2, and then keeps B.
    /// </summary>
    private static List<double[]> RemoveDuplicatePoints(List<double[]> points, double _tolerance)
    {
        List<double[]> result = new List<double[]>(points.Count);

        for (int i = 0; i < points.Count; i++)
        {
            double[] p = points[i];
            int next = points.Count;

            for (int j = i + 1; j < points.Count; j++)
            {
                double[] p2 = points[j];

                if (!Utility.AreEqual2D(p, p2, _tolerance))
                {
                    next = j;
                    break;
                }
            }

            result.Add(p);
            i = next - 1;
        }

        return result;
    }

    /// <summary>
    /// Only Cross, OverlapInSegment and Touch count as hits. Each 2D hit is mapped back onto both
    /// segments' 3D coordinates, and the second hit is used only when Intersection returns one.
    /// </summary>
    private static bool TryIntersect(int i, int j, IList<HiddenLineSegment> hLines, Segment2D seg0, Segment2D seg1, ref double[] _fp, ref double[] _sp, ref double[] _fpAdditional, ref double[] _spAdditional, double _tolerance)
    {
        Point2D firstIntersection, secondIntersection;
        var res = Segment2D.Intersection(seg0, seg1, out firstIntersection, out secondIntersection, _tolerance);

        if (res == segmentIntersectionType.Cross || res == segmentIntersectionType.OverlapInSegment || res == segmentIntersectionType.Touch)
        {
            InterpolateVertex(seg0, firstIntersection, hLines[i].joc, ref _fp);
            InterpolateVertex(seg1, firstIntersection, hLines[j].joc, ref _sp);

            if (secondIntersection != null)
            {
                _fpAdditional = new double[3];
                _spAdditional = new double[3];

                InterpolateVertex(seg0, secondIntersection, hLines[i].joc, ref _fpAdditional);
                InterpolateVertex(seg1, secondIntersection, hLines[j].joc, ref _spAdditional);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// The parameter t is the distance from P0 to the hit divided by the segment length, and it is
    /// applied to the 3D endpoints in ref1, laid out as x0,y0,z0,x1,y1,z1. Example: from (0,0) to
    /// (4,0), a hit at (1,0) gives t 0.25, and z going from 0 to 8 becomes 2.
    /// </summary>
    internal static void InterpolateVertex(Segment2D seg, Point2D intersectionParam, double[] ref1, ref double[] ref2)
    {
        double dx = seg.P0.X - intersectionParam.X;
        double dy = seg.P0.Y - intersectionParam.Y;
        double t = Math.Sqrt(dx * dx + dy * dy) / seg.Length;

        ref2[0] = ref1[0] + t * (ref1[3] - ref1[0]);
        ref2[1] = ref1[1] + t * (ref1[4] - ref1[1]);
        ref2[2] = ref1[2] + t * (ref1[5] - ref1[2]);
    }

    /// <summary>
    /// Scans all faces from the largest Distance down, without the size cutoff used in
    /// ExtractHiddenLines, and returns true at the first face that covers the point and has it on
    /// the far side of its plane.
    /// </summary>
    private static bool IsPointHidden(List<IndexedList> groups, List<SortKey> sortKeys, HiddenLineSegment line, double[] testPoint)
    {
        SilhouetteFaceData faceData;
        int faceNum;
        int i;
        int[] faceIndices;

        double testZ = testPoint[2];

        bool isOccluded;

        for (int j = sortKeys.Count - 1; j >= 0; j--)
        {
            SortKey key = sortKeys[j];

            IndexedList group = groups[key.GroupIndex];
            faceNum = key.EdgeIndex;
            faceData = group.Ranges;

            // Because && binds tighter than ||, a face is tested when its index matches neither
            // PatternIndex nor ColorIndex, or when its Attributes differs from line.imu(); this is
            // the negation of the skip test in ExtractHiddenLines.
            if (faceNum != line.PatternIndex && faceNum != line.ColorIndex || (object)faceData.Attributes != (object)line.imu())
            {
                faceIndices = faceData.Faces[faceNum].acju[0];

                isOccluded = true;
                for (i = 0; i < faceIndices.Length; i++)
                {
                    if (testZ > faceData.ScreenVertices[faceIndices[i], 2])
                    {
                        isOccluded = false;
                        break;
                    }
                }

                // The face is skipped when testZ exceeds no outer vertex z.
                if (isOccluded)
                    continue;

                if (IsPointInsideFace(testPoint[0], testPoint[1], faceData.ScreenVertices, faceData.Faces[faceNum].acju))
                {
                    #region Do not automatically consider an hline hidden if it is behind a face (to the observer). Only if is covered by it, not just lying behind.
                    double[] vertex = new double[] { faceData.ScreenVertices[faceIndices[0], 0], faceData.ScreenVertices[faceIndices[0], 1], faceData.ScreenVertices[faceIndices[0], 2] };

                    // Begin of header and vector H description
                    //  P1  x       
                    //  o    \      
                    //        \     
                    //         \ H   
                    //          \    
                    //        x  X   
                    // ---> N        
                    // End Header
                    Point3D vectorH = new Point3D(testPoint[0] - vertex[0], testPoint[1] - vertex[1], testPoint[2] - vertex[2]);

                    double dotProductTest = Vector3D.Dot(vectorH, faceData.Normals[faceNum]);

                    // Same plane-side test as in ExtractHiddenLines, with a threshold scaled by
                    // the point's depth.
                    if (dotProductTest > testZ * 0.000001)
                    {
                        return true;
                    }
                    #endregion
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Both endpoints must lie inside by the even-odd test, and for larger polygons the segment
    /// must also cross no edge of any loop.
    /// </summary>
    private static bool IsSegmentInsideFace(double[] p0, double[] p1, double[,] vertices, int[][] facesIndices)
    {
        // Check if 2D line is completely inside polygon: both ends inside and no crossing with any polygon edge.

        if (IsPointInsideFace(p0[0], p0[1], vertices, facesIndices) && IsPointInsideFace(p1[0], p1[1], vertices, facesIndices))
        {
            // The edge check is skipped when the outer loop has fewer than four vertices.
            if (facesIndices[0].Length < 4) // If the polygon is a triangle then we could exit right now.
                return true;

            Segment2D line = new Segment2D(p0[0], p0[1], p1[0], p1[1]);
            Segment2D edge = new Segment2D();
            Point2D intersection;

            // Each loop is walked edge by edge, and then the edge from its last vertex back to its
            // first is checked.
            foreach (int[] item in facesIndices) // Take care! There can be holed polygons (i.e. a ribbon extrusion)
            {
                edge.P0.X = vertices[item[0], 0];
                edge.P0.Y = vertices[item[0], 1];

                for (int i = 1; i < item.Length; i++)
                {
                    edge.P1.X = vertices[item[i], 0];
                    edge.P1.Y = vertices[item[i], 1];

                    if (Segment2D.Intersection(line, edge, out intersection))
                    {
                        return false;
                    }

                    edge.P0.X = edge.P1.X;
                    edge.P0.Y = edge.P1.Y;
                }

                // closing edge of the loop
                edge.P1.X = vertices[item[0], 0];
                edge.P1.Y = vertices[item[0], 1];

                if (Segment2D.Intersection(line, edge, out intersection))
                {
                    return false;
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Even-odd algorithm.
    /// </summary>
    private static bool IsPointInsideFace(double px, double py, double[,] vertices, int[][] facesIndices)
    {
        // A point counts as inside only when it is inside the outer loop at index 0 and inside
        // none of the later loops, which act as holes.
        if (IsPointInsideLoop(px, py, vertices, facesIndices[0]))
        {
            for (int i = 1; i < facesIndices.Length; i++) // ciclo x le facce
            {
                if (IsPointInsideLoop(px, py, vertices, facesIndices[i]))
                {
                    return false;
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Casts a ray toward +x and counts edge crossings; an odd count means inside. The half-open
    /// test yi &lt;= py &lt; yj counts a shared vertex once and never matches a horizontal edge, so
    /// the division below never has yj equal to yi. Example: square (0,0),(2,0),(2,2),(0,2) with
    /// point (1,1) is crossed only by the edge at x 2, giving a count of 1, so the point is inside.
    /// </summary>
    private static bool IsPointInsideLoop(double px, double py, double[,] vertices, int[] loop) // ciclo x i vertici della singola faccia
    {
        int loopCntInside;
        int i;
        double yi;
        int j;

        int lenIndices = loop.Length;

        // temp variables
        int i0;

        loopCntInside = 0;

        j = lenIndices - 1; // Start at j = end needed for odd number of points in polygon (have to "loop back" around)

        // Loop X-Y data pairs //
        for (i = 0; i < lenIndices; i++)
        {
            i0 = loop[i];

            // ray casting algorithm
            // two points that crosses x position for these i and i-1 points

            // 0 value is x coordinate, 1 value is y coordinate
            double xi = vertices[i0, 0];

            yi = vertices[i0, 1];
            double xj = vertices[loop[j], 0];
            double yj = vertices[loop[j], 1];

            // whether crossed border line //
            if (yi <= py && py < yj || yj <= py && py < yi)
            {
                if (px < (xj - xi) * (py - yi) / (yj - yi) + xi)
                    loopCntInside += 1; // loopCntInside is odd => set to inside or even => set to outside
            }

            j = i;
        }

        return (loopCntInside & 1) != 0;
    }

    /// <summary>
    /// Writes a - b in the basis (d - b, c - b) by solving the 2x2 normal equations, with u as the
    /// weight of d - b and v as the weight of c - b. It returns true when u and v are at least
    /// -1e-6 and u + v is at most about 1, meaning a lies in triangle b, c, d. Example: b (0,0), c
    /// (0,1), d (1,0) and a (0.25,0.25) give u = v = 0.25, so the result is true.
    /// </summary>
    internal static bool ComputeBarycentric(double ax, double ay, double bx, double by, double cx, double cy, double dx, double dy, out double u, out double v)
    {
        double[] pa; double[] pb; double[] pc;

        pa = new[] { dx - bx, dy - by };

        pb = new[] { cx - bx, cy - by };

        pc = new[] { ax - bx, ay - by };

        double s;
        double normSqrA = pa[0] * pa[0] + pa[1] * pa[1];
        double normSqrB = pb[0] * pb[0] + pb[1] * pb[1];
        double num2 = pa[0] * pb[0] + pa[1] * pb[1];
        double num3 = pa[0] * pc[0] + pa[1] * pc[1];
        double num4 = pb[0] * pc[0] + pb[1] * pc[1];
        double num5 = normSqrA * normSqrB - num2 * num2;

        s = 1 / num5;
        u = (normSqrB * num3 - num2 * num4) * s;
        v = (normSqrA * num4 - num2 * num3) * s;

        if (Math.Abs(u) < 0.000001 || u > 0)
            if (Math.Abs(v) < 0.000001 || v > 0)
                if (Math.Abs(u + v - 1) < 0.000001 || (u + v) < 1)
                    return true;

        return false;
    }
}
