using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Serialization;
using Point = System.Drawing.Point;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// It is the workspace definition. Every master page must inherit this class, not the control.
	/// </summary>
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
        #region Save methods

        /// <summary>
        /// Writes the image to the specified file.
        /// </summary>
        /// <param name="drawScaleFactor">Scale of the drawing</param>
        /// <param name="filePath">File path (e.g. filePath = "C:\\Temp\\screenShot.png").</param>
        /// <param name="format">Format of the image</param>
        /// <param name="drawBackground">True to draw the backgroundo, False to draw a transparent background</param>
        /// <param name="hdwAcceleration">Enables hardware acceleration (do not disable without a valid motivation)</param>
        public void WriteToFileRaster(float drawScaleFactor, string filePath, ImageFormat format, bool drawBackground, bool hdwAcceleration = true)
		{
			// A line weight factor of 0 is passed as the default.
			WriteToFileRaster(drawScaleFactor, 0, filePath, format, drawBackground, hdwAcceleration);
		}

		/// <summary>
		/// Writes the image to the specified file.
        /// </summary>
        /// <param name="drawScaleFactor">Scale of the drawing</param>
        /// <param name="lineWeightFactor">Corrects the linewidth, use it to obtain a crisper/lighter image</param>
		/// <param name="filePath">File path (e.g. filePath = "C:\\Temp\\screenShot.png").</param>
		/// <param name="format">Format of the image</param>
		/// <param name="drawBackground">True to draw the backgroundo, False to draw a transparent background</param>        
        /// <param name="hdwAcceleration">Enables hardware acceleration (do not disable without a valid motivation)</param>
        public void WriteToFileRaster(float drawScaleFactor, float lineWeightFactor, string filePath, ImageFormat format, bool drawBackground, bool hdwAcceleration = true)
		{
            Viewport viewport = GetActiveViewport();
            viewport.WriteToFileRaster(drawScaleFactor, lineWeightFactor, filePath, format, drawBackground, hdwAcceleration);
        }

		/// <summary>
		/// Writes the image to the specified file.
		/// </summary>
		/// <param name="fit">True to fit the screen, False to obtain a camera with the same settings of the current view.</param>
		/// <param name="filePath">File path (e.g. filePath = "C:\\Temp\\screenShot.eps").</param>
		/// <param name="async">Whether to make the process async or to run it synchronously to the thread that calls the method.</param>
		public void WriteToFileVector(bool fit, string filePath, bool @async = true)
		{
			EnsureViewports();

			Pen penSil = new(Color.Black, 3);
            Pen penEdge = new(Color.Black, 1);
			Pen penWire = new(Color.Black, 1);
			// The fit flag picks the hidden-lines mode: true gives Shading and false gives
			// WireFrame. The pens set the silhouette width to 3 and the edge and wire widths to 1.
			HiddenLinesViewOnFile hlvof = new(new HiddenLinesViewSettingsEx(GetActiveViewport(), this, fit ? hiddenLinesViewType.Shading : hiddenLinesViewType.WireFrame, null)
			{
				PenSilhouette = penSil,
				PenEdge = penEdge,
				PenWire = penWire
			}, filePath);


			// With async true the export is queued on the work manager and this returns at once.
			// Otherwise it blocks the calling thread until the file is written.
			if (@async)
				StartWork(hlvof);
			else
				DoWork(hlvof);
		}
        #endregion

        #region Animation
        internal void StartAnimation()
        {
            // The timer is created only once. Calling this again while animating does not apply a
            // new interval.
            if (RedrawTimer == null)
                RedrawTimer = new System.Threading.Timer(OnAnimationTimerTick, null, 0, GetAnimationInterval());

            // When fast transparency is in use, the flattened tree is cleared as the animation
            // starts.
            if (UseFastTransparency())
                ClearFlattenedTree(false);
        }

        internal bool IsAnimating()
        {
            return RedrawTimer != null;
        }

        internal void StartAnimation(int durationMilliseconds)
        {
            SetAnimationInterval(durationMilliseconds);
            StartAnimation();
        }

        internal void StartAnimation(int durationMilliseconds,int animationTickCount)
        {
            // A count of zero or less keeps whatever limit was already set.
            if (animationTickCount > 0)
            {
                WorkCount = animationTickCount;
            }
            StartAnimation(durationMilliseconds);
        }

        internal void StopAnimation(bool doNotUpdate)
        {
            // Uses the same lock as the tick handler, so a tick never animates entities while the
            // timer is being disposed.
            lock (WorkState)
            {
                if (RedrawTimer != null)
                {
                    RedrawTimer.Dispose();
                    RedrawTimer = null;
                }

                WorkCount = -1;
                SetAnimationElapsed(0);

                if (!doNotUpdate)
                    Invalidate();
            }
        }

        // Ticks added to the elapsed count at each animation tick, and milliseconds between ticks.
        private int animationStep;
        private int animationInterval;

        internal int GetAnimationStep()
        {
            return animationStep;
        }

        internal void SetAnimationStep(int value)
        {
            animationStep = value;
        }

        internal int GetAnimationInterval()
        {
            return animationInterval;
        }

        internal void SetAnimationInterval(int durationMilliseconds)
        {
            animationInterval = durationMilliseconds;
        }

        internal int GetAnimationElapsed()
        {
            return WorkRetryCount;
        }

        internal void SetAnimationElapsed(int value)
        {
            WorkRetryCount = value;
        }

        /// <summary>
        /// Animation timer handler.
        /// </summary>
#pragma warning disable CA1801
        protected virtual void OnAnimationTimerTick(object stateInfo)
#pragma warning restore CA1801
        {
            // Elapsed time advances before the limit check. With a limit of 1000 and a step of
            // 300, the tick that reaches 1200 stops the animation without animating that frame.
            SetAnimationElapsed(GetAnimationElapsed() + GetAnimationStep());

            // A WorkCount of zero or less means the animation has no end. StopAnimation resets it
            // to -1.
            if (WorkCount > 0 && GetAnimationElapsed() > WorkCount)
            {
                StopAnimation(InvokeRequired);
                if (InvokeRequired)
                    BeginInvoke(new Action(Invalidate));
                return;
            }

            lock (WorkState)
            {
                // The timer callback runs on a thread-pool thread, so StopAnimation may have run
                // between the check above and taking the lock. This re-check stops entities from
                // being animated after the stop.
                if (RedrawTimer == null) return; //If timer has been stopped and disposed return

                foreach (devDept.Eyeshot.Block b in Blocks)
                    foreach (Entity e in b.Entities)
                    {
                        e.Animate(GetAnimationElapsed());
                    }

                foreach (devDept.Eyeshot.Block registered in GetBlockCollection())
                {
                    foreach (Entity ent in registered.Entities)
                    {
                        ent.Animate(GetAnimationElapsed());
                    }
                }

            }

            // Invalidate is marshalled to the UI thread when the tick arrives from the timer
            // thread.
            if (InvokeRequired)
                BeginInvoke(new Action(Invalidate));
            else
                Invalidate();
        }
        #endregion

        #region Clipboard methods

        /// <summary>
        /// Copies an image of this control to the clipboard with the specified size.
        /// </summary>
        /// <param name="bitmapSize">Size of the bitmap object</param>
        public void CopyToClipboardRaster(Size bitmapSize)
		{
			CopyToClipboardRaster(bitmapSize, true, true);
		}

		/// <summary>
		/// Copies an image of this control to the clipboard with the specified size 
		/// </summary>
		/// <param name="bitmapSize">Size of the bitmap object</param>
		/// <param name="drawBackground">True to draw the backgroundo, False to draw a transparent background</param>		
        /// <param name="hdwAcceleration">Enables hardware acceleration (do not disable without a valid motivation)</param>
        public void CopyToClipboardRaster(Size bitmapSize, bool drawBackground, bool hdwAcceleration = true)
        {
            CopyToClipboardRaster(bitmapSize, 0, drawBackground, hdwAcceleration);
        }

		/// <summary>
		/// Copies an image of this control to the clipboard with the specified size 
		/// </summary>
		/// <param name="bitmapSize">Size of the bitmap object</param>
		/// <param name="lineWeightFactor">Corrects the linewidth, use it to obtain a crisper/lighter image</param>
		/// <param name="drawBackground">True to draw the backgroundo, False to draw a transparent background</param>		
        /// <param name="hdwAcceleration">Enables hardware acceleration (do not disable without a valid motivation)</param>
        public void CopyToClipboardRaster(Size bitmapSize, float lineWeightFactor, bool drawBackground, bool hdwAcceleration = true)
        {
            // The bitmap is disposed once it has been passed to the clipboard.
            Bitmap bitmap = RenderToBitmap(bitmapSize, lineWeightFactor, drawBackground, hdwAcceleration);

            Clipboard.SetImage(bitmap);
            bitmap.Dispose();
        }

        /// <summary>
        /// Copies a raster image of this control to the clipboard.
        /// </summary>
        public void CopyToClipboardRaster()
		{
			CopyToClipboardRaster(1);
		}

		/// <summary>
		/// Copies an image of this control to the clipboard with a specific scale.
		/// </summary>
		/// <param name="drawScale">scale of the image</param>
		public void CopyToClipboardRaster(float drawScale)
		{
			CopyToClipboardRaster(drawScale, 0);
		}

		/// <summary>
		/// Copies an image of this control to the clipboard with a specific scale and line width factor.
		/// </summary>
		/// <param name="drawScale">scale of the image</param>
		/// <param name="lineWeightFactor">Corrects the linewidth, use it to obtain a crisper/lighter image</param>
		public void CopyToClipboardRaster(float drawScale, float lineWeightFactor)
		{
			GetActiveViewport().CopyToClipboardRaster(drawScale, lineWeightFactor, true, true);
		}

		/// <summary>
		/// Copies a vector image of the top view of this control to the clipboard.
		/// </summary>
		/// <param name="fit">True to fit the screen, False to obtain a camera with the same settings of the current view.</param>
		public void CopyToClipboardVector(bool fit)
		{
			EnsureViewports();

			Pen penSil = new(Color.Black, 3);
            Pen penEdge = new(Color.Black, 1);
			Pen penWire = new(Color.Black, 1);
			HiddenLinesViewOnClipboard hlvoc = new(new HiddenLinesViewSettingsEx(GetActiveViewport(), this, fit ? hiddenLinesViewType.Shading : hiddenLinesViewType.WireFrame, null)
			{
				PenSilhouette = penSil,
				PenEdge = penEdge,
				PenWire = penWire
			});

			// The clipboard vector copy is always queued and never runs synchronously.
			StartWork(hlvoc);
		}
        #endregion

        #region MakeLoop
        /// <summary>
        /// Makes a closed loop of points from a list of curves.
        /// </summary>
        /// <param name="curveList"></param>
        /// <param name="startIndex"></param>
        /// <param name="chordalError"></param>
        /// <param name="reverse"></param>
        /// <returns>A collection of points.</returns>
		[Obsolete("Use Mesh.CreatePlanar() method instead.")]
		public static Point3D[] MakeLoop(IList<ICurve> curveList, int startIndex, double chordalError, bool reverse)
		{
			return BuildLoop(curveList, startIndex, chordalError, LoopSamplingMode.Standard, reverse);
		}

		internal static Point3D[] BuildLoop(IList<ICurve> curveList, int startIndex, double chordalError, LoopSamplingMode co, bool reverse)
		{
			ICurve[] ent = null;
			// Both modes order the curves the same way; only the sampling below differs.
			if (co == LoopSamplingMode.Standard)
				ent = OrderCurvesIntoLoop(curveList, startIndex);
			else
				ent = OrderCurvesIntoLoop(curveList, startIndex);

			List<Point3D> pts = new();
			foreach (ICurve ic in ent)
			{
				Point3D[] dev;
				// Standard mode regenerates each curve with chordalError as a tolerance. The other
				// mode treats the value as a sampling length.
				if (co == LoopSamplingMode.Standard)
					dev = GetCurveVertices(chordalError, ic);
				else
					dev = SampleCurveByLength(chordalError, ic);

				pts.AddRange(dev);
			}

			// Repeats the first point so the returned loop is explicitly closed. Reversing
			// afterwards keeps the first and last points equal.
			pts.Add(pts[0]);

			if (reverse)
				pts.Reverse();

			return pts.ToArray();
		}

		private static ICurve[] OrderCurvesIntoLoop(IList<ICurve> curveList, int startIndex)
		{
			// Bounding box of all curves. It only sets the scale of the join tolerance below, and
			// the curves themselves are not changed.
			Point3D min = Point3D.MaxValue;
			Point3D max = Point3D.MinValue;

			foreach (ICurve ent in curveList)
			{
				foreach (Point3D v in ((Entity)ent).EstimateBoundingBox(null, null))
				{
					if (v.X < min.X)
						min.X = v.X;
					if (v.X > max.X)
						max.X = v.X;

					if (v.Y < min.Y)
						min.Y = v.Y;
					if (v.Y > max.Y)
						max.Y = v.Y;

					if (v.Z < min.Z)
						min.Z = v.Z;
					if (v.Z > max.Z)
						max.Z = v.Z;
				}
			}

			double diag = new Size3D(min, max).Diagonal;

			List<ICurve> chainedCurve = new();

			// prepares a linkedlist that don't contain the starting curve.
			LinkedList<ICurve> temp = new();
			// The start curve is kept out of the search ring, so it is only ever the first element
			// of the chain.
			for (int i = 0; i < curveList.Count; i++)
			{
				if (i != startIndex)
					temp.AddLast(curveList[i]);
			}

			// find next entity by comparing endpoints.
			if (curveList[startIndex] == null)
				throw new ArgumentException("List cannot contain null elements.", nameof(curveList));
			// startIndex must be a valid index into curveList. The chain always begins with this
			// curve in its stored direction.
			ICurve next = curveList[startIndex];
			Point3D endPoint = next.EndPoint;

			chainedCurve.Add(next);

			LinkedListNode<ICurve> lastCheck = temp.First;
			// Counts consecutive curves that failed to join. It resets on every join, so exceeding
			// the remaining count means a whole lap of the ring found no match and the chain ends.
			int circularCounter = 0;
			while (lastCheck != null)
			{
				next = lastCheck.Value;
				if (next == null)
					throw new ArgumentException("List cannot contain null elements.", nameof(curveList));
				Point3D lineStart = next.StartPoint;
				Point3D lineEnd = next.EndPoint;

				// Distances are divided by the bounding-box diagonal, so the 0.001 join tolerance
				// scales with the model. For example, a diagonal of 200 units accepts endpoint
				// gaps below 0.2 units.
				double d = Point3D.Distance(lineStart, endPoint) / diag;
				double d2 = Point3D.Distance(lineEnd, endPoint) / diag;

				if (d < 0.001)
				{
					endPoint = lineEnd;

					chainedCurve.Add(next);
					// Take the successor before removing the node, because a removed node can no
					// longer step through the list.
					LinkedListNode<ICurve> n = Utility.CircularNext(lastCheck);
					temp.Remove(lastCheck);
					lastCheck = n;
					circularCounter = 0;
				}
				else if (d2 < 0.001)
				{
					endPoint = lineStart;
					// This reverses the caller's curve in place, so the input list comes back with
					// this curve's direction flipped.
					next.Reverse();

					chainedCurve.Add(next);
					LinkedListNode<ICurve> n = Utility.CircularNext(lastCheck);
					temp.Remove(lastCheck);
					lastCheck = n;
					circularCounter = 0;
				}
				else
				{
					// Move the pointer to the next position
					lastCheck = Utility.CircularNext(lastCheck);
				}

				// Curves that never touch the chain are left out of the result, so the result can
				// hold fewer curves than the input.
				if (lastCheck == null || circularCounter > temp.Count || temp.Count == 0)
					break;

				circularCounter++;
			}

			return chainedCurve.ToArray();
		}

		private static Point3D[] GetCurveVertices(double chordalError, ICurve curve)
		{
			Entity ent = (Entity)curve;
			ent.Regen(new RegenParams(chordalError));
			Point3D[] verts = new Point3D[ent._vertices.Length];
			Array.Copy(ent._vertices, verts, ent._vertices.Length);
			// Drops the last vertex because it coincides with the next curve's first vertex. The
			// copy keeps the trim from touching the entity's own vertex array.
			Array.Resize(ref verts, verts.Length - 1);

			return verts;
		}

		private static Point3D[] SampleCurveByLength(double chordalLength, ICurve curve)
		{
			Point3D[] points = null;

			// Types are matched exactly, so a subclass of Line, Circle or Arc falls through to the
			// exception.
			if (curve.GetType() == typeof(Line))
			{
				Line ln = (Line)curve;
				points = ln.GetPointsByLength(chordalLength);
			}
			else if (curve.GetType() == typeof(Circle))
			{
				Circle cir = (Circle)curve;
				points = cir.GetPointsByLength(chordalLength);
			}
			else if (curve.GetType() == typeof(Arc))
			{
				Arc arc = (Arc)curve;
				// Arc is sampled through its Circle base.
				points = ((Circle)arc).GetPointsByLength(chordalLength);
			}
			else
			{
				throw new EyeshotException("Error: null curve definition");
			}

			// Same trim as for the regenerated vertices, so joined curves do not repeat a shared
			// point.
			Array.Resize(ref points, points.Length - 1);

			return points;
		}
		#endregion

		#region ViewChanged
        /// <summary>
        /// Occurs when the SetView is called. 
        /// </summary>
        [Description("Occurs when the SetView is called.")]
		[Category("Workspace")]
		public event ViewChangedEventHandler ViewChanged
		{
			add { ViewChangedHandler += value; }
			remove { ViewChangedHandler -= value; }
		}

		internal void RaiseViewChanged(IViewport viewport, viewType viewType)
		{
			if (ViewChangedHandler != null)
				ViewChangedHandler(viewport, new ViewChangedEventArgs(viewType));
		}
		#endregion

		#region Selection

		#region Events
        /// <summary>
        /// Occurs when entity selection has changed. 
        /// </summary>
        [Description("Occurs when entity selection has changed.")]
		[Category("Workspace")]
		public event SelectionChangedEventHandler SelectionChanged
		{
			add { selectionChangedHandler += value; }
			remove { selectionChangedHandler -= value; }
		}
		#endregion
		#endregion

		#region Zoom methods
		/// <summary>
		/// Scales the drawing so that it fits the screen.
		/// </summary>
		public virtual void ZoomFit()
		{
			ZoomFit(GetActiveViewport().Zoom.FitMargin);
		}

		/// <summary>
		/// Scales the drawing so that it fits the screen.
		/// </summary>
		/// <param name="margin">Size of the fit margins in pixels.</param>
		public virtual void ZoomFit(int margin)
		{
			// Fitting everything wraps the whole scene in one parent block reference. This is not
			// a viewport-specific fit, unlike the overload that takes an entity list.
			ZoomFitEntities(new List<Entity>() { CreateParentBlockReference() }, false, margin, AnimateCamera, false);
		}

		/// <summary>
		/// Scales the drawing so that it fits the screen.
		/// </summary>
		/// <param name="selectedOnly">true to zoom on selected items; otherwise zoom on everything.</param>
		public virtual void ZoomFit(bool selectedOnly)
		{
			ZoomFit(selectedOnly, GetActiveViewport().Zoom.FitMargin);
		}

		/// <summary>
		/// Scales the drawing so that it fits the screen.
		/// </summary>
		/// <param name="selectedOnly">true to zoom on selected items; otherwise zoom on everything.</param>
		/// <param name="margin">Size of the fit margins in pixels.</param>
		public virtual void ZoomFit(bool selectedOnly, int margin)
		{
			ZoomFitEntities(new List<Entity>() { CreateParentBlockReference() }, selectedOnly, margin, AnimateCamera, false);
		}

		/// <summary>
		/// Scales the specified entities so that they fit the screen.
		/// </summary>
		/// <param name="entList">List of entities to fit</param>
		/// <param name="selectedOnly">true to zoom on selected items only; otherwise zoom on everything.</param>
		public virtual void ZoomFit(IList<Entity> entList, bool selectedOnly)
		{
			ZoomFit(entList, selectedOnly, GetActiveViewport().Zoom.FitMargin);
		}

		/// <summary>
		/// Scales the specified entities so that they fit the screen.
		/// </summary>
		/// <param name="entList">List of entities to fit</param>
		/// <param name="selectedOnly">true to zoom on selected items only; otherwise zoom on everything.</param>
		/// <param name="margin">Size of the fit margins in pixels.</param>
		public virtual void ZoomFit(IList<Entity> entList, bool selectedOnly, int margin)
		{
			ZoomFitEntities(entList, selectedOnly, margin, AnimateCamera, true);
		}

		private void ZoomFitEntities(IList<Entity> entList, bool selectedOnly, int margin, bool animate, bool isViewportSpecificFit)
		{
			Viewport vzero = GetActiveViewport();
			vzero.ZoomFit(entList, selectedOnly, vzero.Zoom.FitLabels, vzero.Zoom.PerspectiveFitMode, false, isViewportSpecificFit, margin, animate, true, false);
		}

		/// <summary>
		/// Scales the drawing so that only the largest elements of the drawing fit the screen.
		/// </summary>
		public virtual void ZoomFitSelectedLeaves()
		{
			ZoomFitSelectedLeaves(GetActiveViewport().Zoom.FitMargin);
		}

		/// <summary>
		/// Scales the drawing so that only the largest elements of the drawing fit the screen.
		/// </summary>
		/// <param name="margin">Size of the fit margins in pixels.</param>
		public virtual void ZoomFitSelectedLeaves(int margin)
		{
			ZoomFitSelectedLeaves(margin, GetActiveViewport().Zoom.PerspectiveFitMode);
		}

		/// <summary>
		/// Scales the drawing so that only the largest elements of the drawing fit the screen.
		/// </summary>
		/// <param name="margin">Size of the fit margins in pixels.</param>        
		/// <param name="perspectiveFitMode">Fit approach to use with perspective camera</param>
		public virtual void ZoomFitSelectedLeaves(int margin, Camera.perspectiveFitType perspectiveFitMode)
		{
			GetActiveViewport().ZoomFitSelectedLeaves(margin, perspectiveFitMode);
		}

		/// <summary>
		/// Zoom fit on a list of selected items
		/// </summary>
		/// <param name="items"></param>
		public virtual void ZoomFit(IList<SelectedItem> items)
		{
			ZoomFit(items, GetActiveViewport().Zoom.FitMargin);
		}

		/// <summary>
		/// Zoom fit on a list of selected items
		/// </summary>
		/// <param name="margin"></param>
		/// <param name="items"></param>
		public virtual void ZoomFit(IList<SelectedItem> items, int margin)
		{
			GetActiveViewport().ZoomFit(items, margin);
		}

		/// <summary>
		/// Zoom fit on a list of selected items
		/// </summary>
		/// <param name="margin"></param>
		/// <param name="items"></param>
		/// <param name="perspectiveFitMode"></param>
		public virtual void ZoomFit(IList<SelectedItem> items, int margin, Camera.perspectiveFitType perspectiveFitMode)
		{
			GetActiveViewport().ZoomFit(items, margin, perspectiveFitMode);
		}

		/// <summary>
		/// Zoom to a window.
		/// </summary>
		/// <param name="p1">A corner of the rectangle (es. (0,0) top left).</param>
		/// <param name="p2">The other corner of the rectangle (es. (width,heigth) bottom right).</param>
		public virtual void ZoomWindow(Point p1, Point p2)
		{
			GetActiveViewport().ZoomWindow(p1, p2, AnimateCamera);
		}
		#endregion

		#region Rotate
		internal bool GetSelectionSuspended()
		{
			return IsViewLocked;
		}

		internal void SetSelectionSuspended(bool value)
		{
			IsViewLocked = value;
		}

		private bool CanSelect()
		{
			return !GetSelectionSuspended();
		}

		internal void SuspendSelection()
		{
			SetSelectionSuspended(true);
		}
        #endregion

		#region Set View
		/// <summary>
		/// Sets the view to an axonometric or isometric view.
		/// </summary>
		/// <param name="view">Axonometric or isometric type of view.</param>
		public void SetView(viewType view)
		{
			EnsureViewports();

			GetActiveViewport().SetView(view);
		}

		/// <summary>
		/// Sets the view to an axonometric or isometric view.
		/// </summary>
		/// <param name="view">Axonometric or isometric type of view.</param>
		/// <param name="fit">If true, executes a zoom fit, if false, does not apply a change to the current scale of the camera.</param>
		public void SetView(viewType view, bool fit, bool animate)
		{
			SetView(view, fit, animate, GetActiveViewport().Zoom.FitMargin, false);
		}

		/// <summary>
		/// Sets the view to an axonometric or isometric view.
		/// </summary>
		/// <param name="view">Axonometric or isometric type of view.</param>
		/// <param name="fit">If true, executes a zoom fit, if false, does not apply a change to the current scale of the camera.</param>
		public void SetView(viewType view, bool fit, bool animate, int margin, bool selectedOnly = false)
		{
			EnsureViewports();

			// A trailing 0 is passed to the viewport's SetView.
			GetActiveViewport().SetView(view, fit, animate, margin, selectedOnly, 0);
		}

		/// <summary>
		/// Sets the view of the camera with specific parameters without fitting.
		/// </summary>
		/// <param name="rotation">rotation to apply</param>
		/// <param name="target">look at position to set</param>
		/// <param name="distance">distance from target (use this costruct for orthographic projection)</param>
		/// <param name="zoomFactor">zoom factor (scale of view, use this costruct for orthographic projection)</param>
		public void SetView(Quaternion rotation, Point3D target, double distance, double zoomFactor)
		{
			EnsureViewports();

			GetActiveViewport().SetView(rotation, target, distance, zoomFactor, AnimateCamera);
		}

		/// <summary>
		/// Sets the view of the camera with specific parameters without fitting.
		/// </summary>
		/// <param name="rotation">rotation to apply</param>
		/// <param name="target">look at position to set</param>
		/// <param name="distance">distance from target (use this costruct for orthographic projection)</param>
		/// <param name="zoomFactor">zoom factor (scale of view, use this costruct for orthographic projection)</param>
		/// <param name="animate">if true, animates the shift</param>
		public void SetView(Quaternion rotation, Point3D target, double distance, double zoomFactor, bool animate)
		{
			EnsureViewports();

			GetActiveViewport().SetView(rotation, target, distance, zoomFactor, animate);
		}
		#endregion

		#region Saved Views
		/// <summary>
		/// Save the current view
		/// </summary>
		public void SaveView()
		{
			EnsureViewports();

			GetActiveViewport().SavedViews.Save();
		}

		/// <summary>
		/// Previous stored view
		/// </summary>
		public void PreviousView()
		{
			EnsureViewports();

			GetActiveViewport().SavedViews.Previous();
		}

		/// <summary>
		/// Next stored view
		/// </summary>
		public void NextView()
		{
			EnsureViewports();

			GetActiveViewport().SavedViews.Next();
		}
		#endregion

		#region Animation
		/// <summary>
		/// If true, animates the camera in the commands that change its position or orientation.
		/// </summary>
		[Category("Workspace")]
		[Description("If true, animates the camera in the commands that change its position or orientation.")]
		public bool AnimateCamera
		{
			get { return IsSelectionVisible; }
			set { IsSelectionVisible = value; }
		}

		/// <summary>
		/// The default is false, so the property is serialized only when set to true.
		/// </summary>
		private bool ShouldSerializeAnimateCamera() { return AnimateCamera; }
		private void ResetAnimateCamera() { AnimateCamera = false; }

		private int animateCameraDuration = 300;

		/// <summary>
		/// Gets or sets the duration of the camera animation.
		/// </summary>
		[Category("Workspace")]
		[Description("Gets or sets the duration of the camera animation.")]
		public int AnimateCameraDuration
		{
			get { return animateCameraDuration; }
			set { animateCameraDuration = value; }
		}

		/// <summary>
		/// 300 is the default duration. It is serialized only when it differs from that value.
		/// </summary>
		private bool ShouldSerializeAnimateCameraDuration() { return AnimateCameraDuration != 300; }
		private void ResetAnimateCameraDuration() { AnimateCameraDuration = 300; }

        #endregion

        #region activities on mouse event
        /// <summary>
        /// Event raised when the user double-clicks on the control.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDoubleClick(EventArgs e)
		{
			// Prevent selection on double click.
			ClipCursor(Rectangle.Empty);

            // The event argument is cast to MouseEventArgs only when multi-touch is supported.
            if (MultiTouchHandler != null && MultiTouchHandler.IsSupported())
				RaiseMultiTouchDoubleClick((MouseEventArgs)e);

			base.OnDoubleClick(e);
		}

		/// <summary>
		/// Event raised when the user clicks on the control.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseClick(MouseEventArgs e)
		{
            if (MultiTouchHandler != null && MultiTouchHandler.IsSupported())
				CustomMouseDown?.Invoke(this, e);

			base.OnMouseClick(e);
		}

		internal bool IsMultiSelectModifier()
		{
			// Holding Control, and no other modifier, acts as multi-select.
			return MultipleSelection || ModifierKeys == Keys.Control;
		}

		internal void HandleSelectionClick(MouseButtons button, Rectangle? rect)
		{
			Rectangle r = rect == null ? Rectangle.Empty : rect.Value;
			Viewport viewport = GetActiveViewport();

			// Pick selection on mouse up when not moving camera.
			if (button == MouseButtons.Left || button == MouseButtons.Right)
			{
				if (IsSelectByPickAction())
				{
					bool isMulti = IsMultiSelectModifier();

					SelectionChangedEventArgs e = new();

					// Deselection runs before picking, so without the multi-select modifier the
					// previous selection is cleared first and reported in RemovedItems.
					CollectDeselectedItems(isMulti, viewport, e, false);

					// Label picking runs even on an empty scene, because labels are not entities.
					if (Entities.Count > 0 || currentAction == actionType.SelectVisibleByPickLabel)
					{
						GetSelectionBox(out Point startUnproj, out Point endUnproj, out Size viewSize);

						// Defines pickbox size
						if (currentAction == actionType.SelectByPick || currentAction == actionType.SelectVisibleByPickLabel || currentAction == actionType.SelectVisibleByPick || currentAction == actionType.SelectVisibleByPickDynamic)
						{
							viewSize.Width = PickBoxSize;
							viewSize.Height = PickBoxSize;
						}

						// A rectangle passed by the caller takes precedence over the one derived
						// from the selection box.
						if (r.IsEmpty)
							r = GetScreenRectangle(viewport, startUnproj, viewSize, true);

						switch (currentAction)
						{
							case actionType.SelectByPick:
								ProcessSelection(r, true, isMulti, e, true);
								EyeshotSelectionChanged(e);
								break;
							case actionType.SelectVisibleByPick:
							case actionType.SelectVisibleByPickDynamic:
								ProcessSelectionVisibleOnly(r, true, isMulti, e, true, false);
								EyeshotSelectionChanged(e);
								break;
							case actionType.SelectVisibleByPickLabel:
								ProcessSelectionVisibleOnlyLabels(r, true, isMulti, e, true);
								viewport.FireLabelSelectionChanged(e);
								break;
						}
					}

					Invalidate();
				}
			}
		}

		private void CollectDeselectedItems(bool isMulti, Viewport viewport, SelectionChangedEventArgs e, bool temporary)
		{
			selectionStatusType selFlag = SelectionInfo.GetSelectionStatus(temporary);
			List<SelectedItem> selectedItems = new();
			// With multi-select active nothing is deselected and RemovedItems is an empty list.
			if (!isMulti)
			{
				// Avoid reallocation changing collection.
				if (ActionMode == actionType.SelectVisibleByPickLabel)
				{
                    foreach (Labels.Label label in viewport.Labels)
                    {
						if (label._selectionInfo.SelectionInfo.IsFlagSet(selFlag))
							selectedItems.Add(new SelectedItem(label));
						// Every label is deselected, whether or not it held the flag being
						// checked.
						label.Selected = false;
                    }
                }
				else
				{
					foreach (Block b in Blocks)
					{
						// For drawing, if we are unselecting only items inside the working view
						// (like in a selection window), we must take care of original items and
						// only remove hatch items to deselect selected original, else everything
						// would be removed and selected original could not be later found.
						int startIndex = 0;
						// For a drawing's temporary selection inside a single out-of-scope view,
						// entities before hdlCount are skipped. This keeps the selected originals
						// so they can be found later.
						if (this is Drawing && selFlag == selectionStatusType.Temporary && b.referencesToMe.Count == 1)
						{
							if (b.referencesToMe.First() is VectorView vv && !vv.inScope)
								startIndex = vv.hdlCount;
						}

						CollectEntitySelection(b.Entities, selFlag, selectedItems, startIndex);
					}

					// Special case for drawing because hatches are not included in Blocks and selectedHdlSegments of a view can be not empty even if the view is not selected.
					if (selFlag == selectionStatusType.Permanent && this is Drawing)
					{
						foreach (Entity ent in Entities)
						{
							if (ent is Entities.VectorView view)
								view.selectedHdlSegments.Clear();
						}
					}
				}
			}

			e.RemovedItems = selectedItems;
		}

		private void CollectEntitySelection(IList<Entity> entities, selectionStatusType sstatus, List<SelectedItem> removed, int startIndex)
		{
			for (int i = startIndex; i < entities.Count; i++)
			{
				Entity p = entities[i];

				// Selection of the item.
				if (p._selectionInfo.SelectionInfo.IsFlagSet(sstatus))
				{
					removed.Add(new SelectedItem(p));
					p._selectionInfo.SelectionInfo.UnsetFlag(sstatus);
				}

				// Previous selection of instances
				CollectInstanceSelection(sstatus, p, p.InstanceSelectionInfo, removed);

				// Subitems.
                switch (p)
                {
                    case Entities.Mesh mesh:
                        CollectSubItemSelection(sstatus, p, mesh.FacesSelectionInfo, removed);
                        break;

                    case Entities.Solid solid:
                        CollectSubItemSelection(sstatus, p, solid.FacesSelectionInfo, removed);
                        break;

                    case Entities.Brep brep:
                        CollectSubItemSelection(sstatus, p, brep.FacesSelectionInfo, removed);
                        CollectSubItemSelection(sstatus, p, brep.InnerFacesSelectionInfo, removed);
                        CollectSubItemSelection(sstatus, p, brep.EdgesSelectionInfo, removed);
                        CollectSubItemSelection(sstatus, p, brep.VerticesSelectionInfo, removed);
                        break;

                    case Entities.CompositeCurve compositeCurve:
                        CollectSubItemSelection(sstatus, p, compositeCurve.SubCurvesSelectionInfo, removed);
                        break;

                    case Entities.Region region:
                        CollectSubItemSelection(sstatus, p, region.SubContoursSelectionInfo, removed);
                        break;

                    case Entities.SketchEntity sketchEntity:
                        CollectSubItemSelection(sstatus, p, sketchEntity.SketchCurvesSelectionInfo, removed);
                        break;
                }

				// if no more flags set, resets instances list for the item.
				if (! ((ISelectableItem)p).IsAnyInstanceSelected())
					p.InstanceSelectionInfo.Clear();
			}
		}

		private static void CollectInstanceSelection(selectionStatusType sstatus, Entity p, List<SelectionInfoItem> selectionInfoItems, List<SelectedItem> removed)
		{
			for (int i = 0; i < selectionInfoItems.Count; i++)
			{
				if (selectionInfoItems[i].SelectionInfo.IsFlagSet(sstatus))
				{
					removed.Add(new SelectedItem(selectionInfoItems[i].Parents, p));
					selectionInfoItems[i].SelectionInfo.UnsetFlag(sstatus);
				}
			}
		}

		private static void CollectSubItemSelection(selectionStatusType sstatus, Entity p, List<SelectionInfoSubItems> selInfoSubItemsList, List<SelectedItem> removed)
		{
			for (int h = 0; h < selInfoSubItemsList.Count; h++)
			{
				SelectionInfo[] selInfoArray = selInfoSubItemsList[h].SubItems;
				if (selInfoArray != null)
				{
					// Limit the scope of subitem selection to parent selection status.
					// Otherwise only one solid selection could alter all other selected bounding boxes.
					for (int k = 0; k < selInfoArray.Length; k++)
					{
						if (selInfoArray[k].IsFlagSet(sstatus))
						{
							// The break records at most one removed item per parent group, however
							// many of its sub-items were flagged.
							removed.Add(new SelectedItem(selInfoSubItemsList[h].Parents, p));
							break;
						}
					}
				}
			}
		}

        private static void CollectSubItemSelection(selectionStatusType sstatus, Entity p, List<SelectionInfoSubItemsArray>  selInfoSubItemsArrayList, List<SelectedItem> removed)
        {
            for (int h = 0; h < selInfoSubItemsArrayList.Count; h++)
            {
                SelectionInfo[][] subItems = selInfoSubItemsArrayList[h].GetSubItemsArray();
                for (int i = 0; i < subItems.GetLength(0); i++)
                {
                    SelectionInfo[] selInfoArray = subItems[i];
                    if (selInfoArray != null)
                    {
                        // Limit the scope of subitem selection to parent selection status.
                        // Otherwise only one solid selection would alter all other selected bounding boxes.
                        for (int k = 0; k < selInfoArray.Length; k++)
                        {
                            if (selInfoArray[k].IsFlagSet(sstatus))
                            {
                                removed.Add(new SelectedItem(selInfoSubItemsArrayList[h].Parents, p));
                            }
                        }
                    }
                }
            }
        }
#endregion
    }
}
