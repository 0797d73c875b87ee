using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Definitions;
using devDept.Eyeshot.Control.Labels;
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase {

        /// <summary>Renders the current viewport(s) to a high resolution bitmap in the system clipboard.</summary>
        /// <param name="bitmapSize">The size of the resulting raster image.</param>
        public void CopyToClipboardRaster(System.Drawing.Size bitmapSize)
        {
            CopyToClipboardRaster(bitmapSize, true);
        }

        /// <summary>Renders the current viewport(s) to a high resolution bitmap in the system clipboard.</summary>
        /// <param name="bitmapSize">The size of the resulting raster image.</param>
        /// <param name="drawBackground">Background is drawn for transparent renderings if value is true.</param>
        /// <param name="hdwAcceleration">Determines whether to use hardware acceleration. Set it to false when errors occur. Check <see cref="HardwareAccelerationRequested"/> for more info.</param>
        public void CopyToClipboardRaster(System.Drawing.Size bitmapSize, bool drawBackground, bool hdwAcceleration = true)
        {
            CopyToClipboardRaster(bitmapSize, 0.0, drawBackground, hdwAcceleration);
        }

        /// <summary>Renders the current viewport(s) to a high resolution bitmap in the system clipboard.</summary>
        /// <param name="bitmapSize">The size of the resulting raster image.</param>
        /// <param name="lineWeightFactor">Overrides the default 0.0 lineweight factor to generate thinner lines.</param>
        /// <param name="drawBackground">Background is drawn for transparent renderings if value is true.</param>
        /// <param name="hdwAcceleration">Determines whether to use hardware acceleration. Set it to false when errors occur. Check <see cref="HardwareAccelerationRequested"/> for more info.</param>
        public void CopyToClipboardRaster(System.Drawing.Size bitmapSize, double lineWeightFactor, bool drawBackground, bool hdwAcceleration = true)
        {
            Bitmap bmp = RenderToBitmap(bitmapSize, lineWeightFactor, drawBackground, hdwAcceleration);
            System.Windows.Forms.Clipboard.SetImage(bmp);
            bmp.Dispose();
        }

        /// <summary>Renders the current viewport(s) to a high resolution bitmap in the system clipboard.</summary>
        public void CopyToClipboardRaster()
        {
            CopyToClipboardRaster(1.0f);
        }

        /// <summary>Renders the current viewport(s) to a high resolution bitmap in the system clipboard.</summary>
        /// <param name="drawScale">A scale factor by which the current viewport(s) should be multiplied.</param>
        public void CopyToClipboardRaster(float drawScale)
        {
            CopyToClipboardRaster(drawScale, 0.0);
        }

        /// <summary>Renders the current viewport(s) to a high resolution bitmap in the system clipboard.</summary>
        /// <param name="drawScale">A scale factor by which the current viewport(s) should be multiplied.</param>
        /// <param name="lineWeightFactor">Overrides the default 0.0 lineweight factor to generate thinner lines.</param>
        public void CopyToClipboardRaster(float drawScale, double lineWeightFactor)
        {
            GetActiveViewport().RenderToClipboard(drawScale, lineWeightFactor, true, true);
        }

        /// <summary>Renders the current viewport(s) to a vector image in the system clipboard.</summary>
        public void CopyToClipboardVector(bool fit)
        {
            CheckViewports();

            Pen visibleEdgesPen = new Pen(Color.Black);
            Pen hiddenEdgesPen = new Pen(Color.Black);
            Pen tangentEdgesPen = new Pen(Color.Black);

            visibleEdgesPen.Width = 4;

            HiddenLinesViewOnClipboard processInfo = new HiddenLinesViewOnClipboard(new HiddenLinesViewSettings(GetActiveViewport(), this, FrameTimeSeconds, fit, visibleEdgesPen, hiddenEdgesPen, tangentEdgesPen, false));

            StartWork(processInfo);
        }

        /// <summary>
        /// Converts a list of ordered lines/arcs/circles to points at a given chordal error.
        /// The method returns the points in a kind of counter clockwise order: if vectors are pointing downwards you have to set the reverse flag to true. If a vectors representation form a spiral then it is not possible to assign a correct clockwise or counterclockwise order to the points.
        /// </summary>
        /// <param name="curveList">List of ordered lines/arcs/circles.</param>
        /// <param name="startIndex">Vector index to start from.</param>
        /// <param name="chordalError">Chordal error for the approximation of arcs and circles.</param>
        /// <param name="reverse">If true, reverses the normal loop direction.</param>
        /// <returns>An array of points.</returns>
        [Obsolete("Use Mesh.CreatePlanar() method instead.")]
        public static Point3D[] MakeLoop(IList<ICurve> curveList, int startIndex, double chordalError, bool reverse)
        {
            // Kept only as a wrapper: it always chains with the loop-sequence mode, so callers get
            // the same result as CurveLoopToPoints with that mode.
            return Environment.CurveLoopToPoints(curveList, startIndex, chordalError, LoopChainMode.AggregateVectorsInALoopSequence, reverse);
        }

        internal static Point3D[] CurveLoopToPoints(IList<ICurve> curveList, int startIndex, double chordalError, LoopChainMode aggregation, bool reverse)
        {
            ICurve[] sortedlist;

            // Both branches call ChainCurvesIntoLoop, so the aggregation mode has no effect on the
            // result here.
            if (aggregation == LoopChainMode.AggregateVectorsInALoopSequence)
                sortedlist = ChainCurvesIntoLoop(curveList, startIndex);
            else
                sortedlist = ChainCurvesIntoLoop(curveList, startIndex);

            List<Point3D> vertexList = new List<Point3D>();
            
            // Each curve contributes its vertices without its last point, because that point
            // coincides with the first vertex of the next curve in the chain.
            foreach (ICurve item in sortedlist)
            {
                vertexList.AddRange(GetCurveVertices(chordalError, item));
            }

            // close the loop
            vertexList.Add(vertexList[0]);

            // reverse if necessary
            if (reverse)
                vertexList.Reverse();

            return vertexList.ToArray();
        }

        /// <summary>
        /// Converts a list of points in a <see cref="devDept.Eyeshot.Entities.Mesh"/>.
        /// </summary>
        /// <param name="pln">Plane of the surface containing the outer and inner loops. It is used to relate the surface to the XY plane.</param>
        /// <param name="outerLoop">Consecutive vertex indexes of the outer loop.</param>
        /// <param name="innerLoops">Consecutive vertex indexes lists of inner loops. It can be null.</param>
        /// <param name="vertexList">List of all points coordinates.</param>
        /// <returns>List of faces described by vertex indexes.</returns>
        [Obsolete("Use Mesh.CreatePlanar() method instead.")]
        public static IndexTriangle[] MakeFace(Plane pln, IList<int> outerLoop, IList<IList<int>> innerLoops, IList<Point3D> vertexList)
        {
            Plane XYplane = Plane.XY;
            Transformation t = new Transformation();
            // Maps the loop plane onto world XY so the triangulator can work on 2D coordinates.
            // The same transformation is applied to outer and inner loops, so they stay in one
            // frame.
            t.Rotation(pln.Origin, pln.AxisX, pln.AxisY, pln.AxisZ, XYplane.Origin, XYplane.AxisX, XYplane.AxisY, XYplane.AxisZ);

            Point2D[] outerPts = new Point2D[outerLoop.Count];
            for (int j = 0; j < outerLoop.Count; j++)
            {
                outerPts[j] = t * vertexList[outerLoop[j]];
            }

            // Stays null when no inner loops are given, and is handed to the triangulator as null
            // in that case.
            IList<Point2D>[] innerPts = null;

            if (innerLoops != null)
            {
                innerPts = new IList<Point2D>[innerLoops.Count];
                for (int i = 0; i < innerLoops.Count; i++)
                {
                    innerPts[i] = new Point2D[innerLoops[i].Count];

                    for (int j = 0; j < innerLoops[i].Count; j++)
                    {
                        innerPts[i][j] = t * vertexList[innerLoops[i][j]];
                    }
                }
            }

            Point2D[] vertices;
            IndexTriangle[] triangles;
            // Only the triangles are returned; the vertices produced by triangulation are
            // discarded, so the triangles are expected to index into the caller's vertex list.
            UtilityEx.Triangulate(outerPts, innerPts, true, out vertices, out triangles);

            return triangles;
        }

        /// <summary>
        /// Converts a list of points in a <see cref="devDept.Eyeshot.Entities.Mesh"/>.
        /// </summary>
        /// <param name="pln">Plane of the surface containing the outer and inner loops. It is used to relate the surface to the XY plane.</param>
        /// <param name="loops">Consecutive vertex indexes of all the loops. The outer loop is identified as one defining the largest bounding box area.</param>
        /// <param name="vertexList">List of all points coordinates</param>
        /// <param name="checkForOuter">If true, the outer loop is figured out by computing the bounding boxes area, otherwise the outer loop is assumed to be at index zero.</param>
        /// <returns>List of faces described by vertex indexes.</returns>
        [Obsolete("Use Mesh.CreatePlanar() method instead.")]
        public static IndexTriangle[] MakeFace(Plane pln, IList<IList<int>> loops, IList<Point3D> vertexList, bool checkForOuter)
        {
            // Without the outer-loop check, loops[0] is taken as the outer loop and the rest
            // become holes. With one loop this yields an empty holes array; with an empty list,
            // loops[0] throws.
            if (!checkForOuter)
            {
                // Holes keep their relative order, shifted down by one: loops 1..n become holes
                // 0..n-1.
                IList<int>[] innerLoops = new IList<int>[loops.Count - 1];
                for (int i = 1; i < loops.Count; i++)
                    innerLoops[i - 1] = loops[i];

                return Environment.MakeFace(pln, loops[0], innerLoops, vertexList);
            }

            IndexedPoint[] outerLoop;
            IndexedPoint[][] innerPointLoops;
            // When checking for the outer loop, the vertex indices travel with the projected
            // points, so triangles can refer back to the original vertex list.
            ProjectLoopsAndSplitOuter(pln, loops, vertexList, out outerLoop, out innerPointLoops);

            Point2D[] vertices;
            IndexTriangle[] triangles;
            UtilityEx.TriangulateLoops(outerLoop, innerPointLoops, false, out vertices, out triangles);
            
            return triangles;
        }

        /// <summary>
        /// Projects every loop into the XY frame of the given plane and splits off the outer loop
        /// as the one chosen by Utility.GetOuterIndex. All remaining loops become inner loops.
        /// </summary>
        static void ProjectLoopsAndSplitOuter(Plane pln, IList<IList<int>> loops, IList<Point3D> vertexList, out IndexedPoint[] outerLoop, out IndexedPoint[][] innerLoops)
        {
            Plane XYplane = Plane.XY;
            Transformation t = new Transformation();
            t.Rotation(pln.Origin, pln.AxisX, pln.AxisY, pln.AxisZ, XYplane.Origin, XYplane.AxisX, XYplane.AxisY, XYplane.AxisZ);

            IndexedPoint[][] outerPts = new IndexedPoint[loops.Count][];

            for (int i = 0; i < loops.Count; i++)
            {
                outerPts[i] = new IndexedPoint[loops[i].Count];

                for (int j = 0; j < loops[i].Count; j++)
                {
                    var tmp = t * vertexList[loops[i][j]];
                    // Each point keeps its original vertex index alongside its projected
                    // coordinates.
                    outerPts[i][j] = new IndexedPoint(loops[i][j], tmp); // 2D translated points
                }
            }

            int outerIndex = Utility.GetOuterIndex(outerPts);
            outerLoop = outerPts[outerIndex];

            // With a single loop there are no holes and innerLoops stays null.
            innerLoops = null;

            if (outerPts.Length > 1)
            {
                innerLoops = new IndexedPoint[outerPts.Length - 1][];
                int cnt = 0;
                // Copies every loop except the outer one, keeping their original order; cnt ends
                // equal to loops.Count - 1.
                for (int i = 0; i < outerPts.Length; i++)
                {
                    if (i != outerIndex)
                    {
                        innerLoops[cnt++] = outerPts[i];
                    }
                }
            }
        }

        /// <summary>
        /// Sorts vectors in a counterclockwise order, unpredictable with spirals.
        /// </summary>
        /// <param name="curveList">List containing the vectors.</param>
        /// <param name="startIndex">Index from which to start.</param>
        /// <returns>Vectors in a counterclockwise order.</returns>
        static ICurve[] ChainCurvesIntoLoop(IList<ICurve> curveList, int startIndex)
        {
            // getting characteristic size
            Point3D bbMin = Point3D.MaxValue;
            // The running bounding box starts inverted (min at MaxValue, max at MinValue), so the
            // first point sets both bounds.
            Point3D bbMax = Point3D.MinValue;

            // Each curve is cast to Entity here, so every item in the list must be an Entity or
            // the cast throws.
            foreach (Entity item in curveList)
            {
                foreach (Point3D box in item.EstimateBoundingBox(null,null))
                {
                    if (box.X < bbMin.X) bbMin.X = box.X;
                    if (box.X > bbMax.X) bbMax.X = box.X;
                    if (box.Y < bbMin.Y) bbMin.Y = box.Y;
                    if (box.Y > bbMax.Y) bbMax.Y = box.Y;
                    if (box.Z < bbMin.Z) bbMin.Z = box.Z;
                    if (box.Z > bbMax.Z) bbMax.Z = box.Z;
                }
            }

            Size3D bbSize = new Size3D(bbMin, bbMax);
            // The diagonal gives a size reference, so the endpoint match tolerance scales with the
            // model. For a 100 x 100 x 0 loop the diagonal is about 141.4, and endpoints closer
            // than about 0.14 are treated as joined. If all points coincide the diagonal is zero
            // and the ratio becomes NaN or infinity, so no match is found.
            double diag = (bbSize).Diagonal;
            // end getting characteristic size

            List<ICurve> loopVectors = new List<ICurve>();
            LinkedList<ICurve> remaining = new LinkedList<ICurve>();
            
            // Add all lines to list
            for (int i = 0; i < curveList.Count; i++)
            {
                // The start curve is left out of the pool because it is already the first element
                // of the chain.
                if (i != startIndex)
                    remaining.AddLast(curveList[i]);
            }

            ICurve current;
            // A null start entry is rejected before any chaining. Null entries found later in the
            // pool are rejected when the cursor reaches them.
            if (curveList[startIndex] == null)
                throw new ArgumentException("Unable to find start vector", "curveList");
            else
                current = curveList[startIndex];

            // Chaining continues from the end of the start curve, so the start curve's own
            // direction sets the loop direction.
            Point3D searchPoint = current.EndPoint;
            loopVectors.Add(current);
            LinkedListNode<ICurve> cursor = remaining.First;

            // Search next lines until we return to the start
            int count = 0;
            while (cursor != null)
            {
                current = cursor.Value;
                if (current == null)
                    throw new ArgumentException("Unable to find start vector", "curveList");

                Point3D startPoint = current.StartPoint;
                Point3D endPoint = current.EndPoint;

                // The gap is measured relative to the model diagonal, so the 0.001 threshold means
                // one thousandth of the overall size, not an absolute distance.
                if (Point3D.Distance(startPoint, searchPoint) / diag < 0.001)
                {
                    searchPoint = endPoint;

                    // Add current
                    loopVectors.Add(current);
                    // The next node is taken before removal, because the removed node can no
                    // longer be used to walk the list. CircularNext wraps from the last node to
                    // the first.
                    LinkedListNode<ICurve> prev = Utility.CircularNext(cursor);
                    remaining.Remove(cursor);
                    cursor = prev;
                    // Resets the miss counter after every successful match, so the search gets a
                    // full new pass over the remaining curves.
                    count = 0;
                }
                else if (Point3D.Distance(endPoint, searchPoint) / diag < 0.001)
                {
                    searchPoint = startPoint;
                    // A curve joined by its end point is reversed in place, so the caller's curve
                    // object is changed, and the chain keeps running head to tail.
                    current.Reverse();
                    // Add current
                    loopVectors.Add(current);
                    LinkedListNode<ICurve> prev = Utility.CircularNext(cursor);
                    remaining.Remove(cursor);
                    cursor = prev;
                    count = 0;
                }
                else
                    cursor = Utility.CircularNext(cursor);

                // The loop stops when the pool is empty, or when more consecutive misses than
                // remaining curves have occurred (a full pass with no match). Unmatched curves are
                // then left out of the returned chain.
                if (cursor == null || count > remaining.Count || remaining.Count == 0)
                    break;

                count++;
            }

            return loopVectors.ToArray();
        }

        /// <summary>
        /// Discretizes a curve/line up to a desired chordal error.
        /// </summary>
        /// <param name="chordalError">Desired chordal error.</param>
        /// <param name="e">Curve to discretize.</param>
        /// <returns>Point of the discretized curve/line.</returns>
        static Point3D[] GetCurveVertices(double chordalError, ICurve e)
        {
            // Only Entity-derived curves can be discretized here; any other ICurve makes this cast
            // throw.
            Entity ent = (Entity)e;
            ent.Regen(chordalError); // only compute needed line segments to have a max chordal error inferior to the desired one.
            Point3D[] points = new Point3D[ent.regenPoints.Length];
            Array.Copy(ent.regenPoints, points, ent.regenPoints.Length);
            // The last point is dropped, so adjacent curves do not repeat their shared end point.
            // A curve that regenerates to a single point contributes nothing.
            Array.Resize(ref points, points.Length - 1);
            return points;
        }

        /// <summary>
        /// Discretizes a curve/line up to a desired length.
        /// </summary>
        /// <param name="chordLength">Desired length.</param>
        /// <param name="e">Curve to discretize.</param>
        /// <returns>Point of the discretized curve/line.</returns>
        static Point3D[] GetCurvePointsByLength(double chordLength, ICurve e)
        {
            Point3D[] points = null;

            // The types are compared exactly, so subclasses of Line, Circle or Arc are rejected
            // with the exception below.
            if (e.GetType() == typeof(Line))
            {
                points = ((Line)e).GetPointsByLength(chordLength);
            }
            else if (e.GetType() == typeof(Circle))
            {
                points = ((Circle)e).GetPointsByLength(chordLength);
            }
            else if (e.GetType() == typeof(Arc))
            {
                points = ((Arc)e).GetPointsByLength(chordLength);
            }
            else
                throw new EyeshotException("Entity types allowed Line, Circle and Arc.");

            // As with chordal discretization, the last point is dropped so chained curves do not
            // duplicate their shared joint.
            Array.Resize(ref points, points.Length - 1);
            return points;
        }

        /// <summary>
        /// Occurs when the SetView is called.
        /// </summary>
        [Category("Environment"), Description("Occurs when the SetView is called.")]
        public event ViewChangedEventHandler ViewChanged
        {
            add { viewChangedHandler += value; }
            remove { viewChangedHandler -= value; }
        }

        internal void RaiseViewChanged(Viewport vp, viewType vw)
        {
            // The handler is read from the field twice, so a handler removed between the check and
            // the call is still a risk.
            if (this.viewChangedHandler != null)
            {
                var e = new Environment.ViewChangedEventArgs(vw);
                this.viewChangedHandler(vp, e);
            }
        }

        /// <summary>
        /// Event raised by some operations to let the control know about a change in the entity selection.
        /// </summary>
        [Category("Environment"), Description("Occurs when entity selection has changed.")]
        public event SelectionChangedEventHandler SelectionChanged
        {
            add { selectionChangedHandler += value; }
            remove { selectionChangedHandler -= value; }
        }

        /// <summary>
        /// Zooms in or out the whole scene so that its extents fit the active viewport.
        /// </summary>
        public virtual void ZoomFit()
        {
            ZoomFit(ZoomSettingsInternal.FitMargin);
        }

        /// <summary>
        /// Zooms in or out the whole scene so that its extents fit the active viewport.
        /// </summary>
        /// <param name="margin">Pixels of viewport width to reserve as a margin (pixels from border).</param>
        public virtual void ZoomFit(int margin)
        {
            // The whole scene is wrapped in an open block reference, so one entity represents
            // everything. Leaves-only fitting is off here, unlike the entity-list overload.
            FitViewToEntities(new List<Entity>(new Entity[] { CreateOpenBlockReference() }), false, margin, AnimateCamera, false);
        }

        /// <summary>
        /// Zooms in or out the whole scene or only selected entities leaves so that extents fit the active viewport.
        /// </summary>
        /// <param name="selectedOnly">If true, considers only the selected leaves entities instead of the entire scene.</param>
        public virtual void ZoomFit(bool selectedOnly)
        {
            ZoomFit(selectedOnly, ZoomSettingsInternal.FitMargin);
        }

        /// <summary>
        /// Zooms in or out the whole scene or only selected entities so that extents fit the active viewport.
        /// </summary>
        /// <param name="selectedOnly">If true, considers only the selected leaves entities instead of the entire scene.</param>
        /// <param name="margin">Pixels of viewport width to reserve as a margin (pixels from border).</param>
        public virtual void ZoomFit(bool selectedOnly, int margin)
        {
            FitViewToEntities(new List<Entity>(new Entity[] { CreateOpenBlockReference() }), selectedOnly, margin, AnimateCamera, false);
        }

        /// <summary>
        /// Zooms in or out the whole scene or only selected entities so that a list of entities extents fit the active viewport.
        /// </summary>
        /// <param name="entList">Entities to fit within list.</param>
        /// <param name="selectedOnly">Fit to the selected entities only instead of whole scene if true.</param>
        public virtual void ZoomFit(IList<Entity> entList, bool selectedOnly)
        {
            ZoomFit(entList, selectedOnly, ZoomSettingsInternal.FitMargin);
        }

        /// <summary>
        /// Zooms in or out the whole scene or only selected entities so that a list of entities extents fit the active viewport.
        /// </summary>
        /// <param name="entList">Entities to fit within list.</param>
        /// <param name="selectedOnly">Fit to the selected entities only instead of whole scene if true.</param>
        /// <param name="margin">Pixels of viewport width to reserve as a margin (pixels from border).</param>
        public virtual void ZoomFit(IList<Entity> entList, bool selectedOnly, int margin)
        {
            // Only this overload fits leaf entities (last argument true). The scene-wide overloads
            // pass false.
            FitViewToEntities(entList, selectedOnly, margin, AnimateCamera, true);
        }

        void FitViewToEntities(IList<Entity> entities, bool selectedOnly, int margin, bool animate, bool useLeavesOnly) 
        {
            GetActiveViewport().ZoomFit(this, entities, selectedOnly, ZoomSettingsInternal.FitLabels, ZoomSettingsInternal.PerspectiveFitMode, false, useLeavesOnly, margin, animate, true, false);
        }

		/// <summary>
        /// Zooms in or out the whole scene or only selected leaves entities so that extents fit the active viewport.
        /// </summary>
        public virtual void ZoomFitSelectedLeaves()
        {
            ZoomFitSelectedLeaves(ZoomSettingsInternal.FitMargin);
        }

        /// <summary>
        /// Zooms in or out the whole scene or only selected leaves entities so that extents fit the active viewport.
        /// </summary>
        /// <param name="margin">Pixels of viewport width to reserve as a margin (pixels from border).</param>
        public virtual void ZoomFitSelectedLeaves(int margin)
        {
            ZoomFitSelectedLeaves(margin, ZoomSettingsInternal.PerspectiveFitMode);
        }

        /// <summary>
        /// Zooms in or out the whole scene or only selected entities or leaves so that extents fit the active viewport.
        /// </summary>
        /// <param name="margin">Pixels of viewport width to reserve as a margin (pixels from border).</param>
        /// <param name="perspectiveFitMode">Fitting algorithm to be adopted zooming the perspective camera.</param>
        public virtual void ZoomFitSelectedLeaves(int margin, Camera.perspectiveFitType perspectiveFitMode)
        {
            GetActiveViewport().ZoomFitSelectedLeaves(margin, perspectiveFitMode);
        }

        /// <summary>
        /// Zooms in or out on selected items so that selected items extents fit the active viewport. Also works for a sub-items selection (i.e. a single Face or Polyline, in case of a <see cref="devDept.Eyeshot.Entities.Brep"/> or <see cref="devDept.Eyeshot.Entities.Region"/>).
        /// </summary>
        public virtual void ZoomFit(IList<SelectedItem> items)
        {
            ZoomFit(items, ZoomSettingsInternal.FitMargin);
        }
        
        /// <summary>
        /// Zooms in or out on selected items so that selected items extents fit the active viewport. Also works for a sub-items selection (i.e. a single Face or Polyline, in case of a <see cref="devDept.Eyeshot.Entities.Brep"/> or <see cref="devDept.Eyeshot.Entities.Region"/>).
        /// </summary>
        /// <param name="margin">Pixels of viewport width to reserve as a margin (pixels from border).</param>
        public virtual void ZoomFit(IList<SelectedItem> items, int margin)
        {
            GetActiveViewport().ZoomFit(items, margin);
        }

        /// <summary>
        /// Zooms in or out on selected items so that selected items extents fit the active viewport. Also works for a sub-items selection (i.e. a single Face or Polyline, in case of a <see cref="devDept.Eyeshot.Entities.Brep"/> or <see cref="devDept.Eyeshot.Entities.Region"/>).
        /// </summary>
        /// <param name="margin">Pixels of viewport width to reserve as a margin (pixels from border).</param>
        /// <param name="perspectiveFitMode">Fitting algorithm to be adopted zooming the perspective camera.</param>
        public virtual void ZoomFit(IList<SelectedItem> items, int margin, Camera.perspectiveFitType perspectiveFitMode)
        {
            GetActiveViewport().ZoomFit(items, margin, perspectiveFitMode);
        }

        /// <summary>
        /// Zooms in or out on an area delimited by two points defined within the client area, by mouse events.
        /// </summary>
        /// <param name="p1">Screen coordinates of first corner of the area to zoom in.</param>
        /// <param name="p2">Screen coordinates of second corner of the area to zoom in.</param>
        public virtual void ZoomWindow(System.Drawing.Point p1, System.Drawing.Point p2)
        {
            GetActiveViewport().ZoomWindow(this, p1, p2, AnimateCamera);
        }

        internal bool IsRefreshPending() { return isViewChanging; }

        internal void SetRefreshPending(bool value) { isViewChanging = value; }

        /// <summary>
        /// The refresh-pending state is stored in isViewChanging, so these helpers and any code
        /// reading that field share one flag.
        /// </summary>
        bool HasNoRefreshPending() { return !IsRefreshPending(); }

        internal void RequestRefresh() { SetRefreshPending(true); }

        /// <summary>
        /// Changes the orientation and the type of the camera.
        /// </summary>
        /// <param name="view">Desired viewType (isometric, top, front, left, perspective, user).</param>
        public void SetView(viewType view)
        {
            CheckViewports();
            GetActiveViewport().SetView(view);
        }

        /// <summary>
        /// Changes the orientation and the type of the camera.
        /// </summary>
        /// <param name="view">Desired <see cref="viewType"/>.</param>
        /// <param name="fit">If true, fits the scene.</param>
        /// <param name="animate">If true, the transition between views is animated.</param>
        public void SetView(viewType view, bool fit, bool animate)
        {
            SetView(view, fit, animate, ZoomSettingsInternal.FitMargin);
        }


        /// <summary>
        /// Changes the orientation and the type of the camera.
        /// </summary>
        /// <param name="view">Desired <see cref="viewType"/> identifying an orientation and a camera type.</param>
        /// <param name="fit">If true, fits the scene.</param>
        /// <param name="animate">If true, the transition between views is animated.</param>
        /// <param name="margin">Margin to use for <see cref="ZoomFit(int)"/> and <see cref="ZoomFitSelectedLeaves(int, Camera.perspectiveFitType)"/> operations.</param>
        /// <param name="selectedOnly">Fit to the selected entities only instead of whole scene if true.</param>
        public void SetView(viewType view, bool fit, bool animate, int margin, bool selectedOnly = false)
        {
            CheckViewports();
            GetActiveViewport().SetView(view, fit, animate, margin, selectedOnly, 0);
        }

        /// <summary>
        /// Changes the orientation, target and position of the camera.
        /// </summary>
        /// <param name="rotation"><see cref="Quaternion"/> representing the orientation.</param>
        /// <param name="target"><see cref="devDept.Geometry.Point3D"/> representing the target position.</param>
        /// <param name="distance">Distance of camera from target.</param>
        /// <param name="zoomFactor">Zoom factor; applies only to parallel projection.</param>
        public void SetView(Quaternion rotation, Point3D target, double distance, double zoomFactor)
        {
            CheckViewports();
            GetActiveViewport().SetView(rotation, target, distance, zoomFactor, AnimateCamera);
        }

        /// <summary>
        /// Changes the orientation, target and position of the camera.
        /// </summary>
        /// <param name="rotation"><see cref="Quaternion"/> representing the orientation.</param>
        /// <param name="target"><see cref="devDept.Geometry.Point3D"/> representing the target position.</param>
        /// <param name="distance">Distance of camera from target.</param>
        /// <param name="zoomFactor">Zoom factor; applies only to parallel projection.</param>
        /// <param name="animate">If true, the transition between views is animated.</param>
        public void SetView(Quaternion rotation, Point3D target, double distance, double zoomFactor, bool animate)
        {
            CheckViewports();
            GetActiveViewport().SetView(rotation, target, distance, zoomFactor, animate);
        }

        /// <summary>
        /// Saves the current camera view in a cache of seen views so that these can be restored any time.
        /// </summary>
        /// <seealso cref="NextView"/>
        /// <seealso cref="PreviousView"/>
        public void SaveView()
        {
            CheckViewports();
            GetActiveViewport().SavedViews.Save();
        }

        /// <summary>
        /// Sets the previously saved camera.
        /// </summary>
        /// <seealso cref="SaveView"/>
        /// <seealso cref="NextView"/>
        public void PreviousView()
        {
            CheckViewports();
            GetActiveViewport().SavedViews.Previous();
        }

        /// <summary>
        /// Sets the next saved camera.
        /// </summary>
        /// <seealso cref="SaveView"/>
        /// <seealso cref="PreviousView"/>
        public void NextView()
        {
            CheckViewports();
            GetActiveViewport().SavedViews.Next();
        }

        /// <summary>
        /// If true, animates the camera in the commands that change its position or orientation.
        /// </summary>
        [Category("Environment"), Description("If true, animates the camera in the commands that change its position or orientation.")]
        public bool AnimateCamera { get { return isInitialViewSet; } set { isInitialViewSet = value; } }

        bool ShouldAnimateCamera() { return AnimateCamera; }

        void DisableCameraAnimation() { AnimateCamera = false; }

        /// <summary>
        /// Gets or sets the duration of the camera animation.
        /// </summary>
        [Category("Environment"), Description("Gets or sets the duration of the camera animation.")]
        public int AnimateCameraDuration { get { return renderPassCount; } set { renderPassCount = value; } }

        /// <summary>
        /// 300 is the value treated as default: a duration reads as custom only when it differs
        /// from it, and ResetCameraDuration restores it.
        /// </summary>
        bool IsCameraDurationCustom() { return AnimateCameraDuration != 300; }

        void ResetCameraDuration() { AnimateCameraDuration = 300; }

        /// <summary>
        /// Occurs when double clicking the control.
        /// </summary>
        /// <param name="e">EventArgs.</param>
        protected override void OnDoubleClick(EventArgs e)
        {
            // Passing an empty rectangle is meant to release any cursor confinement set during a
            // drag before double-click handling.
            ClipCursor(Rectangle.Empty);

            if (overlayRenderer != null && overlayRenderer.IsInitialized())
            {
                // The cast assumes the framework delivers MouseEventArgs for double clicks. A
                // plain EventArgs would make it throw.
                RaiseMultiTouchDoubleClick((System.Windows.Forms.MouseEventArgs)e);
            }

            base.OnDoubleClick(e);
        }

        internal void InvokeMouseHandler(System.Windows.Forms.MouseEventArgs e)
        {
            if (overlayRenderer != null && overlayRenderer.IsInitialized() && this.mouseUpHandler != null)
            {
                mouseUpHandler(this, e);
            }
        }

        internal bool IsMultipleSelectionActive()
        {
            // Ctrl held down acts like MultipleSelection: the new selection toggles into the
            // existing one instead of replacing it.
            return MultipleSelection || (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == System.Windows.Input.ModifierKeys.Control;
        }


        void ProcessSelectionClick(System.Windows.Forms.MouseButtons button)
        {
            ProcessSelectionByPick(button, Rectangle.Empty);
        }

        internal void ProcessSelectionByPick(System.Windows.Forms.MouseButtons button, Rectangle entitySelectionBox)
        {
            if (button == System.Windows.Forms.MouseButtons.Left || button == System.Windows.Forms.MouseButtons.Right)
            {
                if (IsSelectByPickAction())
                {
                    bool invert = IsMultipleSelectionActive();
                    SelectionChangedEventArgs e = new SelectionChangedEventArgs(this);

                    // The previous selection is cleared and recorded before the pick, so the event
                    // reports both what was removed and what was added. In invert mode nothing is
                    // cleared.
                    CollectRemovedItems(invert, GetActiveViewport(), e);

                    // Label picking runs even on an empty scene, because labels can be selected
                    // without entities.
                    if (Entities.Count > 0 || (currentAction == actionType.SelectVisibleByPickLabel /* no entities, but can have internal parts only */))
                    {
                        Point startPoint;
                        Point endPoint;
                        Size selSize;
                        GetSelectionRectangle(out startPoint, out endPoint, out selSize);
                        if (currentAction == actionType.SelectByPick || currentAction == actionType.SelectVisibleByPickLabel || currentAction == actionType.SelectVisibleByPick || currentAction == actionType.SelectVisibleByPickDynamic)
                        {
                            // Single-pick actions ignore the dragged rectangle and use a square of
                            // PickBoxSize pixels around the press point.
                            selSize.Width = PickBoxSize;
                            selSize.Height = PickBoxSize;
                        }
                        switch (currentAction)
                        {
                            case actionType.SelectByPick:
                                {
                                    // A caller-supplied box takes priority; the mouse-derived one
                                    // is built only when the box is empty.
                                    if (entitySelectionBox.IsEmpty)
                                    {
                                        entitySelectionBox = ToScreenRectangle(GetActiveViewport(), startPoint, selSize, true);
                                    }

                                    if (currentAction == actionType.SelectByPick)
                                    {
                                        ProcessSelection(entitySelectionBox, true, invert, e, true);
                                        RaiseSelectionChanged(e);
                                    }
                                    break;
                                }
                            case actionType.SelectVisibleByPick:
                            case actionType.SelectVisibleByPickDynamic:
                                {
                                    if (entitySelectionBox.IsEmpty)
                                    {
                                        entitySelectionBox = ToScreenRectangle(GetActiveViewport(), startPoint, selSize, true);
                                    }

                                    if (currentAction == actionType.SelectVisibleByPick || currentAction == actionType.SelectVisibleByPickDynamic)
                                    {
                                        ProcessSelectionVisibleOnly(entitySelectionBox, true, invert, e, true, false);
                                        RaiseSelectionChanged(e);
                                    }
                                }
                                break;
                            case actionType.SelectVisibleByPickLabel:
                                {
                                    if (entitySelectionBox.IsEmpty)
                                    {
                                        entitySelectionBox = ToScreenRectangle(GetActiveViewport(), startPoint, selSize, true);
                                    }

                                    // Label picks report their change through the viewport's label
                                    // event, not through SelectionChanged.
                                    ProcessSelectionVisibleOnlyLabels(entitySelectionBox, true, invert, e, true);
                                    GetActiveViewport().FireLabelSelectionChanged(e);
                                }
                                break;
                        }
                    }

                    // Repaints even when nothing was selectable, so cleared highlights disappear.
                    Invalidate();
                }
            }
        }

        void CollectRemovedItems(bool invert, Viewport vp, SelectionChangedEventArgs e, bool includingVectorViews = false)
        {
            List<SelectedItem> removedItems = new List<SelectedItem>();

            selectionStatusType selStatus = SelectionInfo.GetSelectionStatus(includingVectorViews);

            if (!invert)
            {
                // In label mode only labels are deselected; entity selection is left untouched.
                if (ActionMode == actionType.SelectVisibleByPickLabel)
                {
                    foreach (Label label in vp.Labels)
                    {
                        if (label.CurrentSelectionState.selectionInfo.IsFlagSet(selStatus))
                        {
                            // track removed items only if changed
                            removedItems.Add(new SelectedItem((ISelectableItem)label));
                        }

                        label.Selected = false;
                    }
                }
                else
                {
                    // Holds, per block name, the index where collection should start in that
                    // block. It is filled from vector views seen while walking the root level.
                    Dictionary<string /* blockName */, int /* startIndex */> startIndexCollection = new Dictionary<string /* blockName */, int /* startIndex */>();

                    foreach (Block block in Blocks)
                    {
                        int startIndex;
                        // Blocks with no recorded start are scanned from their first entity.
                        if (!startIndexCollection.TryGetValue(block.Name, out startIndex))
                        {
                            startIndex = 0;
                        }

                        CollectBlockSelection(block.Entities, selStatus, removedItems, startIndexCollection, startIndex);
                    }
                }
            }

            e.RemovedItems = removedItems;
        }

        void CollectBlockSelection(IList<devDept.Eyeshot.Entities.Entity> blockEntities, selectionStatusType includeVectorViews, List<SelectedItem> removedItems, Dictionary<string /* blockName */, int /* startIndex */> startIndexCollection, int startIndex)
        {
            for (int i = startIndex; i < blockEntities.Count; i++)
            {
                Entity entity = blockEntities[i];

                // Vector view start indices are recorded only when the root level is open and no
                // block reference is being edited.
                if (IsOpenRootLevel && CurrentBlockReference == null)
                {
                    VectorView vv = entity as VectorView;

                    // Only the first vector view per block name sets its start index; later ones
                    // with the same name are ignored.
                    if (vv != null && !startIndexCollection.ContainsKey(vv.BlockName))
                    {
                        startIndexCollection.Add(vv.BlockName, vv.hdlCount);
                    }
                }

                if (entity.GetSelectionInfoItem().selectionInfo.IsFlagSet(includeVectorViews))
                {
                    removedItems.Add(new SelectedItem((ISelectableItem)entity));
                }

                CollectSelectedItems(includeVectorViews, entity, entity.GetSelectionInfoItems(), removedItems);

                if (entity is Mesh)
                {
                    CollectSubItemSelection(includeVectorViews, entity, ((Mesh)entity).GetSelectionSubItems(), removedItems);
                }

                // Per-instance selection records are dropped only when no instance is still
                // selected, so records still in use survive.
                if (!((ISelectableItem)entity).IsAnyInstanceSelected())
                {
                    entity.GetSelectionInfoItems().Clear();
                }

                // The entity's own flag is cleared last, after its sub-items and instances have
                // been recorded as removed.
                entity.GetSelectionInfoItem().selectionInfo.UnsetFlag(includeVectorViews);
            }
        }

        static void CollectSelectedItems(selectionStatusType includeVectorViews, Entity entity, List<SelectionInfoItem> infoList, List<SelectedItem> removedItems)
        {
            for (int j = 0; j < infoList.Count; j++)
            {
                if (infoList[j].selectionInfo.IsFlagSet(includeVectorViews))
                {
                    removedItems.Add(new SelectedItem(infoList[j].Parents, (ISelectableItem)entity));
                    // Each instance flag is cleared as soon as it is recorded, so a repeated
                    // collection does not report it twice.
                    infoList[j].selectionInfo.UnsetFlag(includeVectorViews);
                }
            }
        }

        static void CollectSubItemSelection(selectionStatusType includeVectorViews, Entity entity, List<SelectionInfoSubItems> subinfoList, List<SelectedItem> removedItems)
        {
            for (int i = 0; i < subinfoList.Count; i++)
            {
                SelectionInfo[] subinfo = subinfoList[i].SubItems;

                if (subinfo != null)
                {
                    for (int j = 0; j < subinfo.Length; j++)
                    {
                        // One removed item is added for every flagged sub-item, so a mesh with
                        // several selected faces under the same parents appears several times.
                        // Sub-item flags are not cleared here.
                        if (subinfo[j].IsFlagSet(includeVectorViews))
                        {
                            removedItems.Add(new SelectedItem(subinfoList[i].Parents, (ISelectableItem)entity));
                        }
                    }
                }
            }
        }

        static void CollectSubItemSelection(selectionStatusType includeVectorViews, Entity entity, List<SelectionInfoSubItemsArray> subinfoList, List<SelectedItem> removedItems)
        {
            for (int i = 0; i < subinfoList.Count; i++)
            {
                SelectionInfo[][] subinfoArr = subinfoList[i].GetSubItemFlags();

                for (int j = 0; j < subinfoArr.GetLength(0); j++)
                {
                    SelectionInfo[] subinfo = subinfoArr[j];

                    if (subinfo != null)
                    {
                        for (int k = 0; k < subinfo.Length; k++)
                        {
                            if (subinfo[k].IsFlagSet(includeVectorViews))
                            {
                                removedItems.Add(new SelectedItem(subinfoList[i].Parents, (ISelectableItem)entity));
                            }
                        }
                    }
                }
            }
        }

        void ProcessSelectionRelease(System.Windows.Forms.MouseEventArgs e)
        {
            Viewport vpActive = GetActiveViewport();

            if (e.Button == System.Windows.Forms.MouseButtons.Left && currentAction == actionType.ZoomWindow)
            {
                // Zoom-window runs only if the drag moved on both axes; a drag along one axis
                // would give a zero-area window.
                if (mouseDownPoint.X != lastMousePoint.X && mouseDownPoint.Y != lastMousePoint.Y)
                {
                    ZoomWindow(mouseDownPoint, lastMousePoint);
                    Invalidate();
                }
                isPickEnabled = false;
            }

            // && binds before ||, so a polygon action enters this block for any mouse button,
            // while a box action needs the left button.
            if (e.Button == System.Windows.Forms.MouseButtons.Left && this.IsSelectByBoxAction() || this.IsSelectByPolygonAction())
            {
                SelectionChangedEventArgs selChangedArgs = new SelectionChangedEventArgs(this);

                // Drags below the manipulator's minimum size do nothing, so a slightly moved click
                // does not clear the selection.
                if (!objectManipulator.IsTooSmallBox())
                {
                    bool invert = IsMultipleSelectionActive();

                    if (IsSelectByPolygonAction())
                    {
                        // The removed items are collected only once the polygon is complete, so a
                        // polygon still being drawn leaves the selection as it is.
                        if (SelectionProcessor.endPolygonSelection(e, this, vpActive))
                        {
                            CollectRemovedItems(invert, vpActive, selChangedArgs);

                            switch (currentAction)
                            {
                                case actionType.SelectByPolygon:
                                    ProcessSelectionByPolygon(SelectionProcessor.entitySelectionPolygon, invert, selChangedArgs);
                                    RaiseSelectionChanged(selChangedArgs);
                                    break;
                                case actionType.SelectByPolygonEnclosed:
                                    ProcessSelectionByPolygonEnclosed(SelectionProcessor.entitySelectionPolygon, invert, selChangedArgs);
                                    RaiseSelectionChanged(selChangedArgs);
                                    break;
                                case actionType.SelectVisibleByPolygon:
                                    ProcessSelectionByPolygonVisibleOnly(SelectionProcessor.entitySelectionPolygon, invert, selChangedArgs);
                                    RaiseSelectionChanged(selChangedArgs);
                                    break;
                            }
                        }

                        // Picking stays enabled while more polygon points are expected.
                        if (!SelectionProcessor.continuePolygonSelection())
                        {
                            isPickEnabled = false;
                        }
                    }
                    else
                    {
                        CollectRemovedItems(invert, vpActive, selChangedArgs);

                        if (Entities.Count > 0)
                        {
                            Point startPoint;
                            Point endPoint;
                            Size selectionBoxSize;
                            GetSelectionRectangle(out startPoint, out endPoint, out selectionBoxSize);

                            Rectangle entitySelectionBox;

                            switch (currentAction)
                            {
                                case actionType.SelectVisibleByBox:
                                    entitySelectionBox = ToScreenRectangle(vpActive, startPoint, selectionBoxSize, false);
                                    if (e.Button == System.Windows.Forms.MouseButtons.Left)
                                    {
                                        ProcessSelectionVisibleOnly(entitySelectionBox, false, invert, selChangedArgs, true, false);
                                        RaiseSelectionChanged(selChangedArgs);
                                    }
                                    break;
                                case actionType.SelectByBox:
                                    entitySelectionBox = ToScreenRectangle(vpActive, startPoint, selectionBoxSize, false);
                                    // The repeated check on currentAction is redundant inside this
                                    // case; only the button test filters here.
                                    if (currentAction == actionType.SelectByBox && e.Button == System.Windows.Forms.MouseButtons.Left)
                                    {
                                        ProcessSelection(entitySelectionBox, false, invert, selChangedArgs, true);
                                        RaiseSelectionChanged(selChangedArgs);
                                    }
                                    break;
                                case actionType.SelectByBoxEnclosed:
                                    entitySelectionBox = ToScreenRectangle(vpActive, startPoint, selectionBoxSize, false);
                                    if (e.Button == System.Windows.Forms.MouseButtons.Left)
                                    {
                                        ProcessSelectionEnclosed(entitySelectionBox, false, invert, selChangedArgs);
                                        RaiseSelectionChanged(selChangedArgs);
                                    }
                                    break;
                            }
                        }

                        isPickEnabled = false;
                    }
                }
            }
        }

        void GetSelectionRectangle(out Point startPoint, out Point endPoint, out Size selSize)
        {
            startPoint = new Point(mouseDownPoint.X, mouseDownPoint.Y);
            endPoint = new Point(lastMousePoint.X, lastMousePoint.Y);

            // Corners are put in order so a drag in any direction gives a positive width and
            // height.
            OrderCorners(ref startPoint, ref endPoint);

            selSize = new Size(endPoint.X - startPoint.X, endPoint.Y - startPoint.Y);

            // Width and height are clamped to at least one pixel, so a click without movement
            // still gives a 1 x 1 rectangle.
            if (selSize.Width < 1) selSize.Width = 1;
            if (selSize.Height < 1) selSize.Height = 1;
        }

        /// <summary>
        /// Processes the selectio by a given polygon.
        /// </summary>
        /// <param name="selectionPolygon">List of ordered points identifying a polygon.</param>
        [Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
        protected virtual void ProcessSelectionByPolygon(List<Point2D> selectionPolygon, bool invert, out int[] added, List<int> removed)
        {
            // The removed indices are converted to items up front, so the newer overload starts
            // with them as already removed.
            SelectionChangedEventArgs e = new SelectionChangedEventArgs((SelectedItem[])null, SelectedItem.CreateSelectedItems(removed, GetActiveEntities()).ToArray(), this);

            ProcessSelectionByPolygon(selectionPolygon, invert, e);

            // The event results are mapped back to indices to keep the old out and list signature
            // working.
            ConvertEventArgsToIndices(e, out added, removed);
        }
    }
}
