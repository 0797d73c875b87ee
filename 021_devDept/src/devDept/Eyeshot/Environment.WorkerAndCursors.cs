/*
 * Runs user work units on a BackgroundWorker and reports them through the progress bar and the
 * WorkCompleted, WorkCancelled and WorkFailed events. It also manages the cursor cache used for
 * each interaction mode and applies action mode changes to toolbar buttons, cursor and selection
 * state. It switches shader and framebuffer use on the live render context and keeps block
 * attribute references in step with their block definitions. StartWork, the worker's DoWork
 * handler and the completion handler share currentWorkUnit and workSignal. StartWork must
 * therefore finish before the completion callback reads that state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using ConvertFile=devDept.Eyeshot.Translators.ConvertFile;
using WriteFile=devDept.Eyeshot.Translators.WriteFile;
using ReadFile=devDept.Eyeshot.Translators.ReadFile;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {        
        /// <summary>
        /// Handlers are removed before being added, so repeated calls never attach them twice; when
        /// Enabled is false the method only detaches them, leaving 3D mouse input ignored.
        /// </summary>
        internal void SubscribeMouse3DEvents()
        {
            Mouse3DMove -= OnMouse3DMove;
            Mouse3DButtonDown -= OnMouse3DButtonDown;
            Mouse3DButtonUp -= OnMouse3DButtonUp;

            if (Enabled)
            {
                Mouse3DMove += OnMouse3DMove;
                Mouse3DButtonDown += OnMouse3DButtonDown;
                Mouse3DButtonUp += OnMouse3DButtonUp;
            }
        }

        private static SelectionBoxColorsSettings CreateSelectionBoxColorsSettings()
        {
	        return new SelectionBoxColorsSettings();
        }

        /// <summary>
        /// The colors used to draw the selection box and polygon.
        /// </summary>
        [Category("Environment - Selection")]
        [Description("The colors used to draw the selection box and polygon.")]
        public SelectionBoxColorsSettings SelectionBoxColors
        {
            get { return selectionBoxColors; }
            set { selectionBoxColors = value; }
        }

        private bool IsSelectionBoxColorsDefault() { return SelectionBoxColors.IsModified(CreateSelectionBoxColorsSettings()); }
        private void ResetSelectionBoxColors() { SelectionBoxColors = CreateSelectionBoxColorsSettings(); }

        /// <summary>
        /// Reads the value kept in selectionBoxOpacity; SetEntityScaleFactor writes the same field.
        /// </summary>
        internal double GetEntityScaleFactor()
        {
            return selectionBoxOpacity;
        }

        /// <summary>
        /// An equal value returns at once; any other value is stored and then every Mesh drops its
        /// Faces list.
        /// </summary>
        internal void SetEntityScaleFactor(double value)
        {
            if (value != selectionBoxOpacity)
            {
                selectionBoxOpacity = value;

                // Meshes are visited both at the top level and inside every block definition, so a
                // mesh reached only through a block reference is cleared too.
                ClearMeshFaces(GetCurrentEntities());

                foreach (Block block in GetAllBlocks())
                {
                    ClearMeshFaces(block.Entities);
                }
            }
        }

        private static void ClearMeshFaces(IList<Entity> entities)
        {
            for (int i = 0; i < entities.Count; i++)
            {
                Entity ent = entities[i];

                #pragma warning disable 612,618
                if (ent is Mesh mesh && mesh.Faces != null)
                {
                    mesh.Faces.Clear();
                }
                #pragma warning restore 612,618
            }
        }

        private static MagnifyingGlassSettings CreateMagnifyingGlassSettings()
        {
	        return new MagnifyingGlassSettings();
        }

        /// <summary>
        /// The magnifying glass settings.
        /// </summary>
        [Category("Environment")]
        [Description("The colors used to draw the selection box and polygon.")]
        public MagnifyingGlassSettings MagnifyingGlass
        {
            get { return magnifyingGlass; }
            set { magnifyingGlass = value; }
        }

        private bool IsMagnifyingGlassDefault() { return MagnifyingGlass.IsModified(CreateMagnifyingGlassSettings()); }
        private void ResetMagnifyingGlass() { MagnifyingGlass = CreateMagnifyingGlassSettings(); }

        /// <summary>
        /// Gets or sets whether to use the framebuffer object (FBO) for MSAA rendering.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool UseFrameBufferObject
        {
            get { return ControlData.useFrameBufferObject; }
            // Without a render context only the flag is stored. With one, the context is made
            // current first, because the shadow map, capture surface and buffer calls that follow
            // act on it.
            set
            {
                ControlData.useFrameBufferObject = value;

                if (renderContext != null)
                {
                    renderContext.MakeCurrent();
                    renderContext.ClearShadowMaps();

                    ResizeCaptureSurfaces();
                    RefreshBuffers();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether shaders are in use.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool UseShaders
        {
            // Under Direct3D shaders are always reported as in use, whatever the stored flag says.
            get
            {
                if (renderContext != null && renderContext.IsDirect3D) return true;
                return ControlData.UseShaders;
            }
            set
            {
                // Setting is a no-op under Direct3D, so the stored flag cannot be changed there.
                if (renderContext != null && renderContext.IsDirect3D) return;

                var prevVal = ControlData.UseShaders;
                ControlData.UseShaders = value;

                if (renderContext != null)
                {
                    // Shadow maps are dropped only when the flag really flips; assigning the same
                    // value keeps them.
                    if (prevVal != value) renderContext.ClearShadowMaps();

                    if (value)
                    {
                        // Shaders are built only on a false-to-true change with hardware support.
                        // Setting true again while already true does not rebuild them.
                        if (!prevVal && renderContext.ShadersSupported)
                            InitShaders(true);
                    }
                    else
                        CleanUpShaders();

                    UpdateRendererBoundingBox();
                }
            }
        }

        /// <summary>
        /// Expects renderContext to be non-null, since ShadersSupported is read on it without a
        /// check; callers in this class test it first.
        /// </summary>
        internal void InitShaders(bool refreshViewport)
        {
            if (renderContext.ShadersSupported)
            {
                try
                {
                    // Reflection textures are created before the standard shaders are built, and
                    // only when planar reflections are enabled.
                    if (RenderedSettings2.PlanarReflections)
                        RefreshPlanarReflections();

	                renderContext.InitStandardShaders(RenderedSettings2.RealisticShadowQuality, ref StandardShaders, renderContext.ActiveLights);
	                renderContext.InitBlurShader();
                }
                catch (GraphicsException)
                {
                    // A GraphicsException during shader setup turns off the high-quality rendering
                    // switch and tears down whatever was built. Drawing then continues without
                    // shaders instead of propagating the error.
                    ControlData.ShadersHqrMainSwitch = false;
                    CleanUpShaders();
                }

                // If neither the normal path nor the failure path left a shader technique
                // selected, the Simple shader is chosen, so drawing always has one to use.
                if (renderContext.CurrentShaderTechnique == null)
                    renderContext.SetShader(shaderType.Simple, null, false);
            }

            if (refreshViewport)
                UpdateRendererBoundingBox();
        }

        internal void RefreshPlanarReflections()
        {
            if (renderContext == null) return;

            // The context must be current before any viewport creates its reflection textures.
            renderContext.MakeCurrent();

            for (int i = 0; i < Viewports2.Count; ++i)
                Viewports2[i].CreateReflectionTextures();
        }

        /// <summary>
        /// Single-viewport form of RefreshPlanarReflections; it does nothing without a context or
        /// shader support.
        /// </summary>
        internal void RefreshViewportShaders(Viewport vp)
        {
            if (renderContext == null) return;

            if (!renderContext.ShadersSupported) return;

            renderContext.MakeCurrent();

            vp.CreateReflectionTextures();
        }

        private void CleanUpShaders()
        {
            // The early exit tests Viewports while the loop below uses Viewports2.
            if (Viewports == null) return;

            for (int i = 0; i < Viewports2.Count; ++i)
                Viewports2[i].CleanUpReflectionTextures();

            // Under Direct3D the reflection shaders are taken from the first viewport only, then
            // released through the render context together with the standard shaders.
            if (renderContext.IsDirect3D && Viewports2.Count > 0)
            {
                Dictionary<shaderType, IShaderTechnique> shaders = Viewports2[0].DisposeReflectionShaders();
                renderContext.CleanUpShaders(ref shaders);
            }

            renderContext.CleanUpShaders(ref StandardShaders);

            // Reset drawing state
            renderContext.SetShader(shaderType.NoLights, null, false);
            // Leaves the context on the NoLights technique with no shader set bound, the same
            // state it has when shaders were never initialized.
            renderContext.SetShaders(null, false, null);
        }

        /// <summary>
        /// Gets or sets the AttributeReferences visibility mode.
        /// </summary>
        [Category("Environment")]
        [Description("Gets or sets the AttributeReferences visibility mode.")]
        public attributeReferenceVisibilityType AttributeReferenceVisibilityMode
        {
            get { return attributeVisibility; }
            set { attributeVisibility = value; }
        }

        private bool IsAttributeReferenceVisibilityChanged() { return AttributeReferenceVisibilityMode != attributeReferenceVisibilityType.Normal; }
        private void ResetAttributeReferenceVisibility() { AttributeReferenceVisibilityMode = attributeReferenceVisibilityType.Normal; }

        /// <summary>
        /// Covers the model entities, the entities of every block definition and, when the
        /// environment is a Drawings, the entities of every sheet. Nested block references are
        /// synchronized wherever they appear.
        /// </summary>
        internal void SynchronizeBlockAttributes()
        {
            SynchronizeBlockAttributes(Blocks, Entities);

            foreach (var blk in Blocks)
                SynchronizeBlockAttributes(Blocks, blk.Entities);

            if (this is Drawings drawings)
            {
                foreach (Sheet sheet in drawings.Sheets)
                    SynchronizeBlockAttributes(Blocks, sheet.Entities);
            }  
        }

        /// <summary>
        /// Only attribute references flagged needsSynchronization are touched. Each is matched to
        /// the first Attribute with the same Tag in the referenced block's entity list.
        /// </summary>
        internal static void SynchronizeBlockAttributes(BlockKeyedCollection blocks, IList<Entity> ents)
        {
            foreach (Entity ent in ents)
            {
                if (ent is BlockReference blockRef)
                {
                    foreach (KeyValuePair<string, AttributeReference> item in blockRef.Attributes)
                    {
                        var attrRef = item.Value;

                        if (attrRef.needsSynchronization)
                        {
                            // The lambda only compares tags of entities of the referenced block
                            // that are Attributes; other entity types are skipped.
                            var attr = blocks[blockRef.BlockName].Entities.FirstOrDefault(o => o is devDept.Eyeshot.Entities.Attribute && ((devDept.Eyeshot.Entities.Attribute)o).Tag == attrRef.Tag) as devDept.Eyeshot.Entities.Attribute;

                            // When no Attribute with that tag exists, the reference is left as it
                            // is and its flag is not changed here.
                            if (attr != null)
                            {
                                attrRef.SynchronizeAttributes(attr);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the print document and the BackgroundWorker and wires their handlers. The three
        /// worker handlers are kept in fields as well as subscribed.
        /// </summary>
        internal void InitializeWorker()
        {
            components = new System.ComponentModel.Container();
            printDocument = new System.Drawing.Printing.PrintDocument();
            printDocument.PrintPage += PrintPage;

            backgroundWorker = new System.ComponentModel.BackgroundWorker();

            backgroundWorkerDoWorkHandler = DoWorkHandler;
            backgroundWorkerProgressHandler = OnWorkProgressChanged;
            // BackgroundWorker raises RunWorkerCompleted on the thread that started the work when
            // that thread has a synchronization context, as a WPF UI thread does, so this handler
            // can update the progress bar and viewports.
            backgroundWorkerCompletedHandler = new RunWorkerCompletedEventHandler(delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                progressBar.ViewportIndex = 0;
                // Same condition StartWork uses to add the cancel button to the toolbar. Those are
                // the cases where the viewport, not a visible bar, was showing progress, so its
                // context is made current again.
                if (!progressBar.Visible || progressBar.StyleMode == devDept.Eyeshot.ProgressBar.styleType.Circular)
                    GetActiveViewport().MakeCurrent();

                progressBar.Hide(this);

                // Error is checked before Cancelled, so a unit that throws is reported as failed
                // even if cancellation was also requested.
                if (e.Error != null)
                {
                    currentWorkUnit.WorkFailed(this);
                    FireWorkFailed(new WorkFailedEventArgs(e.Error));
                }
                else if (e.Cancelled)
                {
                    currentWorkUnit.WorkCancelled(this);
                    FireWorkCancelled(new EventArgs());
                }
                else
                {
                    currentWorkUnit.WorkCompleted(this);
                    // Progress is forced to 100 on success only; failed and cancelled work leave
                    // the last reported percentage.
                    FireProgressChanged(new ProgressChangedEventArgs(100));
                    FireWorkCompleted(new WorkCompletedEventArgs(currentWorkUnit));
                }

                // BackgroundWorker is no longer busy while this event runs. A WorkCompleted
                // handler that calls StartWork makes it busy again with a new unit, and this check
                // keeps that new unit instead of clearing it.
                if (!IsBusy)
                    currentWorkUnit = null;

                if (!IsRefreshSuspended())
                    RefreshView2();
            });

            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;

            backgroundWorker.DoWork += backgroundWorkerDoWorkHandler;
            backgroundWorker.ProgressChanged += backgroundWorkerProgressHandler;
            backgroundWorker.RunWorkerCompleted += backgroundWorkerCompletedHandler;

            // NaN width and height mean automatic size in WPF, so with Stretch.Fill the control
            // fills the space its container gives it.
            Height = Double.NaN;
            Width = Double.NaN;

            Stretch = Stretch.Fill;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new EnvironmentAutomationPeer(this);
        }

        /// <summary>
        /// Performs a WorkUnit on the calling thread.
        /// </summary>
        /// <param name="workUnit">WorkUnit to be performed.</param>
        public void DoWork(WorkUnit workUnit)
        {
            workUnit.DoWork();
            workUnit.WorkCompleted(this);
        }

        /// <summary>
        /// Runs on the worker thread. Exceptions are not caught here; BackgroundWorker passes them
        /// to the completion handler as e.Error.
        /// </summary>
        private void DoWorkHandler(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorker bw = sender as BackgroundWorker;
            WorkUnit workUnit = (WorkUnit)e.Argument;

            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();

                // Each run gets a fresh AutoResetEvent; the one left by the previous run is
                // disposed first.
                if (workSignal != null)
                {
                    workSignal.Dispose();
                    workSignal = null;
                }
                bool isReadFile = workUnit is ReadFile;
                // The event starts signaled only for ReadFile units; for any other unit waiters
                // block until the work ends.
                workSignal = new AutoResetEvent(isReadFile);

                workUnit.DoWork(bw, e);
                sw.Stop();
                // Elapsed is recorded only when DoWork returns normally, so a failed unit keeps
                // its previous value.
                workUnit.Elapsed = sw.ElapsedMilliseconds;
            }
            finally
            {
                // Signaling in finally releases anything waiting on workSignal whether the unit
                // succeeds, is cancelled or throws.
                workSignal.Set();
            }
        }

        /// <summary>
        /// Gets whether environment is doing some (background) work.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsBusy
        {
            get { return backgroundWorker.IsBusy; }
        }

        [Browsable(false)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool IsWorkFileAsync
        {
            // True only while the current unit is a WriteFileAsync; null or any other unit type
            // gives false.
            get { return currentWorkUnit != null && currentWorkUnit is devDept.Eyeshot.Translators.WriteFileAsync; }
        }

        /// <summary>
        /// It adds user work to be performed in the background.
        /// </summary>
        /// <param name="workUnit">User work to be performed.</param>
        public void StartWork(WorkUnit workUnit)
        {
            // Only one unit can run at a time; a call while busy throws instead of queuing the
            // work.
            if (!backgroundWorker.IsBusy)
            {
                // Progress bar setup happens on the calling thread before the worker starts, so
                // the first progress report finds it ready.
                progressBar.ViewportIndex = GetActiveViewportIndex();
                // progress bar on top of correct viewport

                progressBar.Show(progressBar.Visible);

                // The progress bar's cancel action is wired to CancelWork, so cancelling from the
                // bar goes through the same path as a direct call.
                progressBar.Initialize(new CancelWorkHandler(CancelWork), GetViewportFont());

                progressBar.Value = 0;
                progressBar.Text = StringResolver.Lookup(966152686);

                if (!progressBar.Visible || progressBar.StyleMode == devDept.Eyeshot.ProgressBar.styleType.Circular)
                    GetActiveViewport().GetToolBar().Buttons.Add(progressBar.CancelButton);

                // currentWorkUnit is set before RunWorkerAsync, so the completion handler and
                // IsWorkFileAsync see the unit for its whole run.
                currentWorkUnit = workUnit;

                // The unit gets the worker before it runs; a WriteFile unit also attaches its
                // event handler here, on the calling thread.
                workUnit.StartWork(backgroundWorker);

                var writeFile = currentWorkUnit as devDept.Eyeshot.Translators.WriteFile;
                if (writeFile != null) writeFile.AssignEventHandler();
                
                backgroundWorker.RunWorkerAsync(workUnit);
            }
            else
                throw new EyeshotException(StringResolver.Lookup(965889664));
        }

        /// <summary>
        /// Cancels current work being performed.
        /// </summary>
        public void CancelWork()
        {
            // CancelAsync only sets CancellationPending; the running unit must check it and stop,
            // so completion may come later or not as a cancellation at all.
            if (IsBusy)
            {
                ProgressBar.CancelProgressPending(true);
                backgroundWorker.CancelAsync();
            }
        }

        /// <summary>
        /// Once cancellation is pending, later progress reports are dropped, so the bar does not
        /// move after the user cancels.
        /// </summary>
        internal void OnWorkProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            if (backgroundWorker.CancellationPending) return;

            progressBar.Value = e.ProgressPercentage;

            // UserState can be a LabelSetting, which supplies both text and image state, or a
            // plain string used as the text.
            var progressArgs = e.UserState as LabelSetting;
            if (progressArgs != null)
            {
                progressBar.Text = progressArgs.GetLabel();
                progressBar.UpdateImages(progressArgs.GetEnabled());
            }
            else
            {
                progressBar.Text = (string)e.UserState;
            }

            // The viewport is redrawn only when the bar reports a visible change. The
            // ProgressChanged event is raised on every report that was not dropped.
            if (progressBar.Changed())
                RefreshView();

            FireProgressChanged(new devDept.Eyeshot.ProgressChangedEventArgs(e.ProgressPercentage));
        }

        /// <summary>
        /// With hardware acceleration the frame is drawn and presented at once; otherwise only an
        /// invalidation is queued and the redraw happens on a later paint.
        /// </summary>
        internal void RefreshView()
        {
            if (ControlData.isHardwareAccelerated)
            {
                PaintBackBuffer();
                SwapBuffers();
            }
            else
                Invalidate();
        }

        /// <summary>
        /// Occurs when the background work has completed.
        /// </summary>		
        [Category("Environment")]
        [Description("Occurs when the background work has completed.")]
        public event WorkCompletedEventHandler WorkCompleted
        {
            add { workCompletedHandler += value; }
            remove { workCompletedHandler -= value; }
        }

        /// <summary>
        /// Occurs when the background work is cancelled.
        /// </summary>		
        [Category("Environment")]
        [Description("Occurs when the background work is cancelled.")]
        public event WorkCancelledEventHandler WorkCancelled
        {
            add { workCancelledHandler += value; }
            remove { workCancelledHandler -= value; }
        }

        /// <summary>
        ///Occurs when the background work has failed.
        /// </summary>
        [Category("Environment")]
        [Description("Occurs when the background work has failed.")]
        public event WorkFailedEventHandler WorkFailed
        {
            add { workFailedHandler += value; }
            remove { workFailedHandler -= value; }
        }

        #region FireWorkHandler
        protected void FireWorkCompleted(WorkCompletedEventArgs e)
        {
            // The delegate is copied to a local before the null test. A handler removed between
            // the test and the call then cannot cause a null reference.
            var handler = workCompletedHandler;
            if (handler != null) handler(this, e);
        }

        protected void FireWorkCancelled(EventArgs e)
        {
            var handler = workCancelledHandler;
            if (handler != null) handler(this, e);
        }

        protected void FireWorkFailed(WorkFailedEventArgs e)
        {
            var handler = workFailedHandler;
            if (handler != null) handler(this, e);
        }
        #endregion

        /// <summary>
        /// Rejects exactly one binding, the left button with no modifier key, by throwing
        /// ArgumentException; the left button with any modifier passes.
        /// </summary>
        internal static void ValidateMouseButton(MouseButton button)
        {
            if (button.Button == mouseButtonsZPR.Left && button.ModifierKey == System.Windows.Input.ModifierKeys.None)
                throw new ArgumentException(StringResolver.Lookup(965889620));
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        internal RotateSettings RotateSettingsInternal
        {
            // Each of these settings properties calls CheckViewports first, then reads or writes
            // the settings of the active viewport only.
            get { CheckViewports(); return GetActiveViewport().Rotate; }
            set { CheckViewports(); GetActiveViewport().Rotate = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        internal ZoomSettings ZoomSettingsInternal
        {
            get { CheckViewports(); return GetActiveViewport().Zoom; }
            set { CheckViewports(); GetActiveViewport().Zoom = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        internal PanSettings PanSettingsInternal
        {
            get { CheckViewports(); return GetActiveViewport().Pan; }
            set { CheckViewports(); GetActiveViewport().Pan = value; }
        }

        /// <summary>
        /// Size of entities pick box.
        /// </summary>
        /// <remarks>
        /// It is dependant on system DPI setting.
        /// </remarks>
        [Category("Environment - Selection")]
        public int PickBoxSize
        {
            // The stored size is unscaled and the getter scales it by the DPI height factor,
            // truncating. For example, 8 at a 1.25 factor reads back as 10, and 8 at 1.5 as 12.
            get { return (int)(activeCursorId * Geometry.Utility.GetScalingLevel().Height); }

            set
            {
                Environment env = this;
                // The value is passed by reference through LimitRange with bounds 4 and 32 before
                // it is stored.
                Geometry.Utility.LimitRange<int>(4, ref value, 32);

                activeCursorId = value;

                // A new pick cursor is built for the new size and put in the Pick slot of the WPF
                // cache. When the native renderer is not used, a matching WinForms cursor replaces
                // the Pick entry in that map too.
                pickCursor = new Cursor(LoadPickCursor());
                env.SwapCursorType(cursorType.Pick, pickCursor);

                if (!UsesNativeRenderer())
                {
                    GetCursorTypes().PickCursor = new System.Windows.Forms.Cursor(LoadPickCursor());
                    GetCursorTypes().ReplaceCursor(cursorType.Pick, GetCursorTypes().PickCursor);
                }
            }
        }
        /// <summary>
        /// 8 is the default size shared by the changed check and the reset.
        /// </summary>
        private bool IsPickBoxSizeChanged() { return activeCursorId != 8; }
        private void ResetPickBoxSize() { activeCursorId = 8; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool MultipleSelection
        {
            get { return isWorkRunning; }
            set { isWorkRunning = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dictionary<cursorType, Cursor> CursorTypes
        {
            get { return cursorCache; }
            internal set { cursorCache = value; }
        }

        /// <summary>
        /// Starts from an empty cache made by ResetCursorTypes, so each Add sees a new key. The
        /// first six types use the control's own cursor fields; the rest are stock WPF cursors,
        /// with the directional pan types mapped to the scroll cursors.
        /// </summary>
        internal void InitializeCursorTypes()
        {
            ResetCursorTypes();

            CursorTypes.Add(cursorType.Default, selectionCursor);
            CursorTypes.Add(cursorType.ZoomWindow, dynamicCursor);
            CursorTypes.Add(cursorType.Zoom, panCursor);
            CursorTypes.Add(cursorType.Pan, rotateCursor);
            CursorTypes.Add(cursorType.Rotate, zoomCursor);
            CursorTypes.Add(cursorType.Pick, pickCursor);
            CursorTypes.Add(cursorType.Cross, System.Windows.Input.Cursors.Cross);
            CursorTypes.Add(cursorType.Arrow, System.Windows.Input.Cursors.Arrow);
            CursorTypes.Add(cursorType.Hand, System.Windows.Input.Cursors.Hand);
            CursorTypes.Add(cursorType.Help, System.Windows.Input.Cursors.Help);
            CursorTypes.Add(cursorType.IBeam, System.Windows.Input.Cursors.IBeam);
            CursorTypes.Add(cursorType.No, System.Windows.Input.Cursors.No);
            CursorTypes.Add(cursorType.UpArrow, System.Windows.Input.Cursors.UpArrow);
            CursorTypes.Add(cursorType.AppStarting, System.Windows.Input.Cursors.AppStarting);
            CursorTypes.Add(cursorType.SizeAll, System.Windows.Input.Cursors.SizeAll);
            CursorTypes.Add(cursorType.SizeNESW, System.Windows.Input.Cursors.SizeNESW);
            CursorTypes.Add(cursorType.SizeNS, System.Windows.Input.Cursors.SizeNS);
            CursorTypes.Add(cursorType.SizeNWSE, System.Windows.Input.Cursors.SizeNWSE);
            CursorTypes.Add(cursorType.SizeWE, System.Windows.Input.Cursors.SizeWE);
            CursorTypes.Add(cursorType.Wait, System.Windows.Input.Cursors.Wait);
            CursorTypes.Add(cursorType.PanEast, System.Windows.Input.Cursors.ScrollE);
            CursorTypes.Add(cursorType.PanNE, System.Windows.Input.Cursors.ScrollNE);
            CursorTypes.Add(cursorType.PanNorth, System.Windows.Input.Cursors.ScrollN);
            CursorTypes.Add(cursorType.PanNW, System.Windows.Input.Cursors.ScrollNW);
            CursorTypes.Add(cursorType.PanSE, System.Windows.Input.Cursors.ScrollSE);
            CursorTypes.Add(cursorType.PanSouth, System.Windows.Input.Cursors.ScrollS);
            CursorTypes.Add(cursorType.PanSW, System.Windows.Input.Cursors.ScrollSW);
            CursorTypes.Add(cursorType.PanWest, System.Windows.Input.Cursors.ScrollW);
        }

        /// <summary>
        /// Any existing cache is disposed before being replaced by a new one bound to this
        /// environment. An empty WinForms cursor map is attached only when the native renderer is
        /// not used.
        /// </summary>
        internal void ResetCursorTypes()
        {
            if (CursorTypes != null)
            {
                ((CursorCache)CursorTypes).Dispose();
                CursorTypes = null;
            }

            CursorTypes = new CursorCache(this);

            if (!UsesNativeRenderer())
                ((CursorCache)CursorTypes).SetCursorMap(new Dictionary<cursorType, System.Windows.Forms.Cursor>());
        }

        /// <summary>
        /// Returns the cursor the slot held before. For an empty slot that is selectionCursor,
        /// since GetCursorOfType falls back to it, not null; the indexer then adds or replaces the
        /// entry.
        /// </summary>
        internal Cursor SwapCursorType(cursorType type, Cursor cursor)
        {
            Cursor previous = GetCursorOfType(type) as Cursor;
            CursorTypes[type] = cursor;
            return previous;
        }

        /// <summary>
        /// A type missing from the cache resolves to selectionCursor, so callers always get a
        /// cursor.
        /// </summary>
        internal object GetCursorOfType(cursorType type)
        {
            Cursor cur;
            return CursorTypes.TryGetValue(type, out cur) ? cur : selectionCursor;
        }

        internal CursorContainer UpdateCursor(cursorType type)
        {
            // The current cursors are captured before any change, and the returned container lets
            // the caller see what was shown before.
            var cursorsContainer = CaptureCursors();

            // The WinForms control cursor is set only when a WinForms control exists and a cursor
            // map was attached by ResetCursorTypes.
            if (!UsesNativeRenderer() && winFormsControl != null && GetCursorTypes().GetCursorMap() != null)
                winFormsControl.Cursor = GetCursorTypes().GetCursor(type);

            if (CursorTypes != null)
                Cursor = (Cursor)GetCursorOfType(type);

            return cursorsContainer;
        }

        /// <summary>
        /// Gets or sets the current action being performed within this environment.
        /// </summary>
        [Browsable(false)]
        public actionType ActionMode 
        {
            // Writes use SetCurrentValue, which keeps any binding on the property in place; the
            // side effects run in the coerce callback, not in the change callback.
            get { return (actionType)GetValue(ActionModeProperty); }
            set { SetCurrentValue(ActionModeProperty, value); }
        }

        /// <summary>
        /// Applies the mode, then returns the value unchanged, so coercion never alters what is
        /// stored.
        /// </summary>
        private static object CoerceActionMode(DependencyObject d, object baseValue)
        {
            ApplyActionMode((actionType)baseValue, (Environment)d);

            return baseValue;
        }

        private static void OnActionModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void ApplyActionMode(actionType value, Environment env)
        {
            // During undo only the current action is recorded. defaultAction, toolbar, cursor and
            // selection state are left alone.
            if (env.isUndoing)
            {
                env.currentAction = value;
                return;
            }
            
            // The outgoing action becomes defaultAction, so later steps can compare old and new.
            // Example: switching from Pan to Zoom leaves defaultAction Pan and currentAction Zoom.
            env.defaultAction = env.currentAction;
            env.currentAction = value;
            
            // Without viewports only the two action fields change.
            if(env.Viewports2.Count == 0)
                return;

            env.GetActiveViewport().SetActionActive(env.currentAction != actionType.None);

            env.SetCursor(env.GetDefaultCursor());

            // This check runs after the action fields, viewport state and cursor are already
            // updated. When it throws, those changes stay in place and the toolbar and selection
            // steps below are skipped.
            if (env.IsSelectionAction(value) && env.Manipulator != null && env.Manipulator.HasPolyline())
                throw new EyeshotException(StringResolver.Lookup(965888472));
            
            UpdateToolBarButtons(env);

            env.UpdateSelectionState();

            // When the action really changed and the environment is not frozen, the selection
            // processor is reset. A repaint is requested only when the control is loaded, has a
            // visible toolbar, and the old or new action is a selection action.
            if (env.defaultAction != env.currentAction && !env.IsFrozen())
            {
                env.SelectionProcessor.Reset();

                if (env.IsLoaded && env.GetActiveViewport().ToolBars.Count(t => t != null && t.Visible) > 0)
                {
                    if (env.IsSelectionAction(env.currentAction) || env.IsSelectionAction(env.defaultAction))
                        env.Invalidate();
                }
            }
        }

        /// <summary>
        /// Maps the current action to its toolbar button type. Zoom, Pan, Rotate, ZoomWindow and
        /// MagnifyingGlass have one; any other action gives null, and then no button is marked.
        /// </summary>
        internal static void UpdateToolBarButtons(Environment env)
        {
            Type type;
            switch (env.currentAction)
            {
                case actionType.Zoom:
                    type = typeof(ZoomToolBarButton);
                    break;
                case actionType.Pan:
                    type = typeof(PanToolBarButton);
                    break;
                case actionType.Rotate:
                    type = typeof(RotateToolBarButton);
                    break;
                case actionType.ZoomWindow:
                    type = typeof(ZoomWindowToolBarButton);
                    break;
                case actionType.MagnifyingGlass:
                    type = typeof(MagnifyingGlassToolBarButton);
                    break;
                default:
                    type = null;
                    break;
            }

            ToolBarButton previouslySelected;
            ToolBarButtonList buttons;
            // Only visible, non-null toolbars of the active viewport are processed.
            foreach (ToolBar tb in env.GetActiveViewport().ToolBars.Where(t => t != null && t.Visible))
            {
                buttons = tb.Buttons;

                // When isHiddenLinesEnabled is false, every button marked as default is reset
                // first, so at most the one found below ends up marked.
                if (!env.isHiddenLinesEnabled && buttons != null)
                {
                    for (int i = 0; i < buttons.Count; i++)
                    {
                        if (buttons[i].IsDefaultButton())
                            buttons[i].ResetDefaultButton();
                    }
                }

                previouslySelected = null;
                if (type != null)
                {
                    for (int i = 0; i < buttons.Count; i++)
                    {
                        // The match is on the exact runtime type, so a subclass of the target
                        // button type is not picked, and only the first match per toolbar is
                        // marked.
                        if (buttons[i].GetType() == type)
                        {
                            previouslySelected = buttons[i];
                            break;
                        }
                    }

                    previouslySelected?.SetFalseDefaultButton();
                }
            }

            // The cursor follows the action only when isHiddenLinesEnabled is false; otherwise the
            // current cursor is kept.
            if (!env.isHiddenLinesEnabled)
                env.UpdateCursor(env.GetCursorForAction());
        }

        /// <summary>
        /// A Stack enumerates from its top, so Reverse walks the references in the order they were
        /// pushed, outermost first. Each one must be an entity of the level before it. For example,
        /// pushing A then B checks A in Entities and then B in the entities of A's block.
        /// </summary>
        internal void SetBlockStack(Stack<BlockReference> newBrSel)
        {
            if (newBrSel != null)
            {
                IEnumerable<BlockReference> reversed = newBrSel.Reverse();
                IList<Entity> inspectedEntities = Entities;

                foreach (BlockReference br in reversed)
                {
                    // Validation finishes before ParentStack is assigned, so an invalid stack
                    // throws and leaves the previous stack in place. A null stack skips validation
                    // and clears it.
                    if (!inspectedEntities.Contains(br))
                        throw new EyeshotException(StringResolver.Lookup(965888412));

                    inspectedEntities = Blocks[br.BlockName].Entities;
                }
            }
            
            ParentStack = newBrSel;
            UpdateVisibleSelection();
        }

        internal assemblySelectionType GetAssemblySelectionType()
        {
            return assemblySelectionMode;
        }

        internal void SetAssemblySelectionType(assemblySelectionType selType)
        {
            assemblySelectionMode = selType;
            
            if (Viewports2.Count > 0)
            {
                // The captured view of the active camera is reset, so the next render captures
                // again under the new selection type.
                GetActiveViewport().Camera.GetInternalCamera().ResetCapturedView();
            }
        }

        internal selectionFilterType GetSelectionFilterType()
        {
            return selectionFilter;
        }

        /// <summary>
        /// The selection images of all viewports are cleared on every call, even when the filter
        /// does not change.
        /// </summary>
        internal void SetSelectionFilterType(selectionFilterType selType)
        {
            bool change = selectionFilter != selType;
            selectionFilterType deselectionType = selectionFilter;

            selectionFilter = selType;

            foreach (Viewport vp in Viewports2)
            {
                vp.Camera.GetInternalCamera().SelectionImage.Clear();
            }

            // Selection is cleared only at the level being left: model entities and every block's
            // entities, for the previous filter only. Selection at other levels is untouched.
            if (change)
            {
                switch (deselectionType)
                {
                    case selectionFilterType.Entity: // deselect ObjectLevel
                        ClearEntitySelection(Entities);

                        foreach (Block blk in Blocks)
                        {
                            ClearEntitySelection(blk.Entities);
                        }
                        break;
                    case selectionFilterType.Face: // deselect FaceLevel
                        ClearFaceSelection(Entities);

                        foreach (Block blk in Blocks)
                        {
                            ClearFaceSelection(blk.Entities);
                        }
                        break;
                    case selectionFilterType.Edge: // deselect EdgeLevel
                        ClearEdgeSelection(Entities);

                        foreach (Block blk in Blocks)
                        {
                            ClearEdgeSelection(blk.Entities);
                        }
                        break;
                    case selectionFilterType.Vertex: // deselect VertexLevel
                        ClearVertexSelection(Entities);

                        foreach (Block blk in Blocks)
                        {
                            ClearVertexSelection(blk.Entities);
                        }
                        break;
                }
            }
        }


        private void ClearEntitySelection(IList<Entity> entities)
        {
            foreach (Entity ent in entities)
            {
                ent.Selected = false;
            }
        }

        /// <summary>
        /// Each entity gets the Permanent selection status applied before its Selected flag is
        /// turned off.
        /// </summary>
        private void ClearFaceSelection(IList<Entity> entities)
        {
            foreach (Entity ent in entities)
            {
                ent.ApplySelectionStatus(selectionStatusType.Permanent);
                ent.Selected = false;
            }
        }

        private void ClearEdgeSelection(IList<Entity> entities)
        {
        }
        private void ClearVertexSelection(IList<Entity> entities)
        {
        }

        /// <summary>
        /// For the listed actions picking is switched off; any other action leaves isPickEnabled as
        /// it was.
        /// </summary>
        private void UpdateSelectionState()
        {
            switch (currentAction)
            {
                case actionType.None:
                case actionType.Zoom:
                case actionType.Pan:
                case actionType.Rotate:
                case actionType.SelectByPick:
                case actionType.SelectVisibleByPick:
                    isPickEnabled = false;
                    break;
            }
        }
    }
}
