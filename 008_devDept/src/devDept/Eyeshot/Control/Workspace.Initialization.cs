/*
 * Sets up the workspace control's graphics when its window handle is created. It picks and creates
 * a render context, and after a Direct3D exception it makes a second attempt with OpenGL. It then
 * loads colors, states, lights, textures, shaders, entity graphics and viewport cameras before
 * starting the rendering timer. Around that it keeps the viewport layout matched to the number of
 * viewports, and it recompiles user-interface elements and the text mosaics against the current
 * render context. Font dependency properties resolve their effective value from a local value or
 * binding, then from a design object, and any change triggers a UI recompile. Painting chooses
 * between an error panel, a background image and a full OnPaint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows;
using devDept.Diagnostic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Control
{
      /// <summary>
      /// Represents the base for the Wpf Control related classes.
      /// </summary>
      public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
      {
            #region Protected methods

            /// <summary>
            /// Disposes the entities first and only then empties both collections; if the
            /// collections were cleared first, DisposeBlockEntities would iterate empty lists and
            /// no entity would be disposed.
            /// </summary>
            private void DisposeAndClearBlocks()
            {
                  DisposeBlockEntities();

                  ExtraBlocks.Clear();
                  GetInsertedBlocks().Clear();
            }

            /// <summary>
            /// Walks the extra blocks and then the inserted blocks and disposes each entity of each
            /// block; the blocks stay in their collections.
            /// </summary>
            private void DisposeBlockEntities()
            {
                  foreach (Block block in ExtraBlocks)
                  {
                        foreach (devDept.Eyeshot.Entities.Entity entity in block.Entities)
                        {
                              entity.Dispose();
                        }
                  }

                  foreach (Block block in GetInsertedBlocks())
                  {
                        foreach (devDept.Eyeshot.Entities.Entity entity in block.Entities)
                        {
                              entity.Dispose();
                        }
                  }
            }

            /// <summary>
            /// Called when the handle of the control is created.
            /// </summary>
            protected override void OnHandleCreated(EventArgs e)
            {
                  // Any failure in the setup below is logged by the final catch and rethrown with
                  // its original stack, so the caller still receives the exception.
                  try
                  {
                        Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984988610));

                        Logger.Instance.Info(InstanceId, ResourceStrings.GetString(984988570), Renderer);

                        // Cursors are loaded only when the control is not in vector-draw mode.
                        if (!IsVectorDraw())
                              LoadCursors();

                        if (ControlData.IsVirtualMachine())
                              Logger.Instance.Info(InstanceId, ResourceStrings.GetString(984988546));
                        else
                              Logger.Instance.Info(InstanceId, ResourceStrings.GetString(984988579));

                        // A zero width or height stops setup before the control handle is read or
                        // any render context exists: the error is logged and an EyeshotException
                        // is thrown, which the outer catch logs again.
                        if (Size.Width == 0 || Size.Height == 0)
                        {
                              string message = ResourceStrings.GetString(984988743);
                              Logger.Instance.Error(InstanceId, message, null);
                              throw new EyeshotException(message);
                        }

                        controlHandle = GetControlHandle();

                        // The host handle is set only for a real runtime control, not in
                        // vector-draw or design mode.
                        if (!IsVectorDraw() && !IsDesignMode())
                              SetHostHandle(hostWindow.Handle);

                        // Called with false before the render context is created below.
                        SetGraphicsReady(false);

                        // Cameras and toolbars are set up for every viewport before any render
                        // context exists, so these calls run without one.
                        for (int i = 0; i < Viewports2.Count; ++i)
                        {
                              Viewports2[i].InitCamera(e);
                              AddToolBar(Viewports2[i]);
                        }

                        RegenerateRoundedCorners();

                        // When a paint error is already recorded, the whole render-context block
                        // is skipped, but the keyboard state, render state, camera timer,
                        // compositing and rendering timer below are still set up.
                        if (!IsErrorInPaint())
                        {
                              CurrentCursor = Cursor;

                              bool ret = false;

                              // At most two passes, and the second runs only when the first fails.
                              // For Direct3D, an exception switches Renderer to OpenGL, so the
                              // second pass builds an OglRenderContext: Renderer = Direct3D, the
                              // constructor throws, the error is logged, Renderer becomes OpenGL,
                              // ret stays false, and pass two creates the OpenGL context. If
                              // Create simply returns false, the second pass retries the same
                              // renderer.
                              for (int attempts = 0; attempts < 2; attempts++)
                              {
                                    if (ret)
                                          break;

                                    switch (Renderer)
                                    {
                                          // OpenglSetup runs only after a successful Create; a
                                          // false Create is logged and leaves ret false for the
                                          // next pass.
                                          case rendererType.OpenGL:
                                                this.renderContext = new OglRenderContext(this.Size, desktopInfo);

                                                ret = this.renderContext.Create();

                                                if (ret)
                                                      ((OglRenderContext)this.renderContext).OpenglSetup(desktopInfo);
                                                else
                                                      Logger.Instance.Error(InstanceId, ResourceStrings.GetString(984988700), null);

                                                break;
                                          case rendererType.Direct3D:
                                                try
                                                {
                                                      // If Create returns false without throwing, Renderer
                                                      // is not changed, so the retry uses Direct3D again.
                                                      this.renderContext = new D3DRenderContextWF(this.Size, desktopInfo);
                                                      ret = this.renderContext.Create();
                                                }
                                                catch (Exception d3de)
                                                {
                                                      Logger.Instance.Error(InstanceId, ResourceStrings.GetString(984988725), d3de);
                                                      Renderer = rendererType.OpenGL;
                                                }
                                                break;
                                          // Native and NativeExperimental share the WPF Direct3D
                                          // context. Unlike the Direct3D case there is no
                                          // fallback: the exception is logged with its message and
                                          // rethrown, ending the setup through the outer catch.
                                          case rendererType.Native:
                                          case rendererType.NativeExperimental:
                                                try
                                                {
                                                      this.renderContext = new D3DRenderContextWPF(this.Size, desktopInfo);
                                                      ret = this.renderContext.Create();
                                                }
                                                catch (Exception d3de)
                                                {
                                                      Logger.Instance.Error(InstanceId, d3de.Message, null);
                                                      throw d3de;
                                                }
                                                break;
                                    }
                              }

                              // When both passes fail, the message is logged and stored as the
                              // paint error, and the rest of the graphics setup is skipped.
                              if (!ret)
                              {
                                    string error = ResourceStrings.GetString(984988875);
                                    Logger.Instance.Error(InstanceId, error, null);
                                    SetPaintErrorMessage(error);
                              }
                              else
                              {
                                    if (IsOpenGLRenderer())
                                          Logger.Instance.Info(InstanceId, ResourceStrings.GetString(984989016), RendererVendor, RendererName, RendererVersion);
                                    else
                                          Logger.Instance.Info(InstanceId, ResourceStrings.GetString(984989032), RendererName, RendererVersion);

                                    Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984988935));

                                    // Color and state initialization run in this order on the new
                                    // context before the lights are uploaded.
                                    renderContext.InitializePreviousColors();
                                    renderContext.InitializeCurrentWireColor();

                                    Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984988961));

                                    renderContext.InitializeStates();

                                    Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984989131));
                                    renderContext.UpdateActiveLights(LightSources);

                                    // The render state is refreshed only outside design mode.
                                    if (!IsDesignMode())
                                          RefreshRenderState();

                                    // Ambient occlusion settings start at Auto quality, bound to
                                    // the context just created.
                                    aoSettings = new AmbientOcclusionSettings(AmbientOcclusionSettings.aoQuality.Auto, renderContext);

                                    // The FBBlit() extension enables separate depth and stencil packed buffer
                                    // we needed for OIT and AO.
                                    supportsAo = (!renderContext.IsDirect3D && renderContext.HasFBBlit() && renderContext.HasPackedDepthStencil()) ||
                                                (renderContext.IsDirect3D && (renderContext.RendererVersion.Major > 10 || (renderContext.RendererVersion.Major == 10 && renderContext.RendererVersion.Minor >= 1)));

                                    // supportsAo, computed above, requires Direct3D to be at least
                                    // version 10.1: 11.0 passes on Major > 10, 10.1 passes on the
                                    // Minor check, and 10.0 fails. Non-Direct3D contexts need both
                                    // the blit and the packed depth-stencil support.
                                    Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984989166) + (supportsAo ? ResourceStrings.GetString(984989119) : ResourceStrings.GetString(984989075)));

                                    // Character definitions are cleared before CreateTextTextures
                                    // builds the text textures for this context.
                                    Document.ClearCharDefs();

                                    CreateTextTextures();

                                    Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984989103));

                                    // The small noise texture is created on the new context and
                                    // filled from an embedded bitmap with linear filtering; the
                                    // bitmap is disposed right after the upload. The texture stays
                                    // in noiseSmallTexture, which CompileUserInterfaceElements
                                    // passes to each viewport and to the manipulator.
                                    noiseSmallTexture = renderContext.CreateTexture2D();
                                    Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984989261));
                                    using (Bitmap noiseImage = ConstraintImageLoader.BitmapResource28())
                                    {
                                          noiseSmallTexture.Load(renderContext, noiseImage, textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear, true, true, true, true, false);
                                    }
                                    Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984989296));

                                    // In design mode the ShadersHqrMainSwitch flag is turned off
                                    // before any shader initialization below.
                                    if (IsDesignMode())
                                          desktopInfo.ShadersHqrMainSwitch = false;

                                    // Shaders are initialized only when StandardShaders is still
                                    // null; an existing set is kept.
                                    if (StandardShaders == null)
                                          InitializeShaders(false);

                                    CreateEntityGraphics();

                                    InitializeGraphics();

                                    // Each viewport camera is set from the control height and its
                                    // state is saved after the graphics are initialized.
                                    for (int i = 0; i < Viewports2.Count; i++)
                                    {
                                          Viewports[i].SetCamera(ControlHeight(), true);
                                          Viewports[i].SaveCameraState();
                                    }

                                    // A progress bar is created only when none exists, and in
                                    // either case it is attached to this workspace.
                                    if (ProgressBar == null)
                                          progressBar = new ProgressBar();
                                    progressBar.ParentWorkspace = this;

                                    PrepareToolTip();

                                    // Shadow maps are resized here only in design mode; outside
                                    // design mode CompileUserInterfaceElements resizes them.
                                    if (IsDesignMode())
                                          ResizeShadowMapsIfNeeded();

                                    selectionChangedEventArgs = new SelectionChangedEventArgs();
                              }
                        }

                        // These objects are created whether or not the render context was built.
                        keyboardState = new KeyboardState();

                        renderState = new RenderState2();

                        // The camera timer gets its interval from CameraChangedFrequency and sends
                        // ticks to HandleCameraTick; it is not started here. System.Timers.Timer
                        // raises Elapsed on a thread-pool thread.
                        CameraMoveTimer = new System.Timers.Timer(CameraChangedFrequency);
                        CameraMoveTimer.Elapsed += new System.Timers.ElapsedEventHandler(HandleCameraTick);

                        // Input devices and the rendering timer are set up before the base handler
                        // runs, so base.OnHandleCreated is called only after all of this setup.
                        InitializeCompositing();
                        renderingTimer.Start();

                        base.OnHandleCreated(e);

                        Logger.Instance.Info(InstanceId, ResourceStrings.GetString(984989204));

                        // A sample is loaded in design mode, or when ConsumeSampleFlag(this,
                        // false) returns true.
                        if (IsDesignMode() || ConsumeSampleFlag(this, false))
                              LoadSample(this);

                        Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984989237));
                  }
                  catch (Exception ex)
                  {
                        // Uses a bare throw, so the original stack trace survives after logging.
                        Logger.Instance.Error(InstanceId, ResourceStrings.GetString(984989395), ex);
                        throw;
                  }
            }

            /// <summary>
            /// Does nothing for offscreen workspaces. Otherwise it sets up the input devices once,
            /// guarded by inputDevicesInitialized, so a handle created a second time makes no
            /// second delay timer, 3D mouse device or touch controller.
            /// </summary>
            private void InitializeCompositing()
            {
                  if (isOffscreen)
                        return;

                  if (!IsDesignMode() && !inputDevicesInitialized)
                  {
                        CreateDelayTimer();

                        InitializeMouse3DDevice();

                        // A failing TouchController constructor is swallowed and leaves
                        // touchController null; the finally block logs either that touch is absent
                        // or whether multi-touch is ready.
                        try
                        {
                              touchController = new TouchController(this);
                        }
                        catch
                        {
                              touchController = null;
                        }
                        finally
                        {
                              Logger.Instance.Trace(InstanceId, touchController == null ? ResourceStrings.GetString(984989323) : string.Format(ResourceStrings.GetString(984989421), touchController.IsMultiTouchReady()));
                        }

                        // The flag is set even when touch setup failed, so touch is not tried
                        // again on a later call.
                        inputDevicesInitialized = true;
                  }
            }

            private void ResizeShadowMapsIfNeeded()
            {
                  // Requires a render context, at least one viewport, shadow and multitexture
                  // support, and shadows enabled. ResizeShadowMaps reports through ret whether the
                  // maps were actually resized.
                  if (renderContext != null && Viewports.Count > 0 && renderContext.HasShadow() && renderContext.HasMultiTexture())
                  {
                        if (!AreShadowsEnabled())
                              return;

                        bool ret = false;
                        renderContext.ResizeShadowMaps(this.Size, RenderedDisplaySettings.RealisticShadowQuality, ref ret);

                        //Recreate all shadow programs when the whole shadowmap textures get a resize.
                        if (ret)
                        {
                              // Compositing buffers are freed before the shaders are reinitialized
                              // with true.
                              FreeCompositingBuffers();

                              InitializeShaders(true);
                        }
                  }
            }

            private void ResizeCompositingObjects()
            {
                  // Resizes the context's compositing objects to the current control size.
                  renderContext.ResizeCompositingObjects(this.Size);
            }

            private void ResizeCompositingTargets()
            {
                  // Does nothing when ProgDrawCompositingBase is null.
                  renderContext.ProgDrawCompositingBase?.ResizeTargets();
            }

            internal Labels.TextOnly CreateTextOnlyLabel(Point3D position, string text, Font font, Color textColor)
            {
                  // The label is regenerated at once against renderContext, so this needs a
                  // created context.
                  Labels.TextOnly entity = new Labels.TextOnly(position, text, font, textColor);
                  entity.Regen(renderContext, 1f);
                  return entity;
            }

            internal void RegenerateRoundedCorners()
            {
                  // For any renderer other than OpenGL, the method returns when BorderOptions is
                  // null or the corner radius is non-zero, so those renderers continue only with a
                  // zero radius: they skip the corner bitmaps and refresh only the snapshot
                  // bitmap. On the OpenGL path BorderOptions must be non-null.
                  if (this.Renderer != rendererType.OpenGL)
                  {
                        if (BorderOptions == null || BorderOptions.CornerRadius != 0)
                              return;
                  }

                  BorderOptions.Opaque(false);

                  Color borderColor = RenderContextUtility.ConvertColor(BorderOptions.Color);
                  int cornerRadius = BorderOptions.CornerRadius;

                  // With a visible border, SnapshotBitmap is replaced by a 1x1 bitmap of the
                  // border color, and the previous one is disposed.
                  if (BorderOptions.Visible)
                  {
                        SnapshotBitmap?.Dispose();
                        SnapshotBitmap = new Bitmap(1, 1);
                        SnapshotBitmap.SetPixel(0, 0, borderColor);
                  }

                  // Corner bitmaps are built only for a positive radius and when a parent exists.
                  // Example with radius 8: a 16x16 ARGB bitmap is cleared to transparent, and a
                  // path made of the full square plus a 15x15 ellipse is filled. Under
                  // GraphicsPath's default alternate fill mode this paints only the area outside
                  // the circle, in the parent's back color.
                  if (cornerRadius > 0 && HasParent())
                  {
                        using (Bitmap btrRd = new Bitmap(cornerRadius * 2, cornerRadius * 2, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                        {
                              using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(btrRd))
                              {
                                    g.Clear(Color.Transparent);

                                    GraphicsPath gp = new GraphicsPath();
                                    gp.AddRectangle(new Rectangle(0, 0, cornerRadius * 2, cornerRadius * 2));
                                    gp.AddEllipse(0, 0, cornerRadius * 2 - 1, cornerRadius * 2 - 1);

                                    g.FillPath(new SolidBrush(GetParentBackColor()), gp);

                                    // The ellipse is drawn at 2r-1 so its outline stays inside the
                                    // last pixel of the 2r bitmap.
                                    if (BorderOptions.Visible)
                                          g.DrawEllipse(new Pen(borderColor), 0, 0, cornerRadius * 2 - 1, cornerRadius * 2 - 1);
                              }

                              // Each quadrant is cut by drawing the 2r bitmap at an offset into an
                              // r-by-r bitmap. With r = 8, the upper-left uses (0,0),
                              // PreviewBitmap uses (-8,0) and gets columns 8 to 15 of the top
                              // half, the lower-right uses (-8,-8), and the lower-left uses
                              // (0,-8). Each previous bitmap is disposed before it is replaced.
                              trihedronAxesCornerUpperLeft?.Dispose();
                              trihedronAxesCornerUpperLeft = new Bitmap(cornerRadius, cornerRadius);
                              using (System.Drawing.Graphics gul = System.Drawing.Graphics.FromImage(trihedronAxesCornerUpperLeft))
                              {
                                    gul.DrawImage(btrRd, 0, 0);
                              }

                              PreviewBitmap?.Dispose();
                              PreviewBitmap = new Bitmap(cornerRadius, cornerRadius);
                              using (System.Drawing.Graphics gur = System.Drawing.Graphics.FromImage(PreviewBitmap))
                              {
                                    gur.DrawImage(btrRd, -cornerRadius, 0);
                              }

                              trihedronAxesCornerLowerRight?.Dispose();
                              trihedronAxesCornerLowerRight = new Bitmap(cornerRadius, cornerRadius);
                              using (System.Drawing.Graphics glr = System.Drawing.Graphics.FromImage(trihedronAxesCornerLowerRight))
                              {
                                    glr.DrawImage(btrRd, -cornerRadius, -cornerRadius);
                              }

                              trihedronAxesCornerLowerLeft?.Dispose();
                              trihedronAxesCornerLowerLeft = new Bitmap(cornerRadius, cornerRadius);
                              using (System.Drawing.Graphics gll = System.Drawing.Graphics.FromImage(trihedronAxesCornerLowerLeft))
                              {
                                    gll.DrawImage(btrRd, 0, -cornerRadius);
                              }
                        }
                  }
            }

            public override void InitializeViewports()
            {
                  // Resets the active index to 0 and adds a default viewport only when the list is
                  // empty and preserveViewports is off, then calls the OnViewportsInitialized
                  // hook.
                  ActiveViewportIndex = 0;

                  if (!preserveViewports && Viewports2.Count == 0)
                        Viewports2.Add(GetDefaultViewport());

                  OnViewportsInitialized();
            }

            protected virtual Viewport GetDefaultViewport()
            {
                  // Virtual, so a derived workspace can supply its own default viewport.
                  return new Viewport();
            }

            /// <summary>
            /// Empty here. It is called after InitializeViewports and, once the handle exists,
            /// after every SetViewportLayout.
            /// </summary>
            internal virtual void OnViewportsInitialized()
            {
            }

            internal virtual viewportLayoutType GetViewportLayout()
            {
                  // Returns the stored layout without checking it against the viewport count.
                  return viewportLayout;
            }

            internal virtual void SetViewportLayout(viewportLayoutType value)
            {
                  // The inSetViewportLayout guard makes nested calls, for example from
                  // OnViewportsInitialized or CompileUserInterfaceElements, return at once; an
                  // empty viewport list also leaves the layout unchanged.
                  if (inSetViewportLayout || Viewports2.Count == 0)
                        return;

                  inSetViewportLayout = true;

                  // Unless preserveViewports is set, a layout that does not fit the count is
                  // replaced by the count's default. For example, FourViewports requested with 2
                  // viewports becomes TwoViewportsVertical.
                  if (!preserveViewports && !IsLayoutValid(value))
                        value = GetLayoutForViewportCount();

                  // valueReset records whether the layout actually changed; the UI elements are
                  // recompiled only in that case.
                  bool valueReset = viewportLayout != value;
                  viewportLayout = value;

                  // An active index past the end of the list is reset to the first viewport.
                  if (GetActiveViewportIndex() >= Viewports2.Count)
                        SetActiveViewportIndex(0);

                  // Work that needs the window handle and its render context runs only after the
                  // handle exists. The progress bar is resized even when the layout did not
                  // change.
                  if (IsHandleCreated)
                  {
                        OnViewportsInitialized();

                        if (valueReset)
                              CompileUserInterfaceElements();

                        this.ProgressBar.OnResize();
                  }

                  // In design mode the control repaints unless suppressInvalidate is set.
                  if (IsDesignMode() && !suppressInvalidate)
                        Invalidate();

                  inSetViewportLayout = false;
            }

            /// <summary>
            /// Gets the viewport layout that corresponds to the actual number of viewports
            /// </summary>
            internal viewportLayoutType GetLayoutForViewportCount()
            {
                  // Zero viewports, or five or more, map to Stacked, which IsLayoutValid accepts
                  // for any count.
                  switch (Viewports2.Count)
                  {
                        case 1:
                              return viewportLayoutType.SingleViewport;
                        case 2:
                              return viewportLayoutType.TwoViewportsVertical;
                        case 3:
                              return viewportLayoutType.ThreeViewportsWithOneOnLeft;

                        case 4:
                              return viewportLayoutType.FourViewports;

                        default:
                              return viewportLayoutType.Stacked;
                  }
            }

            internal bool IsLayoutValid()
            {
                  // Checks the stored layout against the current viewport count.
                  return IsLayoutValid(GetViewportLayout());
            }

            internal bool IsLayoutValid(viewportLayoutType value)
            {
                  // Only layouts with a fixed count are checked: None needs 0, the two-viewport
                  // layouts need 2, the three-viewport layouts need 3, and FourViewports needs 4.
                  // Any other value, such as Stacked, passes for any count.
                  int viewportsCount = Viewports2.Count;

                  switch (value)
                  {
                        case viewportLayoutType.None:
                              if (viewportsCount != 0)
                                    return false;
                              break;
                        case viewportLayoutType.SingleViewport:
                              if (viewportsCount != 1)
                                    return false;
                              break;
                        case viewportLayoutType.TwoViewportsVertical:
                        case viewportLayoutType.TwoViewportsHorizontal:
                              if (viewportsCount != 2)
                                    return false;
                              break;
                        case viewportLayoutType.ThreeViewportsWithOneOnLeft:
                        case viewportLayoutType.ThreeViewportsWithOneOnRight:
                        case viewportLayoutType.ThreeViewportsWithOneOnTop:
                        case viewportLayoutType.ThreeViewportsWithOneOnBottom:

                              if (viewportsCount != 3)
                                    return false;
                              break;
                        case viewportLayoutType.FourViewports:
                              if (viewportsCount != 4)
                                    return false;
                              break;
                  }

                  return true;
            }

            internal void EnsureViewportLayout()
            {
                  // Changes the layout only when the current one does not fit the viewport count.
                  if (!IsLayoutValid())
                        UpdateViewportLayout();
            }

            internal void UpdateViewportLayout()
            {
                  // Always applies the count's default layout, even when the current one fits. For
                  // example, TwoViewportsHorizontal with 2 viewports becomes TwoViewportsVertical.
                  SetViewportLayout(GetLayoutForViewportCount());
            }

            public void CompileUserInterfaceElements()
            {
                  // A null viewport means every viewport is compiled.
                  CompileUserInterfaceElements(null);
            }

            public void CompileUserInterfaceElements(Viewport viewport)
            {
                  // Three guards log a warning and return: design-time mode, no render context yet
                  // (OnHandleCreated has not built one), and a runtime on-screen control whose
                  // handle is not a live window.
                  if (IsDesignTimeMode)
                  {
                        Logger.Instance.Warn(InstanceId, ResourceStrings.GetString(984989359), null);
                        return;
                  }

                  if (renderContext == null)
                  {
                        Logger.Instance.Warn(InstanceId, ResourceStrings.GetString(984989537), null);
                        return;
                  }

                  if (!IsDesignMode() && !isOffscreen && !OpenGL.Windows.IsWindow(GetControlHandle()))
                  {
                        Logger.Instance.Warn(InstanceId, ResourceStrings.GetString(984989649), null);
                        return;
                  }

                  // The context is made current before any GPU resources are compiled or replaced
                  // below.
                  renderContext.MakeCurrent();

                  // With null every viewport is compiled; otherwise only the given one. In both
                  // cases noiseSmallTexture from OnHandleCreated is passed in.
                  if (viewport == null)
                  {
                        foreach (Viewport viewport2 in Viewports2)
                              viewport2.CompileUserInterfaceElements(noiseSmallTexture);
                  }
                  else
                  {
                        viewport.CompileUserInterfaceElements(noiseSmallTexture);
                  }

                  // The bounding-box trihedron is regenerated only when the box is visible and its
                  // regen mode is not None.
                  if (GetBoundingBoxSettings().Visible && GetBoundingBoxSettings().trihedron.RegenMode != regenType.None)
                        GetBoundingBoxSettings().trihedron.Regen(renderContext, 1f);

                  // The manipulator's ParentViewport receives the argument as given, so it is null
                  // when all viewports are compiled.
                  ActiveManipulator.ParentWorkspace = this;
                  ActiveManipulator.ParentViewport = viewport;
                  ActiveManipulator.CompileUserInterfaceElements(this, noiseSmallTexture);
                  CompileEntities(renderContext);

                  // Outside design mode the shadow maps are checked on every compile; in design
                  // mode OnHandleCreated handles this.
                  if (!IsDesignMode())
                        ResizeShadowMapsIfNeeded();

                  ApplyToolBarsToViewports(viewport);

                  // The previous environment is disposed before a new one is compiled from
                  // EnvironmentMappingImage.
                  if (Environment != null)
                        Environment.Dispose();
                  Environment = renderContext.CompileEnvironment(RenderedDisplaySettings.EnvironmentMappingImage);

                  // Both text mosaics are rebuilt on each compile with the current workspace font,
                  // which is how font changes reach the UI.
                  BuildUserInterfaceTextures(renderContext, IsHardwareAccelerated, GetWorkspaceFont(), GetControlHandle());
                  BuildLoggerTextures(renderContext, GetWorkspaceFont(), GetControlHandle());

                  // cameraAnglePositions is disposed and set to null at the end of every compile.
                  if (cameraAnglePositions != null)
                  {
                        cameraAnglePositions.Dispose();
                        cameraAnglePositions = null;
                  }
            }

            internal void BuildUserInterfaceTextures(RenderContextBase context, bool isHardwareAccelerated, Font font, IntPtr contextHandle)
            {
                  // Renders 19 small white text bitmaps, packs them into a TextureMosaic built
                  // with arguments 4 and 5, and then disposes the source bitmaps; the previous
                  // mosaic is disposed first. Slot order is 0 for the renderer line, 1 for a fixed
                  // label, 2 to 11 for digits 0 to 9, and 12 to 18 for seven more labels.
                  Color fontColor = Color.White;

                  if (fpsStringLibrary != null)
                        fpsStringLibrary.Dispose();

                  int fpsStringLibraryItem = 0;
                  string rendererWarning = string.Empty;

                  // In vector-draw mode the first line gets one base text, plus an extra part when
                  // isNative1_1Only is set; otherwise it gets a different base text.
                  if (IsVectorDraw())
                  {
                        rendererWarning = ResourceStrings.GetString(984989626);
                        if (isNative1_1Only)
                              rendererWarning += ResourceStrings.GetString(984989604);
                  }
                  else
                        rendererWarning = ResourceStrings.GetString(984985688);

                  // The array length must equal the number of bitmaps written below (1 + 1 + 10 +
                  // 2 + 4 + 1 = 19). One more label would overrun the array, and one fewer would
                  // leave a null slot for the final Dispose loop.
                  Bitmap[] fpsStringLibrarySmallFonts = new Bitmap[19];
                  if (isHardwareAccelerated)
                  {
                        // On hardware-accelerated Direct3D the major and minor renderer versions
                        // are inserted between resource strings; version 11.0 inserts "11" and
                        // "0". Other accelerated renderers get a fixed suffix instead.
                        if (renderContext.IsDirect3D)
                              rendererWarning = rendererWarning + ResourceStrings.GetString(984985677) + renderContext.RendererVersion.Major.ToString() + ResourceStrings.GetString(984735132) + renderContext.RendererVersion.Minor.ToString() + ResourceStrings.GetString(984730070);
                        else
                              rendererWarning += ResourceStrings.GetString(984985670);
                        rendererWarning += ResourceStrings.GetString(984985717);
                  }
                  else
                  {
                        rendererWarning += ResourceStrings.GetString(984985711);
                  }

                  // Every bitmap is rendered white on an empty background with Rotate180FlipX,
                  // which is the same as a vertical flip.
                  fpsStringLibrarySmallFonts[fpsStringLibraryItem++] = RenderTextBitmap(rendererWarning, font, fontColor, Color.Empty, contextHandle, RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);

                  fpsStringLibrarySmallFonts[fpsStringLibraryItem++] = RenderTextBitmap(ResourceStrings.GetString(984985628), font, fontColor, Color.Empty, contextHandle, RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);

                  // Fills slots 2 to 11 and advances the index to 12.
                  AppendDigitLabels(font, fontColor, contextHandle, ref fpsStringLibraryItem, fpsStringLibrarySmallFonts);

                  fpsStringLibrarySmallFonts[fpsStringLibraryItem++] = RenderTextBitmap(ResourceStrings.GetString(984985617), font, fontColor, Color.Empty, contextHandle, RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);
                  fpsStringLibrarySmallFonts[fpsStringLibraryItem++] = RenderTextBitmap(ResourceStrings.GetString(984985656), font, fontColor, Color.Empty, contextHandle, RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);

                  fpsStringLibrarySmallFonts[fpsStringLibraryItem++] = RenderTextBitmap(ResourceStrings.GetString(984985640), font, fontColor, Color.Empty, contextHandle, RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);
                  fpsStringLibrarySmallFonts[fpsStringLibraryItem++] = RenderTextBitmap(ResourceStrings.GetString(984985809), font, fontColor, Color.Empty, contextHandle, RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);
                  fpsStringLibrarySmallFonts[fpsStringLibraryItem++] = RenderTextBitmap(ResourceStrings.GetString(984985851), font, fontColor, Color.Empty, contextHandle, RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);
                  fpsStringLibrarySmallFonts[fpsStringLibraryItem++] = RenderTextBitmap(ResourceStrings.GetString(984985837), font, fontColor, Color.Empty, contextHandle, RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);

                  fpsStringLibrarySmallFonts[fpsStringLibraryItem++] = RenderTextBitmap(ResourceStrings.GetString(984985757), font, fontColor, Color.Empty, contextHandle, RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);

                  // The mosaic keeps the bitmaps' content, so the source bitmaps can be disposed
                  // right after.
                  fpsStringLibrary = new TextureMosaic(context, 4, 5, fpsStringLibrarySmallFonts);
                  Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984985746));

                  for (int i = 0; i < fpsStringLibrarySmallFonts.Length; i++)
                        fpsStringLibrarySmallFonts[i].Dispose();
            }

            private void AppendDigitLabels(Font font, Color fontColor, IntPtr contextHandle, ref int fpsStringLibraryItem, Bitmap[] fpsStringLibrarySmallFonts)
            {
                  // Writes the digits "0" to "9" into ten consecutive slots starting at the given
                  // index, crops each one's empty background, and advances the index by 10. The
                  // caller's array needs ten free slots from that index.
                  for (int i = 0; i < 10; i++)
                  {
                        fpsStringLibrarySmallFonts[fpsStringLibraryItem] = RenderTextBitmap(i.ToString(), font, fontColor, Color.Empty, contextHandle, RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);
                        CropBackground(ref fpsStringLibrarySmallFonts[fpsStringLibraryItem], Color.Empty);

                        fpsStringLibraryItem++;
                  }
            }

            internal void BuildLoggerTextures(RenderContextBase context, Font font, IntPtr contextHandle)
            {
                  // Builds the logger overlay mosaic from 13 bitmaps: the trace-level line, the
                  // instance line, one fixed label, and digits 0 to 9. The previous
                  // MosaicTextureBackup is disposed before it is replaced.
                  Color fontColor = Color.White;

                  if (MosaicTextureBackup != null)
                        MosaicTextureBackup.Dispose();

                  int renderingLibraryItem = 0;

                  Bitmap[] renderingSmallFonts = new Bitmap[13];
                  Color bgColor = Color.Empty;

                  string traceLevel = EnumExtender.GetDisplayName(Logger.Instance.TraceLevel);
                  // When backbuffer images are captured while tracing is off, a fixed resource
                  // text replaces the display name of the trace level.
                  if (Logger.Instance.CaptureBackbufferImages && Logger.Instance.TraceLevel == TraceLevelType.Off)
                        traceLevel = ResourceStrings.GetString(984985781);
                  renderingSmallFonts[renderingLibraryItem++] = RenderTextBitmap(string.Format(ResourceStrings.GetString(984722613), traceLevel, Logger.Instance.Id), font, fontColor, bgColor, contextHandle, RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);
                  renderingSmallFonts[renderingLibraryItem++] = RenderTextBitmap(string.Format(ResourceStrings.GetString(984985764), InstanceId), font, fontColor, bgColor, contextHandle, RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);
                  renderingSmallFonts[renderingLibraryItem++] = RenderTextBitmap(ResourceStrings.GetString(984677038), font, fontColor, bgColor, contextHandle, RotateFlipType.Rotate180FlipX, true, false, default(Color), 0);

                  // Fills slots 3 to 12, which exactly completes the 13-slot array.
                  AppendDigitLabels(font, fontColor, contextHandle, ref renderingLibraryItem, renderingSmallFonts);

                  // The mosaic is built with arguments 3 and 5 before the source bitmaps are
                  // disposed.
                  MosaicTextureBackup = new TextureMosaic(context, 3, 5, renderingSmallFonts);
                  Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984985947));

                  for (int i = 0; i < renderingSmallFonts.Length; i++)
                        renderingSmallFonts[i].Dispose();
            }

            internal virtual void CompileEntities(RenderContextBase rc)
            {
                  // Compiles entityList on the given context and draws each entity through
                  // ArrowGraphicsHelper.DrawArrow; it is virtual so derived workspaces can compile
                  // differently.
                  ArrowGraphicsHelper helper = new ArrowGraphicsHelper();
                  helper.RenderContext = rc;

                  helper.RenderContext.Compile(entityList, new DrawEntityCallBack(helper.DrawArrow), null);
            }

            internal bool IsFocusPending()
            {
                  // True only when focus is not suppressed and the control does not already have
                  // it.
                  return !focusSuppressed && !hasFocus;
            }

            #region FontFamily

            /// <summary>
            /// The font family of the text displayed on commands and ViewCube.
            /// </summary>
            /// <seealso cref="Control.Workspace.FontStyle"/>
            /// <seealso cref="Control.Workspace.FontWeight"/>
            /// <seealso cref="Control.Workspace.FontSize"/>
            [Description("Affects the font family of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).")]
            public System.Windows.Media.FontFamily FontFamily
            {
                  get => (System.Windows.Media.FontFamily)GetValue(FontFamilyProperty);
                  // SetCurrentValue changes the effective value without replacing an existing
                  // binding; this holds for all four font properties.
                  set => SetCurrentValue(FontFamilyProperty, value);
            }

            private static void OnFontFamilyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                  // Each of the four font property callbacks routes to RefreshAfterFontChange.
                  RefreshAfterFontChange((Workspace)d);
            }

            internal System.Windows.Media.FontFamily GetEffectiveFontFamily()
            {
                  // Order of precedence: a bound non-null value, then a local non-null value, then
                  // the design object's family, then the property's own value. A binding that
                  // yields null falls through to the design object.
                  if (GetBindingExpression(FontFamilyProperty) != null)
                  {
                        if (FontFamily != null)
                              return FontFamily;
                  }
                  else
                  {
                        if (ReadLocalValue(FontFamilyProperty) != DependencyProperty.UnsetValue && FontFamily != null)
                              return FontFamily;
                  }

                  if (design != null)
                  {
                        return design.FontFamily;
                  }

                  return FontFamily;
            }
            #endregion

            #region FontStyle

            /// <summary>
            /// The font style of the text displayed on commands and ViewCube.
            /// </summary>
            /// <see cref="Control.Workspace.FontFamily"/>
            /// <see cref="Control.Workspace.FontWeight"/>
            /// <see cref="Control.Workspace.FontSize"/>
            [Description("Affects the font style of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).")]
            public System.Windows.FontStyle FontStyle
            {
                  get => (System.Windows.FontStyle)GetValue(FontStyleProperty);
                  set => SetCurrentValue(FontStyleProperty, value);
            }

            private static void OnFontStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                  RefreshAfterFontChange((Workspace)d);
            }

            internal System.Windows.FontStyle GetEffectiveFontStyle()
            {
                  // ReadLocalValue returns a binding expression rather than UnsetValue for a bound
                  // property, so a binding counts as a local value here; otherwise the design
                  // object's style wins over the default.
                  if (ReadLocalValue(FontStyleProperty) != DependencyProperty.UnsetValue)
                        return FontStyle;

                  if (design != null)
                  {
                        return design.FontStyle;
                  }

                  return FontStyle;
            }
            #endregion

            #region FontWeight

            /// <summary>
            /// The font weight of the text displayed on commands and ViewCube.
            /// </summary>
            /// <seealso cref="Control.Workspace.FontFamily"/>
            /// <seealso cref="Control.Workspace.FontStyle"/>
            /// <seealso cref="Control.Workspace.FontSize"/>
            [Description("Affects the font weight of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).")]
            public System.Windows.FontWeight FontWeight
            {
                  get => (System.Windows.FontWeight)GetValue(FontWeightProperty);
                  set => SetCurrentValue(FontWeightProperty, value);
            }

            private static void OnFontWeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                  RefreshAfterFontChange((Workspace)d);
            }

            internal System.Windows.FontWeight GetEffectiveFontWeight()
            {
                  // Same precedence as the font style: a local or bound value, then the design
                  // object, then the property's value.
                  if (ReadLocalValue(FontWeightProperty) != DependencyProperty.UnsetValue)
                        return FontWeight;

                  if (design != null)
                  {
                        return design.FontWeight;
                  }

                  return FontWeight;
            }
            #endregion

            #region FontSize

            /// <summary>
            /// The font size of the text displayed on commands and ViewCube.
            /// </summary>
            /// <Value>
            /// Double value used to set the text dimension.
            /// </Value>
            /// <seealso cref="Control.Workspace.FontFamily"/>
            /// <seealso cref="Control.Workspace.FontStyle"/>
            /// <seealso cref="Control.Workspace.FontWeight"/>
            [Description("Affects the font size of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).")]
            public double FontSize
            {
                  get => (double)GetValue(FontSizeProperty);
                  set => SetCurrentValue(FontSizeProperty, value);
            }

            private static void OnFontSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                  RefreshAfterFontChange((Workspace)d);
            }

            internal double GetEffectiveFontSize()
            {
                  // Same precedence as the font style: a local or bound value, then the design
                  // object, then the property's value.
                  if (ReadLocalValue(FontSizeProperty) != DependencyProperty.UnsetValue)
                        return FontSize;

                  if (design != null)
                  {
                        return design.FontSize;
                  }

                  return FontSize;
            }
            #endregion

            internal static void RefreshAfterFontChange(Workspace designSurface)
            {
                  // The cached charDefsFont is disposed and cleared on every font change.
                  if (designSurface.charDefsFont != null)
                  {
                        designSurface.charDefsFont.Dispose();
                        designSurface.charDefsFont = null;
                  }

                  // Design mode only repaints. At runtime the UI is rebuilt only with AutoRefresh
                  // on and a created handle; otherwise clearing the cached font is the only
                  // effect.
                  if (designSurface.IsDesignMode())
                  {
                        designSurface.Invalidate();
                  }
                  else
                  {
                        if (designSurface.AutoRefresh && designSurface.IsHandleCreated)
                        {
                              // The bounding box is updated only with a valid context. The
                              // following recompile rebuilds the text mosaics with the new font.
                              if (designSurface.HasValidContext())
                                    designSurface.UpdateBoundingBox();

                              designSurface.UpdateViewports(false);
                              designSurface.CompileUserInterfaceElements();
                              designSurface.Invalidate();
                        }
                  }
            }

            internal bool IsOffscreenPaint()
            {
                  // Reports the inPaint flag that PaintCachedFrame uses to choose the offscreen
                  // path.
                  return inPaint;
            }

            internal void SetOffscreenPaint(bool value)
            {
                  // Setting true repaints at once through Refresh; setting false only clears the
                  // flag.
                  inPaint = value;

                  if (inPaint)
                        Refresh();
            }

            #region ErrorInPaint

            /// <summary>
            /// Gets if an error happens while painting the control.
            /// </summary>
            /// <value>
            /// True if an error has happened during drawing of the control, see <see cref="Eyeshot.Control.Workspace.ErrorOccurred"/> for further information.
            /// </value>
            [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            public bool ErrorInPaint => desktopInfo.errorInPaint;

            /// <summary>
            /// Happens when an error has happened during the paint process.
            /// </summary>
            [Category("Workspace"), Description("Occurs when an error happens during the drawing.")]
            public event ErrorEventHandler ErrorOccurred;
            #endregion

            internal void PaintCachedFrame(System.Windows.Forms.PaintEventArgs e)
            {
                  // An error panel takes precedence over everything. In design mode only the
                  // background image is drawn, if any. In offscreen paint the background image is
                  // drawn, or else OnPaint runs unless in vector-draw mode. Otherwise OnPaint
                  // runs. Example: offscreen, no background image and vector draw draws nothing.
                  if (IsErrorInPaint())
                  {
                        PaintDesignError(e.Graphics);
                        return;
                  }

                  if (IsDesignMode())
                  {
                        if (BackgroundImage != null)
                              e.Graphics.DrawImage(BackgroundImage, 0, 0);
                  }
                  else
                  {
                        if (IsOffscreenPaint())
                        {
                              if (BackgroundImage != null)
                                    e.Graphics.DrawImage(BackgroundImage, 0, 0);
                              else
                              {
                                    if (!IsVectorDraw())
                                    {
                                          OnPaint();
                                    }
                              }
                        }
                        else
                        {
                              OnPaint();
                        }
                  }
            }

            protected override void PaintDesignError(System.Drawing.Graphics g)
            {
                  // While hovering, the first paint error text is shown; otherwise the status
                  // message is shown.
                  string msg = IsHovering ? onPaintErrorFirst : StatusMessage;

                  // The panel is light gray, with a 27-pixel red header holding a bold 14-point
                  // title and a 9-point message from y = 32; border and corners are drawn last.
                  g.FillRectangle(new SolidBrush(Color.LightGray), 0, 0, ControlWidth(), ControlHeight());

                  using (Font font = new Font(ResourceStrings.GetString(984985979), 14, System.Drawing.FontStyle.Bold))
                  {
                        g.FillRectangle(new SolidBrush(Color.FromArgb(200, 0, 0)), 0, 0, ControlWidth(), 27);
                        using (var brush = new SolidBrush(Color.White))
                              g.DrawString(ResourceStrings.GetString(984985966), font, brush, new RectangleF(1f, 1f, ControlWidth(), 27f));
                  }

                  using (Font font = new Font(ResourceStrings.GetString(984985979), 9))
                  {
                        using (var brush = new SolidBrush(Color.Black))
                        {
                              g.DrawString(msg, font, brush, new RectangleF(2, 32, ControlWidth() - 4, ControlHeight() - 30), StringFormat.GenericDefault);
                        }

                        DrawBorderAndCorners(g);
                  }

                  g.Flush();
            }

            private protected override void PrepareFrame()
            {
                  // Paints only when paintFinished is set. The flag is cleared afterwards only
                  // when numImagesToGrabAfterCameraChanged is 0, so while that count stays
                  // non-zero every PrepareFrame call paints again.
                  if (paintFinished)
                  {
                        OnPaint();

                        if (numImagesToGrabAfterCameraChanged == 0)
                              paintFinished = false;
                  }
            }
            #endregion
      }
}
