/*
 * Exposes the workspace control's settings as properties and paired get/set methods that forward
 * to backing fields, the ControlData object, the Document or the active viewport. Setters
 * typically store the value first and then call UpdateScene. Those that also touch GPU-side state
 * (lights, material, anti-aliasing, ambient occlusion, hidden lines, toolbars) do that extra work
 * on renderContext, usually only when the context already exists. The ShouldSerialize/Reset pairs
 * follow the WinForms designer naming convention, so the designer writes only non-default values.
 * The file also decides per-draw preprocessing from the viewports' display modes, and it turns
 * toolbar button clicks into action modes or immediate view commands.
 */
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        // BACKGROUND SETTINGS
        /// <summary>
        /// Gets a link to the BackgroundSettings.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BackgroundSettings Background
        {
            get
            {
                // EnsureViewports runs before GetActiveViewport, so the lookup has a viewport to
                // answer from. The result is the Background of whichever viewport is active at
                // call time, so edits made through it land on that viewport.
                EnsureViewports();
                return GetActiveViewport().Background;
            }
        }

        // BOUNDING BOX
        /// <summary>
        /// <para>Gets the BoundingBoxSettings.</para>
        /// </summary>
        internal BoundingBoxSettings GetBoundingBoxSettings()
        {
            // Returns the field as stored; it is the object that SetBoundingBoxSettings last
            // installed.
            return boundingBoxSettings;
        }

        /// <summary>
        /// <para>Sets the BoundingBoxSettings.</para>
        /// </summary>
        internal void SetBoundingBoxSettings(BoundingBoxSettings a)
        {
            // The previous settings object is disposed before the reference is replaced, so the
            // argument's ownership passes to the workspace. ParentWorkspace is set before
            // UpdateScene, so the refresh sees the new object already linked.
            boundingBoxSettings?.Dispose();
            boundingBoxSettings = a;
            boundingBoxSettings.ParentWorkspace = this;
            UpdateScene();
        }
        
        internal static BoundingBoxSettings CreateDefaultBoundingBoxSettings()
        {
            // Returns a fresh instance on every call, so two workspaces built from it never hold
            // the same object for SetBoundingBoxSettings to dispose.
            return new BoundingBoxSettings();
        }

        // LEGEND
        /// <summary>
        /// Gets a link to the Legend.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Legend Legend
        {
            get
            {
                // Same pattern as Background: the returned Legend belongs to the viewport active
                // when the getter runs. After the active viewport changes, the same property
                // yields that viewport's Legend.
                EnsureViewports();
                return GetActiveViewport().Legend;
            }
        }
        
        // LEGENDS
        /// <summary>
        /// Gets a link to the Legends.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Legend[] Legends
        {
            get
            {
                // Returns whatever array the active viewport's Legends gives, after the same
                // EnsureViewports step.
                EnsureViewports();
                return GetActiveViewport().Legends;
            }
        }
        
        // TOOLBAR
        /// <summary>
        /// Gets a link to the ToolBar.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ToolBar ToolBar
        {
            get
            {
                // Reads from the active viewport at call time, like the other viewport-forwarding
                // getters above.
                EnsureViewports();
                return GetActiveViewport().ToolBar;
            }
        }

        // TOOLBARS
        /// <summary>
        /// Gets a link to the ToolBars.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ToolBar[] ToolBars
        {
            get
            {
                // The array comes from the active viewport, so its contents follow whichever
                // viewport is active when the getter is called.
                EnsureViewports();
                return GetActiveViewport().ToolBars;
            }
        }

        // BUTTON STYLE
        /// <summary>
        /// Gets or sets the button style of toolbar buttons and view cube icon.
        /// </summary>
        [Category("Workspace - User Interface")]
        public ButtonSettings ButtonStyle
        {
            get
            {
                return buttonStyle;
            }
            set
            {
                // The outgoing style's back-reference is cleared before the swap, and the incoming
                // one is pointed at this workspace afterwards. Either side may be null, in which
                // case that step is skipped.
                if (buttonStyle != null)
                    buttonStyle.workspace = null;

                buttonStyle = value;

                if (buttonStyle != null)
                    buttonStyle.workspace = this;

                // Toolbars are re-applied to the viewports only once a render context exists.
                // Before that, setting the style only stores it and refreshes.
                if (renderContext != null)
                    ApplyToolBarsToViewports(null);

                UpdateScene();
            }
        }

        internal bool ShouldSerializeButtonStyle()
        {
            // Designer serialization hook found by naming convention: the style is written out
            // only when it reports modified values.
            return buttonStyle.HasModifiedValues();
        }

        internal void ResetButtonStyle()
        {
            // Assigning through the property rather than the field detaches the old style and
            // attaches the new default instance to this workspace.
            ButtonStyle = new ButtonSettings();

            if (renderContext != null)
                ApplyToolBarsToViewports(null);

            UpdateScene();
        }

        /// <summary>
        /// Backing field; false is both the restored reset value and the value
        /// ShouldSerializeShowCurveDirection treats as not worth writing.
        /// </summary>
        private bool showCurveDirection;

        /// <summary>
        /// <para>If true, curve direction is displayed.</para>
        /// </summary>
        [Category("Workspace"),
        Description("If true, curve direction is displayed.")]
        public bool ShowCurveDirection
        {
            get { return showCurveDirection; }
            set
            {
                showCurveDirection = value;
                UpdateScene();
            }
        }
        
        private bool ShouldSerializeShowCurveDirection()
        {
            return showCurveDirection;
        }
        
        private void ResetShowCurveDirection()
        {
            // Writes the field directly instead of going through the property, then refreshes the
            // scene itself.
            showCurveDirection = false;
            UpdateScene();
        }

        // LIGHT1
        internal LightSettings GetLight0()
        {
            // The lights array is zero-based while the section labels are one-based. For example,
            // GetLight3 reads lights[3], which is labeled LIGHT4.
            return lights[0];
        }

        internal void SetLight0(LightSettings a)
        {
            // The slot is overwritten before ApplyLightChanges, so the reprocessing sees the new
            // light.
            lights[0] = a;
            ApplyLightChanges();
        }
        
        private void ApplyLightChanges()
        {
            // Light attributes are pushed to the render context only when it exists; otherwise
            // only the lights array holds the change. UpdateScene runs in either case.
            if (renderContext != null)
                renderContext.ProcessLightAttributes(false, false);
            
            UpdateScene();
        }
        
        internal static LightSettings CreateKeyLight()
        {
            // Each factory builds a new LightSettings on every call, so two slots filled from the
            // same factory get separate objects.
            return new LightSettings(new Vector3D(1, 1, -1), Color.FromArgb(204, 204, 204), Color.FromArgb(63, 63, 63), true, true, true);
        }

        // LIGHT2
        internal static LightSettings CreateFillLight()
        {
            return new LightSettings(new Vector3D(-1, 0.5, -1), Color.FromArgb(63, 63, 63), Color.Black, true, true, false);
        }
        
        // LIGHT3
        internal static LightSettings CreateBackLight()
        {
            return new LightSettings(new Vector3D(-1, 0.5, 1), Color.FromArgb(63, 63, 63), Color.Black, true, true, false);
        }
        
        // LIGHT4
        internal static LightSettings CreateTopLight()
        {
            return new LightSettings(new Vector3D(1, 1, 1), Color.FromArgb(Color.FromArgb(79, 79, 79).ToArgb()), Color.Black, true, true, false);
        }

        // LIGHT5
        internal static LightSettings CreateWhiteLight1()
        {
            // CreateWhiteLight1 through CreateWhiteLight4 pass identical arguments; they differ
            // only in that each call returns its own instance.
            return new LightSettings(Vector3D.AxisY, Color.White, Color.White, true, false, false);
        }

        // LIGHT6
        internal static LightSettings CreateWhiteLight2()
        {
            return new LightSettings(Vector3D.AxisY, Color.White, Color.White, true, false, false);
        }

        // LIGHT7
        internal static LightSettings CreateWhiteLight3()
        {
            return new LightSettings(Vector3D.AxisY, Color.White, Color.White, true, false, false);
        }

        // LIGHT8
        internal static LightSettings CreateWhiteLight4()
        {
            return new LightSettings(Vector3D.AxisY, Color.White, Color.White, true, false, false);
        }
        
        // LIGHT2
        internal LightSettings GetLight1()
        {
            return lights[1];
        }

        internal void SetLight1(LightSettings a)
        {
            // Same store-then-apply order as SetLight0, here for slot 1.
            lights[1] = a;
            ApplyLightChanges();
        }
        
        // LIGHT3
        internal LightSettings GetLight2()
        {
            return lights[2];
        }

        internal void SetLight2(LightSettings a)
        {
            // Slot 2 follows the same store-then-apply sequence.
            lights[2] = a;
            ApplyLightChanges();
        }
        
        // LIGHT4
        internal LightSettings GetLight3()
        {
            return lights[3];
        }

        internal void SetLight3(LightSettings a)
        {
            lights[3] = a;
            ApplyLightChanges();
        }
        
        // LIGHT5
        internal LightSettings GetLight4()
        {
            return lights[4];
        }

        internal void SetLight4(LightSettings a)
        {
            // Slots 3 to 7 each repeat the pattern: overwrite lights[i], then ApplyLightChanges.
            lights[4] = a;
            ApplyLightChanges();
        }
        
        // LIGHT6
        internal LightSettings GetLight5()
        {
            return lights[5];
        }

        internal void SetLight5(LightSettings a)
        {
            lights[5] = a;
            ApplyLightChanges();
        }
        
        // LIGHT7
        internal LightSettings GetLight6()
        {
            return lights[6];
        }

        internal void SetLight6(LightSettings a)
        {
            lights[6] = a;
            ApplyLightChanges();
        }
        
        // LIGHT8
        internal LightSettings GetLight7()
        {
            return lights[7];
        }

        internal void SetLight7(LightSettings a)
        {
            lights[7] = a;
            ApplyLightChanges();
        }

        // DEFAULT COLOR
        private Color defaultColor;

        internal Color GetBackgroundColor()
        {
            // GetBackgroundColor and SetBackgroundColor read and write the defaultColor field;
            // only the setter refreshes the scene.
            return defaultColor;
        }

        internal void SetBackgroundColor(Color a)
        {
            defaultColor = a;
            UpdateScene();
        }

        // DEFAULT MATERIAL
        internal Material GetDefaultMaterial()
        {
            // The default material is kept on ControlData rather than on the workspace, so this
            // getter is a pass-through.
            return ControlData.DefaultMaterial;
        }

        internal void SetDefaultMaterial(Material a)
        {
            ControlData.DefaultMaterial = a;
            // ProcessMaterial runs only after the new material is stored, and only when a render
            // context exists, because the null-conditional call skips it otherwise.
            renderContext?.ProcessMaterial();
            UpdateScene();
        }

        // DEFAULT Z FIGHT
        internal static double DefaultZeroValue()
        {
            return 0;
        }
        
        internal double GetDoubleValueOne()
        {
            // GetDoubleValueOne and SetDoubleValueOne forward to NearClipDistance, and
            // GetDoubleValueTwo and SetDoubleValueTwo forward to FarClipDistance. None of the four
            // calls UpdateScene here.
            return NearClipDistance;
        }

        internal void SetDoubleValueOne(double a)
        {
            NearClipDistance = a;
        }
        
        internal double GetDoubleValueTwo()
        {
            return FarClipDistance;
        }

        internal void SetDoubleValueTwo(double a)
        {
            FarClipDistance = a;
        }

        // DEFAULT Z FIGHT SILH
        internal static double DefaultDoubleValueTwo()
        {
            // Returns 0.2 on every call.
            return 0.2;
        }
        
        /// <summary>
        /// Clipping Planes helper.
        /// </summary>
        private void InitializeClippingPlane(ClippingPlaneBase a)
        {
            // UpdateScene is called before the plane is linked to this workspace. Because of the
            // cast, only a ClippingPlane or a subclass may be passed; any other ClippingPlaneBase
            // throws InvalidCastException. CheckAndFixDefaultLayerName runs after the workspace
            // link is in place.
            UpdateScene();
            ClippingPlane cp = (ClippingPlane)a;
            cp.workspace = this;
            cp.CheckAndFixDefaultLayerName();
        }
                
        // CLIPPING PLANE1
        internal ClippingPlane GetClippingPlane0()
        {
            // ClippingPlanes holds ClippingPlaneBase items, so each getter casts; a slot holding
            // another subtype makes the getter throw.
            return (ClippingPlane)ClippingPlanes[0];
        }

        internal void SetClippingPlane0(ClippingPlane a)
        {
            // The slot is written first and then read back for initialization, so the object
            // initialized is exactly the one stored.
            ClippingPlanes[0] = a;

            InitializeClippingPlane(ClippingPlanes[0]);
        }
        
        // CLIPPING PLANE2
        internal ClippingPlane GetClippingPlane1()
        {
            return (ClippingPlane)ClippingPlanes[1];
        }

        internal void SetClippingPlane1(ClippingPlane a)
        {
            // Same store-then-initialize sequence as slot 0, here for index 1.
            ClippingPlanes[1] = a;

            InitializeClippingPlane(ClippingPlanes[1]);
        }
        
        // CLIPPING PLANE3
        internal ClippingPlane GetClippingPlane2()
        {
            return (ClippingPlane)ClippingPlanes[2];
        }

        internal void SetClippingPlane2(ClippingPlane a)
        {
            // Index 2 follows the same sequence.
            ClippingPlanes[2] = a;

            InitializeClippingPlane(ClippingPlanes[2]);
        }
        
        // CLIPPING PLANE4
        internal ClippingPlane GetClippingPlane3()
        {
            return (ClippingPlane)ClippingPlanes[3];
        }

        internal void SetClippingPlane3(ClippingPlane a)
        {
            // Index 3 follows the same sequence.
            ClippingPlanes[3] = a;

            InitializeClippingPlane(ClippingPlanes[3]);
        }
        
        // CLIPPING PLANE5
        internal ClippingPlane GetClippingPlane4()
        {
            return (ClippingPlane)ClippingPlanes[4];
        }

        internal void SetClippingPlane4(ClippingPlane a)
        {
            // Index 4 follows the same sequence.
            ClippingPlanes[4] = a;

            InitializeClippingPlane(ClippingPlanes[4]);
        }

        // CLIPPING PLANE6
        internal ClippingPlane GetClippingPlane5()
        {
            return (ClippingPlane)ClippingPlanes[5];
        }

        internal void SetClippingPlane5(ClippingPlane a)
        {
            // Index 5 is the last slot these accessors reach.
            ClippingPlanes[5] = a;

            InitializeClippingPlane(ClippingPlanes[5]);
        }

        /// <summary>
        /// Checks if at least one viewport has HardwareShadows != shadowType.None
        /// </summary>
        /// <returns>
        /// <para>True: at least one viewport has shadowType != shadowType.None.</para>
        /// <para>False: HardwareShadows == shadowType.None in all viewports</para>
        /// </returns>
        internal bool HasShadowedViewport()
        {
            // Stops at the first viewport whose display-mode settings have a shadow mode other
            // than None. With no viewports, the loop never runs and the result is false.
            for (int i = 0; i < Viewports.Count; i++)
            {
                if (GetDisplayModeSettings(Viewports[i].DisplayMode).ShadowMode != shadowType.None)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Validate entities for rendering.
        /// </summary>
        internal void PrepareForDraw()
        {
            // Each preprocessing step runs at most once per call, however many viewports need it;
            // the Has checks only decide whether any viewport does.
            if (HasSemiTransparentViewport())
                ProcessSemiTransparent();

            if (HasHiddenLinesViewport())
            {
                // Silhouettes are prepared over the entities' baseList, with no parent chain and
                // with the workspace Blocks passed in.
                HiddenLinesView.PreProcessSilhouettesForDraw(Entities.baseList, new PreProcessSilhouettesParams
                {
                    Parents = null,
                    Blocks = Blocks
                });
            }
        }

        /// <summary>
        /// Validate entities for rendering.
        /// </summary>
        internal void PrepareForDisplayMode(displayType newDisplayMode)
        {
            // Does only the work that switching to newDisplayMode would add. If some viewport
            // already needs semi-transparency, that case is the one PrepareForDraw handles, so
            // this step runs only when none does yet. AccurateTransparency is tested here because
            // HasSemiTransparentViewport returns false whenever it is off, which alone would let
            // the call through. Example: with AccurateTransparency on, all viewports Wireframe and
            // Shaded as the new mode, the test is true && true && true, so ProcessSemiTransparent
            // runs.
            if (!HasSemiTransparentViewport() && AccurateTransparency && RequiresSemiTransparency(newDisplayMode))
                ProcessSemiTransparent();

            // Likewise, silhouettes are prepared here only when switching to HiddenLines while no
            // viewport is in HiddenLines yet.
            if (!HasHiddenLinesViewport() && newDisplayMode == displayType.HiddenLines)
            {
                HiddenLinesView.PreProcessSilhouettesForDraw(Entities, new PreProcessSilhouettesParams
                {
                    Parents = null,
                    Blocks = Blocks
                });
            }
        }

        /// <summary>
        /// Evaluates if should process semi-transparent
        /// </summary>
        /// <param name="ShadingMode"></param>
        /// <returns></returns>
        private bool RequiresSemiTransparency(displayType ShadingMode)
        {
            // Wireframe never needs semi-transparency, HiddenLines needs it only when its color
            // method is not SingleColor, and every other mode needs it. Example: Shaded gives
            // true, Wireframe gives false, and HiddenLines with SingleColor gives false.
            return ShadingMode != displayType.Wireframe &&
                (ShadingMode != displayType.HiddenLines || HiddenLinesOptions.ColorMethod != hiddenLinesColorMethodType.SingleColor);
        }

        /// <summary>
        /// Evaluates if should process silhouettes in at least one viewport
        /// </summary>
        /// <returns></returns>
        private bool HasHiddenLinesViewport()
        {
            // Returns on the first HiddenLines viewport; an empty Viewports collection gives
            // false.
            foreach (Viewport vp in Viewports)
            {
                if (vp.DisplayMode == displayType.HiddenLines)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Evaluates if should call ProcessSemiTransparent
        /// </summary>
        /// <returns></returns>
        private bool HasSemiTransparentViewport()
        {
            // AccurateTransparency gates the whole scan: when it is off, the result is false
            // without looking at any viewport.
            if (AccurateTransparency)
            {
                foreach (Viewport vp in Viewports)
                {
                    if (RequiresSemiTransparency(vp.DisplayMode))
                        return true;
                }
            }

            return false;
        }

        // BORDER SETTINGS
        internal BorderSettings GetBorderSettings()
        {
            return BorderOptions;
        }

        internal void SetBorderSettings(BorderSettings a)
        {
            // BorderOptions is assigned before BuildCornerImages, so the corner images are built
            // from the new settings before the refresh.
            BorderOptions = a;
            BuildCornerImages();
            UpdateScene();
        }

        // BACKFACE COLOR
        [DebuggerBrowsable(DebuggerBrowsableState.Never),
        Category("Workspace"),
        Description("Backface color, shared by all viewports.")]
        internal BackfaceSettings BackfaceSettings
        {
            get { return BackfaceOptions; }
            set
            {
                // Replaces the shared backface settings object and refreshes; no render-context
                // work happens here.
                BackfaceOptions = value;
                UpdateScene();
            }
        }

        /// <summary>
        /// Gets or sets the global ambient occlusion settings.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AmbientOcclusionSettings AmbientOcclusion
        {
            get
            {
                return AmbientOcclusionOptions;
            }

            set
            {
                // The render context's ambient-occlusion compositing object is disposed and
                // cleared before the new settings are stored, so nothing built for the old
                // settings stays in use. renderContext is dereferenced directly, so this setter
                // requires the context to exist.
                renderContext.aoCompositing?.Dispose();
                renderContext.aoCompositing = null;
                AmbientOcclusionOptions = value;
                
                UpdateScene();
            }
        }

        // ENABLE AMBIENT OCCLUSION
        /// <summary>
        /// <para>Enable or disable Screen space ambient occlusion effect.</para>
        /// </summary>
        [Category("Ambient Occlusion"),
        Description("Ambient Occlusion settings, shared by all viewports.")]
        public bool EnableAmbientOcclusion
        {
            // With no settings object, the getter reports false and the setter does nothing, so
            // the flag cannot be stored until AmbientOcclusion is assigned. The setter itself does
            // not call UpdateScene.
            get { return AmbientOcclusion?.Enabled ?? false; }
            set
            {
                if (AmbientOcclusion != null)
                {
                    AmbientOcclusion.Enabled = value;
                }
            }
        }

        private bool ShouldSerializeEnableAmbientOcclusion()
        {
            // Serialized only when the flag differs from
            // AmbientOcclusionSettings.GetDefaultEnabled(). Equals boxes both bools and compares
            // their values.
            return Equals(EnableAmbientOcclusion, AmbientOcclusionSettings.GetDefaultEnabled()) == false;
        }

        private void ResetEnableAmbientOcclusion()
        {
            // Goes through the property, so it too has no effect while AmbientOcclusion is null.
            EnableAmbientOcclusion = AmbientOcclusionSettings.GetDefaultEnabled();
        }

        // SELECTION SETTINGS
        /// <summary>
        /// <para>Gets and sets the SelectionSettings.</para>
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SelectionSettings Selection
        {
            get { return SelectionOptions; }
            set
            {
                // Replacing the whole SelectionSettings refreshes the scene. The obsolete color
                // and weight properties below change fields of the current instance without
                // calling UpdateScene here.
                SelectionOptions = value;
                UpdateScene();
            }
        }

        // SELECTION COLOR
        [Obsolete("Use SelectionSettings Workspace.Selection instead."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Category("Workspace - Selection"),
        Description("Color of selected entities, shared by all viewports.")]
        public Color SelectionColor
        {
            // Forwards to Selection, so it reads and writes whichever SelectionSettings is current
            // at the time.
            get { return Selection.Color; }
            set { Selection.Color = value; }
        }
        
        private bool ShouldSerializeSelectionColor()
        {
            // Compared against the SelectionSettings defaults, so the designer writes only
            // non-default values; ResetSelectionColor restores the same default.
            return Selection.Color != SelectionSettings.GetDefaultColor();
        }
        
        private void ResetSelectionColor()
        {
            Selection.Color = SelectionSettings.GetDefaultColor();
        }

        // SELECTION COLOR DYNAMIC
        [Obsolete("Use SelectionSettings Workspace.Selection instead."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Category("Workspace - Selection"),
        Description("Color of dynamic selection, shared by all viewports.")]
        public Color SelectionColorDynamic
        {
            get { return Selection.ColorDynamic; }
            set { Selection.ColorDynamic = value; }
        }
        
        private bool ShouldSerializeSelectionColorDynamic()
        {
            // Same default comparison for the dynamic selection color.
            return Selection.ColorDynamic != SelectionSettings.GetDefaultColorDynamic();
        }
        
        internal void ResetSelectionColorDynamic()
        {
            Selection.ColorDynamic = SelectionSettings.GetDefaultColorDynamic();
        }

        // SELECTION LINE WEIGHT SCALE FACTOR
        [Obsolete("Use SelectionSettings Workspace.Selection instead."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Category("Workspace - Selection"),
        Description("The line weight scale factor for selected entities, shared by all viewports.")]
        public float SelectionLineWeightScaleFactor
        {
            get { return Selection.LineWeightScaleFactor; }
            set { Selection.LineWeightScaleFactor = value; }
        }
        
        private bool ShouldSerializeSelectionLineWeightScaleFactor()
        {
            // Exact float inequality: any value not bit-for-bit equal to the default is
            // serialized.
            return Selection.LineWeightScaleFactor != SelectionSettings.GetDefaultLineWeightScaleFactor();
        }
        
        internal void ResetSelectionLineWeightScaleFactor()
        {
            Selection.LineWeightScaleFactor = SelectionSettings.GetDefaultLineWeightScaleFactor();
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never),
        Category("Workspace - Display Settings"),
        Description("Display Settings for Wireframe mode, shared by all viewports.")]
        internal DisplayModeSettings WireframeDisplaySettings
        {
            // Wireframe settings live in DisplayModeOptions, while the Shaded, Flat and Rendered
            // properties below each map to their own field. Every one of these setters refreshes
            // the scene.
            get { return DisplayModeOptions; }
            set
            {
                DisplayModeOptions = value;
                UpdateScene();
            }
        }
        
        internal static DisplayModeSettings CreateWireframeDisplaySettings()
        {
            // The Create display-settings factories return a new object on each call, one factory
            // per display-mode type.
            return new DisplayModeSettings();
        }

        internal static DisplayModeSettingsShaded CreateShadedDisplaySettings()
        {
            return new DisplayModeSettingsShaded();
        }

        internal static DisplayModeSettingsFlat CreateFlatDisplaySettings()
        {
            return new DisplayModeSettingsFlat();
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never),
        Category("Workspace - Display Settings"),
        Description("Display Settings for Shaded mode, shared by all viewports.")]
        internal DisplayModeSettingsShaded ShadedDisplaySettings
        {
            get { return ShadedDisplayOptions; }
            set
            {
                ShadedDisplayOptions = value;
                UpdateScene();
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never),
        Category("Workspace - Display Settings"),
        Description("Display Settings for Flat mode, shared by all viewports.")]
        internal DisplayModeSettingsFlat FlatDisplaySettings
        {
            get { return flatSettings; }
            set
            {
                flatSettings = value;
                UpdateScene();
            }
        }

        internal static DisplayModeSettingsRendered CreateRenderedDisplaySettings()
        {
            return new DisplayModeSettingsRendered();
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never),
        Category("Workspace - Display Settings"),
        Description("Display Settings for Rendered mode, shared by all viewports.")]
        internal DisplayModeSettingsRendered RenderedDisplaySettings
        {
            get { return RenderedDisplayOptions; }
            set
            {
                RenderedDisplayOptions = value;
                UpdateScene();
            }
        }

        // TRIAD ORIENTATION
        [DebuggerBrowsable(DebuggerBrowsableState.Never),
        Category("Workspace"),
        Description("Coordinate system orientation mode.")]
        internal orientationType OrientationMode2
        {
            // Exposes OrientationMode; the setter below also recomputes the view state that
            // depends on it.
            get { return OrientationMode; }
            set
            {
                // changed is captured before the assignment so the grid step can tell a real
                // change from a repeat of the same value.
                bool changed = OrientationMode != value;
                OrientationMode = value;

                // The value is stored before this early exit, so with no viewports the mode still
                // changes but nothing is recomputed.
                if (Viewports.Count == 0)
                    return;

                // Reflections are updated only when a render context exists and reports shader
                // support.
                if (renderContext != null && renderContext.ShadersSupported)
                    UpdateViewportReflections();

                if (IsDesignMode())
                {
                    Quaternion rotation;

                    // In the designer, the cameras are turned about the X axis: +90 degrees when
                    // the new mode is UpAxisY and -90 otherwise. Each camera's rotation is
                    // replaced by this rotation multiplied on the left of its current one.
                    if (OrientationMode == orientationType.UpAxisY)
                    {
                        rotation = new Quaternion(Vector3D.AxisX, 90);
                    }
                    else
                    {
                        rotation = new Quaternion(Vector3D.AxisX, -90);
                    }

                    foreach (Viewport vp in Viewports)
                    {
                        vp.Camera.Rotation = rotation * vp.Camera.Rotation;
                    }
                }

                // Entities are reloaded after any camera change, whenever at least one viewport
                // exists.
                ReloadEntities();

                foreach (Viewport vp in Viewports)
                {
                    // Grids are recompiled only when the mode actually changed and a render
                    // context exists, with the new OrientationMode passed in.
                    if (vp.Grid != null && changed && renderContext != null)
                    {
                        // this affects the vertices of the grid
                        vp.Grid.Compile(vp, new CompileParams(this), new RegenParams(Entities), OrientationMode);
                    }
                }
                
                // Only in design mode does the setter fit the view and refresh; at run time
                // neither happens here.
                if (IsDesignMode())
                {
                    ZoomFit();
                    UpdateScene();
                }
            }
        }

        /// <summary>
        /// Backing field, false by default; ShouldSerializeShowFps writes only true, and
        /// ResetShowFps restores false directly.
        /// </summary>
        private bool showFps;

        // Visibility of the text string that contains the current fps (frames per second).
        [Category("Workspace"),
        Description("Frame per second rate text visibility status.")]
        public bool ShowFps
        {
            get { return showFps; }
            set
            {
                showFps = value;
                UpdateScene();
            }
        }
        
        private bool ShouldSerializeShowFps()
        {
            return showFps;
        }
        
        internal void ResetShowFps()
        {
            showFps = false;
            UpdateScene();
        }

        // WorldUnits
        internal linearUnitsType GetLinearUnits()
        {
            // Units, like the pattern and hatch limits further down, are read from and written to
            // Document.
            return Document.Units;
        }

        internal void SetLinearUnits(linearUnitsType a)
        {
            Document.Units = a;
        }

        internal float GetLineWeightScale()
        {
            // GetLineWeightScale and SetLineWeightScale map to ZoomFactor.
            return ZoomFactor;
        }

        internal void SetLineWeightScale(float a)
        {
            ZoomFactor = a;
        }

        /// <summary>
        /// <para>Wait cursor mode. Controls if and when the wait cursor is displayed.</para>
        /// </summary>
        [Category("Workspace"),
        Description("Wait cursor mode. Controls if and when the wait cursor is displayed.")]
        public waitCursorType WaitCursorMode
        {
            // Public wrapper over WaitCursorMode2. RegenAndBoundingBox is the default that both
            // ShouldSerialize and Reset use.
            get { return WaitCursorMode2; }
            set { WaitCursorMode2 = value; }
        }

        private bool ShouldSerializeWaitCursorMode()
        {
            return WaitCursorMode2 != waitCursorType.RegenAndBoundingBox;
        }

        internal void ResetWaitCursorMode()
        {
            WaitCursorMode2 = waitCursorType.RegenAndBoundingBox;
        }

        /// <summary>
        /// <para>If true, OpenGL accelerated hardware modes are requested during viewport initialization. Set to false if the OpenGL hardware acceleration causes display problems.</para>
        /// </summary>
        [Category("Workspace - Initialization"),
        Description("If true, OpenGL accelerated hardware modes are requested during viewport initialization. Set to false if the OpenGL hardware acceleration causes display problems.")]
        public bool AskForHardwareAcceleration
        {
            // Stored in ControlData.askForHwAcc. The default comes from
            // DefaultAskForHardwareAcceleration, which returns true, so the designer writes the
            // property only when it is false.
            get { return ControlData.askForHwAcc; }
            set { ControlData.askForHwAcc = value; }
        }
        
        private bool ShouldSerializeAskForHardwareAcceleration()
        {
            return ControlData.askForHwAcc != DefaultAskForHardwareAcceleration();
        }
        
        internal void ResetAskForHardwareAcceleration()
        {
            ControlData.askForHwAcc = DefaultAskForHardwareAcceleration();
        }

        static private bool DefaultAskForHardwareAcceleration()
        {
            return true;
        }

        /// <summary>
        /// Asks for the Direct3D feature level 9_3.
        /// </summary>
        [Category("Workspace - Initialization"),
        Description("Asks for the Direct3D feature level 9_3.")]
        public bool AskForDirect3DLevel9_3
        {
            // Defaults to false: ShouldSerialize returns the flag itself, so only true is written,
            // and Reset clears it.
            get { return ControlData.askForLevel9_3; }
            set { ControlData.askForLevel9_3 = value; }
        }
        
        private bool ShouldSerializeAskForDirect3DLevel9_3()
        {
            return ControlData.askForLevel9_3;
        }
        
        internal void ResetAskForDirect3DLevel9_3()
        {
            ControlData.askForLevel9_3 = false;
        }

        /// <summary>
        /// <para>If true, Full Screen Anti-Aliasing modes are requested during viewport initialization. The number of samples can be set with the AntiAliasingSamples property.</para>
        /// </summary>
        [Category("Workspace - Initialization"),
        Description("If true, Full Screen Anti-Aliasing modes are requested during viewport initialization. The number of samples can be set with the AntiAliasingSamples property.")]
        public bool AskForAntiAliasing
        {
            // Same false-by-default serialization rule as AskForDirect3DLevel9_3.
            get { return ControlData.askForAntiAliasing; }
            set { ControlData.askForAntiAliasing = value; }
        }
        
        private bool ShouldSerializeAskForAntiAliasing()
        {
            return ControlData.askForAntiAliasing;
        }
        
        internal void ResetAskForAntiAliasing()
        {
            ControlData.askForAntiAliasing = false;
        }

        /// <summary>
        /// <para>Gets or sets a value indicating if full screen anti-aliasing is enabled. Available only if AskForAntiAliasing property is set to true in the constructor.</para>
        /// </summary>
        [Category("Workspace"),
        Description("Gets or sets a value indicating if full screen anti-aliasing is enabled. Available only if AskForAntiAliasing property is set to true in the constructor.")]
        public bool AntiAliasing
        {
            get { return ControlData.AntiAliasing; }
            set
            {
                // The flag is stored first, and then the render context, when present, updates its
                // anti-aliasing to match. Without a context, only the flag changes.
                ControlData.AntiAliasing = value;

                if (renderContext != null)
                {
                    renderContext.UpdateAntialiasing();
                }

                UpdateScene();
            }
        }
        
        private bool ShouldSerializeAntiAliasing()
        {
            return AntiAliasing;
        }
        
        internal void ResetAntiAliasing()
        {
            // Goes through the property, so a present render context is updated as well.
            AntiAliasing = false;
            UpdateScene();
        }

        /// <summary>
        /// <para>Gets or sets the number of desired samples for Full Screen Anti-Aliasing. The Full Screen Anti-alasing can be set with the AskForAntiAliasing property.</para>
        /// </summary>
        [Category("Workspace - Initialization"),
        Description("Gets or sets the number of desired samples for Full Screen Anti-Aliasing. The Full Screen Anti-alasing can be set with the AskForAntiAliasing property.")]
        public antialiasingSamplesNumberType AntiAliasingSamples
        {
            get { return ControlData.antialiasingSamples; }
            set { ControlData.antialiasingSamples = value; }
        }

        private bool ShouldSerializeAntiAliasingSamples()
        {
            // x4 is the default sample count: any other value is serialized, and Reset returns to
            // x4.
            return AntiAliasingSamples != antialiasingSamplesNumberType.x4;
        }

        private void ResetAntiAliasingSamples()
        {
            AntiAliasingSamples = antialiasingSamplesNumberType.x4;
        }

        /// <summary>
        /// <para>The company responsible for this GL implementation. This name does not change from release to release.</para>
        /// </summary>
        [Category("Workspace - OpenGL"),
        Description("The company responsible for this GL implementation. This name does not change from release to release.")]
        public string RendererVendor
        {
            get
            {
                // On Direct3D, no vendor string is given and an empty string is returned;
                // otherwise the context's VendorName is returned.
                if (renderContext.IsDirect3D)
                    return string.Empty;

                return renderContext.VendorName;
            }
        }

        /// <summary>
        /// <para>On output the object contains the OpenGL shading language version.</para>
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Version ShadingLanguageVersion
        {
            get
            {
                // Direct3D yields new Version(), which is 0.0. Otherwise the context is treated as
                // an OglRenderContext, and the cast throws InvalidCastException if it is some
                // other type.
                if (renderContext.IsDirect3D)
                    return new Version();

                return  ((OglRenderContext)renderContext).ShadingLanguageVersion;
            }
        }

        /// <summary>
        /// <para>Gets the OpenGL extensions.</para>
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string OpenglExtensions
        {
            get
            {
                // Same split as ShadingLanguageVersion: an empty string on Direct3D, otherwise the
                // value read through the OglRenderContext cast.
                if (renderContext.IsDirect3D)
                    return string.Empty;

                return ((OglRenderContext)renderContext).OpenglExtensions;
            }
        }

        /// <summary>
        /// <para>The maximum texture size allowed on current OpenGL implementation (in pixel).</para>
        /// </summary>
        [Category("Workspace - Graphics"),
        Description("The maximum texture size allowed on current OpenGL implementation (in pixel).")]
        public int MaxTextureSize
        {
            get
            {
                // Delegates to the render context. This getter and the renderer queries around it
                // dereference renderContext, so they need it to exist.
                return renderContext.MaxTextureSize();
            }
        }

        /// <summary>
        /// <para>Name of the renderer. This name is typically specific to a particular configuration of a hardware platform. It does not change from release to release.</para>
        /// </summary>
        [Category("Workspace - Graphics"),
        Description("Name of the renderer. This name is typically specific to a particular configuration of a hardware platform. It does not change from release to release.")]
        public string RendererName
        {
            // Trailing NUL characters are stripped, so "Name\0\0" becomes "Name"; NULs elsewhere
            // in the string are kept.
            get { return renderContext.RendererName.TrimEnd("\0".ToCharArray()); }
        }

        /// <summary>
        /// <para>Renderer version.</para>
        /// </summary>
        [Category("Workspace - Graphics"),
        Description("Renderer version.")]
        public Version RendererVersion
        {
            get { return renderContext.RendererVersion; }
        }

        internal int GetIntegerValue()
        {
            // GetIntegerValue and SetIntegerValue map to fpsTarget; DefaultIntegerValue returns
            // 10.
            return fpsTarget;
        }

        internal void SetIntegerValue(int a)
        {
            fpsTarget = a;
            // The progressive state is reset before the frame budget is recomputed, so the new
            // target starts from fresh state rather than from values accumulated under the old
            // one.
            ResetProgressiveState();
            UpdateFrameBudget();
        }

        internal static int DefaultIntegerValue()
        {
            return 10;
        }

        /// <summary>
        /// Gets or sets the maximum number of pattern repetitions allowed between two vertices of a curve.
        /// </summary>
        [Category("Workspace - Performance"),
        Description("Gets or sets the maximum number of pattern repetitions allowed between two vertices of a curve.")]
        public int MaxPatternRepetitions
        {
            get { return Document.MaxPatternRepetitions; }
            set
            {
                Document.MaxPatternRepetitions = value;
            }
        }

        private bool ShouldSerializeMaxPatternRepetitions()
        {
            // 1000 is the default limit, so the value is serialized only when it differs.
            return MaxPatternRepetitions != 1000;
        }

        internal void ResetMaxPatternRepetitions()
        {
            MaxPatternRepetitions = 1000;
        }

        /// <summary>
        /// Gets or sets the maximum number of hatch pattern lines allowed for an Hatch.
        /// </summary>
        [Category("Workspace - Performance"),
        Description("Gets or sets the maximum number of hatch pattern lines allowed for an Hatch.")]
        public int MaxHatchPatternLines
        {
            get { return Document.MaxHatchPatternLines; }
            set
            {
                Document.MaxHatchPatternLines = value;
            }
        }

        private bool ShouldSerializeMaxHatchPatternLines()
        {
            // 1000000 is the default hatch-line limit, and ResetMaxHatchPatternLines restores it.
            return MaxHatchPatternLines != 1000000;
        }

        internal void ResetMaxHatchPatternLines()
        {
            MaxHatchPatternLines = 1000000;
        }

        /// <summary>
        /// <para>Gets or sets the modality used by IsInFrustum() method.</para>
        /// </summary>
        [Category("Workspace - Performance"),
        Description("Gets or sets the modality used by IsInFrustum() method.")]
        public Camera.perspectiveFitType IsInFrustumMode
        {
            get { return isInFrustumMode; }
            set { isInFrustumMode = value; }
        }
        
        private bool ShouldSerializeIsInFrustumMode()
        {
            // EntireBoundingBox is the default mode. The setter above only stores the value and
            // does not refresh the scene.
            return !isInFrustumMode.Equals(Camera.perspectiveFitType.EntireBoundingBox);
        }
        
        internal void ResetIsInFrustumMode()
        {
            isInFrustumMode = Camera.perspectiveFitType.EntireBoundingBox;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never),
        Category("Workspace - Display Settings"),
        Description("Hidden Lines settings.")]
        internal HiddenLinesSettings HiddenLines
        {
            get { return HiddenLinesOptions; }
            set
            {
                HiddenLinesOptions = value;
                
                // The new settings are stored first, and user interface elements are recompiled
                // only when a render context exists.
                if (renderContext != null)
                    CompileUserInterfaceElements();

                UpdateScene();
            }
        }

        internal static HiddenLinesSettings CreateDefaultHiddenLinesSettings()
        {
            return new HiddenLinesSettings();
        }


        internal virtual void OnToolBarButtonClicked(object sender, System.ComponentModel.HandledEventArgs e)
        {
            // When a handler has already dealt with the click, the pending action becomes the
            // action mode and no button-specific handling runs, so IsHiddenLinesEnabled is left
            // untouched on this path.
            if (e.Handled)
            {
                ActionMode = PendingAction;
                return;
            }

            // IsHiddenLinesEnabled is raised while the button is handled and lowered again at the
            // end.
            IsHiddenLinesEnabled = true;
            bool wait = false;
            actionType newAction = actionType.None;
            ToolBarButton tabButton = (ToolBarButton)sender;

            // Buttons fall into two groups. Modal ones set wait and pick an action only on
            // Mouseup: zoom window and magnifying glass always, and zoom, pan and rotate when
            // enabled on the active viewport. Command ones act on Mouseup and release the button
            // at once: zoom fit, home and share.
            if (tabButton is ZoomWindowToolBarButton)
            {
                if (tabButton.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
                {
                    newAction = actionType.ZoomWindow;
                }

                wait = true;
            }
            else if (tabButton is MagnifyingGlassToolBarButton)
            {
                if (tabButton.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
                {
                    newAction = actionType.MagnifyingGlass;
                }

                wait = true;
            }
            else if (tabButton is ZoomToolBarButton)
            {
                // Zoom, pan and rotate depend on the active viewport's settings. When the feature
                // is disabled, wait stays false and newAction stays None, so the final block does
                // nothing.
                if (GetActiveViewport().Zoom.Enabled)
                {
                    if (tabButton.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
                    {
                        newAction = actionType.Zoom;
                    }

                    wait = true;
                }
            }
            else if (tabButton is PanToolBarButton)
            {
                if (GetActiveViewport().Pan.Enabled)
                {
                    if (tabButton.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
                    {
                        newAction = actionType.Pan;
                    }

                    wait = true;
                }
            }
            else if (tabButton is RotateToolBarButton)
            {
                if (GetActiveViewport().Rotate.Enabled)
                {
                    if (tabButton.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
                    {
                        newAction = actionType.Rotate;
                    }

                    wait = true;
                }
            }
            else if (tabButton is ZoomFitToolBarButton)
            {
                if (tabButton.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
                {
                    ZoomFit();
                    // After the fit, BackgroundProgressValue is set to the active viewport index
                    // and the button is released.
                    BackgroundProgressValue = GetActiveViewportIndex();
                    tabButton.Parent.ReleaseButton(this);
                }
            }
            else if (tabButton is HomeToolBarButton)
            {
                if (tabButton.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
                {
                    // Camera animation follows the active viewport's view cube icon when it has
                    // one, and falls back to the workspace's AnimateCamera otherwise.
                    bool animateCamera = GetActiveViewport().ViewCubeIcon != null ? GetActiveViewport().ViewCubeIcon.AnimateCamera : AnimateCamera;
                    SetInitialView(true, animateCamera);
                    BackgroundProgressValue = GetActiveViewportIndex();
                    tabButton.Parent.ReleaseButton(this);
                }
            }
            else if (tabButton is ShareToolBarButton)
            {
                if (tabButton.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
                {
                    // Shows a message box with the two Messages strings as text and caption, then
                    // releases the button.
                    MessageBox.Show(Messages.ShareToolBarButton10, Messages.ShareToolBarButton11);
                    tabButton.Parent.ReleaseButton(this);
                }
            }

            // Example: a Pan press with pan enabled. On Mouseup, newAction is Pan and becomes
            // ActionMode; in any other state, the button is released and ActionMode is unchanged.
            if (wait)
            {
                if (tabButton.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
                {
                    ActionMode = newAction;
                }
                else
                {
                    tabButton.Parent.ReleaseButton(this);
                }
            }

            IsHiddenLinesEnabled = false;
        }

        private protected virtual void SetInitialView(bool a, bool b)
        {
            // Both flags pass straight to SetView together with the active viewport's InitialView.
            // The home button calls it with true and its computed animation flag.
            SetView(GetActiveViewport().InitialView, a, b);
        }

        /// <summary>
        /// PROGRESSBAR SETTINGS
        /// </summary>
        [Category("Workspace - User Interface"),
        Description("Progress bar settings.")]
        public ProgressBar ProgressBar
        {
            get { return ProgressIndicator; }
            set
            {
                // The new progress bar is linked to this workspace and notified with a null
                // argument before the refresh. ResetProgressBar links a new instance without that
                // notification.
                ProgressIndicator = value;
                ProgressIndicator.ParentWorkspace = this;
                ProgressIndicator.workspacePropertyChanged(this, null);
                UpdateScene();
            }
        }

        private bool ShouldSerializeProgressBar()
        {
            // Whether the progress bar is serialized is decided by the progress bar itself.
            return ProgressIndicator.ShouldSerialize();
        }

        private void ResetProgressBar()
        {
            ProgressIndicator = new ProgressBar();
            ProgressIndicator.ParentWorkspace = this;
            UpdateScene();
        }

        /// <summary>
        /// <para>Gets the SimulationTimeLine of the control.</para>
        /// </summary>
        internal SimulationTimeLine GetSimulationTimeLine()
        {
            return SimulationTimeline;
        }
    }
}
