/*
 * Connects the Environment's settings to its rendering state. Light, clipping-plane and
 * display-mode accessors write into shared arrays or settings objects, then call UpdateEnvironment
 * or Invalidate so the change takes effect. Dependency-property change callbacks copy the new
 * value into a backing field, check it, and repaint only when AutoRefresh is on. Pre-render passes
 * for accurate transparency and hidden-line silhouettes are chosen from the viewports' display
 * modes, either once for all viewports in ProcessRenderingPasses or for one mode in
 * ProcessDisplayMode. Text is rasterized into a Bitmap, trimmed of its blank right margin,
 * uploaded as a temporary texture and drawn as one aligned quad.
 */
using System;
using System.Security;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.ComponentModel;
using System.Xml.Schema;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Eyeshot.Graphics;
using devDept.Graphics;
using devDept.Geometry;
using System.Xml.Serialization;
using System.Xml.XPath;
using Color=System.Drawing.Color;
using ColorBlend=System.Drawing.Drawing2D.ColorBlend;
using Material=devDept.Eyeshot.Material;
using PixelFormat=System.Drawing.Imaging.PixelFormat;
using Point=System.Drawing.Point;
using Quaternion=devDept.Geometry.Quaternion;
using Size=System.Drawing.Size;
using Vector3D=devDept.Geometry.Vector3D;
using Version=System.Version;
using Point2D=devDept.Geometry.Point2D;
using ProgressBar=devDept.Eyeshot.ProgressBar;

namespace devDept.Eyeshot {
	public abstract partial class Environment : EnvironmentBase
	{
        #region Lights
        /// <summary>
        /// Builds a light's initial state: direction along the Y axis and white for both colors,
        /// with the three flags passed to LightSettings as given.
        /// </summary>
        internal static LightSettings CreateDefaultLightSettings() => new LightSettings(
            Vector3D.AxisY,
            Color.White,
            Color.White,
            true,
            false,
            false);

        /// <summary>
        /// Lights 1 to 7 map to the same index in lightSettings, so slot 0 is never reached by
        /// these accessors. Each setter stores the entry first and then calls ApplyLightSettings,
        /// so the apply step sees the new value.
        /// </summary>
        internal LightSettings GetLight1() => lightSettings[1];
        internal void SetLight1(LightSettings value)
        {
            lightSettings[1] = value;
            ApplyLightSettings();
        }

        internal LightSettings GetLight2() => lightSettings[2];
        internal void SetLight2(LightSettings value)
        {
            lightSettings[2] = value;
            ApplyLightSettings();
        }

        internal LightSettings GetLight3() => lightSettings[3];
        internal void SetLight3(LightSettings value)
        {
            lightSettings[3] = value;
            ApplyLightSettings();
        }

        internal LightSettings GetLight4() => lightSettings[4];
        internal void SetLight4(LightSettings value)
        {
            lightSettings[4] = value;
            ApplyLightSettings();
        }

        internal LightSettings GetLight5() => lightSettings[5];
        internal void SetLight5(LightSettings value)
        {
            lightSettings[5] = value;
            ApplyLightSettings();
        }

        internal LightSettings GetLight6() => lightSettings[6];
        internal void SetLight6(LightSettings value)
        {
            lightSettings[6] = value;
            ApplyLightSettings();
        }

        internal LightSettings GetLight7() => lightSettings[7];
        internal void SetLight7(LightSettings value)
        {
            lightSettings[7] = value;
            ApplyLightSettings();
        }

        /// <summary>
        /// The background color is read from and written to SceneAmbientColor; the setter follows
        /// with UpdateEnvironment.
        /// </summary>
        internal Color GetBackgroundColor() => SceneAmbientColor;
        internal void SetBackgroundColor(Color value)
        {
            SceneAmbientColor = value;
            UpdateEnvironment();
        }
        internal Material GetDefaultMaterial() => ControlData.DefaultMaterial;
        internal void SetDefaultMaterial(Material value)
        {
            ControlData.DefaultMaterial = value;
            // ProcessMaterial runs only when a render context already exists; before that the
            // material is only stored in ControlData.
            renderContext?.ProcessMaterial();
            UpdateEnvironment();
        }
        /// <summary>
        /// Returns 0.0 as a default value for the depth accessors.
        /// </summary>
        internal static double DefaultZeroDouble() => 0.0;
        /// <summary>
        /// The depth offset is backed by nearClipDistance and the depth scale by farClipDistance.
        /// Unlike most setters in this file, neither setter calls UpdateEnvironment or Invalidate.
        /// </summary>
        internal double GetDepthOffset() => nearClipDistance;
        internal void SetDepthOffset(double value)
        {
            nearClipDistance = value;
        }

        internal double GetDepthScale() => farClipDistance;
        internal void SetDepthScale(double value)
        {
            farClipDistance = value;
        }

        /// <summary>
        /// Returns 0.2 as the depth-scale default.
        /// </summary>
        internal static double DefaultDepthScale() => 0.2;
        #endregion

        #region Clipping planes

        /// <summary>
        /// Every clipping-plane setter ends here. The cast holds because the typed setters only
        /// store ClippingPlane values. The back-reference to this environment is assigned before
        /// UpdatePlane is called. A null value fails at the environment assignment, so setters need
        /// a non-null plane.
        /// </summary>
        void ApplyClippingPlane(ClippingPlaneBase planeBase)
        {
            UpdateEnvironment();

            var plane = (ClippingPlane)planeBase;
            plane.environment = this;
            plane.UpdatePlane();
        }

        /// <summary>
        /// Plane N lives at index N-1 of clippingPlanes (plane 1 at 0, plane 6 at 5), unlike
        /// lights, which use index N.
        /// </summary>
        internal ClippingPlane GetClippingPlane1() => (ClippingPlane)clippingPlanes[0];
        internal void SetClippingPlane1(ClippingPlane value)
        {
            clippingPlanes[0] = value;
            ApplyClippingPlane(clippingPlanes[0]);
        }

        internal ClippingPlane GetClippingPlane2() => (ClippingPlane)clippingPlanes[1];
        internal void SetClippingPlane2(ClippingPlane value)
        {
            clippingPlanes[1] = value;
            ApplyClippingPlane(clippingPlanes[1]);
        }

        internal ClippingPlane GetClippingPlane3() => (ClippingPlane)clippingPlanes[2];
        internal void SetClippingPlane3(ClippingPlane value)
        {
            clippingPlanes[2] = value;
            ApplyClippingPlane(clippingPlanes[2]);
        }

        internal ClippingPlane GetClippingPlane4() => (ClippingPlane)clippingPlanes[3];
        internal void SetClippingPlane4(ClippingPlane value)
        {
            clippingPlanes[3] = value;
            ApplyClippingPlane(clippingPlanes[3]);
        }

        internal ClippingPlane GetClippingPlane5() => (ClippingPlane)clippingPlanes[4];
        internal void SetClippingPlane5(ClippingPlane value)
        {
            clippingPlanes[4] = value;
            ApplyClippingPlane(clippingPlanes[4]);
        }

        internal ClippingPlane GetClippingPlane6() => (ClippingPlane)clippingPlanes[5];
        internal void SetClippingPlane6(ClippingPlane value)
        {
            clippingPlanes[5] = value;
            ApplyClippingPlane(clippingPlanes[5]);
        }
        #endregion

        #region Rendering passes

        /// <summary>
        /// Becomes true as soon as one viewport's display-mode settings ask for any shadow mode
        /// other than None. With no viewports the loop never runs and the result is false.
        /// </summary>
        internal bool HasShadowedViewport()
        {
            for (int i = 0; i < Viewports2.Count; i++)
            {
                var dl = GetDisplayModeSettings(Viewports2[i].displayMode);
                if (dl.shadowMode != shadowType.None)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs the pre-render step for all viewports at once. It runs the semi-transparent pass
        /// once if any viewport needs accurate transparency. It also precomputes silhouettes for
        /// the entity list with the active blocks if any viewport is in hidden-lines mode.
        /// ProcessDisplayMode covers the same two passes for a single mode when these checks came
        /// out false.
        /// </summary>
        internal void ProcessRenderingPasses()
        {
            if (NeedsAccurateTransparency())
            {
                ProcessSemiTransparent();
            }
            if (HasHiddenLinesViewport())
            {
                HiddenLinesView.PreProcessSilhouettes(Entities.baseList, new PreProcessSilhouettesParams
                {
                    Parents = null,
                    Blocks = activeBlocks,
                });
            }
        }

        /// <summary>
        /// Handles the same passes for one display mode. Each pass runs here only when the check
        /// for all viewports failed, so entities are not processed twice. E.g. with
        /// AccurateTransparency on and every viewport in Wireframe, NeedsAccurateTransparency is
        /// false, so a request for Shaded here triggers ProcessSemiTransparent.
        /// </summary>
        internal void ProcessDisplayMode(displayType displayMode)
        {
            // if enabled and entities are not yet processed
            if (!NeedsAccurateTransparency() && AccurateTransparency && NeedsTransparencyPass(displayMode))
            {
                ProcessSemiTransparent();
            }
            // if enabled and entities are not yet processed
            if (!HasHiddenLinesViewport() && displayMode == displayType.HiddenLines)
            {
                HiddenLinesView.PreProcessSilhouettes(Entities, new PreProcessSilhouettesParams
                {
                    Parents = null,
                    Blocks = activeBlocks,
                });
            }
        }

        /// <summary>
        /// Wireframe never needs the transparency pass, HiddenLines needs it only when
        /// HiddenLines.ColorMethod is nonzero, and every other mode needs it. E.g. Shaded gives
        /// true; HiddenLines with ColorMethod 0 gives false.
        /// </summary>
        bool NeedsTransparencyPass(displayType displayMode) => (displayMode != displayType.Wireframe) && 
            (displayMode != displayType.HiddenLines || HiddenLines.ColorMethod != 0);

        /// <summary>
        /// True when at least one viewport is in HiddenLines mode; Find returns null when none
        /// matches.
        /// </summary>
        bool HasHiddenLinesViewport() => Viewports2.Find(match => match.displayMode == displayType.HiddenLines) != null;

        /// <summary>
        /// True only when AccurateTransparency is on and at least one viewport's mode passes
        /// NeedsTransparencyPass; the loop stops at the first such viewport.
        /// </summary>
        bool NeedsAccurateTransparency()
        {
            if (AccurateTransparency)
            {
                foreach (var v in Viewports2)
                {
                    if (NeedsTransparencyPass(v.DisplayMode))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region Viewport border
        /// <summary>
        /// The border is a dependency property. SetCurrentValue keeps any existing binding in
        /// place, and the actual work happens in OnViewportBorderChanged.
        /// </summary>
        internal BorderSettings GetViewportBorder() => (BorderSettings)GetValue(ViewportBorderProperty);
        internal void SetViewportBorder(BorderSettings value) => SetCurrentValue(ViewportBorderProperty, value);

        /// <summary>
        /// Handles changes to the border property. The new BorderSettings is copied into
        /// borderOptions even when it is null. Logical-child membership moves from the old value to
        /// the new one, so the settings object joins the element tree.
        /// </summary>
        static void OnViewportBorderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var c = new BorderChangeContext { Owner = (Environment)sender, ChangedArgs = args };

            var br = (BorderSettings)c.ChangedArgs.NewValue;
            c.Owner.borderOptions = br;

            // On the first assignment there is no old value, so removal is skipped.
            if (c.ChangedArgs.OldValue != null)
            {
                c.Owner.RemoveLogicalChild(c.ChangedArgs.OldValue);
            }

            c.Owner.AddLogicalChild(c.ChangedArgs.NewValue);

            // Only a non-null value is wired up. Its PropertyChanged goes to the context's
            // RoutePropertyChanged handler, then the border is applied and the environment
            // updated.
            if (br != null)
            {
                br.PropertyChanged += c.RoutePropertyChanged;
                c.Owner.ApplyViewportBorder();

                c.Owner.UpdateEnvironment();
                // Without AutoRefresh the control is not invalidated here.
                if (c.Owner.AutoRefresh)
                {
                    c.Owner.Invalidate();
                }
            }
        }

        /// <summary>
        /// Handles the routed event. Its source must be an Environment, since the cast throws
        /// otherwise. A null source does nothing; any other source is forwarded to
        /// OnRefreshRequested.
        /// </summary>
        static void OnBorderSettingsChanged(object sender, UIRoutedEventArgs args)
        {
            var env = (Environment)((RoutedEventArgs)args).Source;
            env?.OnRefreshRequested(sender, args);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Backface color, shared by all viewports.
        /// </summary>
        [Category("Environment")]
        [Description("Backface color, shared by all viewports.")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal BackfaceSettings Backface
        {
            set { BackfaceOptions = value; UpdateEnvironment(); }
            get { return BackfaceOptions; }
        }

        /// <summary>
        /// Color of selected entities, shared by all viewports.
        /// </summary>
        [Description("Color of selected entities, shared by all viewports.")]
        [Category("Environment - Selection")]
        public Color SelectionColor
        {
            get { return (Color)GetValue(SelectionColorProperty); }
            set { SetCurrentValue(SelectionColorProperty, value); }
        }

        /// <summary>
        /// The new color is written to frameColor first, and only then is its alpha checked. Any
        /// alpha below 255 (e.g. A = 200) raises an EyeshotException with a looked-up message, so
        /// only fully opaque colors reach the invalidate step.
        /// </summary>
        static void OnSelectionColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var env = (Environment)sender;
            var color = (System.Drawing.Color)args.NewValue;
                
            env.frameColor = color;
                
            if (env.frameColor.A < 255)
            {
                throw (new EyeshotException(StringResolver.Lookup(965888190)));
            }
            if (env.AutoRefresh)
            {
                env.Invalidate();
            }
        }

        /// <summary>
        /// The default, OrangeRed, is fully opaque and so passes the alpha check in
        /// OnSelectionColorChanged.
        /// </summary>
        static Color DefaultSelectionColor() => Color.OrangeRed;

        /// <summary>
        /// Color of dynamic selection, shared by all viewports.
        /// </summary>
        [Category("Environment - Selection")]
        [Description("Color of dynamic selection, shared by all viewports.")]
        public Color SelectionColorDynamic
        {
            get { return (Color)GetValue(SelectionColorDynamicProperty); }
            set { SetCurrentValue(SelectionColorDynamicProperty, value); }
        }

        /// <summary>
        /// Works the same way as the selection color, but the value lands in highlightColor. An
        /// alpha below 255 is again rejected only after the field has been written.
        /// </summary>
        static void OnSelectionColorDynamicChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var env = (Environment)sender;
            var color = (System.Drawing.Color)args.NewValue;
            env.highlightColor = color;
            if (env.highlightColor.A < 255)
            {
                throw (new EyeshotException(StringResolver.Lookup(965888148)));
            }
            if (env.AutoRefresh)
            {
                env.Invalidate();
            }
        }

        /// <summary>
        /// The line weight scale factor for selected entities, shared by all viewports.
        /// </summary>
        [Category("Environment - Selection")]
        [Description("The line weight scale factor for selected entities, shared by all viewports.")]
        public float SelectionLineWeightScaleFactor
        {
            get { return (float)GetValue(SelectionLineWeightScaleFactorProperty); }
            set { SetCurrentValue(SelectionLineWeightScaleFactorProperty, value); }
        }

        /// <summary>
        /// The factor is written to pointSize and then checked: zero or negative values (e.g. 0f or
        /// -1.5f) raise an EyeshotException. Positive values trigger a repaint when AutoRefresh is
        /// on.
        /// </summary>
        static void OnSelectionLineWeightScaleFactorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var env = (Environment)sender;
            var factor = (float)args.NewValue;
            env.pointSize = factor;
            if (factor <= 0f)
            {
                throw (new EyeshotException(StringResolver.Lookup(965888066)));
            }
            if (env.AutoRefresh)
            {
                env.Invalidate();
            }
        }

        /// <summary>
        /// Display Settings for Wireframe mode, shared by all viewports.
        /// </summary>
        [Description("Display Settings for Wireframe mode, shared by all viewports.")]
        [Category("Environment - Display Settings")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DisplayModeSettings WireframeSettings2
        {
            // Each display-mode wrapper assigns the underlying settings object and then calls
            // UpdateEnvironment; the getter returns that same object.
            set { WireframeSettings = value; UpdateEnvironment(); }
            get { return WireframeSettings; }
        }

        /// <summary>
        /// Factories that return a fresh default settings object, one per display mode; each call
        /// builds a new instance.
        /// </summary>
        internal static DisplayModeSettings CreateWireframeSettings() => new DisplayModeSettings();
        internal static DisplayModeSettingsShaded CreateShadedSettings() => new DisplayModeSettingsShaded();
        internal static DisplayModeSettingsFlat CreateFlatSettings() => new DisplayModeSettingsFlat();

        /// <summary>
        /// Display Settings for Shaded mode, shared by all viewports.
        /// </summary>
        [Category("Environment - Display Settings")]
        [Description("Display Settings for Shaded mode, shared by all viewports.")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DisplayModeSettingsShaded ShadedSettings2
        {
            set { ShadedSettings = value; UpdateEnvironment(); }
            get { return ShadedSettings; }
        }

        /// <summary>
        /// Display Settings for Flat mode, shared by all viewports.
        /// </summary>
        [Category("Environment - Display Settings")]
        [Description("Display Settings for Flat mode, shared by all viewports.")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DisplayModeSettingsFlat FlatSettings2
        {
            set { FlatSettings = value; UpdateEnvironment(); }
            get { return FlatSettings; }
        }

        internal static DisplayModeSettingsRendered CreateRenderedSettings() => new DisplayModeSettingsRendered();
        /// <summary>
        /// Display Settings for Rendered mode, shared by all viewports.
        /// </summary>
        [Category("Environment - Display Settings")]
        [Description("Display Settings for Rendered mode, shared by all viewports.")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DisplayModeSettingsRendered RenderedSettings2
        {
            set { RenderedSettings = value; UpdateEnvironment(); }
            get { return RenderedSettings; }
        }

        /// <summary>
        /// Coordinate system orientation mode.
        /// </summary>
        [Category("Environment")]
        [Description("Coordinate system orientation mode.")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal orientationType CoordinateSystemOrientation
        {
            get { return orientation; }
            set
            {
                // changed is captured before the field is overwritten. It gates the camera
                // rotation and the viewport callbacks below, so assigning the same value again
                // skips both.
                bool changed = orientation != value;
                orientation = value;

                // With no viewports the new orientation is stored but nothing else runs, including
                // UpdateEnvironment.
                if (Viewports2.Count == 0)
                    return;

                // Planar reflections are refreshed on every assignment that gets this far, changed
                // or not, but only when a render context exists and supports shaders.
                if (renderContext != null && renderContext.ShadersSupported)
                {
                    RefreshPlanarReflections();
                }

                // In design mode only, a change of orientation rotates every viewport camera by 90
                // degrees about the X axis. The angle is +90 when switching to RightHanded and -90
                // for any other value, and the quaternion multiplies the existing rotation from
                // the left.
                if (IsDesignMode() && changed)
                {
                    Quaternion diff;
                    if (orientation == orientationType.RightHanded)
                    {
                        diff = new Quaternion(Vector3D.AxisX, 90);
                    }
                    else
                    {
                        diff = new Quaternion(Vector3D.AxisX, -90);
                    }

                    foreach (Viewport v in Viewports2)
                        v.Camera.Rotation = diff * v.Camera.Rotation;
                }

                // The bounding box is updated before the viewports are notified, on every
                // assignment that reached this point.
                UpdateRendererBoundingBox();

                foreach (Viewport v in Viewports2)
                {
                    // Each viewport's coordinateSystemChanged callback is invoked only when it is
                    // set, the orientation actually changed and a render context exists. It
                    // receives new CompileParams for this environment and RegenParams for its
                    // entities.
                    if (v.coordinateSystemChanged != null && changed && renderContext != null)
                    {
                        v.coordinateSystemChanged(v, new CompileParams(this), new RegenParams(Entities), CoordinateSystemOrientation);
                    }
                }

                // Outside design mode this setter never calls UpdateEnvironment.
                if (IsDesignMode())
                {
                    UpdateEnvironment();
                }
            }
        }

        /// <summary>
        /// Frame per second rate text visibility status.
        /// </summary>
        [Category("Environment")]
        [Description("Frame per second rate text visibility status.")]
        public bool ShowFps
        {
            // The FPS flag is kept in isFitToViewport. GetShowFps and HideFps use the same field,
            // and both this setter and HideFps call UpdateEnvironment.
            get { return isFitToViewport; }
            set
            {
                isFitToViewport = value;
                UpdateEnvironment();
            }
        }

        bool GetShowFps() => isFitToViewport;

        internal void HideFps()
        {
            isFitToViewport = false;
            UpdateEnvironment();
        }

        /// <summary>
        /// Linear units are read from and written to CurrentBlock, so they follow whichever block
        /// is current at the time of the call.
        /// </summary>
        internal linearUnitsType GetLinearUnits() => CurrentBlock.Units;
        internal void SetLinearUnits(linearUnitsType value)
        {
            CurrentBlock.Units = value;
        }

        /// <summary>
        /// The scale factor is held in fontScale; setting it calls neither UpdateEnvironment nor
        /// Invalidate.
        /// </summary>
        internal float GetScaleFactor() => fontScale;
        internal void SetScaleFactor(float value)
        {
            fontScale = value;
        }

        /// <summary>
        /// Wait cursor mode. Controls if and when the wait cursor is displayed.
        /// </summary>
        [Category("Environment")]
        [Description("Wait cursor mode. Controls if and when the wait cursor is displayed.")]
        public waitCursorType WaitCursorMode
        {
            set => waitCursor = value;
            get => waitCursor;
        }

        /// <summary>
        /// Returns true whenever the mode differs from RegenAndBoundingBox, the value that
        /// ResetWaitCursorMode restores.
        /// </summary>
        bool IsWaitCursorEnabled() => waitCursor != waitCursorType.RegenAndBoundingBox;
        internal void ResetWaitCursorMode()
        {
            waitCursor = waitCursorType.RegenAndBoundingBox;
        }

        /// <summary>
        /// If true, OpenGL accelerated hardware modes are requested during viewport initialization. 
        /// Set to false if the OpenGL hardware acceleration causes display problems.
        /// </summary>
        [Category("Environment - Initialization")]
        [Description("If true, OpenGL accelerated hardware modes are requested during viewport initialization. Set to false if the OpenGL hardware acceleration causes display problems.")]
        public bool AskForHardwareAcceleration
        {
            set => ControlData.askForHwAcc = value; get => ControlData.askForHwAcc;
        }

        /// <summary>
        /// True when the stored flag differs from the default of true, i.e. when the hardware
        /// acceleration request has been turned off.
        /// </summary>
        bool IsHardwareAccelerationChanged() => ControlData.askForHwAcc != DefaultHardwareAcceleration();
        internal void ResetHardwareAcceleration()
        {
            ControlData.askForHwAcc = DefaultHardwareAcceleration();
        }

        static bool DefaultHardwareAcceleration() => true;

        /// <summary>
        /// Asks for the Direct3D feature level 9_3.
        /// </summary>
        [Category("Environment - Initialization")]
        [Description("Asks for the Direct3D feature level 9_3.")]
        public bool AskForDirect3DLevel9_3
        {
            set => ControlData.askForLevel9_3 = value; 
            get => ControlData.askForLevel9_3;
        }

        /// <summary>
        /// Reports the stored flag. ResetLevel93Request restores false, so true means the level was
        /// requested.
        /// </summary>
        bool IsLevel93Requested() => ControlData.askForLevel9_3;
        internal void ResetLevel93Request()
        {
            ControlData.askForLevel9_3 = false;
        }

        /// <summary>
        /// If true, Full Screen Anti-Aliasing modes are requested during viewport initialization. The number of samples can be set with the AntiAliasingSamples property.
        /// </summary>
        [Category("Environment - Initialization")]
        [Description("If true, Full Screen Anti-Aliasing modes are requested during viewport initialization. The number of samples can be set with the AntiAliasingSamples property.")]
        public bool AskForAntiAliasing
        {
            set => ControlData.askForAntiAliasing = value; 
            get => ControlData.askForAntiAliasing;
        }

        /// <summary>
        /// Like the level 9_3 flag, the anti-aliasing request defaults to false and reads true only
        /// after it has been requested.
        /// </summary>
        bool IsAntiAliasingRequested() => ControlData.askForAntiAliasing;
        internal void ResetAntiAliasingRequest()
        {
            ControlData.askForAntiAliasing = false;
        }

        /// <summary>
        /// Gets or sets a value indicating if full screen anti-aliasing is enabled. Available only if AskForAntiAliasing property is set to true in the constructor.
        /// </summary>
        [Category("Environment")]
        [Description("Gets or sets a value indicating if full screen anti-aliasing is enabled. Available only if AskForAntiAliasing property is set to true in the constructor.")]
        public bool AntiAliasing 
        {
            // The flag is stored first. With a live render context, antialiasing is updated and
            // RaiseResize is called, and UpdateEnvironment runs in every case. Before a context
            // exists the value is only stored and the environment updated.
            set
            {
                ControlData.AntiAliasing = value;

                if(renderContext != null)
                {
                    renderContext.UpdateAntialiasing();
                    RaiseResize();
                }

                UpdateEnvironment();
            }
            get => ControlData.AntiAliasing;
        }

#pragma warning disable 0612, 0618
        bool IsAntiAliasingEnabled() => AntiAliasing;
#pragma warning restore 0612, 0618

        /// <summary>
        /// Goes through the AntiAliasing setter, so the render context is updated when present;
        /// UpdateEnvironment then runs once more here.
        /// </summary>
        internal void DisableAntiAliasing()
        {
            AntiAliasing = false;
            UpdateEnvironment();
        }

        /// <summary>
        /// Gets or sets the number of desired samples for Full Screen Anti-Aliasing. The Full Screen Anti-alasing can be set with the AskForAntiAliasing property.
        /// </summary>
        [Category("Environment - Initialization")]
        [Description("Gets or sets the number of desired samples for Full Screen Anti-Aliasing. The Full Screen Anti-alasing can be set with the AskForAntiAliasing property.")]
        public antialiasingSamplesNumberType AntiAliasingSamples
        {
            set => ControlData.antialiasingSamples = value;
            get => ControlData.antialiasingSamples;
        }

        /// <summary>
        /// Four samples is the default. This check reports a change for any other value, and
        /// ResetAntiAliasingSamples sets it back.
        /// </summary>
        bool IsAntiAliasingSamplesChanged() => AntiAliasingSamples != antialiasingSamplesNumberType._4;

        void ResetAntiAliasingSamples()
        {
            AntiAliasingSamples = antialiasingSamplesNumberType._4;
        }

        #region OpenGL properties
        /// <summary>
        /// The company responsible for this GL implementation. This name does not change from release to release.
        /// </summary>
        [Category("Environment - OpenGL")]
        [Description("The company responsible for this GL implementation. This name does not change from release to release.")]
        public string RendererVendor
        {
            get 
            { 
                // Direct3D contexts report an empty vendor; any other context is cast to
                // OglRenderContext. renderContext must already exist, because it is read with no
                // null check.
                if(renderContext.IsDirect3D)
                    return string.Empty;

                return ((OglRenderContext)renderContext).OpenglVendor;
            }
        }

        /// <summary>
        /// Gets the shading language version.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Version ShadingLanguageVersion
        {
            get 
            {
                // On Direct3D an empty Version (0.0) is returned instead of a shading-language
                // version.
                if (renderContext.IsDirect3D)
                    return new Version();

                return ((OglRenderContext)renderContext).ShadingLanguageVersion; 
            }
        }

        /// <summary>
        /// OpenGL extensions.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string OpenglExtensions
        {
            get 
            {
                // Direct3D gives an empty string; otherwise the extension list comes from the
                // OpenGL context.
                if (renderContext.IsDirect3D)
                    return string.Empty;

                return ((OglRenderContext)renderContext).OpenglExtensions; 
            }
        }

        /// <summary>
        /// The maximum texture size allowed on current OpenGL implementation (in pixel).
        /// </summary>
        [Category("Environment - Graphics")]
        [Description("The maximum texture size allowed on current OpenGL implementation (in pixel).")]
        public int MaxTextureSize
        {
            // Queried from the render context on every read; nothing is cached here.
            get { return renderContext.MaxTextureSize(); }
        }

        /// <summary>
        /// Name of the renderer. This name is typically specific to a particular configuration of a hardware platform. It does not change from release to release.
        /// </summary>
        [Category("Environment - Graphics")]
        [Description("Name of the renderer. This name is typically specific to a particular configuration of a hardware platform. It does not change from release to release.")]
        public string RendererName
        {
            // Trailing NUL characters are stripped, so a name padded with NULs comes back without
            // them.
            get { return renderContext.RendererName.TrimEnd('\0'); }
        }

        /// <summary>
        /// Renderer version.
        /// </summary>
        [Category("Environment - Graphics")]
        [Description("Renderer version.")]
        public Version RendererVersion
        {
            get { return renderContext.RendererVersion; }
        }
        #endregion

        /// <summary>
        /// Gets or sets the maximum number of pattern repetitions allowed between two vertices of a curve.
        /// </summary>
        [Category("Environment - Performance")]
        [Description("Gets or sets the maximum number of pattern repetitions allowed between two vertices of a curve.")]
        public int MaxPatternRepetitions
        {
            // The limit is stored in pendingRedrawCount. 1000 is the default that the change check
            // and reset below compare against and restore.
            set => pendingRedrawCount = value;
            get => pendingRedrawCount;
        }

        bool IsMaxPatternRepetitionsChanged() => MaxPatternRepetitions != DefaultMaxPatternRepetitions();
        internal void ResetMaxPatternRepetitions()
        {
            MaxPatternRepetitions = DefaultMaxPatternRepetitions();
        }

        static int DefaultMaxPatternRepetitions() => 1000;

        /// <summary>
        /// Gets or sets the modality used by IsInFrustum() method.
        /// </summary>
        [Category("Environment - Performance")]
        [Description("Gets or sets the modality used by IsInFrustum() method.")]
        public Camera.perspectiveFitType IsInFrustumMode
        {
            // Stored in perspectiveFit. Quick is the default that ResetInFrustumMode restores and
            // IsInFrustumModeChanged compares against.
            set => perspectiveFit = value; 
            get => perspectiveFit;
        }

        bool IsInFrustumModeChanged() => perspectiveFit != Camera.perspectiveFitType.Quick;
        internal void ResetInFrustumMode()
        {
            perspectiveFit = Camera.perspectiveFitType.Quick;
        }
        #endregion

        #region Default color and hidden lines

        internal Color GetDefaultColor() => (Color)GetValue(DefaultColorProperty);
        internal void SetDefaultColor(Color value) => SetCurrentValue(DefaultColorProperty, value);

        /// <summary>
        /// Unlike the selection colors, no alpha check is made here. Any color is accepted, written
        /// to gridColor, and repainted when AutoRefresh is on.
        /// </summary>
        static void OnDefaultColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var e = (Environment)sender;
            var t = (Color)args.NewValue;
            e.gridColor = t;
            if (e.AutoRefresh)
            {
                e.Invalidate();
            }
        }

        /// <summary>
        /// Hidden Lines settings.
        /// </summary>
        [Description("Hidden Lines settings.")]
        [Category("Environment - Display Settings")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal HiddenLinesSettings HiddenLines2
        {
            set
            {
                HiddenLines = value;
                // UI elements are recompiled only when a render context exists; UpdateEnvironment
                // runs in either case.
                if (renderContext != null)
                {
                    CompileUserInterfaceElements(); // recompile
                }
                UpdateEnvironment();
            }
            get { return HiddenLines; }
        }

        internal static HiddenLinesSettings CreateHiddenLinesSettings() => new HiddenLinesSettings();
        #endregion

        #region Progress bar

        /// <summary>
        /// Progress bar settings.
        /// </summary>
        [Description("Progress bar settings.")]
        [Category("Environment - User Interface")]
        public ProgressBar ProgressBar
        {
            // Replacing the bar takes these steps: the old bar leaves the logical tree, the new
            // one joins it and becomes the field, then gets this environment as parent and is told
            // of the parent change. A null value fails at the ParentEnvironment assignment.
            set 
            {
                // Remove outer old one
                if (progressBar != null)
                {
                    RemoveLogicalChild(progressBar);
                }

                AddLogicalChild(value);                         // outer            
                progressBar = value;
                progressBar.ParentEnvironment = this;
                progressBar.OnParentChanged(this, null);    // inner
                UpdateEnvironment();     
            }
            get { return progressBar; }
        }

        /// <summary>
        /// Requires progressBar to be set, either by the ProgressBar setter or by
        /// CreateProgressIndicator.
        /// </summary>
        bool IsProgressIndicatorActive() => progressBar.IsRunning();

        /// <summary>
        /// Builds a default bar with this environment as its parent. Unlike the ProgressBar setter,
        /// it neither adds the bar as a logical child nor calls OnParentChanged.
        /// </summary>
        void CreateProgressIndicator()
        {
            progressBar = new ProgressBar();
            progressBar.ParentEnvironment = this;
            UpdateEnvironment();
        }
        #endregion

        #region Normals
        /// <summary>
        /// Gets or sets a value indicating whether to render normals.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowNormals
		{
			// ShowNormals reads and writes DrawContrastWireframe directly, with no refresh call of
			// its own.
			get { return DrawContrastWireframe; }
			set { DrawContrastWireframe = value; }
		}

        /// <summary>
        /// Read-only and hidden from the property grid; returns the fps field as it stands.
        /// </summary>
        [Browsable(false)]
        public float FramesPerSecond => fps;
        #endregion
        #region Text and textures
        #region Text drawing
        /// <summary>
        ///  Draws a text bitmap with transparent background
        /// </summary>
        /// <param name="x">Text bitmap x</param>
        /// <param name="y">Text bitmap y</param>
        /// <param name="text">text</param>
        /// <param name="textFont">text font</param>
        /// <param name="textColor">text color</param>
        /// <param name="textAlign">text alignment</param>
        protected internal Size DrawText(int x, int y, string text, System.Drawing.Font textFont, System.Drawing.Color textColor, System.Drawing.ContentAlignment textAlign)
        {
            // Color.Empty as the fill has alpha 0, which sends GetTextImage down the
            // transparent-background path when trimming. A text color whose ARGB is also 0 would
            // be rejected there.
            return DrawText(x, y, text, textFont, textColor, System.Drawing.Color.Empty, textAlign);
        }

        /// <summary>
        /// Draws a text bitmap with background
        /// </summary>
        /// <param name="x">Text bitmap x</param>
        /// <param name="y">Text bitmap y</param>
        /// <param name="text">text</param>
        /// <param name="textFont">text font</param>
        /// <param name="textColor">text color</param>
        /// <param name="fillColor">text background fill color</param>
        /// <param name="textAlign">text alignment</param>
        protected internal Size DrawText(int x, int y, string text, System.Drawing.Font textFont, System.Drawing.Color textColor, System.Drawing.Color fillColor, System.Drawing.ContentAlignment textAlign)
        {
            // Rotate180FlipX is the orientation passed on for the bitmap when no rotate/flip is
            // given.
            return DrawText(x, y, text, textFont, textColor, fillColor, textAlign, System.Drawing.RotateFlipType.Rotate180FlipX);
        }

        /// <summary>
        /// Draws a text bitmap with background
        /// </summary>
        /// <param name="x">Text bitmap x</param>
        /// <param name="y">Text bitmap y</param>
        /// <param name="text">text</param>
        /// <param name="textFont">text font</param>
        /// <param name="textColor">text color</param>
        /// <param name="fillColor">text background fill color</param>
        /// <param name="textAlign">text alignment</param>
        /// <param name="rotateFlip">rotate/flip</param>
        protected internal Size DrawText(int x, int y, string text, System.Drawing.Font textFont, System.Drawing.Color textColor, System.Drawing.Color fillColor, System.Drawing.ContentAlignment textAlign, System.Drawing.RotateFlipType rotateFlip)
        {
            // Only the size of the drawn rectangle is returned; its position is discarded.
            Rectangle rect;
            RenderTextToRectangle(x, y, text, textFont, textColor, fillColor, textAlign, rotateFlip, out rect);
            return rect.Size;
        }

        internal void RenderTextToRectangle(int x, int y, string text, Font font, Color textColor, Color fillColor, ContentAlignment textAlign, RotateFlipType rotateFlip, out Rectangle rect)
        {
            // The text bitmap is drawn at once and disposed right after. The texture made from it
            // is disposed inside RenderTextureAt, so neither outlives this call.
            var image = GetTextImage(text, font, textColor, fillColor, textAlign, rotateFlip);
            RenderTextureAt(image, x, y, textAlign, out rect); 
            image.Dispose();
        }

        void RenderTextureAt(Bitmap bitmap, int x, int y, ContentAlignment align, out Rectangle rect)
        {
            // create texture
            var texture = renderContext.CreateTexture2D(bitmap, textureFilteringFunctionType.Nearest,
                textureFilteringFunctionType.Nearest, false, true, true, true);

            renderContext.PushShader();
            renderContext.PushBlendState();
            RenderTexture(renderContext, texture, x, y, align, false, true, out rect);
            renderContext.PopBlendState();
            renderContext.PopShader();

            texture.Dispose();
        }

        #region Text Helpers
        /// <summary>
        /// Gets a bitmap with text 
        /// </summary>
        protected Bitmap GetTextImage(string text, Font font, Color color, Color fillColor, ContentAlignment textAlign, RotateFlipType rotateFlip, bool antialias = true)
		{
            // Trimming tells text from background by comparing pixels with the fill color. Text
            // and fill with the same ARGB could not be told apart, so that case raises an
            // EyeshotException.
            if (color.ToArgb() == fillColor.ToArgb())
            {
                throw (new EyeshotException(StringResolver.Lookup(965889018)));
            }
			
            var b = CreateTextBitmap(text, font, color, fillColor, GetControlHandle(), rotateFlip, antialias, false, default(Color));
            // Trimming runs when the fill is at least partly visible (A > 0) or the alignment is
            // not one of the three Left alignments. Left-aligned text on a transparent fill keeps
            // its full bitmap width. E.g. TopCenter with Color.Empty is trimmed; TopLeft with
            // Color.Empty is not.
            if (fillColor.A > 0 || (textAlign != ContentAlignment.BottomLeft && textAlign != ContentAlignment.MiddleLeft && textAlign != ContentAlignment.TopLeft))
                TrimTextImageRight(ref b, fillColor);
			return b;
		}

		static void CropTextImage(ref Bitmap bitmap, Color fillColor)
        {
            int rowWidth;
            int stride;
            var pixels = GetBitmapPixels(bitmap, out rowWidth, out stride);

            var rowStart = 0;
            var right = 0;
            var left = rowWidth;

            if (fillColor.A == 0)
            {
                for (var row = 0; row < bitmap.Height; ++row)
                {
                    var index = rowStart + 3;
                    for (var x = 0; x < rowWidth; x += 4)
                    {
                        if (pixels[index] != 0)
                        {
                            if (x > right)
                                right = x;
                            if (x < left)
                                left = x;
                        }
                        index += 4;
                    }
                    rowStart += stride;
                }
            }
            else
            {
                for (var row = 0; row < bitmap.Height; ++row)
                {
                    var index = rowStart;
                    for (var x = 0; x < rowWidth; x += 4)
                    {
                        var blue = pixels[index];
                        var green = pixels[index + 1];
                        var red = pixels[index + 2];
                        var alpha = pixels[index + 3];
                        if (red != fillColor.R || green != fillColor.G || blue != fillColor.B || alpha != fillColor.A)
                        {
                            if (x > right)
                                right = x;
                            if (x < left)
                                left = x;
                        }
                        index += 4;
                    }
                    rowStart += stride;
                }
            }
            left /= 4;
            right /= 4;
            left--;
            right++;

            if ((right > 0 && right < bitmap.Width) || (left > 0 && left < bitmap.Width))
            {
                var cropped = new Bitmap(right - left, bitmap.Height, bitmap.PixelFormat);
                var graphics = System.Drawing.Graphics.FromImage(cropped);

                graphics.DrawImage(bitmap, -left, 0);
                graphics.Dispose();
                bitmap.Dispose();
                bitmap = cropped;
            }
        }

		/// <summary>
		/// Cuts away the bitmap's blank right margin. It scans every row for the right-most pixel
		/// that differs from the background, converts that byte offset to a column and adds a
		/// margin of one sixth of the height. E.g. a 100x30 bitmap whose last inked pixel is column
		/// 40 (byte offset 160) gives 160/4 = 40, plus 30/6 = 5, so a 45-pixel-wide copy replaces
		/// it.
		/// </summary>
		void TrimTextImageRight(ref Bitmap bitmap, Color fillColor)
        {
			int rowStart = 0;
			int index;
			int row;
			var pixels = GetBitmapPixels(bitmap, out int rowWidth, out int stride);

			var right = 0;

			var x = 0;
			// With a transparent fill only the alpha byte, offset 3 in each 4-byte pixel, is
			// checked, and any nonzero alpha counts as text.
			if (fillColor.A == 0)
			{
				for (row = 0; row < bitmap.Height; ++row)
				{
					index = rowStart + 3;
					for (x = 0; x < rowWidth; x += 4)
					{
                        if (pixels[index] != 0 && x > right)
                        {
                            right = x;
                        }
                        
                        index += 4;
                    }
					rowStart += stride;
				}
			}
			else
			{
                // With a visible fill, a pixel counts as text when any of its four channels
                // differs from the fill color. Bytes are read in blue, green, red, alpha order,
                // which is the in-memory layout of 32bpp ARGB.
                for (row = 0; row < bitmap.Height; ++row)
                {
                    index = rowStart;
                    for(x = 0; x < rowWidth; x+= 4)
                    {
                        byte blue = pixels[index], green = pixels[index + 1], red = pixels[index + 2], alpha = pixels[index + 3];
				
                        if (red != fillColor.R || green != fillColor.G || blue != fillColor.B || alpha != fillColor.A)
                            if (x > right)
                                right = x;
                        index += 4;
                    }
                    rowStart += stride;
                }
			}
			// x was stepped in bytes, so dividing by 4 turns the offset into a pixel column before
			// the margin is added.
			right /= 4;
			right += bitmap.Height/6;

			// The original is kept when the result is 0 or not narrower than the bitmap. Otherwise
			// the left part is copied into a new bitmap of the same height and format, and the
			// original is disposed and replaced through the ref parameter.
			if (right > 0 && right < bitmap.Width)
			{
				var trimmed = new Bitmap(right, bitmap.Height, bitmap.PixelFormat);
				var graphics = System.Drawing.Graphics.FromImage(trimmed);

				graphics.DrawImage(bitmap, 0, 0);
				graphics.Dispose();
				bitmap.Dispose();
				bitmap = trimmed;
			}
		}

		/// <summary>
		/// Copies the bitmap's pixels into a managed array so they can be scanned after the lock is
		/// released. rowWidth is the number of meaningful bytes per row, capped at Stride; stride
		/// is the row pitch to step by. E.g. a row 10 pixels wide gives rowWidth 40.
		/// </summary>
		private static byte[] GetBitmapPixels(Bitmap bitmap, out int rowWidth, out int stride)
        {
            var region = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            // Locking as Format32bppArgb yields four bytes per pixel whatever the bitmap's own
            // format, which both scanning loops rely on.
            var locker = bitmap.LockBits(region, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			int numbytes = locker.Stride * locker.Height;
			var bytes = new byte[numbytes];
			IntPtr ptr = locker.Scan0;
			rowWidth = Math.Min(locker.Stride, bitmap.Width * 4);
			Marshal.Copy(ptr, bytes, 0, numbytes);
			stride = locker.Stride;
			// The lock is released before returning; the array is a copy, so later writes to it do
			// not touch the bitmap.
			bitmap.UnlockBits(locker);
			return bytes;
		}
        #endregion

        /// <summary>
        /// Draws a bitmap as a texture
        /// </summary>
        internal void DrawBitmapTexture(int x, int y, Bitmap bitmap, ContentAlignment align, bool isAnimated, bool keepRatio)
        {
            // Bitmaps use linear filtering, unlike text, and isAnimated is passed through to the
            // texture.
            var texture = renderContext.CreateTexture2D(bitmap, textureFilteringFunctionType.Linear,
                textureFilteringFunctionType.Linear, true, isAnimated, true, true);

            Rectangle r;
            RenderTexture(renderContext, texture, x, y, align, false, true, out r);

            // The texture is created and disposed within this call, so every draw uploads the
            // bitmap again.
            texture.Dispose();
        }

        /// <summary>
        /// Draws a texture
        /// </summary>
        /// <param name="texture">Texture to draw</param>
        /// <param name="x">X position</param>
        /// <param name="y">Y position</param>
        /// <param name="align">Alignment</param>
        /// <param name="flipY">Flip Y</param>
        protected void DrawTexture(TextureBase texture, int x, int y, ContentAlignment align, bool flipY = false)
        {
            Rectangle r;
            // Draws a caller-owned texture with blending on; the texture is not disposed here.
            RenderTexture(renderContext, texture, x, y, align, flipY, true, out r);
        }

        /// <summary>
        /// Draws the texture as one screen quad. The drawn size is the smaller of the bitmap and
        /// texture sizes in each direction, positioned around (x, y) by AlignTextPosition. Texture
        /// coordinates cover only the bitmap's share of the texture: e.g. a 100x30 bitmap in a
        /// 128x32 texture gives u up to 100/128 = 0.78125 and v up to 30/32 = 0.9375.
        /// </summary>
        internal static void RenderTexture(RenderContextBase context, TextureBase texture, int x, int y, ContentAlignment align, bool flipY, bool blend, out Rectangle rect)
        {
            var bitmapSize = texture.BitmapSize;
            var width = bitmapSize.Width > texture.Size.Width ? texture.Size.Width : bitmapSize.Width;

            var r = new Size(width, Math.Min(bitmapSize.Height, texture.Size.Height));

            float posX, posY;

            AlignTextPosition(context, x, y, r.Width, r.Height, align, out posX, out posY);

            //
            // DRAW
            //
            context.SetShader(shaderType.Basic2D, null, false);
            // Blending is switched on only when blend is true. Callers that must keep their own
            // state wrap this method in push/pop, as RenderTextureAt does.
            if (blend)
                context.SetState(blendStateType.AlphaBlend);

            // coordinates
            var size1 = texture.BitmapSize;
            float bitmapWidth = size1.Width;
            size1 = texture.Size;
            var num = bitmapWidth / (float)size1.Width;
            size1 = texture.BitmapSize;
            float bitmapHeight = size1.Height;
            size1 = texture.Size;
            var num2 = bitmapHeight / (float)size1.Height;
            float top = 0.0f, bottom = num2;
            // flipY swaps the v coordinates of the top and bottom edges, mirroring the image
            // vertically.
            if (flipY)
            {
                top = num2;
                bottom = 0.0f;
            }

            context.DrawQuadWithTextures(texture, new float[] { 0.0f, top, num, top, num, bottom, 0.0f, bottom }, (byte)255, new RectangleF(posX, posY, r.Width, r.Height), 0, false);

            // The reported rectangle truncates the float position toward zero, so its origin can
            // sit up to a pixel from where the quad was drawn.
            rect = new Rectangle((int)posX, (int)posY, r.Width, r.Height);
        }
        #endregion
		#endregion
	}
}
