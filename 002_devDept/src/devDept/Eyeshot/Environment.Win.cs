using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using devDept.Eyeshot.Translators;
using System.Xml.Linq;
using System.Xml.Serialization;
using devDept.Eyeshot.Control.Labels;
using Rectangle = System.Drawing.Rectangle;
using devDept.Graphics;
using System.Globalization;
using widthMethodType = devDept.Eyeshot.Control.Labels.Label.widthMethodType;
using System.Net;
using devDept.Eyeshot.Entities;
using devDept.Serialization;
using System.Runtime.Remoting.Messaging;
using devDept.Geometry;
using Point = System.Drawing.Point;

namespace devDept.Eyeshot
{
    public abstract partial class Environment
    {
        void DrawPrintPage(object sender, PrintPageEventArgs e)
        {
            // The bounds come from the print controller's preview flag, while the branch below
            // tests IsPrintPreview.
            Rectangle ret = GetPrintBounds(e, PrintDocument.PrintController.IsPreview);
            // DefaultPageSettings.PrintableArea has as origin the top-left of the paper and not the HardMargin
            var pgArea = PrintDocument.DefaultPageSettings.PrintableArea;
            RectangleF area;
            // MarginBounds serves only as a validity check when the printable area is empty. With
            // neither one usable, the page cannot be laid out and printing throws.
            if (pgArea.Width > 0 && pgArea.Height > 0)
            {
                if (IsPrintPreview)
                {
                    RectangleF tmpArea = PrintDocument.DefaultPageSettings.PrintableArea;
                    // In preview the printable area is used directly, with width and height
                    // swapped on a landscape page so that it matches the rotated sheet.
                    area = PrintDocument.DefaultPageSettings.Landscape ? new RectangleF(tmpArea.X, tmpArea.Y, tmpArea.Height, tmpArea.Width) : tmpArea;
                }
                else
                {
                    area = ret;

                    if (RegionInfo.CurrentRegion.IsMetric)
                        AdjustMetricPrintRect(e, ref area);
                }
            }
            else if (e.MarginBounds.Width > 0 && e.MarginBounds.Height > 0)
            {
                area = ret;

                if (RegionInfo.CurrentRegion.IsMetric)
                    AdjustMetricPrintRect(e, ref area);
            }
            else
                throw new EyeshotException(Translation.TranslationString.PrintingProblem);

            HiddenLinesOnPaper.PrintRect = new RectangleF(area.Left, area.Top, area.Width, area.Height);

            // Setting circular LineCaps
            HiddenLinesOnPaper.HdlViewSettings.PenEdge.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, DashCap.Round);
            HiddenLinesOnPaper.HdlViewSettings.PenSilhouette.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, DashCap.Round);
            HiddenLinesOnPaper.HdlViewSettings.PenWire.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, DashCap.Round);
            HiddenLinesOnPaper.HdlViewSettings.PenHiddenEdge.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, DashCap.Round);
            HiddenLinesOnPaper.HdlViewSettings.PenHiddenSilhouette.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, DashCap.Round);
            HiddenLinesOnPaper.HdlViewSettings.PenHiddenWire.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, DashCap.Round);

            // Print must come after the line caps above, since it draws with those pens.
            HiddenLinesOnPaper.Print(e);
        }

        internal static void AdjustMetricPrintRect(PrintPageEventArgs e, ref RectangleF area)
        {
        }

        /// <summary>
        /// The area of the page the printer can print on, in hundredths of an inch, turned with
        /// the page when it is printed in landscape.
        /// </summary>
        internal sealed class PrintAreaHelper
        {
            internal PrintAreaHelper(PrintPageEventArgs e)
            {
                RectangleF area = e.PageSettings.PrintableArea;
                if (e.PageSettings.Landscape)
                    area = new RectangleF(area.Y, area.X, area.Height, area.Width);

                PrintableArea = Rectangle.Truncate(area);
            }

            internal Rectangle PrintableArea { get; }
        }

        /// <summary>
        /// Preview draws within the page margins, while real printing uses the printable area that
        /// PrintAreaHelper reports for the printer.
        /// </summary>
        internal static Rectangle GetPrintBounds(PrintPageEventArgs e, bool isPreview)
        {
            if (isPreview)
                return e.MarginBounds;

            PrintAreaHelper args = new PrintAreaHelper(e);
            return args.PrintableArea;
        }

        /// <summary>
        /// Copies the view to the Windows clipboard.
        /// </summary>
        /// <param name="bitmapSize">Size of the bitmap to copy to clipboard.</param>
        public void CopyToClipboardRaster(Size bitmapSize)
        {
            CopyToClipboardRaster(bitmapSize, true);
        }

        /// <summary>
        /// Copies the view to the Windows clipboard.
        /// </summary>
        /// <param name="bitmapSize">Size of the bitmap to copy to clipboard.</param>
        /// <param name="drawBackground">If true, the background is drawn in the generated bitmap.</param>
        /// <param name="hdwAcceleration">If true and OpenGL is supported, the control will benefit from OpenGL hardware acceleration.</param>
        public void CopyToClipboardRaster(Size bitmapSize, bool drawBackground, bool hdwAcceleration = true)
        {
            CopyToClipboardRaster(bitmapSize, 0, drawBackground, hdwAcceleration);
        }

        /// <summary>
        /// Copies the view to the Windows clipboard.
        /// </summary>
        /// <param name="bitmapSize">Size of the bitmap to copy to clipboard.</param>
        /// <param name="lineWeightFactor">Allows to manually adjust the line weight (actually it should be called line thickness). Useful to prevent high density images to be thin resulting in wrong representation. Set to 0 to disable manual adjustment and let the control compensate automatically.</param>
        /// <param name="drawBackground">If true, the background is drawn in the generated bitmap.</param>
        /// <param name="hdwAcceleration">If true and OpenGL is supported, the control will benefit from OpenGL hardware acceleration.</param>
        public void CopyToClipboardRaster(Size bitmapSize, double lineWeightFactor, bool drawBackground, bool hdwAcceleration = true)
        {
            Bitmap bitmap = RenderToBitmap(bitmapSize, lineWeightFactor, drawBackground, hdwAcceleration);
            // Clipboard.SetImage needs an STA thread. Dispose runs only after SetImage returns;
            // moving it earlier would hand a disposed bitmap to the clipboard.
            Clipboard.SetImage(bitmap);
            bitmap.Dispose();
        }

        /// <summary>
        /// Copies the view to the Windows clipboard.
        /// </summary>
        public void CopyToClipboardRaster()
        {
            // The literal 1 binds to the float overload, so this copies at draw scale 1 with
            // automatic line weight.
            CopyToClipboardRaster(1);
        }

        /// <summary>
        /// Copies the view to the Windows clipboard.
        /// </summary>
        /// <param name="drawScale">Drawscale multiplying factor.</param>
        public void CopyToClipboardRaster(float drawScale)
        {
            CopyToClipboardRaster(drawScale, 0);
        }

        /// <summary>
        /// Copies the view to the Windows clipboard.
        /// </summary>
        /// <param name="drawScale">Drawscale multiplying factor.</param>
        /// <param name="lineWeightFactor">Allows to manually adjust the line weight (actually it should be called line thickness). Useful to prevent high density images to be thin resulting in wrong representation. Set to 0 to disable manual adjustment and let the control compensate automatically.</param>
        public void CopyToClipboardRaster(float drawScale, double lineWeightFactor)
        {
            Viewport vp = GetActiveViewport();

            // This path always draws the background and asks for hardware acceleration.
            vp.CopyToClipboardRaster(drawScale, lineWeightFactor, true, true);
        }

        /// <summary>
        /// Copies the view to the Windows clipboard.
        /// </summary>
        /// <param name="fit">If true the model is set to fit the drawing surface.</param>
        public void CopyToClipboardVector(bool fit)
        {
            EnsureInitialized();

            // Pen used to draw edges with silhouettes

            Pen penEdge = new Pen(Color.Black, 3);
            Pen penSilhouette = new Pen(Color.Black, 1);
            Pen penWire = new Pen(Color.Black, 1);

            // Edges are three pixels wide and silhouettes and wires one, all in black.
            HiddenLinesViewSettings settings = new HiddenLinesViewSettings(GetActiveViewport(), this, SceneScale, fit, penEdge, penSilhouette, penWire, false);

            HiddenLinesViewOnClipboard hdvClip = new HiddenLinesViewOnClipboard(settings);

            StartWork(hdvClip);
        }

        /// <summary>
        /// Calculates polygon points of a loop made by curves.
        /// </summary>
        /// <param name="curveList">List of curves to build the loop. Don't worry about orientation or start points as this method takes care of this.</param>
        /// <param name="startIndex">Index of any item of curveList.</param>
        /// <param name="chordalError">Chordal error. Smaller values means more precision.</param>
        /// <param name="reverse">If true it reverses the orientation of the loop after it has been created.</param>
        [Obsolete("Use Mesh.CreatePlanar() method instead.")]
        public static Point3D[] MakeLoop(IList<ICurve> curveList, int startIndex, double chordalError, bool reverse)
        {
            return BuildLoopPoints(curveList, startIndex, chordalError, LoopOptions.LengthBased, reverse);
        }

        /// <summary>
        /// Each curve adds its regenerated points minus the last one, because the next curve in the
        /// chain starts there. The first point is then appended once to close the loop. Reversing
        /// happens after closing, so the first and last points still match.
        /// </summary>
        internal static Point3D[] BuildLoopPoints(IList<ICurve> curveList, int startIndex, double chordalError, LoopOptions type, bool reverse)
        {
            ICurve[] curveListOrdered;
            if (type == LoopOptions.LengthBased)
                curveListOrdered = Environment.ChainCurves(curveList, startIndex);
            else
                curveListOrdered = Environment.ChainCurves(curveList, startIndex);

            var points = new List<Point3D>();
            foreach (ICurve curve in curveListOrdered)
                points.AddRange(GetRegenPoints(chordalError, curve));

            // Adding last point as closing loop on itself
            points.Add(points[0]);

            if (reverse)
                points.Reverse();

            return points.ToArray();
        }

        /// <summary>
        /// Triangulates a face defined by a boundary, an optional set of inner boundaries and a vertexList.
        /// </summary>
        /// <param name="pln">Plane containing the face in local coordinates.</param>
        /// <param name="outerLoop">Ordered outer boundary.</param>
        /// <param name="innerLoops">Ordered inner boundaries or null.</param>
        /// <param name="vertexList">List of vertices.</param>
        /// <returns>Array of triangles as indices of the vertex list.</returns>
        [Obsolete("Use Mesh.CreatePlanar() method instead.")]
        public static IndexTriangle[] MakeFace(Plane pln, IList<int> outerLoop, IList<IList<int>> innerLoops, IList<Point3D> vertexList)
        {
            int j, k;

            // Define in same plane and axis system of pointFaceList points
            var lcs = Plane.XY;

            // Rotation from pln's frame onto XY, so that the loops can be triangulated in 2D.
            var T = new Transformation();
            T.Rotation(pln.Origin, pln.AxisX, pln.AxisY, pln.AxisZ, lcs.Origin, lcs.AxisX, lcs.AxisY, lcs.AxisZ);

            // Converts the outer loop vertexes in xy plane
            var outer = new Point2D[outerLoop.Count];
            for (j = 0; j < outerLoop.Count; ++j)
            {
                outer[j] = T * vertexList[outerLoop[j]];
            }

            // Converts the inner loops vertexes in xy plane
            IList<IList<Point2D>> inners = null;
            // A null innerLoops is passed on as null, which means a face with no holes.
            if (innerLoops != null)
            {
                inners = new List<IList<Point2D>>();
                for (j = 0; j < innerLoops.Count; ++j)
                {
                    inners.Add(new Point2D[innerLoops[j].Count]);
                    for (k = 0; k < innerLoops[j].Count; ++k)
                    {
                        inners[j][k] = T * vertexList[innerLoops[j][k]];
                    }
                }
            }

            // Tessellate the original planar face
            UtilityEx.Triangulate(outer, inners, true, out var tmpVertices, out var triangles);

            return triangles;
        }

        /// <summary>
        /// Triangulates a face defined by an array of boundaries and a vertexList.
        /// </summary>
        /// <param name="pln">Plane containing the face in local coordinates.</param>
        /// <param name="loops">Ordered boundaries.</param>
        /// <param name="vertexList">List of vertices.</param>
        /// <param name="checkForOuter">If true determines automatically, using a heuristic procedure, which of the given loops is the outer one.</param>
        /// <returns>Array of triangles as indices of the vertex list.</returns>
        [Obsolete("Use Mesh.CreatePlanar() method instead.")]
        public static IndexTriangle[] MakeFace(Plane pln, IList<IList<int>> loops, IList<Point3D> vertexList, bool checkForOuter)
        {
            // Without the check, loops[0] is taken as the outer loop and the rest as inner loops.
            // A single loop gives an empty inner array. An empty loops list asks for an array of
            // size -1, which throws OverflowException.
            if (!checkForOuter)
            {
                var inner = new IList<int>[loops.Count - 1];

                for (int i = 1; i < loops.Count; i++)
                    inner[i - 1] = loops[i];

                return MakeFace(pln, loops[0], inner, vertexList);
            }

            // Here FindOuterLoopIndex finds the outer loop. Each HiddenLineVertex keeps its vertexList
            // index beside its planar point.
            BuildLoopsInPlane(pln, loops, vertexList, out HiddenLineVertex[] g0, out HiddenLineVertex[][] iArr);

            UtilityEx.TriangulateLoops(g0, iArr, false, out Point2D[] verts, out IndexTriangle[] trs);

            return trs;
        }

        /// <summary>
        /// Rotates every loop from pln into the XY plane, then splits the outer loop from the rest.
        /// iArr stays null when there is only one loop, and the inner loops keep their original
        /// order.
        /// </summary>
        static void BuildLoopsInPlane(Plane pln, IList<IList<int>> loops, IList<Point3D> vertexList, out HiddenLineVertex[] g0, out HiddenLineVertex[][] iArr)
        {
            int j;

            var lcs = Plane.XY;

            var T = new Transformation();
            T.Rotation(pln.Origin, pln.AxisX, pln.AxisY, pln.AxisZ, lcs.Origin, lcs.AxisX, lcs.AxisY, lcs.AxisZ);

            var vertexLoops = new HiddenLineVertex[loops.Count][];
            // Converts the loops vertexes in xy plane
            for (int i = 0; i < loops.Count; i++)
            {
                vertexLoops[i] = new HiddenLineVertex[loops[i].Count];

                for (j = 0; j < loops[i].Count; ++j)
                    vertexLoops[i][j] = new HiddenLineVertex(loops[i][j], (Point2D)(T * vertexList[loops[i][j]]));
            }

            int i0 = FindOuterLoopIndex(vertexLoops);

            g0 = vertexLoops[i0];    //outer
            iArr = null;
            if (vertexLoops.Length > 1)
            {
                iArr = new HiddenLineVertex[vertexLoops.Length - 1][];
                int c = 0;
                for (int i = 0; i < vertexLoops.Length; i++)

                    if (i != i0) //inner
                        iArr[c++] = vertexLoops[i];
            }
        }

        /// <summary>
        /// A point of a loop rotated into the XY plane that keeps the index of its vertex in the vertex list.
        /// </summary>
        internal sealed class MeshVertex : Point2D
        {
            internal readonly int Index;

            internal MeshVertex(int index, Point2D point) : base(point.X, point.Y)
            {
                Index = index;
            }
        }

        /// <summary>
        /// Picks the loop whose interior holds the first vertex of every other loop. The candidate
        /// starts at 0. When a loop's first vertex falls outside it, the next index becomes the
        /// candidate and the scan restarts from loop 0. Returns -1 when no loop passes, and 0 for a
        /// single loop. Only one vertex per loop is tested, so a loop that crosses the candidate
        /// can still pass.
        /// </summary>
        static int FindOuterLoopIndex(IList<HiddenLineVertex[]> vertexLoops)
        {
            var iIA = 0;
            var iCnt = vertexLoops.Count;
            for (var i = 0; i < iCnt; i++)
            {
                if (i == iIA)
                    continue;

                var loop = vertexLoops[i];
                if (iIA < iCnt)
                {
                    if (!IsPointInsideLoop(loop[0], vertexLoops[iIA]))
                    {
                        iIA++;
                        // Set to -1 so that the loop increment brings the scan back to index 0 for
                        // the new candidate.
                        i = -1;
                    }
                }
            }
            if (iIA >= iCnt)
                return -1;
            return iIA;
        }

        /// <summary>
        /// Even-odd ray cast along +X: each edge whose y-span straddles the point and whose
        /// crossing lies to its right flips the parity. For the square (0,0),(2,0),(2,2),(0,2) and
        /// the point (1,1), only the edge at x=2 lies to the right, so cross is 1 and the point is
        /// inside. Points exactly on an edge may go either way.
        /// </summary>
        static bool IsPointInsideLoop(HiddenLineVertex pkt, HiddenLineVertex[] loop)
        {
            var pt = pkt.ToArray();

            var n = loop.Length;
            var cross = 0;
            int j = n - 1;
            for (int i = 0; i < n; i++)
            {
                var pi = loop[i].ToArray();
                var pj = loop[j].ToArray();

                // The half-open test includes the lower end and excludes the upper one. A ray
                // through a shared vertex is therefore counted once, and horizontal edges never
                // pass, which keeps the divisor below nonzero.
                if ((pi[1] <= pt[1] && pt[1] < pj[1]) ||
                    (pj[1] <= pt[1] && pt[1] < pi[1]))
                {
                    if (pt[0] < (pj[0] - pi[0]) * (pt[1] - pi[1]) / (pj[1] - pi[1]) + pi[0])
                        cross++;
                }

                j = i;
            }
            return (cross & 1) == 1;
        }

        /// <summary>
        /// Orders the curves into a chain that starts from curveList[startIndex], whose orientation
        /// is kept. Curves that never connect are left out of the result. Every item must be an
        /// Entity, or the cast throws.
        /// </summary>
        static ICurve[] ChainCurves(IList<ICurve> curveList, int startIndex)
        {
            // Getting bbox size

            var bBox = new Point3D[] { Point3D.MaxValue, Point3D.MinValue };
            foreach (var iCrv in curveList)
            {
                var entity = (Entity)iCrv;
                foreach (var p in entity.EstimateBoundingBox(null, null))
                {
                    if (p.X < bBox[0].X)
                        bBox[0].X = p.X;
                    if (p.X > bBox[1].X)
                        bBox[1].X = p.X;
                    if (p.Y < bBox[0].Y)
                        bBox[0].Y = p.Y;
                    if (p.Y > bBox[1].Y)
                        bBox[1].Y = p.Y;
                    if (p.Z < bBox[0].Z)
                        bBox[0].Z = p.Z;
                    if (p.Z > bBox[1].Z)
                        bBox[1].Z = p.Z;
                }
            }
            Size3D size = new Size3D(bBox[0], bBox[1]);
            double diag = size.Diagonal;

            var curveListCopy = new List<ICurve>();
            var linkedList = new LinkedList<ICurve>();
            // Copying all elements except startIndex one (the first one)
            for (var i = 0; i < curveList.Count(); i++)
                if (i != startIndex)
                    linkedList.AddLast(curveList[i]);

            if (curveList[startIndex] == null) throw new ArgumentException(Translation.TranslationString.OrderCurvesNullElement, Translation.TranslationString.OrderCurves);

            // Adding the first element (startIndex one)
            var curve = curveList[startIndex];
            var newEndPoint = curve.EndPoint;
            curveListCopy.Add(curve);

            var node = linkedList.First;
            var count = 0;
            while (node != null)
            {
                // Check if curve is null
                curve = node.Value;
                if (curve == null) throw new ArgumentException(Translation.TranslationString.OrderCurvesNullElement, Translation.TranslationString.OrderCurves);

                var curveStartPoint1 = curve.StartPoint;
                var curveEndPoint = curve.EndPoint;

                // The gap is measured relative to the bounding-box diagonal: 0.001 of a 500
                // diagonal is 0.5. With a zero diagonal the ratio is NaN or infinite, so no curve
                // joins.
                if ((Point3D.Distance(curveStartPoint1, newEndPoint) / diag) < 0.001)
                {
                    newEndPoint = curveEndPoint;
                    curveListCopy.Add(curve);
                    // The next node is taken before Remove because a removed node no longer
                    // belongs to the list.
                    var nodeNext = Utility.CircularNext(node);
                    linkedList.Remove(node);
                    node = nodeNext;
                    count = 0;
                }
                else if ((Point3D.Distance(curveEndPoint, newEndPoint) / diag) < 0.001)
                {
                    newEndPoint = curveStartPoint1;
                    // This reverses the caller's curve in place so that its start meets the chain.
                    // The change is still there after this method returns.
                    curve.Reverse();
                    curveListCopy.Add(curve);
                    var nodeNext = Utility.CircularNext(node);
                    linkedList.Remove(node);
                    node = nodeNext;
                    count = 0;
                }
                else
                    node = Utility.CircularNext(node);

                // count holds the number of consecutive misses. Once it exceeds the curves still
                // waiting, a whole circle found no match and the walk stops. The empty-list check
                // ends the walk after the last curve is taken.
                if (node == null || count > linkedList.Count || linkedList.Count == 0)
                    break;

                ++count;
            }

            return curveListCopy.ToArray();
        }

        /// <summary>
        /// Regen refills entity.Vertices at the given chordal error. The copy then drops the final
        /// vertex, and an empty vertex array makes Array.Resize throw.
        /// </summary>
        private static Point3D[] GetRegenPoints(double chordalError, ICurve curve)
        {
            var entity = (Entity)curve;
            entity.Regen(new RegenParams(chordalError));

            var points = new Point3D[entity.Vertices.Length];
            Array.Copy(entity.Vertices, points, entity.Vertices.Length);
            Array.Resize(ref points, points.Length - 1);

            return points;
        }

        /// <summary>
        /// These are exact type checks, so a class derived from Line, Circle or Arc is rejected
        /// with EyeshotException.
        /// </summary>
        private static Point3D[] GetCurvePointsByLength(double chordalError, ICurve curve)
        {
            Point3D[] points = null;
            if (curve.GetType() == typeof(Line))
                points = ((Line)curve).GetPointsByLength(chordalError);
            else if (curve.GetType() == typeof(Circle))
                points = ((Circle)curve).GetPointsByLength(chordalError);
            else if (curve.GetType() == typeof(Arc))
                points = ((Arc)curve).GetPointsByLength(chordalError);
            else
                throw new EyeshotException(Translation.TranslationString.Curve);

            Array.Resize(ref points, points.Length - 1);

            return points;
        }

        #region --------- -------- ------- ------ ----- ---- ViewChanged  --- -- - - -  - - -  -  -

        /// <summary>
        /// Occurs when the SetView is called.
        /// </summary>
        [Description("Occurs when the SetView is called."), CategoryAttribute("Environment")]
        public event ViewChangedEventHandler ViewChanged;

        internal void RaiseViewChanged(Viewport senderViewport, viewType view)
        {
            // Handlers receive the viewport as sender, not this Environment.
            if (ViewChanged != null)
                ViewChanged(senderViewport, new ViewChangedEventArgs(view));
        }
        #endregion

        #region --------- -------- ------- ------ ----- ---- SelectionChanged  --- -- - - -  - - -  -  -

        /// <summary>
        /// Occurs when entity selection has changed.
        /// </summary>
        [Description("Occurs when entity selection has changed."), CategoryAttribute("Environment")]
        public event SelectionChangedEventHandler SelectionChanged;
        #endregion

        /// <summary>
        /// Fits the content to the drawing area.
        /// </summary>
        public virtual void ZoomFit()
        {
            ZoomFit(GetActiveViewport().Zoom.FitMargin);
        }

        /// <summary>
        /// Fits the content to the drawing area with the specified margin in pixel.
        /// </summary>
        public virtual void ZoomFit(int margin)
        {
            // Fitting the root entity covers the whole model.
            ApplyZoomFit(new List<Entity>() { (Entity)GetRootEntity() }, false, margin, AnimateCamera, false);
        }

        /// <summary>
        /// Fits the selected items to the drawing area.
        /// </summary>
        /// <param name="selectedOnly">If true fit the view to the selected items.</param>
        public virtual void ZoomFit(bool selectedOnly)
        {
            ZoomFit(selectedOnly, GetActiveViewport().Zoom.FitMargin);
        }

        /// <summary>
        /// Fits the selected items to the drawing area with the specified margin in pixel.
        /// </summary>
        public virtual void ZoomFit(bool selectedOnly, int margin)
        {
            ApplyZoomFit(new List<Entity>() { (Entity)GetRootEntity() }, selectedOnly, margin, AnimateCamera, false);
        }

        #region --- ------- ------ ----- ---- --- -- - - -  - - -  -  -

        /// <summary>
        /// Fits the specified entities to the drawing area.
        /// </summary>
        public virtual void ZoomFit(IList<Entity> entList, bool selectedOnly)
        {
            ZoomFit(entList, selectedOnly, GetActiveViewport().Zoom.FitMargin);
        }

        /// <summary>
        /// Fits the specified entities to the drawing area.
        /// </summary>
        public virtual void ZoomFit(IList<Entity> entList, bool selectedOnly, int margin)
        {
            // Only the overloads that take an explicit entity list force the fit to follow
            // PerspectiveFitMode.
            ApplyZoomFit(entList, selectedOnly, margin, AnimateCamera, true);
        }

        #endregion

        void ApplyZoomFit(IList<Entity> entList, bool selectedOnly, int margin, bool animate, bool forceFollowPerspectiveFitMode)
        {
            GetActiveViewport().ZoomFit(entList, selectedOnly, GetActiveViewport().Zoom.FitLabels, GetActiveViewport().Zoom.PerspectiveFitMode, false, forceFollowPerspectiveFitMode, margin, animate, true, false);
        }

        /// <summary>
        /// Gets a reference to the open block (the root block while none is opened) at its base
        /// point, in the scene frame of the active camera: fitting it covers all the block holds.
        /// </summary>
        internal BlockReference GetRootEntity()
        {
            Block b = OpenBlocks.Peek().Block;

            Transformation t = new devDept.Geometry.Translation(b.BasePoint.X, b.BasePoint.Y, b.BasePoint.Z);
            Transformation sceneInverted = GetActiveViewport().Camera.SceneTransformationInverted;
            if (sceneInverted != null)
                t = sceneInverted * t;

            return new ParentBlockReference(t, b.Name) { LayerName = LayerCollection.GetDefaultLayerName(), RegenMode = regenType.RegenAndCompile };
        }

        /// <summary>
        /// Zooms to fit the leaf entities of the active (enterable) layout block.
        /// </summary>
        public virtual void ZoomFitSelectedLeaves()
        {
            ZoomFitSelectedLeaves(GetActiveViewport().Zoom.FitMargin);
        }

        /// <summary>
        /// Zooms to fit the leaf entities of the active (enterable) layout block.
        /// </summary>
        public virtual void ZoomFitSelectedLeaves(int margin)
        {
            ZoomFitSelectedLeaves(margin, GetActiveViewport().Zoom.PerspectiveFitMode);
        }

        /// <summary>
        /// Zooms to fit the leaf entities of the active (enterable) layout block.
        /// </summary>
        public virtual void ZoomFitSelectedLeaves(int margin, Camera.perspectiveFitType perspectiveFitMode)
        {
            GetActiveViewport().ZoomFitSelectedLeaves(margin, perspectiveFitMode);
        }

        /// <summary>
        /// Zooms to fit specified items in the drawing area.
        /// </summary>
        /// <param name="items">The items to fit in the drawing area.</param>
        public virtual void ZoomFit(IList<SelectedItem> items)
        {
            ZoomFit(items, GetActiveViewport().Zoom.FitMargin);
        }

        /// <summary>
        /// Zooms to fit specified items in the drawing area.
        /// </summary>
        /// <param name="items">The items to fit in the drawing area.</param>
        /// <param name="margin">Margin size in pixel.</param>
        public virtual void ZoomFit(IList<SelectedItem> items, int margin)
        {
            GetActiveViewport().ZoomFit(items, margin);
        }

        /// <summary>
        /// Zooms to fit specified items in the drawing area.
        /// </summary>
        public virtual void ZoomFit(IList<SelectedItem> items, int margin, Camera.perspectiveFitType perspectiveFitMode)
        {
            GetActiveViewport().ZoomFit(items, margin, perspectiveFitMode);
        }

        /// <summary>
        /// Zooms to the world coordinates defined by the two points.
        /// </summary>
        /// <param name="p1">First point of the zoom windows in screen coordinates.</param>
        /// <param name="p2">Second point of the zoom windows in screen coordinates.</param>
        public virtual void ZoomWindow(Point p1, Point p2)
        {
            GetActiveViewport().ZoomWindow(p1, p2, AnimateCamera);
        }

        private bool isViewDirty;

        /// <summary>
        /// The lock state is stored in isViewDirty.
        /// </summary>
        internal bool IsSelectionLocked()
        {
            return isViewDirty;
        }

        internal void SetSelectionLocked(bool value)
        {
            isViewDirty = value;
        }

        private bool IsSelectionUnlocked()
        {
            return !IsSelectionLocked();
        }

        internal void LockSelection()
        {
            SetSelectionLocked(true);
        }

        /// <summary>
        /// It sets the view of the drawing area to the given view.
        /// </summary>
        /// <param name="view">The view to apply.</param>
        public void SetView(viewType view)
        {
            EnsureInitialized();
            GetActiveViewport().SetView(view);
        }

        /// <summary>
        /// It sets the view of the drawing area to the given view.
        /// </summary>
        /// <param name="view">The view to apply.</param>
        /// <param name="fit">If true the model is set to fit the drawing surface.</param>
        /// <param name="animate">If true animates the change of view.</param>
        public void SetView(viewType view, bool fit, bool animate)
        {
            SetView(view, fit, animate, GetActiveViewport().Zoom.FitMargin);
        }

        /// <summary>
        /// It sets the view of the drawing area to the given view.
        /// </summary>
        /// <param name="view">The view to apply.</param>
        /// <param name="fit">If true the model is set to fit the drawing surface.</param>
        /// <param name="animate">If true animates the change of view.</param>
        /// <param name="margin">The margin in pixel for the fit, if any.</param>
        /// <param name="selectedOnly">If true fit the view to the selected items.</param>
        public void SetView(viewType view, bool fit, bool animate, int margin, bool selectedOnly = false)
        {
            EnsureInitialized();
            GetActiveViewport().SetView(view, fit, animate, margin, selectedOnly, 0);
        }

        /// <summary>
        /// Sets the view (position and orientation) of the current viewport.
        /// </summary>
        public void SetView(Quaternion rotation, Point3D target, double distance, double zoomFactor)
        {
            EnsureInitialized();
            GetActiveViewport().SetView(rotation, target, distance, zoomFactor, AnimateCamera);
        }

        /// <summary>
        /// Sets the view (position and orientation) of the current viewport.
        /// </summary>
        public void SetView(Quaternion rotation, Point3D target, double distance, double zoomFactor, bool animate)
        {
            EnsureInitialized();
            GetActiveViewport().SetView(rotation, target, distance, zoomFactor, animate);
        }

        /// <summary>
        /// Save current view for later usage.
        /// </summary>
        public void SaveView()
        {
            EnsureInitialized();
            GetActiveViewport().SavedViews.Save();
        }

        /// <summary>
        /// Restore previously saved view, if any.
        /// </summary>
        public void PreviousView()
        {
            EnsureInitialized();
            GetActiveViewport().SavedViews.Previous();
        }

        /// <summary>
        /// Restores next saved view, if any.
        /// </summary>
        public void NextView()
        {
            EnsureInitialized();
            GetActiveViewport().SavedViews.Next();
        }

        bool isSelectionDirty;
        /// <summary>
        /// If true, animates the camera in the commands that change its position or orientation.
        /// </summary>
        [Description("If true, animates the camera in the commands that change its position or orientation."), CategoryAttribute("Environment")]
        public bool AnimateCamera
        {
            // The value is stored in isSelectionDirty and is false by default.
            get { return isSelectionDirty; }
            set { isSelectionDirty = value; }
        }

        /// <summary>
        /// The Windows Forms designer and PropertyGrid find ShouldSerializeX and ResetX by name, so
        /// renaming the property means renaming these too.
        /// </summary>
        private bool ShouldSerializeAnimateCamera()
        {
            return isSelectionDirty;
        }

        private void ResetAnimateCamera()
        {
            isSelectionDirty = false;
        }

        /// <summary>
        /// 300 is the default here, in ShouldSerializeAnimateCameraDuration and in
        /// ResetAnimateCameraDuration, so all three must change together.
        /// </summary>
        int animateCameraDuration = 300;
        /// <summary>
        /// Gets or sets the duration of the camera animation.
        /// </summary>
        [Description("Gets or sets the duration of the camera animation."), CategoryAttribute("Environment")]
        public int AnimateCameraDuration
        {
            get { return animateCameraDuration; }
            set { animateCameraDuration = value; }
        }

        private bool ShouldSerializeAnimateCameraDuration()
        {
            return animateCameraDuration != 300;
        }

        private void ResetAnimateCameraDuration()
        {
            animateCameraDuration = 300;
        }

        /// <summary>
        /// Occurs when the control is double-tapped while multi-touch is ready.
        /// </summary>
        public event MouseEventHandler MultiTouchDoubleClick;

        private void ProcessDoubleClick(MouseEventArgs e)
        {
            MultiTouchDoubleClick?.Invoke(this, e);
        }

        /// <summary>
        /// DoubleClick event function.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDoubleClick(EventArgs e)
        {
            ClipCursor(Rectangle.Empty);

            if (multiTouchController != null && multiTouchController.IsMultiTouchReady())
            {
                // The cast assumes a mouse-raised event; a plain EventArgs makes it throw
                // InvalidCastException.
                ProcessDoubleClick((MouseEventArgs)e);
            }

            base.OnDoubleClick(e);
        }

        /// <summary>
        /// Overrides System.Windows.Forms.Control.onMouseClick method.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            // The click is forwarded only when the input handler accepts mouse events and a
            // handler is registered. The base call always runs.
            if (multiTouchController != null && multiTouchController.IsMultiTouchReady() && mouseUpHandler != null)
                mouseUpHandler.Invoke(this, e);

            base.OnMouseClick(e);
        }

        internal bool IsMultiSelectActive()
        {
            // This is an exact comparison, so Ctrl held with Shift or Alt does not count as
            // multi-select.
            return MultipleSelection || ModifierKeys == Keys.Control;
        }

        void ProcessMouseButtonSelection(MouseButtons button)
        {
            ProcessPickSelection(button, Rectangle.Empty);
        }

        internal void ProcessPickSelection(MouseButtons button, Rectangle rectExternal)
        {
            Rectangle rect;
            Point p;
            Size size;

            Viewport viewport = GetActiveViewport();

            // left or right button select
            if (button == MouseButtons.Left || button == MouseButtons.Right)
            {
                if (IsSelectByPickAction())
                {
                    bool multipleSelection = IsMultiSelectActive();

                    SelectionChangedEventArgs e = new SelectionChangedEventArgs(this);

                    // Deselection is collected before the new pick, so e carries the removed items
                    // even when nothing new is hit.
                    CollectDeselectedItems(multipleSelection, viewport, e, false);

                    // Label picking goes on with an empty entity collection, since it selects
                    // labels.
                    if (Entities.Count > 0 || currentAction == actionType.SelectVisibleByPickLabel)
                    {
                        GetSelectionBounds(out p, out _, out size);

                        if (currentAction == actionType.SelectByPick ||
                            currentAction == actionType.SelectVisibleByPick ||
                            currentAction == actionType.SelectVisibleByPickDynamic ||
                            currentAction == actionType.SelectVisibleByPickLabel)
                        {
                            // All four pick actions replace the selection size with a square box
                            // of PickBoxSize.
                            size.Width = PickBoxSize;
                            size.Height = PickBoxSize;
                        }

                        switch (currentAction)
                        {
                            case actionType.SelectByPick:

                                // A rectangle supplied by the caller overrides the box around the
                                // cursor.
                                if (rectExternal.IsEmpty)
                                {
                                    rect = GetScreenRectangle(viewport, p, size, true);
                                }
                                else
                                {
                                    rect = rectExternal;
                                }

                                if (currentAction == actionType.SelectByPick)
                                {
                                    ProcessSelection(rect, true, multipleSelection, e, true);
                                    RaiseSelectionChanged(e);
                                }
                                break;

                            case actionType.SelectVisibleByPick:
                            case actionType.SelectVisibleByPickDynamic:
                            case actionType.SelectVisibleByPickLabel:

                                if (rectExternal.IsEmpty)
                                {
                                    rect = GetScreenRectangle(viewport, p, size, true);
                                }
                                else
                                {
                                    rect = rectExternal;
                                }

                                switch (currentAction)
                                {
                                    case actionType.SelectVisibleByPick:
                                    case actionType.SelectVisibleByPickDynamic:
                                        ProcessSelectionVisibleOnly(rect, true, multipleSelection, e, true, false);
                                        RaiseSelectionChanged(e);
                                        break;

                                    case actionType.SelectVisibleByPickLabel:
                                        ProcessSelectionVisibleOnlyLabels(rect, true, multipleSelection, e, true);
                                        // Label picks raise the viewport's label event instead of
                                        // SelectionChanged.
                                        viewport.FireLabelSelectionChanged(e);
                                        break;
                                }
                                break;
                        }
                    }
                    // Repaints whenever a pick action is active, even when no entity was tested.
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// With multiple selection nothing is deselected and RemovedItems is an empty list.
        /// Otherwise every item in the given status is collected and unflagged.
        /// </summary>
        void CollectDeselectedItems(bool multipleSelection, Viewport viewport, SelectionChangedEventArgs e, bool temp)
        {
            var items = new List<SelectedItem>();

            var status = SelectionInfo.GetSelectionStatus(temp);

            if (!multipleSelection)
            {
                if (ActionMode == actionType.SelectVisibleByPickLabel)
                {
                    foreach (var label in viewport.Labels)
                    {
                        if (label.GetSelectionInfoItem().SelectionInfo.IsFlagSet(status))
                            items.Add(new SelectedItem(label));
                        // Every label is deselected, whether or not it was in the given status.
                        label.Selected = false;
                    }
                }
                else
                {
                    foreach (var blk in Blocks)
                    {
                        var o = 0;
                        // In Drawings, a block used by exactly one VectorView that is out of scope
                        // skips its first hdlCount entities on temporary selection, so those
                        // entities keep their flags.
                        if (this is Drawings && status == selectionStatusType.Temporary && blk.referencesToMe.Count == 1)
                        {
                            var vector = blk.referencesToMe.First() as VectorView;
                            if (vector != null)
                                if (!vector.inScope)
                                    o = vector.hdlCount;
                        }

                        CollectEntitySelections(blk.Entities, status, items, o);
                    }

                    // clearing special selections from all VectorViews
                    if (status == selectionStatusType.Permanent && this is Drawings)
                        foreach (var vec in Entities)

                            if (vec is VectorView vector)
                                vector.selectedHdlSegments.Clear();
                }
            }

            e.RemovedItems = items;
        }

        /// <summary>
        /// The scan starts at o, and entities before it are neither collected nor unflagged.
        /// </summary>
        private void CollectEntitySelections(IList<Entity> entities, selectionStatusType status, List<SelectedItem> items, int o)
        {
            for (int i = o; i < entities.Count; i++)
            {
                Entity entity = entities[i];

                if (entity._selectionInfo.SelectionInfo.IsFlagSet(status))
                {
                    items.Add(new SelectedItem(entity));
                    // Clearing the flag right after recording keeps the entity from being reported
                    // twice.
                    entity._selectionInfo.SelectionInfo.UnsetFlag(status);
                }

                CollectInfoItemSelections(status, entity, entity.InstanceSelectionInfo, items);

                switch (entity)
                {
                    case Mesh mesh:
                        CollectFlaggedItems(status, entity, mesh.FacesSelectionInfo, items);
                        break;
                }

                // Sub-item info is dropped only when no instance of the entity remains selected.
                if (!entity.IsAnyInstanceSelected())
                    entity.InstanceSelectionInfo.Clear();
            }
        }

        private static void CollectInfoItemSelections(selectionStatusType status, Entity entity, List<SelectionInfoItem> subItemsInfo, List<SelectedItem> items)
        {
            for (int i = 0; i < subItemsInfo.Count; i++)
            {
                if (subItemsInfo[i].selectionInfo.IsFlagSet(status))
                {
                    items.Add(new SelectedItem(subItemsInfo[i].Parents, entity));
                    subItemsInfo[i].selectionInfo.UnsetFlag(status);
                }
            }
        }

        /// <summary>
        /// Adds one item per flagged sub-item, so the same Parents can appear more than once.
        /// Unlike the entity and sub-item passes, this one leaves the flags set.
        /// </summary>
        private static void CollectFlaggedItems(selectionStatusType status, Entity entity, List<SelectionInfoSubItems> trianglesInfo, List<SelectedItem> items)
        {
            for (var i = 0; i < trianglesInfo.Count; i++)
            {
                var subItems = trianglesInfo[i].SubItems;
                if (subItems != null)
                {
                    for (int j = 0; j < subItems.Length; j++)
                    {
                        if (subItems[j].IsFlagSet(status))
                        {
                            items.Add(new SelectedItem(trianglesInfo[i].Parents, entity));
                        }
                    }
                }
            }
        }
    }
}
