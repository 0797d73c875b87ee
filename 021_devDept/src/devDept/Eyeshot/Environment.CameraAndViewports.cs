/*
 * Hosts the camera, mouse and viewport plumbing of the environment, forwarding most camera and
 * display calls to the viewport at activeViewportIndex. Mouse-up and mouse-wheel input flows
 * through toolbars, the progress bar, selection, navigation and the rubberband. The wheel handler
 * then restarts hoverTimer, so a single tick fires once the wheel goes quiet; that tick does the
 * deferred work, saves the view and raises the end of the camera move. Camera-move events are
 * paired by the isAnimating flag, which RaiseCameraMoveStart sets and RaiseCameraMoveEnd clears,
 * while animationTimer repeats CameraChanged during a move. The rest adds bounding-box,
 * near/far-plane, design-time delegate and light-preset helpers.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using devDept.Eyeshot.Collections;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control.Labels;
using devDept.Geometry;
using devDept.Graphics;
using Point = System.Drawing.Point;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        #region Camera movement events

        /// <summary>Occurs when a Zoom/Pan/Rotate camera movement ends.</summary>
        [Description("Occurs when a Zoom/Pan/Rotate camera movement ends.")]
        public event CameraMoveEventHandler CameraMoveEnd
        {
            // Subscribers are stored in cameraMovingHandler, which RaiseCameraMoveEnd invokes once
            // per move, after isAnimating was set by a matching start.
            add { cameraMovingHandler += value; }
            remove { cameraMovingHandler -= value; }
        }

        /// <summary>Occurs when camera changes its position.</summary>
        [Description("Occurs when camera changes its position.")]
        public event CameraMoveEventHandler CameraChanged
        {
            // Subscribers are stored in cameraChangedHandler; RaiseCameraMoveStart calls them once
            // at the start of a move and RaiseCameraChanged calls them again.
            add { cameraChangedHandler += value; }
            remove { cameraChangedHandler -= value; }
        }

        /// <summary>
        /// Gets or sets value representing minimum time (in ms) between two consecutive CameraChanged events.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int CameraChangedFrequency
        {
            // The interval is kept in MaxUndoSteps as it stands, so reading this property returns
            // that field.
            get { return MaxUndoSteps; }
            set
            {
                MaxUndoSteps = value;
                // With no timer yet, the value is only stored and is applied when the timer later
                // reads it.
                if (animationTimer != null)
                {
                    animationTimer.Interval = MaxUndoSteps;
                    // Stopping and starting a running timer restarts its countdown, so the new
                    // interval counts from now and not from the previous tick.
                    if (animationTimer.Enabled)
                    {
                        animationTimer.Stop();
                        animationTimer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Invoked when camera position and direction changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCameraChangedTick(object sender, EventArgs e)
        {
            // Raising from the dispatcher thread lets handlers touch UI objects; when called from
            // any other thread, the call is marshalled with a blocking Invoke.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new System.Action(() => RaiseCameraChanged(GetActiveViewportIndex())));
            }
            else
            {
                RaiseCameraChanged(GetActiveViewportIndex());
            }
        }

        internal void RaiseCameraChanged(int viewportIndex)
        {
            // With no subscribers nothing is allocated; the index is passed through as given.
            if (cameraChangedHandler != null)
            {
                cameraChangedHandler(this, new CameraMoveEventArgs(viewportIndex));
            }
        }

        internal void RaiseCameraMoveStart(int viewportIndex)
        {
            // Auto-fit and an already running move both suppress the start, so a continuous wheel
            // or drag raises the start event only once until RaiseCameraMoveEnd clears
            // isAnimating.
            if (isAutoFitEnabled)
                return;

            if (isAnimating)
                return;

            if (cameraMoveStartedHandler != null)
            {
                cameraMoveStartedHandler(this, new CameraMoveEventArgs(viewportIndex));
            }

            // CameraChanged is raised at once and then repeated by animationTimer at
            // CameraChangedFrequency; the Enabled check keeps a second start from restarting the
            // countdown.
            if (cameraChangedHandler != null && !animationTimer.Enabled)
            {
                RaiseCameraChanged(GetActiveViewportIndex());
                animationTimer.Start();
            }

            // Set last, so the guard above blocks every later start until the end call resets it.
            isAnimating = true;
        }

        internal void RaiseCameraMoveEnd(int viewportIndex)
        {
            // An end without a matching start is ignored, which keeps start and end events paired.
            if (!isAnimating)
                return;

            if (cameraMovingHandler != null)
            {
                cameraMovingHandler(this, new CameraMoveEventArgs(viewportIndex));
            }

            // Stopping the timer ends the periodic CameraChanged calls for this move.
            if (animationTimer != null)
            {
                if (animationTimer.Enabled)
                    animationTimer.Stop();
            }

            isAnimating = false;
        }

        #endregion

        #region Pan Zoom & Rotate methods

        /// <summary>
        /// Each zoom, pan and rotate overload below only forwards to the active viewport; none of
        /// them checks that a viewport exists.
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

        internal virtual void RotateCamera3(int dx, int dy)
        {
            GetActiveViewport().RotateCamera(dx, dy);
        }

        internal virtual void RotateCamera2(int dx, int dy, bool animate)
        {
            GetActiveViewport().RotateCamera(dx, dy, animate);
        }

        internal virtual void RotateCamera8(Point p1, Point p2)
        {
            GetActiveViewport().RotateCamera(p1, p2);
        }

        /// <summary>
        /// Uses the environment-wide AnimateCamera flag as the animate choice for the overload
        /// below.
        /// </summary>
        internal virtual void RotateCamera7(Vector3D axisOfRotation, Vector3D direction)
        {
            RotateCamera6(axisOfRotation, direction, AnimateCamera);
        }

        internal virtual void RotateCamera6(Vector3D axisOfRotation, Vector3D direction, bool animate)
        {
            GetActiveViewport().RotateCamera(axisOfRotation, direction, animate);
        }

        /// <summary>
        /// Same as above: the animate flag comes from AnimateCamera.
        /// </summary>
        internal virtual void RotateCamera5(Vector3D axisOfRotation, double angle, bool toward)
        {
            RotateCamera4(axisOfRotation, angle, toward, AnimateCamera);
        }

        internal virtual void RotateCamera4(Vector3D axisOfRotation, double angle, bool toward, bool animate)
        {
            GetActiveViewport().RotateCamera(axisOfRotation, angle, toward, animate);
        }

        #endregion

        #region MouseEventArgs

        #region MouseUp

        /// <summary>
        /// True only in magnifying-glass mode while the glass is outside its bounds.
        /// </summary>
        internal bool IsMagnifyingGlassActive()
        {
            return (ActionMode == actionType.MagnifyingGlass && !MagnifyingGlass.IsInBounds());
        }

        /// <summary>
        /// Order matters here: toolbars and the progress bar get the raw event first; their handled
        /// result then decides whether selection sees the release; only after that are the drag
        /// state and timers reset and a frame drawn.
        /// </summary>
        internal void HandleMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            // With no viewports there is no active viewport to route to, so the event is dropped.
            if (Viewports2.Count == 0)
                return;

            ClearBlockCache();

            // e2 holds the position converted to the active viewport for selection, while toolbars
            // and the progress bar keep the unconverted e.
            System.Windows.Forms.MouseEventArgs e2 = e;
            ConvertMouseToViewport(GetActiveViewport(), ref e2);

            Viewport tempvp = GetActiveViewport();

            bool handled = false;
            foreach (ToolBar tb in tempvp.ToolBars)
            {
                if (!tb.Visible)
                    continue;

                // Results are OR-ed, so a release consumed by any visible toolbar counts as
                // handled.
                handled |= tb.OnMouseMove(this, e, (s, args) =>
                {
                    // isHiddenLinesEnabled is held true only while this callback runs and is
                    // cleared at its end.
                    isHiddenLinesEnabled = true;

                    bool handleTbButton = false;
                    actionType newAction = actionType.None;

                    ToolBarButton tbb = (ToolBarButton)s;

                    // Zoom-window and magnifying-glass buttons are always treated as mode toggles;
                    // zoom, pan and rotate become toggles only when their settings are enabled,
                    // otherwise the click does nothing.
                    if (tbb is ZoomWindowToolBarButton)
                    {
                        if (tbb.GetDisplayState() == ToolBarButton.ToolBarButtonState.Down)
                            newAction = actionType.ZoomWindow;

                        handleTbButton = true;
                    }
                    else if (tbb is MagnifyingGlassToolBarButton)
                    {
                        if (tbb.GetDisplayState() == ToolBarButton.ToolBarButtonState.Down)
                            newAction = actionType.MagnifyingGlass;

                        handleTbButton = true;
                    }
                    else if (tbb is ZoomToolBarButton)
                    {
                        if (ZoomSettingsInternal.Enabled)
                        {
                            if (tbb.GetDisplayState() == ToolBarButton.ToolBarButtonState.Down)
                                newAction = actionType.Zoom;

                            handleTbButton = true;
                        }
                    }
                    else if (tbb is PanToolBarButton)
                    {
                        if (PanSettingsInternal.Enabled)
                        {
                            if (tbb.GetDisplayState() == ToolBarButton.ToolBarButtonState.Down)
                                newAction = actionType.Pan;

                            handleTbButton = true;
                        }
                    }
                    else if (tbb is RotateToolBarButton)
                    {
                        if (RotateSettingsInternal.Enabled)
                        {
                            if (tbb.GetDisplayState() == ToolBarButton.ToolBarButtonState.Down)
                                newAction = actionType.Rotate;

                            handleTbButton = true;
                        }
                    }
                    else if (tbb is ZoomFitToolBarButton)
                    {
                        // Zoom fit, home and share act immediately while pressed and only repaint
                        // the button; they never change ActionMode.
                        if (tbb.GetDisplayState() == ToolBarButton.ToolBarButtonState.Down)
                        {
                            ZoomFit();
                            tbb.shared.Invalidate(this);
                        }
                    }
                    else if (tbb is HomeToolBarButton)
                    {
                        if (tbb.GetDisplayState() == ToolBarButton.ToolBarButtonState.Down)
                        {
                            SetView(GetActiveViewport().InitialView, true, AnimateCamera);
                            tbb.shared.Invalidate(this);
                        }
                    }
                    else if (tbb is ShareToolBarButton)
                    {
                        if (tbb.GetDisplayState() == ToolBarButton.ToolBarButtonState.Down)
                        {
                            System.Windows.MessageBox.Show(Strings.ToolBar_ToolTip_NotYetImplemented, Strings.Environment_ActionMode_Warning);
                            tbb.shared.Invalidate(this);
                        }
                    }

                    // A pressed toggle switches ActionMode to its mode; a released one only
                    // repaints the button and leaves the current mode in place.
                    if (handleTbButton)
                    {
                        if (tbb.GetDisplayState() == ToolBarButton.ToolBarButtonState.Down)
                            ActionMode = newAction;
                        else
                            tbb.shared.Invalidate(this);
                    }

                    isHiddenLinesEnabled = false;
                });
            }

            // The progress bar sees the release while it is visible or while the background worker
            // is still busy.
            if (progressBar.IsVisible() || backgroundWorker.IsBusy)
            {
                handled |= progressBar.OnMouseMove(this, e);
            }

            // A frozen environment ends the zoom/pan/rotate interaction instead of processing
            // selection or navigation.
            if (IsFrozen())
            {
                EndZoomPanRotate(tempvp);
            }
            else
            {
                if (!handled)
                {
                    ProcessSelectionRelease(e2);
                }

                // A true result from navigation brings back the cursor hidden during navigation.
                if (tempvp.Navigation.OnMouseUp(sceneHandler, keyboardHandler))
                    SetCursorHidden(false);
            }

            sceneHandler.SetMouseButton(e.Button);

            bool hasPicked = false;
            if (tempvp.Rubberband != null)
                hasPicked = tempvp.Rubberband.OnMouseUp(e, tempvp);

            objectManipulator.OnMouseUp(e, tempvp);

            // cursorStill is true when no drag started (X is -1) or the mouse ended where the drag
            // began, for example start (10,10) and end (10,10).
            bool cursorStill = dragStartPoint.X == -1 || dragStartPoint == lastMousePoint;

            // -1 marks no drag in progress; lastMousePoint and mouseDownPoint are cleared only for
            // the left button, so other buttons keep them.
            dragStartPoint.X = -1;
            dragStartPoint.Y = -1;

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                lastMousePoint.X = -1;
                lastMousePoint.Y = -1;
                mouseDownPoint.X = -1;
                mouseDownPoint.Y = -1;
            }

            if (!IsSelectAction())
            {
                UpdateSmallEntities(GetActiveViewportIndex());
            }

            // The cursor clip is removed unless picking is enabled.
            if (!isPickEnabled)
                ClipCursor(Rectangle.Empty);

            if (!tempvp.PreventsNewObjects())
            {
                EndMoving(GetActiveViewportIndex());
            }

            if (ActionMode == actionType.MagnifyingGlass && MagnifyingGlass.IsInBounds())
            {
                MagnifyingGlass.OnMouseMove(this, e.Location);
            }

            // After a real drag with Turbo on, outside selection and with a positive delay,
            // detailed drawing waits for hoverTimer, and isHoverEnabled records whether it
            // started; false in design mode.
            if (Turbo.Enabled && !cursorStill && !IsSelectAction() && Turbo.DetailedDrawingDelay > 0)
            {
                isHoverEnabled = StartDelayTimer();
            }
            else
            {
                isHoverEnabled = false;
            }

            // The frame is skipped when the rubberband picked, grips are selected or selection is
            // still running.
            if (!hasPicked && !GetActiveViewport().Grips.HasSelection() && !SelectionProcessor.IsBusy())
            {
                //Paint single viewport
                RenderFrame(GetActiveViewportIndex());
            }

            RequestRedrawIfNative();
        }

        /// <summary>
        /// Converts the WPF button event to the Windows Forms form and reuses the handler above.
        /// </summary>
        internal void HandleMouseUp(MouseButtonEventArgs e)
        {
            HandleMouseUp(EnvironmentBase.TranslateMouseButtonEventArgs(this, e));
        }

        protected void EndZoomPanRotate(Viewport viewport)
        {
            // Restores the mode kept in ActionMode2 and clears the frozen state set during the
            // interaction.
            ActionMode = ActionMode2;
            SetFrozen(false);

            frameCount = GetActiveViewportIndex();

            // The view is saved to history for a camera move, or when both the current and
            // previous actions are ZoomWindow, unless the viewport blocks new objects.
            if (Moving || (currentAction == actionType.ZoomWindow && previousAction == actionType.ZoomWindow))
            {
                if (!viewport.PreventsNewObjects())
                {
                    viewport.SavedViews.Save();
                    EndMoving(GetActiveViewportIndex());
                }
            }
        }

        private void SetCursorHidden(bool value)
        {
            // HideCursor is called only when isNavigationActive actually changes, so repeated
            // calls with the same value do nothing.
            if (value)
            {
                if (!isNavigationActive)
                {
                    isNavigationActive = true;
                    HideCursor(true);
                }
            }
            else
            {
                if (isNavigationActive)
                {
                    isNavigationActive = false;
                    HideCursor(false);
                }
            }
        }

        private void RenderFrame(int viewportIndex)
        {
            // frameCount carries the viewport index while the back buffer is painted and swapped,
            // and is set back to -1 afterwards.
            frameCount = viewportIndex;

            //Render
            PaintBackBuffer();

            //Copy backbuffer to video card frontbuffer
            SwapBuffers();

            frameCount = -1;
        }

        /// <summary>
        /// Groups every pick, box and polygon selection action; callers use it to skip the
        /// small-entity update and the Turbo delay while selecting.
        /// </summary>
        protected bool IsSelectAction()
        {
            return IsSelectByPickAction() || IsSelectByBoxAction() || IsSelectByPolygonAction();
        }

        protected bool IsSelectByPickAction()
        {
            return currentAction == actionType.SelectByPick ||
                currentAction == actionType.SelectVisibleByPick ||
                currentAction == actionType.SelectVisibleByPickLabel ||
                currentAction == actionType.SelectVisibleByPickDynamic;
        }

        protected bool IsSelectByBoxAction()
        {
            return currentAction == actionType.SelectByBox ||
                currentAction == actionType.SelectVisibleByBox ||
                currentAction == actionType.SelectByBoxEnclosed;
        }

        protected bool IsSelectByPolygonAction()
        {
            return currentAction == actionType.SelectByPolygon ||
                currentAction == actionType.SelectByPolygonEnclosed ||
                currentAction == actionType.SelectVisibleByPolygon;
        }

        private void UpdateSmallEntities(int viewportIndex)
        {
        }

        /// <summary>
        /// Recalculates, for the given viewport, whether each of the given entities is small
        /// </summary>
        /// <param name="viewportIndex"></param>
        /// <param name="entities"></param>
        private void UpdateSmallEntities(int viewportIndex, IList<Entity> entities)
        {
            // Nothing is recomputed when SmallSize is zero or less, so earlier IsSmallFlags are
            // left as they are.
            var viewport = Viewports2[viewportIndex];
            int[] viewFrame = viewport.GetViewFrame();

            if (viewport.SmallSize > 0)
            {
                // The camera matrix is combined with CurrentTransformation when one is set, so the
                // size test runs on the transformed geometry.
                double[] modelViewProj = viewport.Camera.GetModelViewProjectionMatrix(false);
                if (CurrentTransformation != null)
                    modelViewProj = Utility.MultMatrixd(CurrentTransformation.MatrixAsVectorByColumn, modelViewProj);

                IsSmallParams param = new IsSmallParams
                {
                    ModelViewProj = modelViewProj,
                    ViewFrame = viewFrame,
                    SmallSize = viewport.SmallSize,
                    RenderContext = renderContext
                };

                // Data structures parsing.
                ParseData(entities, Viewports2.Count);

                foreach (var ent in entities)
                {
                    // Only the slot for this viewport is written; flags of the other viewports are
                    // untouched.
                    ent.IsSmallFlags[viewportIndex] = ent.IsSmall(param);
                }
            }
        }

        #endregion

        #region Save/Restore View, Set View

        /// <summary>
        /// Save current camera and position
        /// </summary>
        public void SaveView(out Camera saved)
        {
            // CheckViewports throws when there are no viewports, before the active one is read.
            CheckViewports();
            GetActiveViewport().SaveView(out saved);
        }

        /// <summary>
        /// Restore previously saved camera and position.
        /// </summary>
        public void RestoreView(Camera saved)
        {
            CheckViewports();
            GetActiveViewport().RestoreView(saved);
        }

        #endregion

        /// <summary>
        /// Creating the timer twice is prevented; it ticks 300 ms after Start, and StartDelayTimer
        /// relies on it already existing.
        /// </summary>
        private void CreateDelayTimer()
        {
            if (hoverTimer != null)
                return;

            hoverTimer = new System.Windows.Forms.Timer();
            hoverTimer.Interval = 300;
            hoverTimer.Tick += new System.EventHandler(OnDelayTimerTick);
        }

        private bool StartDelayTimer()
        {
            // In design mode no timer is started and false is returned, so callers leave hover
            // state off.
            if (IsDesignMode())
                return false;

            hoverTimer.Start();
            return true;
        }

        private void OnDelayTimerTick(object sender, EventArgs e)
        {
            // The tick handler ends a wheel or Turbo interaction: hoverDelay back to 0 makes the
            // next wheel event rebuild EntityCache, and stopping the timer makes each start give
            // one tick.
            hoverDelay = 0;
            hoverTimer.Stop();
            isHoverEnabled = false;

            UpdateSmallEntities(GetActiveViewportIndex());

            ClearBlockCache();

            // Near and far planes are fitted once here, after the camera has settled, not on every
            // wheel notch.
            AdjustNearAndFarPlanes();
            if (nativeExperimental)
                Invalidate();

            // In dynamic pick mode the entity under the current cursor is picked again, since the
            // camera moved under a still mouse.
            if (ActionMode == actionType.SelectVisibleByPickDynamic)
            {
                // Forces the picking of the entity that's under the current cursor position
                System.Windows.Point currentPos = System.Windows.Input.Mouse.GetPosition(this);
                System.Windows.Forms.MouseEventArgs currentPosResult = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, (int)currentPos.X, (int)currentPos.Y, 0);

                bool exitLoop = false;
                ProcessVisibleSelection(currentPosResult, IsOverUiElement(GetActiveViewport(), currentPosResult), GetActiveViewport(), ref exitLoop);
            }

            RenderFrame(GetActiveViewportIndex());

            // The settled camera is saved as one view entry for the whole wheel sequence before
            // wheel zooming is turned off.
            Viewports[GetActiveViewportIndex()].SavedViews.Save();
            GetActiveViewport().SetWheelZooming(false);

            if (isMouse3DActive)
                isMouse3DActive = false;

            // Checks if we need to generate the zoomEnd event
            RaiseCameraMoveEnd(GetActiveViewportIndex());
        }

        internal void HandleMouseWheel(MouseWheelEventArgs e)
        {
            // No viewports means nothing to zoom, so the event is dropped.
            if (this.Viewports2.Count == 0)
                return;

            if (!Turbo.Enabled && !HasAnimationTimer())
            {
                // hoverDelay++ is zero only on the first wheel event since the last tick, so the
                // render texture cache is built once per wheel sequence, or again when missing.
                if (hoverDelay++ == 0 || EntityCache == null)
                {
                    EntityCache = CreateRenderContextTexture();
                }
            }

            System.Windows.Forms.MouseEventArgs e2 = EnvironmentBase.TranslateMouseButtonEventArgs(this, e);

            // A position that does not convert into the active viewport ends the handler with no
            // zoom.
            if (!ConvertMouseToViewport(GetActiveViewport(), ref e2))
                return;

            // The first notch of a sequence flags wheel zooming; while the timer is running a
            // 3D-mouse move takes priority and wheel input is ignored.
            if (!hoverTimer.Enabled)
            {
                GetActiveViewport().SetWheelZooming(true);
            }
            else
            {
                if (isMouse3DActive)
                    return;
            }

            // Reads as Moving || (isPickEnabled && not polygon select): wheel zoom is blocked
            // during a camera move and during picking, except polygon selection.
            if (Moving || isPickEnabled && !IsSelectByPolygonAction())
                return;

            Viewport vpport = GetActiveViewport();

            isHoverEnabled = true;

            // Only the sign of Delta is used, so every notch zooms by a fixed 32: Delta 120 gives
            // 32, Delta -240 gives -32, and ReverseMouseWheel flips either.
            int zoomAmount = Math.Sign(e2.Delta) * 32;
            if (ZoomSettingsInternal.ReverseMouseWheel)
                zoomAmount = -zoomAmount;
            if (ZoomSettingsInternal.Enabled)
            {
                // The animate argument is false, so each notch applies at once; other zoom styles
                // leave the camera unchanged.
                switch (ZoomSettingsInternal.ZoomStyle)
                {
                    case zoomStyleType.CameraTarget:
                        ZoomCamera(zoomAmount, false);
                        break;
                    case zoomStyleType.AtCursorLocation:
                        ZoomCamera(e2.Location, zoomAmount, false);
                        break;
                }
            }

            vpport.SetViewLookAt(GetHeight(), renderContext, true);
            defaultAction = actionType.None;
            InvalidateActiveViewport();

            // The depth range is marked stale because zooming changes the camera distance.
            vpport.Camera.InvalidateZRange(true);

            // Only the first notch raises the start; later notches hit the isAnimating guard.
            RaiseCameraMoveStart(GetActiveViewportIndex());

            // Stop then Start resets the 300 ms countdown, so with notches 100 ms apart the tick
            // comes 300 ms after the last notch.
            hoverTimer.Stop();
            StartDelayTimer();

            RequestRedrawIfNative();
        }

        #region AdjustNearAndFarPlanes

        /// <summary>
        /// Adjust Near and Far clipping planes based on the position of the objects currently on the screen.
        /// </summary>
        public void AdjustNearAndFarPlanes()
        {
            // The points come from the scene and temporary-entity bounds; the viewport fits its
            // planes to them.
            GetActiveViewport().AdjustNearAndFarPlanes(ComputeNearFarPoints(GetActiveViewport()));
        }

        /// <summary>
        /// Collects the points used to adjust the Near and Far clipping planes of the given viewport.
        /// </summary>
        internal List<Point3D> ComputeNearFarPoints(Viewport vp)
        {
            // An empty list is returned when neither box holds data, so the viewport gets no
            // points.
            List<Point3D> objectsToAdjust = new List<Point3D>(13);

            List<Point3D> worldBox = new List<Point3D>(2);
            // A Min.X of double.MaxValue marks an empty box, which is left out of the union.
            if (SceneBounds.Min.X != double.MaxValue)
            {
                worldBox.Add(SceneBounds.Min);
                worldBox.Add(SceneBounds.Max);
            }

            if (temporaryEntities.BoxMin.X != double.MaxValue)
            {
                worldBox.Add(temporaryEntities.BoxMin);
                worldBox.Add(temporaryEntities.BoxMax);
            }

            if (worldBox.Count > 0)
            {
                Point3D min;
                Point3D max;
                Utility.ComputeBoundingBox<Point3D>(worldBox, out min, out max);

                // With planar reflections in rendered mode, the reflected top of the box is turned
                // into a coordinate along the plane normal, so the reflection stays inside the
                // range.
                if (vp.EffectiveDisplayMode == displayType.Rendered && RenderedSettings2.PlanarReflections)
                {
                    Plane plane = GetReflectionPlane();
                    Point3D reflectedMax = plane.Reflect(max);
                    ApplyOrientationLimit(vp, min, Vector3D.Dot(plane.AxisZ, plane.Origin + plane.DistanceTo(reflectedMax) * plane.AxisZ));
                }
                else if (ControlData.isHardwareAccelerated && vp.EffectiveDisplayMode != displayType.Wireframe)
                {
                    ApplyOrientationLimit(vp, min, lightingController.FindPlanarOpenGLShadowMapByOrientation(CoordinateSystemOrientation, null, min, max, GetDepthOffset()));
                }

                // Get bounding box corners
                objectsToAdjust.AddRange(Utility.GetBoundingBoxCorners(min, max));
            }

            return objectsToAdjust;
        }

        /// <summary>
        /// Moves the min coordinate along the up axis so that the scene reflection or shadow will fit into the viewport.
        /// </summary>
        private void ApplyOrientationLimit(Viewport vp, Point3D min, double referencePoint)
        {
            // Only the lower bound moves, and only when the reference lies below it: with Z up,
            // min.Z 0 and reference -5 gives min.Z -5, while reference 2 leaves it.
            orientationType adjustAway = orientation;
            // Only Y-up and Z-up orientations are handled; any other value leaves min unchanged.
            if (adjustAway != orientationType.YAxisUp)
            {
                if (adjustAway == orientationType.ZAxisUp && referencePoint < min.Z)
                {
                    min.Z = referencePoint;
                    return;
                }
            }
            else if (referencePoint < min.Y)
            {
                min.Y = referencePoint;
            }
        }

        #endregion
        #endregion

        internal void UpdateWaitCursor()
        {
            // Does nothing unless a block is being recorded.
            if (IsRecordingBlock)
            {
                CursorContainer savedCursors = CaptureCursors();

                waitCursorType cursorMode = waitCursor;
                // The wait cursor is shown only in BoundingBox or Always mode.
                if (cursorMode == waitCursorType.BoundingBox || cursorMode == waitCursorType.Always)
                    UpdateCursor(cursorType.Wait);

                UpdateBoundingBox();

                // waitCursor is read again after UpdateBoundingBox, and the saved cursors come
                // back only if the mode still asks for it.
                cursorMode = waitCursor;
                if (cursorMode == waitCursorType.BoundingBox || cursorMode == waitCursorType.Always)
                    RestoreCursors(savedCursors);
            }
        }

        /// <summary>
        /// Swapping the list moves the logical child from the old collection to the new one and
        /// gives it this environment as owner.
        /// </summary>
        [NotifyParentProperty(true)]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal ViewportList Viewports2
        {
            get { return Viewports; }
            set
            {
                if (Viewports != null)
                    RemoveLogicalChild(Viewports);

                AddLogicalChild(value);

                // Both flags are worked out before the assignment because they compare against the
                // old list; initialize is true only when an empty list is replaced by a non-empty
                // one.
                bool changed = !ReferenceEquals(Viewports, value);
                bool initialize = Viewports != null && value != null && Viewports.Count == 0 && value.Count > 0;

                Viewports = value;

                if (initialize)
                    InitializeViewports();

                Viewports.SetOwner(this);

                // CollectionChanged is subscribed only when a different list instance is assigned,
                // so setting the same list again adds no second handler.
                if (changed)
                    Viewports.CollectionChanged += new NotifyCollectionChangedEventHandler(OnViewportsChanged);
            }
        }

        private void OnViewportsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove update logical children; other actions leave them as they were.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (System.Windows.Media.Visual item in e.NewItems)
                        AddLogicalChild(item);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (System.Windows.Media.Visual item in e.OldItems)
                        RemoveLogicalChild(item);
                    break;
            }

            // While the selection box is visible the change is not followed by a refresh; in
            // design mode a missing render context first triggers OnLoaded.
            if (!isSelectionBoxVisible)
            {
                if (IsDesignMode() && renderContext == null)
                    OnLoaded(this, null);

                if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove)
                    RefreshViewports();
            }
        }

        private bool AllowsViewportChange()
        {
            return true;
        }

        private void ResetViewports()
        {
            // Clears the list, rebuilds the default viewports and redraws.
            Viewports2.Clear();
            InitializeViewports();
            UpdateEnvironment();
        }

        internal int GetActiveViewportIndex()
        {
            return activeViewportIndex;
        }

        /// <summary>
        /// Sets the active viewport
        /// </summary>
        /// <param name="viewportIndex"></param>
        internal void SetActiveViewportIndex(int viewportIndex)
        {
            // The range check is skipped when there is no list or the selection box is visible, so
            // an out-of-range index can then be stored.
            if (Viewports != null && !isSelectionBoxVisible)
            {
                if (viewportIndex >= Viewports2.Count || viewportIndex < 0)
                    throw (new EyeshotException(Strings.Exception_SelectedViewportIndexOutOfRange));
            }

            activeViewportIndex = viewportIndex;
        }

        internal Viewport GetActiveViewport()
        {
            // No bounds check here; the index is trusted from SetActiveViewportIndex and throws
            // from the list indexer when out of range.
            return Viewports2[activeViewportIndex];
        }

        public void SetViewportsForDesignTime(DesignTimeFuncHandler func)
        {
            // A setup function is added only when none is registered yet, so later calls are
            // ignored.
            if (designTimeFuncHandler == null)
            {
                AddDesignTimeFunc(func);
            }
        }

        public void RestoreViewportsForDesignTime(DesignTimeFuncHandler func)
        {
            // Same rule for restore functions: only the first one is kept.
            if (designTimeCallbackHandler == null)
            {
                AddRestoreDesignTimeFunc(func);
            }
        }

        /// <summary>
        /// Add a function to be called at design time before rendering the viewports
        /// </summary>
        /// <param name="function"></param>
        private void AddDesignTimeFunc(DesignTimeFuncHandler function)
        {
            // Lock-free combine: the new chain is published only if the field still holds the
            // value read, otherwise the loop retries with the fresh value.
            DesignTimeFuncHandler dFunc = designTimeFuncHandler;
            DesignTimeFuncHandler dFunc2;
            do
            {
                dFunc2 = dFunc;
                DesignTimeFuncHandler dFunc3 = (DesignTimeFuncHandler)Delegate.Combine(dFunc2, function);
                dFunc = Interlocked.CompareExchange(ref designTimeFuncHandler, dFunc3, dFunc2);
            }
            while (dFunc != dFunc2);
        }

        /// <summary>
        /// Remove a function to be called at design time before rendering the viewports
        /// </summary>
        /// <param name="function"></param>
        private void RemoveDesignTimeFunc(DesignTimeFuncHandler function)
        {

            // Same compare-and-swap loop, removing the function instead of adding it.
            DesignTimeFuncHandler dFunc = designTimeFuncHandler;
            DesignTimeFuncHandler dFunc2;
            do
            {
                dFunc2 = dFunc;
                DesignTimeFuncHandler dFunc3 = (DesignTimeFuncHandler)Delegate.Remove(dFunc2, function);
                dFunc = Interlocked.CompareExchange(ref designTimeFuncHandler, dFunc3, dFunc2);
            }
            while (dFunc != dFunc2);
        }

        /// <summary>
        /// Add a function to be called at design time after rendering the viewports
        /// </summary>
        /// <param name="function"></param>
        private void AddRestoreDesignTimeFunc(DesignTimeFuncHandler function)
        {
            // Same retry loop on the restore delegate, which runs after the viewports are
            // rendered.
            DesignTimeFuncHandler dFunc = designTimeCallbackHandler;
            DesignTimeFuncHandler dFunc2;
            do
            {
                dFunc2 = dFunc;
                DesignTimeFuncHandler dFunc3 = (DesignTimeFuncHandler)Delegate.Combine(dFunc2, function);
                dFunc = Interlocked.CompareExchange(ref designTimeCallbackHandler, dFunc3, dFunc2);
            }
            while (dFunc != dFunc2);
        }

        /// <summary>
        /// Remove a function to be called at design time after rendering the viewports
        /// </summary>
        /// <param name="function"></param>
        private void RemoveRestoreDesignTimeFunc(DesignTimeFuncHandler function)
        {
            // Same retry loop, removing a function from the restore delegate.
            DesignTimeFuncHandler del = designTimeCallbackHandler;
            DesignTimeFuncHandler del2;
            do
            {
                del2 = del;
                DesignTimeFuncHandler del3 = (DesignTimeFuncHandler)Delegate.Remove(del2, function);
                del = Interlocked.CompareExchange(ref designTimeCallbackHandler, del3, del2);
            }
            while (del != del2);
        }

        /// <summary>
        /// Suspends viewport rendering.
        /// </summary>
        public void SuspendUpdate(bool suspend)
        {
            // The log records the old and new values before the flag changes.
            Diagnostic.Logger.Instance.Warn(InstanceId, string.Format(Strings.Environment_SetSuspendDesignTimeRendering, isDesignTimeMode, suspend), null, new object[0]);

            // While true, UpdateEnvironment returns at once, so display updates are skipped until
            // the flag is cleared.
            isDesignTimeMode = suspend;
        }
       
        /// <summary>
        /// Updates the Environment display but not data in the video card
        /// </summary>
        public void UpdateEnvironment()
        {
            // No need to go forward if we are suspending the ui changes forever (=until a global redraw)
            if (isDesignTimeMode)
                return;

            // Work happens only in design mode with a render context; otherwise the method does
            // nothing after the suspend check.
            if (renderContext != null && IsDesignMode())
            {
                // Setup functions run before and restore functions after the plane adjustment,
                // bracketing the design-time update.
                if (designTimeFuncHandler != null) //Call All Setups before rendering
                    designTimeFuncHandler();

                // Planes are adjusted only when the active index is inside the list.
                if (GetActiveViewportIndex() >= 0 && GetActiveViewportIndex() < Viewports2.Count)
                    AdjustNearAndFarPlanes();

                if (designTimeCallbackHandler != null) //Call All Restore after rendering
                    designTimeCallbackHandler();

                Invalidate();
            }
        }

        internal void UpdateRendererBoundingBox()
        {
            // The lighting data is refreshed from the scene bounds only when a render context
            // exists and some viewport shows shadows.
            if (renderContext != null && HasShadowedViewport())
            {
                lightingController.ProcessRenderAttributesBBOrSelection(RendererVersion, GetCurrentEntities(), SceneBounds.Min, SceneBounds.Max, this);
            }
        }

        internal void RenderEntities()
        {
            if (Viewports2.Count == 0 || renderContext == null)
                return;

            IList<Entity> entities = GetCurrentEntities();

            // Bounds are sent to the lighting controller only when there are entities, a shadowed
            // viewport, the fast threshold is exceeded and display-mode viewports exist.
            if (entities.Count > 0 && HasShadowedViewport() && ExceedsFastZprThreshold() && HasDisplayModeViewports())
            {
                try
                {
                    lightingController.ProcessRenderAttributesBBOrSelection(RendererVersion, entities, SceneBounds.Min, SceneBounds.Max, this);
                    CheckGlError();
                }
                catch (Exception e)
                {
                    // A failure is shown and passed to errorHandler with the graphics data that
                    // failed, and is not thrown again.
                    ShowPaintError(e.ToString());

                    if (errorHandler != null)
                        errorHandler(this, new ErrorOccurredEventArgs(e.ToString(), e.StackTrace, renderContext.GraphicsDataWithError));
                }
            }
        }

        internal displayType GetDisplayMode()
        {
            // Display mode, InitialView and the camera below all belong to the active viewport and
            // throw when none exists.
            CheckViewports();
            return GetActiveViewport().DisplayMode;
        }

        internal void SetDisplayMode(displayType value)
        {
            CheckViewports();
            GetActiveViewport().DisplayMode = value;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public viewType InitialView
        {
            get
            {
                CheckViewports();
                return GetActiveViewport().InitialView;
            }
            set
            {
                CheckViewports();
                GetActiveViewport().InitialView = value;
            }
        }

        /// <summary>
        /// The shortcut properties call this first so that an empty list raises an EyeshotException
        /// and not an index error.
        /// </summary>
        protected void CheckViewports()
        {
            //Require one viewport
            if (Viewports2.Count == 0)
                throw new EyeshotException(Strings.Exception_NoViewportsFound);
        }

        internal Camera GetCamera()
        {
            CheckViewports();
            return GetActiveViewport().Camera;
        }

        internal void SetCamera(Camera value)
        {
            CheckViewports();
            GetActiveViewport().Camera = value;
        }

        #region Viewport shortcuts

        /// <summary>
        /// The shortcuts below each read or write the active viewport's setting, so changing the
        /// active viewport changes what they return.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowVertices
        {
            get
            {
                CheckViewports();
                return GetActiveViewport().ShowVertices;
            }
            set
            {
                CheckViewports();
                GetActiveViewport().ShowVertices = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual bool ShowVertexIndices
        {
            get
            {
                CheckViewports();
                return GetActiveViewport().ShowVertexIndices;
            }
            set
            {
                CheckViewports();
                GetActiveViewport().ShowVertexIndices = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int VertexSize
        {
            get
            {
                CheckViewports();
                return GetActiveViewport().VertexSize;
            }
            set
            {
                CheckViewports();
                GetActiveViewport().VertexSize = value;
            }
        }

        internal BoundingBox GetBoundingBox()
        {
            return SceneBounds;
        }

        internal void SetBoundingBox(BoundingBox value)
        {
            // The old box is unlinked and disposed before the new one takes its place and gets
            // this environment as parent.
            if (SceneBounds != null)
                RemoveLogicalChild(SceneBounds);

            AddLogicalChild(value);

            if (SceneBounds != null)
                SceneBounds.Dispose();

            SceneBounds = value;
            SceneBounds.ParentEnvironment = this;

            //Update Environment
            UpdateEnvironment();
        }

        internal static BoundingBox CreateBoundingBox()
        {
            return new BoundingBox();
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        internal bool AutoHideLabelsEnabled
        {
            get
            {
                CheckViewports();
                return GetActiveViewport().AutoHideLabels;
            }
            set
            {
                CheckViewports();
                GetActiveViewport().AutoHideLabels = value;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal Control.Labels.LabelList Labels
        {
            get
            {
                CheckViewports();
                return GetActiveViewport().Labels;
            }
            set
            {
                CheckViewports();
                GetActiveViewport().Labels = value;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        internal bool ShowLabels
        {
            get
            {
                CheckViewports();
                return GetActiveViewport().ShowLabels;
            }
            set
            {
                CheckViewports();
                GetActiveViewport().ShowLabels = value;
            }
        }
        #endregion

        [Category("Environment - User Interface")]
        public ButtonSettings ButtonStyle
        {
            get => buttonOptions;
            set
            {
                buttonOptions = value;

                // Settings are pushed to the viewports only once a render context exists; before
                // that they are only stored.
                if (renderContext != null)
                    ApplyToViewports(null);

                UpdateEnvironment();
            }
        }

        internal bool HasButtonStyleOptions()
        {
            // True when the current button settings differ from defaults.
            return buttonOptions.IsModified();
        }

        internal void ResetButtonStyle()
        {
            // Replaced by a fresh default instance, then applied like the setter.
            buttonOptions = new ButtonSettings();

            if (renderContext != null)
                ApplyToViewports(null);

            //Update Environment
            UpdateEnvironment();
        }

        [Category("Environment")]
        [Description("If true, curve direction is displayed.")]
        public bool ShowCurveDirection
        {
            // The value is stored in isBoundingBoxDirty as it stands, so it shares that field.
            get => isBoundingBoxDirty;
            set
            {
                isBoundingBoxDirty = value;

                //Update Environment
                UpdateEnvironment();
            }
        }

        private bool GetShowCurveDirection()
        {
            return isBoundingBoxDirty;
        }

        private void ResetShowCurveDirection()
        {
            // Resetting sets the shared field to false and redraws.
            isBoundingBoxDirty = false;

            //Update Environment
            UpdateEnvironment();
        }

        internal LightSettings GetLight()
        {
            // Only slot 0 of lightSettings is read or replaced here.
            return lightSettings[0];
        }

        internal void SetLight(LightSettings value)
        {
            lightSettings[0] = value;
            ApplyLightSettings();
        }

        private void ApplyLightSettings()
        {
            // Light attributes reach the render context only when it exists; the redraw request is
            // made in either case.
            if (renderContext != null)
            {
                renderContext.ProcessLightAttributes(false, false);
            }

            UpdateEnvironment();
        }

        internal static LightSettings CreateKeyLight()
        {
            // Key light preset, the only one here whose last flag is true.
            return new LightSettings(new Vector3D(1, 1, -1), Color.FromArgb(204, 204, 204), Color.FromArgb(63, 63, 63), true, true, true);
        }

        internal static LightSettings CreateFillLight()
        {
            return new LightSettings(new Vector3D(-1, 0.5, -1), Color.FromArgb(63, 63, 63), Color.Black, true, true, false);
        }

        internal static LightSettings CreateRimLight()
        {
            return new LightSettings(new Vector3D(-1, 0.5, 1), Color.FromArgb(63, 63, 63), Color.Black, true, true, false);
        }

        internal static LightSettings CreateTopLight()
        {
            return new LightSettings(new Vector3D(1, 1, 1), Color.FromArgb(79, 79, 79), Color.Black, true, true, false);
        }

        internal static LightSettings CreateFlatLight()
        {
            // The three flat presets are built the same way: white light along the Y axis with the
            // second flag false.
            return new LightSettings(Vector3D.AxisY, Color.White, Color.White, true, false, false);
        }

        internal static LightSettings CreateFlatLightAlt()
        {
            return new LightSettings(Vector3D.AxisY, Color.White, Color.White, true, false, false);
        }

        internal static LightSettings CreateFlatLightAltTwo()
        {
            return new LightSettings(Vector3D.AxisY, Color.White, Color.White, true, false, false);
        }
    }
}
