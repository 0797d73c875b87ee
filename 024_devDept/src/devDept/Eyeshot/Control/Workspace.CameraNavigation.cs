/*
 * Handles camera navigation, selection highlighting and viewport bookkeeping for the workspace
 * control. Mouse-up, mouse-wheel and the two timers drive one shared state: isMoving,
 * refreshPending, cameraMoveStarted and UiTimerTicks. These decide when CameraMoveBegin,
 * CameraChanged and CameraMoveEnd fire, and when the back buffer is repainted. Wheel zooming is
 * debounced: each notch zooms at once and restarts a 300 ms timer, and the tick refits the near
 * and far planes, renders and closes the move. RenderSelection draws the dynamic selection passes
 * chosen by the selection filter, optionally through an offscreen halo compositor. The rest
 * forwards camera calls to the active viewport and keeps scene bounds, shadows and design-time
 * updates in step.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using Point = System.Drawing.Point;
using System.Drawing.Design;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        /// <summary>
        /// Draws the dynamic (hover) selection feedback for the current frame. When halo
        /// compositing is in use, every pass goes into an offscreen target first, which is then
        /// composited over the frame with the dynamic halo colours.
        /// </summary>
        private void RenderSelection(DrawSceneParams data)
        {
            bool useHalo;
			selectionFilterType filter;
            List<devDept.Eyeshot.SelectionInfoSubItems> faceInfo;
            devDept.Eyeshot.Entities.Entity entity;
            NestedEntity nested;
            Brep brep;
            Solid solid;
            devDept.Eyeshot.Entities.Mesh mesh;
            // A nested entity under the cursor whose Brep, Solid or Mesh carries face selection
            // info is handled through GetTemporarySelectionFaceData. When that call returns true
            // the whole normal pass is skipped.
            if (data.Entities.Count > 0)
            {
                nested = data.Entities[0] as NestedEntity;
                if (nested != null)
                {
                    faceInfo = null;
                    entity = nested.entity;
                    brep = entity as devDept.Eyeshot.Entities.Brep;
                    if (brep != null)
                    {
                        faceInfo = brep.FacesSelectionInfo;
                    }
                    else
                    {
                        solid = entity as Solid;
                        if (solid != null)
                        {
                            faceInfo = solid.FacesSelectionInfo;
                        }
                        else
                        {
                            mesh = entity as devDept.Eyeshot.Entities.Mesh;
                            if (mesh != null)
                            {
                                faceInfo = mesh.FacesSelectionInfo;
                            }
                        }
                    }
                    // faceInfo stays null for any other entity type, so only those three types can
                    // take the early return.
                    if (faceInfo != null && GetTemporarySelectionFaceData(nested.parents, entity, faceInfo, data.SelectionStatus))
                    {
                        return;
                    }
                }
            }
            useHalo = false;
            Viewport viewport = (Viewport)data.Viewport;
            // With compositing, the target is cleared to the viewport background first so that
            // only the selection passes end up in it. isDrawingDynamicWithHalo tells the drawing
            // code it is inside this offscreen pass until the end of the method.
            if (UsesDynamicSelectionCompositing(viewport))
            {
                useHalo = true;
                renderContext.dynamicSelectionCompositing?.SetTarget();
                renderContext.dynamicSelectionCompositing?.Clear(((Viewport)data.Viewport).GetBackgroundColor(), ClippingPlanes);
                data.isDrawingDynamicWithHalo = true;
            }
            renderContext.ProcessLightAttributes(false, false);
            // Lighting is set up before the switch, so each pass below sees the same scene
            // lighting; the wire branches then turn lighting off for themselves.
            SetupSceneLighting(viewport, data.PlanarReflections, data.ZoomRect, data.CameraEyePos, true);
            filter = GetSelectionFilter();
            // The named cases match the filter exactly. The default branch tests the filter bit by
            // bit, so a combined filter can run the vertex, wire and entity passes one after
            // another in that order.
            switch (filter)
			{
				case selectionFilterType.SelectByNames:
                case selectionFilterType.SelectByEverything:
                    // Wires are drawn with depth reads that reject farther fragments and without
                    // lighting, in their current wire colour.
                    renderContext.SetState(depthStencilStateType.DepthRead_NoGreaterDepth, false);
                    data.RenderContext.SetLighting(false);
                    renderContext.InitializeCurrentWireColor();
                    DrawEntityWires(data, GetDisplayModeSettings(data.Viewport.DisplayMode), false);
                    break;
                case selectionFilterType.SelectByFace:
                    // Without halo the scene is redrawn here as a base, and the face pass then
                    // runs with the flag passed as true. With halo the base is left out because
                    // the offscreen target only needs the highlighted faces.
                    if (!useHalo)
                    {
                        DrawScene3(data);
                    }
                    // In wireframe mode no face pass is drawn, since there are no shaded faces to
                    // highlight.
                    if (data.Viewport.DisplayMode != displayType.Wireframe)
                    {
                        if (useHalo)
                        {
                            // Edges are switched off only for the duration of the halo pass and
                            // are set back to true right after it. Code that changes ShowEdges
                            // elsewhere must allow for this restore to true.
                            FlatDisplaySettings.ShowEdges = false;
                        }
                        DrawEntitiesPass(data, !useHalo, DrawMode.FaceSelection);
                        if (useHalo)
                        {
                            FlatDisplaySettings.ShowEdges = true;
                        } 
                    }
                    break;
                case selectionFilterType.SelectByEntity:
                case selectionFilterType.SelectByMesh:
                case selectionFilterType.SelectBySegment:
                case selectionFilterType.SelectByCurve:
                case selectionFilterType.SelectByBlock:
                    if (useHalo)
                    {
                        FlatDisplaySettings.ShowEdges = false;
                    }
                    DrawEntitiesPass(data, true, DrawMode.FaceSelection);
                    if (useHalo)
                    {
                        FlatDisplaySettings.ShowEdges = true;
                    }
                    break;
                default:
                    if ((GetSelectionFilter() & selectionFilterType.SelectByVertex) != 0)
                    {
                        Color innerColor;
                        innerColor = default(Color);
                        Color outerColor;
                        outerColor = default(Color);
                        // The selection colours are captured before DrawSelectionPass and written
                        // back afterwards, so whatever that pass sets is undone when halo
                        // compositing is active. Without halo the colours are neither saved nor
                        // restored.
                        if (useHalo)
                        {
                            GetSelectionColors(out innerColor, out outerColor);
                        }
                        DrawSelectionPass(data);
                        if (useHalo)
                        {
                            SetSelectionColors(innerColor, outerColor);
                        }
                    }
                    if ((GetSelectionFilter() & selectionFilterType.SelectByNames) != 0)
                    {
                        renderContext.SetState(depthStencilStateType.DepthRead_NoGreaterDepth, false);
                        data.RenderContext.SetLighting(false);
                        renderContext.InitializeCurrentWireColor();
                        DrawEntityWires(data, GetDisplayModeSettings(data.Viewport.DisplayMode), false);
                    }
                    if ((GetSelectionFilter() & selectionFilterType.SelectByEntity) != 0)
                    {
                        if (useHalo)
                        {
                            FlatDisplaySettings.ShowEdges = false;
                        }

                        DrawEntitiesPass(data, !useHalo, DrawMode.FaceSelection);
                        if (useHalo)
                        {
                            FlatDisplaySettings.ShowEdges = true;
                        }
                    }
                    break;
            }
            // Compositing closes in a fixed order. First the render target is reset, then the
            // compositor gets the inner, outer and dynamic colours, a copy of the dynamic colour
            // scaled by 0.3, and the polygon and wire halo widths. Last, the result is drawn on
            // top of the current target and the flag is cleared.
            if (useHalo)
            {
                ((CompositingBase)renderContext.dynamicSelectionCompositing)?.ResetTarget();
                renderContext.dynamicSelectionCompositing?.Update(Selection.HaloInnerColorDynamic, Selection.HaloOuterColorDynamic, Selection.ColorDynamic, ScaleColor(Selection.ColorDynamic, 0.3), Selection.HaloWidthPolygons, Selection.HaloWidthWires);
                ((CompositingBase)renderContext.dynamicSelectionCompositing)?.DrawOnTopOfCurrentTarget(((Viewport)data.Viewport).GetBackgroundColor(), ClippingPlanes);
                data.isDrawingDynamicWithHalo = false;
            }
        }
        /// <summary>
        /// Reports whether the point lies on an overlay: any toolbar hit, the view cube (both its
        /// HitTest and Contains must agree), or the progress bar. The refresh-tick selection uses
        /// this to mark clicks that fall on an overlay.
        /// </summary>
        private bool IsMouseOverOverlay(Viewport viewport, System.Windows.Forms.MouseEventArgs e)
        {
            ToolBarHitTest hitTest = new ToolBarHitTest();
            hitTest.ToolBarMouseArgs = e;
            if (viewport.ToolBars.Count(hitTest.HitTestToolBar) > 0)
                return true;

            if (viewport.ViewCubeIcon != null && viewport.ViewCubeIcon.HitTest(viewport, viewport.GetViewFrame(), e.Location) && viewport.ViewCubeIcon.Contains(e.Location))
                return true;

            return ProgressBar.Contains(e.Location);
        }
        /// <summary>
        /// Restricts the mouse cursor to the rectangle, in client coordinates; an empty rectangle
        /// frees it.
        /// </summary>
        internal void ClipCursor(Rectangle rect)
        {
            // The rectangle is turned into screen coordinates because Cursor.Clip works in screen
            // space; Rectangle.Empty is passed through unchanged to release the clip.
            Cursor.Clip = rect == Rectangle.Empty ? Rectangle.Empty : RectangleToScreen(rect);
        }
        /// <summary>
        /// Draws the wires of the entities of a selection pass, opaque and transparent ones, in the
        /// colours they have.
        /// </summary>
        private void DrawEntityWires(DrawSceneParams data, DisplayModeSettings displayModeSettings, bool applyConstantOffset)
        {
            DrawWireEntities(data, displayModeSettings, applyConstantOffset, DrawMode.FinalDraw, null);
        }

        /// <summary>
        /// Lets the tooltip of the control show (over a usable toolbar or the progress bar) or
        /// keeps it from showing.
        /// </summary>
        private void EnableToolTip(bool enable)
        {
            if (toolTip != null)
                toolTip.Active = enable;
        }

        /// <summary>
        /// Only the first toolbar, in list order, that contains the point is considered. The
        /// tooltip turns on if that toolbar is not disabled, or if the progress bar is visible,
        /// shown, under the point and not disabled; &amp;&amp; binds tighter than ||, so these are
        /// two separate alternatives.
        /// </summary>
        private void UpdateOverlayHover(Viewport viewport, Point location)
        {
            ToolBar hitToolBar;
            hitToolBar = null;
            foreach (ToolBar toolBar in viewport.ToolBars)
            {
                if (toolBar.Contains(location))
                {
                    hitToolBar = toolBar;
                    break;
                }
            }
            if (hitToolBar != null && !hitToolBar.IsDisabled() || ProgressBar.Visible && ProgressBar.IsShown() && ProgressBar.Contains(location) && !ProgressBar.IsDisabled())
            {
                EnableToolTip(true);
            }
            else
            {
                EnableToolTip(false);
            }
        }
		/// <summary>
		/// True while a zoom, pan or rotate started by the mouse is in progress; UpdateMovingState
		/// sets it and FinishMoving clears it.
		/// </summary>
		protected internal bool Moving
		{
			get { return isMoving; }
		}
		internal void SetMoving(bool moving)
		{
			isMoving = moving;
		}
		/// <summary>
		/// CameraMoveEnd is raised only if a move was flagged, so calling this when nothing is
		/// moving does nothing.
		/// </summary>
		internal void FinishMoving(int viewportIndex)
		{
			if (Moving)
			{
				RaiseCameraMoveEnd(viewportIndex);
				SetMoving(false);
			}
		}
		internal bool IsMovingOrDragging()
		{
			// refreshPending counts as movement so that wheel zooming, which only sets that flag,
			// is treated like a drag until the debounce tick. A manipulator drag counts only when
			// the manipulator is visible and not drawn as an on-top preview.
			return Moving || refreshPending || Manipulator != null && Manipulator.Visible && !Manipulator.ShowPreviewOnTop && Manipulator.Dragging;
		}
        private void UpdateMovingState(Viewport viewport, System.Windows.Forms.MouseEventArgs e)
        {
            bool isZoomAction;
            // The first SetMoving stores the zoom-action result, and the second ORs in plain
            // navigation activated by the tracked keys and buttons when no action is set.
            isZoomAction = (currentAction == actionType.ZoomWindow || currentAction == actionType.CircleZoom || currentAction == actionType.ZoomToFit);
            bool navigationMouse;
            navigationMouse = IsNavigationMouse(e);
            SetMoving((isZoomAction && navigationMouse));
            SetMoving((Moving | (currentAction == actionType.None && viewport.Navigation.IsActivatedBy(InputTracker, KeyTracker))));
            // CameraMoveBegin is not raised while the camera is animating. RaiseCameraMoveBegin
            // itself ignores repeated calls during one move.
            if (Moving && !viewport.IsCameraAnimating())
            {
                RaiseCameraMoveBegin(GetActiveViewportIndex());
            }
        }

        private bool IsNavigationMouse(System.Windows.Forms.MouseEventArgs e)
        {
            // Either the left button is in the event and still tracked as down, or the event
            // matches one of the configured zoom, pan or rotate bindings.
            return (e.Button & MouseButtons.Left) != 0 && InputTracker.AreButtonsDown(MouseButtons.Left) || MatchesNavigationButtons(e);
        }
        private bool MatchesNavigationButtons(System.Windows.Forms.MouseEventArgs e)
        {
            Viewport viewport;
            viewport = GetActiveViewport();
            // A binding matches only when three things hold: the event button overlaps the
            // configured button, that button is tracked as down, and the current modifier keys
            // equal the configured modifier exactly. For example, a pan bound to middle button
            // plus Shift does not match a middle press made with Shift and Ctrl.
            if ((((int)e.Button & (int)viewport.Zoom.MouseButton.Button) != 0) && ((InputTracker.AreButtonsDown((MouseButtons)viewport.Zoom.MouseButton.Button)) && ((int)System.Windows.Forms.Control.ModifierKeys == (int)viewport.Zoom.MouseButton.ModifierKey)))
            {
                return true;
            }
            else if ((((int)e.Button & (int)viewport.Pan.MouseButton.Button) != 0) && ((InputTracker.AreButtonsDown((MouseButtons)viewport.Pan.MouseButton.Button)) && ((int)System.Windows.Forms.Control.ModifierKeys == (int)viewport.Pan.MouseButton.ModifierKey)))
            {
                return true;
            }
            else if ((((int)e.Button & (int)viewport.Rotate.MouseButton.Button) != 0) && ((InputTracker.AreButtonsDown((MouseButtons)viewport.Rotate.MouseButton.Button)) && ((int)System.Windows.Forms.Control.ModifierKeys == (int)viewport.Rotate.MouseButton.ModifierKey)))
            {
                return true;
            }
            else if (e.Button == 0 && (viewport.Zoom.MouseButton.Button == 0 || viewport.Pan.MouseButton.Button == 0 || viewport.Rotate.MouseButton.Button == mouseButtonsZPR.None))
            {
                return true;
            }
            return false;
        }
		[Description("Occurs when a Zoom/Pan/Rotate camera movement begins.")]
		public event CameraMoveEventHandler CameraMoveBegin
		{
			// Adds the handler without a lock. Combine builds a new delegate from the snapshot,
			// and CompareExchange installs it only if the field still holds that snapshot.
			// Otherwise the loop retries with the newer value, so concurrent subscribers are not
			// lost.
			add
			{
				CameraMoveEventHandler old;
				CameraMoveEventHandler cur;
				old = cameraMoveBegin;
				do
				{
					cur = old;
					CameraMoveEventHandler comb;
					comb = ((CameraMoveEventHandler)(System.Delegate.Combine(cur, value)));
					old = Interlocked.CompareExchange<CameraMoveEventHandler>(ref cameraMoveBegin, comb, cur);
				}
				while ((old != cur));
			}
			// Removal uses the same compare-and-retry loop with Delegate.Remove; removing a
			// handler that is not subscribed leaves the list unchanged.
			remove
			{
				CameraMoveEventHandler old;
				CameraMoveEventHandler cur;
				old = cameraMoveBegin;
				do
				{
					cur = old;
					CameraMoveEventHandler rem;
					rem = ((CameraMoveEventHandler)(System.Delegate.Remove(cur, value)));
					old = Interlocked.CompareExchange<CameraMoveEventHandler>(ref cameraMoveBegin, rem, cur);
				}
				while ((old != cur));
			}
		}
		[Description("Occurs when a Zoom/Pan/Rotate camera movement ends.")]
		public event CameraMoveEventHandler CameraMoveEnd
		{
			// Same lock-free subscription loop as CameraMoveBegin, applied to cameraMoveEnd.
			add
			{
				CameraMoveEventHandler old;
				CameraMoveEventHandler cur;
				old = cameraMoveEnd;
				do
				{
					cur = old;
					CameraMoveEventHandler comb;
					comb = ((CameraMoveEventHandler)(System.Delegate.Combine(cur, value)));
					old = Interlocked.CompareExchange<CameraMoveEventHandler>(ref cameraMoveEnd, comb, cur);
				}
				while ((old != cur));
			}
			remove
			{
				CameraMoveEventHandler old;
				CameraMoveEventHandler cur;
				old = cameraMoveEnd;
				do
				{
					cur = old;
					CameraMoveEventHandler rem;
					rem = ((CameraMoveEventHandler)(System.Delegate.Remove(cur, value)));
					old = Interlocked.CompareExchange<CameraMoveEventHandler>(ref cameraMoveEnd, rem, cur);
				}
				while ((old != cur));
			}
		}
		[Description("Occurs when camera changes its position.")]
		public event CameraMoveEventHandler CameraChanged
		{
			// Same lock-free subscription loop, applied to cameraChanged; subscribers are called
			// from RaiseCameraChanged, either at move begin or on each AnimationTimer tick.
			add
			{
				CameraMoveEventHandler old;
				CameraMoveEventHandler cur;
				old = cameraChanged;
				do
				{
					cur = old;
					CameraMoveEventHandler comb;
					comb = ((CameraMoveEventHandler)(System.Delegate.Combine(cur, value)));
					old = Interlocked.CompareExchange<CameraMoveEventHandler>(ref cameraChanged, comb, cur);
				}
				while ((old != cur));
			}
			remove
			{
				CameraMoveEventHandler old;
				CameraMoveEventHandler cur;
				old = cameraChanged;
				do
				{
					cur = old;
					CameraMoveEventHandler rem;
					rem = ((CameraMoveEventHandler)(System.Delegate.Remove(cur, value)));
					old = Interlocked.CompareExchange<CameraMoveEventHandler>(ref cameraChanged, rem, cur);
				}
				while ((old != cur));
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int CameraChangedFrequency
		{
			get { return cameraChangedFrequency; }
			// The new value becomes the AnimationTimer interval in milliseconds. A running timer
			// is stopped and started again so the new interval applies from now on, not only after
			// the next tick.
			set 
			{
				cameraChangedFrequency = value;
				if (AnimationTimer != null)
				{
					AnimationTimer.Interval = cameraChangedFrequency;
					if (AnimationTimer.Enabled) { AnimationTimer.Stop(); AnimationTimer.Start(); }
				}
			}
		}
		/// <summary>
		/// The tick can arrive off the UI thread, so the event is marshalled through Invoke;
		/// otherwise it is raised directly.
		/// </summary>
		private void OnCameraTimerTick(object sender, EventArgs e)
		{
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate () { RaiseCameraChanged(GetActiveViewportIndex()); }));
            }
            else
            {
                RaiseCameraChanged(GetActiveViewportIndex());
            }
		}
		internal void RaiseCameraChanged(int viewportIndex)
		{
			// Progressive counters are reset on every camera change, before subscribers run.
			ResetProgressiveCounters();
			if (cameraChanged != null) { cameraChanged(this, new CameraMoveEventArgs(viewportIndex)); }
		}
		/// <summary>
		/// cameraMoveStarted records that a move is in progress, so repeated calls raise CameraMoveBegin only
		/// once until RaiseCameraMoveEnd clears it; when cameraMoveEventsSuppressed is set, no begin event is raised at
		/// all.
		/// </summary>
		internal void RaiseCameraMoveBegin(int viewportIndex)
		{
			if (cameraMoveEventsSuppressed) { return; }
			if (cameraMoveStarted) { return; }
			ResetProgressiveCounters();
            if (cameraMoveBegin != null)
            {
                cameraMoveBegin(this, new CameraMoveEventArgs(viewportIndex));
            }
            // The first CameraChanged is raised at once and the timer is started to repeat it
            // while the move lasts. This happens only when there are subscribers and the timer is
            // not already running.
            if (cameraChanged != null && !AnimationTimer.Enabled)
            {
                RaiseCameraChanged(GetActiveViewportIndex());
                AnimationTimer.Start();
            }
			cameraMoveStarted = true;
		}
		internal void RaiseCameraMoveEnd(int viewportIndex)
		{
			bool needsRepaint;
            RaiseCameraMoveEnd(viewportIndex, out needsRepaint);
		}
        /// <summary>
        /// Returns at once with needsRepaint false if no move was started. Otherwise it saves the
        /// view into the viewport's saved views, raises CameraMoveEnd, and reports whether Mouse3D
        /// moved its centre to the target. It then stops the change timer and clears
        /// cameraMoveStarted so the next move can begin again.
        /// </summary>
        internal void RaiseCameraMoveEnd(int viewportIndex, out bool needsRepaint)
        {
            if (!cameraMoveStarted)
            {
                needsRepaint = false;
                return;
            }
            Viewports[viewportIndex].SavedViews.Save();
            if (cameraMoveEnd != null) { cameraMoveEnd(this, new CameraMoveEventArgs(viewportIndex)); }
            needsRepaint = Mouse3D.SetCenterToTarget(Viewports[viewportIndex]);
            if (AnimationTimer != null && AnimationTimer.Enabled) { AnimationTimer.Stop(); }
            cameraMoveStarted = false;
        }
		/// <summary>
		/// All zoom, pan and rotate overloads below act on the active viewport only; those without
		/// an animate argument leave animation to the viewport's own overload.
		/// </summary>
		public virtual void ZoomCamera(int dy) 
		{
			GetActiveViewport().ZoomCamera(dy);
		}
		public virtual void ZoomCamera(int dy, bool animate)
		{
			GetActiveViewport().ZoomCamera(dy, animate);
		}
		public virtual void ZoomCamera(Point mousePos, int dy) 
		{
			GetActiveViewport().ZoomCamera(mousePos, dy);
		}
		public virtual void ZoomCamera(Point mousePos, int dy, bool animate)
		{
			GetActiveViewport().ZoomCamera(mousePos, dy, animate);
		}
		public virtual void ZoomCamera(int dy, double zoomSpeed)
		{
			GetActiveViewport().ZoomCamera(dy, zoomSpeed);
		}
		public virtual void ZoomCamera(int dy, double zoomSpeed, bool animate)
		{
			GetActiveViewport().ZoomCamera(dy, zoomSpeed, animate);
		}
		public virtual void PanCamera(Point from, Point to)
		{
			GetActiveViewport().PanCamera(from, to);
		}
		public virtual void PanCamera(Point from, Point to, bool animate)
		{
			GetActiveViewport().PanCamera(from, to, animate);
		}
		internal virtual void RotateCamera3(int from, int to)
		{
			GetActiveViewport().RotateCamera(from, to);
		}
		internal virtual void RotateCamera2(int from, int to, bool animate)
		{
			GetActiveViewport().RotateCamera(from, to, animate);
		}
		internal virtual void RotateCamera8(Point from, Point to)
		{
			GetActiveViewport().RotateCamera(from, to);
		}
		/// <summary>
		/// The camera is rotated with the workspace default AnimateCamera as the animate flag.
		/// </summary>
		internal virtual void RotateCamera7(Vector3D direction, Vector3D aroundThis)
		{
			RotateCamera6(direction, aroundThis, AnimateCamera);
		}
		internal virtual void RotateCamera6(Vector3D direction, Vector3D aroundThis, bool animate)
		{
			GetActiveViewport().RotateCamera(direction, aroundThis, animate);
		}
		/// <summary>
		/// The camera is rotated with the workspace default AnimateCamera as the animate flag.
		/// </summary>
		internal virtual void RotateCamera5(Vector3D direction, double degree, bool clockWiseOrderMap)
		{
			RotateCamera4(direction, degree, clockWiseOrderMap, AnimateCamera);
		}
		internal virtual void RotateCamera4(Vector3D direction, double degree, bool clockWiseOrderMap, bool animate)
		{
			GetActiveViewport().RotateCamera(direction, degree, clockWiseOrderMap, animate);
		}
        internal bool IsMagnifyingGlassActive()
        {
            // The glass counts as active only while the magnifying-glass action is set and the
            // glass is not locked in place.
            return ActionMode == actionType.MagnifyingGlass && !MagnifyingGlass.IsLocked();
        }
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (Viewports.Count == 0)
            {
                return;
            }
            // The flattened tree is cleared on every mouse up unless fast transparency is in use.
            if (!UseFastTransparency())
            {
                ClearFlattenedTree(false);
            }
            // Only HandleMouseUp receives the viewport-mapped arguments. Toolbars, the progress
            // indicator, the view cube and the manipulator receive the raw control-space event.
            System.Windows.Forms.MouseEventArgs mappedArgs = e;
            MapMouseToViewport(GetActiveViewport(), ref (mappedArgs));
            Viewport viewport;
            viewport = GetActiveViewport();
            bool handled;
            handled = false;
            // Every visible toolbar gets the event, even after one has handled it; handled
            // collects whether any of them did.
            foreach (ToolBar ToolBar in viewport.ToolBars)
            {
                if (ToolBar.Visible)
                {
                    handled = handled | ToolBar.MouseUp(this, e, OnToolBarButtonClicked);
                }
            }
            // The progress indicator can take clicks only while it is shown or the background
            // worker is busy.
            if (ProgressIndicator.IsShown() || backgroundWorker.IsBusy)
            {
                handled = handled | ProgressIndicator.MouseUp(this, e);
            }
            // An active navigation ends here and the normal mouse-up handling is skipped.
            // Otherwise the regular handler runs only if no overlay consumed the click.
            if (IsNavigationActive2())
            {
                EndZoomPanRotate(viewport);
            }
            else
            {
                if (!handled)
                {
                    HandleMouseUp(mappedArgs);
                }
                if (viewport.Navigation.IsActivatedBy(InputTracker, KeyTracker))
                {
                    SetNavigationActive2(false);
                }
            }
            InputTracker.SetButtonsUp(e.Button);
            if (viewport.ViewCubeIcon != null)
            {
                viewport.ViewCubeIcon.OnMouseUp(e, viewport);
            }
            Manipulator.OnMouseUp(e, viewport);
            // -1 marks a position as unset. The move position is always reset, while the down and
            // last positions are reset only when the left button is released.
            MouseMovePosition.X = -1;
            MouseMovePosition.Y = -1;
            if (e.Button == MouseButtons.Left)
            {
                MouseDownPosition.X = -1;
                MouseDownPosition.Y = -1;
                LastMousePosition.X = -1;
                LastMousePosition.Y = -1;
            }
            // The cursor clip is kept while a drag is still flagged, so a drag that continues is
            // not released early.
            if (!isDragging) 
            {
                ClipCursor(Rectangle.Empty); 
            }
            // During a camera animation the move is not closed here, so CameraMoveEnd does not
            // fire in the middle of the animation.
            if (!viewport.IsCameraAnimating())
            {
                FinishMoving(GetActiveViewportIndex());
            }
            if (ActionMode == actionType.MagnifyingGlass && MagnifyingGlass.IsLocked())
            {
                MagnifyingGlass.MoveTo(this, e.Location);
            }
            // Clearing refreshPending here ends any wheel-debounce movement state that
            // IsMovingOrDragging reports.
            refreshPending = false;
            // The final repaint is skipped while a camera animation is running or while the lasso
            // holds points.
            if (!viewport.IsCameraAnimating() && !lassoSelector.HasPoints())
            {
                PaintBackBuffer();
                SwapBuffers();
            }
        }
		/// <summary>
		/// Restores the action that was active before navigation. If the camera moved, or plain
		/// selection is the current and tool action, the view is saved and the move is closed,
		/// unless an animation is still running.
		/// </summary>
		protected void EndZoomPanRotate(Viewport viewport)
		{
			ActionMode = PreviousAction;
			SetNavigationActive(false);
			if (Moving || (currentAction == actionType.Select && ToolAction == actionType.Select))
			{
				if (!viewport.IsCameraAnimating())
				{
					viewport.SavedViews.Save();					
					FinishMoving(GetActiveViewportIndex());
				}
			}
		}
		/// <summary>
		/// SetNavigationActive is called only when the flag actually changes, so repeated calls
		/// with the same value have no effect.
		/// </summary>
		private void SetNavigationActive2(bool active)
		{
			if (active)
			{
				if (!navigationActive)
				{
					navigationActive = true;
					SetNavigationActive(true);
				}
			}
			else
			{
				if (navigationActive)
				{
					navigationActive = false;
					SetNavigationActive(false);
				}
			}
		}
		internal void RenderForViewport(int viewportIndex)
		{
			// BackgroundProgressValue holds the viewport index only for the duration of this paint
			// and swap, and is set to -1 afterwards.
			BackgroundProgressValue = viewportIndex;
			PaintBackBuffer();
			SwapBuffers();
			BackgroundProgressValue = -1;
		}
		/// <summary>
		/// Groups the action types into pick, box and polygon selection; the wheel handler uses the
		/// polygon group to allow zooming while a polygon is being drawn.
		/// </summary>
		protected bool IsSelectAction()
		{
			return IsSelectByPickAction() || IsSelectByBoxAction() || IsSelectByPolygonAction();
		}
		protected bool IsSelectByPickAction()
		{
			return currentAction == actionType.SelectVisibleByPick || currentAction == actionType.SelectSingleByPick || currentAction == actionType.SelectNoZoomNoPanNoRotate || currentAction == actionType.WindowSelect;
		}
		protected bool IsSelectByBoxAction()
		{
			return currentAction == actionType.SelectVisibleByBox || currentAction == actionType.WindowDeselect || currentAction == actionType.SelectVisibleByFrustum;
		}
		protected bool IsSelectByPolygonAction()
		{
			return currentAction == actionType.SelectVisibleByPolygon || currentAction == actionType.CrossingDeselect || currentAction == actionType.CrossingSelect;
		}
		/// <summary>
		/// EnsureViewports runs first so that an empty viewport list raises EyeshotException
		/// instead of failing on the active index lookup.
		/// </summary>
		public void SaveView(out Camera saved)
		{
		    EnsureViewports();
		    GetActiveViewport().SaveView(out saved);
		}
		public void RestoreView(Camera saved)
		{
		    EnsureViewports();
		    GetActiveViewport().RestoreView(saved);
		}
		/// <summary>
		/// Creates the 300 ms debounce timer only once; later calls keep the existing timer and its
		/// tick handler.
		/// </summary>
		private void CreateRefreshTimer()
		{
			if (debouncingTimer != null) { return; }
			debouncingTimer = new System.Windows.Forms.Timer();
			debouncingTimer.Interval = 300;
			debouncingTimer.Tick += OnRefreshTimerTick;
		}
		/// <summary>
		/// In design mode the timer is not started and false is returned, so the debounced refresh
		/// never runs there.
		/// </summary>
		private bool StartRefreshTimer()
		{
			if (IsDesignMode()) { return false; }
			debouncingTimer.Start();
			return true;
		}
		/// <summary>
		/// Runs once the wheel has been idle for 300 ms. It resets the notch counter and stops the
		/// timer, refits the near and far planes, and renders the active viewport once.
		/// </summary>
		private void OnRefreshTimerTick(object sender, System.EventArgs e)
		{
			UiTimerTicks = 0;
			debouncingTimer.Stop(); refreshPending = false;
			if (!UseFastTransparency()) 
			{ 
				ClearFlattenedTree(false); 
			}			
			AdjustNearAndFarPlanes();
			RenderForViewport(GetActiveViewportIndex());
			bool needsRepaint;
			needsRepaint = false;
			// When the action is WindowSelect and FpsCounter is 0, a synthetic click with no
			// button at the current cursor position is fed to the selection handler. A repaint is
			// then needed if that click added or removed any items.
			if ((ActionMode == actionType.WindowSelect && FpsCounter == 0))
			{
                Point mousePosition = GetClientMousePosition();
                MouseEventArgs mouseArgs = new MouseEventArgs(MouseButtons.None, 0, mousePosition.X, mousePosition.Y, 0);
                bool context;
                context = false;
				HandleSelectionClick(mouseArgs, IsMouseOverOverlay(GetActiveViewport(), mouseArgs), GetActiveViewport(), ref context);
				if (mediator.AddedItems.Count > 0 || mediator.RemovedItems.Count > 0)
				{
					needsRepaint = true;
				}
			}
			// Interaction ends before the move is closed. The final repaint happens only if the
			// selection or the Mouse3D re-centring changed something, since the frame was already
			// rendered above.
			GetActiveViewport().SetInteracting(false);
            bool cameraRepaint;
			RaiseCameraMoveEnd(GetActiveViewportIndex(), out cameraRepaint);
			needsRepaint = needsRepaint | cameraRepaint;
			if (!needsRepaint) { return; } 
			PaintBackBuffer();
			SwapBuffers();
		}
        protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (Viewports.Count == 0)
            {
                return;
            }
            // The sorted entities are refreshed only on the first notch since the last debounce
            // tick; UiTimerTicks counts notches until OnRefreshTimerTick sets it back to 0.
            if (UiTimerTicks++ == 0)
            {
                UpdateSortedEntities();
            }
            System.Windows.Forms.MouseEventArgs args;
            System.Windows.Forms.MouseEventArgs mappedArgs;
            args = e;
            {
                mappedArgs = args;
                if (!MapMouseToViewport(GetActiveViewport(), ref (mappedArgs)))
                {
                    return;
                }
                // The first notch of a burst marks the viewport as interacting. While the debounce
                // timer already runs, the space-mouse input type ignores further wheel input.
                if (!debouncingTimer.Enabled)
                {
                    GetActiveViewport().SetInteracting(true);
                }
                else if (_mouseInputType == mouseInputType.Space)
                {
                    return;
                }
                // Wheel zoom is ignored during another camera move, and while isDragging is set unless a
                // polygon selection is under way.
                if (Moving || (isDragging && !IsSelectByPolygonAction()))
                {
                    return;
                }
                Viewport viewport;
                viewport = GetActiveViewport();
                refreshPending = true;
                int delta;
                // Only the sign of the wheel delta is kept, so each event zooms by a fixed step.
                // For example, a Delta of 120 or 240 gives 32 and -120 gives -32, and
                // ReverseMouseWheel flips the sign.
                delta = System.Math.Sign(mappedArgs.Delta) * 32;
                if (viewport.Zoom.ReverseMouseWheel)
                {
                    delta = -delta;
                }
                if (viewport.Zoom.Enabled)
                {
                    // Zoom styles other than these two do not zoom here, but the matrices, redraw
                    // and move-begin below still run.
                    switch (viewport.Zoom.ZoomStyle)
                    {
                        case zoomStyleType.NoPivotPoint:
                            ZoomCamera(delta, false);
                            break;
                        case zoomStyleType.PivotPointUnderCursor:
                            ZoomCamera(mappedArgs.Location, delta, false);
                            break;
                    }
                }
                // Camera matrices are rebuilt at once so the redraw shows the new zoom. The Z
                // range is invalidated because the near and far planes are only refitted at the
                // debounce tick.
                viewport.SetCameraMatrices(GetHeight(), true);
                DefaultAction = actionType.None;
                RedrawCurrent();
                viewport.Camera.InvalidateZRange(true);
                RaiseCameraMoveBegin(GetActiveViewportIndex());
                // Stopping before starting restarts the 300 ms interval, so the refresh happens
                // 300 ms after the last notch, not the first.
                debouncingTimer.Stop();
                StartRefreshTimer();
            }
        }
		private Point GetClientMousePosition()
		{
			return PointToClient(System.Windows.Forms.Control.MousePosition);
		}
		public void AdjustNearAndFarPlanes()
		{
			// Fits the active viewport's near and far planes to the points from GetBoundingPoints.
			GetActiveViewport().SetNearAndFarPlanes(GetBoundingPoints(GetActiveViewport()));
		}
		/// <summary>
		/// Collects the corners of a box around the scene and the temporary entities. A min X of
		/// double.MaxValue marks a box as empty and leaves it out; if both are empty the list comes
		/// back empty.
		/// </summary>
		internal List<Point3D> GetBoundingPoints(Viewport viewport)
		{
			List<Point3D> extents;
			Plane plane;
			Point3D min;
			List<Point3D> points;
			points = new List<Point3D>(13);
			extents = new List<Point3D>(2);
			if (boundingBoxSettings.SceneBoxMin.X != double.MaxValue)
			{
				extents.Add(boundingBoxSettings.SceneBoxMin);
				extents.Add(boundingBoxSettings.SceneBoxMax);
			}
            if (TempEntities2.globalMin.X != double.MaxValue)
            {
                extents.Add(TempEntities2.globalMin);
                extents.Add(TempEntities2.globalMax);
            }
            if (extents.Count > 0)
            {
                Point3D max;
                Utility.ComputeBoundingBox(extents, out min, out max);
                // With planar reflections in rendered mode, the reflection of the box's max corner
                // sets a height limit; otherwise, on hardware acceleration outside wireframe, the
                // shadow plane base does. ApplyOrientationBounds lowers min to that limit before
                // the corners are built from min and max.
                if (viewport.DisplayMode == displayType.Rendered && RenderedDisplaySettings.PlanarReflections)
                {
                    plane = ComputePlanarReflectionPlane();
                    Point3D reflected;
                    reflected = plane.Reflect(max);
                    ApplyOrientationBounds(viewport, min, Vector3D.Dot(plane.AxisZ, new Vector3D(plane.Origin + plane.DistanceTo(reflected) * plane.AxisZ)));
                }
                else if (ControlData.isHardwareAccelerated && viewport.DisplayMode != displayType.Wireframe)
                {
                    ApplyOrientationBounds(viewport, min, planarShadowRenderer.GetZPositionBase(OrientationMode2, null, min, max, GetDoubleValueOne()));
                }
                points.AddRange(Utility.GetBoundingBoxCorners(min, max));
            }
			return points;
		}
        /// <summary>
        /// Lowers only the up-axis coordinate of min: Z for UpAxisZ, Y for UpAxisY, and only when
        /// the limit is below it. For example, with UpAxisZ, min.Z 5 and limit -2, min.Z becomes
        /// -2; other orientations leave min as it is.
        /// </summary>
        private void ApplyOrientationBounds(Viewport viewport, Point3D min, double limit)
        {
            switch (OrientationMode)
            {
                case orientationType.UpAxisZ:
                    if (limit < min.Z)
                    {
                        min.Z = limit;
                    }
                    break;
                case orientationType.UpAxisY:
                    if (limit < min.Y)
                    {
                        min.Y = limit;
                    }
                    break;
            }
        }
        internal void UpdateBoundingBoxIfDirty()
        {
            // The update is skipped for a Design that has more than one parent and an open sketch.
            Design Design = this as Design;
            if (Design != null && Design.Parents.Count > 1 && Design.CurrentSketch != null)
            {
                return;
            }
            if (Document.isBoundingBoxDirty)
            {
                CursorContainer CursorContainer = CreateCursorContainer();
                // The wait cursor is shown around the update only in the two modes that include
                // the bounding box, and the cursor saved beforehand is restored after it in the
                // same modes.
                switch (WaitCursorMode2)
                {
                    case waitCursorType.BoundingBoxOnly:
                    case waitCursorType.RegenAndBoundingBox:
                        SetCursorForType(cursorType.Wait);
                        break;
                }
                UpdateBoundingBox();
                switch (WaitCursorMode2)
                {
                    case waitCursorType.BoundingBoxOnly:
                    case waitCursorType.RegenAndBoundingBox:
                        SetCursorFromContainer(CursorContainer);
                        break;
                }
            }
        }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[NotifyParentProperty(true)]
		public ViewportList Viewports
		{
			get { return viewports; }
			// The assigned list is given this workspace as its owner.
			set { viewports = value; viewports.SetOwner(this); }
		}
		private bool AllowUpdate()
		{
			return true;
		}
		/// <summary>
		/// Clears the viewports, initialises them again and updates the scene.
		/// </summary>
		private void ResetViewports()
		{
			Viewports.Clear();
			InitializeViewports();
			UpdateScene();
		}
		internal int GetActiveViewportIndex()
		{
			return activeViewportIndex;
		}
		internal void SetActiveViewportIndex(int index)
		{
			// The range check runs only when viewports exist and hit testing is off; in any other
			// case the index is stored unchecked.
			if (viewports != null && !IsHitTestEnabled)
			{
				if (index >= Viewports.Count || index < 0) { throw new EyeshotException(StringTable.lha(873629780)); }
			}
			activeViewportIndex = index;
		}
		internal Viewport GetActiveViewport()
		{
			return Viewports[activeViewportIndex];
		}
		/// <summary>
		/// Gets the viewport the user works in.
		/// </summary>
		[Browsable(false)]
		public Viewport ActiveViewport => GetActiveViewport();
		internal void SetViewportsForDesignTime(DesignTimeFuncHandler handler)
		{
            // A handler is added only while none is registered, so a second call made while one is
            // set has no effect.
            if (viewportsDesignTime == null) { AddViewportsDesignTimeHandler(handler); }
		}
		internal void RestoreViewportsForDesignTime(DesignTimeFuncHandler handler)
		{
            if (restoreDesignTime == null) { AddRestoreDesignTimeHandler(handler); }
		}
		/// <summary>
		/// Lock-free compare-and-retry combine of the handler into viewportsDesignTime, the same
		/// pattern the camera events use.
		/// </summary>
		private void AddViewportsDesignTimeHandler(DesignTimeFuncHandler handler)
		{
			DesignTimeFuncHandler old;
			DesignTimeFuncHandler cur;
			old = viewportsDesignTime;
			do
			{
				cur = old;
				DesignTimeFuncHandler comb;
				comb = ((DesignTimeFuncHandler)(System.Delegate.Combine(cur, handler)));
				old = Interlocked.CompareExchange<DesignTimeFuncHandler>(ref viewportsDesignTime, comb, cur);
			}
			while ((old != cur));
		}
		/// <summary>
		/// Lock-free compare-and-retry removal of the handler from viewportsDesignTime.
		/// </summary>
		private void RemoveViewportsDesignTimeHandler(DesignTimeFuncHandler handler)
		{
			DesignTimeFuncHandler old;
			DesignTimeFuncHandler cur;
			old = viewportsDesignTime;
			do
			{
				cur = old;
				DesignTimeFuncHandler rem;
				rem = ((DesignTimeFuncHandler)(System.Delegate.Remove(cur, handler)));
				old = Interlocked.CompareExchange<DesignTimeFuncHandler>(ref viewportsDesignTime, rem, cur);
			}
			while ((old != cur));
		}
		/// <summary>
		/// Lock-free compare-and-retry combine of the handler into restoreDesignTime.
		/// </summary>
		private void AddRestoreDesignTimeHandler(DesignTimeFuncHandler handler)
		{
			DesignTimeFuncHandler old;
			DesignTimeFuncHandler cur;
			old = restoreDesignTime;
			do
			{
				cur = old;
				DesignTimeFuncHandler comb;
				comb = ((DesignTimeFuncHandler)(System.Delegate.Combine(cur, handler)));
				old = Interlocked.CompareExchange<DesignTimeFuncHandler>(ref restoreDesignTime, comb, cur);
			}
			while ((old != cur));
		}
		/// <summary>
		/// Lock-free compare-and-retry removal of the handler from restoreDesignTime.
		/// </summary>
		private void RemoveRestoreDesignTimeHandler(DesignTimeFuncHandler handler)
		{
			DesignTimeFuncHandler old;
			DesignTimeFuncHandler cur;
			old = restoreDesignTime;
			do
			{
				cur = old;
				DesignTimeFuncHandler rem;
				rem = ((DesignTimeFuncHandler)(System.Delegate.Remove(cur, handler)));
				old = Interlocked.CompareExchange<DesignTimeFuncHandler>(ref restoreDesignTime, rem, cur);
			}
			while ((old != cur));
		}
		void IWorkspaceInternal.SuspendUpdate(bool suspend)
		{
			SetSuspendUpdate(suspend);
		}
		internal void SetSuspendUpdate(bool suspend)
		{
			// Logs a warning holding the previous and the new suspend state each time it is
			// called, even if the value does not change.
			devDept.Diagnostic.Logger.Instance.Warn(
				InstanceId,
				$"{StringTable.lha(873629857)}{updatesSuspended}{StringTable.lha(873629945)}{suspend}{StringTable.lha(873629924)}");
			updatesSuspended = suspend;
		}
		void IWorkspaceInternal.UpdateWorkspace()
		{
			UpdateScene();
		}
		/// <summary>
		/// When updatesSuspended is set, updates are suspended and nothing is done. The design-time handlers
		/// run before and after the near and far planes are refitted, and the plane refit is
		/// skipped when the active index is out of range.
		/// </summary>
		internal void UpdateScene()
		{
			if (updatesSuspended) { return; }	
			// The scene is refreshed here only in design mode with a render context, and the
			// control is then invalidated to repaint.
			if (renderContext != null && IsDesignMode())
			{
				UpdateDesignModeScene();
				if (viewportsDesignTime != null) { viewportsDesignTime(); }
				if (GetActiveViewportIndex() >= 0 && GetActiveViewportIndex() < Viewports.Count) { AdjustNearAndFarPlanes(); }
				if (restoreDesignTime != null) { restoreDesignTime(); }
				Invalidate();
			}
        }
        internal void ReloadEntities()
        {
            // Redraws the planar shadows for the active entities within the scene box, whenever a
            // render context and a shadowed viewport exist.
            if (renderContext != null && HasShadowedViewport())
            {
                planarShadowRenderer.DrawShadows(RendererVersion, GetActiveEntities(), boundingBoxSettings.SceneBoxMin, boundingBoxSettings.SceneBoxMax, this);
            }
        }
        internal void UploadEntities()
        {
            if (Viewports.Count == 0)
            {
                return;
            }
            if (renderContext == null)
            {
                return;
            }
            IList<Entities.Entity> source = GetActiveEntities();
            // Shadows are drawn only when there are active entities, a shadowed viewport, a
            // significant scene extent and active display modes.
            if (!(source.Count <= 0 || !HasShadowedViewport() || !IsSceneExtentSignificant() || !HasActiveDisplayModes()))
            {
                try
                {
                    planarShadowRenderer.DrawShadows(RendererVersion, source, boundingBoxSettings.SceneBoxMin, boundingBoxSettings.SceneBoxMax, this);
                    RecoverFromGlError();
                }
                catch (Exception ex)
                {
                    SetPaintError(ex.ToString());
                    if (ErrorHandler != null)
                    {
                        ErrorHandler(this, new ErrorOccurredEventArgs(ex.ToString(), ex.StackTrace, renderContext.GraphicsDataWithError));
                    }
                }
            }
        }
        /// <summary>
        /// Throws EyeshotException when there are no viewports; callers use it before indexing the
        /// active viewport.
        /// </summary>
        private protected void EnsureViewports()
        {
            if (Viewports.Count == 0) { throw new EyeshotException(StringTable.lha(873630009)); }
        }
    }
}
