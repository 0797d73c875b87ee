/*
 * Holds the workspace's display, selection, initialization and performance settings, the toolbar
 * click handling, registry lookups for install paths, and the shader-based shadowed scene drawing.
 * Most plain property setters store the value and call RefreshWorkspace, while dependency-property
 * change callbacks copy the new value into a settings object and call Invalidate only when
 * IsListeningToDXEvents is true. Several settings come with a matching NonDefault check and a
 * Reset method that restore a fixed default. For drawing, DrawScene3 either takes the legacy path
 * when shaders are unsupported or runs DrawShadowedScene, which loops over shadow passes and then
 * calls RestoreRenderState.
 */
using System;
using System.ComponentModel;
using System.Windows;
using devDept.Diagnostic;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Defines a workspace containing a 3D scene, providing methods and events to handle updating, zooming, panning, adding and removing entities.
	/// </summary>
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
        #region Support Methods

        /// <summary>
        /// Used by HasTransparentViewport with each viewport's DisplayMode, so the decision depends
        /// only on the mode and the hidden-lines color method.
        /// </summary>
        bool RequiresTransparencyPass(displayType dm)
        {
			// Wireframe mode never takes the transparency pass. Hidden mode takes it only when hidden
			// lines are not drawn in the background color. Every other display mode always takes
			// it.
			return dm != displayType.Wireframe && (dm != displayType.Hidden || HiddenLines.ColorMethod != hiddenLinesColorMethodType.BackgroundColor);
		}

		/// <summary>
		/// Returns true as soon as any viewport's EffectiveDisplayMode is Hidden, and false when
		/// none is or when Viewports is empty.
		/// </summary>
		bool HasRenderedViewport()
		{
            foreach (Viewport vp in Viewports)
                if (vp.EffectiveDisplayMode == displayType.Hidden)
                    return true;

            return false;
		}

        /// <summary>
        /// Returns true only when AccurateTransparency is on and at least one viewport's
        /// DisplayMode needs the transparency pass; with AccurateTransparency off the viewports are
        /// not examined at all.
        /// </summary>
        bool HasTransparentViewport()
        {
            // Short-circuits on AccurateTransparency first, so a workspace with it off returns
            // false even if every viewport is in a mode like Rendered.
            if (AccurateTransparency)
                foreach (Viewport vp in Viewports)
                    if (RequiresTransparencyPass(vp.DisplayMode))
                        return true;

            return false;
        }

        /// <summary>
        /// Reads the border straight from the dependency property, not from the viewportBorder
        /// field that OnViewportBorderChanged keeps in step.
        /// </summary>
        internal BorderSettings GetViewportBorder()
        {
            return (BorderSettings)GetValue(ViewportBorderProperty);
        }

        /// <summary>
        /// SetCurrentValue is used so the new border sets the current value without replacing any
        /// binding or style that drives the property.
        /// </summary>
        internal void SetViewportBorder(BorderSettings border)
        {
            SetCurrentValue(ViewportBorderProperty, border);
        }

        /// <summary>
        /// Moves logical-tree ownership from the old border to the new one, keeps the
        /// viewportBorder field matching the property, and never lets the property settle on null.
        /// </summary>
        private static void OnViewportBorderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Workspace workspace = (Workspace)d;
            BorderSettings newBorder = (BorderSettings)e.NewValue;
            BorderSettings oldBorder = (BorderSettings)e.OldValue;

            // The old border is unhooked first, so a border object is not left pointing to this
            // workspace after it has been replaced.
            if (oldBorder != null)
            {
                oldBorder.ParentWorkspace = null;
                workspace.RemoveLogicalChildElement(oldBorder);
            }

            // A null value is swapped for a fresh default BorderSettings through
            // SetViewportBorder, and this call returns before the field, logical child or parent
            // link are touched.
            if (newBorder == null)
            {
                workspace.SetViewportBorder(new BorderSettings());
                return;
            }

            // The field, the logical child and the ParentWorkspace back-reference are all set
            // before Invalidate, so the redraw sees the new border.
            workspace.viewportBorder = newBorder;
            workspace.AddLogicalChildElement(newBorder);
            newBorder.ParentWorkspace = workspace;
            workspace.Invalidate();
        }

        #endregion

        #region Properties

		/// <summary>
		/// Gets or sets the color of each faces backface. Backface color is used in face selection mode for unselected faces that are not visible from the current viewing angle.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		[Category("Workspace"), Description("Backface color, shared by all viewports.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal BackfaceSettings Backface
		{
			get 
			{ 
				return backface;
			}
			set
			{
				// No null check: the stored value is used as given and RefreshWorkspace runs after
				// every assignment.
				backface = value;

                RefreshWorkspace();
			}
		}

        /// <summary>
        /// Gets or sets the ambient occlusionsettings.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AmbientOcclusionSettings AmbientOcclusion
        {
            get
            {
                return aoSettings;
            }
            set
            {
                // The existing ambient-occlusion compositing resource on the render context is
                // disposed and cleared whenever new settings are assigned; with no context nothing
                // is disposed and only the settings are stored.
                if (ctx?.aoCompositing != null)
                {
                    ctx.aoCompositing.Dispose();
                    ctx.aoCompositing = null;
                }

                aoSettings = value;

                RefreshWorkspace();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if the ambient occlusion is enabled.
        /// </summary>
        /// <value>
        /// true if enabled; otherwise, false.
        /// </value>
        [Category("Ambient Occlusion"), Description("Ambient Occlusion settings, shared by all viewports.")]
        public bool EnableAmbientOcclusion
        {
            get { return (bool)GetValue(EnableAmbientOcclusionProperty); }
            set { SetCurrentValue(EnableAmbientOcclusionProperty, value); }
        }

        /// <summary>
        /// Copies the new flag into the AmbientOcclusion settings object; with no settings object
        /// the flag stays only in the dependency property.
        /// </summary>
        private static void OnAmbientOcclusionEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Workspace workspace = (Workspace)d;
            bool val = (bool)e.NewValue;

            if (workspace.AmbientOcclusion != null)
            {
                workspace.AmbientOcclusion.Enabled = val;
                // The redraw is requested only while the workspace listens to DX events, so a
                // change made before then is stored without an Invalidate.
                if (workspace.IsListeningToDXEvents())
                    workspace.Invalidate();
            }
        }


        /// <summary>
        /// Gets or sets the selection settings.
        /// </summary>
        /// <value>The selection settings.</value>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SelectionSettings Selection
		{
            get
            {
				return selection;
			}
            set
            {
				selection = value;

                RefreshWorkspace();
            }
        }

        /// <summary>
        /// Gets or sets the color that the selected entities (lines, (internal) wires, faces, tessellations, vertices...) adopt when they are selected.
        /// </summary>
        [Obsolete("Use SelectionSettings Workspace.Selection instead.")]
        [Category("Workspace - Selection"), Description("Color of selected entities, shared by all viewports.")]
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Drawing.Color SelectionColor
        {
			get { return (System.Drawing.Color)GetValue(SelectionColorProperty); }
            set { SetCurrentValue(SelectionColorProperty, value); }
		}

        /// <summary>
        /// Keeps the obsolete SelectionColor property in step by writing its new value into
        /// Selection.Color.
        /// </summary>
        private static void OnSelectionColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Workspace workspace = (Workspace)d;
            System.Drawing.Color val = (System.Drawing.Color)e.NewValue;

            workspace.Selection.Color = val;
            if (workspace.IsListeningToDXEvents())
                workspace.Invalidate();
        }


        /// <summary>
        /// Gets or sets the color that the selected entities (lines, (internal) wires, faces, tessellations, vertices...) adopt when they are selected with a dynamic method.
        /// </summary>
        [Obsolete("Use SelectionSettings Workspace.Selection instead.")]
        [Category("Workspace - Selection"), Description("Color of dynamic selection, shared by all viewports.")]
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Drawing.Color SelectionColorDynamic
        {
			get { return (System.Drawing.Color)GetValue(SelectionColorDynamicProperty); }
            set { SetCurrentValue(SelectionColorDynamicProperty, value); }
		}

        /// <summary>
        /// Same forwarding as the selection color, but into Selection.ColorDynamic for the
        /// dynamic-selection color.
        /// </summary>
        private static void OnSelectionColorDynamicChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Workspace workspace = (Workspace)d;
            System.Drawing.Color val = (System.Drawing.Color)e.NewValue;

            workspace.Selection.ColorDynamic = val;
            if (workspace.IsListeningToDXEvents())
                workspace.Invalidate();
        }


        /// <summary>
        /// The line weight scale factor for selected entities, shared by all viewports.
        /// </summary>
        [Obsolete("Use SelectionSettings Workspace.Selection instead.")]
        [Category("Workspace - Selection"), Description("The line weight scale factor for selected entities, shared by all viewports.")]
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float SelectionLineWeightScaleFactor
        {
			get { return (float)GetValue(SelectionLineWeightScaleFactorProperty); }
            set { SetCurrentValue(SelectionLineWeightScaleFactorProperty, value); }
		}

        /// <summary>
        /// Forwards the scale factor into Selection.LineWeightScaleFactor and redraws only while DX
        /// events are being listened to.
        /// </summary>
        private static void OnSelectionLineWeightScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Workspace workspace = (Workspace)d;
            float val = (float)e.NewValue;

            workspace.Selection.LineWeightScaleFactor = val;
            if (workspace.IsListeningToDXEvents())
                workspace.Invalidate();
        }

        /// <summary>
        /// Display Settings for Wireframe mode, shared by all viewports.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [Category("Workspace - Display Settings"), Description("Display Settings for Wireframe mode, shared by all viewports.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal DisplayModeSettings WireframeSettings
        {
			get 
			{
				return displaySettingsWire;
			}
			set 
			{
				displaySettingsWire = value;

                RefreshWorkspace();
			}
		}

        /// <summary>
        /// Return a new DisplayMode_Wire with the default settings.
        /// </summary>
        internal static DisplayModeSettings CreateWireframeSettings()
        {
            // Each call builds a new instance, so callers that store the result do not share
            // settings objects with each other.
            return new DisplayModeSettings();
        }

        /// <summary>
        /// Return a new DisplayMode_Shaded with the default settings.
        /// </summary>
        internal static DisplayModeSettingsShaded CreateShadedSettings()
        {
            return new DisplayModeSettingsShaded();
        }

        /// <summary>
        /// Return a new DisplayMode_Flat with the default settings.
        /// </summary>
        internal static DisplayModeSettingsFlat CreateFlatSettings()
        {
            return new DisplayModeSettingsFlat();
        } 

        /// <summary>
        /// Display Settings for Shaded mode, shared by all viewports.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [Category("Workspace - Display Settings"), Description("Display Settings for Shaded mode, shared by all viewports.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal DisplayModeSettingsShaded ShadedSettings
        {
			get 
			{
				return displaySettingsShaded;
			}
			set 
			{
				displaySettingsShaded = value;

                RefreshWorkspace();
			}
		}

        /// <summary>
        /// Display Settings for Flat mode, shared by all viewports.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [Category("Workspace - Display Settings"), Description("Display Settings for Flat mode, shared by all viewports.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal DisplayModeSettingsFlat FlatSettings
        {
			get 
			{ 
				return displaySettingsFlat;
			}
			set 
			{
				displaySettingsFlat = value;

                RefreshWorkspace();
			}
		}

        /// <summary>
        /// Return a new DisplayMode_Rendered with the default settings.
        /// </summary>
        internal static DisplayModeSettingsRendered CreateRenderedSettings()
        {
            return new DisplayModeSettingsRendered();
        }

        /// <summary>
        /// Display Settings for Rendered mode, shared by all viewports.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [Category("Workspace - Display Settings"), Description("Display Settings for Rendered mode, shared by all viewports.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal DisplayModeSettingsRendered RenderedSettings
        {
			get 
			{
				return displaySettingsRendered;
			}
			set 
			{
				displaySettingsRendered = value;

                RefreshWorkspace();
			}
		}

        /// <summary>Coordinate system orientation mode.</summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [Category("Workspace"), Description("Coordinate system orientation mode.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal orientationType Orientation
        {
            get
            {
				return orientation;
            }
            set
            {
				// The change flag is taken before the field is overwritten, because the getter
				// reads the same field; assigning the current value again gives false.
				bool IsOrientationChanged = Orientation != value;

                orientation = value;

                // With no viewports the new orientation is stored but nothing else in this setter
                // runs: no reflection update, camera rotation or recompile flag.
                if (Viewports.Count == 0) return;
                
                // Planar reflections are refreshed only when a render context exists and it
                // supports shaders.
                if (ctx != null && ctx.ShadersSupported)
                    UpdatePlanarReflections();
				
				// Camera rotation happens only in design mode and only on a real change, so
				// setting the same orientation twice does not rotate twice.
				if (IsDesignMode() && IsOrientationChanged)
				{
					Quaternion orig;

					// XFront rotates by +90 degrees about the X axis and any other value by -90;
					// the quaternion is multiplied on the left, so it is applied after each
					// viewport camera's current rotation.
					if (orientation == orientationType.XFront)
						orig = new Quaternion(Vector3D.AxisX, 90);
					else
						orig = new Quaternion(Vector3D.AxisX, -90);

					foreach (Viewport vp in Viewports)
						vp.Camera.Rotation = orig * vp.Camera.Rotation;
				}

				// Marks the tools for recompilation on every setter call that gets past the
				// empty-viewport check, even when the orientation did not change.
				mustRecompileTools = true;

                foreach (Viewport vp in Viewports)
                {
                    // The origin symbol is redrawn with the new orientation only for viewports
                    // that have one, only on a real change and only once a render context exists.
                    if (vp.OriginSymbol != null && IsOrientationChanged && ctx != null)
						vp.OriginSymbol.DrawOrigin(vp, new CompileParams(this), new RegenParams(Entities), orientation);
                }

				// Zooming to fit and refreshing are limited to design mode; at run time the caller
				// must refresh.
				if (IsDesignMode()) {
					ZoomFit();
					RefreshWorkspace();
				}
			}
		}
        
        /// <summary>Frame per second rate text visibility status.</summary>
        [Category("Workspace"), Description("Frame per second rate text visibility status.")]
        public bool ShowFps
        {
           get
			{
				return showFps;
			}
			set
			{
				showFps = value;

                RefreshWorkspace();
			}
        }

        /// <summary>
        /// Returns the backing field directly, the same value the ShowFps getter gives.
        /// </summary>
        bool GetShowFps()
        {
            return showFps;
        }

        /// <summary>
        /// Goes through the ShowFps setter, so hiding the text also triggers RefreshWorkspace.
        /// </summary>
        internal void HideFps()
		{
			ShowFps = false;
		}

        /// <summary>Scene units.</summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal linearUnitsType LinearUnits
        {
           // Units are not stored on the workspace; reading and writing go to the scene document.
           get { return sceneDocument.Units; }
           set { sceneDocument.Units = value; }
        }

        /// <summary>Wait cursor mode. Controls if and when the wait cursor is displayed.</summary>
        [Category("Workspace"), Description("Wait cursor mode. Controls if and when the wait cursor is displayed.")]
        public waitCursorType WaitCursorMode
        {
           get { return waitCursorMode; }
           set { waitCursorMode = value; }
        }

        /// <summary>
        /// Returns false only when the mode is RegenAndBoundingBox, which is the value
        /// ResetWaitCursorMode restores.
        /// </summary>
        bool CanShowWaitCursor()
        {
            return waitCursorMode != waitCursorType.RegenAndBoundingBox;
        }

        internal void ResetWaitCursorMode()
        {
            waitCursorMode = waitCursorType.RegenAndBoundingBox;
        }

        /// <summary>If true, OpenGL accelerated hardware modes are requested during viewport initialization. Set to false if the OpenGL hardware acceleration causes display problems.</summary>
        [Category("Workspace - Initialization"), Description("If true, OpenGL accelerated hardware modes are requested during viewport initialization. Set to false if the OpenGL hardware acceleration causes display problems.")]
        public bool AskForHardwareAcceleration
        {
			get {return rippedStuff.askForHwAcc;}
			set {rippedStuff.askForHwAcc = value;}
		}

        /// <summary>
        /// Compares the hardware-acceleration flag with its default of true, so only false counts
        /// as non-default.
        /// </summary>
        bool IsHardwareAccelerationNonDefault()
        {
            return rippedStuff.askForHwAcc != DefaultAskForHardwareAcceleration();
        }

        internal void ResetAskForHardwareAcceleration()
        {
            rippedStuff.askForHwAcc = DefaultAskForHardwareAcceleration();
        }

        static bool DefaultAskForHardwareAcceleration()
        {
            return true;
        }

        /// <summary>Asks for the Direct3D feature level 9_3.</summary>
        [Category("Workspace - Initialization"), Description("Asks for the Direct3D feature level 9_3.")]
        public bool AskForDirect3DLevel9_3
        {
            get { return rippedStuff.askForLevel9_3; }
            set { rippedStuff.askForLevel9_3 = value; }
        }

        /// <summary>
        /// Reads the same flag as the AskForDirect3DLevel9_3 getter; ResetAskForDirect3DLevel9_3
        /// sets it back to false.
        /// </summary>
        bool GetAskForDirect3DLevel9_3()
        {
            return rippedStuff.askForLevel9_3;
        }

        internal void ResetAskForDirect3DLevel9_3()
        {
            rippedStuff.askForLevel9_3 = false;
        }

        /// <summary>
        /// If true, Full Screen Anti-Aliasing modes are requested during viewport initialization. The number of samples can be set with the AntiAliasingSamples property.
        /// </summary>
        [Category("Workspace - Initialization"), Description("If true, Full Screen Anti-Aliasing modes are requested during viewport initialization. The number of samples can be set with the AntiAliasingSamples property.")]
        public bool AskForAntiAliasing
        {
			get {return rippedStuff.askForAntiAliasing;}
			set {rippedStuff.askForAntiAliasing = value;}
		}

        bool GetAskForAntiAliasing()
        {
            return rippedStuff.askForAntiAliasing;
        }

        internal void ResetAskForAntiAliasing()
        {
            rippedStuff.askForAntiAliasing = false;
        }

        /// <summary>Gets or sets a value indicating if full screen anti-aliasing is enabled. Available only if AskForAntiAliasing property is set to true in the constructor.</summary>
        [Category("Workspace"), Description("Gets or sets a value indicating if full screen anti-aliasing is enabled. Available only if AskForAntiAliasing property is set to true in the constructor.")]
        public bool AntiAliasing
        {
			get { return rippedStuff.AntiAliasing; }
			set
			{
				rippedStuff.AntiAliasing = value;

				// Without a render context the flag is only stored; with one the context updates
				// its anti-aliasing and a recompile is requested before the refresh.
				if (ctx != null)
                {
					ctx.UpdateAntialiasing();
					mustRecompile();
                }

                RefreshWorkspace();
			}
		}

        bool GetAntiAliasing() { return AntiAliasing; }

        /// <summary>
        /// Goes through the AntiAliasing setter, so the context update, recompile and refresh in
        /// that setter also happen here before the extra refresh.
        /// </summary>
        internal void ResetAntiAliasing()
        {
            AntiAliasing = false;
            RefreshWorkspace();
        }

        /// <summary>
        /// Gets or sets the number of desired samples for Full Screen Anti-Aliasing. The Full Screen Anti-alasing can be set with the AskForAntiAliasing property.
        /// </summary>
        [Category("Workspace - Initialization"), Description("Gets or sets the number of desired samples for Full Screen Anti-Aliasing. The Full Screen Anti-alasing can be set with the AskForAntiAliasing property.")]
        public antialiasingSamplesNumberType AntiAliasingSamples
        {
			get {return rippedStuff.antialiasingSamples;}
			set {rippedStuff.antialiasingSamples = value;}
		}

        /// <summary>
        /// The sample count default is 4X; any other value counts as non-default, and
        /// ResetAntiAliasingSamples puts 4X back.
        /// </summary>
        bool IsAntiAliasingSamplesNonDefault()
        {
            return AntiAliasingSamples != antialiasingSamplesNumberType._4X;
        }

        void ResetAntiAliasingSamples()
        {
            AntiAliasingSamples = antialiasingSamplesNumberType._4X;
        }

        /// <summary>
        /// The company responsible for this GL implementation. This name does not change from release to release.
        /// </summary>
        [Category("Workspace - OpenGL"), Description("The company responsible for this GL implementation. This name does not change from release to release.")]
        public string RendererVendor => ctx.IsDirect3D ? string.Empty : ctx.VendorName;

        /// <summary>
        /// Gets the shading language version of the OpenGL implementation.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Version ShadingLanguageVersion => !ctx.IsDirect3D ? ((OglRenderContext)ctx).ShadingLanguageVersion : new Version(0, 0);

        /// <summary>Gets the extensions supported by the OpenGL implementation.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string OpenglExtensions => ctx.IsDirect3D ? string.Empty : ((OglRenderContext)ctx).OpenglExtensions;

        /// <summary>
        /// The maximum texture size allowed on current OpenGL implementation (in pixel).
        /// </summary>
        [Category("Workspace - Graphics"), Description("The maximum texture size allowed on current OpenGL implementation (in pixel).")]
        public int MaxTextureSize => ctx.MaxTextureSize();

        /// <summary>
        /// Name of the renderer. This name is typically specific to a particular configuration of a hardware platform. It does not change from release to release.
        /// </summary>
        [Category("Workspace - Graphics"), Description("Name of the renderer. This name is typically specific to a particular configuration of a hardware platform. It does not change from release to release.")]
        public string RendererName => ctx.RendererName.TrimEnd('\0'); // For unknow reason the name contains a '\0' char at the end on some computers, so this is to ensure to return the right string

        /// <summary>Renderer version.</summary>
        [Category("Workspace - Graphics"), Description("Renderer version.")]
        public Version RendererVersion => ctx.RendererVersion;

        /// <summary>
        /// Gets or sets the pick aperture.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal int PickAperture
        {
			// Each assignment, even of the same value, resets batch sizing and updates the frame
			// time limit, since both depend on the aperture.
			get{return pickAperture;}
			set
			{
				pickAperture = value;

                ResetBatchSizing();
                UpdateFrameTimeLimit();
			}
		}

        /// <summary>
        /// The pick aperture default is 10; assigning through PickAperture also resets batch sizing
        /// and the frame time limit.
        /// </summary>
        internal static int DefaultPickAperture()
		{
            return 10;
		}

        /// <summary>Gets or sets the maximum number of pattern repetitions allowed between two vertices of a curve.</summary>
        [Category("Workspace - Performance"), Description("Gets or sets the maximum number of pattern repetitions allowed between two vertices of a curve.")]
        public int MaxPatternRepetitions
        {
            get { return sceneDocument.MaxPatternRepetitions; }
            set { sceneDocument.MaxPatternRepetitions = value; }
        }

        /// <summary>
        /// The default is 1000 repetitions; the value itself lives on the scene document, not on
        /// the workspace.
        /// </summary>
        bool IsMaxPatternRepetitionsNonDefault()
        {
            return MaxPatternRepetitions != 1000;
        }

        internal void ResetMaxPatternRepetitions()
        {
            MaxPatternRepetitions = 1000;
        }

        /// <summary>
        /// Gets or sets the maximum number of hatch pattern lines allowed for an Hatch.
        /// </summary>
        [Category("Workspace - Performance"), Description("Gets or sets the maximum number of hatch pattern lines allowed for an Hatch.")]
        public int MaxHatchPatternLines
        {
            get { return sceneDocument.MaxHatchPatternLines; }
            set { sceneDocument.MaxHatchPatternLines = value; }
        }

        /// <summary>
        /// The default is 1,000,000 hatch pattern lines, stored on the scene document like the
        /// pattern repetitions.
        /// </summary>
        bool IsMaxHatchPatternLinesNonDefault()
        {
            return MaxHatchPatternLines != 1000000;
        }

        internal void ResetMaxHatchPatternLines()
        {
            MaxHatchPatternLines = 1000000;
        }

        /// <summary>Gets or sets the modality used by IsInFrustum() method.</summary>
        [Category("Workspace - Performance"), Description("Gets or sets the modality used by IsInFrustum() method.")]
        public devDept.Eyeshot.Camera.perspectiveFitType IsInFrustumMode
        {
            get { return isInFrustum; }
            set { isInFrustum = value; }
        }

        /// <summary>
        /// Circumcircle is the default fit mode; any other perspectiveFitType counts as
        /// non-default.
        /// </summary>
        bool IsInFrustumModeNonDefault()
        {
            return IsInFrustumMode != devDept.Eyeshot.Camera.perspectiveFitType.Circumcircle;
        }

        internal void ResetIsInFrustumMode()
        {
            IsInFrustumMode = devDept.Eyeshot.Camera.perspectiveFitType.Circumcircle;
        }

        /// <summary>Hidden Lines settings.</summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [Category("Workspace - Display Settings"), Description("Hidden Lines settings.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal HiddenLinesSettings HiddenLines2
        {
			get 
			{ 
				return HiddenLines;
			}
			set 
			{
                // HiddenLines2 wraps HiddenLines; assigning through it also recompiles the
                // user-interface elements when a render context exists, then refreshes.
                HiddenLines = value;

                if (ctx != null)
                    CompileUserInterfaceElements();

                RefreshWorkspace();
			}
		}

        internal static HiddenLinesSettings CreateHiddenLinesSettings()
        {
            return new HiddenLinesSettings();
        }

        #endregion

        #region Events

        #region ToolBarButtonClick
        /// <summary>
        /// Turns a toolbar button's press state into an ActionMode or a one-shot camera command,
        /// and releases the toolbar's buttons when a button ends up up or after a one-shot command.
        /// </summary>
        internal virtual void OnToolBarButtonClicked(object sender, System.ComponentModel.HandledEventArgs e)
        {
            // When a handler has already handled the click, the previous action mode is put back
            // and no button is examined.
            if (e.Handled)
            {
                ActionMode = lastActiveAction;
                return;
            }

            // The flag stays true for the whole dispatch below and is cleared at the end of the
            // method.
            isHandlingToolBarButtonClick = true;

			bool found = false;
			actionType at = actionType.None;
            // The cast assumes the sender is a ToolBarButton; each branch below checks a concrete
            // button subclass.
            ToolBarButton button = (ToolBarButton)sender;

            // check the type of button
            if (button is ZoomWindowToolBarButton)
            {
                if (button.GetState() == ToolBarButton.pressState.down) at = actionType.ZoomWindow;
                found = true;
            }
            else if (button is MagnifyingGlassToolBarButton)
            {
                if (button.GetState() == ToolBarButton.pressState.down) at = actionType.MagnifyingGlass;
                found = true;
            }
            else if (button is ZoomToolBarButton)
            {
                // Zoom, Pan and Rotate count as found only when the active viewport has that tool
                // enabled; a disabled tool leaves found false, so no action mode is set and
                // buttons are not released here.
                if (ActiveViewport().Zoom.Enabled)
                {
                    if (button.GetState() == ToolBarButton.pressState.down)
                        at = actionType.Zoom;
                    found = true;
                }
            }
            else if (button is PanToolBarButton)
            {
                if (ActiveViewport().Pan.Enabled)
                {
                    if (button.GetState() == ToolBarButton.pressState.down)
                        at = actionType.Pan;
                    found = true;
                }
            }
            else if (button is RotateToolBarButton)
            {
                if (ActiveViewport().Rotate.Enabled)
                {
                    if (button.GetState() == ToolBarButton.pressState.down)
                        at = actionType.Rotate;
                    found = true;
                }
            }
            else if (button is ZoomFitToolBarButton)
            {
                // Zoom fit and Home act only on the press-down state, remember the active viewport
                // index and release all buttons, so they never become a lasting action mode.
                if (button.GetState() == ToolBarButton.pressState.down )
                {
                    ZoomFit();
                    lastViewportIndex = ActiveViewportIndex;
                    button.ParentToolbar.ReleaseAllButtons(this);
                }
            }
            else if (button is HomeToolBarButton)
            {
                if (button.GetState() == ToolBarButton.pressState.down )
                {
                    // The zoom animation follows the view cube icon's AnimateCamera when the
                    // active viewport has one, otherwise the workspace's AnimateCamera; rotation
                    // is always animated.
                    bool animate = ActiveViewport().ViewCubeIcon == null ? AnimateCamera : ActiveViewport().ViewCubeIcon.AnimateCamera;

                    GoToHomeView(true, animate);
                    lastViewportIndex = ActiveViewportIndex;
                    button.ParentToolbar.ReleaseAllButtons(this);
                }
            }
            else if (button is ShareToolBarButton && button.GetState() == ToolBarButton.pressState.down)
            {
                // Only reached when the share button is down; after the message box closes all
                // buttons are released, and found stays false so ActionMode is not changed.
                System.Windows.MessageBox.Show("We encourage you to use the superior DXF format to share your 3D data! QuickView and Zoom let you view DXF content without having to install AutoCAD DWG TrueView!", "DXF's Superior Versatility");
                button.ParentToolbar.ReleaseAllButtons(this);
            }

            // A found button that is down starts its action; one that is up, for example a second
            // click that toggles it off, releases every button on its toolbar instead.
            if (found)
            {
                if (button.GetState() == ToolBarButton.pressState.down)
                    // start the selected action
                    ActionMode = at;
                else
                    button.ParentToolbar.ReleaseAllButtons(this);
            }

            isHandlingToolBarButtonClick = false;
        }

        private protected virtual void GoToHomeView(bool animateRotation, bool animateZoom)
        {
            // Virtual so derived workspaces can change the home behaviour; by default it sets the
            // Home view with the given animation flags.
            SetView(viewType.Home, animateRotation, animateZoom);
        }
        #endregion

        #endregion

        #region User Interface

        /// <summary>Progress bar settings.</summary>
        [Category("Workspace - User Interface"), Description("Progress bar settings.")]
        public ProgressBar ProgressBar
        {
			get { return progressBar; }
			set
			{
				progressBar = value;

                // A null assignment is replaced by a new ProgressBar, so the field is never left
                // null by this setter.
                if (progressBar == null)
                {
                    progressBar = new ProgressBar();
                }
                progressBar.ParentWorkspace = this;

				// The progress bar is told about the change after its parent workspace is set,
				// then the workspace refreshes.
				progressBar.OnPropertyChanged(this, null);

				RefreshWorkspace();
			}
		}

        /// <summary>
        /// Uses the progress bar's own serialization test as the test for whether it is active.
        /// </summary>
        bool IsProgressBarActive()
        {
            return progressBar.HasToSerialize();
        }

        void ResetProgressBar()
        {
            // Unlike the setter, the reset does not call OnPropertyChanged on the new progress
            // bar.
            progressBar = new ProgressBar();
            progressBar.ParentWorkspace = this;
            RefreshWorkspace();
        }

        internal SimulationTimeLine GetSimulationTimeLine()
        {
            return timeLine;
        }

        /// <summary>
        /// A null value is replaced by a new SimulationTimeLine; unlike ResetSimulationTimeLine,
        /// this does not refresh the workspace.
        /// </summary>
        internal void SetSimulationTimeLine(SimulationTimeLine value)
        {
            timeLine = value;

            if (timeLine == null)
            {
                timeLine = new SimulationTimeLine();
            }
            // Requires this workspace to be a Manufacture, otherwise the cast throws
            // InvalidCastException.
            timeLine.ParentWorkspace = (Manufacture)this;
        }

        bool IsSimulationTimeLineActive()
        {
            // Active means the timeline reports it has something to serialize.
            return timeLine.HasToSerialize();
        }

        private void ResetSimulationTimeLine()
        {
            timeLine = new SimulationTimeLine();
            timeLine.ParentWorkspace = (Manufacture)this;
            RefreshWorkspace();
        }

        #endregion

        #region Development User Interface

        /// <summary>
        /// Draws entities normals in the workspace window. Normals are calculated only for the following entities: Line, Face, Solid and Tessellation.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowNormals
        {
			// Reads and writes the field only; no refresh is triggered, so the change appears on
			// the next redraw.
			get{return (showNormals);}
			set
			{
				showNormals = value;
			}
		}

        /// <summary>
        /// Retrieves the average frames per second rate (fps/sec) from the last redraw.
        /// </summary>
        [Browsable(false)]
        public float FramesPerSecond => fps;

        /// <summary>
        /// Causes the specified projected wires to be displayed in addition to the projected triangle shading when in Shaded or Rendered display mode.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool CompileWires
        {
            get { return compileWires; }
            set
            {
                // The value may be changed only before the control handle exists; afterwards the
                // error is logged and an EyeshotException is thrown, leaving the value unchanged.
                if (IsHandleCreated)
                {
                    string exceptionMessage = "Set CompileWires before the control is displayed.";
                    Logger.Instance.Error(InstanceId, exceptionMessage);

                    throw new EyeshotException(exceptionMessage);
                }

                compileWires = value;
            }
        }

        /// <summary>
        /// Gets or sets the serializer used for the extended format.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public Type FileSerializerForExtendedFormat
        {
            get { return fileSerializerForExtendedFormat; }
            set { fileSerializerForExtendedFormat = value; }
        }
        
		#endregion

        #region Support Methods

        /// <summary>
        /// Returns the CLSID key for writing or reading, or null if any registry call throws.
        /// </summary>
        internal static Microsoft.Win32.RegistryKey OpenOrCreateRegistryKey(Microsoft.Win32.RegistryKey root, bool write)
        {
            try
            {
                Microsoft.Win32.RegistryKey key;
                // Writing creates the key under SOFTWARE\Classes if needed; reading never creates
                // anything.
                if (write)
                    key = root.CreateSubKey(@"SOFTWARE\Classes\CLSID");
                else
                {
                    // Reading tries the WOW6432Node view first and falls back to
                    // SOFTWARE\Classes\CLSID when that key is missing.
                    key = root.OpenSubKey(@"SOFTWARE\WOW6432Node\Classes\CLSID");
                    if (key == null)
                        key = root.OpenSubKey(@"SOFTWARE\Classes\CLSID");
                }
                return key;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads a value whose name is the clsid, then "\InprocServer32", then the major version
        /// number; for version 6.0 the name ends in "InprocServer326".
        /// </summary>
        internal static string ReadRegistryValue(string clsid, System.Version netVersion)
        {
            // The key can be null; using accepts a null resource, and the NullReferenceException
            // from GetValue is caught, so the method returns null.
            using (Microsoft.Win32.RegistryKey clsidKey = OpenOrCreateRegistryKey(Microsoft.Win32.Registry.LocalMachine, false))
                try { return (string)clsidKey.GetValue($@"{clsid}\InprocServer32{netVersion.Major}"); }
                catch (Exception) { return null; }
        }

		/// <summary>
		/// The first non-empty result is kept in a static field and returned on later calls,
		/// whatever version they pass; a null or empty result is looked up again next time.
		/// </summary>
		internal static string GetCachedInstallPath(System.Version netVersion)
		{
			if (string.IsNullOrEmpty(runtimeBinaryDirectory))
			{
				const string clsid = "{E30927A1-5913-4EC0-8E1E-16ED811EF8C6}";
				runtimeBinaryDirectory = ReadRegistryValue(clsid, netVersion);
			}

			return runtimeBinaryDirectory;
		}

        /// <summary>
        /// Same caching rule as GetCachedInstallPath, with a different clsid and its own static
        /// field.
        /// </summary>
        internal static string GetCachedInstallDirectory(System.Version netVersion)
        {
            if (string.IsNullOrEmpty(otherBinaryDirectory))
            {
                const string clsid = "{3FC49F2A-BFDA-46ee-9BDC-3F88AFCC2EDE}";
                otherBinaryDirectory = ReadRegistryValue(clsid, netVersion);
            }

            return otherBinaryDirectory;
        }

        /// <summary>
        /// Without shader support the entities are drawn through the legacy path; with shaders the
        /// scene goes through DrawShadowedScene.
        /// </summary>
        void DrawScene3(DrawSceneParams p)
        {
			if (!ctx.ShadersSupported)
            {
                DrawSceneEntities(p);
                drawSceneLegacy(p);

                // After a legacy draw with sorted batching or progressive drawing, every entity is
                // marked visible and in the frustum so later steps do not skip any.
                if (UsesSortedBatching(p) || p.isProgressiveDrawing)
                {
                    for (int i = 0; i < p.Entities.Count; i++)
                        p.Entities[i].visibleAndInFrustum = true;

                    return;
                }
            }
            else
            {
                DrawShadowedScene(p);
            }
        }
        
        /// <summary>
        /// Runs one draw of the scene per shadow pass the render context computes, then restores
        /// blending and render state.
        /// </summary>
        void DrawShadowedScene(DrawSceneParams p)
        {
            ctx.ProcessLightAttributes(false, p.PlanarReflections);

            p.RenderContext.SetupPolygonOffset(true);
            ctx.EnableShadowMap(0);

            // The context decides how many passes to run and gives one mode per pass in
            // PassModeArray, which PrepareShadersForShadowPass reads by pass index.
            p.RenderContext.ComputeShaderShadowPasses(out int NumberOfPasses, out int[] PassModeArray);

            p.ShaderParams.FirstPass = true;
            p.ShaderParams.NumberOfPasses = NumberOfPasses;

            // The environment mapping setting is saved here because the loop turns it off after
            // the first pass.
            var env = RenderedSettings.EnvironmentMapping;

            var vp = (Viewport)p.Viewport;
            // Planar reflection drawing uses the viewport's reflection shaders; otherwise the
            // standard shaders are used.
            var stdShaders = p.PlanarReflections ? vp.GetReflectionShaders() : StandardShaders;

            for (int pass = 0; pass < NumberOfPasses; pass++)
            {
                // When a block transformation is current it is set again on the shader parameters
                // before every pass.
                if (CurrentTransformation != null)
                    p.ShaderParams.BlockRefTransform = CurrentTransformation;

                ctx.PrepareShadersForShadowPass(pass, PassModeArray, stdShaders, p.ShaderParams);
                passLoop(p, false);
                // With three passes, pass 0 runs with FirstPass true and the saved environment
                // mapping, and passes 1 and 2 run with FirstPass false and environment mapping
                // off.
                p.ShaderParams.FirstPass = false;
                RenderedSettings.EnvironmentMapping = false;
            }

            // The saved setting is restored after the loop, so the mapping is only off while later
            // passes draw.
            RenderedSettings.EnvironmentMapping = env;

            ShadowMapData.DisableBlending(p.RenderContext);

            RestoreRenderState(p.RenderContext);
        }

        /// <summary>
        /// Undoes the shadow-pass state left by DrawShadowedScene; it is called after blending has
        /// been disabled.
        /// </summary>
        void RestoreRenderState(RenderContextBase rp)
        {
            // Disable shadow map raders and restore lights state
            rp.DisableShadowMap();

            // Restore the light previous activation status
            for (int i = 0; i < rp.ActiveLights.Length; i++)
                rp.SetLightStatus(i, rp.ActiveLights[i].Active);

            // Polygon offset is set up and the texture closed after the lights, as the last steps
            // of the restore.
            rp.SetupPolygonOffset(true);
            rp.CloseTexture(true);
        }

		/// <summary>
		/// Draws the scene once per shadow-map split, narrowing the camera near and far planes and
		/// the depth range to each split, then restores the camera.
		/// </summary>
		void DrawShadowSplits(DrawSceneParams p, DisplayModeSettings dm)
        {
            // Edges or internal wires in Rendered settings are passed on to PrepareShadowDrawing.
            bool hasCartoon = RenderedSettings.ShowEdges || RenderedSettings.ShowInternalWires;

            bool FirstTransparentPass = true;

            PrepareShadowDrawing(false, hasCartoon);

            var vp = (Viewport)p.Viewport;
            // The camera's near and far values are saved because each split overwrites them; they
            // are restored after the loop.
            double oldNear = vp.Camera.Near;
            var oldFar = vp.Camera.Far;

            for (int split = 0; split < ctx.NumberOfSplits; split++)
            {
                vp.Camera.useNearOfFirstShadowSplitForSelected = true;
                
                // For a non-spot light with three splits, the slices are oldNear to split 0, split
                // 0 to split 1, and split 1 to split 2, using the context's split positions.
                if (!ctx.frustumData.SpotLight)
                {
                    vp.Camera.Near = split == 0 ? oldNear : ctx.GetShadowMapSplitPosition(split - 1);
                    vp.Camera.Far = ctx.GetShadowMapSplitPosition(split);
                }

                // Non-spot lights use the depth range between this split's depth and the next; a
                // spot light uses the full 0.001 to 1 range.
                if (!ctx.frustumData.SpotLight)
                    vp.SetDepthRange(ctx.GetShadowMapSplitDepth(split), ctx.GetShadowMapSplitDepth(split + 1));
                else
                    vp.SetDepthRange(0.001f, 1f);

                vp.Camera.SetupProjection(p.ZoomRect, true, false, p.PlanarReflections, p.CameraEyePos, true);

                // Shadow casters are recomputed from the entities inside this split's frustum only
                // when there is more than one split.
                if (ctx.NumberOfSplits > 1)
                    UpdateShadowCasters(GetFrustumEntities(GetFrustum(vp), p.Entities), p.PlanarReflections, p.Blocks, p.Simplify, p.isProgressiveDrawing);

                ctx.ProcessLightAttributes(true, p.PlanarReflections);
                ctx.UpdateConstantBufferPerFrame(null);

                draw(p, dm, FirstTransparentPass, split, AccurateTransparency ? DrawPassFlags.TransparenciesWithOIT : DrawPassFlags.transparenciesOpaque);

                // Cleared after every split's draw, so each later split starts with
                // skipNonPolygonal false.
                skipNonPolygonal = false;

                // A spot light draws only the first split and returns here, before the camera and
                // depth-range restore steps below.
                if (ctx.frustumData.SpotLight)
                    return;
            }

            vp.Camera.useNearOfFirstShadowSplitForSelected = false;     // reset flag
            // Restoring near and far and rebuilding the projection returns the camera to its state
            // before the splits; the depth range ends at the last split's depth.
            vp.Camera.Near = oldNear;
            vp.Camera.Far = oldFar;
            vp.Camera.SetupProjection(p.ZoomRect, true, false, p.PlanarReflections, p.CameraEyePos, true);
            vp.SetDepthRange(0.001f, ctx.GetShadowMapSplitDepth(ctx.NumberOfSplits));
        }

        #endregion
    }
}
