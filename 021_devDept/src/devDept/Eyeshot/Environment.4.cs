using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Drawing;
using System.Drawing.Imaging;
using System.Media;
using System.Reflection.Emit;
using System.Resources;
using Microsoft.Win32;
using Size = System.Drawing.Size;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;
using Pen = System.Drawing.Pen;
using Image = System.Drawing.Image;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using FontStyle = System.Drawing.FontStyle;
using Font = System.Drawing.Font;
using Bitmap = System.Drawing.Bitmap;
using Graphics = System.Drawing.Graphics;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Windows.Media;
using DependencyProperty = System.Windows.DependencyProperty;
using DependencyObject = System.Windows.DependencyObject;

using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Appliances;
using ActionType = devDept.Eyeshot.Viewport.ActionType;
using TriangleVertexIndices = devDept.Geometry.Triangulation.TriangleVertexIndices;
using RectangleVertexIndices = devDept.Geometry.Triangulation.RectangleVertexIndices;
using DisplayMode = devDept.Eyeshot.Control.displayType;
#if (NETFRAMEWORK)
using devDept.Eyeshot.Control;
#endif
using devDept.Diagnostic;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        #region MouseClick/DoubleClick overrides

        internal void RaiseMouseEvent(MouseEventArgs e)
        {
            if (IsImmediateMode || MultiTouch.UseWindowsMessages)
            {
                if (mouseUpHandler != null)
                    mouseUpHandler(this, e);
            }
        }
        #endregion

        #region MultiTouch

        internal void SubscribeMultiTouchEvents()
        {
            UnsubscribeMultiTouchEvents();

            if (MultiTouch.Enabled)
            {
                MultiTouchMove += OnMultiTouchMove;
                MultiTouchDown += OnMultiTouchDown;
                MultiTouchUp += OnMultiTouchUp;

                MultiTouchClick += RaiseMultiTouchClick;
                MultiTouchDoubleClick += RaiseMultiTouchDoubleClick;
            }
        }

        internal void UnsubscribeMultiTouchEvents()
        {
            if (overlayRenderer != null)
            {
                MultiTouchMove -= OnMultiTouchMove;
                MultiTouchDown -= OnMultiTouchDown;
                MultiTouchUp -= OnMultiTouchUp;

                MultiTouchClick -= RaiseMultiTouchClick;
                MultiTouchDoubleClick -= RaiseMultiTouchDoubleClick;
            }
        }

        internal void RaiseMultiTouchEvents(devDept.Eyeshot.MultiTouch.TouchEventArgs e)
        {
            if (multiTouchStartedHandler != null && e.IsTouchDown)
                multiTouchStartedHandler(this, e);

            if (multiTouchEndedHandler != null && e.IsTouchMove)
                multiTouchEndedHandler(this, e);

            if (multiTouchMovedHandler != null && e.IsTouchUp)
                multiTouchMovedHandler(this, e);
        }

        protected internal virtual void OnMultiTouchMove(object sender, devDept.Eyeshot.MultiTouch.TouchEventArgs e)
        {
            overlayRenderer.EnvironmentOnMultiTouchMove(sender, e);
        }

        protected internal virtual void OnMultiTouchDown(object sender, devDept.Eyeshot.MultiTouch.TouchEventArgs e)
        {
            overlayRenderer.EnvironmentOnMultiTouchDown(sender, e);
        }

        protected internal virtual void OnMultiTouchUp(object sender, devDept.Eyeshot.MultiTouch.TouchEventArgs e)
        {
            overlayRenderer.EnvironmentOnMultiTouchUp(sender, e);
        }

        internal void RaiseMultiTouchClick(object sender, MouseEventArgs e)
        {
            overlayRenderer.EnvironmentDoMouseClick(sender, e);
        }

        protected internal virtual void OnMultiTouchClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.RaiseMultiTouchClick(sender, EnvironmentBase.ToFormsMouseEventArgs(this, e));
        }

        internal void RaiseMultiTouchDoubleClick(object sender, MouseEventArgs e)
        {
            overlayRenderer.EnvironmentDoMouseDoubleClick(sender, e);
        }

        protected internal virtual void OnMultiTouchDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.RaiseMultiTouchDoubleClick(sender, EnvironmentBase.ToFormsMouseEventArgs(this, e));
        }

        #endregion

        #region DrawScene

        void DrawScene2(DrawSceneParams dsParams)
        {
            if (!renderContext.ShadersSupported)
                DrawSceneWithoutShadows(dsParams);
            else
                DrawSceneWithShadows(dsParams);
        }

        void DrawSceneWithoutShadows(DrawSceneParams dsParams)
        {
            DisplayModeSettingsRendered dmSettings = (DisplayModeSettingsRendered)GetDisplayModeSettings(dsParams.Viewport.Mode);

            DrawShadowSplits(dsParams, dmSettings);

            RestoreShadowRenderState(dsParams.RenderContext);

            dsParams.Viewport.DrawExtras(Grid.GridDrawMode.Standard, dsParams.PlanarReflections, GetHeight());

            if (!AccurateTransparency)
            {
                if (renderContext.NumberOfSplits > 1)
                    UpdateFrustumVisibility<Entity>(GetComputeEntitiesVisibilityParams<Entity>(IndexOfViewport(dsParams.Viewport), (IList<Entity>)Entities), dsParams.PlanarReflections);

                renderContext.PushShader();
                renderContext.SetShader(shaderType.None, null, false);
                DrawEntities(dsParams, false, DrawPassKind.Transparent, true);
                renderContext.PopShader();
            }
        }

        static void RestoreShadowRenderState(RenderContextBase renderContext)
        {
            renderContext.DisableShadowMap();

            for (int i = 0; i < renderContext.ActiveLights.Length; i++)
                renderContext.SetLightStatus(i, renderContext.ActiveLights[i].Active);

            renderContext.SetupPolygonOffset(true);
            renderContext.CloseTexture(true);
        }

        void DrawSceneWithShadows(DrawSceneParams dsParams)
        {
            renderContext.ProcessLightAttributes(false, dsParams.PlanarReflections);
            dsParams.RenderContext.SetupPolygonOffset(true);

            renderContext.EnableShadowMap(0);
            dsParams.RenderContext.ComputeShaderShadowPasses(out int nPasses, out int[] numSamples);

            dsParams.ShaderParams.FirstPass = true;
            dsParams.ShaderParams.NumberOfPasses = nPasses;

            bool environmentMapping = RenderedSettings2.EnvironmentMapping;
            var shaders = dsParams.PlanarReflections ? dsParams.Viewport.GetRenderShaders() : StandardShaders;
            for (int i=0; i<nPasses; i++)
            {
                if (CurrentTransformation != null)
                    dsParams.ShaderParams.BlockRefTransform = CurrentTransformation;

                renderContext.PrepareShadersForShadowPass(i, numSamples, shaders, dsParams.ShaderParams);

                DrawEntities(dsParams, false, DrawPassKind.Opaque, false);
                dsParams.ShaderParams.FirstPass = false;

                //planar shadows can use environment mapping
                RenderedSettings2.EnvironmentMapping = false;
            }

            RenderedSettings2.EnvironmentMapping = environmentMapping;

            ShadowMapData.DisableBlending(dsParams.RenderContext);

            RestoreShadowRenderState(dsParams.RenderContext);
        }

        void DrawShadowSplits(DrawSceneParams dsParams, DisplayModeSettings dmSettings)
        {
            bool drawEdges = RenderedSettings2.ShowEdges || RenderedSettings2.ShowInternalWires;
            bool opaqueInMultipleRenderTargets = true;

            ApplyPolygonOffset(false, drawEdges);

            Viewport viewport = dsParams.Viewport;
            double oldNear = viewport.Camera.Near;
            double oldfar = viewport.Camera.Far;

            for (int i = 0; i < renderContext.NumberOfSplits; i++)
            {
                viewport.Camera.useNearOfFirstShadowSplitForSelected = true;

                if (!renderContext.frustumData.SpotLight)
                {
                    viewport.Camera.SetCustomNear(i == 0 ? oldNear : renderContext.GetShadowMapSplitPosition(i - 1));
                    viewport.Camera.SetCustomFar(renderContext.GetShadowMapSplitPosition(i));
                }
                if (!renderContext.frustumData.SpotLight)
                    viewport.SetClippingPlane(renderContext.GetShadowMapSplitDepth(i), renderContext.GetShadowMapSplitDepth(i + 1));
                else
                    viewport.SetClippingPlane(0.001f, 1f);

                viewport.Camera.Setup(dsParams.ZoomRect, true, false, dsParams.PlanarReflections, dsParams.CameraEyePos, true);

                if (renderContext.NumberOfSplits > 1)
                    UpdateFrustumVisibility<Entity>(GetComputeEntitiesVisibilityParams<Entity>(IndexOfViewport(dsParams.Viewport), (IList<Entity>)Entities), dsParams.PlanarReflections);

                renderContext.ProcessLightAttributes(true, dsParams.PlanarReflections);

                renderContext.UpdateConstantBufferPerFrame(null);

                DrawShadowSplitPass(dsParams, dmSettings, opaqueInMultipleRenderTargets, i, AccurateTransparency ? DrawPassKind.Opaque : DrawPassKind.All);

                TransparencyPass = false;

                if (renderContext.frustumData.SpotLight)
                    return;
            }

            viewport.Camera.useNearOfFirstShadowSplitForSelected = false;

            viewport.Camera.SetCustomNear(oldNear);
            viewport.Camera.SetCustomFar(oldfar);

            viewport.Camera.Setup(dsParams.ZoomRect, true, false, dsParams.PlanarReflections, dsParams.CameraEyePos, true);

            viewport.SetClippingPlane(0.001f, renderContext.GetShadowMapSplitDepth(renderContext.NumberOfSplits));

        }

        void DrawShadowSplitPass(DrawSceneParams dsParams, DisplayModeSettings dmSettings, bool opaqueInMultipleRenderTargets, int shaderDataIndex, DrawPassKind passKind)
        {
            renderContext.PushShader();
            renderContext.SetShader(shaderType.None, null, false);
            DrawEntities(dsParams, opaqueInMultipleRenderTargets, passKind, true);
            renderContext.PopShader();

            TransparencyPass = true;

            bool environmentMapping = false;
            if (RenderContextBase.MultipleLightsWithShadows)
            {
                //mask with stencil not supported with environment mapping
                environmentMapping = RenderedSettings2.EnvironmentMapping;
                RenderedSettings2.EnvironmentMapping = false;
            }

            DrawShadowLights(dsParams, shaderDataIndex, opaqueInMultipleRenderTargets, passKind);

            if (RenderContextBase.MultipleLightsWithShadows)
                RenderedSettings2.EnvironmentMapping = environmentMapping;
        }

        void DrawShadowLights(DrawSceneParams dsParams, int shaderDataIndex, bool opaqueInMultipleRenderTargets, DrawPassKind passKind)
        {
            renderContext.PushDepthStencilState();
            renderContext.SetState(depthStencilStateType.LessKeepMask_GreaterReplaceMask);

            renderContext.PrepareLightsForShadow(dsParams.PlanarReflections);

            var lights = renderContext.ActiveLights;
            for (int i = 0; i < lights.Length; i++)
            {
                if (lights[i].Active && lights[i].YieldShadow)
                {
                    if (RenderContextBase.MultipleLightsWithShadows)
                        renderContext.SetLightStatus(i, true);

                    renderContext.EnableShadowMapForSplitNoShaders(shaderDataIndex);

                    DrawEntityList(dsParams, opaqueInMultipleRenderTargets, RenderedSettings, Entities.baseList, passKind, true);

                    renderContext.SetLightStatus(i, false);

                    if (!RenderContextBase.MultipleLightsWithShadows)
                        break;
                }
            }

            dsParams.RenderContext.DisableShadowMap();

            renderContext.PopDepthStencilState();
        }

        bool ShouldUseShadowMaps()
        {
            return renderContext.SupportShadows && RenderedSettings2.ShadowMode == shadowType.Realistic;
        }

        void PrepareShadowMaps(Viewport viewport, IList<Entity> entList, bool flip, ShaderParameters shaderParams)
        {
            bool needsReSize = false;
            renderContext.ResizeShadowMaps(Size, RenderedSettings2.RealisticShadowQuality, ref needsReSize);

            SetupCamera(viewport, false, RectangleF.Empty, CameraEyePosType.Center, true);

            if (BackfaceOptions.ColorMethod == backfaceColorMethodType.SimplyTurnedOff)
                renderContext.SetState(rasterizerStateType.None_Solid_CW_Depth);
            else
                renderContext.SetState(rasterizerStateType.None_Solid_CW_Depth_NoDepthClip);

            devDept.Geometry.Utility.GetBoundingBoxTransformed(null, SceneBounds.Min, SceneBounds.Max, out Point3D min, out Point3D max);

            DrawEntitiesShadowParams dsParams = new DrawEntitiesShadowParams(this, viewport, entList, min, max, flip, shaderParams,
                renderContext.ActiveLights,
                renderContext.ShadersSupported,
                HasAnimationTimer(), selectionStatusType.Permanent);

            if (viewport.StillFramesSmallSize > 0 && !dsParams.simplify)
            {
                var smallParams = new IsSmallParams()
                {
                    RenderContext   = shaderParams.renderContext,
                    Transformation  = new Identity(),
                    ModelViewProj   = viewport.Camera.GetModelViewProjectionMatrix(false),
                    SmallSize       = viewport.SmallSize,
                    ViewFrame       = viewport.GetViewFrame()
                };
                dsParams.smallParams = smallParams;
            }

            DrawShadowMaps(dsParams, IndexOfViewport(viewport));
            renderContext.ClearDepthStencil(true);
        }

        internal bool CreateShadowMap(int viewportIndex, int safeLightIndex, bool last, DrawEntitiesShadowParams dsParams)
        {
            return renderContext.CreateShadowMap(safeLightIndex, last, dsParams.gfxShadowParams,
                clippingPlanes, renderContext.ActiveLights,
                new DrawForShadowMapDelegate(DrawEntitiesForShadowMap),
                new EntityShadowContext<Entity>() { VisibilityParams = GetComputeEntitiesVisibilityParams<Entity>(viewportIndex, (IList<Entity>)Entities), ShadowParams = dsParams });
        }

        internal bool DrawShadowMaps(DrawEntitiesShadowParams dsParams, int viewportIndex)
        {
            bool last = true;
            var viewport = Viewports2[viewportIndex]; 

            renderContext.InitShadowMapData(viewport.Camera, null, viewport.GetViewFrame());
            
            if (!RenderContextBase.MultipleLightsWithShadows)
            {
                var dummyLightIndex = dsParams.GetFirstShadowLight();
                if (dummyLightIndex >= 0)
                    return CreateShadowMap(viewportIndex, dummyLightIndex, true, dsParams);
            }
            else
            {
                //create shadow maps for lights that yield shadows
                for (int i = 0; i < dsParams.gfxShadowParams.activeLights.Length; i++)
                {
                    if (dsParams.gfxShadowParams.activeLights[i].YieldShadow)
                    {
                        if (!CreateShadowMap(viewportIndex, i, last, dsParams))
                            return false;

                        last = false;
                    }
                }
            }

            return true;
        }

        bool DrawEntitiesForShadowMap(PlaneEquation[] shadowMapVolumeClippingPlanes, object userInfo)
        {
            EntityShadowContext<Entity> ui = (EntityShadowContext<Entity>)userInfo;

            if (EntityCache != null || ui.ShadowParams.simplify)
                SetFrustumVisibility<Entity>(ui.VisibilityParams, new FrustumParams(shadowMapVolumeClippingPlanes, this));
            else
                UpdateFrustumVisibility<Entity>(ui.VisibilityParams, new FrustumParams(shadowMapVolumeClippingPlanes, this), false);

            DrawEntitiesShadowParams dsParams = ui.ShadowParams;

            dsParams.GfxParams.Attributes = new GfxAttributesRendered(Layers);
            dsParams.GfxParams.Parents = new Stack<BlockReference>();
            renderContext.MultMatrixModelView(dsParams.GfxParams.Transformation);

            return DrawEntitiesForShadow(dsParams);
        }

        internal bool DrawEntitiesForShadow(DrawEntitiesShadowParams dsParams)
        {
            GfxAttributesRendered oldAttributes = (GfxAttributesRendered)dsParams.GfxParams.Attributes.Clone();
            Stopwatch stopwatch = null;
            bool completed = true;

            if (dsParams.simplify)
            {
                stopwatch = new Stopwatch();
                stopwatch.Start();
            }

            var parents = GetFullParents(dsParams.GfxParams);

            for (int i = 0; i < dsParams.entList.Count; ++i)
            {
                Entity ent = dsParams.entList[i];

                if (IsEntityVisible(dsParams.simplify, ent, parents, dsParams.smallParams) && ent.RegenMode == regenType.None)
                {
                    dsParams.GfxParams.Attributes.Assign(oldAttributes);
                    dsParams.GfxParams.Attributes.ApplyEntityAttributes(ent, dsParams.layers[ent.LayerName], dsParams.GfxParams.materials);

                    if (ent is BlockReference blockRef)
                        completed &= blockRef.DrawTrianglesForShadowMap(dsParams);
                    else if (((GfxAttributesRendered)dsParams.GfxParams.Attributes).GetRenderedMaterial(Materials, dsParams.defaultMaterial).Diffuse.A == 255)
                        ent.DrawForShadow(dsParams.GfxParams);
                }
            }

            if (dsParams.simplify)
                stopwatch.Stop();

            return completed;
        }

#endregion

#region Mouse3D

        [Description("3D mouse settings."), Category("Environment - Input Devices")]
        public Mouse3DSettings Mouse3D
        {
            get { return mouse3DOptions; }
            set { mouse3DOptions = value; mouse3DOptions.Parent = this; }
        }

        bool HasDefaultMouse3DSettings()
        {
            return Mouse3D.ShouldSerialize(CreateDefaultMouse3DSettings());
        }

        void ResetMouse3DSettings()
        {
            Mouse3D = CreateDefaultMouse3DSettings();
        }

        static Mouse3DSettings CreateDefaultMouse3DSettings()
        {
            return new Mouse3DSettings(1, 1, 1, true);
        }

        protected internal virtual void OnMouse3DMove(object sender, devDept.Eyeshot.Mouse3D.MoveEventArgs e)
        {
            if (Viewports2.Count == 0)
                return;

            //If rotation isn't enabled reject pitch and roll
            if (!RotateSettingsInternal.Enabled)
                e.RotationVector = null;

            if (!Turbo.Enabled && !HasAnimationTimer())
            {
                if (hoverDelay++ == 0 || EntityCache == null) //The first time save shaded bitmap     
                    EntityCache = GetBitmapFromInvalidationData();
            }

            Vector3D translation = new Vector3D();
            Vector3D rotation = new Vector3D();

            Viewport vp = GetActiveViewport();

            if (e.TranslationVector != null)
            {
                translation.X = e.TranslationVector.X;
                translation.Y = -e.TranslationVector.Z;
                translation.Z = e.TranslationVector.Y;
            }

            if (e.RotationVector != null)
            {
                rotation.X = e.RotationVector.X;
                rotation.Y = -e.RotationVector.Z;
                rotation.Z = e.RotationVector.Y;
            }

            double rotLen;
            int thresh = 3;
            double camRotScale = 0.03333333333333333;
            double rotScale = 0.014285714285714285;

            bool somethingChanged = false;

            translation.X *= camRotScale;
            translation.Y *= -camRotScale;
            translation.Z *= camRotScale;

            if (Math.Abs(translation.Z) <= thresh)
                translation.Z = 0;

            rotLen = rotation.Length * rotScale;

            if (vp.Navigation.Mode == Camera.navigationType.Orbit)
            {
                if (translation.Z != 0)
                {
                    ZoomCamera((int)translation.Z, Mouse3D.ZoomSpeed / 3, false);
                    somethingChanged = true;
                }

                Point pan = new Point((int)translation.X, (int)translation.Y);
                if (Math.Abs(pan.X) <= thresh)
                    pan.X = 0;
                else
                    pan.X = (int)((pan.X * this.Mouse3D.PanSpeed) / 1.25);

                if (Math.Abs(pan.Y) <= thresh)
                    pan.Y = 0;
                else
                    pan.Y = (int)((pan.Y * this.Mouse3D.PanSpeed) / 1.25);

                if (pan.X != 0 || pan.Y != 0)
                {
                    PanCamera(Point.Empty, pan, false);
                    somethingChanged = true;
                }

                if (rotLen > thresh)
                {
                    rotation.Normalize();

                    vp.Camera.GetFrame(out Point3D target, out Vector3D vx, out Vector3D vy, out Vector3D vz);
                    Vector3D rotAxis = vx * (-rotation.X) - vy * rotation.Y - vz * rotation.Z;
                    rotAxis.Normalize();

                    RotateCamera4(rotAxis, -rotLen * this.Mouse3D.RotateSpeed / 2, false, false);
                    
                    somethingChanged = true;
                }

            }
            else
            {
                double rotScaleCam = 0.005;
                double pitch = 0;
                double yaw = 0;
                double roll = 0;

                double newY = -translation.Y;
                if (rotLen > thresh)
                {
                    if (vp.Navigation.Mode == Camera.navigationType.Fly)
                    {
                        translation.X = -rotation.Y * 100;
                        newY = 0;

                        if (Math.Abs(roll) > Math.Abs(translation.X))
                            translation.X = 0;
                        else
                            roll = 0;
                    }
                    else
                        pitch = rotation.Y * rotScaleCam * .5;

                    yaw = rotation.X * rotScaleCam;
                    roll = rotation.Z * rotScaleCam;
                }

                Vector3D camTranslation = new Vector3D(translation.X, -translation.Z, newY);

                double oldSp = vp.Navigation.Speed;
                vp.Navigation.Speed /= 3;
                vp.Camera.UpdateSpeed(camTranslation, 1, vp.Navigation);

                if (vp.Navigation.Mode == Camera.navigationType.Fly)
                    pitch = -vp.Camera.CurrentSpeed.X / vp.Navigation.Speed;

                if (Math.Abs(roll) < 0.05)
                    roll = 0;

                if (Math.Abs(pitch) < 0.01)
                    pitch = 0;

                if (Math.Abs(yaw) < 0.01)
                    yaw = 0;

                vp.Camera.DoViewNavigate(this, vp.Navigation, true, 1, camTranslation, pitch, yaw, roll);
                vp.Navigation.Speed = oldSp;

                somethingChanged = true;
            }

            if (somethingChanged)
            {
                InvalidateActiveViewport();

                isHoverEnabled = true;
                isMouse3DActive = true;

                if (!hoverTimer.Enabled)
                {
                    vp.ZoomWindow(this, vp.Size.Width / 2, vp.Size.Height / 2);
                    RaiseCameraMoveStart(GetActiveViewportIndex());
                }

                hoverTimer.Stop();

                StartDelayTimer();
            }
            
        }
        protected internal virtual void OnMouse3DButtonUp(object sender, devDept.Eyeshot.Mouse3D.ButtonEventArgs e)
        {

        }

        protected internal virtual void OnMouse3DButtonDown(object sender, devDept.Eyeshot.Mouse3D.ButtonEventArgs e)
        {
            
        }

        [Description("Occurs when a Mouse3D button is pressed."), Category("Environment")]
        public event devDept.Eyeshot.Mouse3D.ButtonEventHandler Mouse3DButtonDown
        {
            add { mouse3DButtonPressedHandler += value; }
            remove { mouse3DButtonPressedHandler -= value; }
        }
        [Description("Occurs when a Mouse3D button is released."), Category("Environment")]
        public event devDept.Eyeshot.Mouse3D.ButtonEventHandler Mouse3DButtonUp
        {
            add { mouse3DButtonReleasedHandler += value; }
            remove { mouse3DButtonReleasedHandler -= value; }
        }
        [Description("Occurs when a Mouse3D movement operation is performed."), Category("Environment")]
        public event devDept.Eyeshot.Mouse3D.MoveEventHandler Mouse3DMove
        {
            add { mouse3DMovedHandler += value; }
            remove { mouse3DMovedHandler -= value; }
        }

        void InitializeMouse3D()
        {
            if (GetControlHandle() == IntPtr.Zero)
                return;

            IntPtr handle = GetControlHandle();

            mouseInput = new MouseInput(handle);
            RemoveMessageFilter();
            AddMessageFilter();
            mouseInput.EnumerateDevices();
            if (Mouse3D != null)
                Mouse3D.HookMouse3D(this);
        }

        void DisposeMouse3D()
        {
            RemoveMessageFilter();

            if (mouseInput != null)
            {
                Mouse3DMove -= OnMouse3DMove;
                Mouse3DButtonDown -= OnMouse3DButtonDown;
                Mouse3DButtonUp -= OnMouse3DButtonUp;
            }
        }

        public override IntPtr WndProcMouse3D(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (mouseInput != null)
            {
                mouseInput.HandleMessage(msg, lParam, this);
            }

            return IntPtr.Zero;
        }

        internal void RaiseMouse3DMove(MouseInput sender, devDept.Eyeshot.Mouse3D.MoveEventArgs e)
        {
            if (mouse3DMovedHandler != null)
                mouse3DMovedHandler(sender, e);
        }

        internal void RaiseMouse3DButtonDown(MouseInput sender, devDept.Eyeshot.Mouse3D.ButtonEventArgs e)
        {
            if (mouse3DButtonPressedHandler != null)
                mouse3DButtonPressedHandler(sender, e);
        }

        internal void RaiseMouse3DButtonUp(MouseInput sender, devDept.Eyeshot.Mouse3D.ButtonEventArgs e)
        {
            if (mouse3DButtonReleasedHandler != null)
                mouse3DButtonReleasedHandler(sender, e);
        }
        #endregion
        
        internal bool IsOpenGLRenderer() => Renderer == rendererType.OpenGL;
        
        #region Timers

        void DoNothing()
        {
        }

        void DisposeDebuggerTimer()
        {
            lock (userState)
            {
                if (mouse3DPollTimer != null)
                {
                    mouse3DPollTimer.Dispose();
                    mouse3DPollTimer = null;
                }
            }
        }

        void CheckDebuggerAttached(object o)
        {
            if (isMouse3DPolling)
            {
                isMouse3DPolling = false;
                return;
            }

            bool devmodeenabled = false;

            CheckRemoteDebuggerPresent(Process.GetCurrentProcess().Handle,
                ref devmodeenabled);

            if (!Debugger.IsAttached & devmodeenabled)
                throw new InvalidProgramException(Translation.CantIncreaseVelocity);
            
            DisposeDebuggerTimer();
        }

        void StartReportTimer()
        {
            if (renderTimer == null)
            {
                isRenderPending = true;
                renderTimer = new System.Threading.Timer(OnReportTimerTick, null, 0, new Random().Next(300000, 600000));
            }
        }

        void StopReportTimer()
        {
            lock (userState)
            {
                if (renderTimer != null)
                {
                    renderTimer.Dispose();
                    renderTimer = null;
                }
            }
        }

        void OnReportTimerTick(object o)
        {
            if (isRenderPending)
            {
                isRenderPending = false;
                return;
            }

            StopReportTimer();
            StartReportTimer();

            EmbeddedResources.GetSharedSource().Invoke(EmbeddedResources.GetResourceStream(), "hssd", null);
        }
        #endregion

        public override bool IsErrorInPaint() => ControlData.errorInPaint || isRotating;
        
        public override void SetParentHandle(IntPtr hwnd)
        {
            SetControlHandle(hwnd);
            Logger.Instance.Info(InstanceId, string.Format(Translation.SetParentHandle, hwnd));
        }

        protected IntPtr GetParentHandle()
        {
            return GetControlHandle();
        }

        internal IntPtr GetControlHandle()
        {
            return ControlData.controlHandle;
        }

        internal void SetControlHandle(IntPtr value)
        {
            ControlData.controlHandle = value;
        }

        internal int GetHeight()
        {
            return Size.Height;
        }

        internal int GetWidth()
        {
            return Size.Width;
        }

        protected internal void RestoreCursor(CursorContainer prev)
        {
            switch (waitCursor)
            {
                case waitCursorType.RegenOnly:
                case waitCursorType.RegenAndBoundingBox:
                    RestoreCursors(prev);
                    break;
            }
        }

        protected internal CursorContainer SetWaitCursor()
        {
            CursorContainer prev = CaptureCursors();

            switch (waitCursor)
            {
                case waitCursorType.RegenOnly:
                case waitCursorType.RegenAndBoundingBox:
                    prev = UpdateCursor(cursorType.Wait);
                    break;
            }
            
            return prev;
        }

        public override bool PreFilterMessage(int msg, IntPtr lParam)
        {
            if (msg == 1025)
            {
                EnvironmentBase.ApplyTabletWorkaround(this);
                return true;
            }

            if (mouseInput == null)
                return false;

            mouseInput.HandleMessage(msg, lParam, this);

            return false;
        }

        void LogInstance()
        {
            object[] args = new object[] { this };
            EmbeddedResources.GetSharedSource().Invoke(EmbeddedResources.GetResourceStream(), "sssd", args);
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HasLicense => DrawingSurface.GetValue();

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsActivated => backSurface.GetValue();

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsTrialExpired => frontSurface.GetValue();
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SerialNumber => extendedSettings.GetSerialNumber();
    }
}
