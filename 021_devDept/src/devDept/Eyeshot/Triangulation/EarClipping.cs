/*
 * Triangulates a 2D polygon with holes by ear clipping on integer grid coordinates, then flips
 * edges toward a Delaunay triangulation. A constructor turns the input loops into HiddenLineVertex
 * objects numbered one after another, writes their screen coordinates through an IntegerGrid, and
 * sorts the holes by their vertex with the largest screen X. earClip then builds outlineRing, a
 * single ring in which each hole is spliced in through a bridge found by casting a horizontal ray
 * to the right. Triangulate sizes a vertex array by numberOfVertices and fills it by SourceIndex.
 * It then calls EarClipTriangles, which removes ears from outlineRing node by node before
 * swapEdges flips non-Delaunay edges. Other methods write the loops to XML, and the file
 * constructor reads them back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using System.Xml;
using System.Drawing;
using ClipperLib;


namespace devDept.Eyeshot.Triangulation
{
    // *******************************************************
    // The EarClipping class implements Eberly's
    // method of triangulating a polygon with holes.
    // *******************************************************
    [Obsolete("EarClipping class is deprecated, please use UtilityEx.Triangulate() method instead.")]
    public class EarClipping
    {
        #region "Attributes"

        #region Vertices list

        /// <summary>
        /// The single ring built by earClip: the outer vertices, then the hole vertices and bridge
        /// copies spliced in after them. Several nodes can share one SourceIndex where a bridge
        /// duplicates a vertex. EarClipTriangles removes nodes from this ring as it cuts ears, so
        /// both Triangulate overloads read every position from it before calling EarClipTriangles.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal LinkedList<HiddenLineVertex> outlineRing;

        #endregion

        #region Sorted holes

        /// <summary>
        /// One entry per hole, ordered by HoleComparer so the hole whose extreme vertex has the
        /// largest screen X comes first; earClip splices holes in this order. It stays null when
        /// there are no holes.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private HoleEntry[] sortedInner;

        #endregion

        #region numberOfVertices

        /// <summary>
        /// Length of the vertex array that Triangulate builds, so every SourceIndex in outlineRing
        /// must be below it. With default numbering it starts at the outer ring count and grows as
        /// hole vertices get new indices. On the invertYCoord path it is the largest SourceIndex
        /// plus one.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int numberOfVertices;

        #endregion

        #endregion

        #region Costructors

        /// <summary>
        /// innerLoops may be null or empty. Input is validated, optionally passed to
        /// UtilityEx.CheckDir, copied into vertices numbered one after another, and turned into a
        /// ring scaled by a grid fitted to the outer loop.
        /// </summary>
        public EarClipping(IList<Point2D> outerLoop, IList<IList<Point2D>> innerLoops, bool checkDir)
        {
            if (outerLoop == null)
            {
                throw new ArgumentException(StringResolver.Lookup(965901673), StringResolver.Lookup(965901695));
            }

            // earClip never adds the last entry of a loop, so four entries are the fewest that
            // leave three ring vertices; Count <= 3 is rejected.
            if (outerLoop.Count <= 3)
            {
                throw new ArgumentException(StringResolver.Lookup(965901642), StringResolver.Lookup(965901605));
            }

            if (checkDir) UtilityEx.CheckDir(outerLoop, innerLoops);

            HiddenLineVertex[] outerArray;
            HiddenLineVertex[][] innerArray;
            createArrays(outerLoop, innerLoops, out outerArray, out innerArray);

            create(outerArray, innerArray, false);
        }

        /// <summary>
        /// Builds vertices from Clipper integer points, numbering the outer loop first and the
        /// holes after it. It uses the caller's grid instead of fitting a new one to the outer
        /// bounds. A null or empty inner list means no holes.
        /// </summary>
        internal EarClipping(List<IntPoint> outer, List<List<IntPoint>> inner, IntegerGrid fastModeEngine)
        {
            int i, j, k;

            int vIndex = 0;
            HiddenLineVertex[] aoiOuter = new HiddenLineVertex[outer.Count];

            for (i = 0; i < outer.Count; i++)
            {
                aoiOuter[i] = new HiddenLineVertex(vIndex++, outer[i].X, outer[i].Y, fastModeEngine);
            }

            HiddenLineVertex[][] aoiInner;
            if (inner != null && inner.Count > 0)
            {
                aoiInner = new HiddenLineVertex[inner.Count][];

                for (j = 0; j < inner.Count; j++)
                {
                    aoiInner[j] = new HiddenLineVertex[inner[j].Count];

                    for (k = 0; k < inner[j].Count; k++)
                    {
                        aoiInner[j][k] = new HiddenLineVertex(vIndex++, inner[j][k].X, inner[j][k].Y, fastModeEngine);
                    }
                }
            }
            else
                aoiInner = null;

            create(aoiOuter, aoiInner, false, fastModeEngine);
        }

        /// <summary>
        /// Takes ready-made vertices. When invertYCoord is true, earClip keeps each vertex's
        /// existing SourceIndex instead of renumbering the outer ring from zero.
        /// </summary>
        internal EarClipping(IList<HiddenLineVertex> outer, IList<IList<HiddenLineVertex>> inner, bool invertYCoord)
        {
            create(outer, inner, invertYCoord);
        }

        /// <summary>
        /// Reads the outer loop and holes from a file in the layout WriteXML produces, then builds
        /// the ring like the public loop constructor, but without the count check or CheckDir.
        /// </summary>
        public EarClipping(string fileName)
        {
            Point2D[] outer;
            Point2D[][] inners;
            readXML(fileName, out outer, out inners);

            HiddenLineVertex[] outerArray;
            HiddenLineVertex[][] innerArray;
            createArrays(outer, inners, out outerArray, out innerArray);

            create(outerArray, innerArray, false);
        }

        /// <summary>
        /// Indices run on across loops: an outer loop of 5 points gets 0..4, a first hole of 4
        /// points gets 5..8, and the next hole starts at 9. innerArray stays null when there are no
        /// holes.
        /// </summary>
        private static void createArrays(IList<Point2D> outerLoop, IList<IList<Point2D>> innerLoops, out HiddenLineVertex[] outerArray, out HiddenLineVertex[][] innerArray)
        {
            int i;

            int vIndex = 0;
            outerArray = new HiddenLineVertex[outerLoop.Count];
            for (i = 0; i < outerLoop.Count; i++)
            {
                outerArray[i] = new HiddenLineVertex(vIndex++, outerLoop[i]);
            }

            int j, k;
            if (innerLoops != null && innerLoops.Count > 0)
            {
                innerArray = new HiddenLineVertex[innerLoops.Count][];

                for (j = 0; j < innerLoops.Count; j++)
                {
                    innerArray[j] = new HiddenLineVertex[innerLoops[j].Count];

                    for (k = 0; k < innerLoops[j].Count; k++)
                    {
                        innerArray[j][k] = new HiddenLineVertex(vIndex++, innerLoops[j][k]);
                    }
                }
            }
            else
                innerArray = null;
        }

        #endregion

        #region Utility methods

        /// <summary>
        /// Fitting the grid also writes ScreenX and ScreenY into every vertex, and the hole sorting
        /// in the next overload reads them, so this step must come first.
        /// </summary>
        private void create(IList<HiddenLineVertex> outer, IList<IList<HiddenLineVertex>> inner, bool invertYCoord)
        {
            //Initialize fast mode 3d engine
            IntegerGrid fastModeEngine = initFastModeEngine(outer, inner);

            create(outer, inner, invertYCoord, fastModeEngine);
        }

        /// <summary>
        /// Each HoleEntry keeps the extreme vertex from findTop, that vertex's position in its
        /// hole, and the hole's original index. Sorting reorders the entries, but earClip still has
        /// to find the hole's own vertex list.
        /// </summary>
        private void create(IList<HiddenLineVertex> outer, IList<IList<HiddenLineVertex>> inner, bool invertYCoord, IntegerGrid fastModeEngine)
        {
            if (inner != null && inner.Count > 0)
            {
                //Inizialize
                sortedInner = new HoleEntry[inner.Count];

                int i;
                HiddenLineVertex aoi;
                int topPlace;

                for (i = 0; i < inner.Count; i++)
                {
                    topPlace = findTop(inner[i], out aoi);
                    sortedInner[i] = new HoleEntry(topPlace, i, aoi);
                }

                HoleComparer comp = new HoleComparer();
                Array.Sort<HoleEntry>(sortedInner, comp);
            }

            outlineRing = earClip(outer, inner, invertYCoord, fastModeEngine);
        }

        /// <summary>
        /// Initializes fast mode 3d engine.
        /// </summary>
        /// <param name="contour">First contour.</param>
        /// <param name="inner">Inner contours.</param>
        private IntegerGrid initFastModeEngine(IList<HiddenLineVertex> contour, IList<IList<HiddenLineVertex>> inner)
        {
            //Compute max and min
            Point2D min = Point2D.MaxValue;
            // Starting min at MaxValue and max at MinValue lets the first vertex set both corners
            // of the box.
            Point2D max = Point2D.MinValue;
            // Only the outer contour sets the bounds; the hole vertices are mapped with the same
            // grid afterwards.
            foreach (HiddenLineVertex vertex in contour)
            {
                Point2D p = vertex.Position;
                if (p.X < min.X) min.X = p.X;
                if (p.X > max.X) max.X = p.X;
                if (p.Y < min.Y) min.Y = p.Y;
                if (p.Y > max.Y) max.Y = p.Y;
            }

            IntegerGrid fastModeEngine = new IntegerGrid(524288, min, max);

            //Process first contour
            processContour(fastModeEngine, contour);

            if (inner != null)
            {
                //Process other contours
                for (int i = 0; i < inner.Count; i++)
                    processContour(fastModeEngine, inner[i]);
            }

            return fastModeEngine;
        }

        /// <summary>
        /// Processes a contour for the fast mode 3d engine.
        /// </summary>
        /// <param name="fastModeEngine">Engine to process the points.</param>
        /// <param name="contour">Contour.</param>
        private bool processContour(IntegerGrid fastModeEngine, IList<HiddenLineVertex> contour)
        {
            // Always returns true. The work is done by writing each vertex's grid position into
            // its ScreenX and ScreenY through out parameters.
            bool retVal = true;

            for (int i = 0; i < contour.Count; i++)
            {
                HiddenLineVertex p1 = contour[i];

                //Screen points
                fastModeEngine.ScaleToGrid(p1.Position.X, p1.Position.Y, out p1.ScreenX, out p1.ScreenY);
            }

            return retVal;
        }

        /// <summary>
        /// Builds the ring from the outer loop, then bridges each hole in sorted order. For each
        /// hole it finds the nearest ring edge hit by a rightward ray from the hole's extreme
        /// vertex. It may swap the hit endpoint for a reflex vertex lying inside the triangle so
        /// formed. It then splices the hole's vertices and two bridge copies into the ring after
        /// that vertex.
        /// </summary>
        private LinkedList<HiddenLineVertex> earClip(IList<HiddenLineVertex> outer, IList<IList<HiddenLineVertex>> inner, bool invertYCoord, IntegerGrid fastModeEngine)
        {
            outlineRing = new LinkedList<HiddenLineVertex>();

            LinkedListNode<HiddenLineVertex> p, pNext;
            IList<HiddenLineVertex> ps;
            int k, k2;

            // The default path renumbers the outer ring so SourceIndex equals the position in
            // outlineRing, and numberOfVertices starts at the ring count.
            if (!invertYCoord)
            {
                // The loop stops before the last entry, treating it as the closing point. An entry
                // with the same screen position as its successor is also dropped. Example: five
                // entries whose last repeats the first give four nodes, numbered 0..3.
                for (k = 0; k < outer.Count - 1; k++)
                {
                    if (!HiddenLineVertex.HasSameScreenPosition(outer[k], outer[k + 1]))
                    {
                        HiddenLineVertex aoi = outer[k];
                        aoi.SourceIndex = outlineRing.Count;
                        outlineRing.AddLast(aoi);
                    }
                }
                numberOfVertices = outlineRing.Count;
            }
            else
            {
                // This path keeps the incoming SourceIndex values; numberOfVertices is computed
                // from them once all holes are spliced in.
                for (k2 = 0; k2 < outer.Count - 1; k2++)
                {
                    if (!HiddenLineVertex.HasSameScreenPosition(outer[k2], outer[k2 + 1]))
                    {
                        HiddenLineVertex aoi = outer[k2];
                        outlineRing.AddLast(aoi);
                    }
                }
            }

            // Compute the diagonal of the screen bounds.
            System.Drawing.Point maxPnt = fastModeEngine.GridMax;
            // The diagonal of the grid extents; a thousandth of it is the tolerance passed to the
            // ray intersection below.
            double widthScre = maxPnt.X - fastModeEngine.GridMin.X;
            maxPnt = fastModeEngine.GridMax;
            double heightScre = maxPnt.Y - fastModeEngine.GridMin.Y;
            double maxScree = (new Size2D(widthScre, heightScre)).Diagonal;

            if (inner != null)
            {
                List<IList<HiddenLineVertex>> holes = new List<IList<HiddenLineVertex>>(inner.Count);
                for (int k3 = 0; k3 < inner.Count; k3++)
                    holes.Add(inner[k3]);

                p = null;
                Point2D interPt = null;
                int n;
                // n follows the sorted order, so the hole with the largest extreme X is spliced
                // first. indexBottom is where its vertex list starts being copied, and
                // indexListBottom selects that list.
                for (n = 0; n < holes.Count; n++)
                {
                    int indexBottom = sortedInner[n].vertexArrayIndex;
                    int indexListBottom = sortedInner[n].vertexListIndex;
                    HiddenLineVertex Rede = sortedInner[n].vertex;

                    // These hold the extreme vertex's screen X and Y, in that order, and are the
                    // start point of the scan segment.
                    double ay = Rede.ScreenX;
                    double ax = Rede.ScreenY;

                    maxPnt = fastModeEngine.GridMax;
                    // A horizontal segment from the extreme vertex to the grid's right edge, at
                    // the vertex's screen Y.
                    Segment2D scan = new Segment2D(ay, ax, maxPnt.X, Rede.ScreenY);

                    //Intersect with each segment of the boundary				
                    double closestDist = double.MaxValue;
                    // Each ring node is taken with the node that follows it as one edge, walking
                    // from the last node back to the first.
                    LinkedListNode<HiddenLineVertex> node = outlineRing.Last;

                    while (node != null)
                    {
                        LinkedListNode<HiddenLineVertex> aux;

                        HiddenLineVertex p1 = node.Value;
                        HiddenLineVertex p2 = Utility.CircularNext<HiddenLineVertex>(node).Value;

                        Segment2D seg = new Segment2D(p1.ScreenX, p1.ScreenY, p2.ScreenX, p2.ScreenY);

                        // closest stays at MaxValue unless this edge yields a candidate, so an
                        // edge with no hit never replaces the best one so far.
                        double closest = double.MaxValue;
                        aux = null;
                        Point2D interPt2 = null;
                        bool onSameLine = false;

                        bool same_y = p1.ScreenY == Rede.ScreenY;
                        double difX = p1.ScreenX - Rede.ScreenX;

                        // The edge's start vertex lies exactly on the scan line, to the right of
                        // the hole vertex. That vertex can then be the bridge end itself, with
                        // distance difX.
                        if (difX > 0 && same_y)
                        {
                            //Case in which segments are on the same line, but needs to be checked
                            //if winding number is two (even) or three or one (odd)

                            LinkedListNode<HiddenLineVertex> abc = outlineRing.First;
                            List<LinkedListNode<HiddenLineVertex>> shareNodes = new List<LinkedListNode<HiddenLineVertex>>();

                            while (abc != null)
                            {
                                if (abc.Value.SourceIndex == node.Value.SourceIndex)
                                    shareNodes.Add(abc);

                                abc = abc.Next;
                            }
                            // shareNodes always holds node itself, so its count is at least one.
                            // More than one means earlier bridges duplicated this vertex, and only
                            // one copy may be chosen.
                            if (shareNodes.Count >= 1)
                            {
                                bool goodFarthest = true;

                                if (shareNodes.Count > 1)
                                {
                                    goodFarthest = false;

                                    LinkedListNode<HiddenLineVertex> next = Utility.CircularNext<HiddenLineVertex>(node);

                                    for (k = 0; k < shareNodes.Count; k++)
                                    {
                                        if (shareNodes[k] == node)
                                        {
                                            // The copy is taken when its outgoing edge rises in Y,
                                            // or is horizontal with the hole vertex not above it.
                                            // It is refused if any copy earlier in ring order also
                                            // has a rising outgoing edge.
                                            if (node.Value.ScreenY < next.Value.ScreenY || (node.Value.ScreenY == next.Value.ScreenY && Rede.ScreenY <= node.Value.ScreenY))
                                            {
                                                if (k < 0) break;
                                                goodFarthest = true;

                                                for (k2 = k - 1; k2 >= 0; k2--)
                                                {
                                                    next = Utility.CircularNext<HiddenLineVertex>(shareNodes[k2]);
                                                    if (shareNodes[k2].Value.ScreenY < next.Value.ScreenY) goodFarthest = false;
                                                }
                                                break;
                                            }
                                            else
                                            {
                                                // When this copy's outgoing edge falls, the choice
                                                // depends only on its position among the copies: odd
                                                // positions are taken.
                                                goodFarthest = k % 2 == 1;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // An accepted same-line vertex is both the candidate bridge end
                                // and the hit point, so onSameLine suppresses the crossing test
                                // for this edge.
                                if (goodFarthest)
                                {
                                    closest = difX;
                                    aux = node;
                                    interPt2 = new Point2D(node.Value.ScreenX, node.Value.ScreenY);
                                    onSameLine = true;
                                }
                            }
                        }
                        // Only edges running from strictly below to strictly above the scan line
                        // are intersected; edges running the other way, or merely touching it at
                        // an endpoint, are left out.
                        if (!onSameLine && (p1.ScreenY < Rede.ScreenY) && (p2.ScreenY > Rede.ScreenY))
                        {
                            Point2D pt, pt1;
                            segmentIntersectionType mode = Segment2D.Intersection(scan, seg, out pt, out pt1, maxScree * 0.001);

                            // Hits at or left of the hole vertex are ignored because distX must be
                            // positive.
                            if (mode == segmentIntersectionType.Cross || mode == segmentIntersectionType.Touch)
                            {
                                double distX = pt.X - Rede.ScreenX;
                                if (distX > 0)
                                {
                                    closest = distX;
                                    LinkedListNode<HiddenLineVertex> nextNode = Utility.CircularNext<HiddenLineVertex>(node);
                                    // The hit point lies inside the edge, so an endpoint is picked
                                    // as the bridge candidate. For a vertical edge it is the
                                    // endpoint with the smaller Y, otherwise the endpoint with the
                                    // larger X.
                                    if (node.Value.ScreenX == nextNode.Value.ScreenX)
                                        aux = node.Value.ScreenY < nextNode.Value.ScreenY ? node : nextNode;
                                    else
                                        aux = node.Value.ScreenX > nextNode.Value.ScreenX ? node : nextNode;
                                    interPt2 = pt;
                                }
                            }
                        }
                        // The strict comparison keeps the first edge met at the smallest distance.
                        // Because the walk runs backwards, this is the latest such edge in ring
                        // order.
                        if (closest < closestDist)
                        {
                            closestDist = closest;
                            p = aux;
                            interPt = interPt2;
                        }

                        node = node.Previous;
                    }

                    // Earlier splices changed the ring, so the marks are recomputed before
                    // searching for reflex vertices that could block the bridge.
                    calculateConvexNess();

                    // Keyed by the angle to the ray; SortedList keeps keys ascending, so Values[0]
                    // is the smallest angle.
                    SortedList<double, LinkedListNode<HiddenLineVertex>> convexPnt = new SortedList<double, LinkedListNode<HiddenLineVertex>>();

                    LinkedListNode<HiddenLineVertex> bb = outlineRing.First;
                    while (bb != null)
                    {
                        if (bb.Value.IsMarked)
                        {
                            if (interPt == null)
                                throw new EyeshotException(StringResolver.Lookup(965901616));

                            // The angle between the vector from the hole vertex to bb and the ray
                            // direction. Example: bb at (+3,+3) relative, ray (+5,0): det = -15,
                            // dot = 15, giving an absolute angle of pi/4.
                            double[] pb1 = new double[] { bb.Value.ScreenX - Rede.ScreenX, bb.Value.ScreenY - Rede.ScreenY };
                            double[] pb2 = new double[] { interPt.X - Rede.ScreenX, 0 };
                            double det = pb1[0] * pb2[1] - pb1[1] * pb2[0];
                            double dot = pb1[0] * pb2[0] + pb1[1] * pb2[1];
                            double realAngle = Math.Abs(Math.Atan2(det, dot));

                            // Only marked vertices inside the triangle made by the hole vertex,
                            // the hit point and the candidate are collected. When two share an
                            // angle, the one nearer the hole vertex is kept.
                            if (Utility.PointInTriangle(bb.Value.ScreenX, bb.Value.ScreenY, Rede.ScreenX, Rede.ScreenY, interPt.X, interPt.Y, p.Value.ScreenX, p.Value.ScreenY))
                            {
                                if (convexPnt.ContainsKey(realAngle))
                                {
                                    double oldDist = HiddenLineVertex.ScreenDistance(Rede, bb.Value);
                                    double lastDist = HiddenLineVertex.ScreenDistance(Rede, convexPnt[realAngle].Value);

                                    if (oldDist < lastDist)
                                    {
                                        convexPnt.Remove(realAngle);
                                        convexPnt.Add(realAngle, bb);
                                    }
                                }
                                else
                                    convexPnt.Add(realAngle, bb);
                            }
                        }
                        bb = bb.Next;
                    }

                    // A blocking vertex with the smallest angle replaces the ray candidate as the
                    // bridge end.
                    if (convexPnt.Count > 0)
                        p = convexPnt.Values[0];

                    if (p == null)
                        throw new EyeshotException(StringResolver.Lookup(965901616));

                    // last remembers the bridge end so it can be copied after the hole, closing
                    // the bridge.
                    pNext = p;
                    LinkedListNode<HiddenLineVertex> last = pNext;
                    ps = holes[indexListBottom];
                    int lastIndex = 0;
                    for (int index1 = 0; index1 < ps.Count - 1; index1++)
                    {
                        // Copying starts at the extreme vertex and wraps while skipping the
                        // closing entry. Example: Count 5, indexBottom 2 visits 2, 3, 4, then 5 -
                        // 4 = 1.
                        int index = indexBottom + index1;
                        if (index > ps.Count - 1) index -= ps.Count - 1;

                        HiddenLineVertex nnnode = ps[index];

                        // A hole vertex at the same screen position as the node just inserted is
                        // skipped, so the ring gets no zero-length edge.
                        if (!HiddenLineVertex.HasSameScreenPosition(pNext.Value, nnnode))
                        {
                            if (invertYCoord)
                                outlineRing.AddAfter(pNext, nnnode);
                            else
                                outlineRing.AddAfter(pNext, new HiddenLineVertex(numberOfVertices + lastIndex, nnnode));
                            pNext = pNext.Next;
                            lastIndex++;
                        }
                    }
                    // A copy of the extreme vertex follows the hole. In the default numbering its
                    // index, numberOfVertices, matches the first inserted hole vertex when that
                    // one was not skipped.
                    if (invertYCoord)
                        outlineRing.AddAfter(pNext, new HiddenLineVertex(Rede.SourceIndex, Rede));
                    else
                        outlineRing.AddAfter(pNext, new HiddenLineVertex(numberOfVertices, Rede));

                    pNext = pNext.Next;
                    // A copy of the bridge end carries its own SourceIndex, so the ring returns to
                    // the outer vertex after passing through the hole.
                    outlineRing.AddAfter(pNext, new HiddenLineVertex(last.Value.SourceIndex, last.Value));

                    // New hole indices started at numberOfVertices. The count is raised past the
                    // bridge end's index and then by the number of inserted vertices, so the next
                    // hole gets fresh indices.
                    if (!invertYCoord)
                    {
                        if (numberOfVertices < last.Value.SourceIndex)
                            numberOfVertices = last.Value.SourceIndex;

                        if (numberOfVertices < (numberOfVertices + lastIndex))
                            numberOfVertices = numberOfVertices + lastIndex;
                    }
                }
            }

            // With kept indices, the array must reach the largest SourceIndex in the ring, hence
            // the maximum plus one.
            if (invertYCoord)
            {
                numberOfVertices = 0;
                foreach (HiddenLineVertex ptNode in outlineRing)
                {
                    if (ptNode.SourceIndex > numberOfVertices)
                        numberOfVertices = ptNode.SourceIndex;
                }
                numberOfVertices++;
            }
            return outlineRing;
        }

        /// <summary>
        /// Cuts ears from outlineRing and removes each clipped node, so the ring is consumed.
        /// ecVertices is used only by the Delaunay flipping at the end; the ear tests use screen
        /// coordinates.
        /// </summary>
        internal IndexTriangle[] EarClipTriangles(Point2D[] ecVertices)
        {
            if (outlineRing.Count == 0)
                return new IndexTriangle[0];

            // Marks must be fresh: only unmarked vertices are tried as ear tips.
            calculateConvexNess();

            int tries = 0;
            LinkedListNode<HiddenLineVertex> current;
            List<IndexTriangle> triangleArray = new List<IndexTriangle>(outlineRing.Count);
            current = outlineRing.First;
            do
            {
                if (!current.Value.IsMarked)
                {
                    LinkedListNode<HiddenLineVertex> nnnode, make, external;
                    // nnnode, make and external are the previous node, the tip and the next node
                    // of the candidate ear.
                    nnnode = Utility.CircularPrevious<HiddenLineVertex>(current);
                    make = current;
                    external = Utility.CircularNext<HiddenLineVertex>(current);
                    int mink;
                    int mino;
                    int maxi;
                    LinkedListNode<HiddenLineVertex> Count = outlineRing.First;
                    bool test = false;
                    do
                    {
                        // A ring vertex blocks the ear when it lies inside or on the triangle.
                        // Vertices sharing a SourceIndex with a corner are ignored, so bridge
                        // copies of the corners never block it.
                        if (Count.Value.SourceIndex != nnnode.Value.SourceIndex && Count.Value.SourceIndex != make.Value.SourceIndex && Count.Value.SourceIndex != external.Value.SourceIndex && ccw(Count.Value.ScreenX, Count.Value.ScreenY, nnnode.Value.ScreenX, nnnode.Value.ScreenY, make.Value.ScreenX, make.Value.ScreenY, external.Value.ScreenX, external.Value.ScreenY))
                        {
                            test = true;
                            break;
                        }

                        Count = Count.Next;
                    }
                    while (Count != null);

                    if (test == false)
                    {
                        maxi = make.Value.SourceIndex;
                        mink = external.Value.SourceIndex;
                        mino = nnnode.Value.SourceIndex;

                        // Ears with repeated indices come from bridge duplicates. They are removed
                        // from the ring but not emitted.
                        if (maxi != mink && mink != mino && maxi != mino)
                        {
                            triangleArray.Add(new IndexTriangle(maxi, mink, mino));
                        }

                        // Cutting an ear resets tries, so the loop stops only after many steps in
                        // a row without a cut.
                        tries = 0;

                        LinkedListNode<HiddenLineVertex> previous = Utility.CircularPrevious<HiddenLineVertex>(current);

                        this.outlineRing.Remove(current);

                        // Stepping back to the previous node means the advance at the loop's end
                        // lands on the old next neighbour.
                        current = previous;

                        // Only the two neighbours of the removed tip change their turn angle, so
                        // only they are re-marked.
                        calculateConvexnessPt(current);
                        calculateConvexnessPt(Utility.CircularNext<HiddenLineVertex>(current));
                    }
                }

                current = Utility.CircularNext<HiddenLineVertex>(current);
            }
            // Stops once the ring is down to three nodes, or after more than twice the ring count
            // of attempts without a cut. The body always runs at least once.
            while (tries++ <= this.outlineRing.Count * 2
                && this.outlineRing.Count > 3);

            // The last three nodes form the final triangle in ring order. If cutting stopped early
            // with more nodes left, they are not triangulated.
            if (outlineRing.Count == 3)
                triangleArray.Add(new IndexTriangle(outlineRing.First.Value.SourceIndex, outlineRing.First.Next.Value.SourceIndex, outlineRing.Last.Value.SourceIndex));

            IndexTriangle[] outVal = triangleArray.ToArray();
            // Flipping edits the triangles in the array in place.
            swapEdges(ecVertices, outVal);
            return outVal;
        }

        public void Triangulate(out Point2D[] ecVertices, out IndexTriangle[] ecTriangles)
        {
            // Positions are placed by SourceIndex. Copies sharing an index write the same
            // position, and an index no ring node uses keeps a null slot.
            ecVertices = new Point2D[numberOfVertices];
            foreach (HiddenLineVertex aoi in outlineRing)
            {
                ecVertices[aoi.SourceIndex] = aoi.Position;
            }

            ecTriangles = EarClipTriangles(ecVertices);
        }

        /// <summary>
        /// Repeats full passes over the edge lists until one pass makes no flip. An edge is flipped
        /// when its two triangles fail the opposite-angle test.
        /// </summary>
        private void swapEdges(Point2D[] ecVertices, IndexTriangle[] ecTriangles)
        {
            LinkedListNode<SharedEdge> edge;
            int tri1, vert, j;
            bool swapped;

            LinkedList<SharedEdge>[] edges;
            // edges[i] lists the edges whose smaller vertex is i. V2 is the other vertex, and Mum
            // and Dad are the two triangles that share the edge.
            Utility.GetEdgesWithoutDuplicates(ecTriangles, ecVertices.Length, out edges);

            swapped = true;

            while (swapped)
            {
                swapped = false;

                for (int i = 0; i < edges.Length; i++)
                {
                    edge = edges[i].First;
                    vert = i;
                    while (edge != null)
                    {
                        SharedEdge edgeNode = edge.Value;
                        tri1 = edgeNode.Mum;
                        int tri2 = edgeNode.Dad;
                        j = edgeNode.V2;
                        // Dad equal to -1 marks an edge with only one triangle, such as the
                        // outline, which is never flipped.
                        if (tri2 != -1)
                        {
                            int index1 = ecTriangles[tri1].GetThirdVertex(vert, j);
                            int index2 = ecTriangles[tri2].GetThirdVertex(vert, j);
                            if (!isDelaunayEdge(vert, j, index1, index2, ecVertices))
                            {
                                swap(ecTriangles[tri1], ecTriangles[tri2], vert, j, index1, index2, edges);
                                swapped = true;
                            }
                        }
                        edge = edge.Next;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false if any list holds two edges with the same V2, that is, a repeated edge.
        /// </summary>
        private bool elementsAreUnique<T>(LinkedList<T>[] lists) where T : SharedEdge
        {
            for (int i = 0; i < lists.Length; i++)
            {
                if (lists[i] != null)
                {
                    for (LinkedListNode<T> node = lists[i].First; node != null; node = node.Next)
                    {
                        for (LinkedListNode<T> node2 = lists[i].First; node2 != null; node2 = node2.Next)
                        {
                            if (node2 != node && node2.Value.V2 == node.Value.V2) return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Returns true if the list holds an edge ending at index.
        /// </summary>
        bool checkLists<T>(LinkedList<T> lastList, int index) where T : SharedEdge
        {
            for (LinkedListNode<T> node = lastList.First; node != null; node = node.Next)
            {
                if (node.Value.V2 == index) return true;
            }
            return false;
        }
        /// <summary>
        /// Turns triangles (vert1, vert2, index1) and (vert1, vert2, index2) into ones sharing the
        /// new edge between index1 and index2. The new edge replaces the old one in the lists under
        /// its smaller vertex.
        /// </summary>
        private void swap(IndexTriangle triangle1, IndexTriangle triangle2, int vert1, int vert2, int index1, int index2, LinkedList<SharedEdge>[] edges)
        {
            triangle1.ReplaceVertexIndex(vert2, index2);
            triangle2.ReplaceVertexIndex(vert1, index1);

            int minedgeVertices, maxedgeVertices;
            Utility.GetMinMax(index1, index2, out minedgeVertices, out maxedgeVertices);

            SharedEdge removedEdge = Utility.RemoveEdge(vert1, vert2, edges);

            if (edges[minedgeVertices] == null) edges[minedgeVertices] = new LinkedList<SharedEdge>();

            SharedEdge newEdge = new SharedEdge();
            newEdge.V2 = maxedgeVertices;
            newEdge.Mum = removedEdge.Mum;
            newEdge.Dad = removedEdge.Dad;

            edges[minedgeVertices].AddLast(new LinkedListNode<SharedEdge>(newEdge));

            // Edge index1–vert2 now belongs to triangle2 and edge vert1–index2 to triangle1, so
            // their triangle references are updated.
            adjustNeighbors(index1, vert2, removedEdge.Mum, removedEdge.Dad, newEdge.Dad, edges);
            adjustNeighbors(vert1, index2, removedEdge.Mum, removedEdge.Dad, newEdge.Mum, edges);
        }

        /// <summary>
        /// The edge's reference to one of the two flipped triangles is replaced by newDad. If Mum
        /// is one of them it is Mum; otherwise Dad is assumed to be.
        /// </summary>
        private void adjustNeighbors(int vert1, int vert2, int mum, int dad, int newDad, LinkedList<SharedEdge>[] edges)
        {
            int minEdgeVertex, maxEdgeVertex;
            Utility.GetMinMax(vert1, vert2, out minEdgeVertex, out maxEdgeVertex);

            SharedEdge currentEdge = Utility.GetEdge(minEdgeVertex, maxEdgeVertex, edges);
            if (currentEdge.Mum == mum || currentEdge.Mum == dad)
                currentEdge.Mum = newDad;
            else
                currentEdge.Dad = newDad;
        }

        private bool isDelaunayEdge(int index0, int index1, int index2, int index3, Point2D[] ecVertices)
        {
            // Recipe: A diagonal is Delaunay if the sum of the
            // two angles opposite the diagonal
            // is less than or equal to PI.
            double angle = getAngle(index0, index2, index1, ecVertices) + getAngle(index0, index3, index1, ecVertices);
            // Example: in a unit square the two angles opposite a diagonal are pi/2 each, which
            // sums to exactly pi, so the edge is kept. Angles of 120 and 100 degrees sum to more
            // than pi, so it is flipped.
            return angle < Math.PI || Utility.AreEqual(angle, Math.PI, 2 * Math.PI);
        }

        /// <summary>
        /// The angle at index2 between its vectors to index0 and index1.
        /// </summary>
        private double getAngle(int index0, int index2, int index1, Point2D[] ecVertices)
        {
            Vector2D v0 = Vector2D.Subtract(ecVertices[index0], ecVertices[index2]);
            Vector2D v1 = Vector2D.Subtract(ecVertices[index1], ecVertices[index2]);
            v0.Normalize();
            v1.Normalize();
            return Vector2D.AngleBetween(v0, v1);
        }

        /// <summary>
        /// Only the triangles are returned; the vertex array built on the way is dropped.
        /// </summary>
        internal void EarClipTriangles(out IndexTriangle[] ecTriangles)
        {
            Point2D[] ecVertices;
            Triangulate(out ecVertices, out ecTriangles);
        }

        public Mesh Triangulate(Mesh.natureType meshNature)
        {
            Mesh mesh = new Mesh();
            // Sized like the array in Triangulate and filled by SourceIndex from the ring, before
            // ear cutting consumes it.
            mesh.Vertices = new Point3D[numberOfVertices];

            // Multicolor natures take the cast Point2D. Other natures get a Point3D built from X
            // and Y only.
            if (meshNature == Mesh.natureType.MulticolorPlain || meshNature == Mesh.natureType.MulticolorSmooth)
            {
                foreach (HiddenLineVertex aoi in outlineRing)
                {
                    mesh.Vertices[aoi.SourceIndex] = (Point3D)aoi.Position;
                }
            }
            else
            {
                foreach (HiddenLineVertex aoi in outlineRing)
                {
                    mesh.Vertices[aoi.SourceIndex] = new Point3D(aoi.Position.X, aoi.Position.Y);
                }
            }

            IndexTriangle[] ecTriangles = EarClipTriangles(mesh.Vertices);

            mesh.TriangleIndices = new IndexTriangle[ecTriangles.Length];
            for (int j = 0; j < ecTriangles.Length; j++)
            {
                IndexTriangle triangle = ecTriangles[j];
                // Each index triangle becomes the triangle type for meshNature, with the same
                // three vertex indices.
                mesh.Triangles[j] = UtilityEx.InstantiateTriangle(meshNature, triangle.V1, triangle.V2, triangle.V3);
            }

            return mesh;
        }

        /// <summary>
        /// Point-in-triangle test using barycentric coordinates: the first pair is the point, and
        /// v0 is the triangle's second argument pair. It returns true when the point is inside or
        /// on an edge (u &gt;= 0, v &gt;= 0, u + v &lt;= 1).
        /// </summary>
        private static bool ccw(double v32x, double v32y, double v0x, double v0y, double v1x, double v1y, double v3x, double v3y)
        {
            double[] v2 = new double[] { v3x - v0x, v3y - v0y };
            double[] v1 = new double[] { v1x - v0x, v1y - v0y };
            double[] v3 = new double[] { v32x - v0x, v32y - v0y };

            double dot00 = v2[0] * v2[0] + v2[1] * v2[1];
            double dot01 = v2[0] * v1[0] + v2[1] * v1[1];
            double dot02 = v2[0] * v3[0] + v2[1] * v3[1];
            double dot11 = v1[0] * v1[0] + v1[1] * v1[1];
            double dot12 = v1[0] * v3[0] + v1[1] * v3[1];

            double invDenom = 1 / (dot00 * dot11 - dot01 * dot01);
            double u = (dot11 * dot02 - dot01 * dot12) * invDenom;
            double v = (dot00 * dot12 - dot01 * dot02) * invDenom;

            if ((u >= 0) && (v >= 0) && (u + v <= 1)) return true; else return false;
        }

        #region Searching methods

        /// <summary>
        /// Returns the hole whose extreme vertex has the largest screen X and stores that vertex's
        /// position in place. With no holes it returns -1 and place is left unchanged.
        /// </summary>
        private static int findRightmost(ref int place, IList<IList<HiddenLineVertex>> innerLoops)
        {
            double maxX = double.MinValue;
            int j = -1;
            for (int i = 0; i < innerLoops.Count; i++)
            {
                HiddenLineVertex aoi;
                int top = findTop(innerLoops[i], out aoi);

                if (aoi.ScreenX > maxX)
                {
                    maxX = aoi.ScreenX;
                    j = i;
                    place = top;
                }
            }

            return j;
        }

        /// <summary>
        /// Despite the name, the vertex picked is the one with the largest screen X. The strict
        /// comparison keeps the earliest one on ties, and the last entry is skipped as the closing
        /// point. A loop of fewer than two entries leaves place at -1, and the indexing below
        /// throws.
        /// </summary>
        private static int findTop(IList<HiddenLineVertex> innerLoop, out HiddenLineVertex aoi)
        {
            int place = -1;
            double maxX = double.MinValue;

            int count = innerLoop.Count;

            for (int k = 0; k < count - 1; k++)
            {
                if (innerLoop[k].ScreenX > maxX)
                {
                    maxX = innerLoop[k].ScreenX;
                    place = k;
                }
            }

            aoi = innerLoop[place];
            return place;
        }

        private void calculateConvexNess()
        {
            LinkedListNode<HiddenLineVertex> node = outlineRing.First;
            do
            {
                calculateConvexnessPt(node);

                node = node.Next;
            }
            while (node != null);

        }
        /// <summary>
        /// Marks the vertex when the signed turn from its incoming to its outgoing edge is negative
        /// or within 1e-9 of zero. The ear tests cut only at unmarked vertices, which are left
        /// turns, so with a counter-clockwise ring the marked ones are reflex or straight.
        /// </summary>
        private void calculateConvexnessPt(LinkedListNode<HiddenLineVertex> node)
        {
            HiddenLineVertex prev = Utility.CircularPrevious<HiddenLineVertex>(node).Value;
            HiddenLineVertex next = Utility.CircularNext<HiddenLineVertex>(node).Value;

            double[] pp = new double[] { node.Value.ScreenX - prev.ScreenX, node.Value.ScreenY - prev.ScreenY };
            double[] pn = new double[] { next.ScreenX - node.Value.ScreenX, next.ScreenY - node.Value.ScreenY };

            double det = pp[0] * pn[1] - pp[1] * pn[0];
            double dot = pp[0] * pn[0] + pp[1] * pn[1];
            double angle = Math.Atan2(det, dot);

            if (angle < 0 || Math.Abs(angle) < 1e-9)
            {
                node.Value.IsMarked = true;
            }
            else
                node.Value.IsMarked = false;
        }

        #endregion

        /// <summary>
        /// Writes a root element containing the outer loop and then a container with one element
        /// per hole. Each point gets its X and Y as child elements, in the layout readXML expects.
        /// </summary>
        public void WriteXML(string fileName, IList<Point2D> outer, IList<IList<Point2D>> inners)
        {
            // With a null encoding, XmlTextWriter writes UTF-8.
            XmlTextWriter textWriter = new XmlTextWriter(fileName, null);

            // opens the document
            textWriter.WriteStartDocument(true);

            textWriter.Formatting = Formatting.Indented;
            textWriter.Indentation = 2;

            // Write first element  
            textWriter.WriteStartElement(StringResolver.Lookup(966186651));

            // Write next element
            writeOuter(StringResolver.Lookup(966187300), outer, textWriter);

            textWriter.WriteStartElement(StringResolver.Lookup(965901594));

            foreach (IList<Point2D> innerLoop in inners)
            {
                writeOuter(StringResolver.Lookup(965901591), innerLoop, textWriter);
            }

            textWriter.WriteEndElement();

            //close the  element
            textWriter.WriteEndElement();

            textWriter.Close();
        }

        /// <summary>
        /// Same layout as the Point2D overload. The integer coordinates are written through
        /// writePointValue as doubles, which loses precision above 2^53.
        /// </summary>
        public void WriteXML(string fileName, List<IntPoint> outer, List<List<IntPoint>> inners)
        {
            XmlTextWriter textWriter = new XmlTextWriter(fileName, null);
            // opens the document
            textWriter.WriteStartDocument(true);

            textWriter.Formatting = Formatting.Indented;
            textWriter.Indentation = 2;

            // Write first element  
            textWriter.WriteStartElement(StringResolver.Lookup(966186651));

            // Write next element
            writeOuter(StringResolver.Lookup(966187300), outer, textWriter);

            textWriter.WriteStartElement(StringResolver.Lookup(965901594));

            foreach (List<IntPoint> innerLoop in inners)
            {
                writeOuter(StringResolver.Lookup(965901591), innerLoop, textWriter);
            }

            textWriter.WriteEndElement();

            //close the  element
            textWriter.WriteEndElement();

            textWriter.Close();
        }

        /// <summary>
        /// The outer loop is the child list of the first element with the outer tag. Each child of
        /// the first holes container becomes one hole.
        /// </summary>
        private void readXML(string fileName, out Point2D[] outer, out Point2D[][] inners)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(fileName);

            XmlNodeList nodeList = xmlDoc.GetElementsByTagName(StringResolver.Lookup(966187300));
            outer = readOuter(nodeList[0].ChildNodes);

            nodeList = xmlDoc.GetElementsByTagName(StringResolver.Lookup(965901594));

            inners = new Point2D[nodeList[0].ChildNodes.Count][];
            for (int i = 0; i < nodeList[0].ChildNodes.Count; i++)
            {
                XmlNode node = nodeList[0].ChildNodes[i];
                inners[i] = readOuter(node.ChildNodes);
            }
        }

        private Point2D[] readOuter(XmlNodeList nodeList)
        {
            List<Point2D> outer = new List<Point2D>();

            foreach (XmlNode node in nodeList)
            {
                outer.Add(readPoint(node));
            }

            return outer.ToArray();
        }

        private void writeOuter(string name, IEnumerable<Point2D> list, XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement(name);
            foreach (Point2D p in list)
                writePoint(StringResolver.Lookup(966191973), p, xmlWriter);
            xmlWriter.WriteEndElement();
        }

        private void writeOuter(string name, List<IntPoint> list, XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement(name);
            foreach (IntPoint p in list)
                writePoint(StringResolver.Lookup(966191973), p, xmlWriter);
            xmlWriter.WriteEndElement();
        }

        private void writePoint(string name, Point2D p, XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement(name);
            writePointValue(StringResolver.Lookup(966154342), p.X, xmlWriter);
            writePointValue(StringResolver.Lookup(966180450), p.Y, xmlWriter);
            xmlWriter.WriteEndElement();
        }

        private void writePoint(string name, IntPoint p, XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement(name);
            writePointValue(StringResolver.Lookup(966154342), p.X, xmlWriter);
            writePointValue(StringResolver.Lookup(966180450), p.Y, xmlWriter);
            xmlWriter.WriteEndElement();
        }

        private void writePointValue(string name, double val, XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement(name);
            xmlWriter.WriteValue(val);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// X comes from the first child. Y comes from the next sibling, or is 0 if that sibling is
        /// missing.
        /// </summary>
        private Point2D readPoint(XmlNode node)
        {
            double x = XmlConvert.ToDouble(node.FirstChild.InnerText);
            double y = 0;

            if (node.FirstChild.NextSibling != null)
                y = XmlConvert.ToDouble(node.FirstChild.NextSibling.InnerText);

            return new Point2D(x, y);
        }

        #endregion

        /// <summary>
        /// A hole with its extreme vertex: the vertex, its index in the hole's vertex list and the
        /// hole's index in the list of holes.
        /// </summary>
        private sealed class HoleEntry
        {
            internal readonly int vertexArrayIndex;
            internal readonly int vertexListIndex;
            internal readonly HiddenLineVertex vertex;

            internal HoleEntry(int vertexArrayIndex, int vertexListIndex, HiddenLineVertex vertex)
            {
                this.vertexArrayIndex = vertexArrayIndex;
                this.vertexListIndex = vertexListIndex;
                this.vertex = vertex;
            }
        }

        /// <summary>
        /// Orders entries by descending screen X of their vertex, then by ascending screen Y, with
        /// no tolerance. The hole reaching furthest right is therefore spliced first.
        /// </summary>
        private sealed class HoleComparer : IComparer<HoleEntry>
        {
            #region IComparer<HoleEntry> Members

            public int Compare(HoleEntry x, HoleEntry y)
            {
                int toRet = -Utility.CompareWithoutTolerance(x.vertex.ScreenX, y.vertex.ScreenX);

                if (toRet != 0) return toRet;

                return Utility.CompareWithoutTolerance(x.vertex.ScreenY, y.vertex.ScreenY);
            }

            #endregion
        }
    }

}
