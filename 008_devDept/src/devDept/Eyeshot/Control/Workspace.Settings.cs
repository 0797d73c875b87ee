/*
 * Holds the workspace-wide display, selection, initialization and renderer settings, and the
 * multi-pass shadow drawing. Dependency-property change callbacks copy the new value into the
 * matching settings object (border, selection, ambient occlusion) and then redraw or invalidate.
 * Plain properties store into settings fields and call RequestRedraw. Renderer queries branch on
 * Direct3D versus OpenGL. The shadow code either draws with fixed-function calls or runs shader
 * passes, per split and per light. Along the way it temporarily changes shared state on the render
 * context, the camera's near and far planes and RenderedDisplaySettings.EnvironmentMapping, and
 * restores that state when the passes end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using WinForm = System.Windows.Forms;
using Color4 = devDept.Graphics.Color4;
using Mesh = devDept.Eyeshot.Entities.Mesh;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Linq;
using Vertex = devDept.Eyeshot.Entities.Vertex;
using System.Reflection.Emit;
using System.Windows.Controls;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// Common Workspace class holding viewports, entities and internal OpenGL and WPF controls.
    /// </summary>
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        /// <summary>
        /// Runs before drawing in the given display mode and prepares only the work that no
        /// viewport's own display mode already covers.
        /// </summary>
        internal void PreProcessDisplayMode(displayType mode)
        {
            // The semi-transparent preprocessing runs only when all three conditions hold: no
            // viewport already needs that pass, AccurateTransparency is on, and the requested mode
            // needs it.
            if (!AnyViewportSemiTransparent() && this.AccurateTransparency && this.RequiresSemiTransparentPass(mode))
            {
                this.ProcessSemiTransparent();
            }

            // Silhouettes are preprocessed over all workspace entities, with no parent chain and
            // the workspace blocks, only when HiddenLines is requested and no viewport is already
            // in that mode.
            if (!this.AnyViewportUsesHiddenLines() && mode == displayType.HiddenLines)
            {
                devDept.Eyeshot.HiddenLinesView.PreProcessSilhouettesForDraw(this.Entities, new PreProcessSilhouettesParams() { Parents = null, Blocks = this.Blocks });
            }
        }

        /// <summary>
        /// Decides whether a mode needs the semi-transparent pass. Wireframe never does.
        /// HiddenLines does only when HiddenLinesConfig.ColorMethod is not its default value. Every
        /// other mode does, so Shaded gives true and HiddenLines with the default color method
        /// gives false.
        /// </summary>
        private bool RequiresSemiTransparentPass(displayType mode)
        {
            return mode != displayType.Wireframe && (mode != displayType.HiddenLines || this.HiddenLinesConfig.ColorMethod != default);
        }

        /// <summary>
        /// Returns at the first viewport in Viewports2 whose DisplayMode is HiddenLines, and
        /// returns false when the list is empty.
        /// </summary>
        private bool AnyViewportUsesHiddenLines()
        {
            foreach (Viewport viewport in this.Viewports2)
            {
                if (viewport.DisplayMode == displayType.HiddenLines)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Always false while AccurateTransparency is off. Otherwise it is true as soon as one
        /// viewport's display mode needs the semi-transparent pass.
        /// </summary>
        private bool AnyViewportSemiTransparent()
        {
            if (this.AccurateTransparency)
            {
                foreach (Viewport viewport in this.Viewports2)
                {
                    if (this.RequiresSemiTransparentPass(viewport.DisplayMode))
                        return true;
                }
            }

            return false;
        }

        internal BorderSettings GetViewportBorderSettings()
        {
            return (BorderSettings)GetValue(ViewportBorderProperty);
        }

        /// <summary>
        /// SetCurrentValue changes the effective value without replacing a binding or a local value
        /// already set on the property.
        /// </summary>
        internal void SetViewportBorderSettings(BorderSettings value)
        {
            SetCurrentValue(ViewportBorderProperty, value);
        }

        /// <summary>
        /// Change callback for the viewport border property. It stores the new settings in
        /// BorderOptions and moves the logical-tree child from the old object to the new one. For a
        /// non-null value it also hooks change notification, propagates the settings and redraws.
        /// </summary>
        private static void OnViewportBorderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyChangedRouter router = new PropertyChangedRouter();
            router.ChangeArgs = e;
            router.Owner = (Workspace)d;

            Workspace w = router.Owner;
            BorderSettings bs = (BorderSettings)e.NewValue;

            w.BorderOptions = bs;

            if (e.OldValue != null)
            {
                // Disconnect the old BorderSettings from the parent tree
                w.RemoveLogicalChild(e.OldValue);
            }

            // Connect the logical tree to the new BorderSettings element
            w.AddLogicalChild(e.NewValue);

            // New BorderSettings values: redraw.
            if (bs != null)
            {
                // Later edits to the BorderSettings instance reach the workspace through the
                // router, which holds this change's args and owner.
                bs.PropertyChanged += router.RaisePropertyChanged;

                w.PropagateBorderSettings();

                w.RequestRedraw();
                // RequestRedraw always runs. An immediate Invalidate follows only when AutoRefresh
                // is on and invalidation is not suspended.
                if (w.AutoRefresh && !w.suspendInvalidate)
                    w.Invalidate();
            }
        }

        /// <summary>
        /// Forwards a border settings event to OnLayoutChanged on the workspace taken from the
        /// event source. The direct cast throws if the source is a different type, so the null test
        /// only covers a missing source.
        /// </summary>
        private static void OnBorderSettingsChanged(object s, UIRoutedEventArgs e)
        {
            Workspace w = (Workspace)e.Source;

            if (w != null)
                w.OnLayoutChanged(s, e);
        }

        #region BackfaceSettings

        /// <summary>
        /// Reads and writes BackfaceOptions, and every assignment requests a redraw.
        /// </summary>
        [Description("Backface color, shared by all viewports.")]
        [Category("Workspace")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal BackfaceSettings Backface
        {
            get
            {
                return this.BackfaceOptions;
            }
            set
            {
                this.BackfaceOptions = value;
                this.RequestRedraw();
            }
        }
        #endregion

        #region AmbientOcclusion

        /// <summary>
        /// Replacing the settings drops any ambient occlusion compositing object the render context
        /// already holds, so none built under the previous settings stays in use.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AmbientOcclusionSettings AmbientOcclusion
        {
            get
            {
                return this.ambientOcclusion;
            }
            set
            {
                // Without a render context there is no compositing object to release, so only the
                // field is replaced.
                if (this.renderContext != null)
                {
                    if (this.renderContext.aoCompositing != null)
                        ((CompositingBase)this.renderContext.aoCompositing).Dispose();
                    this.renderContext.aoCompositing = null;
                }

                this.ambientOcclusion = value;

                this.RequestRedraw();
            }
        }

        [Description("Ambient Occlusion settings, shared by all viewports.")]
        [Category("Ambient Occlusion")]
        public bool EnableAmbientOcclusion
        {
            get { return (bool)GetValue(EnableAmbientOcclusionProperty); }
            set { SetCurrentValue(EnableAmbientOcclusionProperty, value); }
        }

        /// <summary>
        /// Copies the new Enabled flag into the current AmbientOcclusion settings. When those
        /// settings are null the value stays only in the dependency property and nothing is
        /// invalidated.
        /// </summary>
        private static void OnAmbientOcclusionEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var w = (Workspace)d;
            var enable = (bool)e.NewValue;

            if (w.AmbientOcclusion != null)
            {
                w.AmbientOcclusion.Enabled = enable;
                if (w.AutoRefresh)
                    w.Invalidate();
            }
        }

        #endregion

        #region Selection

        /// <summary>
        /// Assigning a new SelectionSettings object requests a redraw. The obsolete color and
        /// line-weight properties below write into whatever object this returns.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SelectionSettings Selection
        {
            get { return this.selectionSettings; }
            set { this.selectionSettings = value; this.RequestRedraw(); }
        }

        [Description("Color of selected entities, shared by all viewports.")]
        [Category("Workspace - Selection")]
        [Browsable(false)]
        [Obsolete("Use SelectionSettings Workspace.Selection instead.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Drawing.Color SelectionColor
        {
            get { return (System.Drawing.Color)GetValue(SelectionColorProperty); }
            set { SetCurrentValue(SelectionColorProperty, value); }
        }

        /// <summary>
        /// This handler and the two after it copy the dependency-property value into the current
        /// Selection object, then invalidate when AutoRefresh is on.
        /// </summary>
        private static void OnSelectionColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Workspace w = (Workspace)d;
            System.Drawing.Color cl = (System.Drawing.Color)e.NewValue;

            w.Selection.Color = cl;

            if (w.AutoRefresh)
                w.Invalidate();
        }

        [Description("Color of dynamic selection, shared by all viewports.")]
        [Category("Workspace - Selection")]
        [Browsable(false)]
        [Obsolete("Use SelectionSettings Workspace.Selection instead.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Drawing.Color SelectionColorDynamic
        {
            get { return (System.Drawing.Color)GetValue(SelectionColorDynamicProperty); }
            set { SetCurrentValue(SelectionColorDynamicProperty, value); }
        }

        private static void OnSelectionColorDynamicChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Workspace w = (Workspace)d;
            System.Drawing.Color cl = (System.Drawing.Color)e.NewValue;

            w.Selection.ColorDynamic = cl;

            if (w.AutoRefresh)
                w.Invalidate();
        }

        [Description("The line weight scale factor for selected entities, shared by all viewports.")]
        [Category("Workspace - Selection")]
        [Browsable(false)]
        [Obsolete("Use SelectionSettings Workspace.Selection instead.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float SelectionLineWeightScaleFactor
        {
            get { return (float)GetValue(SelectionLineWeightScaleFactorProperty); }
            set { SetCurrentValue(SelectionLineWeightScaleFactorProperty, value); }
        }

        private static void OnSelectionLineWeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Workspace w = (Workspace)d;
            float s = (float)e.NewValue;

            w.Selection.LineWeightScaleFactor = s;

            if (w.AutoRefresh)
                w.Invalidate();
        }

        #endregion

        #region DisplayModeSettings

        [Description("Display Settings for Wireframe mode, shared by all viewports.")]
        [Category("Workspace - Display Settings")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DisplayModeSettings WireframeDisplaySettings
        {
            get
            {
                return this.wireframeDisplayConfig;
            }
            set
            {
                this.wireframeDisplayConfig = value;
                this.RequestRedraw();
            }
        }

        /// <summary>
        /// This factory and the three like it below each return a fresh settings object with its
        /// constructor defaults. The matching internal properties store the object and request a
        /// redraw.
        /// </summary>
        internal static DisplayModeSettings CreateDisplayModeSettings()
        {
            return new DisplayModeSettings();
        }

        [Description("Display Settings for Shaded mode, shared by all viewports.")]
        [Category("Workspace - Display Settings")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DisplayModeSettingsShaded ShadedDisplaySettings
        {
            get
            {
                return this.ShadedDisplayConfig;
            }
            set
            {
                this.ShadedDisplayConfig = value;
                this.RequestRedraw();
            }
        }

        internal static DisplayModeSettingsShaded CreateShadedDisplaySettings()
        {
            return new DisplayModeSettingsShaded();
        }

        [Description("Display Settings for Flat mode, shared by all viewports.")]
        [Category("Workspace - Display Settings")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DisplayModeSettingsFlat FlatDisplaySettings
        {
            get
            {
                return this.FlatDisplayConfig;
            }
            set
            {
                this.FlatDisplayConfig = value;
                this.RequestRedraw();
            }
        }

        internal static DisplayModeSettingsFlat CreateFlatDisplaySettings()
        {
            return new DisplayModeSettingsFlat();
        }

        [Description("Display Settings for Rendered mode, shared by all viewports.")]
        [Category("Workspace - Display Settings")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DisplayModeSettingsRendered RenderedDisplaySettings
        {
            get
            {
                return this.RenderedDisplayConfig;
            }
            set
            {
                this.RenderedDisplayConfig = value;
                this.RequestRedraw();
            }
        }

        internal static DisplayModeSettingsRendered CreateRenderedDisplaySettings()
        {
            return new DisplayModeSettingsRendered();
        }

        #endregion

        /// <summary>
        /// Changing the orientation refreshes shaders, in design mode rotates each camera by 90
        /// degrees about X, updates the renderer, regenerates orientation symbols and, in design
        /// mode, fits the view.
        /// </summary>
        [Description("Coordinate system orientation mode.")]
        [Category("Workspace")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal orientationType CoordinateSystemOrientation
        {
            get
            {
                return this.orientation;
            }
            set
            {
                // Compared before the store, because the camera rotation and the symbol
                // regeneration below run only on a real change.
                bool modeChanged = (this.orientation != value);

                this.orientation = value;

                // The new value is kept even when there are no viewports yet, but none of the
                // refresh work below runs.
                if (this.Viewports2.Count == 0) // exits if control hasn't been initialized yet
                    return;

                // Shaders are refreshed only when a render context exists and supports shaders.
                if (this.renderContext != null && this.renderContext.ShadersSupported)
                    this.RefreshAllViewportShaders();

                // In design mode the cameras turn with the axes. Switching to the default
                // orientation uses +90 degrees about X, and any other value uses -90.
                if (this.IsDesignMode() && modeChanged)
                {
                    Quaternion quaternion;

                    // let's rotate the camera, otherwise the user would be troubled and confused at runtime
                    if (this.orientation == default(orientationType))
                    {
                        quaternion = new Quaternion(Vector3D.AxisX, 90);
                    }
                    else
                    {
                        quaternion = new Quaternion(Vector3D.AxisX, -90);
                    }

                    foreach (Viewport viewport in this.Viewports2)
                    {
                        // The rotation is multiplied on the left, so it is applied after each
                        // camera's existing rotation.
                        viewport.Camera.Rotation = quaternion * viewport.Camera.Rotation;
                    }
                }

                this.UpdateRenderer();

                foreach (Viewport viewport in this.Viewports2)
                {
                    // Orientation symbols are regenerated only on a real change and only when a
                    // render context exists to compile into.
                    if (viewport.orientationSymbol != null && modeChanged && this.renderContext != null)
                        viewport.orientationSymbol.Regen(viewport, new CompileParams(this), new RegenParams(this.Entities), this.CoordinateSystemOrientation);
                }

                // Zoom-fit and redraw run only in design mode, after the cameras have been
                // rotated.
                if (this.IsDesignMode())
                {
                    this.ZoomFit();
                    this.RequestRedraw();
                }
            }
        }

        /// <summary>
        /// The visibility flag is kept in IsOrientationLocked. ShouldShowFps reads that same field
        /// and DisableFps clears it, so all three stay in step.
        /// </summary>
        [Description("Frame per second rate text visibility status.")]
        [Category("Workspace")]
        public bool ShowFps
        {
            get
            {
                return this.IsOrientationLocked;
            }
            set
            {
                this.IsOrientationLocked = value;
                this.RequestRedraw();
            }
        }

        private bool ShouldShowFps()
        {
            return this.IsOrientationLocked;
        }

        internal void DisableFps()
        {
            this.IsOrientationLocked = false;
            this.RequestRedraw();
        }

        [Obsolete("Use CurrentBlock.Units instead.")]
        internal linearUnitsType Units
        {
            get
            {
                return this.drawingSettings.Units;
            }
            set
            {
                this.drawingSettings.Units = value;
            }
        }

        /// <summary>
        /// These two accessors read and write ZoomSensitivity directly and apply no range check.
        /// </summary>
        internal float GetScaleFactor2()
        {
            return this.ZoomSensitivity;
        }

        internal void SetScaleFactor(float value)
        {
            this.ZoomSensitivity = value;
        }

        [Category("Workspace")]
        [Description("Wait cursor mode. Controls if and when the wait cursor is displayed.")]
        public waitCursorType WaitCursorMode
        {
            get
            {
                return this.waitCursorMode;
            }
            set
            {
                this.waitCursorMode = value;
            }
        }

        /// <summary>
        /// True for every mode except RegenAndBoundingBox, which is the value ResetWaitCursorMode
        /// restores.
        /// </summary>
        private bool IsWaitCursorEnabled()
        {
            return this.waitCursorMode != waitCursorType.RegenAndBoundingBox;
        }

        internal void ResetWaitCursorMode()
        {
            this.waitCursorMode = waitCursorType.RegenAndBoundingBox;
        }

        #region Initialization properties

        [Category("Workspace - Initialization")]
        [Description("If true, OpenGL accelerated hardware modes are requested during viewport initialization. Set to false if the OpenGL hardware acceleration causes display problems.")]
        public bool AskForHardwareAcceleration
        {
            get
            {
                return this.graphicsSettings.askForHwAcc;
            }
            set
            {
                this.graphicsSettings.askForHwAcc = value;
            }
        }

        /// <summary>
        /// Compares against DefaultHardwareAcceleration, which is true. ResetHardwareAcceleration
        /// restores that same value.
        /// </summary>
        private bool IsHardwareAccelerationNotDefault()
        {
            return this.graphicsSettings.askForHwAcc != DefaultHardwareAcceleration();
        }

        internal void ResetHardwareAcceleration()
        {
            this.graphicsSettings.askForHwAcc = DefaultHardwareAcceleration();
        }

        private static bool DefaultHardwareAcceleration()
        {
            return true;
        }

        [Category("Workspace - Initialization")]
        [Description("Asks for the Direct3D feature level 9_3.")]
        public bool AskForDirect3DLevel9_3
        {
            get
            {
                return this.graphicsSettings.askForLevel9_3;
            }
            set
            {
                this.graphicsSettings.askForLevel9_3 = value;
            }
        }

        /// <summary>
        /// This query and its clear method work on the raw Direct3D 9_3 request flag. Clearing
        /// always sets it back to false.
        /// </summary>
        private bool IsDirect3DLevel9_3Requested()
        {
            return this.graphicsSettings.askForLevel9_3;
        }

        internal void ClearDirect3DLevel9_3Request()
        {
            this.graphicsSettings.askForLevel9_3 = false;
        }

        [Category("Workspace - Initialization")]
        [Description("If true, Full Screen Anti-Aliasing modes are requested during viewport initialization. The number of samples can be set with the AntiAliasingSamples property.")]
        public bool AskForAntiAliasing
        {
            get
            {
                return this.graphicsSettings.askForAntiAliasing;
            }
            set
            {
                this.graphicsSettings.askForAntiAliasing = value;
            }
        }

        private bool IsAntiAliasingRequested()
        {
            return this.graphicsSettings.askForAntiAliasing;
        }

        internal void ClearAntiAliasingRequest()
        {
            this.graphicsSettings.askForAntiAliasing = false;
        }

        /// <summary>
        /// The flag is always stored. When a render context exists, antialiasing is also updated on
        /// it and a resize is signalled. Before that, only the stored flag changes.
        /// </summary>
        [Category("Workspace")]
        [Description("Gets or sets a value indicating if full screen anti-aliasing is enabled. Available only if AskForAntiAliasing property is set to true in the constructor.")]
        public bool AntiAliasing
        {
            get
            {
                return this.graphicsSettings.AntiAliasing;
            }
            set
            {
                this.graphicsSettings.AntiAliasing = value;
                if (this.renderContext != null) // GLContext is initialized in the load event, so exit if the control hasn't been initialized yet
                {
                    this.renderContext.UpdateAntialiasing();
                    this.NotifyResize();
                }
                this.RequestRedraw();
            }
        }

        private bool IsAntiAliasingEnabled()
        {
            return this.AntiAliasing;
        }

        /// <summary>
        /// Goes through the AntiAliasing setter, so a live render context is updated as well.
        /// </summary>
        internal void DisableAntiAliasing()
        {
            this.AntiAliasing = false;
            this.RequestRedraw();
        }

        [Category("Workspace - Initialization")]
        [Description("Gets or sets the number of desired samples for Full Screen Anti-Aliasing. The Full Screen Anti-alasing can be set with the AskForAntiAliasing property.")]
        public antialiasingSamplesNumberType AntiAliasingSamples
        {
            get
            {
                return this.graphicsSettings.antialiasingSamples;
            }
            set
            {
                this.graphicsSettings.antialiasingSamples = value;
            }
        }

        /// <summary>
        /// The samples value counts as changed whenever it is not x4, and the reset method writes
        /// x4 back.
        /// </summary>
        private bool IsAntiAliasingSamplesNotDefault()
        {
            return this.AntiAliasingSamples != antialiasingSamplesNumberType.x4;
        }

        private void ResetAntiAliasingSamples()
        {
            this.AntiAliasingSamples = antialiasingSamplesNumberType.x4;
        }

        /// <summary>
        /// Returns an empty string on a Direct3D context and the OpenGL vendor name otherwise. A
        /// render context must exist.
        /// </summary>
        [Category("Workspace - OpenGL")]
        [Description("The company responsible for this GL implementation. This name does not change from release to release.")]
        public string RendererVendor
        {
            get
            {
                if (!this.renderContext.IsDirect3D)
                {
                    return this.renderContext.VendorName;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// On Direct3D returns a default Version, 0.0. Otherwise it casts to the OpenGL context and
        /// returns its shading language version.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Version ShadingLanguageVersion
        {
            get
            {
                if (this.renderContext.IsDirect3D)
                {
                    return new Version();
                }

                return ((OglRenderContext)this.renderContext).ShadingLanguageVersion;
            }
        }

        /// <summary>
        /// Empty on Direct3D. Otherwise the extension string comes from the OpenGL context.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string OpenglExtensions
        {
            get
            {
                if (this.renderContext.IsDirect3D)
                    return string.Empty;

                return ((OglRenderContext)this.renderContext).OpenglExtensions;
            }
        }

        /// <summary>
        /// Queries the render context on every read, so a render context must already exist.
        /// </summary>
        [Category("Workspace - Graphics")]
        [Description("The maximum texture size allowed on current OpenGL implementation (in pixel).")]
        public int MaxTextureSize
        {
            get
            {
                return this.renderContext.MaxTextureSize();
            }
        }

        [Category("Workspace - Graphics")]
        [Description("Name of the renderer. This name is typically specific to a particular configuration of a hardware platform. It does not change from release to release.")]
        public string RendererName
        {
            get
            {
                // new char[1] holds a single '\0', so only trailing null characters are trimmed:
                // "Name\0\0" becomes "Name".
                return this.renderContext.RendererName.TrimEnd(new char[1]);
            }
        }

        [Category("Workspace - Graphics")]
        [Description("Renderer version.")]
        public Version RendererVersion
        {
            get
            {
                return this.renderContext.RendererVersion;
            }
        }

        internal int GetDepthOffset()
        {
            return this.WaitCursorDepth;
        }

        /// <summary>
        /// After storing the value, the batch size is reset and the target frame time is
        /// recomputed, so both follow the new WaitCursorDepth.
        /// </summary>
        internal void SetDepthOffset(int value)
        {
            this.WaitCursorDepth = value;
            this.ResetBatchSize();
            this.UpdateTargetFrameTime();
        }

        /// <summary>
        /// Default for WaitCursorDepth: 10.
        /// </summary>
        internal static int DefaultDepthOffset()
        {
            return 10;
        }

        #endregion

        [Category("Workspace - Performance")]
        [Description("Gets or sets the maximum number of pattern repetitions allowed between two vertices of a curve.")]
        public int MaxPatternRepetitions
        {
            get
            {
                return this.drawingSettings.MaxPatternRepetitions;
            }
            set
            {
                this.drawingSettings.MaxPatternRepetitions = value;
            }
        }

        /// <summary>
        /// The default is 1000 repetitions, which the reset method writes back.
        /// </summary>
        private bool IsMaxPatternRepetitionsChanged()
        {
            return this.MaxPatternRepetitions != 1000;
        }

        internal void ResetMaxPatternRepetitions()
        {
            this.MaxPatternRepetitions = 1000;
        }

        [Category("Workspace - Performance")]
        [Description("Gets or sets the maximum number of hatch pattern lines allowed for an Hatch.")]
        public int MaxHatchPatternLines
        {
            get
            {
                return this.drawingSettings.MaxHatchPatternLines;
            }
            set
            {
                this.drawingSettings.MaxHatchPatternLines = value;
            }
        }

        /// <summary>
        /// The default is 1,000,000 hatch pattern lines, which the reset method writes back.
        /// </summary>
        private bool IsMaxHatchPatternLinesChanged()
        {
            return this.MaxHatchPatternLines != 1000000;
        }

        internal void ResetMaxHatchPatternLines()
        {
            this.MaxHatchPatternLines = 1000000;
        }

        [Category("Workspace - Performance")]
        [Description("Gets or sets the modality used by IsInFrustum() method.")]
        public devDept.Eyeshot.Camera.perspectiveFitType IsInFrustumMode
        {
            get
            {
                return this.PerspectiveFit;
            }
            set
            {
                this.PerspectiveFit = value;
            }
        }

        /// <summary>
        /// Stored in PerspectiveFit. The enum's default value counts as unchanged, and reset writes
        /// it back.
        /// </summary>
        private bool IsInFrustumModeChanged()
        {
            return this.PerspectiveFit != default(devDept.Eyeshot.Camera.perspectiveFitType);
        }

        internal void ResetInFrustumMode()
        {
            this.PerspectiveFit = default(devDept.Eyeshot.Camera.perspectiveFitType);
        }

        #region HiddenLines

        [Description("Hidden Lines settings.")]
        [Category("Workspace - Display Settings")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal HiddenLinesSettings HiddenLines
        {
            get
            {
                return this.HiddenLinesConfig;
            }
            set
            {
                this.HiddenLinesConfig = value;

                // User interface elements are recompiled only when a render context exists. The
                // redraw request runs either way.
                if (this.renderContext != null)
                {
                    this.CompileUserInterfaceElements();
                }

                this.RequestRedraw();
            }
        }

        internal static HiddenLinesSettings CreateHiddenLinesSettings()
        {
            return new HiddenLinesSettings();
        }

        #endregion

        /// <summary>
        /// Handles a toolbar button click. Navigation buttons choose a pending action mode, and
        /// ZoomFit, Home and Share act at once on a press. If another handler already marked the
        /// event handled, the previous action mode is restored and nothing else runs.
        /// </summary>
        internal virtual void OnToolBarButtonClick(object sender, System.ComponentModel.HandledEventArgs e)
        {
            // sender in this case is a ToolBarButton.
            if (e.Handled)
            {
                this.ActionMode = this.PreviousAction;
                return;
            }

            // Must stay paired with the reset at the end of the method. The method has no other
            // exit after this point.
            this.IsHiddenLinesEnabled = true;//to inhibit updating actionmode

            bool activeIfEnabled = false;
            actionType actionModeLocal = actionType.None;

            ToolBarButton button = (ToolBarButton)sender;

            // Zoom window and magnifying glass are always eligible. A press sets the action mode,
            // and any other click type keeps the popup open.
            if (button is ZoomWindowToolBarButton)
            {
                if (button.GetClickType() == ToolBarButton.ToolBarClickType.Pressed)
                    actionModeLocal = actionType.ZoomWindow;

                activeIfEnabled = true;
            }

            else if (button is MagnifyingGlassToolBarButton)
            {
                if (button.GetClickType() == ToolBarButton.ToolBarClickType.Pressed)
                    actionModeLocal = actionType.MagnifyingGlass;

                activeIfEnabled = true;
            }

            else if (button is ZoomToolBarButton)
            {
                // Zoom, Pan and Rotate are eligible only when the active viewport has that feature
                // enabled. Otherwise activeIfEnabled stays false and the action mode is left
                // alone.
                if (this.GetActiveViewport().Zoom.Enabled)
                {
                    if (button.GetClickType() == ToolBarButton.ToolBarClickType.Pressed)
                        actionModeLocal = actionType.Zoom;

                    activeIfEnabled = true;
                }
            }

            else if (button is PanToolBarButton)
            {
                if (this.GetActiveViewport().Pan.Enabled)
                {
                    if (button.GetClickType() == ToolBarButton.ToolBarClickType.Pressed)
                        actionModeLocal = actionType.Pan;

                    activeIfEnabled = true;
                }
            }

            else if (button is RotateToolBarButton)
            {
                if (this.GetActiveViewport().Rotate.Enabled)
                {
                    if (button.GetClickType() == ToolBarButton.ToolBarClickType.Pressed)
                        actionModeLocal = actionType.Rotate;

                    activeIfEnabled = true;
                }
            }

            else if (button is ZoomFitToolBarButton)
            {
                // ZoomFit, Home and Share act only on a press. They never change the action mode
                // because activeIfEnabled stays false for them.
                if (button.GetClickType() == ToolBarButton.ToolBarClickType.Pressed)
                {
                    this.ZoomFit();

                    // Records which viewport was active when the view changed.
                    this.lastActiveViewportIndex = this.GetActiveViewportIndex();
                    button.PopupParent.KeepOpen(this);//Popup keeps opened because otherwise window can't be closed afterwards.
                }
            }

            else if (button is HomeToolBarButton)
            {
                if (button.GetClickType() == ToolBarButton.ToolBarClickType.Pressed)
                {
                    // if ViewCubeIcon is drawn then it has the priority
                    bool animate = (this.GetActiveViewport().ViewCubeIcon == null) ? this.AnimateCamera : this.GetActiveViewport().ViewCubeIcon.AnimateCamera;
                    // Redraws and animates using the view cube's animation flag when the active
                    // viewport has a view cube, and the workspace's AnimateCamera flag otherwise.
                    this.ApplyInitialView(true, animate);

                    this.lastActiveViewportIndex = this.GetActiveViewportIndex();
                    button.PopupParent.KeepOpen(this);//Popup keeps opened because otherwise window can't be closed afterwards.
                }
            }

            else if (button is ShareToolBarButton)
            {
                if (button.GetClickType() == ToolBarButton.ToolBarClickType.Pressed)
                {
                    // Shows a message box built from two resource strings.
                    System.Windows.MessageBox.Show(ResourceStrings.GetString(984975447), ResourceStrings.GetString(984984144));
                    button.PopupParent.KeepOpen(this);//Popup keeps opened because otherwise window can't be closed afterwards.
                }
            }

            // Reached only by the five navigation buttons. For a non-press click, actionModeLocal
            // is still None but is not assigned.
            if (activeIfEnabled)
            {
                if (button.GetClickType() == ToolBarButton.ToolBarClickType.Pressed)
                    this.ActionMode = actionModeLocal;

                else
                    button.PopupParent.KeepOpen(this);//Popup keeps opened because otherwise window can't be closed afterwards.
            }

            this.IsHiddenLinesEnabled = false;//to re-enable updating actionmode property
        }

        /// <summary>
        /// Sets the active viewport's InitialView. Derived classes can override how the initial
        /// view is applied.
        /// </summary>
        private protected virtual void ApplyInitialView(bool isRedrawNeeded, bool animate)
        {
            this.SetView(this.GetActiveViewport().InitialView, isRedrawNeeded, animate);
        }

        #region Progress bar

        /// <summary>
        /// Assigning swaps the logical child, attaches the new bar to this workspace and notifies
        /// it, then redraws. The value is dereferenced at once, so it must not be null.
        /// </summary>
        [Description("Progress bar settings.")]
        [Category("Workspace - User Interface")]
        public ProgressBar ProgressBar
        {
            get
            {
                return this.progressBar;
            }

            set
            {
                // Disconnect the logical tree from the old ProgressBar
                if (this.progressBar != null)
                    this.RemoveLogicalChild(this.progressBar);

                // Connect the logical tree to the new ProgressBar
                this.AddLogicalChild(value);

                this.progressBar = value;
                this.progressBar.ParentWorkspace = this;

                // Called after ParentWorkspace is set, so the bar's attach handling already sees
                // its owner.
                this.progressBar.OnWorkspaceAttached(this, null);
                this.RequestRedraw();
            }
        }

        private bool IsProgressBarActive()
        {
            return this.progressBar.IsActive();
        }

        /// <summary>
        /// Creates a default bar owned by this workspace. Unlike the setter, it does not add the
        /// bar as a logical child or call OnWorkspaceAttached.
        /// </summary>
        private void CreateProgressBar()
        {
            this.progressBar = new ProgressBar();
            this.progressBar.ParentWorkspace = this;
            this.RequestRedraw();
        }

        #endregion

        internal SimulationTimeLine GetSimulationTimeLine()
        {
            return this.TimelineControl;
        }

        /// <summary>
        /// Swaps the logical child and sets this workspace as the timeline's parent. The cast means
        /// the workspace must be a Manufacture instance, or an InvalidCastException is thrown.
        /// </summary>
        internal void SetSimulationTimeLine(SimulationTimeLine value)
        {
            // Disconnect the logical tree from the old SimulationTimeLine
            if (this.TimelineControl != null)
                this.RemoveLogicalChild(this.TimelineControl);

            // Connect the logical tree to the new SimulationTimeLine
            this.AddLogicalChild(value);

            this.TimelineControl = value;
            this.TimelineControl.ParentWorkspace = (Manufacture)this;
        }

        private bool IsSimulationTimeLineActive()
        {
            return this.TimelineControl.IsActive();
        }

        /// <summary>
        /// Creates a default timeline with the same Manufacture cast. It adds no logical child.
        /// </summary>
        private void CreateSimulationTimeLine()
        {
            this.TimelineControl = new SimulationTimeLine();
            this.TimelineControl.ParentWorkspace = (Manufacture)this;
            this.RequestRedraw();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool ShowNormals
        {
            get
            {
                return this.showNormals;
            }
            set
            {
                this.showNormals = value;
            }
        }

        [Browsable(false)]
        public float FramesPerSecond
        {
            get
            {
                return this.fps;
            }
        }

        /// <summary>
        /// Can be set only before the window handle exists. Afterwards the setter logs an error and
        /// throws EyeshotException without changing IsFpsVisible.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool CompileWires
        {
            get
            {
                return this.IsFpsVisible;
            }
            set
            {
                if (this.IsHandleCreated)
                {
                    string message = ResourceStrings.GetString(984975480);
                    devDept.Diagnostic.Logger.Instance.Error(InstanceId, message, null);
                    throw new EyeshotException(message);
                }

                this.IsFpsVisible = value;
            }
        }

        #region shadows

        /// <summary>
        /// Without shader support, draws the main scene and then the fixed-function shadows. With
        /// shader support, every shadow pass goes through RenderSceneWithShaders instead.
        /// </summary>
        private void RenderSceneFixedFunction(DrawSceneParams p)
        {
            if (!this.renderContext.ShadersSupported)
            {
                this.DrawMainScene(p);
                this.RenderShadowsFixedFunction(p);

                // When entities can be simplified or drawing is progressive, every entity is
                // flagged visible and in the frustum before returning.
                if (this.CanSimplifyEntities(p) || p.isProgressiveDrawing)
                {
                    // Notify that all entities are draw in this pass, to ignore selection of
                    // other entities during the first phase.
                    for (int i = 0; i < p.Entities.Count; i++)
                    {
                        p.Entities[i].visibleAndInFrustum = true;
                    }

                    return;
                }
            }
            else
            {
                this.RenderSceneWithShaders(p);
            }
        }

        /// <summary>
        /// Runs one shaded draw per shadow pass that the render context computes, and sets shader
        /// parameters for each pass. Afterwards it disables blending and restores the lighting and
        /// texture state.
        /// </summary>
        private void RenderSceneWithShaders(DrawSceneParams p)
        {
            this.renderContext.ProcessLightAttributes(false, p.PlanarReflections);
            p.RenderContext.SetupPolygonOffset(true);
            this.renderContext.EnableShadowMap(0);

            // The pass count and per-pass techniques come from the context. A count of 0 skips the
            // loop, and only the restore steps run.
            p.RenderContext.ComputeShaderShadowPasses(out int numberOfShadowPasses, out int[] techniques);

            p.ShaderParams.FirstPass = true;
            p.ShaderParams.NumberOfPasses = numberOfShadowPasses;
            var enableEnvMapping = this.RenderedDisplaySettings.EnvironmentMapping;

            Viewport vp = (Viewport)p.Viewport;
            // With planar reflections, the viewport's own shading set replaces the standard
            // shaders.
            Dictionary<shaderType, IShaderTechnique> stds = p.PlanarReflections ? vp.PlanarReflectionsShadingMode() : StandardShaders;

            for (int i = 0; i < numberOfShadowPasses; i++)
            {
                // The block-reference transform is copied into the shader parameters on every
                // pass, but only when a current transformation is set.
                if (CurrentTransformation != ((Geometry.Transformation)null))
                {
                    p.ShaderParams.BlockRefTransform = CurrentTransformation;
                }

                this.renderContext.PrepareShadersForShadowPass(i, techniques, stds, p.ShaderParams);

                this.DrawShadedScene(p, false);

                p.ShaderParams.FirstPass = false;
                // Environment mapping applies only to the first pass. With 3 passes, pass 0 draws
                // with it and has FirstPass true, while passes 1 and 2 draw without it and have
                // FirstPass false.
                this.RenderedDisplaySettings.EnvironmentMapping = false;
            }

            // Puts back the value saved before the loop. Without this line, environment mapping
            // would stay off in the settings after one frame.
            this.RenderedDisplaySettings.EnvironmentMapping = enableEnvMapping;

            ShadowMapData.DisableBlending(p.RenderContext);

            this.RestoreRenderContextAfterShadows(p.RenderContext);
        }

        /// <summary>
        /// Disables the shadow map and turns each light on or off to match its Active flag. This
        /// undoes the per-light switching done during the shadow passes. It then resets polygon
        /// offset and closes the texture.
        /// </summary>
        private void RestoreRenderContextAfterShadows(RenderContextBase rderContext)
        {
            rderContext.DisableShadowMap();

            for (int i = 0; i < rderContext.ActiveLights.Length; i++)
                rderContext.SetLightStatus(i, rderContext.ActiveLights[i].Active);

            rderContext.SetupPolygonOffset(true);
            rderContext.CloseTexture(true);
        }

        private void RenderShadowSplits(DrawSceneParams p, DisplayModeSettings dms)
        {
            // Edges or internal wires being visible changes the polygon offset used for shadowed
            // surfaces.
            bool wires = this.RenderedDisplaySettings.ShowEdges || this.RenderedDisplaySettings.ShowInternalWires;
            bool firstPass = true;

            this.SetShadowPolygonOffset(false, wires);

            Viewport viewport = (Viewport)p.Viewport;

            // The camera planes are saved because each split below narrows them. They are restored
            // after the loop.
            double prevNear = viewport.Camera.Near;
            double prevFar = viewport.Camera.Far;

            for (int s = 0; s < this.renderContext.NumberOfSplits; s++)
            {
                viewport.Camera.useNearOfFirstShadowSplitForSelected = true;

                // For non-spot lights, split s covers the distance range from the previous split
                // position to position s. With 3 splits: split 0 covers [saved near, pos0], split
                // 1 covers [pos0, pos1], and split 2 covers [pos1, pos2].
                if (!this.renderContext.frustumData.SpotLight)
                {
                    viewport.Camera.Near = s == 0 ? prevNear : this.renderContext.GetShadowMapSplitPosition(s - 1);
                    viewport.Camera.Far = this.renderContext.GetShadowMapSplitPosition(s);
                }

                // The depth range for split s runs from split depth s to split depth s+1. A spot
                // light uses the fixed range 0.001 to 1.
                float prevNearZ, prevFarZ;
                if (!this.renderContext.frustumData.SpotLight)
                {
                    prevNearZ = this.renderContext.GetShadowMapSplitDepth(s);
                    prevFarZ = this.renderContext.GetShadowMapSplitDepth(s + 1);
                }
                else
                {
                    prevNearZ = 0.001f;
                    prevFarZ = 1;
                }
                viewport.SetShadowDepthRange(prevNearZ, prevFarZ);

                viewport.Camera.SetupProjection(p.ZoomRect, true, false, p.PlanarReflections, p.CameraEyePos, true);

                // Visibility is recomputed for the narrowed frustum only when there is more than
                // one split. With a single split the frustum matches the one already computed.
                if (this.renderContext.NumberOfSplits > 1)
                {
                    this.ComputeEntitiesVisibility(this.CreateVisibilityParams(this.IndexOfViewport(viewport), p.Entities), p.PlanarReflections, p.Blocks, p.Simplify, p.isProgressiveDrawing);
                }

                this.renderContext.ProcessLightAttributes(true, p.PlanarReflections);
                this.renderContext.UpdateConstantBufferPerFrame(null);

                // AccurateTransparency lets light fall on translucent surfaces in this pass.
                // Otherwise only opaque surfaces are lit.
                this.RenderShadowPass(
                    p,
                    dms,
                    firstPass,
                    s,
                    (this.AccurateTransparency ? DrawPassFlags.OpaqueAndLightOnTranslucent : DrawPassFlags.OpaqueAndLightOnOpaque));

                // RenderShadowPass sets this flag to true, and each split clears it again after
                // its pass.
                this.displayListsChanged = false;

                // A spot light draws only split 0, with the camera planes unchanged, and then
                // returns.
                if (this.renderContext.frustumData.SpotLight)
                {
                    return;
                }
            }

            // Restores the saved planes and projection. The depth range is reset to run from 0.001
            // to the depth of the last split boundary.
            viewport.Camera.useNearOfFirstShadowSplitForSelected = false;
            viewport.Camera.Near = prevNear;
            viewport.Camera.Far = prevFar;

            viewport.Camera.SetupProjection(p.ZoomRect, true, false, p.PlanarReflections, p.CameraEyePos, true);
            viewport.SetShadowDepthRange(0.001f, this.renderContext.GetShadowMapSplitDepth(this.renderContext.NumberOfSplits));
        }

        /// <summary>
        /// Draws the pass with the default shader, restoring the previous shader afterwards. It
        /// then adds the lit contribution of the shadow-casting lights.
        /// </summary>
        private void RenderShadowPass(DrawSceneParams p, DisplayModeSettings dms, bool wires, int splitIndex, DrawPassFlags pass)
        {
            this.renderContext.PushShader();
            this.renderContext.SetShader(default(shaderType), null, false);

            this.DrawPass(p, wires, pass);

            this.renderContext.PopShader();

            this.displayListsChanged = true;

            bool enableEnvMapping = false;
            // When several lights cast shadows, environment mapping is off during the per-light
            // draws and its saved value is restored afterwards.
            if (RenderContextBase.MultipleLightsWithShadows)
            {
                enableEnvMapping = this.RenderedDisplaySettings.EnvironmentMapping;
                this.RenderedDisplaySettings.EnvironmentMapping = false;
            }

            this.RenderShadowLights(p, splitIndex, wires, pass);

            if (RenderContextBase.MultipleLightsWithShadows)
            {
                this.RenderedDisplaySettings.EnvironmentMapping = enableEnvMapping;
            }
        }

        /// <summary>
        /// Draws the entities once for each active shadow-casting light, under a stencil state that
        /// passes only where the values are unequal. The previous depth-stencil state is restored
        /// at the end.
        /// </summary>
        private void RenderShadowLights(DrawSceneParams p, int splitIndex, bool wires, DrawPassFlags pass)
        {
            this.renderContext.PushDepthStencilState();
            this.renderContext.SetState(devDept.Graphics.depthStencilStateType.StencilPassesOnlyWhereUnequal);

            this.renderContext.PrepareLightsForShadow(p.PlanarReflections);

            // With a single shadowing light, the loop stops after the first active light that
            // casts a shadow. For lights A and B that both cast shadows, only A is drawn.
            for (int l = 0; l < this.renderContext.ActiveLights.Length; l++)
            {
                if (this.renderContext.ActiveLights[l].Active && this.renderContext.ActiveLights[l].YieldShadow)
                {
                    if (RenderContextBase.MultipleLightsWithShadows)
                    {
                        this.renderContext.SetLightStatus(l, true);
                    }

                    this.renderContext.EnableShadowMapForSplitNoShaders(splitIndex);

                    this.DrawEntitiesPass(p, wires, this.RenderedDisplayConfig, p.Entities, pass);

                    // The light is switched off after its draw. RestoreRenderContextAfterShadows
                    // later turns lights back on according to their Active flags.
                    this.renderContext.SetLightStatus(l, false);

                    if (!RenderContextBase.MultipleLightsWithShadows)
                        break;
                }
            }

            // Do not remove, could not keep using ShaderRendered for all lights with shadow, always needed here.
            p.RenderContext.DisableShadowMap();

            this.renderContext.PopDepthStencilState();
        }

        /// <summary>
        /// True only when the context supports shadows and the rendered shadow mode is Realistic.
        /// </summary>
        private bool AreShadowsEnabled()
        {
            return this.renderContext.SupportShadows && this.RenderedDisplaySettings.ShadowMode == shadowType.Realistic;

        }
        #endregion
    }
}
