using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ST = System.Threading;
using devDept.Diagnostic;
using devDept.Eyeshot.Designer;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control {

	/// <summary>
	/// Manages the 3D visualization.
	/// </summary>
	/// <remarks>The workspace manages one or more <see cref="Viewport">viewports</see>, each possibly with its own set of cameras, annotations, legends etc. Use <see cref="Design.Entities">Design.Entities</see> to compose and maintain the model to be rendered in the viewport(s).
	/// <para>Objects stored in <see cref="Design.Blocks"/> are rendered according to the <see cref="Viewport.BlocksRenderMode"/> setting.</para>
	/// <para>The layout of multiple viewports can be controlled by setting the appropriate number of rows and columns in the <see cref="Design.Rows">Rows</see> and <see cref="Design.Columns">Columns</see> properties.
	/// <para>The workspace manages 3D navigation as well as simple pick selection and rubber band selection.</para>
	/// </para></remarks>
	/// <seealso cref="Design">Design</seealso>
	/// <seealso cref="Viewport">Viewport</seealso>
	/// <example>
	/// <code lang="C#">
	/// Design studio = (Design)child.Controls["design1"];
	/// <b>studio.Workspace.SetView(viewType.Bottom);
	/// studio.Workspace.ZoomFit();</b>
	/// </code>
	/// <code lang="VB.NET">
	/// Dim studio as Design = CType(Child.Controls("Design1"), Design)
	/// <b>studio.Workspace.SetView(viewType.Bottom)
	/// studio.Workspace.ZoomFit()</b>
	/// </code>
	/// </example>

	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager {
		/// <summary>
		/// Gets or sets the color settings to be used to draw the selection box and polygon.
		/// </summary>
		[Category(nameof(Workspace) + " - Selection")]
		[Description("The colors used to draw the selection box and polygon.")]
		public SelectionBoxColorsSettings SelectionBoxColors { get { return selectionBoxColors; } set { selectionBoxColors = value; } }
		private bool IsSelectionBoxColorsDefault() => this.SelectionBoxColors.ShouldSerialize(GetDefaultSelectionBoxColors());
		private void ResetSelectionBoxColors() => this.SelectionBoxColors = GetDefaultSelectionBoxColors();
		#region LineTypeScale

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal double FaceDetailLevel {
			get { return lineTypeScale; }
			set {
				// Changing the value clears cached faces of every Solid and Mesh, in the model and
				// in all blocks, so they are rebuilt at the new level; setting the same value does
				// nothing.
				if (value != lineTypeScale) {
					lineTypeScale = value;
					ClearEntityFaces(entities);
					foreach (Block blk in GetAllBlocks()) ClearEntityFaces(blk.Entities);
				}
			}
		}

		private static void ClearEntityFaces(IList<Entity> entities) {
			for (int i = 0; i < entities.Count; i++) {
				Entity ent = entities[i];

				if (ent is Solid) {
					if (((Solid)ent).Faces != null)
						((Solid)ent).Faces.Clear();
				}
				else if (ent is Mesh) {
					if (((Mesh)ent).Faces != null)
						((Mesh)ent).Faces.Clear();
				}
			}
		}
		#endregion
		#region OVERLAYS
		private static MagnifyingGlassSettings CreateDefaultMagnifyingGlass() => new MagnifyingGlassSettings();
		/// <summary>
		/// Gets or sets the magnifying glass settings.
		/// </summary>
		[Category(nameof(Workspace))]
		[Description("The colors used to draw the selection box and polygon.")]
		public MagnifyingGlassSettings MagnifyingGlass { get { return magnifyingGlass; } set { magnifyingGlass = value; } }
		private bool IsMagnifyingGlassDefault() => this.MagnifyingGlass.ShouldSerialize(CreateDefaultMagnifyingGlass());
		private void ResetMagnifyingGlass() => this.MagnifyingGlass = CreateDefaultMagnifyingGlass();
		#endregion
        /// <summary>
        /// Gets or set a value that indicates whether Frame Buffers are used for Shadows or reflections. This property works only if OpenGL shaders are supported both for the active video driver and have been enabled in the workspace: <see cref="GetShadersSupport()"/>, <see cref="UseShaders"/>.
        /// </summary>
        /// <remarks>The default value is true. It is important to set-up this property before the first visualization occurs.
        /// On some hardware and software configurations, the frame buffer mechanism may cause a degradation of the processing speed when using shadows or mirrors.
        /// The property can be set to false to circumvent the problem at the expense of a less precise output.
        /// To determine if the Pixel Buffer Objects are actually used or not query the <see cref="RenderContext.FrameBufferObjectsAvailable"/> property.
        /// <para>This property works only if OpenGL shaders are supported both for the active video driver and have been enabled in the workspace: <see cref="GetShadersSupport()"/>, <see cref="UseShaders"/>.</para>
        /// </remarks>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool UseFrameBufferObject {
            get { return (internalCleanUp.useFrameBufferObject); }
            set {
                // The flag is stored even without a render context; shadow maps are only rebuilt
                // when a context already exists.
                internalCleanUp.useFrameBufferObject = value;
                if (RenderContext != null) {
                    RenderContext.MakeCurrent();
                    RenderContext.ClearShadowMaps();
                    DepthUI();
                    ResizeShadowMapsIfNeeded();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether shaders are enabled or not. This will impact both shadows and anti-aliasing.
        /// </summary>
        /// <remarks>Shaders are disabled by default. Shader support is available both with DirectX and OpenGL.
        /// It is important to set-up this property before the first visualization occurs.
        /// <para>OpenGL: This property works only if OpenGL shaders are supported both for the active video driver and have been enabled in the workspace: <see cref="GetShadersSupport()"/>, <see cref="UseShaders"/>.</para>
        /// <para>DirectX: Setting a value to this member will affect both OpenGL and DirectX workspaces. Materials' textures are used as provided by the user and are not resized based on their bounding box, effectively replacing the TextureUnitsPerMeter property. Images should be square power of two textures to avoid unintended results.</para></remarks>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool UseShaders {
            get {
				if (RenderContext != null && RenderContext.IsDirect3D)
					return true;
				return(internalCleanUp.UseShaders);
			}
			set {
				// Direct3D always uses shaders, so the getter returns true and setting is ignored
				// there.
				if (RenderContext != null && RenderContext.IsDirect3D)
					return;

                bool previousValue = this.internalCleanUp.UseShaders;
                internalCleanUp.UseShaders = value;

                if (RenderContext != null) {
                    RenderContext.MakeCurrent();
                    // Shadow maps are built for the current shader setting, so they are dropped
                    // whenever the setting changes.
                    if (previousValue != value)
						RenderContext.ClearShadowMaps();
					if (value) {
                        if (!previousValue) {
                            if (RenderContext.ShadersSupported)
                                InitShaders();
                            // Setting all bits marks every compositing feature as available again,
                            // so it is probed anew after shaders are switched on.
                            RenderContext.compositingAvailabilityFlags = int.MaxValue;
                        }
                    }
                    else {
						DisposeShaders();
                        ReleaseCompositingObjects();
                    }
                    RecalculateProjectionMatrix = true;
                }
            }
        }

        internal void InitShaders() {
            if (RenderContext.ShadersSupported) {
                try {
                    if (RenderedSettings.PlanarReflections)
                        UpdatePlanarReflections();

                    RenderContext.InitStandardShaders(RenderedSettings.RealisticShadowQuality, ref StandardShaders, RenderContext.ActiveLights);
                    RenderContext.InitBlurShader();
                }
                catch (GraphicsException) {
                    internalCleanUp.ShadersHqrMainSwitch = false;
                    DisposeShaders();
                }

                if (RenderContext.CurrentShaderTechnique == null)
                    RenderContext.SetShader(shaderType.BlinnLambert, null, true);
            }
        }

        internal void UpdatePlanarReflections() {
            if (RenderContext == null) return;
            RenderContext.MakeCurrent();
            for (int i = 0; i < Viewports.Count; i++) {
				Viewports[i].CreatePlanarReflectionTextures();
            }
        }

        internal void RefreshViewportShaders(Viewport viewport) {
            if (RenderContext == null) return;
            if (!RenderContext.ShadersSupported) return;
            RenderContext.MakeCurrent();
            viewport.CreatePlanarReflectionTextures();
        }

        private void ReleaseCompositingObjects() {
            RenderContext.FreeCompositingObjects();
        }

        private void DisposeShaders() {
            if (renderContexts == null) return;
            for (int i = 0; i < Viewports.Count; i++) {
                Viewports[i].DestroyPlanarReflectionTextures();
            }

            // Under Direct3D the ground shaders are created from the first viewport only so they
            // can be cleaned up; this needs at least one viewport.
            if (RenderContext.IsDirect3D && Viewports.Count > 0) {
                var shaders = Viewports[0].CreateGroundShaders();
                RenderContext.CleanUpShaders(ref shaders);
            }
	        RenderContext.CleanUpShaders(ref StandardShaders);
	        RenderContext.SetShader(shaderType.None, null, false);
            RenderContext.SetShaders(null, false, null);
        }

        private bool IsAttributeReferenceVisible() {
            return AttributeReferenceVisibilityMode != attributeReferenceVisibilityType.AllPolicy;
        }

        private void HideAttributeReferences() {
            AttributeReferenceVisibilityMode = attributeReferenceVisibilityType.AllPolicy;
        }
        #region ATTRIBUTES
        /// <summary>
        /// Gets or sets the AttributeReferences visibility mode.
        /// </summary>
        [Description("Gets or sets the AttributeReferences visibility mode."), Category(nameof(Workspace))]
        public attributeReferenceVisibilityType AttributeReferenceVisibilityMode {
            get { return sceneDocument.AttributeReferenceVisibilityMode; }
            set { sceneDocument.AttributeReferenceVisibilityMode = value; }
        }

        /// <summary>
        /// Synchronizes the AttributeReference Texts to those of the AttributeDefinition in the Block definition. To be used when an Attribute's TextString is changed directly rather than using the ChangeTextString method.
        /// </summary>
        /// <param name="blockName"></param>
        public void SynchronizeAttributes(string blockName) {
            this.Document.SynchronizeAttributes(blockName);
        }

        /// <summary>
        /// Synchronizes the AttributeReference Texts to those of the AttributeDefinition in the Block definition. To be used when an Attribute's TextString is changed directly rather than using the ChangeTextString method.
        /// </summary>
        /// <param name="blockReferences"></param>
        public void SynchronizeAttributes(IList<BlockReference> blockReferences) {
            this.Document.SynchronizeAttributes(blockReferences);
        }
        #endregion
        internal virtual ToolBar GetViewportToolBar(Viewport viewport) {
            return null;
        }

        internal virtual ToolBar GetDefaultToolBar() {
            return null;
        }

        internal void AddToolBar(Viewport viewport) {
            ToolBar toolBar = GetDefaultToolBar();
            if (toolBar is null) return;

            // With no toolbars the default becomes the only one; otherwise it is inserted at index
            // 1, which needs at least one toolbar already present, and is not added twice.
            if (viewport.ToolBars == null || viewport.ToolBars.Count == 0)
                viewport.ToolBars = new ObservableCollection<ToolBar>() { toolBar };
            else if (GetViewportToolBar(viewport) is null)
                viewport.ToolBars.Insert(1, toolBar);

            SetStartButtonVisibility(viewport, true);
        }

        /// <summary>
        /// Start and pause buttons are shown oppositely: value true shows start and hides pause.
        /// </summary>
        internal void SetStartButtonVisibility(Viewport vpt, bool value) {
            var toolBar = GetViewportToolBar(vpt);
            if (toolBar != null) {
                var buttons = toolBar.Buttons.ToArray();
                var startButton = buttons.FirstOrDefault(b => b is StartToolBarButton);
                if (startButton != null)
                    startButton.Visible = value;
                var pauseButton = buttons.FirstOrDefault(b => b is PauseToolBarButton);
                if (pauseButton != null)
                    pauseButton.Visible = !value;
            }
        }

        private protected void SetToolBarEnabled(Viewport vpt, bool value) {
            var toolBar = GetViewportToolBar(vpt);
            if (toolBar != null) {
                foreach (var item in toolBar.Buttons) {
                    // The pause button is enabled opposite to the others, so it is usable only
                    // while the rest are disabled.
                    if (item is PauseToolBarButton)
                        item.Enabled = !value;
                    else
                        item.Enabled = value;
                }
            }
        }


#region InitializeComponent

        internal void InitializeComponents() {
            this.components = new System.ComponentModel.Container();
            this.PrintSource = new WorkspacePrintDocument();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerDoWork = new DoWorkEventHandler(this.BackgroundWorkerDoWork);
            this.backgroundWorkerReportProgress = new ProgressChangedEventHandler(this.BackgroundWorkerReportProgress);
            this.backgroundWorkerRunWorkerCompletedProgress = new RunWorkerCompletedEventHandler(this.BackgroundWorkerRunWorkerCompleted);
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += this.backgroundWorkerDoWork;
            this.backgroundWorker.ProgressChanged += this.backgroundWorkerReportProgress;
            this.backgroundWorker.RunWorkerCompleted += this.backgroundWorkerRunWorkerCompletedProgress;

            // 
            // Workspace
            // 
            base.Height = double.NaN;
            base.Width = double.NaN;
            base.Stretch = System.Windows.Media.Stretch.Fill;
        }
#endregion

        /// <summary>
        /// Executes Eyeshot Tools for support.
        /// </summary>
        internal static void RunEyeshotToolsForSupport() {
            Process.Start(new ProcessStartInfo {
                FileName = "https://devdept.com/eyeshot-tools-for-3d-cad-workspace/",
                UseShellExecute = true,
            });
        }


        internal static void LoadDefaultContent(Workspace workspace) {
            if (workspace is Drawing drawing) {
                LoadDrawingTemplate(drawing); return;
            }

            if (workspace is Manufacture manufacture) {
                LoadManufactureTemplate(manufacture); return;
            }

            if (workspace is Simulation simulation) {
                LoadSimulationTemplate(simulation); return;
            }

            LoadDesignTemplate(workspace as Design, null);
        }

        static internal void LoadDrawingTemplate(Drawing drd) {
            try {
                if (drd.RenderContext == null)
                    drd.CreateControl();

                if (drd.Sheets == null)
                    drd.Sheets = new SheetKeyedCollection();

                // The drawing template reads the same embedded data as the design template, with
                // the camera never restored.
                ReadFile rfWithDrawing = new ReadFile(new MemoryStream(ControlResources.GetBytes12()), false, contentType.Design) { RestoreCamera = false };
                rfWithDrawing.DoWork();
                rfWithDrawing.AddTo(drd);
                drd.ActiveSheetIndex = 0;
                drd.Invalidate();
            }
            catch (Exception ex) {
                Logger.Instance.Error(drd.InstanceId, Localization.Constants.Default.ExampleError, ex);
            }
        }

        static internal void LoadDesignTemplate(Design dsn, Drawing drd) {
            try {
                // A Tag equal to "Camera" means the file's camera and default grid settings are
                // applied; the tag is cleared so it is used by one load only.
                bool restoreCamera = ConsumeRestoreCameraTag(dsn, true);

                dsn.ActiveViewport.Labels.Clear();

                dsn.Entities.Clear();
                dsn.Materials.Clear();

                // The drawing is cleared before loading so both views receive the same freshly
                // read content.
                if (drd != null)
                    drd.Clear();

                var rfWithDrawing = new ReadFile(new MemoryStream(ControlResources.GetBytes12()), false, contentType.Design) { RestoreCamera = restoreCamera };
                rfWithDrawing.DoWork();
                rfWithDrawing.AddTo(dsn);

                if (restoreCamera)
                    ApplyDefaultGridSettings(dsn);

                if (drd != null) {
                    rfWithDrawing.AddTo(drd);
                    drd.Invalidate();
                }
            }
            catch (Exception ex) {
                Logger.Instance.Error(dsn.InstanceId, Localization.Constants.Default.ExampleError, ex);
            }
        }

        private static bool ConsumeRestoreCameraTag(Workspace workspace, bool toggle) {
            bool restoreCamera = (
                    workspace.Tag != null
                    && workspace.Tag.ToString().Equals(nameof(Camera))
                );

            if (toggle)
                workspace.Tag = null;

            return restoreCamera;
        }

        private static void ApplyDefaultGridSettings(Design workspace) {
            if (workspace.ActiveViewport.Grid != null) {
                workspace.ActiveViewport.Grid.AutoSize = false;
                // Default grid spans -100 to 100 on both axes with a step of 10, so 20 cells per
                // side.
                workspace.ActiveViewport.Grid.Min = new Point2D(-100, -100);
                workspace.ActiveViewport.Grid.Max = new Point2D(100, 100);
                workspace.ActiveViewport.Grid.Step = 10;
                workspace.ActiveViewport.Grid.Lighting = false;
            }

            if (workspace.ActiveViewport.OriginSymbol != null)
                workspace.ActiveViewport.OriginSymbol.Lighting = false;

            if (workspace.ActiveViewport.CoordinateSystemIcon != null)
                workspace.ActiveViewport.CoordinateSystemIcon.Lighting = false;

            if (workspace.ActiveViewport.ViewCubeIcon != null)
                workspace.ActiveViewport.ViewCubeIcon.Lighting = false;
        }

        static internal void LoadManufactureTemplate(Manufacture man) {
            try {
                bool restoreCamera = ConsumeRestoreCameraTag(man, true);

                man.ActiveViewport.Labels.Clear();

                man.Entities.Clear();
                man.Materials.Clear();

                ReadFile rfWithoutDrawing = new ReadFile(new MemoryStream(ControlResources.GetBytes16()), false, contentType.Design) { RestoreCamera = restoreCamera };
                rfWithoutDrawing.DoWork();
                rfWithoutDrawing.AddTo(man);

                if (restoreCamera) {
                    ApplyDefaultGridSettings(man);
                    if (man.ActiveViewport.OriginSymbol != null)
                        man.ActiveViewport.OriginSymbol.Visible = false;
                    if (man.ActiveViewport.Grid != null)
                        man.ActiveViewport.Grid.Visible = true;
                }
            }
            catch (Exception ex) {
                Logger.Instance.Error(man.InstanceId, Localization.Constants.Default.ExampleError, ex);
            }
        }

        static internal void LoadSimulationTemplate(Simulation sim) {
            try {
                bool restoreCamera = ConsumeRestoreCameraTag(sim, true);

                sim.ActiveViewport.Labels.Clear();

                sim.Entities.Clear();
                sim.Materials.Clear();

                ReadFile rfWithoutDrawing = new ReadFile(new MemoryStream(ControlResources.GetBytes21()), false, contentType.Design) { RestoreCamera = restoreCamera };
                rfWithoutDrawing.DoWork();
                rfWithoutDrawing.AddTo(sim);

                if (restoreCamera) {
                    sim.ActiveViewport.DisplayMode = displayType.Shaded;
                    sim.Shaded.ShadowMode = shadowType.None;
                    // A legend is created if none exist, since the next line needs index 0.
                    if (sim.ActiveViewport.Legends == null || sim.ActiveViewport.Legends.Count == 0)
                        sim.ActiveViewport.Legends = new ObservableCollection<Legend>() { new Legend() };
                    sim.ActiveViewport.Legends[0].Lighting = false;
                    if (sim.ActiveViewport.Histogram != null)
                        sim.ActiveViewport.Histogram.Visible = true;

                    ApplyDefaultGridSettings(sim);
                }
            }
            catch (Exception ex) {
                Logger.Instance.Error(sim.InstanceId, Localization.Constants.Default.ExampleError, ex);
            }
        }

        /// <summary>
        /// Gets the current process identifier.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public string SurfaceProcessId => Process.GetCurrentProcess().Id.ToString();

        /// <summary>
        /// Gets a value indicating whether the presets should be shown when dragging a devDept.Eyeshot.Design into the workspace.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShowPresetManagerWhenDropped => PresetManager.ShowWhenDropped;

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public string ShowPresetManager {
            get {
                return _ShowPresetManager;
            }
            set {
                if (string.IsNullOrEmpty(value)) return;
                
                // Cleared before parsing so the getter reads empty while a request is in progress;
                // it is set to null again once the request is answered.
                _ShowPresetManager = String.Empty;
                // The value is a command string split on m_par; the first part names the command
                // and only "ShowPresetManager" with exactly six parts is acted on, any other count
                // returns with nothing signalled.
                string[] parts = value.Split(m_par, StringSplitOptions.None);
                string sMethodName = parts[0];
                if (sMethodName == "ShowPresetManager") {
                    if (parts.Length != 6) return;

                    // The second part is parsed as a native handle and wrapped so this process can
                    // signal the caller; the SafeWaitHandle owns the handle and closes it when
                    // released.
                    if (IntPtr.TryParse(parts[1], out IntPtr ProcessId)) {
                        awEvent = new ST.AutoResetEvent(false);
                        ST.WaitHandleExtensions.SetSafeWaitHandle(awEvent, new Microsoft.Win32.SafeHandles.SafeWaitHandle(ProcessId, true));
                    }

                    // The dialog is queued on the current dispatcher rather than shown inside the
                    // setter, so the setter returns at once and the caller waits on the handle
                    // instead.
                    if (int.TryParse(parts[2], out int IndexStreamSharedMemory)) {
                        System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => {
                            try {
                                var response = ShowPresetDialog(
                                                        IndexStreamSharedMemory,
                                                        parts[3],
                                                        int.Parse(parts[4]),
                                                        int.Parse(parts[5])
                                                    );

                                // A null response, from a dialog that yields no design, leaves
                                // ShowPresetManagerResult unchanged.
                                if (response != null)
                                    ShowPresetManagerResult = Convert.ToBase64String(DesignSnapshot.Capture(response));
                            }
                            finally {
                                awEvent?.Set();
                                awEvent = null;
                                _ShowPresetManager = null;
                            }
                        }));
                        return;
                    }

                    // Reached when the shared memory index does not parse: the caller is released
                    // at once with no result.
                    awEvent?.Set();
                    awEvent = null;
                    _ShowPresetManager = null;

                }
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public string ShowPresetManagerResult {
            get {
                return _ShowPresetManagerResult;
            }
            set {
                _ShowPresetManagerResult = value;
            }
        }

        /// <summary>
        /// Shows the preset form modally and returns what SetTheme yields from it;
        /// IndexStreamSharedMemory is not read here.
        /// </summary>
        private Design ShowPresetDialog(int IndexStreamSharedMemory, string FilePath, int IndexPresetForPreview, int ShapingType) {
            PresetManager presetForm = new PresetManager(FilePath, IndexPresetForPreview, ShapingType);
            presetForm.ShowDialog();
            return presetForm.SetTheme();
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public string ShowSupport {
            get {
                return null;
            }
            set {
                if (value == "RunEyeshotToolsForSupport") RunEyeshotToolsForSupport();
            }
        }

        internal void RefreshView() {
            Invalidate();
            BeginFrame();
        }

        /// <summary>
        /// Invalidates the workspace so that it will be recalculated from the <see cref="Design.Entities"/> collection.
        /// </summary>
        /// <seealso cref="Refresh">Control.Refresh Method</seealso>
        /// <example>
        /// <code lang="C#">
        /// // c is a reference to the Design control
        /// if (c != null)
        /// {
        ///		c.Workspace.Invalidate();
        /// }
        /// </code>
        /// <code lang="VB.NET">
        /// ' c is a reference to the Design control
        /// If Not (c Is Nothing) Then
        ///		c.Workspace.Invalidate()
        /// End If
        /// </code>
        /// </example>
        public void Invalidate() {
            MarkAllViewportsDirty();
            base.Invalidate();
        }

        /// <summary>
        /// Ensures that the object has been redrawn.
        /// </summary>
        /// <remarks>
        /// <para>
        /// <b>Refresh</b> forces the control to invalidate its client area and
        /// immediately redraw itself and any child controls.
        /// </para>
        /// </remarks>
        /// <example>
        /// <code lang="C#">
        /// // c is a reference to the Design control
        /// if (c != null)
        /// {
        ///		c.Workspace.Refresh();
        /// }
        /// </code>
        /// <code lang="VB.NET">
        /// ' c is a reference to the Design control
        /// If Not (c Is Nothing) Then
        ///		c.Workspace.Refresh()
        /// End If
        /// </code>
        /// </example>
        /// <seealso cref="Invalidate">Control.Invalidate Method</seealso>
        public override void Refresh() {
            MarkAllViewportsDirty();
            base.Refresh();
        }

        internal void MarkAllViewportsDirty() {
            // Flags a full redraw of all viewports; -1 means no single viewport is targeted.
            shouldDrawByViewport = true;
            shouldDrawByViewport_viewportIndex = -1;
            ResetProgressiveState();
        }

        internal void RedrawActiveViewport() {
            RedrawViewport(ActiveViewportIndex);
        }

        /// <summary>
        /// Redraws a single viewport. Useful when rendering more than one viewports to speed-up the regeneration time.
        /// </summary>
        /// <param name="viewportIndex">Index of the viewport to redraw.</param>
        internal void RedrawViewport(int viewportIndex) {
            if (shouldDrawByViewport)
                UpdateNonActiveViewports(viewportIndex);

            // Any progressive pass under way is restarted, since the scene it was building is now
            // stale.
            ResetProgressiveState();

            shouldDrawByViewport_viewportIndex = viewportIndex;
            shouldDrawByViewport = false;

            base.Invalidate();
        }
        
        /// <summary>
        /// Renders every viewport except viewportIndex; with no render context it returns before
        /// clearing shouldDrawByViewport, so the full redraw stays pending.
        /// </summary>
        private void UpdateNonActiveViewports(int viewportIndex) {
            if (renderContexts.Count == 0 || RenderContext == null) return;
            RenderContext.MakeCurrent();

            if (!IsBeingShutDown()) {
                for (int i = 0; i < Viewports.Count; i++) {
                    if (i != viewportIndex) {
                        Viewports[i].Camera.InvalidateZRange(true);
                        RenderScene(Viewports[i], 1, lineWeightFactorAsFloat, new RectangleF(), false, false, false, true, false, null, true);
                    }
                }
            }

            // On the first progressive pass the rendered surface is read back so that later
            // single-viewport paints can restore the other viewports from it.
            if (drawPass == 0)
                ReadSurfacePixels(true, false);

            // The pending full redraw has now been satisfied, so only the requested viewport is
            // drawn next.
            shouldDrawByViewport = false;
        }
        
        internal void BeginFrame() {
            if (renderContexts.Count == 0 || RenderContext == null) return;
            RenderContext.MakeCurrent();
            RenderContext.BeginDraw();
            RenderContext.ClearColor(Color.White);

            DrawViewports(-1);

            // All viewports were just drawn, so no separate full redraw is needed.
            shouldDrawByViewport = false;
        }

        internal void BeginViewportFrame(int viewportIndex) {
            RenderContext.BeginDraw();
            // With one viewport or no index the whole surface is drawn, so there is no saved back
            // buffer to restore and the full-redraw flag is simply dropped.
            if (viewportIndex != -1 && Viewports.Count > 1)
                RepaintBackBuffer(false);
            else shouldDrawByViewport = false;

            DrawViewports(viewportIndex);

            // The single-viewport request is consumed by this frame; the next frame draws all
            // viewports unless RedrawViewport is called again.
            shouldDrawByViewport_viewportIndex = -1;
        }

        internal static bool IsValidSize(System.Drawing.Size size) {
            // Sizes under 2 pixels in either direction are treated as not drawable, e.g. a 1x300
            // control skips drawing.
            if (size.Width < 2 || size.Height < 2) return false;
            return true;
        }

        private void DrawViewports(int viewportIndex) {
            if (!IsValidSize(Size) || IsBeingShutDown()) return;
            
            // Index -1 means all viewports; each camera's Z range is recomputed before rendering
            // so near and far planes fit the current scene.
            if (viewportIndex == -1) {
                for (int i = 0; i < Viewports.Count; i++) {
                    Viewports[i].Camera.InvalidateZRange(true);
                }
            }
            else {
                var viewport = Viewports[viewportIndex];
                if (viewport == null)
                    return;
                viewport.Camera.InvalidateZRange(true);
            }

            RenderScene(viewportIndex == -1 ? null : Viewports[viewportIndex], 1, lineWeightFactorAsFloat, new RectangleF(), false, false, false, true, false, null, true);

            if (drawPass == 0)
                ReadSurfacePixels(true, false);

            // A second, depth-only pass of the active viewport is made when the context asks for
            // depth; the camera's selection projection is turned off for that pass and restored
            // afterwards.
            if (RenderContext.NeedsToCaptureDepth()) {
				RenderContext.BeginDrawForDepth();
                var activeViewport = ActiveViewport();
                activeViewport.Camera.useProjectionMatrixForSelected = false;

                RenderScene(activeViewport, 1, lineWeightFactorAsFloat, new RectangleF(), false, false, false, true, true, null, true);

                activeViewport.Camera.useProjectionMatrixForSelected = true;
                RenderContext.EndDrawForDepth();
            }
        }

        private void ReadSurfacePixels(bool swapBuffer, bool partial) {
            // Both the control and the active viewport must have a positive size, otherwise
            // reading the surface is skipped.
            if (GetWidth() <= 0 || GetHeight() <= 0) return;

            System.Drawing.Size viewportSize = this.ActiveViewport().Size;
            if (viewportSize.Width <= 0 || viewportSize.Height <= 0) return;

            RenderContext.ReadSurface(Size, swapBuffer, internalCleanUp.IsAntiAliasingEnabled());
        }

        internal void DrawTransparentEntities(Viewport viewport, IList<Entity> entitiesList) {
            if (RenderContext == null) return;
            RenderContext.MakeCurrent();

            // Blending is set and locked for the transparent pass so RenderScene cannot change it,
            // then unlocked and reset to the default state used by RepaintBackBuffer.
            RenderContext.SetState(default(blendStateType), false);
            RenderContext.LockBlendState(true);
            RenderScene(viewport, 1, lineWeightFactorAsFloat, RectangleF.Empty, false, false, false, false, true, entitiesList, true);

            RenderContext.LockBlendState(false);
            RenderContext.SetState(blendStateType.SetAlphaToZero | blendStateType.SetEntityColor, false);
        }

        internal void RepaintBackBuffer(bool swapBuffer) {
            if (GetWidth() <= 0 || GetHeight() <= 0 || IsBeingShutDown()) return;
            RenderContext.SetState(blendStateType.SetAlphaToZero | blendStateType.SetEntityColor, false);

            RenderContext.PaintBackBuffer(Size, ActiveViewport().Camera, internalCleanUp.IsAntiAliasingEnabled());
        }

        /// <summary>
        /// Draws a scene for a specific viewport using the provided parameters.
        /// </summary>
        /// <param name="viewport">The viewport to draw the scene on.</param>
        /// <param name="drawScale">The scale factor for drawing.</param>
        /// <param name="lineWeightFactor">The factor used to adjust the line weight.</param>
        /// <param name="zoomRect">The rectangle area to zoom into.</param>
        /// <param name="drawOverlay">A value indicating whether to draw an overlay.</param>
        /// <param name="swapBuffer">A value indicating whether to swap the buffer.</param>
        /// <param name="isDesignMode">A value indicating whether the design mode is active.</param>
        protected void DrawScene(Viewport viewport, float drawScale, float lineWeightFactor, RectangleF zoomRect, bool drawOverlay, bool swapBuffer, bool isDesignMode) {
            RenderScene(viewport, drawScale, lineWeightFactor, zoomRect, drawOverlay, swapBuffer, isDesignMode, false, false, null, true);
        }

        /// <summary>
        /// Draws a scene for a specific viewport using the provided parameters.
        /// </summary>
        /// <param name="viewport">The viewport to draw the scene on.</param>
        /// <param name="drawScale">The scale factor for drawing.</param>
        /// <param name="lineWeightFactor">The factor used to adjust the line weight.</param>
        /// <param name="zoomRect">The rectangle area to zoom into.</param>
        /// <param name="drawOverlay">A value indicating whether to draw an overlay.</param>
        /// <param name="swapBuffer">A value indicating whether to swap the buffer.</param>
        /// <param name="isDesignMode">A value indicating whether the design mode is active.</param>
        /// <param name="captureSurface">A value indicating whether to capture the surface.</param>
        /// <param name="zBufferOnly">A value indicating whether to render only the Z-buffer.</param>
        /// <param name="entities">Optional list of entities to be displayed in the scene.</param>
        /// <param name="resetProgressiveState">A Boolean indicating whether the progressive drawing state should be reset first.</param>
        internal void RenderScene(Viewport viewport, float drawScale, float lineWeightFactor, RectangleF zoomRect, bool drawOverlay, bool swapBuffer, bool isDesignMode, bool captureSurface, bool zBufferOnly, IList<Entity> entities, bool resetProgressiveState) {
            if (resetProgressiveState) ResetProgressiveState();

            var drawParams = new DrawSceneParams() {
                Viewport = viewport,
                DrawScale = drawScale,
                LineWeightFactor = lineWeightFactor,
                DrawOverlay = drawOverlay,
                IsDesignMode = isDesignMode,
                SwapBuffer = swapBuffer,
                ZoomRect = zoomRect,
                CaptureSurface = captureSurface,
                ZBufferOnly = zBufferOnly,
                Entities = entities,
                Blocks = GetAllBlocks(),
                RenderContext = this.RenderContext,
                Simplify = IsBusyNavigating(),
            };
            Design design = this as Design;
            drawParams.isSketchActive = design != null && design.CurrentSketch != null;

            RenderScene((object)drawParams);
        }

        /// <summary>
        /// Draws the scene.
        /// </summary>
        /// <param name="param"><see cref="DrawSceneParams"/>.</param>
        internal void RenderScene(object param) {
            if (IsBeingShutDown()) return;

            DrawSceneParams myParams = (DrawSceneParams)param;

            RenderContext.MakeCurrent();
            if (IsBeingShutDown()) return;

            myParams.RenderContext.BeginDraw();
            RefreshWorkspaceState();

			PrepareSceneEntities(myParams);

            stopWatch.Restart();

            RenderContext.UpdateActiveLights(workspaceSceneBasedOnCameraLightingPosition);

            if (myParams.Viewport == null)
                DrawBackground(myParams);

            // With viewport null (or a pending full redraw when swapping) all viewports are drawn,
            // non-active ones first and the active one last; otherwise only the given viewport is
            // drawn over the restored back buffer.
            if (Viewports.Count > 0) {
                int i;
                if (EntitiesTypeNeedsToBeSimplified && myParams.Entities.Count > 0) {
                    Debug_PleaseSimplifyYourEntities();
                }
                if (UseShaders && RenderContext.ShadersSupported)
                    myParams.RenderContext.CheckShadersAndLights(StandardShaders, RenderedSettings.RealisticShadowQuality, ActiveViewport().Background);

                if (myParams.Viewport == null || (shouldDrawByViewport && myParams.SwapBuffer)) {
                    if (myParams.IsDesignMode) {
                        DrawMultipleViewports(myParams);
                    }
                    else {
                        for (i = 0; i < Viewports.Count; i++) {
                            if (i != ActiveViewportIndex) {
                                myParams.Viewport = Viewports[i];
                                DrawViewport(myParams);
                            }
                        }
                        myParams.Viewport = ActiveViewport();
                        DrawViewport(myParams);
                    }
                }
                else {
                    // With several viewports, the saved back buffer is repainted first so the
                    // other viewports remain visible around the one being redrawn; skipped when
                    // capturing the surface.
                    if (Viewports.Count > 1 && !myParams.CaptureSurface && myParams.SwapBuffer)
                        RepaintBackBuffer(false);

                    DrawViewport(myParams);
                }
            }

            FinishDraw(myParams);

			// With SSAO the batch size is updated inside FinishDraw before EndDraw instead of
			// here.
			if (!myParams.ssaoEnabled)
				UpdateBatchSize(myParams);
        }

        private void PrepareSceneEntities(DrawSceneParams myParams) {
            // KeepOnlySelectedEntities draws an empty list, and entities passed by the caller are
            // used as given; the progressive flags below are only worked out for the default
            // entity list.
            if (KeepOnlySelectedEntities) {
                myParams.Entities = new List<Entity>();
                return;
            }

            if (myParams.Entities != null)
                return;

            // Progressive drawing spreads the scene over several passes; it is off while
            // navigating, for depth-only, design mode and legend rebuilds so those finish in one
            // frame.
            myParams.isProgressiveDrawing = this.IsFastTransparencyEnabled() && !myParams.Simplify && !myParams.ZBufferOnly && !myParams.IsDesignMode && !RebuildLegends;
            myParams.shouldUseSeparateBuffers = this.IsFastTransparencyEnabled() && !myParams.ZBufferOnly && !myParams.IsDesignMode;

			if (myParams.shouldUseSeparateBuffers)
				EnsureProgDrawCompositing();

            if (myParams.isProgressiveDrawing || RebuildLegends) {
                if (myParams.shouldUseSeparateBuffers) {
                    if(RebuildLegends)
                        SwitchCompositingAttachments(true);
                    // Sorted entities are rebuilt only on the first pass so every later pass of
                    // the same frame draws from the same order.
                    if (drawPass == 0) {
                        ResetSortedEntities();
                        if (restoreFbAspectRatio) {
							UpdateSortedEntities();
							restoreFbAspectRatio = false;
						}
					}
				}
			}

			// While navigating or compositing into separate buffers, the reduced entitiesToDraw
			// list is used when present; otherwise the full list.
			if (myParams.Simplify || myParams.shouldUseSeparateBuffers) {
                if (entitiesToDraw != null) {
                    myParams.Entities = entitiesToDraw;
                    return;
                }
			}

            myParams.Entities = entities;
        }

        /// <summary>
        /// Clears the background of the scene.
        /// </summary>
        /// <param name="myParams"><see cref="DrawSceneParams"/>.</param>
        protected internal virtual void DrawBackground(DrawSceneParams myParams) {
            Color backgroundColor = GetBackgroundColor();
            
            // The background and compositing buffers are cleared only on the first pass; later
            // passes keep earlier output and may instead repaint the saved back buffer.
            if (!myParams.isProgressiveDrawing || drawPass == 0) {
                RenderContext.ClearColor(backgroundColor);

                if (ShouldUseSeparateBuffers(myParams)) {
                    RenderContext.ProgDrawCompositingBase.ClearAllBuffers(System.Drawing.Color.FromArgb(0, 0, 0, 0), true, true);
                }
            }
            else if (myParams.isProgressiveDrawing && forcePaintBackBuffer)
                RepaintBackBuffer(true);
        }

        /// <summary>
        /// Completes the drawing of the scene and eventually swaps the buffer.
        /// </summary>
        /// <param name="myParams"><see cref="DrawSceneParams"/>.</param>
        private void FinishDraw(DrawSceneParams myParams) {
            if (IsBeingShutDown()) return;

            // Between passes, or when more batches remain, the surface is read back so the next
            // pass can build on it, and the magnifier skips its final pass.
            if (myParams.isProgressiveDrawing) {
                if (drawPass != 0 || !myParams.isLastBatch) {
                    ReadSurfacePixels(true, !myParams.isLastBatch);
                    MagnifyingGlass.ShouldSkipDrawingLastPass(true);
                }
            }

			if (myParams.DrawOverlay) {
                if (Mouse3D.IsSpaceMouseConnected())
                    Mouse3D.SettingsForm = null;

                DrawScene2(myParams);
            }

            if (myParams.ssaoEnabled) {
                UpdateBatchSize(myParams);
            }

            RenderContext.EndDraw(myParams.SwapBuffer);

            if (myParams.isProgressiveDrawing) {
				// After the last batch the progressive state is reset; if more than one pass was
				// used, a pending magnify or window selection is redrawn over the finished image.
				if (myParams.isLastBatch) {
					bool reDrawGetMagnifyingGlass = drawPass != 0;

					ResetProgressiveState();
					if (reDrawGetMagnifyingGlass)
						HandleDeferredMouseAction((Viewport)myParams.Viewport);
				}
				else {
                    // Each unfinished pass increments drawPass and invalidates the control so the
                    // next batch is drawn on the following paint.
                    if (IgnoreInterlacedRendering && drawPass == 0) { Render0DrawRestartInvalidate();  }

                    drawPass++;
					// Ensures a re-draw is scheduled
					base.Invalidate();
                }
            }
        }

        private void HandleDeferredMouseAction(Viewport viewportWhereTheMouseIs) {
            var ActionMode = this.ActionMode;

            // Only magnify and window selection need redrawing once the image is done; other modes
            // return.
            if (ActionMode != actionType.Magnify && ActionMode != actionType.SelectWindow)
                return; // Do not display the Magnifying glass if there is no action going on

            var point = GetCursorClientPoint();
            var mouseArgs = new MouseEventArgs(MouseButtons.None, 0, point.X, point.Y, 0);

            // Only acted on when the cursor is inside the viewport and not over its UI, so toolbar
            // hovering draws no magnifier.
            if (viewportWhereTheMouseIs.Contains(mouseArgs.Location) && !IsMouseOverUi(viewportWhereTheMouseIs, mouseArgs)) {
                bool performDrawBackBuffer = false;

                if (ActionMode == actionType.SelectWindow)
                    performDrawBackBuffer = ProcessPickSelection(mouseArgs, false, viewportWhereTheMouseIs, ref performDrawBackBuffer);
                else { 
                    // actionType.Magnify
                    MagnifyingGlass.ShouldSkipDrawingLastPass(false);
                    MagnifyingGlass.TriggerPaintMagnifyingGlassEvent(this, mouseArgs.Location);
                    performDrawBackBuffer = true;
                }

                if (performDrawBackBuffer) {
                    PaintBackBuffer();
                    SwapBuffers();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the smooth UI compositing is available.
        /// </summary>
		internal bool IsSmoothUICompositingAvailable() => RenderContext.smoothUICompositing != null && RenderContext.smoothUICompositing.IsAvailable();

        private bool IsRenderingEnabled() => true;

        private static bool HasActiveSketch(IViewportInternal viewport) {
            var design = viewport.parent as Design;
            return design != null && design.CurrentSketch != null;
        }

        internal bool IsViewportActive(IViewportInternal viewport) {
            return CanUseStaticSelectionCompositing(viewport) || CanUseDynamicSelectionCompositing(viewport);
        }
    }
}
