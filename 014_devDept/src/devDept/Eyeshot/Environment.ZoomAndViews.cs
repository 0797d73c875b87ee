using System;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.XPath;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Windows.Media;
using System.Reflection.Emit;
using System.Threading;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
  using Dispatcher = System.Windows.Threading.Dispatcher;
  using DispatcherPriority = System.Windows.Threading.DispatcherPriority;

  /// <summary>
  /// Defines the 3d environment (viewports, camera, light, ...).
  /// </summary>
  public abstract partial class Environment : EnvironmentBase
  {
    //###############################################################################################################

    #region PRINT METHDOS

#pragma warning disable CA1416, CA1422

    void PrintPage(object sender, PrintPageEventArgs e)
        {
    	// In preview the margin bounds come straight from the event; otherwise they come from the
    	// printer margins.
    	System.Drawing.Rectangle pageBounds = GetPrintableRect(e, PrintDoc.PrintController.IsPreview);
    	RectangleF printableArea;
    	// The printer reports no usable printable area, so the margin bounds are used instead. If
    	// those are also empty, nothing can be sized.
    	if ((PrintDoc.DefaultPageSettings.PrintableArea.Width <= 0F) || (PrintDoc.DefaultPageSettings.PrintableArea.Height <= 0F)) {
    		if ((e.MarginBounds.Width <= 0) || (e.MarginBounds.Height <= 0)) {
    			throw new EyeshotException("Printable area cannot be determined.");
    		}
    		printableArea = pageBounds;
    		if (RegionInfo.CurrentRegion.IsMetric) {
    			AdjustPrintBounds(e, ref printableArea);
    		}
    	} else if (PrintInProgress) {
    		// While a print job runs, the printer's own printable area is used.
    		printableArea = PrintDoc.DefaultPageSettings.PrintableArea;
    	} else {
    		printableArea = pageBounds;
    		if (RegionInfo.CurrentRegion.IsMetric) {
    			AdjustPrintBounds(e, ref printableArea);
    		}
    	}
    	float printableWidth = printableArea.Width;
    	float printableHeight = printableArea.Height;
    	// The printable area is compared with the camera ratio to decide whether the width or the
    	// height sets the fitted size.
    	if ((printableArea.Width / printableArea.Height) < GetViewports()[GetActiveViewportIndex()].Camera.iww) {
    		printableWidth -= printableArea.Left;
    		printableHeight = printableWidth / (float)GetViewports()[GetActiveViewportIndex()].Camera.iww;
    	} else {
    		printableHeight -= printableArea.Top;
    		printableWidth = printableHeight * (float)GetViewports()[GetActiveViewportIndex()].Camera.iww;
    	}
    	int marginSize = 0;
    	this.HiddenLinesOnPaper.PrintRect = new RectangleF(printableArea.Left + marginSize, printableArea.Top + marginSize, printableArea.Width - (2 * marginSize), printableArea.Height - (2 * marginSize));
    	// All six pens, visible and hidden, get round caps and dash caps before printing, so line
    	// ends look alike on paper.
    	this.HiddenLinesOnPaper.HdlViewSettings.PenEdge.SetLineCap(LineCap.Round,LineCap.Round,DashCap.Round);
    	this.HiddenLinesOnPaper.HdlViewSettings.PenSilhouette.SetLineCap(LineCap.Round,LineCap.Round,DashCap.Round);
    	this.HiddenLinesOnPaper.HdlViewSettings.PenWire.SetLineCap(LineCap.Round,LineCap.Round,DashCap.Round);
    	this.HiddenLinesOnPaper.HdlViewSettings.PenHiddenEdge.SetLineCap(LineCap.Round,LineCap.Round,DashCap.Round);
    	this.HiddenLinesOnPaper.HdlViewSettings.PenHiddenSilhouette.SetLineCap(LineCap.Round,LineCap.Round,DashCap.Round);
    	this.HiddenLinesOnPaper.HdlViewSettings.PenHiddenWire.SetLineCap(LineCap.Round,LineCap.Round,DashCap.Round);
    	this.HiddenLinesOnPaper.Print(e);
        }

    internal static void AdjustPrintBounds(System.Drawing.Printing.PrintPageEventArgs e, ref RectangleF printableArea)
    {
    }

    internal static System.Drawing.Rectangle GetPrintableRect(System.Drawing.Printing.PrintPageEventArgs e, bool isPreview)
    {
      // Preview draws in page coordinates, where the event margin bounds apply as given.
      if (isPreview)
      {
        return e.MarginBounds;
      }
      else
      {
        return new PrintMarginHelper(e).marginBounds;
      }
    }

    #region ScreenCaptureRastMethods

    /// <summary>Copies current viewport rendering to the clipboard.</summary>
    /// <param name="bitmapSize">Size in pixels of the image.</param>
    public void CopyToClipboardRaster(System.Drawing.Size bitmapSize)
    {
      CopyToClipboardRaster(bitmapSize, true);
    }

    /// <summary>Copies current viewport rendering to the clipboard.</summary>
    /// <param name="bitmapSize">Size in pixels of the image.</param>
    /// <param name="drawBackground">Whether to draw the background gradient or fill it in white.</param>
    public void CopyToClipboardRaster(System.Drawing.Size bitmapSize, bool drawBackground, bool hdwAcceleration = true)
    {
      CopyToClipboardRaster(bitmapSize, 0, drawBackground, hdwAcceleration);
    }

    /// <summary>
    /// Copies the current viewport rendering at a given bitmapSize to the clipboard.
    /// </summary>
    /// <param name="bitmapSize">Size in pixels of the image.</param>
    /// <param name="lineWeightFactor">A factor that is added to the lineweight of all entities. This can be used if high resolution images need line widths that are larger than normal.</param>
    /// <param name="drawBackground">Whether to draw the background gradient or fill it in white.</param>
    public void CopyToClipboardRaster(System.Drawing.Size bitmapSize, double lineWeightFactor, bool drawBackground, bool hdwAcceleration = true)
    {
      System.Drawing.Bitmap bitmap = RenderToBitmap(bitmapSize, lineWeightFactor, drawBackground, hdwAcceleration);
      Clipboard.SetImage(bitmap);
      // The bitmap is not used again after it is handed to the clipboard.
      bitmap.Dispose();
    }

    /// <summary>
    /// Copies the current viewport rendering at drawScale times the control size to the clipboard.
    /// </summary>
    public void CopyToClipboardRaster()
    {
      CopyToClipboardRaster(1.0f);
    }

    /// <summary>
    /// Copies the current viewport rendering at drawScale times the control size to the clipboard.
    /// </summary>
    /// <param name="drawScale">it is necessary when exporting in raster format to specify the scale at which to calculate pat size for dashed entities.</param>
    public void CopyToClipboardRaster(float drawScale)
    {
      CopyToClipboardRaster(drawScale, 0);
    }

    /// <summary>
    /// Copies the current viewport rendering at drawScale times the control size to the clipboard.
    /// </summary>
    /// <param name="drawScale">It is necessary when exporting in raster format to specify the scale at which to calculate pat size for dashed entities.</param>
    /// <param name="lineWeightFactor">A factor that is added to the line weight of all entities. This can be used if high resolution images need line widths that are larger than normal.</param>
    public void CopyToClipboardRaster(float drawScale, double lineWeightFactor)
    {
      Viewport activeViewport = GetViewports()[GetActiveViewportIndex()];
      activeViewport.qai(drawScale, lineWeightFactor, true, true);
    }


    #endregion ScreenCaptureRastMethods


    #region ExportVectorImageMethods

    /// <summary>Copies current viewport rendering to a specific vector format file.</summary>
    /// <param name="fit">Fits the objects in the display before validating the print.</param>   
    public void CopyToClipboardVector(bool fit)
    {
      CheckViewports();

      // Edges are drawn 4 units wide, and silhouettes and wires 1 unit wide.
      System.Drawing.Pen penEdge = new System.Drawing.Pen(System.Drawing.Color.Black, 4.0f);
      System.Drawing.Pen penSilhouette = new System.Drawing.Pen(System.Drawing.Color.Black, 1.0f);
      System.Drawing.Pen penWire = new System.Drawing.Pen(System.Drawing.Color.Black, 1.0f);

      HiddenLinesViewSettings loc_HiddenLinesViewSettings = new HiddenLinesViewSettings(GetViewports()[GetActiveViewportIndex()], this, this.Entities.kmo, fit, penEdge, penSilhouette, penWire, false);
      HiddenLinesViewOnClipboard loc_clipboard = new HiddenLinesViewOnClipboard(loc_HiddenLinesViewSettings);

      // The clipboard copy runs as a work unit instead of inline.
      StartWork(loc_clipboard);
    }

    #endregion ExportVectorImageMethods
    #region MAKE METHODS

    /// <summary>
    /// Makes the vertex list and the line element list of a closed loop for a mesh.
    /// </summary>
    [Obsolete("Use Mesh.CreatePlanar() method instead.")]
    public static Point3D[] MakeLoop(System.Collections.Generic.IList<devDept.Eyeshot.Entities.ICurve> curveList, int startIndex, double chordalError, bool reverse)
    {
      return ChainCurvePoints(curveList, startIndex, chordalError, LoopMode.Points, reverse);
    }

    internal static Point3D[] ChainCurvePoints(System.Collections.Generic.IList<devDept.Eyeshot.Entities.ICurve> curveList, int startIndex, double chordalError, LoopMode makeType, bool reverse)
    {
      ICurve[] curveListTmp;

      switch (makeType)
      {
        case LoopMode.Points:
          curveListTmp = OrderCurveChain(curveList, startIndex);
          break;
        default:
          curveListTmp = OrderCurveChain(curveList, startIndex);
          break;
      }

      List<Point3D> tmpVertexList = new List<Point3D>();

      foreach (ICurve curve in curveListTmp)
      {
        tmpVertexList.AddRange(GetCurvePoints(chordalError, curve));
      }
      // The first point is appended again to close the loop. This needs at least one point from
      // the curves, or indexing [0] throws.
      tmpVertexList.Add(tmpVertexList[0]);

      // The loop is reversed after closing, so the first and last points stay equal.
      if (reverse)
        tmpVertexList.Reverse();

      return tmpVertexList.ToArray();
    }

    [Obsolete("Use Mesh.CreatePlanar() method instead.")]
    public static IndexTriangle[] MakeFace(Plane pln, IList<int> outerLoop, IList<IList<int>> innerLoops, IList<Point3D> vertexList)
    {
      int i, j, k;

      Plane pl2 = Plane.XY;

      Transformation tr = new Transformation();
      // The rotation takes the face plane onto XY, so the loops can be triangulated in 2D.
      tr.Rotation(pln.Origin, pln.AxisX, pln.AxisY, pln.AxisZ, pl2.Origin, pl2.AxisX, pl2.AxisY, pl2.AxisZ);

      // Loop entries are indices into vertexList, and the 2D points keep the same order.
      Point2D[] outerLoop2D = new Point2D[outerLoop.Count];

      for (j = 0; j < outerLoop.Count; j++)
      {
        outerLoop2D[j] = (Point2D)(tr * vertexList[outerLoop[j]]);
      }

      IList<IList<Point2D>> innerLoop2Ds = null;
      // A null innerLoops gives a face with no holes.
      if (innerLoops != null)
      {
        innerLoop2Ds = new List<IList<Point2D>>();
        for (i = 0; i < innerLoops.Count; i++)
        {
          innerLoop2Ds.Add(new Point2D[innerLoops[i].Count]);
          for (k = 0; k < innerLoops[i].Count; k++)
          {
            innerLoop2Ds[i][k] = (Point2D)(tr * vertexList[innerLoops[i][k]]);
          }
        }
      }

      IndexTriangle[] triangles;
      Point2D[] outputVertexList;

      UtilityEx.Triangulate(outerLoop2D, innerLoop2Ds, true, out outputVertexList, out triangles);

      return triangles;
    }

    [Obsolete("Use Mesh.CreatePlanar() method instead.")]
    public static IndexTriangle[] MakeFace(Plane pln, IList<IList<int>> loops, IList<Point3D> vertexList, bool checkForOuter)
    {
      if (!checkForOuter)
      {
        // Without the check, loops[0] is taken as the outer loop and the rest as holes. The loops
        // list must not be empty.
        IList<int>[] innerLoops = new IList<int>[loops.Count - 1];
        for (int i = 1; i < loops.Count; i++)
        {
          innerLoops[i - 1] = loops[i];
        }
        return MakeFace(pln, loops[0], innerLoops, vertexList);
      }

      ComponentOwner[] outerLoopIndicesPoint2d;
      ComponentOwner[][] innerLoopsIndicesPoint2d;

      // The outer loop is found geometrically, so the loops may come in any order.
      SplitOuterLoop(pln, loops, vertexList, out outerLoopIndicesPoint2d, out innerLoopsIndicesPoint2d);

      //triangulate
      Point2D[] vertexList2d;
      IndexTriangle[] triangles;

      UtilityEx.TryTriangulateContours(outerLoopIndicesPoint2d, innerLoopsIndicesPoint2d, false, out vertexList2d, out triangles);

      return triangles;
    }

    private static void SplitOuterLoop(Plane pln, IList<IList<int>> loops, IList<Point3D> vertexList, out ComponentOwner[] outerLoopIndicesPoint2d, out ComponentOwner[][] innerLoopsIndicesPoint2d)
    {
      //find outer
      Plane pl2 = Plane.XY;

      Transformation tr = new Transformation();
      tr.Rotation(pln.Origin, pln.AxisX, pln.AxisY, pln.AxisZ, pl2.Origin, pl2.AxisX, pl2.AxisY, pl2.AxisZ);

      ComponentOwner[][] loopsIndicesPoint2ds = new ComponentOwner[loops.Count][];

      for (int i = 0; i < loops.Count; i++)
      {
        loopsIndicesPoint2ds[i] = new ComponentOwner[loops[i].Count];

        for (int j = 0; j < loops[i].Count; j++)
        {
          Point3D pt = tr * vertexList[loops[i][j]];
          // Each 2D point carries its original vertex index, so the triangles refer back to
          // vertexList.
          loopsIndicesPoint2ds[i][j] = new ComponentOwner(loops[i][j], (Point2D)pt);
        }
      }

      int outerLoopIndex = devDept.Geometry.Utility.GetOuterIndex(loopsIndicesPoint2ds);

      outerLoopIndicesPoint2d = loopsIndicesPoint2ds[outerLoopIndex];

      // A single loop leaves innerLoops null, which means no holes.
      innerLoopsIndicesPoint2d = null;

      if (loopsIndicesPoint2ds.Length > 1)
      {
        innerLoopsIndicesPoint2d = new ComponentOwner[loopsIndicesPoint2ds.Length - 1][];

        int cnt = 0;

        // The inner loops keep their input order, with the outer loop skipped.
        for (int h = 0; h < loopsIndicesPoint2ds.Length; h++)
        {
          if (h != outerLoopIndex)
          {
            innerLoopsIndicesPoint2d[cnt++] = loopsIndicesPoint2ds[h];
          }
        }
      }
    }

    /// <summary>
    /// Orders the curves in a connected chain, starting from the curve at startIndex.
    /// </summary>
    private static devDept.Eyeshot.Entities.ICurve[] OrderCurveChain(System.Collections.Generic.IList<devDept.Eyeshot.Entities.ICurve> curveList, int startIndex)
    {
      // The box over all curves scales the joining tolerance to the drawing, so large and small
      // drawings chain alike.
      Point3D tmin = Point3D.MaxValue, tmax = Point3D.MinValue;

      for (int i = 0; i < curveList.Count; i++)
      {
        ICurve entity = curveList[i];

        foreach (Point3D pt in ((Entity)entity).EstimateBoundingBox(null, null))
        {
          if (pt.X < tmin.X) tmin.X = pt.X;
          if (pt.X > tmax.X) tmax.X = pt.X;

          if (pt.Y < tmin.Y) tmin.Y = pt.Y;
          if (pt.Y > tmax.Y) tmax.Y = pt.Y;

          if (pt.Z < tmin.Z) tmin.Z = pt.Z;
          if (pt.Z > tmax.Z) tmax.Z = pt.Z;
        }
      }

      Size3D box = new Size3D(tmin, tmax);

      const double epsilon = 0.001;
      double epsilonMul = box.Diagonal;

      List<devDept.Eyeshot.Entities.ICurve> ordered = new List<devDept.Eyeshot.Entities.ICurve>();

      LinkedList<devDept.Eyeshot.Entities.ICurve> curveLinkedList = new LinkedList<devDept.Eyeshot.Entities.ICurve>();

      for (int i = 0; i < curveList.Count; i++)
      {
        if (i != startIndex)
          curveLinkedList.AddLast(curveList[i]);
      }

      // The start curve is checked here, after the other curves are queued. A null elsewhere is
      // found only when the walk reaches it.
      if (curveList[startIndex] == null)
        throw new ArgumentException("null value cannot enter the list", "curveList[startIndex]");


      //add to ordered list element at startIndex
      ICurve cv = curveList[startIndex];
      // The start curve is taken as it faces. The chain goes on from its end point and is never
      // reversed.
      Point3D nextPoint = cv.EndPoint;
      ordered.Add(cv);

      LinkedListNode<devDept.Eyeshot.Entities.ICurve> node = curveLinkedList.First;

      // The cycles count grows on each step without a match and resets on a match. A full pass
      // over the remaining curves with no join ends the loop, so curves that never touch the chain
      // are left out of the result.
      int cycles = 0;

      while (node != null)
      {
        cv = node.Value;

        if (cv == null)
          throw new ArgumentException("null value cannot enter the list", "curveList[i]");

        Point3D startPoint = cv.StartPoint;
        Point3D endPoint = cv.EndPoint;

        // Ends join when their gap divided by the bounding box diagonal is under 0.001. With a
        // 200-unit diagonal, gaps under 0.2 units count as touching.
        if ((Point3D.Distance(startPoint, nextPoint) / epsilonMul) < epsilon)
        {
          nextPoint = endPoint;
          ordered.Add(cv);
          LinkedListNode<devDept.Eyeshot.Entities.ICurve> nodeToRemove = node;
          // The next node is fetched before the current one is removed. The walk then wraps round
          // the shrinking list without losing its place.
          node = devDept.Geometry.Utility.CircularNext(node);
          curveLinkedList.Remove(nodeToRemove);
          cycles = 0;
        }
        else if ((Point3D.Distance(endPoint, nextPoint) / epsilonMul) < epsilon)
        {
          nextPoint = startPoint;
          // The caller's curve is reversed in place, so after this call the input list holds
          // curves facing along the chain.
          cv.Reverse();
          ordered.Add(cv);
          LinkedListNode<devDept.Eyeshot.Entities.ICurve> nodeToRemove = node;
          node = devDept.Geometry.Utility.CircularNext(node);
          curveLinkedList.Remove(nodeToRemove);
          cycles = 0;
        }
        else
        {
          node = devDept.Geometry.Utility.CircularNext(node);
        }

        // The walk also stops once every curve has been used.
        if (node == null || cycles > curveLinkedList.Count || curveLinkedList.Count == 0)
        {
          break;
        }
        else
        {
          cycles++;
        }
      }

      return ordered.ToArray();
    }

    private static Point3D[] GetCurvePoints(double chordalError, devDept.Eyeshot.Entities.ICurve curve)
    {
      Entity entity = (Entity)curve;
      entity.Regen(chordalError);
      Point3D[] vertices = new Point3D[entity.jwc.Length];
      Array.Copy(entity.jwc, vertices, entity.jwc.Length);
      // The last vertex is dropped because the next curve in the chain starts there. A line that
      // gives [A, B] adds only [A].
      Array.Resize(ref vertices, (vertices.Length - 1));
      return vertices;
    }

    private static Point3D[] GetCurveSamplePoints(double length, devDept.Eyeshot.Entities.ICurve curve)
    {
      Point3D[] vertices = null;
      // The match is by exact type name, so any other type, derived ones included, throws.
      switch (curve.GetType().Name)
      {
        case ("Line"):
          vertices = ((Line)curve).GetPointsByLength(length);
          break;
        case ("Circle"):
          vertices = ((Circle)curve).GetPointsByLength(length);
          break;
        case ("Arc"):
          vertices = ((Arc)curve).GetPointsByLength(length);
          break;
        default:
          throw new EyeshotException("Curve type not supported in Environment::MakeLine.");
      }
      // The last sample is dropped so that joined curves do not repeat their shared point.
      Array.Resize(ref vertices, (vertices.Length - 1));
      return vertices;
    }

    #endregion MAKE METHODS

#pragma warning restore CA1416, CA1422

    #endregion PRINT METHDOS

    //###############################################################################################################

    #region VIEW CHANGED

    /// <summary>
    /// The event raised when the view changes.
    /// </summary>
    [Category("Environment")]
    [Description("Occurs when the SetView is called.")]
    public event ViewChangedEventHandler ViewChanged
    {
      add
      {
        // This is a lock-free add. If another thread changes the handler between the read and the
        // exchange, the loop retries on the new value, so no subscription is lost.
        ViewChangedEventHandler handler = this.viewChangedHandler;
        ViewChangedEventHandler handler2;
        do
        {
          handler2 = handler;
          ViewChangedEventHandler handler3 = (ViewChangedEventHandler)Delegate.Combine(handler2, value);
          handler = System.Threading.Interlocked.CompareExchange<ViewChangedEventHandler>(ref this.viewChangedHandler, handler3, handler2);
        }
        while (handler != handler2);
      }
      remove
      {
        // This is a lock-free remove that retries the same way as add.
        ViewChangedEventHandler handler = this.viewChangedHandler;
        ViewChangedEventHandler handler2;
        do
        {
          handler2 = handler;
          ViewChangedEventHandler handler3 = (ViewChangedEventHandler)Delegate.Remove(handler2, value);
          handler = System.Threading.Interlocked.CompareExchange<ViewChangedEventHandler>(ref this.viewChangedHandler, handler3, handler2);
        }
        while (handler != handler2);
      }
    }

    internal void OnViewChanged(Viewport viewport, viewType viewType)
    {
      if (this.viewChangedHandler != null)
        this.viewChangedHandler(viewport, new Environment.ViewChangedEventArgs(viewType));
    }

    #endregion VIEW CHANGED
    #region SELECTION CHANGED

    /// <summary>
    /// The event raised when the selection changes.
    /// </summary>
    [Description("Occurs when entity selection has changed.")]
    [Category("Environment")]
    public event SelectionChangedEventHandler SelectionChanged
    {
      add
      {
        // This uses the same compare-exchange loop as ViewChanged, so concurrent subscribers are
        // not lost.
        SelectionChangedEventHandler handler = this.selectionChangedHandler;
        SelectionChangedEventHandler handler2;
        do
        {
          handler2 = handler;
          SelectionChangedEventHandler handler3 = (SelectionChangedEventHandler)Delegate.Combine(handler2, value);
          handler = System.Threading.Interlocked.CompareExchange<SelectionChangedEventHandler>(ref this.selectionChangedHandler, handler3, handler2);
        }
        while (handler != handler2);
      }
      remove
      {
        // This uses the same compare-exchange loop as ViewChanged, so concurrent unsubscribers are
        // not lost.
        SelectionChangedEventHandler handler = this.selectionChangedHandler;
        SelectionChangedEventHandler handler2;
        do
        {
          handler2 = handler;
          SelectionChangedEventHandler handler3 = (SelectionChangedEventHandler)Delegate.Remove(handler2, value);
          handler = System.Threading.Interlocked.CompareExchange<SelectionChangedEventHandler>(ref this.selectionChangedHandler, handler3, handler2);
        }
        while (handler != handler2);
      }
    }

    #endregion SELECTION CHANGED
    #region VIEW METHODS - CAMERA MOVEMENT

    /// <summary>Zooms the camera in order to fit all the entities in the viewports.</summary>
    public virtual void ZoomFit()
    {
      ZoomFit(this.GetZoomSettings().FitMargin);
    }

    /// <summary>Zooms the camera in order to fit all the entities in the viewports.</summary>
    /// <param name="margin">The percentage margin.</param>
    public virtual void ZoomFit(int margin)
    {			
      ZoomFitEntities(this.Entities.knw(), false, margin, this.AnimateCamera, false);
    }

    /// <summary>
    /// Zooms the camera in order to fit all the entities in the viewports.
    /// </summary>
    /// <param name="selectedOnly">True to fit only the selected entities, false to fit all.</param>
    public virtual void ZoomFit(bool selectedOnly)
    {
      ZoomFit(selectedOnly, this.GetZoomSettings().FitMargin);
    }

    /// <summary>
    /// Zooms the camera in order to fit all the entities in the viewports.
    /// </summary>
    /// <param name="selectedOnly">True to fit only the selected entities, false to fit all.</param>
    /// <param name="margin">The percentage margin.</param>
    public virtual void ZoomFit(bool selectedOnly, int margin)
    {			
      ZoomFitEntities(this.Entities.knw(), selectedOnly, margin, this.AnimateCamera, false);
    }

    /// <summary>
    /// Zooms the camera in order to fit the entities in the viewports.
    /// </summary>
    /// <param name="entList">The list of entities to fit.</param>
    /// <param name="selectedOnly">True to fit only the selected entities, false to fit all.</param>
    public virtual void ZoomFit(System.Collections.Generic.IList<devDept.Eyeshot.Entities.Entity> entList, bool selectedOnly)
    {
      ZoomFit(entList, selectedOnly, this.GetZoomSettings().FitMargin);
    }

    /// <summary>
    /// Zooms the camera in order to fit the entities in the viewports.
    /// </summary>
    /// <param name="entList">The list of entities to fit.</param>
    /// <param name="selectedOnly">True to fit only the selected entities, false to fit all.</param>
    /// <param name="margin">The percentage margin.</param>
    public virtual void ZoomFit(System.Collections.Generic.IList<devDept.Eyeshot.Entities.Entity> entList, bool selectedOnly, int margin)
    {
      ZoomFitEntities(entList, selectedOnly, margin, this.AnimateCamera, true);
    }

    private void ZoomFitEntities(System.Collections.Generic.IList<devDept.Eyeshot.Entities.Entity> entList, bool selectedOnly, int margin, bool animate, bool recalculateBBIfNotFrozen)
    {
      GetViewports()[GetActiveViewportIndex()].qao(this, entList, selectedOnly, this.GetZoomSettings().FitLabels, this.GetZoomSettings().PerspectiveFitMode, false, recalculateBBIfNotFrozen, margin, animate, true, false);
    }

    /// <summary>
    /// Zooms the camera in order to fit only the visible entities (entities on the same level of block references) of the viewport.
    /// </summary>
    public virtual void ZoomFitSelectedLeaves()
    {
      ZoomFitSelectedLeaves(this.GetZoomSettings().FitMargin);
    }

    /// <summary>
    /// Zooms the camera in order to fit only the visible entities (entities on the same level of block references) of the viewport.
    /// </summary>
    /// <param name="margin">The percentage margin.</param>
    public virtual void ZoomFitSelectedLeaves(int margin)
    {
      this.ZoomFitSelectedLeaves(margin, this.GetZoomSettings().PerspectiveFitMode);
    }

    /// <summary>
    /// Zooms the camera in order to fit only the visible entities (entities on the same level of block references) of the viewport.
    /// </summary>
    /// <param name="margin">The percentage margin.</param>
    /// <param name="perspectiveFitMode">The fit mode for perspective.</param>
    public virtual void ZoomFitSelectedLeaves(int margin, Camera.perspectiveFitType perspectiveFitMode)
    {
      GetViewports()[GetActiveViewportIndex()].ZoomFitSelectedLeaves(margin, perspectiveFitMode);
    }

    /// <summary>Zooms the camera in order to fit the SelectedItem array in the viewports.</summary>
    /// <param name="items">SelectedItem array</param>
    public virtual void ZoomFit(IList<SelectedItem> items)
    {      
      this.ZoomFit(items, this.GetZoomSettings().FitMargin);
    }

    /// <summary>
    /// Zooms the camera in order to fit the SelectedItem array in the viewports using the specified margin.
    /// </summary>
    /// <param name="items">SelectedItem array</param>
    /// <param name="margin">percentage margin</param>
    public virtual void ZoomFit(IList<SelectedItem> items, int margin)
    {
      GetViewports()[GetActiveViewportIndex()].ZoomFit(items, margin);
    }

    /// <summary>
    /// Zooms the camera in order to fit the SelectedItem array in the Viewports using the specified margin.
    /// </summary>
    /// <param name="items">SelectedItem array</param>
    /// <param name="margin">percentage margin</param>
    /// <param name="perspectiveFitMode">fit mode useful for perspective viewing</param>
    public virtual void ZoomFit(IList<SelectedItem> items, int margin, Camera.perspectiveFitType perspectiveFitMode)
    {
      GetViewports()[GetActiveViewportIndex()].ZoomFit(items, margin, perspectiveFitMode);
    }

    #endregion VIEW METHODS - CAMERA MOVEMENT
    #region VIEW METHODS - CAMERA MOVEMENT SIMPLIFIED

    ///<summary>Camera zoom window.</summary>
    ///<param name="p1">First point of the rectangle with which to zoom.</param>
    ///<param name="p2">Second point of the rectangle with which to zoom.</param>
    public virtual void ZoomWindow(Point p1, Point p2)
    {
      GetViewports()[GetActiveViewportIndex()].qan(this, p1, p2, this.AnimateCamera);
    }

    #endregion VIEW METHODS - CAMERA MOVEMENT SIMPLIFIED

    #region RESIZE and LOST FOCUS

    internal bool IsSelectionSuspended()
    {
		return isViewChangeEnabled;
    }

    internal void SetSelectionSuspended(bool value)
    {
		isViewChangeEnabled = value;
    }

    private bool IsSelectionActive()
    {
		return !IsSelectionSuspended();
    }

    internal void SuspendSelection()
    {
		SetSelectionSuspended(true);
    }

    #endregion RESIZE and LOST FOCUS

    #region VIEW METHODS - CAMERA POSITIONING

    /// <summary>
    /// Sets the specified view.
    /// </summary>
    /// <param name="view">View to set.</param>
    public void SetView(viewType view)
    {
      CheckViewports();

      GetViewports()[GetActiveViewportIndex()].SetView(view);
    }

    /// <summary>
    /// Sets the specified view.
    /// </summary>
    /// <param name="view">View to set.</param>
    /// <param name="fit">If true, fits the scene.</param>
    /// <param name="animate">If true, animates the camera.</param>
    public void SetView(viewType view, bool fit, bool animate)
    {
      this.SetView(view, fit, animate, this.GetZoomSettings().FitMargin);
    }

    /// <summary>
    /// Sets the specified view.
    /// </summary>
    /// <param name="view">View to set.</param>
    /// <param name="fit">If true, fits the scene.</param>
    /// <param name="animate">If true, animates the camera.</param>
    /// <param name="margin">The fit margin.</param>
    /// <param name="selectedOnly">If fit is true, fits only the selected entities (if the scene has any selected entity), else fits all the entities.</param>
    public void SetView(viewType view, bool fit, bool animate, int margin, bool selectedOnly = false)
    {
      CheckViewports();

      GetViewports()[GetActiveViewportIndex()].SetView(view, fit, animate, margin, selectedOnly, 0);
    }

    /// <summary>
    /// Sets the specified view.
    /// </summary>
    /// <param name="rotation">Orientation.</param>
    /// <param name="target">Target point.</param>
    /// <param name="distance">Distance of the camera from the target.</param>
    /// <param name="zoomFactor">Zoom factor.</param>
    public void SetView(Quaternion rotation, Point3D target, double distance, double zoomFactor)
    {
      CheckViewports();

      GetViewports()[GetActiveViewportIndex()].SetView(rotation, target, distance, zoomFactor, this.AnimateCamera);
    }

    /// <summary>
    /// Sets the specified view.
    /// </summary>
    /// <param name="rotation">Orientation.</param>
    /// <param name="target">Target point.</param>
    /// <param name="distance">Distance of the camera from the target.</param>
    /// <param name="zoomFactor">Zoom factor.</param>
    /// <param name="animate">If true, animates the camera.</param>
    public void SetView(Quaternion rotation, Point3D target, double distance, double zoomFactor, bool animate)
    {
      CheckViewports();

      GetViewports()[GetActiveViewportIndex()].SetView(rotation, target, distance, zoomFactor, animate);
    }

    /// <summary>
    /// Saves current camera position and orientation into the ViewportLayout.SavedViews list.
    /// </summary>
    public void SaveView()
    {
      CheckViewports();

      GetViewports()[GetActiveViewportIndex()].SavedViews.Save();
    }

    /// <summary>
    /// Sets current view with previously saved view stored in ViewportLayout.SavedViews property.
    /// </summary>
    public void PreviousView()
    {
      CheckViewports();

      GetViewports()[GetActiveViewportIndex()].SavedViews.Previous();
    }

    /// <summary>
    /// Sets current view with next saved view in ViewportLayout.SavedViews property.
    /// </summary>
    public void NextView()
    {
      CheckViewports();

      GetViewports()[GetActiveViewportIndex()].SavedViews.Next();
    }

    /// <summary>  
    /// If true, animates the camera in the commands that change its position or orientation.
    /// </summary>
    [Category("Environment")]
    [Description("If true, animates the camera in the commands that change its position or orientation.")]
    public bool AnimateCamera
    {
      get
      {
        return this.animateCamera;
      }
      set
      {
        this.animateCamera = value;
      }
    }

    private bool GetAnimateCamera()
    {
		return this.AnimateCamera;
    }

    private void DisableAnimateCamera()
    {
		this.AnimateCamera = false;
    }

    /// <summary>
    /// Gets or sets the duration of the fly in ms of the camera during animations.
    /// </summary>
    [Category("Environment")]
    [Description("Gets or sets the duration of the camera animation.")]
    public int AnimateCameraDuration
    {
      get
      {
        return this.animateCameraDuration;
      }
      set
      {
        this.animateCameraDuration = value;
      }
    }

    private bool IsAnimateCameraDurationChanged()
    {
		// 300 ms is the default. Any other value counts as changed and is restored by the reset.
		return this.AnimateCameraDuration != 300;
    }

    private void ResetAnimateCameraDuration()
    {
		this.AnimateCameraDuration = 300;
    }

    #endregion

    //###############################################################################################################
    //######################################## OVERRIDDEN METHOD ####################################################
    //###############################################################################################################

    #region OVERRIDDEN METHOD

    protected override void OnDoubleClick(EventArgs e)
    {
      // ensures that the cursor is released.
      ClipCursor(System.Drawing.Rectangle.Empty);

      if (this.multiTouchController != null && this.multiTouchController.IsManipulationEnabled())
        if (this.doubleClickHandler != null)
          this.doubleClickHandler(this, (System.Windows.Forms.MouseEventArgs)e);

      base.OnDoubleClick(e);
    }

    internal void RaiseMouseEvent(System.Windows.Forms.MouseEventArgs e)
    {
      if (this.multiTouchController != null && this.multiTouchController.IsManipulationEnabled())
        if (this.mouseEventHandler != null)
          this.mouseEventHandler(this, e);
    }

    #endregion OVERRIDDEN METHOD
    #region SELECTION METHODS

    /// <summary>
    /// Returns true if multiple selection is enabled or the CTRL key is pressed.
    /// </summary>
    internal bool IsMultiSelectKeyPressed()
    {
      // Only the Control bit is tested, so Ctrl held with Shift or Alt still counts.
      return (this.MultipleSelection || (Keyboard.Modifiers & (System.Windows.Input.ModifierKeys.Control)) == System.Windows.Input.ModifierKeys.Control);
    }

    /// <summary>
    /// Handles the assignment of the selection
    /// </summary>
    /// <param name="mb">Mouse button used (left/right).</param>
    private void SelectOnMouseButton(System.Windows.Forms.MouseButtons mb)
    {
				ProcessMouseSelection(mb, Rectangle.Empty);
    }

    /// <summary>
    /// Handles the assignment of the selection.
    /// </summary>
    /// <param name="mb"></param>
    /// <param name="boundsToReuse"></param>
    internal void ProcessMouseSelection(System.Windows.Forms.MouseButtons mb, System.Drawing.Rectangle boundsToReuse)
    {
			Viewport activeVp = GetViewports()[GetActiveViewportIndex()];

			// Only the left and right buttons select; others change nothing and skip the repaint.
			if (mb == System.Windows.Forms.MouseButtons.Left || mb == System.Windows.Forms.MouseButtons.Right)
			{
				if (IsSelectByPickAction())
				{
					bool isMultipleSelection = IsMultiSelectKeyPressed();

					// Creates the argument to be passed to the SelectionChanged event.
					Environment.SelectionChangedEventArgs scEvent = new Environment.SelectionChangedEventArgs(this);

					// Earlier selections are collected and cleared before hit testing. A pick that
					// hits nothing then still reports what was deselected.
					PrepareSelectionChange(isMultipleSelection, activeVp, scEvent, false);

					// Label picking goes on even with no entities, because labels belong to the
					// viewport.
					if (this.EntityList.Count > 0 || this.currentAction == actionType.SelectVisibleByPickLabel)
					{
						Point loc_p1;
						System.Drawing.Size loc_cur;
						Point loc_p2;
						GetSelectionRectangle(out loc_p1, out loc_p2, out loc_cur);

						// Pick actions replace the dragged size with a square of PickBoxSize
						// pixels around the cursor.
						if (this.currentAction == actionType.SelectByPick || this.currentAction == actionType.SelectVisibleByPickLabel || this.currentAction == actionType.SelectVisibleByPick || this.currentAction == actionType.SelectVisibleByPickDynamic)
						{
							loc_cur.Width = this.PickBoxSize;
							loc_cur.Height = this.PickBoxSize;
						}

						actionType actionModeCopy = this.currentAction;

						switch (actionModeCopy)
						{
							case actionType.SelectByPick:
								{
									// An empty rectangle means no caller bounds, so the screen
									// rectangle is built from the pick point.
									if (boundsToReuse.IsEmpty)
									{
										boundsToReuse = ToScreenRectangle(activeVp, loc_p1, loc_cur, true);
									}

									actionModeCopy = this.currentAction;
									switch (actionModeCopy)
									{
										case actionType.SelectByPick:
											ProcessSelection(boundsToReuse, true, isMultipleSelection, scEvent, true);
											this.RaiseSelectionChanged(scEvent);
											break;
									}

								}
								break;
							#region SelectVisibleByPick...
							case actionType.SelectVisibleByPick:
							case actionType.SelectVisibleByPickDynamic:
							case actionType.SelectVisibleByPickLabel:
								{
									if (boundsToReuse.IsEmpty)
									{
										boundsToReuse = ToScreenRectangle(activeVp, loc_p1, loc_cur, true);
									}

									actionModeCopy = this.currentAction;
									switch (actionModeCopy)
									{
										case actionType.SelectVisibleByPick:
										case actionType.SelectVisibleByPickDynamic:
											ProcessSelectionVisibleOnly(boundsToReuse, true, isMultipleSelection, scEvent, true, false);
											this.RaiseSelectionChanged(scEvent);
											break;
										// Label picks raise the viewport's label event instead of
										// SelectionChanged.
										case actionType.SelectVisibleByPickLabel:
											ProcessSelectionVisibleOnlyLabels(boundsToReuse, true, isMultipleSelection, scEvent, true);

											activeVp.FireLabelSelectionChanged(scEvent);
											break;
									}

								}
								break;
								#endregion								
						}
					}

					// A repaint runs after every pick action so that cleared highlights disappear
					// even when nothing new is picked.
					Invalidate();
				}
			}
    }

    // Resets the selected status for all entities in the Entities list (including entities within block references) and for all entities inside Block objects, adding an
    // element to the removed item list of the specified SelectionChangedEventObject object for each entity tht was selected.
    private void PrepareSelectionChange(bool isMultipleSelection, Viewport activeVp, Environment.SelectionChangedEventArgs scEvent, bool skipOpaquesIfTranslucentFound)
    {
      // Gather all the selectable items that I'm going to deselect.
      List<Environment.SelectedItem> removedItems = new List<Environment.SelectedItem>();
      selectionStatusType selectionStatus = Environment.SelectionState.PersistenceToStatus(skipOpaquesIfTranslucentFound);

      // With multiple selection the existing selection stays, and RemovedItems is an empty list.
      if (!isMultipleSelection)
      {
        if (this.ActionMode == actionType.SelectVisibleByPickLabel)
        {
          foreach (devDept.Eyeshot.Control.Labels.Label label in activeVp.Labels)
          {
            if (label.myb.selectionState.HasFlag(selectionStatus))
              removedItems.Add(new SelectedItem(label));

            label.Selected = false;
          }
        }
        else
        {
          System.Collections.Generic.IList<Entity> entitiesList = this.EntityList;
          // Inside a block reference, the top block's entities take the place of the scene list.
          if (this.BlockReferenceStack != null && this.BlockReferenceStack.Count > 0)
            entitiesList = Blocks[this.BlockReferenceStack.Peek().BlockName].Entities;

          CollectSelectedEntities(entitiesList, selectionStatus, removedItems);

          // Selections inside every block definition are cleared too, as they can show through
          // block references.
          foreach (Block block in this.Blocks)
          {
            CollectSelectedEntities(block.Entities, selectionStatus, removedItems);
          }
        }

      }

      scEvent.RemovedItems = removedItems;
    }

    // Resets the selected status for all the entities of the given list.
    private static void CollectSelectedEntities(System.Collections.Generic.IList<Entity> entitiesList, selectionStatusType selectionStatus, List<SelectedItem> removedItems)
    {
      for (int i = 0; i < entitiesList.Count; i++)
      {
        Entity ent = entitiesList[i];
		if (ent.GetSelectionInfo().selectionState.HasFlag(selectionStatus))
		{
			removedItems.Add(new SelectedItem(ent));
		}
        CollectSelectedInfoItems(selectionStatus, ent, ent.GetSelectionInfoList(), removedItems);
		if (ent is Mesh)
		{
			CollectSelectedSubItems(selectionStatus, ent, ((Mesh)ent).kdq(), removedItems);
		}

        // The per-instance info is kept while any instance is still selected, so other instances
        // keep their state.
        if (!((ISelectableItem)ent).IsAnyInstanceSelected())
        {
          ent.GetSelectionInfoList().Clear();
        }

		// The flag is cleared only after the entity and its sub-items have been recorded.
		ent.GetSelectionInfo().selectionState.ClearFlag(selectionStatus);
      }
    }

    // Resets the selected status for all the sub-items of the given list.
    private static void CollectSelectedInfoItems(selectionStatusType selectionStatus, Entity ent, List<Environment.SelectionInfoItem> selectionItemInfos, List<SelectedItem> removedItems)
    {
      for (int i = 0; i < selectionItemInfos.Count; i++)
      {
        if (selectionItemInfos[i].selectionState.HasFlag(selectionStatus))
        {
          removedItems.Add(new SelectedItem(selectionItemInfos[i].Parents, ent));
		  selectionItemInfos[i].selectionState.ClearFlag(selectionStatus);
        }
      }
    }

    // Collects the selected sub-sub-items of the given list.
    private static void CollectSelectedSubItems(selectionStatusType selectionStatus, Entity ent, List<Environment.SelectionInfoSubItems> selectionSubItemsInfos, List<SelectedItem> removedItems)
    {
      for (int i = 0; i < selectionSubItemsInfos.Count; i++)
      {
        Environment.SelectionState[] subItemInfos = selectionSubItemsInfos[i].subItems;
        if (subItemInfos != null)
        {
          for (int j = 0; j < subItemInfos.Length; j++)
          {
			// Each selected sub-item adds one entry with the same parents, so one parent can
			// appear more than once. Flags are not cleared here.
			if (subItemInfos[j].HasFlag(selectionStatus))
			{
				removedItems.Add(new SelectedItem(selectionSubItemsInfos[i].Parents, ent));
			}
          }
        }
      }
    }
    
    // Collects the selected sub-sub-items of the given list.
    private static void CollectSelectedSubItems(selectionStatusType selectionStatus, Entity ent, List<Environment.SelectionInfoSubItemsArray> selectionSubItemsInfos, List<SelectedItem> removedItems)
    {
      for (int i = 0; i < selectionSubItemsInfos.Count; i++)
      {
				int i2;
				int j;
				Environment.SelectionState[] subItemInfosArray;
		Environment.SelectionState[][] subItemInfos = selectionSubItemsInfos[i].GetSubItemArrays();
		// Each array may be null, and null arrays are skipped.
		for (i2 = 0; i2 < subItemInfos.GetLength(0); i2++)
		{
        subItemInfosArray = subItemInfos[i2];
        if (subItemInfosArray != null)
        {
          for (j = 0; j < subItemInfosArray.Length; j++)
          {
			if (subItemInfosArray[j].HasFlag(selectionStatus))
			{
				removedItems.Add(new SelectedItem(selectionSubItemsInfos[i].Parents, ent));
			}
          }
        }
		}
      }
    }

    #endregion SELECTION METHODS

  }
}
