/*
 * Draws the per-viewport layer that follows the scene. This covers the selection halo, origin
 * symbols, the manipulator, the view cube and related icons, the rotation center, and diagnostic
 * and frame-rate digits. Application overlays and texture mosaics come last. DrawViewport runs
 * these steps in a fixed order through the helpers here. Flat edge and backface settings are
 * overridden around the halo pass through a backup and restore pair. Smooth UI compositing is
 * opened and closed in SetMSTarget/ResetTarget pairs around UI elements, and its result is drawn
 * onto the current target near the end.
 */
using devDept.Diagnostic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    public partial class Workspace
    {
        internal void DrawStaticSelectionCompositing(Viewport viewport)
        {
            // Refreshes the static selection compositor with halo colors and widths, the selection
            // color and that color scaled by 0.3. It then draws it over the current target within
            // the gib rectangle, using clippingPlanes2.
            ActiveRenderContext.staticSelectionCompositing.Update(Selection.HaloInnerColor, Selection.HaloOuterColor, Selection.Color, ScaleColor(Selection.Color, 0.3), Selection.HaloWidthPolygons, Selection.HaloWidthWires);
            ActiveRenderContext.staticSelectionCompositing.DrawOnTopOfCurrentTarget(viewport.gib(), clippingPlanes2);
        }

        private bool IsRotatingWithCenter(Viewport viewport)
        {
            // Precedence groups this as ((rotate action and Moving) or shortcut enabled) and
            // ShowCenter, so the center is never reported while ShowCenter is false.
            return (currentAction == actionType.Rotate && Moving || isShortcutEnabled) && viewport.Rotate.ShowCenter;
        }

        private bool IsRotationCenterVisible(Viewport viewport)
        {
            return IsRotatingWithCenter(viewport) || this.Mouse3D.eml();
        }

        private void DrawRotationCenter(Viewport viewport, ShaderParameters shaderParams)
        {
            // Only the active viewport draws the center. The overlay texture is created on first
            // use and reused afterwards.
            if (viewport != ActiveViewport() || !IsRotationCenterVisible(viewport))
            {
                return;
            }
            if (OverlayTexture == null)
            {
                CreateOverlayTexture();
            }
            viewport.gng(ActiveRenderContext, shaderParams, OverlayTexture);
        }

        internal void DrawViewport(DrawSceneParams data)
        {
            Viewport viewport = (Viewport)(object)data.Viewport;
            if (viewport == null)
            {
                return;
            }
            // The compositor is ensured only for normal passes, not planar reflection passes, and
            // is then cleared for this viewport.
            if (IsRenderingEnabled() && !data.PlanarReflections)
            {
                EnsureSmoothUICompositing();
            }
            if (IsSmoothUICompositingAvailable())
            {
                ActiveRenderContext.smoothUICompositing.Clear();
            }
            bool isCurrent;
            bool isFullscreen = false;
            bool zoomRectAvaiable = false;
            DisplayModeSettingsFlat flat = null;
            BackfaceSettings settings = null;
            displayType previousDisplayMode = viewport.DisplayMode;
            // The same test is repeated below. When origin symbols, a visible manipulator or newly
            // added selected items exist, the halo pass may run with the viewport temporarily in
            // Flat mode.
            if (viewport.OriginSymbols != null || Manipulator.Visible || selectionChangedArgs.AddedItems.Count > 0)
            {
                if (HasTransparentDynamicSelection() && !data.PlanarReflections)
                {
                    EnsureDynamicSelectionCompositing();
                }
                if (CanUseDynamicSelectionCompositing(viewport))
                {
                    // Edge and backface settings are backed up and overridden, and the display
                    // mode is switched to Flat under refresh suppression. isFullscreen records
                    // that both must be undone after the halo.
                    DisplayModeSettings displaySettings = GetDisplayModeSettings(viewport.gff);
                    BackupAndOverrideEdgeSettings(displaySettings, false, out flat, out settings);
                    PushRefreshSuppression();
                    viewport.DisplayMode = displayType.Flat;
                    PopRefreshSuppression();
                    isFullscreen = true;
                }
            }
            if (data.ShaderParams == null && ActiveRenderContext.ShadersSupported)
            {
                // Shader parameters are built here only if the caller supplied none and shaders
                // are supported.
                data.ShaderParams = CreateShaderParameters(data);
            }
            isCurrent = data.IsCurrentViewport();
            viewport.ghv(0f, 0.001f);
            // During progressive drawing, every batch but the last draws the static selection
            // composite and then disables clip planes.
            if (CanUseStaticSelectionCompositing(viewport) && data.isProgressiveDrawing && !data.isLastBatch)
            {
                DrawStaticSelectionCompositing(viewport);
                data.RenderContext.DisableClipPlanes();
            }
            data.RenderContext.SetLineSize(1f, false, false);
            data.RenderContext.SetState(rasterizerStateType.CullNone, false);
            // A non-empty zoom rectangle hides the manipulator and the view cube unless
            // DrawAllUIElements is set.
            zoomRectAvaiable = !data.ZoomRect.IsEmpty;
            bool compositing = false;
            if (viewport.OriginSymbols != null || Manipulator.Visible || selectionChangedArgs.AddedItems.Count > 0)
            {
                SetupViewportLighting(viewport, false, data.ZoomRect, CameraEyePosType.Outside, true);
                DrawSelectionHalo(viewport, data.Blocks);
                if (isFullscreen)
                {
                    // Settings and display mode are restored right after the halo, before origin
                    // symbols and the manipulator, so those draw in the viewport's own mode.
                    RestoreEdgeSettings(flat, settings);
                    PushRefreshSuppression();
                    viewport.DisplayMode = previousDisplayMode;
                    PopRefreshSuppression();
                }
                if (IsSmoothUICompositingAvailable())
                {
                    ActiveRenderContext.smoothUICompositing.SetMSTarget();
                    compositing = true;
                }
                if (viewport.OriginSymbols != null)
                foreach (OriginSymbol symbol in viewport.OriginSymbols)
                {
                    if (symbol.Visible)
                    {
                        // Each visible symbol is drawn with the eye position set to Outside.
                        data.CameraEyePos = CameraEyePosType.Outside;
                        symbol.DrawInternal(data);
                    }
                }
                if (compositing)
                {
                    ActiveRenderContext.smoothUICompositing.ResetTarget();
                }
                if (Manipulator.Visible && (!zoomRectAvaiable || data.DrawAllUIElements) && Manipulator.fwy(isCurrent, data.IsDesignMode))
                {
                    if (ActiveRenderContext.ShadersSupported)
                    {
                        // Fresh shader parameters are built for the manipulator pass, replacing
                        // any built earlier.
                        data.ShaderParams = CreateShaderParameters(data);
                    }
                    InvokeDrawPasses(new DrawPassCallback(DrawOMWithPreview), data);
                }
            }
            // A second compositing pair covers the view cube and the gfu element, and each of them
            // calls ghv before drawing.
            compositing = false;
            if (IsSmoothUICompositingAvailable())
            {
                ActiveRenderContext.smoothUICompositing.SetMSTarget();
                compositing = true;
            }
            if (viewport.ViewCubeIcon != null && viewport.ViewCubeIcon.Visible && viewport.ViewCubeIcon.fwy(isCurrent, data.IsDesignMode) && (!zoomRectAvaiable || data.DrawAllUIElements))
            {
                viewport.ghv(0f, 0.001f);
                viewport.ViewCubeIcon.DrawInternal(data);
            }
            if (viewport.gfu != null && viewport.gfu.Visible)
            {
                viewport.ghv(0f, 0.001f);
                viewport.gfu.DrawInternal(data);
            }
            if (compositing)
            {
                ActiveRenderContext.smoothUICompositing.ResetTarget();
            }
            viewport.ghr(GetHeight(), data.ZoomRect, false);
            DrawRotationCenter(viewport, data.ShaderParams);
            ActiveRenderContext.SetLighting(false);
            ActiveRenderContext.SetShader(shaderType.Color, null, false);
            // Depth testing and writing are off for the gks call, so nothing it draws is hidden by
            // scene depth.
            ActiveRenderContext.SetState(depthStencilStateType.ZTestOffZBuffOff, false);
            if (IsZoomLocked && isCurrent)
            {
                viewport.gks(ActiveRenderContext, viewport, SelectionBoxColors, viewport.Size.Height, currentAction, mouseDownPosition, lastMousePosition);
            }
            ActiveRenderContext.SetState(depthStencilStateType.ZTestOffZBuffOff, false);
            ActiveRenderContext.SetShader(shaderType.BlinnPhongTextureHlr, null, false);
            if (data.SwapBuffer && isCurrent)
            {
                // Diagnostics appear only for the current viewport in a swap-buffer pass. The
                // frame-count row sits at Height - 10. When that row is drawn, the frame-rate row
                // uses offset 30 instead of 10, so it lands at Height - 30.
                int offset = 10;
                if (Logger.Instance.DisplayDiagnosticInfo && (Logger.Instance.TraceLevel != Logger.Level.None || Logger.Instance.CaptureBackbufferImages))
                {
                    DrawFrameCountOverlay(data);
                    offset += 20;
                }
                if (IsOrientationVisible)
                {
                    DrawFrameRateOverlay(data, offset);
                }
            }
            // PreDrawOverlay, DrawOverlay and DrawOverlayBlended run in that order, after the
            // Phong shader is bound.
            ActiveRenderContext.SetShader(shaderType.Phong, null, false);
            viewport.PreDrawOverlay(data);
            viewport.DrawOverlay(data);
            DrawOverlayBlended(data, isCurrent);
            if (IsSmoothUICompositingAvailable())
            {
                // With no zoom rectangle, the composite covers the gib rectangle. Otherwise it
                // keeps that origin but spans the whole control size.
                Rectangle view = data.ZoomRect.IsEmpty ? viewport.gib() : new Rectangle(viewport.gib().Location, ActiveRenderContext.ControlData.ControlSize);
                ActiveRenderContext.smoothUICompositing.DrawOnTopOfCurrentTarget(view, null);
            }
            MagnifyingGlass.egv(this, data);
            if (HasMultipleViewports())
            {
                // With several viewports, the depth/stencil state is set with a stencil clear
                // before PostDrawOverlay.
                ActiveRenderContext.SetState(depthStencilStateType.ZTestOnZBuffRW | depthStencilStateType.StencilMustPassOpClearAll, false);
            }
            viewport.PostDrawOverlay(data);
            if (isLoaded && isCurrent && data.SwapBuffer)
            {
                // Once loaded, on the current viewport's swap-buffer pass, mosaicLeft is drawn
                // when the license manager is offline. Otherwise mosaicRight is drawn, but only
                // while rendering.
                if (LicenseManager.IsOffline)
                {
                    DrawTextureMosaic(mosaicLeft, data);
                }
                else if (isRendering)
                {
                    DrawTextureMosaic(mosaicRight, data);
                }
            }
            if (UsesNativeRendererFlag())
            {
                // With the native renderer, an opaque black quad covering the viewport is drawn
                // unless the background is transparent. A stencil test that passes above zero is
                // enabled afterwards in both cases.
                if (!data.TransparentBackground())
                {
                    ActiveRenderContext.PushBlendState();
                    ActiveRenderContext.SetState(blendStateType.Alpha, false);
                    ActiveRenderContext.SetShader(shaderType.Color, null, false);
                    ActiveRenderContext.SetState(depthStencilStateType.ZTestOffZBuffOff, false);
                    ActiveRenderContext.SetColorWireframe(System.Drawing.Color.Black, false);
                    ActiveRenderContext.DrawQuad(new RectangleF(0f, 0f, viewport.Size.Width, viewport.Size.Height));
                    ActiveRenderContext.PopBlendState();
                }
                ActiveRenderContext.SetState(depthStencilStateType.ZTestOnZBuffRW | depthStencilStateType.StencilGreaterThanZero, false);
            }
        }

        private void BackupAndOverrideEdgeSettings(DisplayModeSettings displaySettings, bool hideEdges, out DisplayModeSettingsFlat flat, out BackfaceSettings backface)
        {
            // Snapshots the eight flat-mode fields and the backface settings before overriding
            // them. The outputs must be passed to RestoreEdgeSettings to undo the change.
            flat = new DisplayModeSettingsFlat(FlatSettings.ShowEdges, FlatSettings.EdgeColorMethod, FlatSettings.EdgeColor, FlatSettings.EdgeThickness, FlatSettings.SilhouetteThickness, FlatSettings.SilhouettesDrawingMode, FlatSettings.ShowInternalWires, FlatSettings.ColorMethod);
            backface = new BackfaceSettings(Backface.ColorMethod, Backface.Color);
            FlatSettings.ShowEdges = !hideEdges;
            FlatSettings.ShowInternalWires = false;
            // With edges shown, silhouettes use wireframe-shaded mode, and edges take the given
            // display mode's thickness with the current color. The backface always switches to the
            // selection color.
            if (!hideEdges)
            {
                FlatSettings.SilhouettesDrawingMode = Eyeshot.silhouettesDrawingType.WireFrameShaded;
                FlatSettings.EdgeThickness = displaySettings.EdgeThickness;
                FlatSettings.EdgeColorMethod = Eyeshot.edgeColorMethodType.ByCurrent;
            }
            Backface.ColorMethod = backfaceColorMethodType.Selection;
            Backface.Color = RenderContextBase.selectionWithThickHaloBackColor;
        }

        private void RestoreEdgeSettings(DisplayModeSettingsFlat flat, BackfaceSettings backface)
        {
            FlatSettings.ShowEdges = flat.ShowEdges;
            FlatSettings.EdgeColorMethod = flat.EdgeColorMethod;
            FlatSettings.EdgeColor = flat.EdgeColor;
            FlatSettings.EdgeThickness = flat.EdgeThickness;
            FlatSettings.SilhouetteThickness = flat.SilhouetteThickness;
            FlatSettings.SilhouettesDrawingMode = flat.SilhouettesDrawingMode;
            FlatSettings.ShowInternalWires = flat.ShowInternalWires;
            FlatSettings.ColorMethod = flat.ColorMethod;
            // Backface is replaced by the saved BackfaceSettings object rather than restored field
            // by field.
            Backface = backface;
        }

        private void CreateOverlayTexture()
        {
            OverlayTexture = ActiveRenderContext.CreateTexture2D(ControlResources.GetBitmap06(), textureFilteringFunctionType.Point, textureFilteringFunctionType.Point, true, false, true, true);
        }

        private void DrawFrameRateOverlay(DrawSceneParams data, int offset)
        {
            if (mosaicFront == null)
            {
                // A missing mosaic logs a warning and skips the overlay.
                Logger.Instance.Warn(InstanceId, ResourceStrings.GetString(-582729));
                return;
            }
            float margin = 10f;
            AlignRasterPosition(ActiveRenderContext, margin, (float)(data.Viewport.Size.Height - offset), (int)mosaicFront.imagesSize[0].Width, (int)mosaicFront.imagesSize[0].Height, ContentAlignment.TopLeft, out float xUnscaled, out float yUnscaled);
            PointF destXY = new PointF(xUnscaled, yUnscaled);
            ActiveRenderContext.EnableXORForTexture(true, data.ShaderParams);
            // Builds tile indices from the rounded fps. Tile 0 comes first, each digit d becomes
            // tile d+2, and tile 1 ends the list, so digits 6 and 0 give 0, 8, 2, 1.
            List<int> list = new List<int>(12);
            list.Add(0);
            int digitOffset = 2;
            int[] digits = Entity.GetDigits((int)Math.Round(fps));
            for (int i = 0; i < digits.Length; i++)
            {
                digits[i] += digitOffset;
            }
            list.AddRange(digits);
            list.Add(digitOffset - 1);
            mosaicFront.Draw(ActiveRenderContext, list.ToArray(), ref destXY, false);
            ActiveRenderContext.EnableXORForTexture(false, data.ShaderParams);
        }

        private void DrawFrameCountOverlay(DrawSceneParams data)
        {
            if (mosaicBack == null)
            {
                Logger.Instance.Warn(InstanceId, ResourceStrings.GetString(-582709));
                return;
            }
            float margin = 10f;
            AlignRasterPosition(ActiveRenderContext, margin, data.Viewport.Size.Height - 10, (int)mosaicBack.imagesSize[0].Width, (int)mosaicBack.imagesSize[0].Height, ContentAlignment.TopLeft, out float xUnscaled, out float yUnscaled);
            PointF destXY = new PointF(xUnscaled, yUnscaled);
            ActiveRenderContext.EnableXORForTexture(true, data.ShaderParams);
            // The per-frame constant buffer is refreshed here after XOR texturing is enabled.
            ActiveRenderContext.UpdateConstantBufferPerFrame(data.ShaderParams);
            // Tiles 0, 1 and 2 lead, then each digit of ActiveViewportIndex follows as tile d+3,
            // so a digit 2 becomes tile 5.
            List<int> list = new List<int>(2);
            list.Add(0);
            list.Add(1);
            list.Add(2);
            int digitOffset = 3;
            int[] digits = Entity.GetDigits(ActiveViewportIndex);
            for (int i = 0; i < digits.Length; i++)
            {
                digits[i] += digitOffset;
            }
            list.AddRange(digits);
            mosaicBack.Draw(ActiveRenderContext, list.ToArray(), ref destXY, false);
            ActiveRenderContext.EnableXORForTexture(false, data.ShaderParams);
        }

        private void DrawTextureMosaic(TextureMosaic mosaic, DrawSceneParams data)
        {
            if (mosaic == null)
            {
                Logger.Instance.Warn(InstanceId, ResourceStrings.GetString(-582688));
                return;
            }
            // Anchored bottom-right at x = Width - 10, y = 10. new int[1] holds a single 0, so
            // only the first tile is drawn.
            AlignRasterPosition(ActiveRenderContext, data.Viewport.Size.Width - 10, 10f, (int)mosaic.imagesSize[0].Width, (int)mosaic.imagesSize[0].Height, ContentAlignment.BottomRight, out float xUnscaled, out float yUnscaled);
            PointF destXY = new PointF(xUnscaled, yUnscaled);
            ActiveRenderContext.PushBlendState();
            ActiveRenderContext.SetState(blendStateType.Alpha | blendStateType.LogicOpNotCopy, false);
            mosaic.Draw(ActiveRenderContext, new int[1].ToArray(), ref destXY, false);
            ActiveRenderContext.PopBlendState();
        }

        internal bool IsAcceptedHitTarget(IUserInterfaceElementBase element, object target)
        {
            // True when there is no element, when the element is any Viewport, or when the target
            // is that same element instance by reference.
            return element == null || element is Viewport || target == (object)element;
        }
    }
}
