using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Point = System.Drawing.Point;


#if (NETFRAMEWORK || NETCOREAPP)
using MouseButtonStateZPR = System.Windows.Input.MouseButtonState;
using static devDept.Eyeshot.Environment;
#endif

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace
    {
        #region Zoom/Pan/Rotate

        internal void BeginRotate(MouseEventArgs e, Viewport viewport, rotationType rotationType)
        {
            if (!viewport.Rotate.Enabled)
                return;

            enqueuedAction = new NavigationState(this);

            StartRotate();
            ActionMode = actionType.Rotate;
            CloseRotate();
            viewport.Rotate.RotationMode = rotationType;
            if (viewport.Rotate.RotationCenter != rotationCenterType.Point)
                viewport.Rotate.RotationCenter = rotationCenterType.CursorLocation;

            viewport.prevMouseLocation = e.Location;
            viewport.StartRotation(e.Location, grips, viewport.Rotate.RotationMode);
            previousMouseLocation = e.Location;

            UpdateMovingState(viewport, e);
        }

        internal void EndRotate(Viewport viewport)
        {
            if (!viewport.Rotate.Enabled)
                return;

            viewport.prevMouseLocation = Point.Empty;

            enqueuedAction.RestoreState(this);
        }

        /// <summary>
        /// Gets the viewport index under the mouse.
        /// </summary>
        /// <param name="mousePos">Position of the mouse</param>
        /// <returns>Viewport index</returns>
        internal int UpdateHoveredViewport(Point mousePos)
        {
            bool refresh = false;

            int index = GetViewportUnderMouse(mousePos);
            if (index != -1)
            {
                if (ActiveViewportIndex != index)
                {
                    refresh = true;

                    if (actionMode == actionType.Pan ||
                        actionMode == actionType.Zoom ||
                        actionMode == actionType.ZoomWindow ||
                        actionMode == actionType.Rotate ||
                        actionMode == actionType.MagnifyingGlass)
                    {
                        ActionMode = actionType.None;
                    }

                    BeginViewportFrame(ActiveViewportIndex);
                }

                ActiveViewportIndex = index;
                refresh |= Mouse3D.Update(ActiveViewport());
            }

            if (refresh)
            {
                PaintBackBuffer();
                DrawScene(ActiveViewport(), 1.0f, lineWeightFactor, System.Drawing.RectangleF.Empty, true, true, false);
            }

            return index;
        }

        protected internal virtual int GetViewportUnderMouse(Point mousePos)
        {
            int index = -1;
            for (int i = 0; i < Viewports.Count; i++)
            {
                if (Viewports[i].Contains(mousePos, out _))
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        bool ConvertMouseArgsForViewport(int index, ref MouseEventArgs e)
        {
            return ConvertMouseArgsForViewport(Viewports[index], ref e);
        }

        internal static bool ConvertMouseArgsForViewport(Viewport viewport, ref MouseEventArgs e)
        {
            var isViewport = viewport.Contains(e.Location, out var offset);
            e = new MouseEventArgs(e.Button, e.Clicks, offset.X, offset.Y, e.Delta);
            return isViewport;
        }

        internal virtual void HandleMouseMove(MouseEventArgs e)
        {
            ButtonsDown.UpdateLocation(this, e.Location);

            if (resizingViewportWeightsWithMouse || navigationActive)
            {
                resizingViewportWeightsWithMouse = false;
                return;
            }

            if (OnMouseMoveToHandle3DMouseMove())
            {
                return;
            }

            if (Viewports.Count == 0)
                return;

            Point mousePos = e.Location;
            var e2 = e;
            ConvertMouseArgsForViewport(ActiveViewport(), ref e2);
            Viewport vport = ActiveViewport();

            bool buttonHover = false;
            bool updateMouseMoveArea = false;

            if (resizingViewportWeightsWithScrollBar)
            {
                if (!startedResizingWithGrips)
                    currentMouseLocation = e2.Location;

                startedResizingWithGrips = false;

                if (IsTransparencyEffectEnabled())
                    Invalidate();
                else
                {
                    PaintBackBuffer();
                }

                if (!IsTransparencyEffectEnabled())
                    SwapBuffers();
            }
            else
            {
                if (ActionMode == actionType.MagnifyingGlass || ActionMode == actionType.SelectVisibleByPickDynamic)
                {
                    if (mouseCaptureCount == 0)
                    {
                        bool overUi = IsMouseOverUi(vport, e);

                        if (ActionMode == actionType.MagnifyingGlass)
                        {
                            if (overUi)
                            {
                                MagnifyingGlass.ShowRectangularCursor(true);
                            }
                            else
                            {
                                MagnifyingGlass.ShowRectangularCursor(false);
                                updateMouseMoveArea |= MagnifyingGlass.UpdateLocation(this, e.Location);
                            }
                        }
                        else if (ActionMode == actionType.SelectVisibleByPickDynamic && !Moving && !snappedDrawingInteractions)
                        {
                            updateMouseMoveArea |= ProcessPickSelection(e, overUi, vport, ref updateMouseMoveArea);
                        }
                    }
                }

                foreach (ToolBar tb in vport.ToolBars)
                {
                    if (tb.Visible)
                        buttonHover |= tb.MouseMove(this, e);
                }

                if (progressBar != null && (progressBar.IsRunning() || backgroundWorker.IsBusy))
                {
                    buttonHover |= progressBar.MouseMove(this, e);
                }

                UpdateToolTipState(vport, e.Location);
            }

            bool isNavigating = vport.Navigation.GetIsNavigating(ButtonsDown, keyboardHandler);

            if (!Moving && isNavigating && !navigationHeld)
                StartMouseMoveTasks();

            if (Moving || isNavigating)
            {
                currentMouseLocation = e2.Location;

                int dy = previousMouseLocation.X - currentMouseLocation.X;
                int dx = previousMouseLocation.Y - currentMouseLocation.Y;
                if (dy != 0 || dx != 0)
                {
                    switch (actionMode)
                    {
                        case actionType.None:
                            if (isNavigating)
                            {
                                vport.UpdateCameraWithNavigationMode(this, keyboardHandler, ButtonsDown, 1);
                                RedrawActiveViewport();
                            }

                            break;

                        case actionType.Rotate:
                            if (vport.Rotate.Enabled)
                            {
                                if (vport.rotationGizmo != null && vport.rotationGizmo.Visible && vport.rotationGizmo.Dragging)
                                {
                                    vport.rotationGizmo.OnMouseMove(e, vport, e.Location, dy, dx);
                                }
                                else
                                {
                                    vport.RotateCamera(e2.Location, dy, dx, false);
                                }
                                RedrawActiveViewport();
                            }

                            previousMouseLocation = currentMouseLocation;
                            break;

                        case actionType.Zoom:
                            if (vport.Zoom.Enabled)
                            {
                                ZoomCamera(dx, false);
                                RedrawActiveViewport();
                                previousMouseLocation = currentMouseLocation;
                            }
                            break;

                        case actionType.Pan:
                            if (vport.Pan.Enabled)
                            {
                                PanCamera(previousMouseLocation, currentMouseLocation, false);
                                RedrawActiveViewport();
                                previousMouseLocation = currentMouseLocation;
                            }
                            break;
                    }
                }
            }
            else
            {
                if (vport.rotationGizmo != null)
                {
                    updateMouseMoveArea |= vport.rotationGizmo.OnMouseMove(e, vport, buttonHover);
                }

                if (ActionMode != actionType.MagnifyingGlass && grips.HasGrips() && ActionMode != actionType.Pan &&
                    actionMode != actionType.Zoom && actionMode != actionType.Rotate && actionMode != actionType.ZoomWindow)
                {
                    if (grips.Dragging)
                    {
                        updateMouseMoveArea |= grips.OnDrag(ref previousMouseLocation, e2.Location, vport);
                    }
                    else
                    {
                        updateMouseMoveArea |= grips.OnMouseMove(this, vport, mousePos, buttonHover);
                    }
                }

                if (updateMouseMoveArea)
                {
                    if (IsTransparencyEffectEnabled() || grips != null && !grips.ShowPreviewOnTop && grips.Visible && grips.Dragging) // if grips moved PaintBackBuffer is not called so we add a test
                        Invalidate();
                    else
                    {
                        PaintBackBuffer();
                        SwapBuffers();
                    }
                }
            }

            if (((System.Windows.Input.Mouse.LeftButton == MouseButtonStateZPR.Pressed || System.Windows.Input.Mouse.RightButton == MouseButtonStateZPR.Pressed || System.Windows.Input.Mouse.MiddleButton == MouseButtonStateZPR.Pressed || actionMode == actionType.SelectVisibleByPickDynamic) || buttonHover || toolbarHovering) || updateMouseMoveArea || Moving)
                OnMouseMoveToRestartMouseMoveTasks();

            toolbarHovering = buttonHover; // Used to keep track of when the mouse exits a button
        }

        internal void HandleMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            HandleMouseMove(WorkspaceBase.ConvertMouseEventArgs(this, e));
        }

        bool ProcessPickSelection(MouseEventArgs e, bool overUi, Viewport vport, ref bool updateMouseMoveArea)
        {
            bool changed = false;

            if (overUi)
            {
                pickOverUi = true;
            }
            else
            {
                pickOverUi = false;
                updateMouseMoveArea = true;

                var rectPick = new System.Drawing.Rectangle(e.X - PickBoxSize / 2, e.Y - PickBoxSize / 2, PickBoxSize, PickBoxSize);
                InitTemporarySelection(false, vport, tempSelectionStatus, true);
                ProcessSelectionVisibleOnly(rectPick, true, false, tempSelectionStatus, true, true);

                if (!IsTransparencyEffectEnabled() && !cameraMoveStarted)
                {
                    changed = tempSelectionStatus.AddedItems.Count > 0 || tempSelectionStatus.RemovedItems.Count > 0;
                }
            }

            return changed;
        }
        #endregion

        private void DrawSelectionHalo(Viewport viewport, BlockKeyedCollection blocks)
        {
            if (tempSelectionStatus.AddedItems.Count == 0)
                return;

            DrawSceneParams.IsCurrentViewport(this, viewport);
            viewport.SetDepthRange(0.001f, 1f);
            thumbnailSource.SetState(depthStencilStateType.DepthTestLessEqual, false);

            if (!CanUseDynamicSelectionCompositing(viewport))
                thumbnailSource.ClearDepthStencil(true, false, 0);

            var entities = new List<Entity>(tempSelectionStatus.AddedItems.Count);
            for (int i = 0; i < tempSelectionStatus.AddedItems.Count; i++)
            {
                SelectedItem item = tempSelectionStatus.AddedItems[i];
                if (item.Item is BlockReference blockReference)
                    entities.Add(blockReference);
                else
                    entities.Add(new NestedEntity(item, Layers, blocks, Materials, true));
            }

            if (entities.Count > 0)
            {
                thumbnailSource.ProcessClippingPlanes(clippingPlanes, true);

                var drawParams = new DrawSceneParams
                {
                    Viewport = viewport,
                    DrawScale = 1f,
                    LineWeightFactor = lineWeightFactor,
                    DrawOverlay = false,
                    IsDesignMode = false,
                    SwapBuffer = false,
                    ZoomRect = default(System.Drawing.RectangleF),
                    CaptureSurface = false,
                    ZBufferOnly = true,
                    Entities = entities,
                    Blocks = blocks,
                    RenderContext = thumbnailSource,
                    SelectionStatus = selectionStatusType.Dynamic,
                    SkipSsao = true
                };

                thumbnailSource.UpdateActiveLights(lightSettings);

                if (thumbnailSource.ShadersSupported)
                {
                    if (drawParams.ShaderParams == null)
                        drawParams.ShaderParams = CreateShaderParameters(drawParams);

                    if (viewport.displayMode == displayType.Rendered)
                        drawParams.ShaderParams.PrepareForRender(drawParams.RenderContext, RenderedSettings.EnvironmentMapping ? environmentMap : null);

                    shaderType shader = drawParams.RenderContext.GetShaderAndEnable(drawParams.ShaderParams);
                    RenderContextBase.UpdateShaders(StandardShaders, drawParams.ShaderParams);
                    drawParams.RenderContext.SetShader(shader, drawParams.ShaderParams, true);
                }

                InvokeDrawPasses(new DrawPassCallback(DrawSelection), drawParams);
                thumbnailSource.DisableClipPlanes();
            }

            viewport.SetDepthRange(0f, 0.001f);
        }

        private void DrawSelectionOverlay(DrawSceneParams drawParams)
        {
            SetupViewportLighting((Viewport)drawParams.Viewport, false, default(System.Drawing.RectangleF), CameraEyePosType.Center, true);
            DrawSelectionVertices(drawParams, true, selectionStatusType.Dynamic);
        }

        public virtual bool GetTemporarySelectionFaceData(Stack<BlockReference> parents, Entity ent, List<SelectionInfoSubItems> faceSelInfo, selectionStatusType selStatus)
        {
            return false;
        }

        void SetSelectionColors(System.Drawing.Color standardColor, System.Drawing.Color standardColorDynamic)
        {
            Selection.Color = standardColor;
            Selection.ColorDynamic = standardColorDynamic;
        }

        /// <summary>
        /// Returns the current Selection colors, and then sets both Selection colors to the color used for selection without halo.
        /// </summary>
        /// <param name="standardColor"></param>
        /// <param name="standardColorDynamic"></param>
        void SaveSelectionColors(out System.Drawing.Color standardColor, out System.Drawing.Color standardColorDynamic)
        {
            standardColor = Selection.Color;
            standardColorDynamic = Selection.ColorDynamic;

            Selection.Color = Selection.ColorDynamic = RenderContextBase.selectionWithoutHaloColor;
        }

        private void DrawSelection(DrawSceneParams drawParams)
        {
            if (drawParams.Entities.Count > 0)
            {
                if (drawParams.Entities[0] is NestedEntity nested)
                {
                    List<SelectionInfoSubItems> faceSelInfo = null;
                    Entity ent = nested.entity;

                    if (ent is Brep brep)
                        faceSelInfo = brep.FacesSelectionInfo;
                    else if (ent is Solid solid)
                        faceSelInfo = solid.FacesSelectionInfo;
                    else if (ent is Mesh mesh)
                        faceSelInfo = mesh.FacesSelectionInfo;

                    if (faceSelInfo != null && GetTemporarySelectionFaceData(nested.parents, ent, faceSelInfo, drawParams.SelectionStatus))
                        return;
                }
            }

            bool compositing = false;
            Viewport viewport = (Viewport)drawParams.Viewport;

            if (CanUseDynamicSelectionCompositing(viewport))
            {
                compositing = true;
                thumbnailSource.dynamicSelectionCompositing?.SetTarget();
                thumbnailSource.dynamicSelectionCompositing?.Clear(viewport.GetCompositingArea(), clippingPlanes);
                drawParams.isDrawingDynamicWithHalo = true;
            }

            thumbnailSource.ProcessLightAttributes(false, false);
            SetupViewportLighting(viewport, drawParams.PlanarReflections, drawParams.ZoomRect, drawParams.CameraEyePos, true);

            switch (selectionFilterMode)
            {
                case selectionFilterType.Edge:
                case selectionFilterType.Loop:
                    thumbnailSource.SetState(depthStencilStateType.DepthTestLessEqual, false);
                    drawParams.RenderContext.SetLighting(false);
                    thumbnailSource.InitializeCurrentWireColor();
                    DrawEntityWires(drawParams, GetDisplayModeSettings(drawParams.Viewport.DisplayMode), false);
                    break;

                case selectionFilterType.Entity:
                    if (!compositing)
                        DrawSceneEntities(drawParams);

                    if (drawParams.Viewport.DisplayMode != displayType.Wireframe)
                    {
                        if (compositing)
                            FlatSettings.ShowEdges = false;

                        DrawEntitiesWithFlags(drawParams, !compositing, DrawPassFlags.Faces | DrawPassFlags.Edges);

                        if (compositing)
                            FlatSettings.ShowEdges = true;
                    }
                    break;

                case selectionFilterType.Face:
                case selectionFilterType.Shell:
                case selectionFilterType.Lump:
                case selectionFilterType.Body:
                case selectionFilterType.Lump | selectionFilterType.Body:
                    if (compositing)
                        FlatSettings.ShowEdges = false;

                    DrawEntitiesWithFlags(drawParams, true, DrawPassFlags.Faces | DrawPassFlags.Edges);

                    if (compositing)
                        FlatSettings.ShowEdges = true;
                    break;

                default:
                    if ((selectionFilterMode & selectionFilterType.Vertex) != 0)
                    {
                        System.Drawing.Color standardColor = default(System.Drawing.Color);
                        System.Drawing.Color standardColorDynamic = default(System.Drawing.Color);

                        if (compositing)
                            SaveSelectionColors(out standardColor, out standardColorDynamic);

                        DrawSelectionOverlay(drawParams);

                        if (compositing)
                            SetSelectionColors(standardColor, standardColorDynamic);
                    }

                    if ((selectionFilterMode & selectionFilterType.Edge) != 0)
                    {
                        thumbnailSource.SetState(depthStencilStateType.DepthTestLessEqual, false);
                        drawParams.RenderContext.SetLighting(false);
                        thumbnailSource.InitializeCurrentWireColor();
                        DrawEntityWires(drawParams, GetDisplayModeSettings(drawParams.Viewport.DisplayMode), false);
                    }

                    if ((selectionFilterMode & selectionFilterType.Face) != 0)
                    {
                        if (compositing)
                            FlatSettings.ShowEdges = false;

                        DrawEntitiesWithFlags(drawParams, !compositing, DrawPassFlags.Faces | DrawPassFlags.Edges);

                        if (compositing)
                            FlatSettings.ShowEdges = true;
                    }
                    break;
            }

            if (compositing)
            {
                thumbnailSource.dynamicSelectionCompositing?.ResetTarget();
                thumbnailSource.dynamicSelectionCompositing?.Update(Selection.HaloInnerColorDynamic, Selection.HaloOuterColorDynamic, Selection.ColorDynamic, GetTransparentColor(Selection.ColorDynamic, 0.3), Selection.HaloWidthPolygons, Selection.HaloWidthWires);
                thumbnailSource.dynamicSelectionCompositing?.DrawOnTopOfCurrentTarget(viewport.GetCompositingArea(), clippingPlanes);
                drawParams.isDrawingDynamicWithHalo = false;
            }
        }

        private bool IsMouseOverUi(Viewport viewport, MouseEventArgs e)
        {
            var hitTest = new ToolBarHitTest();
            hitTest.MouseArgs = e;

            if (viewport.ToolBars.Count(hitTest.HitTestToolBar) > 0)
                return true;

            if (viewport.ViewCubeIcon != null && viewport.ViewCubeIcon.HitTest(viewport, viewport.GetViewFrame(), hitTest.MouseArgs.Location) && viewport.ViewCubeIcon.Contains(hitTest.MouseArgs.Location))
                return true;

            return ProgressBar.Contains(hitTest.MouseArgs.Location);
        }

        private void UpdateToolTipState(Viewport viewport, Point location)
        {
            ToolBar hoveredToolBar = null;
            foreach (ToolBar tb in viewport.ToolBars)
            {
                if (tb.Contains(location))
                {
                    hoveredToolBar = tb;
                    break;
                }
            }

            if (hoveredToolBar != null && !hoveredToolBar.IsDisabled() ||
                ProgressBar.Visible && ProgressBar.IsRunning() && ProgressBar.Contains(location) && !ProgressBar.IsDisabled())
            {
                EnableToolTip(true);
                return;
            }

            EnableToolTip(false);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected internal bool Moving
        {
            get { return moving; }
            internal set { moving = value; }
        }

        internal void FinishMove(int viewportIndex)
        {
            if (Moving)
            {
                RaiseCameraMoveEnd(viewportIndex);
                Moving = false;
            }
        }

        internal bool IsBusyNavigating()
        {
            return Moving || snappedDrawingInteractions || objectManipulator != null && objectManipulator.Visible && !objectManipulator.ShowPreviewOnTop && objectManipulator.Dragging;
        }

        private void UpdateMovingState(Viewport viewport, MouseEventArgs e)
        {
            bool zoomPanRotate = actionMode == actionType.Zoom || actionMode == actionType.Pan || actionMode == actionType.Rotate;
            bool navigationButton = IsNavigationButton(e);

            Moving = zoomPanRotate && navigationButton;
            Moving = Moving || (actionMode == actionType.None && viewport.Navigation.GetIsNavigating(ButtonsDown, keyboardHandler));

            if (Moving && !viewport.IsInTransition())
                RaiseCameraMoveBegin(ActiveViewportIndex);
        }

        private bool IsNavigationButton(MouseEventArgs e)
        {
            return (e.Button & MouseButtons.Left) != 0 && ButtonsDown.IsPressed(MouseButtons.Left) || IsNavigationInput(e);
        }

        private bool IsNavigationInput(MouseEventArgs e)
        {
            Viewport viewport = ActiveViewport();

            if (((int)e.Button & (int)viewport.Zoom.MouseButton.Button) != 0 && ButtonsDown.IsPressed(viewport.Zoom.MouseButton.Button) &&
                (int)System.Windows.Forms.Control.ModifierKeys == (int)viewport.Zoom.MouseButton.ModifierKey)
                return true;

            if (((int)e.Button & (int)viewport.Pan.MouseButton.Button) != 0 && ButtonsDown.IsPressed(viewport.Pan.MouseButton.Button) &&
                (int)System.Windows.Forms.Control.ModifierKeys == (int)viewport.Pan.MouseButton.ModifierKey)
                return true;

            if (((int)e.Button & (int)viewport.Rotate.MouseButton.Button) != 0 && ButtonsDown.IsPressed(viewport.Rotate.MouseButton.Button) &&
                (int)System.Windows.Forms.Control.ModifierKeys == (int)viewport.Rotate.MouseButton.ModifierKey)
                return true;

            if (e.Button == MouseButtons.None)
            {
                return viewport.Zoom.MouseButton.Button == mouseButtonsZPR.None ||
                       viewport.Pan.MouseButton.Button == mouseButtonsZPR.None ||
                       viewport.Rotate.MouseButton.Button == mouseButtonsZPR.None;
            }

            return false;
        }

        [Description("Occurs when a Zoom/Pan/Rotate camera movement begins.")]
        public event CameraMoveEventHandler CameraMoveBegin;

        [Description("Occurs when a Zoom/Pan/Rotate camera movement ends.")]
        public event CameraMoveEventHandler CameraMoveEnd;

        [Description("Occurs when camera changes its position.")]
        public event CameraMoveEventHandler CameraChanged;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int CameraChangedFrequency
        {
            get { return frameBudget; }
            set
            {
                frameBudget = value;

                if (cameraChangedTimer != null)
                {
                    cameraChangedTimer.Interval = frameBudget;

                    if (cameraChangedTimer.Enabled)
                    {
                        cameraChangedTimer.Stop();
                        cameraChangedTimer.Start();
                    }
                }
            }
        }

        private void OnCameraTimerTick(object sender, EventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ApplyCurrentCursor();
                    RaiseCameraChanged(ActiveViewportIndex);
                }));
                return;
            }

            RaiseCameraChanged(ActiveViewportIndex);
        }

        internal void RaiseCameraChanged(int viewportIndex)
        {
            ResetProgressiveState();

            if (CameraChanged != null)
                CameraChanged.Invoke(this, new CameraMoveEventArgs(viewportIndex));
        }

        internal void RaiseCameraMoveBegin(int viewportIndex)
        {
            if (suppressCameraEvents)
                return;

            if (cameraMoveStarted)
                return;

            ResetProgressiveState();

            if (CameraMoveBegin != null)
                CameraMoveBegin.Invoke(this, new CameraMoveEventArgs(viewportIndex));

            if (CameraChanged != null && !cameraChangedTimer.Enabled)
            {
                RaiseCameraChanged(ActiveViewportIndex);
                cameraChangedTimer.Start();
            }

            cameraMoveStarted = true;
        }

        internal void RaiseCameraMoveEnd(int viewportIndex)
        {
            RaiseCameraMoveEnd(viewportIndex, out _);
        }

        internal void RaiseCameraMoveEnd(int viewportIndex, out bool changed)
        {
            if (!cameraMoveStarted)
            {
                changed = false;
                return;
            }

            Viewports[viewportIndex].SavedViews.UpdateCurrent();

            if (CameraMoveEnd != null)
                CameraMoveEnd.Invoke(this, new CameraMoveEventArgs(viewportIndex));

            changed = Mouse3D.Update(Viewports[viewportIndex]);

            if (cameraChangedTimer != null && cameraChangedTimer.Enabled)
                cameraChangedTimer.Stop();

            cameraMoveStarted = false;
        }

        public virtual void ZoomCamera(int dy)
        {
            ActiveViewport().ZoomCamera(dy);
        }

        public virtual void ZoomCamera(int dy, bool animate)
        {
            ActiveViewport().ZoomCamera(dy, animate);
        }

        public virtual void ZoomCamera(Point mousePos, int dy)
        {
            ActiveViewport().ZoomCamera(mousePos, dy);
        }

        public virtual void ZoomCamera(Point mousePos, int dy, bool animate)
        {
            ActiveViewport().ZoomCamera(mousePos, dy, animate);
        }

        public virtual void ZoomCamera(int dy, double zoomSpeed)
        {
            ActiveViewport().ZoomCamera(dy, zoomSpeed);
        }

        public virtual void ZoomCamera(int dy, double zoomSpeed, bool animate)
        {
            ActiveViewport().ZoomCamera(dy, zoomSpeed, animate);
        }

        public virtual void PanCamera(Point from, Point to)
        {
            ActiveViewport().PanCamera(from, to);
        }

        public virtual void PanCamera(Point from, Point to, bool animate)
        {
            ActiveViewport().PanCamera(from, to, animate);
        }

        internal virtual void RotateCamera4(int dx, int dy)
        {
            ActiveViewport().RotateCamera(dx, dy);
        }

        internal virtual void RotateCamera3(int dx, int dy, bool animate)
        {
            ActiveViewport().RotateCamera(dx, dy, animate);
        }

        internal virtual void RotateCamera9(Point from, Point to)
        {
            ActiveViewport().RotateCamera(from, to);
        }

        internal virtual void RotateCamera8(Vector3D from, Vector3D to)
        {
            RotateCamera7(from, to, AnimateCamera);
        }

        internal virtual void RotateCamera7(Vector3D from, Vector3D to, bool animate)
        {
            ActiveViewport().RotateCamera(from, to, animate);
        }

        internal virtual void RotateCamera6(Vector3D axis, double angle, bool trackBall)
        {
            RotateCamera5(axis, angle, trackBall, AnimateCamera);
        }

        internal virtual void RotateCamera5(Vector3D axis, double angle, bool trackBall, bool animate)
        {
            ActiveViewport().RotateCamera(axis, angle, trackBall, animate);
        }

        internal bool IsMagnifying()
        {
            return ActionMode == actionType.MagnifyingGlass && !MagnifyingGlass.IsLocked();
        }

        internal void HandleMouseUp(MouseEventArgs e)
        {
            if (Viewports.Count == 0)
                return;

            if (!IsFastTransparencyEnabled())
                UpdateTransparencyMode(false);

            var e2 = e;
            ConvertMouseArgsForViewport(ActiveViewport(), ref e2);
            Viewport vport = ActiveViewport();

            bool buttonHandled = false;

            foreach (ToolBar tb in vport.ToolBars)
            {
                if (tb.Visible)
                    buttonHandled |= tb.MouseUp(this, e, new ToolBarButton.ClickEventHandler(OnToolBarButtonClicked));
            }

            if (progressBar != null && (progressBar.IsRunning() || backgroundWorker.IsBusy))
            {
                buttonHandled |= progressBar.MouseUp(this, e);
            }

            if (zoomPanRotateFromToolBar)
            {
                EndZoomPanRotate(vport);
            }
            else
            {
                if (!buttonHandled)
                    HandleSelectionMouseUp(e2);

                if (vport.Navigation.GetIsNavigating(ButtonsDown, keyboardHandler))
                    SetNavigationHold(false);
            }

            ButtonsDown.Release(e.Button);

            if (vport.rotationGizmo != null)
                vport.rotationGizmo.OnMouseUp(e, vport);

            grips.OnMouseUp(e, vport);

            mouseDownLocation.X = -1;
            mouseDownLocation.Y = -1;

            if (e.Button == MouseButtons.Left)
            {
                currentMouseLocation.X = -1;
                currentMouseLocation.Y = -1;
                previousMouseLocation.X = -1;
                previousMouseLocation.Y = -1;
            }

            if (!resizingViewportWeightsWithScrollBar)
                SetSelectionRectangle(System.Drawing.Rectangle.Empty);

            if (!vport.IsInTransition())
                FinishMove(ActiveViewportIndex);

            if (ActionMode == actionType.MagnifyingGlass && MagnifyingGlass.IsLocked())
                MagnifyingGlass.UpdateLocation(this, e.Location);

            snappedDrawingInteractions = false;

            if (!vport.IsCameraAnimating() && !frameScheduler.IsPending())
            {
                PaintBackBuffer();
                SwapBuffers();
            }

            OnMouseMoveToRestartMouseMoveTasks();
        }

        internal void HandleMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            HandleMouseUp(WorkspaceBase.ConvertMouseEventArgs(this, e));
        }

        protected void EndZoomPanRotate(Viewport viewport)
        {
            ActionMode = previousActionMode;
            zoomPanRotateFromToolBar = false;

            if (Moving || actionMode == actionType.ZoomWindow && startActionMode == actionType.ZoomWindow)
            {
                if (!viewport.IsInTransition())
                {
                    viewport.SavedViews.Save();
                    FinishMove(ActiveViewportIndex);
                }
            }
        }

        private void SetNavigationHold(bool hold)
        {
            if (hold)
            {
                if (!navigationHeld)
                {
                    navigationHeld = true;
                    EnableNavigationHold(true);
                }
            }
            else if (navigationHeld)
            {
                navigationHeld = false;
                EnableNavigationHold(false);
            }
        }

        internal void RenderSingleFrame(int viewportIndex)
        {
            renderOnlyViewport = viewportIndex;
            PaintBackBuffer();
            SwapBuffers();
            renderOnlyViewport = -1;
        }

        protected bool IsSelectAction()
        {
            return IsSelectByPickAction() || IsSelectByBoxAction() || IsSelectByPolygonAction();
        }
    }
}
