/*
 * Draws a frame of the environment's 3D scene. DrawScene and DrawSceneInternal pack the viewport,
 * scale, flags, block table, render context and entity list into one DrawSceneParams object.
 * DrawSceneWithParams then carries that object through context setup, viewport drawing and
 * FinishDraw, which adds the screen-space overlay and ends the frame. The same object is changed
 * along the way (Viewport, Simplify, ZBufferOnly, PlanarReflections, entity lists) and later steps
 * read those changes. Other methods handle planar reflections by mirroring the camera,
 * clipping-plane caps drawn through the stencil buffer, and per-display-mode entity drawing with
 * special fast-ZPR branches for selected entities.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        /// <summary>
        /// Public entry point: draws with planar pass and z-buffer-only turned off, and with the
        /// environment's own draw list as the entity set.
        /// </summary>
        protected void DrawScene(Viewport viewport, float drawScale, float lineWeightFactor, RectangleF zoomRect, bool drawOverlay, bool swapBuffer, bool designTime)
        {
            DrawSceneInternal(viewport, drawScale, lineWeightFactor, zoomRect, drawOverlay, swapBuffer, designTime, false, false, null);
        }
        /// <summary>
        /// Builds the parameter bundle for one frame and draws it synchronously on the calling
        /// thread.
        /// </summary>
        internal void DrawSceneInternal(Viewport viewport, float drawScale, float lineWeightFactor, RectangleF zoomRect, bool drawOverlay, bool swapBuffer, bool designTime, bool planarPass, bool zBufferOnly, IList<Entity> entities)
        {
            // A null entity list means the whole scene; a caller-supplied list, even an empty one,
            // is used as given.
            IList<Entity> drawEntities = entities;
            BlockKeyedCollection blocks = GetAllBlocks();
            if (entities == null)
            {
                drawEntities = this.Entities.ToDrawList();
            }
            // The flags do not map one-to-one by name: designTime becomes IsOverlayActive and
            // swapBuffer becomes IsDrawing, which later decides both whole-control repaints and
            // the buffer swap in EndDraw.
            Environment.DrawSceneParams myParams = new Environment.DrawSceneParams
            {
                Viewport = viewport,
                DrawScale = drawScale,
                LineWeightFactor = lineWeightFactor,
                DrawOverlay = drawOverlay,
                IsOverlayActive = designTime,
                IsDrawing = swapBuffer,
                ZoomRect = zoomRect,
                IsPlanarPass = planarPass,
                ZBufferOnly = zBufferOnly,
                Entities = drawEntities
            };
            myParams.SetBlocks(blocks);
            // The environment's current render context is stored in the bundle, so the drawing
            // steps can reach it through the bundle as well as through the field.
            myParams.RenderContext = renderContext;
            DrawSceneWithParams(myParams);
        }
        /// <summary>
        /// Takes the bundle as object, so the caller must pass a DrawSceneParams or the cast below
        /// throws InvalidCastException.
        /// </summary>
        internal void DrawSceneWithParams(object state)
        {
            if (IsErrorInPaint())
            {
                return;
            }
            Environment.DrawSceneParams myParams = (Environment.DrawSceneParams)state;
            renderContext.MakeCurrent();
            // Checked again after MakeCurrent. Returning here skips BeginDraw and FinishDraw, so
            // no EndDraw is issued for an aborted frame.
            if (IsErrorInPaint())
            {
                return;
            }
            myParams.RenderContext.BeginDraw();
            UpdateWithWaitCursor();
            renderContext.UpdateActiveLights(Lights);
            // Simplify is true while the view is moving, while rendering, or while a multi-touch
            // gesture has a hit. SimplifyOnFastZPR and ShouldDrawEdges read it further down.
            myParams.Simplify = (Moving || IsRendering || (multiTouchController != null && multiTouchController.HasHit()));
            if (UseShaders && renderContext.ShadersSupported)
            {
                myParams.RenderContext.CheckShadersAndLights(StandardShaders, GetRenderedDisplayModeSettings().RealisticShadowQuality, GetBackground());
            }
            // The whole background is cleared only when no single viewport was requested. A
            // one-viewport repaint leaves the other viewports' pixels alone.
            if (!(myParams.Viewport != null))
            {
                DrawBackground();
            }
            if (GetViewports().Count > 0)
            {
                // Every viewport is drawn when none was requested, or when viewports cycle during
                // a swapping draw. In design-time overlay mode they are drawn with depth clears
                // between them. Otherwise the inactive ones go first and the active one last, so
                // it ends up on top. Example: three viewports with active index 1 draw in the
                // order 0, 2, 1. Afterwards myParams.Viewport is left pointing at the active
                // viewport, and FinishDraw uses it.
                if ((myParams.Viewport == null) || (CycleViewports && myParams.IsDrawing))
                {
                    if (myParams.IsOverlayActive)
                    {
                        DrawViewportsSequentially(myParams);
                    }
                    else
                    {
                        for (int i = 0; i < GetViewports().Count; i++)
                        {
                            if (i != GetActiveViewportIndex())
                            {
                                myParams.Viewport = GetViewports()[i];
                                DrawViewport(myParams);
                            }
                        }
                        myParams.Viewport = GetViewports()[GetActiveViewportIndex()];
                        DrawViewport(myParams);
                    }
                }
                else
                {
                    // CopyBackBuffer runs before a single-viewport draw only when other viewports
                    // exist, this isn't a planar pass, and the frame will be swapped.
                    if (GetViewports().Count > 1 && !myParams.IsPlanarPass && myParams.IsDrawing)
                    {
                        CopyBackBuffer();
                    }
                    DrawViewport(myParams);
                }
            }
            // Runs even when there are no viewports, so EndDraw still pairs with the BeginDraw
            // above.
            FinishDraw(myParams);
        }
        /// <summary>
        /// Clears the colour buffer to the parent's back colour. The method is virtual, so
        /// subclasses can replace the background fill.
        /// </summary>
        protected internal virtual void DrawBackground()
        {
            Color col = ParentBackColor();
            renderContext.ClearColor(col);
            return;
        }
        /// <summary>
        /// Adds the overlay only when the bundle asks for it. It then ends the frame and passes
        /// IsDrawing as the swap flag.
        /// </summary>
        private void FinishDraw(Environment.DrawSceneParams myParams)
        {
            if (IsErrorInPaint())
            {
                return;
            }
            if (myParams.DrawOverlay)
            {
                DrawOverlayPass(myParams);
            }
            renderContext.EndDraw(myParams.IsDrawing);
            return;
        }
        private void DrawOverlayPass(Environment.DrawSceneParams myParams)
        {
            // Nothing is drawn for a zero-sized control or a design-mode control without
            // viewports. PaintFailed is left untouched in that case.
            if (GetControlWidth() < 1 || GetControlHeight() < 1 || IsDesignMode() && GetViewports().Count == 0)
            {
                return;
            }
            // PaintFailed stays true unless the pass reaches its end, so an exception thrown
            // anywhere in between leaves it set.
            PaintFailed = true;
            // Overlay geometry is drawn unlit, with depth testing off and no face culling.
            renderContext.SetState(depthStencilStateType.DepthTestOff);
            renderContext.SetState(rasterizerStateType.CCW_PolygonFill_NoCullFace_NoPolygonOffset);
            renderContext.SetShader(shaderType.NoLights, null, false);
            // Temporary entities are drawn through the active viewport's camera, and only when a
            // specific viewport is set in the bundle.
            if (TempEntities.Count > 0 && myParams.Viewport != null)
            {
                SetupCameraAndLights(GetViewports()[GetActiveViewportIndex()], false, myParams.ZoomRect, Environment.CameraEyePosType.Center, true);
                DrawOverlayTempEntities(myParams);
            }
            // Sets a pixel-space orthographic projection over the whole control, from 0 to Width
            // and 0 to Height.
            SetupViewportMatrices(myParams.ZoomRect, new int[]
            {
                0,
                0,
                Size.Width,
                Size.Height
            }, Size, myParams.Viewport);
            DrawOverlay(myParams);
            // Multisampling is turned on only for the per-viewport overlays, measure tools and
            // borders, and turned off again below.
            if (controlData.isFsaaAvailable && AntiAliasing)
            {
                renderContext.EnableMultisample(true);
            }
            // On full repaints every viewport gets its overlay. In design-time overlay mode, each
            // inactive viewport is also covered by a half-transparent quad in the background
            // colour.
            if (myParams.IsDrawing || myParams.Viewport == null)
            {
                for (int i = 0; i < viewports.Count; i++)
                {
                    // After this loop myParams.Viewport holds the last viewport in the list. The
                    // following projection setup and the measure tools receive that viewport.
                    myParams.Viewport = viewports[i];
                    DrawOverlayViewport(myParams);
                    if (myParams.IsOverlayActive && i != GetActiveViewportIndex() && !myParams.IsSelectionPass)
                    {
                        DrawViewportBackdrop(GetViewports()[i]);
                    }
                }
            }
            else
            {
                DrawOverlayViewport(myParams);
            }
            // The full-control pixel projection is set again after the per-viewport overlay calls.
            SetupViewportMatrices(myParams.ZoomRect, new int[]
            {
                0,
                0,
                Size.Width,
                Size.Height
            }, Size, myParams.Viewport);
            if (!myParams.IsSelectionPass)
            {
                int width = GetControlWidth();
                int height = GetControlHeight();
                // A non-empty zoomBounds replaces the control size for the measure tools. Its
                // float size is truncated toward zero, so 640.7 becomes 640.
                if (!myParams.zoomBounds.IsEmpty)
                {
                    width = (int)myParams.zoomBounds.Width;
                    height = (int)myParams.zoomBounds.Height;
                }
                DrawMeasureTools(new DrawParams(this, myParams.Viewport), width, height);
            }
            // Shader UpdatedInFrame flags are reset, and borders drawn, only when no zoom
            // rectangle is active.
            if (!myParams.hasZoomRect)
            {
                if (myParams.RenderContext.Shaders != null)
                {
                    foreach (KeyValuePair<shaderType, IShaderTechnique> keyValuePair in myParams.RenderContext.Shaders)
                    {
                        keyValuePair.Value.UpdatedInFrame = false;
                    }
                }
                if (borderSettings != null && myParams.ZoomRect.IsEmpty)
                {
                    // Border masks are rebuilt, and the opacity mask reapplied, only when the
                    // border settings report a change. Otherwise the cached masks are reused for
                    // each viewport.
                    if (borderSettings.IsModified())
                    {
                        CreateBorderMasks();
                        if (CanApplyOpacityMask())
                        {
                            ApplyOpacityMask();
                        }
                    }
                    for (int j = 0; j < viewports.Count; j++)
                    {
                        GetViewports()[j].DrawBorder(borderSettings.CornerRadius, borderSettings.Visible, cornerMaskTopLeft, cornerMaskTopRight, cornerMaskBottomLeft, borderMask, backBitmap);
                    }
                }
            }
            if (controlData.isFsaaAvailable && AntiAliasing)
            {
                renderContext.EnableMultisample(false);
            }
            // Restores the normal scene state: depth test Less and a full-control viewport with
            // depth range 0.001 to 1.
            renderContext.SetState(depthStencilStateType.DepthTestLess);
            renderContext.SetViewport(new int[]
            {
                0,
                0,
                GetControlWidth(),
                GetControlHeight()
            }, 0.001f, 1f);
            PaintFailed = false;
            // The stored selection arguments are cleared at the end of each completed overlay
            // pass.
            lastSelectionArgs.Clear();
            return;
        }
        private bool HasMultipleViewports()
        {
            return viewports.Count > 1;
        }
        /// <summary>
        /// Sets the given view frame with depth range 0 to 0.001, in front of the 0.001 to 1 range
        /// restored after the overlay pass. It then loads a pixel-space orthographic projection,
        /// with no model-view matrix passed.
        /// </summary>
        internal void SetupViewportMatrices(RectangleF zoomRect, int[] viewFrame, System.Drawing.Size size, Viewport viewport)
        {
            renderContext.SetViewport(viewFrame, 0f, 0.0010f);
            double[] pm = CameraBase.myOrtho(renderContext, 0.0, size.Width, 0.0, size.Height, -1.0, 1.0);
            // With a zoom rectangle and a viewport, a pick matrix sized to that viewport is
            // multiplied in first. This limits the projection to the rectangle.
            if (!zoomRect.IsEmpty && viewport != null)
            {
                pm = Camera.MultiplyMatrices(renderContext.ComputePickMatrix(zoomRect, new System.Drawing.Size(viewport.Size.Width, viewport.Size.Height), new int[]
                {
                    0,
                    0,
                    viewport.Size.Width,
                    viewport.Size.Height
                }), pm);
            }
            renderContext.SetMatrices(pm, null);
            return;
        }
        /// <summary>
        /// Draws every viewport into one frame. The depth buffer is cleared before each one so no
        /// viewport hides another. The active viewport is drawn last and the caller's Viewport is
        /// put back afterwards.
        /// </summary>
        private void DrawViewportsSequentially(Environment.DrawSceneParams myParams)
        {
            if (GetViewports().Count == 0)
            {
                return;
            }
            // Clamps an out-of-range active index to the last viewport. For example, two viewports
            // with active index 5 become index 1.
            if (GetActiveViewportIndex() >= GetViewports().Count)
            {
                SetActiveViewportIndex(GetViewports().Count - 1);
            }
            DrawBackground();
            // Full-quality drawing is forced here, whatever the motion state set earlier.
            myParams.ZBufferOnly = false;
            myParams.Simplify = false;
            Viewport viewport = myParams.Viewport;
            for (int i = 0; i < GetViewports().Count; i++)
            {
                GetViewports()[i].ApplyViewport(GetControlHeight(), renderContext, true);
                if (i != GetActiveViewportIndex())
                {
                    renderContext.ClearDepthStencil(true, false, 0);
                    myParams.Viewport = GetViewports()[i];
                    DrawViewport(myParams);
                }
            }
            renderContext.ClearDepthStencil(true, false, 0);
            myParams.Viewport = GetViewports()[GetActiveViewportIndex()];
            DrawViewport(myParams);
            myParams.Viewport = viewport;
            return;
        }
        /// <summary>
        /// Covers a viewport with a quad in the parent background colour at alpha 127, blended with
        /// what is already drawn there and not depth tested.
        /// </summary>
        private void DrawViewportBackdrop(Viewport vport)
        {
            vport.SetupOverlayViewport(GetControlHeight());
            RenderContextBase renderContext = vport.owner.renderContext;
            renderContext.SetLighting(false);
            renderContext.SetState(depthStencilStateType.DepthTestOff);
            renderContext.SetColorWireframe(Color.FromArgb(127, ParentBackColor()), false);
            System.Drawing.Size size = vport.Size;
            this.renderContext.SetState(blendStateType.Blend);
            renderContext.DrawQuad(new System.Drawing.RectangleF(0f, (float)size.Height, (float)size.Width, (float)size.Height));
            this.renderContext.SetState(blendStateType.NoBlend);
        }
        /// <summary>
        /// Returns the reflection plane at a height taken from the entity bounds. The plane is
        /// horizontal for a Z-up orientation and Y-normal otherwise. If the height is NaN, the XY
        /// plane through the origin is returned.
        /// </summary>
        internal Plane ComputeReflectionPlane()
        {
            Plane result = Plane.XY;
            double num = RenderSettings.ComputeZPosition(Orientation, null, this.Entities.BoxMin, this.Entities.BoxMax, GetDepthOffset());
            if (double.IsNaN(num))
            {
                return result;
            }
            if (Orientation == orientationType.UpAxisZ)
            {
                // The equation [0, 0, 1, -num] is the plane z = num. For example, num = 2.5 gives
                // z = 2.5. In the else branch, [0, 1, 0, -num] is y = num.
                result = new Plane(new double[] { 0.0, 0.0, 1.0, -num });
            }
            else
            {
                result = new Plane(new double[] { 0.0, 1.0, 0.0, -num });
            }
            return result;
        }
        /// <summary>
        /// Draws the mirrored scene for planar reflections. The camera is mirrored about the
        /// reflection plane, the scene is drawn, and the camera is mirrored back; mirroring twice
        /// restores it. Nothing is drawn when the camera is on the back side of the plane.
        /// </summary>
        private void DrawPlanarReflections(Environment.DrawSceneParams myParams)
        {
            Camera camera = myParams.Viewport.Camera;
            myParams.PlanarReflectionsPlane = ComputeReflectionPlane();
            projectionType projectionMode = camera.ProjectionMode;
            if (projectionMode == projectionType.Perspective)
            {
                // A perspective camera is tested by its position's signed distance to the plane.
                // An orthographic camera is tested by its view direction against the plane normal.
                if (myParams.PlanarReflectionsPlane.DistanceTo(camera.Location) < 0.0)
                {
                    return;
                }
            }
            else
            {
                if (Vector3D.Dot(myParams.PlanarReflectionsPlane.AxisZ, camera.ViewNormal) < 0.0)
                {
                    return;
                }
            }
            camera.UpdateMatrices();
            // LightCamera keeps an unmirrored copy of the camera, taken before mirroring.
            LightCamera = (Camera)camera.Clone();
            camera.MirrorAboutPlane(myParams.PlanarReflectionsPlane);
            // A mirror reverses the winding order of triangles. Front faces are therefore treated
            // as clockwise while the reflection is drawn, and reset afterwards.
            renderContext.FrontFaceCW = true;
            myParams.ShaderParams = null;
            // The flag records whether the reflection shaders were used. Without shaders, the
            // reflection is faded afterwards with a blended overlay quad instead.
            bool flag = false;
            if (renderContext.ShadersSupported)
            {
                if (myParams.Viewport.GetReflectionShaders() == null)
                {
                    myParams.Viewport.CreateReflectionShaders();
                }
                renderContext.CheckShadersAndLights(myParams.Viewport.GetReflectionShaders(), GetRenderedDisplayModeSettings().RealisticShadowQuality, GetBackground());
                flag = true;
                renderContext.PushShader();
                renderContext.SetShaders(myParams.Viewport.GetReflectionShaders(), true, null);
            }
            myParams.PlanarReflections = true;
            Draw3D(myParams);
            myParams.PlanarReflections = false;
            if (renderContext.ShadersSupported)
            {
                renderContext.SetShaders(StandardShaders, false, myParams.ShaderParams);
                renderContext.PopShader();
            }
            renderContext.FrontFaceCW = false;
            camera.MirrorAboutPlane(myParams.PlanarReflectionsPlane);
            camera.UpdateMatrices();
            // The depth buffer is cleared so the normal scene drawn next isn't hidden by the
            // reflected geometry.
            renderContext.ClearDepthStencil(true, false, 0);
            if (!flag)
            {
                renderContext.SetState(blendStateType.Blend);
                // Clipping planes are set aside (index -1) while the fade overlay is drawn, then
                // their saved states are applied again.
                bool[] states = UtilityEx.IsolateClippingPlane(clippingPlanes, renderContext, -1);
                myParams.Viewport.DrawReflectionOverlay(renderContext, GetControlHeight(), myParams.ZoomRect, true, GetRenderedDisplayModeSettings().PlanarReflectionsIntensity, ParentBackColor(), false);
                UtilityEx.ApplyClippingPlaneStates(clippingPlanes, renderContext, states);
                renderContext.SetState(blendStateType.NoBlend);
            }
            return;
        }
        /// <summary>
        /// Builds the shader inputs for the reflection pass. dist is the signed distance from the
        /// reflection plane to the maximum corner of the entity bounds. The draw scale is divided
        /// by the viewport scale ratio. A null current transformation is replaced by the identity.
        /// </summary>
        private ShaderParameters CreateReflectionShaderParameters(Environment.DrawSceneParams myParams)
        {
            Point3D point3D = this.Entities.BoxMin;
            Point3D point3D2 = this.Entities.BoxMax;
            devDept.Geometry.Utility.GetBoundingBoxTransformed(null, point3D, point3D2, out point3D, out point3D2);
            float dist = (float)myParams.PlanarReflectionsPlane.DistanceTo(point3D2);
            return new ReflectionShaderParameters(renderContext, myParams.ViewFrame, myParams.Viewport.Camera, GetRenderedDisplayModeSettings().ShadowMode, GetRenderedDisplayModeSettings().RealisticShadowQuality, myParams.Viewport.ShadowMapSettings, GetBackfaceSettings(), GetRenderedDisplayModeSettings().EnvironmentMapping, myParams.DrawScale / myParams.ViewportScaleRatio, myParams.ZoomRect, ParentBackColor(), GetRenderedDisplayModeSettings().PlanarReflectionsIntensity, myParams.PlanarReflectionsPlane, dist, this.Entities.CurrentTransformation ?? new Identity());
        }
        /// <summary>
        /// Finds the on-screen angle, in degrees, of the reflected screen-vertical direction. Two
        /// pixels at the control centre, one below the other, are unprojected onto the near plane.
        /// The resulting direction is reflected in p, projected back to the screen, and measured
        /// against the centre.
        /// </summary>
        private double ComputeReflectionAngle(Viewport vport, Camera c, Plane p)
        {
            Plane nearPlane = c.NearPlane;
            int num = GetControlWidth() / 2;
            int num2 = GetControlHeight() / 2;
            int[] viewFrame = vport.GetViewFrame();
            Point3D point3D = default(Point3D);
            c.ScreenToPlane(new Point(num, num2 + 1), nearPlane.Equation, GetControlHeight(), viewFrame, out point3D);
            Point3D point3D2 = default(Point3D);
            c.ScreenToPlane(new Point(num, num2), nearPlane.Equation, GetControlHeight(), viewFrame, out point3D2);
            Vector3D vector3D = Vector3D.Subtract(point3D2, point3D);
            vector3D.Normalize();
            Vector3D v = p.Reflect(vector3D);
            Point3D point3D3 = point3D2 + v;
            Point2D point2D = c.WorldToScreen(point3D3.X, point3D3.Y, point3D3.Z, viewFrame);
            Point point = vport.ToScreenPoint(new Point((int)point2D.X, (int)point2D.Y));
            Vector3D vector3D2 = new Vector3D(point.X - num, point.Y - num2, 0.0);
            vector3D2.Normalize();
            double x = vector3D2.X;
            double y = vector3D2.Y;
            double result = 0.0;
            // A zero y component leaves the result at 0. Examples: x = 0 and y = -1 give 180 - 0 =
            // 180. x = 0 and y = 1 give 180 - 0 - 180 = 0. x = 1 and y = -1 give 180 + 45 = 225.
            if (y != 0.0)
            {
                result = 180.0 - devDept.Geometry.Utility.RadToDeg(Math.Atan(x / y));
                if (y > 0.0)
                {
                    result -= 180.0;
                }
            }
            return result;
        }
        /// <summary>
        /// Hidden from the designer and from serialization. When false, the wireframe pass adds an
        /// extra blended draw for transparent content.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AccurateTransparency
        {
            get { return accurateTransparencyFlag; }
            set { accurateTransparencyFlag = value; }
        }
        /// <summary>
        /// Updates the per-frame constant buffer, then draws edges and internal wires under depth
        /// test Less. The one case it skips is Hidden Lines mode with dashed hidden lines.
        /// Silhouettes are drawn, with the shader saved and restored around them, only when
        /// ShouldDrawEdges allows it and fast-ZPR simplification is off. The method ends by setting
        /// back-face culling.
        /// </summary>
        internal void DrawSceneEntities(Environment.DrawSceneParams myParams)
        {
            renderContext.UpdateConstantBufferPerFrame(myParams.ShaderParams);
            DisplayModeSettings mode = GetDisplaySettings(myParams.Viewport.ActualDisplayMode);
            if (myParams.Viewport.ActualDisplayMode != displayType.HiddenLines || !GetHiddenLinesSettings().DashedHiddenLines)
            {
                renderContext.SetState(depthStencilStateType.DepthTestLess);
                DrawEdgesAndInternalWires(myParams, mode, false);
                if (ShouldDrawEdges(myParams.Viewport, myParams.PlanarReflections, myParams.Simplify, mode) && !SimplifyOnFastZPR(myParams))
                {
                    renderContext.PushShader();
                    DrawSilhouettes2(myParams, mode, false);
                    renderContext.PopShader();
                }
            }
            renderContext.SetState(rasterizerStateType.CCW_PolygonFill_CullFaceBack_NoPolygonOffset);
        }
        /// <summary>
        /// True only with Turbo enabled, and then when motion simplification is on or the viewport
        /// reports fast ZPR.
        /// </summary>
        protected bool SimplifyOnFastZPR(Environment.DrawSceneParams myParams)
        {
            return Turbo.Enabled && (myParams.Simplify || myParams.Viewport.IsFastZprActive());
        }
        protected bool SimplifyOnFastZPR<T>(Environment.DrawBaseParams<T> myParams) where T : Entity
        {
            return Turbo.Enabled && (myParams.simplify || myParams.GfxParams.Viewport.IsFastZprActive());
        }
        /// <summary>
        /// Edges need all of the following: not a reflection pass; silhouettes allowed; edges shown
        /// or Hidden Lines mode; and either a non-Flat display mode or single-colour edges.
        /// </summary>
        private bool ShouldDrawEdges(Viewport vport, bool planarReflections, bool simplify, DisplayModeSettings mode)
        {
            return !planarReflections && this.ShouldDrawSilhouettes(mode, simplify) && (mode.ShowEdges || vport.ActualDisplayMode == displayType.HiddenLines) && (vport.DisplayMode != displayType.Flat || mode.EdgeColorMethod == edgeColorMethodType.SingleColor);
        }
        /// <summary>
        /// This overload takes its settings from the viewport's DisplayMode, while the switch below
        /// branches on ActualDisplayMode.
        /// </summary>
        internal void DrawEntitiesByDisplayMode(Environment.DrawSceneParams myParams, bool drawMarkers, Environment.DrawPass drawTitleMethod, bool drawMarkersTitle)
        {
            DrawEntitiesByDisplayMode(myParams, drawMarkers, drawTitleMethod, drawMarkersTitle, GetDisplaySettings(myParams.Viewport.DisplayMode));
        }
        private void DrawEntitiesByDisplayMode(Environment.DrawSceneParams myParams, bool drawMarkers, Environment.DrawPass drawTitleMethod, bool drawMarkersTitle, DisplayModeSettings mode)
        {
            // Clipping-plane caps use the stencil buffer. The method skips them during reflection
            // and manipulator-preview passes. For each active, capping plane that has a mesh, the
            // stencil is cleared and only that plane is kept. All entities are drawn with colour
            // and depth writes off: front faces increment the stencil and back faces decrement it.
            // Where the cut opens a closed solid, the counts don't cancel. The cap mesh is then
            // drawn in the capping colour only where the stencil is non-zero.
            if (!myParams.PlanarReflections && !myParams.ObjectManipulatorDrawPreview)
            {
                bool[] array = UtilityEx.GetClippingPlaneStates(this.clippingPlanes, myParams.RenderContext);
                this.renderContext.PushRasterizerState();
                this.renderContext.PushDepthStencilState();
                this.renderContext.PushShader();
                this.renderContext.SetShader(shaderType.NoLights, null, false);
                int i = 0;
                while (i < this.clippingPlanes.Length)
                {
                    ClippingPlane clippingPlane = (ClippingPlane)this.clippingPlanes[i];
                    if (clippingPlane.Active && clippingPlane.Capping && clippingPlane.clippingPlaneMesh != null)
                    {
                        this.renderContext.ClearDepthStencil(false, true, 0);
                        UtilityEx.IsolateClippingPlane(this.clippingPlanes, myParams.RenderContext, i);
                        RenderParams myParams2 = new RenderParams(this, this.GetViewports()[this.GetActiveViewportIndex()]);
                        this.renderContext.SetColorMask(colorMaskFlags.None);
                        this.renderContext.SetRasterizerState(rasterizerPolygonDrawingType.Fill, rasterizerCullFaceType.Back);
                        this.renderContext.SetState(depthStencilStateType.DepthTestLessNoDepthWriteStencilIncrement);
                        foreach (Entity current in this.Entities)
                        {
                            current.DrawForShadow(myParams2);
                        }
                        this.renderContext.SetRasterizerState(rasterizerPolygonDrawingType.Fill, rasterizerCullFaceType.Front);
                        this.renderContext.SetState(depthStencilStateType.DepthTestLessNoDepthWriteStencilDecrement);
                        foreach (Entity current2 in this.Entities)
                        {
                            current2.DrawForShadow(myParams2);
                        }
                        this.renderContext.SetColorMask(colorMaskFlags.All);
                        this.renderContext.SetState(depthStencilStateType.DepthTestLessStencilNotEqualZero);
                        this.renderContext.SetLighting(false);
                        this.renderContext.SetColorWireframe(clippingPlane.CappingColor, false);
                        // Toggles the Active flag of each capping plane that was enabled when this
                        // pass began, including the current one. Caps are drawn with those planes
                        // turned off.
                        for (int j = 0; j < this.clippingPlanes.Length; j++)
                        {
                            if (array[j] && ((ClippingPlane)this.clippingPlanes[j]).Capping)
                            {
                                this.clippingPlanes[j].Active = !this.clippingPlanes[j].Active;
                            }
                        }
                        this.renderContext.ProcessClippingPlanesVisibility(this.clippingPlanes, false);
                        this.renderContext.SetRasterizerState(rasterizerPolygonDrawingType.Fill, rasterizerCullFaceType.None);
                        // The cap mesh lives in the XY plane. It is moved onto the clipping plane
                        // by an alignment matrix inside a pushed model-view.
                        Align3D align3D = new Align3D(Plane.XY, clippingPlane.Plane);
                        this.renderContext.PushModelView();
                        this.renderContext.MultMatrixModelView(align3D.MatrixAsVectorByColumn);
                        clippingPlane.clippingPlaneMesh.DrawForShadow(myParams2);
                        this.renderContext.PopModelView();
                        UtilityEx.ApplyClippingPlaneStates(this.clippingPlanes, myParams.RenderContext, array);
                    }
                    i++;
                }
                this.renderContext.PopShader();
                this.renderContext.PopDepthStencilState();
                this.renderContext.PopRasterizerState();
            }
            // Point size is four times the line weight factor. For example, a factor of 1.5 gives
            // points of 6 and lines of 1.5.
            this.renderContext.SetPointSize(4f * myParams.LineWeightFactor, false, false);
            this.renderContext.SetLineSize(myParams.LineWeightFactor, false, false);
            this.renderContext.InitializeCurrentWireColor();
            this.renderContext.SetState(depthStencilStateType.DepthTestLess);
            this.renderContext.PushRasterizerState();
            // Display types not listed here draw no entities. Rendered mode falls back to the
            // shaded path while fast-ZPR simplification is active.
            switch (myParams.Viewport.ActualDisplayMode)
            {
                case displayType.Wireframe:
                    {
                        this.DrawWireframeEntities(myParams, drawMarkersTitle, this.CreateGfxAttributes<Environment.GfxAttributesWire>());
                        break;
                    }
                case displayType.Flat:
                    {
                        if (this.GetFlatDisplayModeSettings().ColorMethod == displayColorMethodType.BaseColor)
                        {
                            this.DrawSceneEntities(myParams, mode, drawMarkers, drawMarkersTitle, this.CreateGfxAttributes<Environment.GfxAttributesWire>());
                        }
                        else
                        {
                            this.DrawSceneEntities(myParams, mode, drawMarkers, drawMarkersTitle, this.CreateGfxAttributes<Environment.GfxAttributesMaterialFlat>());
                        }
                        break;
                    }
                case displayType.Shaded:
                    {
                        this.DrawShadedEntities(myParams, mode, drawMarkers, drawMarkersTitle, this.CreateGfxAttributes<Environment.GfxAttributesWire>());
                        break;
                    }
                case displayType.Rendered:
                    {
                        if (this.SimplifyOnFastZPR(myParams))
                        {
                            this.DrawShadedEntities(myParams, mode, drawMarkers, drawMarkersTitle, this.CreateGfxAttributes<Environment.GfxAttributesWire>());
                        }
                        else
                        {
                            this.DrawRenderedScene(myParams, drawMarkers, mode, myParams.Entities, drawTitleMethod, drawMarkersTitle);
                        }
                        break;
                    }
                case displayType.HiddenLines:
                    {
                        this.DrawHiddenLines(myParams, mode, myParams.Entities, drawMarkersTitle);
                        break;
                    }
            }
            this.renderContext.PopRasterizerState();
        }
        /// <summary>
        /// Creates the graphics attributes for a pass. Inside an open block reference they come
        /// from the accumulated parent attributes; otherwise from the default colour and the layer
        /// table.
        /// </summary>
        private T CreateGfxAttributes<T>() where T : Environment.GfxAttributes, new()
        {
            T t = Activator.CreateInstance<T>();
            if (this.Entities.CurrentBlockReference != null)
            {
                t.Init(this.Entities.CurrentBlockReference.AccumulatedParentsAttributes);
            }
            else
            {
                t.Init(this.GetDefaultColor(), this.Layers);
            }
            return t;
        }
        /// <summary>
        /// Prepares the display mode, then runs the transparency pass and, when needed, a second
        /// pass for transparent entities. The method changes wireParams.entList and ForceGray and
        /// puts back the original list after each pass.
        /// </summary>
        private void DrawShadedEntities(Environment.DrawSceneParams myParams, DisplayModeSettings mode, bool drawMarkers, bool drawMarkersTitle, Environment.GfxAttributesWire gfxAttributes)
        {
            this.PrepareDisplayMode(myParams, mode, drawMarkers);
            Environment.SelectionWireDrawParams wireParams = new Environment.SelectionWireDrawParams(this, myParams.Viewport, myParams.LineWeightFactor, this.SelectionLineWeightScaleFactor, myParams.Entities, gfxAttributes, false, myParams.Simplify, myParams.ShaderParams, false, new Identity(), myParams.SelectionStatus, myParams.PlanarReflections);
            wireParams.GfxParams.ColorMode = colorType.Shaded;
            IList<Entity> entList = wireParams.entList;
            bool forceGray = wireParams.GfxParams.ForceGray;
            // Under fast ZPR, selected entities are drawn first with jitter removal around them,
            // grey when block reference data exists. The main pass that follows gets only the
            // current block's entities with the original grey flag, or an empty list when there is
            // no block data.
            if (this.SimplifyOnFastZPR(myParams) && this.SelectedEntities != null)
            {
                if (this.HasBlockReferenceData())
                {
                    wireParams.GfxParams.ForceGray = true;
                }
                wireParams.entList = this.SelectedEntities;
                this.PreRemoveJitteringForFastZPR(myParams.RenderContext);
                this.DrawTransparencyPass(wireParams);
                this.PostRemoveJitteringForFastZPR(myParams.RenderContext);
                wireParams.entList = entList;
                if (this.HasBlockReferenceData())
                {
                    wireParams.GfxParams.ForceGray = forceGray;
                    wireParams.entList = new List<Entity>(this.Blocks[this.Entities.Parents.Peek().BlockName].Entities);
                }
                else
                {
                    wireParams.entList = new List<Entity>();
                }
            }
            this.DrawTransparencyPass(wireParams);
            wireParams.entList = entList;
            // Foreground grids are skipped when marker titles are being drawn.
            if (!drawMarkersTitle)
            {
                myParams.Viewport.DrawGrids(Grid.GridLayer.Foreground, myParams.PlanarReflections, GetControlHeight());
            }
            // Transparent entities are skipped while drawing for depth. DrawFastCallback handles
            // back faces only with hardware acceleration and a back-face colour method other than
            // UseBaseColor; otherwise DrawPlainCallback is used.
            if (!this.renderContext.IsDrawingForDepth && this.ShouldDrawTransparentEntities(wireParams))
            {
                if (this.controlData.isHardwareAccelerated && this.GetBackfaceSettings().ColorMethod != backfaceColorMethodType.UseBaseColor)
                {
                    wireParams.drawStyle = new Environment.BackfaceColorCallback(this.DrawFastCallback);
                }
                else
                {
                    wireParams.drawStyle = new Environment.BackfaceColorCallback(this.DrawPlainCallback);
                }
                if (this.SimplifyOnFastZPR(myParams) && this.SelectedEntities != null)
                {
                    if (this.HasBlockReferenceData())
                    {
                        wireParams.GfxParams.ForceGray = true;
                    }
                    wireParams.entList = this.SelectedEntities;
                    this.PreRemoveJitteringForFastZPR(wireParams.GfxParams.RenderContext);
                    this.DrawEntitiesWithTransparency(wireParams, new Environment.drawCallback<Environment.SelectionWireDrawParams>(this.DrawZBufferPass));
                    this.PostRemoveJitteringForFastZPR(wireParams.GfxParams.RenderContext);
                    wireParams.entList = entList;
                    if (this.HasBlockReferenceData())
                    {
                        wireParams.GfxParams.ForceGray = forceGray;
                        wireParams.entList = new List<Entity>(this.Blocks[this.Entities.Parents.Peek().BlockName].Entities);
                    }
                    else
                    {
                        wireParams.entList = new List<Entity>();
                    }
                }
                this.DrawEntitiesWithTransparency(wireParams, new Environment.drawCallback<Environment.SelectionWireDrawParams>(this.DrawZBufferPass));
                wireParams.entList = entList;
            }
        }
        /// <summary>
        /// True when block reference data exists and the current block reference is not open for
        /// editing.
        /// </summary>
        private bool HasBlockReferenceData()
        {
            return this.Entities.CurrentBlockReferencesData.Count > 0 && !this.Entities.IsOpenCurrentBlockReference;
        }
        /// <summary>
        /// Returns the selected entities instead of the given list only under fast-ZPR
        /// simplification, with no block reference data and a non-null selection.
        /// </summary>
        private IList<Entity> SelectEntitiesForDraw(Environment.DrawSceneParams myParams, IList<Entity> currentEntities)
        {
            if (!this.SimplifyOnFastZPR(myParams) || this.Entities.CurrentBlockReferencesData.Count != 0 || this.SelectedEntities == null)
            {
                return currentEntities;
            }
            return this.SelectedEntities;
        }
        /// <summary>
        /// Draws the wireframe display with lighting off. It follows the same fast-ZPR pattern as
        /// the shaded path: selected entities first, then the block entities or an empty list, with
        /// the original list restored after each pass.
        /// </summary>
        private void DrawWireframeEntities(Environment.DrawSceneParams myParams, bool drawMarkersTitle, Environment.GfxAttributesWire gfxAttributes)
        {
            Environment.WireDrawContext wireContext = new Environment.WireDrawContext(this, myParams.Viewport, myParams.LineWeightFactor, this.SelectionLineWeightScaleFactor, myParams.Entities, gfxAttributes, false, myParams.Simplify, myParams.ShaderParams, false, new Identity(), myParams.SelectionStatus, myParams.PlanarReflections);
            wireContext.GfxParams.ColorMode = colorType.Wireframe;
            wireContext.simplify = myParams.Simplify;
            this.renderContext.SetLighting(false);
            IList<Entity> entList = wireContext.entList;
            bool forceGray = wireContext.GfxParams.ForceGray;
            if (this.SimplifyOnFastZPR(myParams) && this.SelectedEntities != null)
            {
                if (this.HasBlockReferenceData())
                {
                    wireContext.GfxParams.ForceGray = true;
                }
                wireContext.entList = this.SelectedEntities;
                this.PreRemoveJitteringForFastZPR(myParams.RenderContext);
                this.DrawTransparentWires(wireContext);
                this.PostRemoveJitteringForFastZPR(myParams.RenderContext);
                wireContext.entList = entList;
                if (this.HasBlockReferenceData())
                {
                    wireContext.GfxParams.ForceGray = forceGray;
                    wireContext.entList = new List<Entity>(this.Blocks[this.Entities.Parents.Peek().BlockName].Entities);
                }
                else
                {
                    wireContext.entList = new List<Entity>();
                }
            }
            this.DrawTransparentWires(wireContext);
            wireContext.entList = entList;
            // The follow-up pass runs only when AccurateTransparency is off and the first pass set
            // transparencyFound. It blends, tests depth without writing it, and restores NoBlend
            // and depth test Less afterwards.
            if (!this.AccurateTransparency && wireContext.transparencyFound)
            {
                this.renderContext.SetState(depthStencilStateType.DepthTestLessNoDepthWrite);
                this.renderContext.SetState(blendStateType.Blend);
                if (this.SimplifyOnFastZPR(myParams) && this.SelectedEntities != null)
                {
                    if (this.HasBlockReferenceData())
                    {
                        wireContext.GfxParams.ForceGray = true;
                    }
                    wireContext.entList = this.SelectedEntities;
                    this.PreRemoveJitteringForFastZPR(myParams.RenderContext);
                    this.DrawOpaqueWires(wireContext);
                    this.PostRemoveJitteringForFastZPR(myParams.RenderContext);
                    wireContext.entList = entList;
                    if (this.HasBlockReferenceData())
                    {
                        wireContext.GfxParams.ForceGray = forceGray;
                        wireContext.entList = new List<Entity>(this.Blocks[this.Entities.Parents.Peek().BlockName].Entities);
                    }
                    else
                    {
                        wireContext.entList = new List<Entity>();
                    }
                }
                this.DrawOpaqueWires(wireContext);
                wireContext.entList = entList;
                this.renderContext.SetState(blendStateType.NoBlend);
                this.renderContext.SetState(depthStencilStateType.DepthTestLess);
            }
            // Foreground grids are drawn last, and only when marker titles are not being drawn.
            if (!drawMarkersTitle)
            {
                myParams.Viewport.DrawGrids(Grid.GridLayer.Foreground, myParams.PlanarReflections, GetControlHeight());
            }
        }
    }
}
