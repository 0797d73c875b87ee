/*
 * Forwards camera save/restore and the legend, toolbar and background accessors to the active
 * viewport. Mouse-wheel zooming applies each step at once and leaves the costlier follow-up work
 * (transparency sorting, near/far planes, hover picking, camera-move-end events) to a 300 ms timer
 * that fires only after the wheel goes idle. The near/far depth range comes from the scene and
 * temporary-entity bounding boxes, pushed down to the reflection floor or the shadow plane. The
 * viewport list is kept wired as logical children, and in design mode also as visual children.
 * Setters for lights, clipping planes, buttons and materials all end in RefreshWorkspace.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Plane = devDept.Geometry.Plane;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Base class for any viewport control in Eyeshot.
	/// </summary>
	/// <seealso href="G_Eyeshot_Viewport.htm">Working with the Viewport.</seealso>
	/// <seealso href="G_CopyPaste.htm">Copy and Paste.</seealso>
	/// <seealso href="G_Workspace_Combine.htm">Using Design, DesignViewportLayout and PropertyGridControl together.</seealso>
	/// <seealso href="G_WhatIs_DisplayMode.htm">Display modes.</seealso>
	/// <seealso href="G_WhatIs_Planar_Reflections.htm">Planar Reflections.</seealso>
	/// <seealso href="T_devDept_Eyeshot_GetView.htm">How to get a specific view.</seealso>
	/// <seealso href="T_devDept_Eyeshot_CurvesExplode.htm">How to explode a curve.</seealso>
	/// <seealso href="G_ClippingPlanes.htm">Clipping planes.</seealso>
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
		protected bool IsSelectByPickAction()
		{
			return actionMode == actionType.SelectPick || actionMode == actionType.SelectPickAdd || actionMode == actionType.SelectDD || actionMode == actionType.SelectDDAdd;
		}

		protected bool IsSelectByBoxAction()
		{
			return actionMode == actionType.SelectBox || actionMode == actionType.SelectByBoxDD || actionMode == actionType.SelectByBoxDDAdd;
		}

		/// <summary>
		/// HandleMouseWheel calls this so that wheel zoom still works during a drag when the drag
		/// is drawing a selection polygon.
		/// </summary>
		protected bool IsSelectByPolygonAction()
		{
			return actionMode == actionType.SelectPolygon || actionMode == actionType.SelectByPolygonDD || actionMode == actionType.SelectByPolygonDDAdd;
		}

		#region SaveView RestoreView

		/// <summary>
		/// Saves the viewport camera settings for the active viewport.
		/// </summary>
		/// <param name="saved">The structure that contains the viewport camera settings.</param>
		public void SaveView(out Camera saved)
		{
			// Throws an EyeshotException when the list is empty, so ActiveViewport is never asked
			// to index into an empty Viewports list.
			EnsureViewportsExist();

			ActiveViewport().SaveView(out saved);
		}

		/// <summary>
		/// Restores the viewport camera settings for the active viewport.
		/// </summary>
		/// <param name="saved">The structure that contains the viewport camera settings to restore.</param>
		/// <seealso href="T_devDept_Eyeshot_Camera.htm">Camera example.</seealso>
		public void RestoreView(Camera saved)
		{
			EnsureViewportsExist();

			ActiveViewport().RestoreView(saved);
		}

		#endregion

		#region DelayRendering

		/// <summary>
		/// Creates one WinForms timer on first use; the null check stops a second call from
		/// attaching OnRefreshTimerTick twice. HandleMouseWheel reads refreshTimer directly, so
		/// this must have run before the first wheel event.
		/// </summary>
		void EnsureRefreshTimer()
		{
			if (refreshTimer != null)
				return;

			refreshTimer = new System.Windows.Forms.Timer();

			refreshTimer.Interval = 300;

			refreshTimer.Tick += OnRefreshTimerTick;
		}

		/// <summary>
		/// In design mode the timer is left stopped and false is returned, so the deferred tick
		/// work never runs in the designer.
		/// </summary>
		bool StartRefreshTimer()
		{
			if (IsDesignMode())
				return false;

			refreshTimer.Start();

			return true;
		}

		/// <summary>
		/// HandleMouseWheel stops and restarts the timer on every wheel event, so this runs once,
		/// 300 ms after the last event of a burst. It stops the timer so it does not repeat, and it
		/// resets wheelEventCount so the next burst refreshes the sorted entities again.
		/// </summary>
		void OnRefreshTimerTick(object sender, EventArgs e)
		{
			wheelEventCount = 0;
			refreshTimer.Stop();

			isWheelZooming = false;

			if (!IsFastTransparencyEnabled())
			{
				SortTransparentEntities(false);
			}

			// The near and far planes are recomputed once per burst here, not once per wheel
			// notch.
			AdjustNearAndFarPlanes();

			if (redrawPending)
				RedrawActiveViewport();

			RenderSingleFrame(ActiveViewportIndex);

			bool update = false;

			// With the pick-highlight selection mode on and no button held, the hover pick is run
			// again at the current cursor position, because zooming may have moved a different
			// entity under it. The synthetic event has no button, zero clicks and zero delta.
			if (ActionMode == actionType.SelectDD && pressedMouseButtons == 0)
			{
				Point hoverPoint = GetCursorClientPoint();
				System.Windows.Forms.MouseEventArgs e1 = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, hoverPoint.X, hoverPoint.Y, 0);
				bool isMouseOverAnyViewport = false;

				ProcessPickSelection(e1, IsMouseOverUi(ActiveViewport(), e1), ActiveViewport(), ref isMouseOverAnyViewport);

				// Any item added to or removed from the selection means the highlight changed and
				// a repaint is needed.
				if (selectionChanges.AddedItems.Count > 0 || selectionChanges.RemovedItems.Count > 0)
					update = true;
			}

			// Pairs with SetInteracting(true) in HandleMouseWheel, which is called on the first
			// event of a burst.
			ActiveViewport().SetInteracting(false);

			bool update2;

			RaiseCameraMoveEnd(ActiveViewportIndex, out update2);

			// A repaint happens if either the hover pick changed the selection or a
			// camera-move-end handler asked for an update.
			update |= update2;

			if (!update)
				return;

			// The back buffer is painted and then swapped. Both steps are skipped when neither
			// source asked for an update.
			PaintBackBuffer();
			SwapBuffers();
		}

		/// <summary>
		/// Applies one zoom step per wheel event right away and leaves the finishing work to
		/// OnRefreshTimerTick. Does nothing when there are no viewports.
		/// </summary>
		internal void HandleMouseWheel(MouseWheelEventArgs args)
		{
			if (Viewports.Count == 0)
				return;

			// Post-increment: only the event that finds the counter at 0, which is the first of a
			// burst, updates the sorted entities. The timer tick sets the counter back to 0.
			if (wheelEventCount++ == 0)
				UpdateSortedEntities();

			System.Windows.Forms.MouseEventArgs me = WorkspaceBase.ConvertMouseWheelArgs(this, args);

			{
				System.Windows.Forms.MouseEventArgs e = me;

				// Maps the event into the active viewport's coordinates. When the conversion
				// returns false, the event is dropped.
				if (!ConvertMouseArgsForViewport(ActiveViewport(), ref e))
					return;

				// A stopped timer means this is the first event of a burst, so interacting mode is
				// switched on. While a burst is running, further wheel events are ignored under
				// Space mouse input.
				if (!refreshTimer.Enabled)
				{
					ActiveViewport().SetInteracting(true);
				}
				else
				{
					if (mouseInput == mouseInputType.Space)
						return;
				}

				// Precedence reads as Moving || (isMouseDragging && !IsSelectByPolygonAction()).
				// Moving always blocks zoom, and a drag blocks zoom unless it is a polygon
				// selection.
				if (Moving || isMouseDragging && !IsSelectByPolygonAction())
					return;

				Viewport viewport = ActiveViewport();

				isWheelZooming = true;

				{

					// The step size ignores the size of Delta. Delta 120 and Delta 240 both give
					// 32, Delta -120 gives -32, and Delta 0 gives 0, which leaves the camera where
					// it is.
					int sign = Math.Sign(e.Delta) * 32;

					if (viewport.Zoom.ReverseMouseWheel)
						sign = -sign;

					// When zoom is disabled the camera does not move, but the projection update,
					// the redraw and the timer restart below still run.
					if (viewport.Zoom.Enabled)
					{
						switch (viewport.Zoom.ZoomStyle)
						{
							case zoomStyleType.ZoomCenterView:
								ZoomCamera(sign, false);
								break;

							case zoomStyleType.ZoomToMousePosition:
								ZoomCamera(e.Location, sign, false);
								break;
						}
					}

					viewport.UpdateProjection(GetHeight(), thumbnailSource, true);

					previousAction = actionType.None;

					RedrawActiveViewport();
					// The cached depth range is marked stale because the camera distance changed.
					// The tick later recomputes the near and far planes.
					viewport.Camera.InvalidateZRange(true);

					RaiseCameraMoveBegin(ActiveViewportIndex);

					// Stopping before starting resets the 300 ms countdown, so the tick waits for
					// 300 ms of wheel silence. In design mode StartRefreshTimer leaves the timer
					// stopped.
					refreshTimer.Stop();
					StartRefreshTimer();

					RequestRender();
				}
			}
		}
		#endregion

		/// <summary>
		/// Under WPF input, the position relative to this element is truncated to whole pixels, for
		/// example (10.7, 4.2) becomes (10, 4). Otherwise the screen cursor position is converted
		/// into hostControl client coordinates.
		/// </summary>
		Point GetCursorClientPoint()
		{
			if (IsWpfMouseInput())
			{
				System.Windows.Point wp = Mouse.GetPosition(this);

				return new Point((int)wp.X, (int)wp.Y);
			}
			else
			{
				Point hoverPoint = hostControl.PointToClient(System.Windows.Forms.Control.MousePosition);

				return hoverPoint;
			}
		}

		#region Bounding Box nearPlane/farPlane

		/// <summary>
		/// Works on the active viewport only. RefreshWorkspaceState loops over every viewport's own
		/// AdjustNearAndFarPlanes instead.
		/// </summary>
		public void AdjustNearAndFarPlanes()
		{
			ActiveViewport().SetNearAndFarPlanes(GetNearFarPlaneCorners(ActiveViewport()));
		}

		/// <summary>
		/// Returns the corners of one box that encloses the scene bounding box (grown by its
		/// margin) and the temporary entities' box. The list is empty when neither has extents, in
		/// which case the viewport receives no corners.
		/// </summary>
		internal List<Point3D> GetNearFarPlaneCorners(Viewport viewport)
		{
			Point3D boxMin, boxMax;
			Point3D[] pts;
			List<Point3D> corners = new List<Point3D>(13);

			List<Point3D> pointList = new List<Point3D>(2);

			// A Min.X of double.MaxValue marks an empty scene box. The margin grows every side, so
			// Min (0,0,0), Max (10,5,2) and Margin 1 give (-1,-1,-1) and (11,6,3).
			if (boundingBox.Min.X != double.MaxValue)
			{
				pointList.Add(new Point3D(boundingBox.Min.X - boundingBox.Margin, boundingBox.Min.Y - boundingBox.Margin, boundingBox.Min.Z - boundingBox.Margin));
				pointList.Add(new Point3D(boundingBox.Max.X + boundingBox.Margin, boundingBox.Max.Y + boundingBox.Margin, boundingBox.Max.Z + boundingBox.Margin));
			}

			// The temporary box is used only when there are temp entities and their BoxMin is
			// non-null and not the empty sentinel.
			if (TempEntities.Count > 0 && TempEntities.BoxMin != null && TempEntities.BoxMin.X != double.MaxValue)
			{
				pointList.Add(TempEntities.BoxMin);
				pointList.Add(TempEntities.BoxMax);
			}

			if (pointList.Count > 0)
			{
				// Taking the box of up to four points gives the union of the two boxes.
				devDept.Geometry.Utility.ComputeBoundingBox(pointList, out boxMin, out boxMax);

				// With planar reflections in Rendered mode, mirrored geometry appears across the
				// floor plane. The box minimum is extended toward the height derived from the
				// reflected box maximum so that this geometry stays within the depth range.
				if (viewport.CurrentDisplayMode == displayType.Rendered && RenderedSettings.PlanarReflections)
				{
					Plane floorPlane = GetReflectionPlane();
					Point3D mirroredMax = floorPlane.Reflect(boxMax);

					ClampBoundsToPlane(viewport, boxMin, Vector3D.Dot(floorPlane.AxisZ, (floorPlane.Origin + floorPlane.DistanceTo(mirroredMax) * floorPlane.AxisZ)));
				}
				else if (renderContext.isHardwareAccelerated)
				{
					if (viewport.CurrentDisplayMode != displayType.Wireframe)
						ClampBoundsToPlane(viewport, boxMin, shadowPlane.GetPlaneHeight(Orientation, null, boxMin, boxMax, shadowPlaneOffset));
				}

				pts = devDept.Geometry.Utility.GetBoundingBoxCorners(boxMin, boxMax);
				corners.AddRange(pts);
			}

			return corners;
		}

		/// <summary>
		/// Lowers the box minimum on the up axis (Z for PlaneXY, Y for PlaneXZ) only when floorZ
		/// lies below it. For example, boxMin.Z 2 with floorZ -3 becomes -3, while floorZ 5 leaves
		/// it at 2. Other orientations are left unchanged.
		/// </summary>
		void ClampBoundsToPlane(Viewport viewport, Point3D boxMin, double floorZ)
		{
			switch (orientation)
			{
				case orientationType.PlaneXY:
					if (floorZ < boxMin.Z)
						boxMin.Z = floorZ;
					break;

				case orientationType.PlaneXZ:
					if (floorZ < boxMin.Y)
						boxMin.Y = floorZ;
					break;
			}
		}
		#endregion

		/// <summary>
		/// Returns at once for a Design that has more than one parent and an active sketch.
		/// Otherwise it recomputes dirty bounding boxes, readjusts depth ranges and rebuilds
		/// shadows through UpdateRenderer.
		/// </summary>
		internal void RefreshWorkspaceState()
		{
			if (this is Design design && design.Parents.Count > 1 && design.CurrentSketch != null)
			{
				return;
			}

			if (Document.isBoundingBoxDirty)
			{
				CursorContainer cc = SaveCursor();

				// The cursor is swapped only in the Always and WhileComputing modes and is
				// restored under the same test, so cc is restored only when it was replaced.
				if (waitCursorMode == waitCursorType.Always || waitCursorMode == waitCursorType.WhileComputing)
					ApplyCursor(cursorType.Wait);

				if (TempEntities.BoundingBoxDirty)
					TempEntities.UpdateBoundingBox();

				UpdateBoundingBox();

				if (waitCursorMode == waitCursorType.Always || waitCursorMode == waitCursorType.WhileComputing)
					RestoreCursor(cc);
			}

			// Catches temporary entities that became dirty while the document box was clean. Every
			// viewport's depth range is readjusted because the temporary box feeds
			// GetNearFarPlaneCorners.
			if (TempEntities.BoundingBoxDirty)
			{
				TempEntities.UpdateBoundingBox();

				for (int i = 0; i < Viewports.Count; i++)
					Viewports[i].AdjustNearAndFarPlanes();
			}

			UpdateRenderer();
		}

		#region Viewports

		/// <summary>
		/// Replacing the list detaches the old one (logical child, change handler, each viewport's
		/// parent link) before attaching the new one. The old list's handler is removed so that its
		/// later changes no longer reach this workspace.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[NotifyParentProperty(true)]
		internal ViewportList Viewports
		{
			get
			{
				return viewportList;
			}

			set
			{
				if (viewportList != value)
				{
					if (viewportList != null)
					{
						RemoveLogicalChild(viewportList);

						viewportList.CollectionChanged -= OnViewportsChanged;

						foreach (Viewport v in viewportList)
						{
							v.parentWorkspace = null;

							RemoveLogicalChildElement(v);
						}
					}

					AddLogicalChild(value);

					// A reset happens only when an existing empty list is replaced by a non-empty
					// one. Old count 0 and new count 2 triggers InitializeViewports; a null old
					// list, as on first assignment, does not.
					bool internalReset = viewportList != null && value != null && viewportList.Count == 0 && value.Count > 0;

					viewportList = value;

					if (internalReset)
						InitializeViewports();

					viewportList.SetOwner(this);

					// Viewports already in the new list are registered here, because
					// CollectionChanged is subscribed only afterwards and OnViewportsChanged
					// therefore sees only later changes.
					foreach (Viewport v in viewportList)
					{
						viewportList.RegisterViewport(v);

						AddLogicalChildElement(v);
					}

					viewportList.CollectionChanged += OnViewportsChanged;
				}
			}
		}

		/// <summary>
		/// Add registers each non-null new viewport and Remove unparents each old one. Other
		/// actions, such as Reset from Clear, Replace and Move, do nothing in the switch.
		/// </summary>
		void OnViewportsChanged(object noUse, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					foreach (Viewport v in e.NewItems)
					{
						if (v != null)
						{
							viewportList.RegisterViewport(v);

							AddLogicalChildElement(v);
						}
					}

					break;

				case NotifyCollectionChangedAction.Remove:
					foreach (Viewport v in e.OldItems)
					{
						v.parentWorkspace = null;

						RemoveLogicalChildElement(v);
					}

					break;
			}

			// Skipped during initialization. In design mode without a thumbnail source, OnLoaded
			// is invoked. The layout is validated only after an Add or Remove.
			if (!isInitializing)
			{
				if (IsDesignMode() && thumbnailSource == null)
					OnLoaded(this, null);

				if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove)

					ValidateViewportLayout();
			}
		}

		/// <summary>
		/// The element always becomes a logical child. In design mode it also becomes a visual
		/// child and is recorded in designTimeChildren, which VisualChildrenCount and
		/// GetVisualChild use instead of the base visual tree.
		/// </summary>
		internal void AddLogicalChildElement(FrameworkElement fe)
		{
			AddLogicalChild(fe);

			if (fe != null && IsDesignMode())
			{
				designTimeChildren.Add(fe);

				base.AddVisualChild(fe);
			}
		}

		internal void RemoveLogicalChildElement(FrameworkElement fe)
		{
			RemoveLogicalChild(fe);

			if (fe != null && IsDesignMode())
			{
				designTimeChildren.Remove(fe);

				base.RemoveVisualChild(fe);
			}
		}

		protected override int VisualChildrenCount
		{
			get
			{
				// When working in design mode visual children are added and removed with AddLogicalChildElement and RemoveLogicalChildElement, so we return the corresponding counter instead of base.VisualChildrenCount
				if (IsDesignMode())
					return designTimeChildren.Count;
				else
					return base.VisualChildrenCount;
			}
		}

		/// <summary>
		/// In design mode the index must be below designTimeChildren.Count, the value
		/// VisualChildrenCount reports.
		/// </summary>
		protected override Visual GetVisualChild(int index)
		{
			if (IsDesignMode())
				return designTimeChildren.ElementAt(index);
			else
				return base.GetVisualChild(index);
		}

		/// <summary>
		/// In design mode the preview image is stretched over the whole control, but only when the
		/// control is wider and taller than 2 pixels.
		/// </summary>
		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);

			if (IsDesignMode())
			{
				if (designTimePreview?.Source != null && ActualWidth > 2 && ActualHeight > 2)
				{
					drawingContext.DrawImage(designTimePreview.Source, new System.Windows.Rect(new System.Windows.Size(ActualWidth, ActualHeight)));
				}
			}
		}

		bool AllowUpdate()
		{
			return true;
		}

		/// <summary>
		/// The order matters: the list is cleared, then refilled by InitializeViewports, then the
		/// workspace is refreshed.
		/// </summary>
		void ResetViewports()
		{
			Viewports.Clear();

			InitializeViewports();

			RefreshWorkspace();
		}
		#endregion

		#region ActiveViewport
		/// <summary>
		/// The range is checked only when a list exists and initialization has finished, so an
		/// index can be set during initialization before the viewports are added. With 2 viewports,
		/// 0 and 1 are accepted and 2 or -1 throws.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal int ActiveViewportIndex
		{
			get
			{
				return activeIndex;
			}

			set
			{
				if (viewportList != null && !isInitializing)
				{
					if (value >= Viewports.Count || value < 0)
						throw new EyeshotException(ResourceStrings.GetString(-579608));
				}

				activeIndex = value;
			}
		}

		/// <summary>
		/// Viewport actually being used.
		/// </summary>
		/// <returns>Active viewport.</returns>
		internal Viewport ActiveViewport()
		{
			// There is no bounds check here. Callers such as SaveView, Background and
			// HandleMouseWheel check for an empty list first.
			return Viewports[activeIndex];
		}
		#endregion

		#region Design-time
		/// <summary>
		/// A handler is added only when none is registered, so the first call wins and later calls
		/// are ignored.
		/// </summary>
		internal void SetViewportsForDesignTime(DesignTimeFuncHandler funcHandler)
		{
			if (setViewportsHandler == null)
				AddSetViewportsHandler(funcHandler);
		}

		internal void RestoreViewportsForDesignTime(DesignTimeFuncHandler funcHandler)
		{
			if (restoreViewportsHandler == null)
				AddRestoreViewportsHandler(funcHandler);
		}

		/// <summary>
		/// Lock-free combine. The current delegate is read, the combined delegate is built, and
		/// CompareExchange stores it only if the field still holds what was read. If another thread
		/// changed the field in between, the returned value differs and the loop retries with it.
		/// </summary>
		void AddSetViewportsHandler(DesignTimeFuncHandler funcHandler)
		{
			DesignTimeFuncHandler lastHandler;
			DesignTimeFuncHandler nextHandler = setViewportsHandler;

			do
			{
				lastHandler = nextHandler;
				DesignTimeFuncHandler combinedHandler = (DesignTimeFuncHandler)lastHandler + funcHandler;
				nextHandler = Interlocked.CompareExchange(ref setViewportsHandler, combinedHandler, lastHandler);
			} while ((object)nextHandler != lastHandler);
		}

		/// <summary>
		/// Same retry loop with delegate removal. Removing the last handler leaves the field null,
		/// which RefreshWorkspace treats as no handler.
		/// </summary>
		void RemoveSetViewportsHandler(DesignTimeFuncHandler funcHandler)
		{
			DesignTimeFuncHandler lastHandler;
			DesignTimeFuncHandler nextHandler = setViewportsHandler;

			do
			{
				lastHandler = nextHandler;
				DesignTimeFuncHandler combinedHandler = (DesignTimeFuncHandler)lastHandler - funcHandler;
				nextHandler = Interlocked.CompareExchange(ref setViewportsHandler, combinedHandler, lastHandler);
			} while ((object)nextHandler != lastHandler);
		}

		/// <summary>
		/// Same compare-exchange pattern as AddSetViewportsHandler, applied to
		/// restoreViewportsHandler.
		/// </summary>
		void AddRestoreViewportsHandler(DesignTimeFuncHandler funcHandler)
		{
			DesignTimeFuncHandler lastHandler;
			DesignTimeFuncHandler nextHandler = restoreViewportsHandler;

			do
			{
				lastHandler = nextHandler;
				DesignTimeFuncHandler combinedHandler = (DesignTimeFuncHandler)lastHandler + funcHandler;
				nextHandler = Interlocked.CompareExchange(ref restoreViewportsHandler, combinedHandler, lastHandler);
			} while ((object)nextHandler != lastHandler);
		}

		/// <summary>
		/// Same compare-exchange removal as RemoveSetViewportsHandler, applied to
		/// restoreViewportsHandler.
		/// </summary>
		void RemoveRestoreViewportsHandler(DesignTimeFuncHandler funcHandler)
		{
			DesignTimeFuncHandler lastHandler;
			DesignTimeFuncHandler nextHandler = restoreViewportsHandler;

			do
			{
				lastHandler = nextHandler;
				DesignTimeFuncHandler combinedHandler = (DesignTimeFuncHandler)lastHandler - funcHandler;
				nextHandler = Interlocked.CompareExchange(ref restoreViewportsHandler, combinedHandler, lastHandler);
			} while ((object)nextHandler != lastHandler);
		}
		#endregion

		#region Update Presentation
		void IWorkspaceInternal.SuspendUpdate(bool value)
		{
			SetUpdateSuspended(value);
		}

		/// <summary>
		/// Logs the old and new flag values as a warning before storing the new value. While the
		/// flag is true, RefreshWorkspace returns immediately.
		/// </summary>
		internal void SetUpdateSuspended(bool value)
		{
			global::devDept.Diagnostic.Logger.Instance.Warn(InstanceId, $"{ResourceStrings.GetString(-580037)}{updateSuspended}{ResourceStrings.GetString(-580029)}{value}{ResourceStrings.GetString(-579976)}");

			updateSuspended = value;
		}

		void IWorkspaceInternal.UpdateWorkspace()
		{
			RefreshWorkspace();
		}

		/// <summary>
		/// Besides the suspension check, work happens only in design mode with a thumbnail source.
		/// The set handler runs, the depth range is adjusted if the active index is valid, the
		/// restore handler runs, and the control is invalidated.
		/// </summary>
		internal void RefreshWorkspace()
		{
			if (updateSuspended)
				return;

			if (thumbnailSource != null && IsDesignMode())
			{
				if (setViewportsHandler != null)
					setViewportsHandler();

				if (ActiveViewportIndex >= 0 && ActiveViewportIndex < Viewports.Count)
					AdjustNearAndFarPlanes();

				if (restoreViewportsHandler != null)
					restoreViewportsHandler();

				Invalidate();
			}
		}
		#endregion

		#region Environment
		/// <summary>
		/// Rebuilds the shadow plane only when shadows are dirty, some viewport shows shadows, the
		/// plane is visible and there is at least one caster. On an exception the error is reported
		/// and raised while shadowsDirty stays true, so the next call tries the rebuild again.
		/// </summary>
		private protected void UpdateRenderer()
		{
			if (Viewports.Count == 0 || thumbnailSource == null)
				return;

			if (shadowsDirty && HasShadowedViewport() && IsShadowPlaneVisible())
			{
				IList<Entity> shadowSilhouetteBlocker = GetShadowCasters();

				if (shadowSilhouetteBlocker.Count > 0)
				{
					try
					{
						shadowPlane.Build(RendererVersion, shadowSilhouetteBlocker, boundingBox.Min, boundingBox.Max, this);
						shadowsDirty = false;

						ClearRenderError();
					}
					catch (System.Exception error)
					{
						ReportRenderError(error.ToString());

						errorOccurred?.Invoke(this, new ErrorOccurredEventArgs(error.ToString(), error.StackTrace, thumbnailSource.GraphicsDataWithError));
					}
				}
			}
		}

		private protected void EnsureViewportsExist()
		{
			if (Viewports.Count == 0)
				throw new EyeshotException(ResourceStrings.GetString(-579965));
		}
		#endregion

		#region Background
		#region gPublicProps
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BackgroundSettings Background
		{
			// Returns the active viewport's settings and throws when there are no viewports.
			get
			{
				EnsureViewportsExist();

				return ActiveViewport().Background;
			}
		}
		#endregion
		#endregion

		#region Bounding Box
		#region gPublicProps
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal BoundingBoxSettings BoundingBoxConfig
		{
			get
			{
				return (BoundingBoxSettings)GetValue(BoundingBoxProperty);
			}
			set
			{
				SetCurrentValue(BoundingBoxProperty, value);
			}
		}
		#endregion gPublicMeths

		#region userCode
		/// <summary>
		/// The old settings are unparented, removed from the logical tree and disposed. A non-null
		/// new value is attached, stored as boundingBox and marks the document box dirty so that
		/// RefreshWorkspaceState recomputes it.
		/// </summary>
		static void OnBoundingBoxSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Workspace workspace = (Workspace)d;

			BoundingBoxSettings newValue = (BoundingBoxSettings)e.NewValue;
			BoundingBoxSettings oldValue = (BoundingBoxSettings)e.OldValue;

			if (oldValue != null)
			{
				oldValue.ParentWorkspace = null;

				workspace.RemoveLogicalChildElement(oldValue);

				oldValue.Dispose();
			}

			if (newValue == null)
			{
				// Assigning the default makes this callback run again with the default as the new
				// value, so a null value is never stored in boundingBox.
				workspace.BoundingBoxConfig = CreateDefaultBoundingBoxSettings();
			}
			else
			{
				workspace.AddLogicalChildElement(newValue);

				newValue.ParentWorkspace = workspace;

				workspace.boundingBox = newValue;
				workspace.Document.isBoundingBoxDirty = true;

				workspace.Invalidate();
			}
		}

		internal static BoundingBoxSettings CreateDefaultBoundingBoxSettings()
		{
			return new BoundingBoxSettings();
		}
		#endregion
		#endregion

		/// <summary>
		/// Gets the predefined legend for the active viewport. For a detailed description of this property see <see cref="Viewport.Legend"/>.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Legend Legend
		{
			// This getter and the Legends, ToolBar and ToolBars getters return the active
			// viewport's objects, and each throws when no viewport exists.
			get
			{
				EnsureViewportsExist();

				return ActiveViewport().Legend;
			}
		}

		/// <summary>
		/// Gets the list of predefined legends for the active viewport. For a detailed description of this property see <see cref="Viewport.Legends"/>.
		/// </summary>
		[Browsable(false)]
		public ObservableCollection<Legend> Legends
		{
			get
			{
				EnsureViewportsExist();

				return ActiveViewport().Legends;
			}
		}

		/// <summary>
		/// Gets the ToolBar for the active viewport. For a detailed description of this property see <see cref="Viewport.ToolBar"/>.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ToolBar ToolBar
		{
			get
			{
				EnsureViewportsExist();

				return ActiveViewport().ToolBar;
			}
 		}

		/// <summary>
		/// Gets the list of ToolBars for the active viewport. For a detailed description of this property see <see cref="Viewport.ToolBars"/>.
		/// </summary>
		[Browsable(false)]
		public ObservableCollection<ToolBar> ToolBars
		{
			get
			{
				EnsureViewportsExist();

				return ActiveViewport().ToolBars;
			}
		}

		#region gPublicProps
		/// <summary>
		/// Gets or sets the ButtonSettings for the current viewport.
		/// </summary>
		/// <seealso href="T_devDept_Eyeshot_ButtonSettings_WithButtons.htm">Configuring buttons example.</seealso>
		[Category("Workspace - User Interface")]
		public ButtonSettings ButtonStyle
		{
			get
			{
				return buttonSettings;
			}

			// Ownership moves to the new value and the previous settings lose their owner link.
			// Buttons are rebuilt only once a thumbnail source exists.
			set
			{
				if (buttonSettings != null)
					buttonSettings.owner = null;

				buttonSettings = value;

				if (buttonSettings != null)
					buttonSettings.owner = this;

				if (thumbnailSource != null)
					RebuildButtons(null);

				RefreshWorkspace();
			}
		}
		#endregion gPublicProps

		#region userCode
		internal bool CanUseButtonStyle()
		{
			return buttonSettings.CanUse();
		}

		/// <summary>
		/// Assigning a fresh default goes through the ButtonStyle setter, so ownership is
		/// transferred there.
		/// </summary>
		internal void ResetButtonStyle()
		{
			ButtonStyle = new ButtonSettings();

			if (thumbnailSource != null)
				RebuildButtons(null);

			RefreshWorkspace();
		}
		#endregion

		#region ShowCurveDirection

		/// <summary>
		/// Gets or sets a value indicating whether to display a curve direction.
		/// </summary>
		/// <remarks>Some entities like <see cref="Line"/>or <see cref="Arc"/> have an associated direction that by default is not displayed. This property determines if they will be displayed.</remarks>
		/// <seealso href="T_devDept_Eyeshot_CurveDirection.htm">How to display the curve direction example.</seealso>
		[Category("Workspace")]
		[Description("If true, curve direction is displayed.")]
		public bool ShowCurveDirection
		{
			get
			{
				return showCurveDirection;
			}
			// Storing the value alone is not enough; RefreshWorkspace is what triggers the redraw.
			set
			{
				showCurveDirection = value;

				RefreshWorkspace();
			}
		}
		#region userCode
		bool IsCurveDirectionShown()
		{
			return showCurveDirection;
		}

		/// <summary>
		/// Restores the default of false and refreshes.
		/// </summary>
		void ResetShowCurveDirection()
		{
			showCurveDirection = false;

			RefreshWorkspace();
		}
		#endregion
		#endregion
		#region Environment - Lights
		#region gPublicProps
		/// <summary>
		/// Light1 through Light8 map to lightSettings slots 0 through 7. Each setter stores the
		/// value in its slot and then calls UpdateLights.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal LightSettings Light1
		{
			get
			{
				return lightSettings[0];
			}
			set
			{
				lightSettings[0] = value;

				UpdateLights();
			}
		}
		#endregion gPublicMeths

		#region userCode		
		/// <summary>
		/// The thumbnail source reprocesses the light attributes with both flags false when it
		/// exists, and the workspace is then refreshed.
		/// </summary>
		void UpdateLights()
		{
			if (thumbnailSource != null)
				thumbnailSource.ProcessLightAttributes(false, false);

			RefreshWorkspace();
		}

		/// <summary>
		/// Each factory returns a new LightSettings, so no two light slots share one instance. The
		/// side, fill and rim factories differ from this one in direction, first color, second
		/// color (Black) and a false last flag.
		/// </summary>
		internal static LightSettings CreateDefaultLight()
		{
			return new LightSettings(
				new Vector3D(1, 1, -1),
				Color.FromArgb(204, 204, 204),
				Color.FromArgb(63, 63, 63),
				true,
				true,
				true);
		}

		/// <summary>
		/// Differs from CreateFillLight only in the sign of the direction's Z component: -1 here, 1
		/// there.
		/// </summary>
		internal static LightSettings CreateSideLight()
		{
			return new LightSettings(
				new Vector3D(-1, 0.5, -1),
					Color.FromArgb(63, 63, 63),
					Color.Black,
					true,
					true,
					false);
		}

		internal static LightSettings CreateFillLight()
		{
			return new LightSettings(
				new Vector3D(-1, 0.5, 1),
				Color.FromArgb(63, 63, 63),
				Color.Black,
				true,
				true,
				false);
		}

		internal static LightSettings CreateRimLight()
		{
			return new LightSettings(
				new Vector3D(1, 1, 1),
				Color.FromArgb(79, 79, 79),
				Color.Black,
				true,
				true,
				false);
		}

		/// <summary>
		/// This factory and the three after it take identical arguments: AxisY direction, White for
		/// both colors, then true, false, false.
		/// </summary>
		internal static LightSettings CreateWhiteLightPrimary()
		{
			return new LightSettings(
				Vector3D.AxisY,
				Color.White,
				Color.White,
				true,
				false,
				false);
		}

		internal static LightSettings CreateWhiteLightSecondary()
		{
			return new LightSettings(
				Vector3D.AxisY,
				Color.White,
				Color.White,
				true,
				false,
				false);
		}

		internal static LightSettings CreateWhiteLightTertiary()
		{
			return new LightSettings(
				Vector3D.AxisY,
				Color.White,
				Color.White,
				true,
				false,
				false);
		}

		internal static LightSettings CreateWhiteLightQuaternary()
		{
			return new LightSettings(
				Vector3D.AxisY,
				Color.White,
				Color.White,
				true,
				false,
				false);
		}
		#endregion
		#endregion

		#region gPublicProps
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal LightSettings Light2
		{
			get
			{
				return lightSettings[1];
			}
			set
			{
				lightSettings[1] = value;

				UpdateLights();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal LightSettings Light3
		{
			get
			{
				return lightSettings[2];
			}
			set
			{
				lightSettings[2] = value;

				UpdateLights();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal LightSettings Light4
		{
			get
			{
				return lightSettings[3];
			}
			set
			{
				lightSettings[3] = value;

				UpdateLights();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal LightSettings Light5
		{
			get
			{
				return lightSettings[4];
			}
			set
			{
				lightSettings[4] = value;

				UpdateLights();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal LightSettings Light6
		{
			get
			{
				return lightSettings[5];
			}
			set
			{
				lightSettings[5] = value;

				UpdateLights();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal LightSettings Light7
		{
			get
			{
				return lightSettings[6];
			}
			set
			{
				lightSettings[6] = value;

				UpdateLights();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal LightSettings Light8
		{
			get
			{
				return lightSettings[7];
			}
			set
			{
				lightSettings[7] = value;

				UpdateLights();
			}
		}

		/// <summary>
		/// The setter stores the color and refreshes the workspace.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Color BackgroundColor
		{
			get
			{
				return backgroundColor;
			}
			set
			{
				backgroundColor = value;

				RefreshWorkspace();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Material DefaultMaterial
		{
			get
			{
				return renderContext.DefaultMaterial;
			}
			// The material is stored on the render context, reprocessed by the thumbnail source
			// when one exists, and the workspace is then refreshed.
			set
			{
				renderContext.DefaultMaterial = value;

				thumbnailSource?.ProcessMaterial();

				RefreshWorkspace();
			}
		}
		#endregion gPublicProps

		#region userCode
		/// <summary>
		/// This default and the clip tolerance default below are fixed constants of 0 and 0.2.
		/// </summary>
		internal static double GetDefaultDepthOffset()
		{
			return 0;
		}

		internal static double GetDefaultClipTolerance()
		{
			return 0.2;
		}
		#endregion

		#region Clipping Planes
		/// <summary>
		/// The workspace is refreshed first, then the plane is linked to this workspace and its
		/// layer name is checked. newValue must be a non-null ClippingPlane: the cast throws
		/// InvalidCastException for another ClippingPlaneBase type, and the field assignment fails
		/// on null.
		/// </summary>
		void InitializeClippingPlane(ClippingPlaneBase newValue)
		{
			RefreshWorkspace();

			ClippingPlane clippingPlane = (ClippingPlane)newValue;

			clippingPlane.workspace = this;

			clippingPlane.CheckAndFixDefaultLayerName();

			// The capping mesh is built only when capping is on, using the plane's capping color.
			if (clippingPlane.Capping)
				clippingPlane.BuildClippingPlaneMesh(clippingPlane.CappingColor);
		}

		#region gPublicProps
		/// <summary>
		/// ClippingPlane1 through ClippingPlane6 map to clippingPlanes slots 0 through 5. Each
		/// setter stores the plane and then initializes it.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ClippingPlane ClippingPlane1
		{
			get
			{
				return (ClippingPlane)clippingPlanes[0];
			}
			set
			{
				clippingPlanes[0] = value;

				InitializeClippingPlane(clippingPlanes[0]);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ClippingPlane ClippingPlane2
		{
			get
			{
				return (ClippingPlane)clippingPlanes[1];
			}
			set
			{
				clippingPlanes[1] = value;

				InitializeClippingPlane(clippingPlanes[1]);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ClippingPlane ClippingPlane3
		{
			get
			{
				return (ClippingPlane)clippingPlanes[2];
			}
			set
			{
				clippingPlanes[2] = value;

				InitializeClippingPlane(clippingPlanes[2]);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ClippingPlane ClippingPlane4
		{
			get
			{
				return (ClippingPlane)clippingPlanes[3];
			}
			set
			{
				clippingPlanes[3] = value;

				InitializeClippingPlane(clippingPlanes[3]);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ClippingPlane ClippingPlane5
		{
			get
			{
				return (ClippingPlane)clippingPlanes[4];
			}
			set
			{
				clippingPlanes[4] = value;

				InitializeClippingPlane(clippingPlanes[4]);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ClippingPlane ClippingPlane6
		{
			get
			{
				return (ClippingPlane)clippingPlanes[5];
			}
			set
			{
				clippingPlanes[5] = value;

				InitializeClippingPlane(clippingPlanes[5]);
			}
		}
		#endregion gPublicProps
		#endregion

		/// <summary>
		/// Returns true at the first viewport whose display mode settings have a shadow mode other
		/// than NotVisible. Returns false when there are no viewports.
		/// </summary>
		internal bool HasShadowedViewport()
		{
			for (int i = 0; i < Viewports.Count; i++)
				if (GetDisplayModeSettings(Viewports[i].CurrentDisplayMode).ShadowMode != shadowType.NotVisible)
					return true;

			return false;
		}

		/// <summary>
		/// Runs the workspace-wide passes: semi-transparent processing when any viewport is
		/// transparent, and silhouette preprocessing over Entities.baseList when any viewport is
		/// rendered.
		/// </summary>
		internal void PrepareSilhouettesAndTransparency()
		{
			if (HasTransparentViewport())
				ProcessSemiTransparent();

			if (HasRenderedViewport())
				HiddenLinesView.PreProcessSilhouettesForDraw(Entities.baseList, new PreProcessSilhouettesParams { Parents = null, Blocks = Blocks });
		}

		/// <summary>
		/// Handles display mode s only when the matching workspace-wide pass in
		/// PrepareSilhouettesAndTransparency would not have run. Transparency runs when no viewport
		/// is transparent but AccurateTransparency is set and s needs a transparency pass.
		/// Silhouettes are preprocessed for HiddenLines when no viewport is rendered.
		/// </summary>
		internal void PrepareForDisplay(displayType s)
		{
			if (!HasTransparentViewport() && AccurateTransparency && RequiresTransparencyPass(s))
				ProcessSemiTransparent();

			if (!HasRenderedViewport() && s == displayType.HiddenLines)
				HiddenLinesView.PreProcessSilhouettesForDraw(Entities, new PreProcessSilhouettesParams { Parents = null, Blocks = Blocks });
		}
	}
}
