using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Media;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Graphics;
using devDept.Serialization;
using devDept.Geometry;
using devDept.Diagnostic;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace devDept.Eyeshot
{
	public abstract partial class Environment : EnvironmentBase
    {
		/// <summary>
		/// Creates the label textures.
		/// </summary>
		private void CreateLabelTextures()
		{
            Logger.Instance.Trace(this.InstanceId, Keys.CreatingFontTextures);

			renderContext.MakeCurrent();

			textureSlots = new TextureBase[3];

			using(Font f2 = new Font(Keys.Courier, 20))
			{
				using(Image imageText = GetTextImage(configKeyPrimary, f2, Color.White, Color.Transparent, ContentAlignment.BottomLeft, RotateFlipType.Rotate180FlipX, true))
				{
					// Create texture
					textureSlots[0] = renderContext.CreateTexture2D(imageText, Graphics.textureFilteringFunctionType.Nearest, Graphics.textureFilteringFunctionType.Linear, true, true, true, true);
				}
			}

			using(Font f1 = new Font(Keys.Courier, 10))
			{
				using (Image imageText = GetTextImage(configKeySecondary, f1, Color.White, Color.Transparent, ContentAlignment.BottomLeft, RotateFlipType.Rotate180FlipX, true))
				{
					textureSlots[1] = renderContext.CreateTexture2D(imageText, Graphics.textureFilteringFunctionType.Nearest, Graphics.textureFilteringFunctionType.Linear, true, true, true, true);
				}

				using (Image imageText = GetTextImage(configKeyTertiary, f1, Color.White, Color.Transparent, ContentAlignment.BottomLeft, RotateFlipType.Rotate180FlipX, true))
				{
					textureSlots[2] = renderContext.CreateTexture2D(imageText, Graphics.textureFilteringFunctionType.Nearest, Graphics.textureFilteringFunctionType.Linear, true, true, true, true);
				}
			}

            Logger.Instance.Trace(this.InstanceId, Keys.FontTexturesCreated);
        }

        protected override void OnResize(System.EventArgs e)
        {
            if (GetRenderPending())
            {
                return;
            }
            
            if (renderContext != null)
            {
                renderContext.MakeCurrent();
                renderContext.Resize(this.Size);
                IsRendering = true;
            }

            ResizeViewports();

            if (GetViewports() != null && GetViewports().Count != 0)
			{
                computeViewRects();
            }

            if (GetControlWidth() > 2 && GetControlHeight() > 2 && this.viewports != null)
            {
                foreach (var viewport in GetViewports())
                {
                    viewport.buildViewports(GetControlHeight(), renderContext, false);
                    if (renderContext != null)
                    {
                        viewport.CompileBackground();
                    }
                }
                updateTextViewport();
                this.lastSize = this.Size;
            }

            if ((!IsDesignMode()
                 && !isLoading) || this.renderContext == null)
            {
                if (this.renderContext != null)
                {
                    Invalidate();
					this.isResizing = true;
                }
            }

            // Paint while Resizing
            if (this.IsVisibleOnWindow() && this.renderContext != null)
            {
                if (GetControlWidth() > 2 && GetControlHeight() > 2)
                {
                    if (doRender)
                    {
                        this.PaintBackBuffer();
                        this.SwapBuffers();
                    }
                    else
                    {
                        if (refreshOnResize)
                            Refresh();
                    }
                }
            }

            if(this.renderContext != null && this.mouseIdleTimer != null)
            {
                mouseIdleTimer.Stop();
                mouseIdleTimer.Start();
                cameraMoveDepth = 1;
            }

            base.OnResize(e);
        }

        /// <summary>
        /// Applies an opacity mask to the control, built from the viewports' rounded layouts.
        /// </summary>
        protected void ApplyOpacityMask()
        {
            DrawingBrush db = new DrawingBrush();
            GeometryDrawing gd = new GeometryDrawing();

            GeometryGroup gg = new GeometryGroup();

            for (int i=0; i < GetViewports().Count; i++)
            {
                var pg1 = new System.Windows.Media.PathGeometry();
                var pg2 = GetViewports()[i].GetViewLayoutPathGeometryRounded(this.borderSettings.CornerRadius);

                if (pg2 != null)
                {
                    pg1.AddGeometry(pg2);   
                }

                gg.Children.Add(pg1);
            }
            
            gd.Geometry = gg;
            gd.Brush = System.Windows.Media.Brushes.Blue;
            db.Drawing = gd;

            this.SnapsToDevicePixels = true;
            this.VisualEdgeMode = EdgeMode.Aliased;

            // Everything that isn't covered by the drawing brush becomes transparent.
            this.OpacityMask = db;
        }

        #region CommandsVoid

        /// <summary>
        /// Resizes the capture surfaces.
        /// </summary>
        private void ResizeCaptureSurfaces()
        {
            if (this.renderContext == null)
                return;

            if (GetControlWidth() <= 0 || GetControlHeight() <= 0)
            {
                return;
            }

            this.renderContext.ResizeSurfacesForCapture(this.Size, this.controlData.IsAntiAliasingEnabled());
        }

        internal int GetAntiAliasingSamples()
        {
            return actionHistoryLimit;
        }
        
        internal void SetAntiAliasingSamples(int value)
        {
            actionHistoryLimit = value;
            if (GetViewports().Count > 1)
            {
                this.computeViewRects();
                UpdateEnvironment();
            }
        }
        #endregion CommandsVoid

        #region Commands
        /// <summary>
        /// Resizes viewports so that the image keeps the same magnification relative to the scene when the control is resized.
        /// </summary>
        protected void ResizeViewports()
        {
            if (Math.Min(GetControlWidth(), GetControlHeight()) <= 2 || this.viewports == null)
                return;

            float factor = GetControlHeight() / (float)this.lastSize.Height;

            foreach (Viewport viewport in GetViewports())
            {
                if (Math.Min(viewport.Size.Width, viewport.Size.Height) <= 2)
                    continue;

                viewport.Camera.ZoomFactor *= factor;
            }
        }

        /// <summary>
        /// Resets progress bar and toolbar rectangles on the viewports.
        /// </summary>
        /// <param name="viewport">If specified, use this viewport, otherwise reset all.</param>
        private void UpdateToolBarsForViewport(Viewport viewport)
        {
            if (viewports.Count == 0)
                return;

            if (viewport == null)
            {
                foreach (var vp in GetViewports())
                {
                    UpdateViewportToolBars(vp);
                }
            }
            else 
            {
                UpdateViewportToolBars(viewport);
            }
        }

        private void UpdateViewportToolBars(Viewport viewport)
        {
            foreach (ToolBar toolBar in viewport.ToolBars)
            {
                toolBar.ResetToolBarRect(this, viewport);
            }
            
            if (GetViewports()[progressBarControl.ViewportIndex] == viewport)
            {
                progressBarControl.ResetRectangle(this, viewport);
            }
        }

        /// <summary>
        /// Assigns focus to the environment. Call within MouseDown event when focus should be forced on control.
        /// </summary>
        /// <returns>True is focus was successfully assigned.</returns>
        public bool SetFocus(System.Windows.Input.KeyEventArgs keyEventArgs = null)
        {
            if (!this.Focusable || !this.IsEnabled)
                return false;

            if (IsVisibleOnWindow())
                return this.Focus();

            selectionPending = true;
            var success = focusTarget.Focus();
            if (success && keyEventArgs != null)
                OnKeyDown(keyEventArgs);
            return success;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            if (!this.IsVisibleOnWindow() && !this.IsHitTestVisible)
            {
                return;
            }

			hasFocus = true;
            RefreshView2();
            
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
            if (!this.IsVisibleOnWindow() && !this.IsHitTestVisible)
            {
                return;
            }

			hasFocus = false;
            Invalidate();

            if (!selectionPending)
            {
                focusDispatcher.ZoomCancel();
                focusHandler.SelectCancel();
            }
            selectionPending = false;
            
            base.OnLostFocus(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            bool changed = false;

            if (GetViewports().Count > 0)
            {
                #region Release Child Objects and Viewport Buttons
                // Release ViewCube picking
                ViewCubeIcon viewCube = GetViewCubeIcon();
                if (viewCube != null && viewCube.Visible)
                {
                    if (viewCube.PickedEntity != null)
                    {
                        viewCube.PickedEntity = null;
                        changed = true;
                    }
                }

                // Release toolbar buttons
                foreach (var toolBar in GetToolBars())
                {
                    if (!toolBar.Visible) continue;
                    foreach (ToolBarButton button in toolBar.Buttons)
                    {
                        if (button.GetButtonStateInt() != ToolBarButton.State.Hot) continue;
                        button.SetButtonStateInt(ToolBarButton.State.Normal);
                        changed = true;
                    }
                }
                if (ProgressBar != null)
                {
                    if (ProgressBar.IsCancelButtonVisible() && ProgressBar.CancelButton.Visible)
                    {
                        if (progressBarControl.CancelButton.GetButtonStateInt() == ToolBarButton.State.Hot)
                        {
                            progressBarControl.CancelButton.SetButtonStateInt(ToolBarButton.State.Normal);
                            changed = true;
                        }
                    }
                }
                #endregion
            }

            #region MagnifyingGlass
            if (ActionMode == actionType.MagnifyingGlass)
            {
				MagnifyingGlass.CloseMagnifyingGlass(true);
                changed = true;
            }
            #endregion
            
            if (changed && !this.CycleViewports)
            {
                this.PaintBackBuffer();
                this.SwapBuffers();
            }
        }

        /// <summary>
        /// Ensures that the rectangle passed as a pair of points will not have negative width or height.
        /// </summary>
        internal static void NormalizePointBounds(ref Point p1, ref Point p2)
        {
            int minX = Math.Min(p1.X, p2.X);
            int minY = Math.Min(p1.Y, p2.Y);
            int maxX = Math.Max(p1.X, p2.X);
            int maxY = Math.Max(p1.Y, p2.Y);
            p1.X = minX;
            p1.Y = minY;
            p2.X = maxX;
            p2.Y = maxY;
        }

        /// <summary>
        /// Raise the ProgressChanged event.
        /// </summary>
        /// <param name="e">A ProgressChangedEventArgs that contains the event data. </param>
        protected void FireProgressChanged(ProgressChangedEventArgs e)
        {
            progressChangedHandler?.Invoke(this, e);
        }

        /// <summary>
        /// Writes (clones) a model or drawings to a stream or file.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="fileName"></param>
        /// <param name="model"></param>
        /// <param name="drawings"></param>
        /// <param name="serializer"></param>
        internal static void WriteFileInternal(Stream stream, string fileName, Model model, Drawings drawings, FileSerializer serializer)
        {
            devDept.Eyeshot.Entities.BlockReference cbrModel = null;
            devDept.Eyeshot.Entities.BlockReference cbrLayout = null;
            actionType? modelAction = null;
            CursorContainer? modelCursor = null;
            actionType? layoutAction = null;
            CursorContainer? layoutCursor = null;

            if (model != null)
            {
                // suspend setting of current block.
                cbrModel = model.Entities.CurrentBlockReference;
                if (cbrModel != null)
                    model.Entities.SetCurrent(null, true);
                modelAction = model.ActionMode;
                model.ActionMode = actionType.None;
                modelCursor = model.ApplyCursorType(cursorType.Wait);
            }

            if (drawings != null)
            {
                // suspend setting of current block.
                cbrLayout = drawings.Entities.CurrentBlockReference;
                if (cbrLayout != null)
                    drawings.Entities.SetCurrent(null, true);
                layoutAction = drawings.ActionMode;
                drawings.ActionMode = actionType.None;
                layoutCursor = drawings.ApplyCursorType(cursorType.Wait);
            }

            try
            {
                WriteFile wf;
                if (stream != null)
                {
                    wf = new WriteFile(new WriteFileParams(model, drawings, contentType.Clone, serializationType.Undefined, false, true), stream, serializer);
                }
                else
                {
                    wf = new WriteFile(new WriteFileParams(model, drawings, contentType.Clone, serializationType.Undefined, false, true), fileName, serializer);
                }
                wf.DoWork();
            }
            finally
            {
                if (model != null)
                {
                    model.RestoreCursor2(modelCursor.Value);
                    model.ActionMode = modelAction.Value;
                    // resume setting of current block if needed
                    if (cbrModel != null)
                        model.Entities.SetCurrent(cbrModel, true);
                }

                if (drawings != null)
                {
                    drawings.RestoreCursor2(layoutCursor.Value);
                    drawings.ActionMode = layoutAction.Value;
                    // resume setting of current block if needed
                    if (cbrLayout != null)
                        drawings.Entities.SetCurrent(cbrLayout, true);
                }
            }
        }

        /// <summary>
        /// Reads a model or drawings from a stream.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="model"></param>
        /// <param name="drawings"></param>
        /// <param name="serializer"></param>
        internal static void ReadFileInternal(Stream stream, Model model, Drawings drawings, FileSerializer serializer)
        {
            ReadFile rf;
            actionType? modelAction = null;
            CursorContainer? modelCursor = null;
            actionType? layoutAction = null;
            CursorContainer? layoutCursor = null;

            if (model != null)
            {
                modelAction = model.ActionMode;
                modelCursor = model.ApplyCursorType(cursorType.Wait);
                model.ActionMode = actionType.None;
                model.Clear();
            }
            if (drawings != null)
            {
                layoutAction = drawings.ActionMode;
                layoutCursor = drawings.ApplyCursorType(cursorType.Wait);
                drawings.ActionMode = actionType.None;
                drawings.Clear();
            }
            try
            {
                rf = new ReadFile(stream, serializer, false);
                rf.DoWork();
                if (model != null)
                {
                    rf.AddToScene(model, null, false, null);
                    model.Units = rf.Units;
                }
                if (drawings != null)
                    rf.AddToDrawings(drawings);
            }
            finally
            {
                if (model != null)
                {
                    model.RestoreCursor2(modelCursor.Value);
                    model.ActionMode = modelAction.Value;
                }
                if (drawings != null)
                {
                    drawings.RestoreCursor2(layoutCursor.Value);
                    drawings.ActionMode = layoutAction.Value;
                }
            }
        }

        /// <summary>
        /// Saves all the Entities to the specified file.
        /// </summary>
        /// <param name="fileName">File path.</param>
        [Obsolete("This method is deprecated, use SaveFile instead.")]
        public virtual void SaveScene(string fileName)
        {
            Stream stream = null;
            try
            {
                FileInfo fileInfo = new FileInfo(fileName);
                stream = fileInfo.Create();
                SerializeScene(stream);
            }
            catch (Exception ex)
            {
                throw new EyeshotException(@"Save scene failed: " + ex);
            }
            finally
            {
                // Closes stream
                if (stream != null) stream.Close();
            }
        }

        /// <summary>
        /// Saves all the Entities to the specified stream.
        /// </summary>
        /// <param name="stream">Custom Stream</param>
        [Obsolete("This method is deprecated, use SaveFile instead.")]
        public virtual void SaveScene(Stream stream)
        {
            try
            {
                SerializeScene(stream);
            }
            catch (Exception ex)
            {
                throw new EyeshotException(@"Save scene failed: " + ex);
            }
        }

        private void SerializeScene(Stream stream)
        {
            this.Entities.SetCurrent(null, true);
            ActionMode = actionType.None;
            CursorContainer oldCursorWpf = ApplyCursorType(cursorType.Wait);
            try
            {
                // Creates a BinaryFormatter
                BinaryFormatter formatter = new BinaryFormatter();

                // Blocks
                formatter.Serialize(stream, BlockStore);

                // Materials
                formatter.Serialize(stream, Materials);

                // Entities
                formatter.Serialize(stream, EntityList);

                // Layers
                formatter.Serialize(stream, LayerCollection);

                // Instances
                formatter.Serialize(stream, selectionIndexGroups);

                //TextStyles
                formatter.Serialize(stream, textStyleStore);

                //LineTypes
                formatter.Serialize(stream, lineTypeStore);
            }
            finally
            {
                RestoreCursor2(oldCursorWpf);
            }
        }

        /// <summary>
        /// Loads all Entities from the specified file.
        /// </summary>
        /// <param name="fileName">File path</param>
        [Obsolete("This method is deprecated, use OpenFile instead.")]
        public virtual void LoadScene(string fileName)
        {
            Stream stream = null;
            try
            {
                FileInfo fileInfo = new FileInfo(fileName);
                stream = fileInfo.OpenRead();
                DeserializeScene(stream);
            }
            catch (Exception ex)
            {
                throw new EyeshotException(@"Load scene failed: " + ex);
            }
            finally
            {
                // Closes stream
                if (stream != null) stream.Close();
            }
        }

        /// <summary>
        /// Loads all Entities from the specified stream.
        /// </summary>
        /// <param name="stream">Custom stream</param>
        [Obsolete("This method is deprecated, use OpenFile instead.")]
        public virtual void LoadScene(Stream stream)
        {
            try
            {
                DeserializeScene(stream);
            }
            catch (Exception ex)
            {
                throw new EyeshotException(@"Load scene failed: " + ex);
            }
        }

        private void DeserializeScene(Stream stream)
        {
            ActionMode = actionType.None;
            this.BlockStore.Clear();
            this.Materials.Clear();
            this.EntityList.Clear();
            CursorContainer oldCursorWpf = ApplyCursorType(cursorType.Wait);
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new SceneBinder();
                this.Blocks = (BlockKeyedCollection)formatter.Deserialize(stream);
                SetMaterials((MaterialKeyedCollection)formatter.Deserialize(stream));
                this.EntityList = (EntityList)formatter.Deserialize(stream);
                this.Layers = (LayerKeyedCollection)formatter.Deserialize(stream);
                this.selectionIndexGroups = (List<List<int>>)formatter.Deserialize(stream);
                this.TextStyles = (TextStyleKeyedCollection)formatter.Deserialize(stream);
                this.LineTypes = (LineTypeKeyedCollection)formatter.Deserialize(stream);

                this.EntityList.OnBeforeTransformed(this);
                this.Materials.OnBeforeTransformed(this);
                this.EntityList.Regen(null);
                this.EntityList.pendingRegen = true;
                this.Entities.ReinitializeAdditionalAcceptanceSets(GetViewports().Count);
            }
            finally
            {
                RestoreCursor2(oldCursorWpf);
            }
        }

        private sealed class SceneBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Types are resolved only from the library and System.Drawing, or from the core library when they are
            /// primitives, strings, arrays, string comparers or generic collections. Anything else throws, which ends the load.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = typeof(Environment).Assembly.GetType(typeName, false) ?? typeof(Color).Assembly.GetType(typeName, false);
                if (type != null)
                    return type;
                type = typeof(object).Assembly.GetType(typeName, false);
                if (type != null && (type.IsPrimitive || type.IsArray || type == typeof(string) || typeof(StringComparer).IsAssignableFrom(type) || (type.IsGenericType && type.Namespace.StartsWith("System.Collections", StringComparison.Ordinal))))
                    return type;
                throw new System.Runtime.Serialization.SerializationException("Unexpected type in scene: " + typeName);
            }
        }

        #region Static Helpers
        /// <summary>
        /// Computes entity list's bounding box.
        /// </summary>
        public static void EvaluateBoundingBox(ICollection<Entity> entList, out Point3D globalMin, out Point3D globalMax)
        {
            globalMin = Point3D.MaxValue;
            globalMax = Point3D.MinValue;
            foreach (Entity entity in entList)
            {
                if (entity.BoxMin.X < globalMin.X) globalMin.X = entity.BoxMin.X;
                if (entity.BoxMax.X > globalMax.X) globalMax.X = entity.BoxMax.X;
                if (entity.BoxMin.Y < globalMin.Y) globalMin.Y = entity.BoxMin.Y;
                if (entity.BoxMax.Y > globalMax.Y) globalMax.Y = entity.BoxMax.Y;
                if (entity.BoxMin.Z < globalMin.Z) globalMin.Z = entity.BoxMin.Z;
                if (entity.BoxMax.Z > globalMax.Z) globalMax.Z = entity.BoxMax.Z;
            }
        }

        /// <summary>
        /// Starts the initialization of the control.
        /// </summary>
        public override void BeginInit()
        {
            // Suspends event raising in DesignMode
            if (IsDesignMode())
            {
                SetEventsEnabled(false);
            }

            SelectionLocked = true;
        }

        public override void EndInit()
        {
            SelectionLocked = false;
            this.lastSize = Size;
        }

        /// <summary>
        /// Suppresses event handling of the environment's properties in DesignMode. 
        /// </summary>
        /// <param name="suspend"></param>
        public static void SuspendDesigner(bool suspend)
        {
            if (!suspend)
                allowPanning = true;
            SetEventsEnabled(!suspend);
            allowPanning = !suspend;
        }

        /// <summary>
        /// Sets whether the environment's objects raise events when their properties are updated.
        /// </summary>
        /// <param name="enable"></param>
        internal static void SetEventsEnabled(bool enable)
        {
            if (!allowPanning)
                return;

            DisposableBase.RaiseEventEnabled = enable;
            BorderSettings.RaisePropertyEvents = enable;
            devDept.Graphics.BackgroundSettings.RaiseEventEnabled = enable;
            DisposableBase.RaiseEventEnabled = enable;
            BoundingBox.RaiseEventEnabled = enable;
            devDept.Graphics.CameraBase.RaiseEventEnabled = enable;
        }

        /// <summary>
        /// Subscribes the 3D mouse events when the environment is enabled.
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
        
        #endregion Static Helpers

        #region Reset and Should Serialize Helpers

        private static SelectionBoxColorsSettings CreateDefaultSelectionBoxColors()
        {
            SelectionBoxColorsSettings settings = new SelectionBoxColorsSettings();
            return settings;
        }

        [Category("Environment - Selection")]
        [Description("The colors used to draw the selection box and polygon.")]
        public SelectionBoxColorsSettings SelectionBoxColors
        {
            get { return this.selectionBoxColors; }
            set { this.selectionBoxColors = value; }
        }
        private bool IsSelectionBoxColorsDefault()
        {
            return SelectionBoxColors.IsSameAs(CreateDefaultSelectionBoxColors());
        }
        private void ResetSelectionBoxColors()
        {
            SelectionBoxColors = CreateDefaultSelectionBoxColors();
        }

        /// <summary>
        /// Gets the entity tolerance.
        /// </summary>
        /// <returns></returns>
        internal double GetEntityTolerance()
        {
            return selectionBoxOpacity;
        }
        /// <summary>
        /// Sets the entity tolerance and clears the mesh faces so that they get regenerated.
        /// </summary>
        /// <param name="value"></param>
        internal void SetEntityTolerance(double value)
        {
            if (value != selectionBoxOpacity)
            {
                selectionBoxOpacity = value;
                ClearMeshFaces(this.Entities.GetInternalList());
                foreach (Block block in GetAllBlocks())
                {
                    ClearMeshFaces(block.Entities);
                }
            }
        }

        private static void ClearMeshFaces(IList<Entity> internalList)
        {
            for (int i = 0; i < internalList.Count; i++)
            {
                Entity entity = internalList[i];

                if (entity is devDept.Eyeshot.Entities.Mesh && ((Mesh)entity).Faces != null)
                {
                    ((Mesh)entity).Faces.Clear(); // regenerate mesh
                }
            }
        }

        private static MagnifyingGlassSettings CreateDefaultMagnifyingGlassSettings()
        {
            MagnifyingGlassSettings settings = new MagnifyingGlassSettings();
            return settings;
        }

        [Description("The colors used to draw the selection box and polygon.")]
        [Category("Environment")]
        public MagnifyingGlassSettings MagnifyingGlass
        {
            get { return this.magnifyingGlassSettings; }
            set { this.magnifyingGlassSettings = value; }
        }

        private bool IsMagnifyingGlassDefault()
        {
            return MagnifyingGlass.IsSameAs(CreateDefaultMagnifyingGlassSettings());
        }
        private void ResetMagnifyingGlass()
        {
            MagnifyingGlass = CreateDefaultMagnifyingGlassSettings();
        }

        /// <summary>
        /// Gets/sets a value controlling whether the environment uses frame buffer objects. 
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool UseFrameBufferObject
        {
            get { return controlData.useFrameBufferObject; }
            set
            {
                controlData.useFrameBufferObject = value;
                if (this.renderContext != null)
                {
                    renderContext.MakeCurrent();
                    this.renderContext.ClearShadowMaps();
                    ResizeCaptureSurfaces();
                    BaseMatrixChanged();
                }
            }
        }

        /// <summary>
        /// True if shaders should be used, false otherwise. Always true with Direct3D.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool UseShaders
        {
            get
            {
                if (this.renderContext != null && renderContext.IsDirect3D)
                    return true;

                return controlData.UseShaders;
            }
            set
            {
                if (this.renderContext != null && renderContext.IsDirect3D)
                    return; // can't change shader for Direct3D. They are always on.

                bool changed = controlData.UseShaders;
                controlData.UseShaders = value;

                if (this.renderContext != null)
                {
                    if (changed != value)
                    {
                        this.renderContext.ClearShadowMaps();
                    }

                    if (value)
                    {
                        if (!changed && this.renderContext.ShadersSupported)
                        {
                            InitializeShaders(true);
                        }
                    }
                    else
                    {
                        CleanUpShaders();
                    }

                    RefreshRenderer();
                }
            }
        }

        /// <summary>
        /// Initializes the shaders.
        /// </summary>
        /// <param name="refresh">True to refresh the renderer afterwards.</param>
        internal void InitializeShaders(bool refresh)
        {
            if (this.renderContext.ShadersSupported)
            {
                try
                {
                    if (GetRenderedDisplayModeSettings().PlanarReflections)
                        RefreshAllViewportShaders();
                    renderContext.InitStandardShaders(GetRenderedDisplayModeSettings().RealisticShadowQuality, ref this.StandardShaders, this.renderContext.ActiveLights);
                    this.renderContext.InitBlurShader();
                }
                catch (GraphicsException)
                {
                    controlData.ShadersHqrMainSwitch = false;
                    CleanUpShaders();
                }
                if (this.renderContext.CurrentShaderTechnique == null)
                {
                    renderContext.SetShader(devDept.Graphics.shaderType.Standard);
                }
            }

            if (refresh)
                RefreshRenderer();
        }

        /// <summary>
        /// Recreates the reflection surfaces of all the viewports.
        /// </summary>
        internal void RefreshAllViewportShaders()
        {
            if (this.renderContext == null)
                return;

            this.renderContext.MakeCurrent();

            for (int i = 0; i < GetViewports().Count; i++)
            {
                GetViewports()[i].CreateReflectionSurface();
            }
        }
        /// <summary>
        /// Recreates the reflection surface of the specified viewport.
        /// </summary>
        internal void RefreshViewportShaders(Viewport viewport)
        {
            if (this.renderContext == null)
                return;

            if (!this.renderContext.ShadersSupported)
                return;

            this.renderContext.MakeCurrent();

            viewport.CreateReflectionSurface();
        }
        private void CleanUpShaders()
        {
            if (this.viewports == null)
                return;

            for (int i = 0; i < GetViewports().Count; i++)
            {
                GetViewports()[i].DestroyViewportShaders();
            }

            if (this.renderContext.IsDirect3D && GetViewports().Count > 0)
            {
                Dictionary<shaderType, IShaderTechnique> tempShaders = GetViewports()[0].GetViewportTechnique();
                this.renderContext.CleanUpShaders(ref tempShaders);
            }

            this.renderContext.CleanUpShaders(ref this.StandardShaders);
            this.renderContext.SetShader(shaderType.None);
            this.renderContext.SetShaders(null,false);
        }
        #endregion Reset and Should Serialize Helpers

        /// <summary>
        /// Returns the image of the scene as a <see cref="Bitmap">Bitmap</see>.
        /// </summary>
        /// <param name="viewType">To specify an alternate viewType other then trimetric.</param>
        /// <returns>Image passed as parameter with redrawn scene.</returns>
        public Bitmap CreateReferenceImage(viewType viewType = viewType.Trimetric)
        {
            return GetViewports()[GetActiveViewportIndex()].CreateReferenceImage(displayType.Flat, viewType, devDept.Graphics.backgroundStyleType.Solid, Keys.ReferenceImageString, true, devDept.Graphics.backfaceColorMethodType.Cull, devDept.Graphics.projectionType.Orthographic);
        }

        /// <summary>
        /// Compares rendered image of the scene with a reference <paramref name="expectedImage">expected image</paramref> and returns the percentage of similarity.
        /// The method also returns the <paramref name="actualImage">rendered image</paramref> and 
        /// the <paramref name="diffImage">image with differences highlighted</paramref>.
        /// </summary>
        /// <param name="expectedImage">Image used as a release reference.</param>
        /// <param name="actualImage">Rendered image of actually tested display.</param>
        /// <param name="diffImage">Image with differences highlighted with a specific color.</param>
        /// <param name="viewType">To specify an alternate viewType other then trimetric.</param>
        /// <param name="pixelTransparency">Transparency of correct pixels in diff image (default 30% transparent).</param>
        /// <returns>Percentage of similarity between actual and expected image.</returns>
		/// <example>
		/// <code lang="cs"><![CDATA[
        /// Bitmap expectedImage = new Bitmap(@"c:\Temp\Expected.bmp");
        /// Bitmap actualImage;
        /// Bitmap diffImage;
        /// double percentage = environment.CompareWithReferenceImage(expectedImage, out actualImage, out diffImage);
        ///]]></code>
        /// </example>
        public double CompareWithReferenceImage(Bitmap expectedImage, out Bitmap actualImage, out Bitmap diffImage, viewType viewType = viewType.Trimetric, double pixelTransparency = 0.3)
        {
            return CompareWithReferenceImage(expectedImage, out actualImage, out diffImage, viewType, pixelTransparency, Color.Fuchsia);
        }

        /// <summary>
        /// Compares <paramref name="actualImage">rendered image</paramref> of the scene with a reference <paramref name="expectedImage">expected image</paramref> and returns the percentage of similarity.
        /// The method also returns the <paramref name="diffImage">diff image</paramref>.
        /// </summary>
        /// <param name="expectedImage">Image used as a release reference.</param>
        /// <param name="actualImage">Rendered image of actually tested display.</param>
        /// <param name="diffImage">Diff image highlighting the different pixels.</param>
        /// <param name="pixelTransparency">Transparency of identical pixels in diff image (default 30% transparent).</param>
        /// <returns>Percentage of similarity between actual and expected image.</returns>
		/// <example>
		/// <code lang="cs"><![CDATA[
        /// Bitmap expectedImage = new Bitmap(@"c:\Temp\Expected.bmp");
        /// Bitmap actualImage = new Bitmap (@"c:\Temp\Actual.bmp");
        /// Bitmap diffImage;
        /// double percentage = environment.CompareWithReferenceImage(expectedImage, actualImage, out diffImage);
        ///]]></code>
        /// </example>
        public double CompareWithReferenceImage(Bitmap expectedImage, Bitmap actualImage, out Bitmap diffImage, double pixelTransparency = 0.3)
        {
            return CompareWithReferenceImage(expectedImage, actualImage, out diffImage, pixelTransparency, Color.Fuchsia);
        }

        /// <summary>
        /// Compares rendered image of the scene with a reference <paramref name="expectedImage">expected image</paramref> and returns the percentage of similarity.
        /// The method also returns 
        /// the <paramref name="actualImage">rendered image</paramref> and the <paramref name="diffImage">diff image</paramref> 
        /// highlighting the different pixels with <paramref name="errorPixelColor">a color</paramref>.
        /// </summary>
        /// <param name="expectedImage">Image used as a release reference.</param>
        /// <param name="actualImage">Rendered image of actually tested display.</param>
        /// <param name="diffImage">Image with differences highlighted with a specific color.</param>
        /// <param name="viewType">To specify an alternate viewType other then trimetric.</param>
        /// <param name="pixelTransparency">Transparency of identical pixels in diff image.</param>
        /// <param name="errorPixelColor">Color of different pixels in diff image.</param>
        /// <returns>Percentage of similarity between actual and expected image.</returns>
		/// <example>
		/// <code lang="cs"><![CDATA[
        /// Bitmap expectedImage = new Bitmap(@"c:\Temp\Expected.bmp");
        /// Bitmap actualImage;
        /// Bitmap diffImage;
        /// double percentage = environment.CompareWithReferenceImage(expectedImage, out actualImage, out diffImage, viewType.Trimetric, 0.3, Color.Red);
        ///]]></code>
        /// </example>
		public double CompareWithReferenceImage(Bitmap expectedImage, out Bitmap actualImage, out Bitmap diffImage, viewType viewType, double pixelTransparency, Color errorPixelColor)
        {
            return GetViewports()[GetActiveViewportIndex()].CompareWithReferenceImage(expectedImage, out actualImage, out diffImage, viewType, pixelTransparency, errorPixelColor);
        }

        /// <summary>
        /// Compares the <paramref name="actualImage">rendered image</paramref> with a reference <paramref name="expectedImage">expected image</paramref> and returns the percentage of similarity.
        /// The method also returns the <paramref name="diffImage">diff image</paramref> 
        /// highlighting the different pixels with <paramref name="errorPixelColor">a color</paramref>.
        /// </summary>
        /// <param name="expectedImage">Image used as a release reference.</param>
        /// <param name="actualImage">Rendered image of actually tested display.</param>
        /// <param name="diffImage">Image with differences highlighted with a specific color.</param>
        /// <param name="pixelTransparency">Transparency of identical pixels in diff image.</param>
        /// <param name="errorPixelColor">Color of different pixels in diff image.</param>
        /// <returns>Percentage of similarity between actual and expected image.</returns>
		/// <example>
		/// <code lang="cs"><![CDATA[
        /// Bitmap expectedImage = new Bitmap(@"c:\Temp\Expected.bmp");
        /// Bitmap actualImage = new Bitmap (@"c:\Temp\Actual.bmp");
        /// Bitmap diffImage;
        /// double percentage = environment.CompareWithReferenceImage(expectedImage, actualImage, out diffImage, 0.3, Color.Red);
        ///]]></code>
        /// </example>
        public double CompareWithReferenceImage(Bitmap expectedImage, Bitmap actualImage, out Bitmap diffImage, double pixelTransparency, Color errorPixelColor)
        {
            return GetViewports()[GetActiveViewportIndex()].CompareWithReferenceImage(expectedImage, actualImage, out diffImage, pixelTransparency, errorPixelColor);
        }

        #region AttributeReferences Visibility Management
        /// <summary>
        /// Gets or sets the AttributeReferences visibility mode.
        /// </summary>
        [Description("Gets or sets the AttributeReferences visibility mode.")]
        [Category("Environment")]
        public attributeReferenceVisibilityType AttributeReferenceVisibilityMode
        {
            get { return this.attributeVisibility; }
            set { this.attributeVisibility = value; }
        }
        
        private bool HasCustomAttributeReferenceVisibility()
        {
            return !(AttributeReferenceVisibilityMode == attributeReferenceVisibilityType.Normal);
        }

        private void ResetAttributeReferenceVisibility()
        {
            AttributeReferenceVisibilityMode = attributeReferenceVisibilityType.Normal;
        }

        /// <summary>
        /// Synchronizes the attribute references of the entities, the blocks and the sheets.
        /// </summary>
        internal void SynchronizeAttributeReferences()
        {
            SynchronizeAttributeReferences(this.Blocks, this.Entities);

            foreach (Block block in Blocks)
            {
                SynchronizeAttributeReferences(this.Blocks, block.Entities);
            }

            {
                if (this is Drawings drawings)
                {
                    foreach (Sheet sh in drawings.Sheets)
                        SynchronizeAttributeReferences(this.Blocks, sh.Entities);
                }
            }
        }

        /// <summary>
        /// Synchronizes the attribute references of the block references in the list with their attribute definitions.
        /// </summary>
        internal static void SynchronizeAttributeReferences(BlockKeyedCollection blocks, IList<Entity> entities)
        {
            for (int i = 0; i < entities.Count; i++)
            {
                var entity = entities[i];
                if (entity is Entities.BlockReference blockReference)
                {
                    using (var enumerator = blockReference.Attributes.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            var item = enumerator.Current;
                            AttributeReference value = item.Value;
                            if (!value.needsSynchronization) continue;
                            Entity adefintion = blocks[blockReference.BlockName].Entities.FirstOrDefault(e => string.Equals(e.EntityData as string, item.Key));
                            if (adefintion != null)
                                value.SynchronizeAttributes(adefintion as Entities.Attribute);
                        }
                    }
                }
            }
        }
        #endregion AttributeReferences Visibility Management
        
        /// <summary>
        /// Creates the print document and the background worker.
        /// </summary>
        internal void InitializeBackgroundWork()
        {
            components = new Container();
            PrintDoc = new PrintDocument();
            PrintDoc.PrintPage += new PrintPageEventHandler(PrintPage);

            //
            // backgroundWorker
            //
            backgroundWorker = new System.ComponentModel.BackgroundWorker();
            workerDoWorkHandler = new DoWorkEventHandler((sender, e) =>
            {
                BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;
                WorkUnit workUnit = (WorkUnit)e.Argument;

                try
                {
                    System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                    sw.Start();

                    if(workSignal != null)
                    {
                        workSignal.Dispose();
                        workSignal = null;
                    }

                    bool autoReset = workUnit is ReadFile;

                    workSignal = new AutoResetEvent(autoReset);
                    
                    workUnit.DoWork(worker, e);
                    sw.Stop();
                    workUnit.Elapsed = sw.ElapsedMilliseconds;
                }
                finally
                {
                    workSignal.Set();
                }
            });

            workerProgressHandler = new System.ComponentModel.ProgressChangedEventHandler(OnBackgroundProgressChanged);
            workerCompletedHandler = new RunWorkerCompletedEventHandler(OnBackgroundWorkCompleted);
            
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += workerDoWorkHandler;
            this.backgroundWorker.ProgressChanged += workerProgressHandler;
            this.backgroundWorker.RunWorkerCompleted += workerCompletedHandler;

            Height = Double.NaN;
            Width = Double.NaN;
            Stretch = System.Windows.Media.Stretch.Fill;
        }

        public void DoWork(WorkUnit workUnit)
        {
            workUnit.DoWork();
            workUnit.WorkCompleted(this);
        }

        /// <summary>
        /// True if the BackgroundWorker is running an asynchronous operation.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsBusy
        {
            get { return backgroundWorker.IsBusy; }
        }
        /// <summary>
        /// True if the current work unit is a WriteFileAsync.
        /// </summary>
        /// <returns></returns>
        internal bool IsWriteFileAsyncActive()
        {
            return (currentWork != null && currentWork is WriteFileAsync);
        }
        public void StartWork(WorkUnit workUnit)
        {
            if (!backgroundWorker.IsBusy)
            {
                progressBarControl.SetViewportIndex(GetActiveViewportIndex());
                progressBarControl.UpdateVisibility(progressBarControl.Visible);
                progressBarControl.SetCancelCallback(new VoidCallback(CancelWork), GetInvokeTarget());
                progressBarControl.Value = 0;
                progressBarControl.Text = Keys.Processing;

                if (!progressBarControl.Visible || progressBarControl.StyleMode == ProgressBar.styleType.Circular)
                    GetViewports()[GetActiveViewportIndex()].GetViewportToolBar().Buttons.Add(progressBarControl.CancelButton);
                currentWork = workUnit;
                workUnit.Initialize(backgroundWorker);
                if (currentWork is WriteFile writer)
                {
                    writer.ReportProgressOnWriterProgress(); 
                }
                backgroundWorker.RunWorkerAsync(workUnit);
            }
        }

        public void CancelWork()
        {
            backgroundWorker.CancelAsync();
        }
        #endregion Commands
    }
}
