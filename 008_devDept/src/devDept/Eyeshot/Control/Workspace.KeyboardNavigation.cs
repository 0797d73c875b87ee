/*
 * Implements part of Workspace: the rules for transparent drawing, flattening of block references,
 * filtering of visible entities, the explicit IWorkspace and IWorkspaceInternal members, and
 * keyboard camera navigation. Most interface members simply forward to workspace methods or
 * properties. ProcessKeyDown matches the key against ShortcutKeys through GetZoomAction,
 * GetPanDirection and GetRotateDirection. A match runs at most one zoom, pan or rotate step
 * through the *By helpers, which end in ZoomCameraBy, PanCameraBy or RotateCameraBy. If nothing
 * matched it may start navigation, and it then checks the command shortcuts. Key handling shares
 * KeyHelper, IsShortcutActive, navigationKeyPressed and NavigationTimer across calls.
 */
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using static devDept.Eyeshot.Environment;
namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace
    {
        /// <summary>
        /// Returns true when the entity counts as opaque for the active display mode. It also
        /// returns true for a transparent entity when NestedEntity.IsGrayMinFr holds, or when
        /// AccurateTransparency is on and the entity is not polygonal. Callers get false only for
        /// transparent polygonal entities, or for any transparent entity when AccurateTransparency
        /// is off.
        /// </summary>
        private bool ShouldDrawTransparent(Entity e, Viewport v)
        {
            string materialName = e.MaterialName;
            // A NestedEntity with ForceGray is judged by the gray color from
            // ComputeNonCurrentEntityColor with forceDarker set, not by its own color. All later
            // alpha checks use this value.
            System.Drawing.Color c = e is NestedEntity && ((NestedEntity)e).ForceGray ? ComputeNonCurrentEntityColor(e, e.Color, false, true) : e.Color;
            bool transparent = false;


            switch (v.DisplayMode)
            {
                case displayType.Rendered:
                    // if e is a Mesh it requires special treatment because it can have colors/refmaps from the preview image
                    if (UtilityEx.IsMesh(e))
                    {
                        // The mesh case resolves the full material from the workspace materials,
                        // with the default material as fallback, and uses its IsTransparent result
                        // instead of the color alpha alone.
                        transparent = GfxAttributesColor.GetMaterial(WorkspaceMaterials, materialName, c, GetDefaultMaterial(), e is NestedEntity && ((NestedEntity)e).ForceGray, (IWorkspace)this, e, true).IsTransparent();
                    }
                    else
                    {
                        // Any alpha below 255 counts as transparent here, so a color with alpha
                        // 254 is already transparent.
                        transparent = !(c.A == 255);
                    }
                    break;

                case displayType.Flat:
                    // Flat mode also checks the named material. A null or empty material name
                    // skips the lookup, so only the alpha decides. A non-empty name is looked up
                    // through the collection indexer.
                    transparent = (c.A != 255) || (((!string.IsNullOrEmpty(materialName)) && WorkspaceMaterials[materialName].IsTransparent()));
                    break;

                // Shaded and any other mode not listed above fall to this branch, so only the
                // color alpha decides.
                case displayType.Wireframe:
                case displayType.HiddenLines:
                default:
                    transparent = !(c.A == 255);
                    break;
            }

            // The preview hook can still change the mode-based decision through the ref argument,
            // so it runs before the final result is formed.
            ChangeTransparentForPreview(e, ref transparent);

            // Example: alpha 100 gives transparent = true. If IsGrayMinFr is false, the result is
            // true only when AccurateTransparency is on and e.IsPolygonal() is false.
            return !transparent || NestedEntity.IsGrayMinFr(e) || (AccurateTransparency && !e.IsPolygonal());
        }

        /// <summary>
        /// Adds to the list a flattened entity for the given <see cref="BlockReference"/> hierarchy.
        /// </summary>
        /// <param name="parentsToPreserve">The parents to preserve.</param>
        /// <param name="transformation">The transformation to apply.</param>
        /// <param name="invTransformation">The inverse of the transformation to apply.</param>
        /// <param name="scale">The scale.</param>
        /// <param name="e">The entity referenced.</param>
        /// <param name="attributes">The attributes to apply.</param>
        /// <param name="removeCamera">The remove camera.</param>
        /// <param name="itemAlreadyProcessed">The item already processed.</param>
        /// <param name="noNestedEntities">The no nested entities.</param>
        /// <param name="oldList">The old list.</param>
        /// <param name="blockEntities">The block entities.</param>
        /// <param name="preserve">The preserve.</param>
        private void AddFlattenedEntity(Stack<BlockReference> parentsToPreserve, Transformation transformation, Transformation invTransformation, double scale,
            Entity e, GfxAttributes attributes, bool removeCamera,
            bool itemAlreadyProcessed, bool noNestedEntities, List<Entity> oldList, IList<Entity> blockEntities, bool preserve)
        {
            // With preserve set, the entity is wrapped in a NestedEntity that keeps the parent
            // stack, transformation and scale. No block is created.
            if (preserve)
            {
                NestedEntity ne = new NestedEntity(e, attributes, parentsToPreserve, transformation, scale, removeCamera, itemAlreadyProcessed, noNestedEntities);
                oldList.Add(ne);
            }
            else
            {
                // Otherwise a new block is created with an unused name built from the
                // "VirtualBlock_" prefix and added to GetBlocks(). A BlockReferenceFlattened then
                // refers to that block and holds all of blockEntities.
                Block b = new Block(Geometry.Utility.GetUnusedBlockName("VirtualBlock_", Blocks, false));
                GetBlocks().Add(b);
                BlockReferenceFlattened br = new BlockReferenceFlattened(parentsToPreserve, transformation, b.Name, e);
                b.Entities.baseList.AddRange(blockEntities);
                br.SetAttributes(attributes, e, itemAlreadyProcessed);
                // The layer is taken from the innermost parent on the stack. Stack.Peek throws
                // InvalidOperationException on an empty stack, so this branch needs at least one
                // parent.
                br.LayerName = parentsToPreserve.Peek().LayerName;
                oldList.Add(br);
                // Regen runs last, after the attributes and layer are set, and receives the
                // inverse of the applied transformation.
                br.Regen(e, invTransformation);
            }
        }

        /// <summary>
        /// With no current block reference the live Blocks collection itself is returned, so
        /// callers see and affect the real blocks. Only the editing case builds a separate
        /// collection.
        /// </summary>
        internal BlockKeyedCollection GetActiveBlocks()
        {
            if (CurrentBlockReference == null)
                return Blocks;

            // instead of cloning all the blocks we just clone and replace the ones that we are editing
            BlockKeyedCollection blocksCloned = new BlockKeyedCollection(Blocks);
            // A null result from GetInsertedBlocks leaves the new collection with just the
            // contents of Blocks.
            if (GetInsertedBlocks() != null)
            {
                foreach (Block parent in GetInsertedBlocks())
                    blocksCloned.AddItemFast(parent);
            }

            return blocksCloned;
        }



        /// <summary>
        /// Prepares the interactive entity collections and list for drawing.
        /// </summary>
        /// <param name="blockEntities">The block entities.</param>
        /// <param name="parentsToPreserve">The parents to preserve.</param>
        /// <param name="interactiveEntities">The entities from the list.</param>
        /// <param name="isSmallParams">The is small parameters.</param>
        /// <returns>True if all entities are interactive regardless of their size. This flag is needed to resume drawing after turbo mode.</returns>
        private bool CollectVisibleEntities(IList<Entity> blockEntities, Stack<BlockReference> parentsToPreserve, out List<Entity> interactiveEntities, IsSmallParams isSmallParams)
        {
            // An entity is excluded when it is hidden for the given parents, when its layer is
            // hidden, or when isSmallParams is given and the entity is small. A null isSmallParams
            // turns off the size test.
            interactiveEntities = new List<Entity>();
            bool allEntitiesAreInteractive = true;
            foreach (Entity e in blockEntities)
            {
                if (!e.GetVisibility(parentsToPreserve) || !Layers.GetItemFast(e.LayerName).Visible || (isSmallParams != null && e.IsSmall(isSmallParams)))
                {
                    // A single excluded entity clears the flag. An empty blockEntities gives true
                    // with an empty list.
                    allEntitiesAreInteractive = false;
                }
                else
                {
                    interactiveEntities.Add(e);
                }
            }
            return allEntitiesAreInteractive;
        }

        #region IWorkspace

        ITurboSettings IWorkspace.Turbo => Turbo;

        ISelectionSettings IWorkspace.Selection => Selection;

        IViewport IWorkspace.ActiveViewport => GetActiveViewport();

        IList<IViewport> IWorkspace.Viewports
        {
            get
            {
                // Each get builds a new array, so changes to the returned list never reach
                // Viewports2. Because an array used as IList is fixed-size, Add and Remove on it
                // throw NotSupportedException.
                IViewport[] viewports = new IViewport[Viewports2.Count];
                for (int v = 0; v < Viewports2.Count; v++)
                {
                    viewports[v] = Viewports2[v];
                }
                return viewports;
            }
        }

        #endregion

        #region IWorkspaceInternal

        BlockKeyedCollection IWorkspaceInternal.GetAllBlocks()
        {
            return GetMergedBlocks();
        }

        IBoundingBoxSettings IWorkspaceInternal.BoundingBox => GetBoundingBoxSettings();

        Stack<BlockReference> IWorkspaceInternal.Parents => Parents;

        BlockKeyedCollection IWorkspaceInternal.ParentBlocks => GetInsertedBlocks();

        MaterialKeyedCollection IWorkspaceInternal.Materials => WorkspaceMaterials;

        Graphics.IEnvironment IWorkspaceInternal.EnvironmentMap => Environment;

        /// <summary>
        /// The hidden blocks of the interface are the ExtraBlocks collection.
        /// </summary>
        BlockKeyedCollection IWorkspaceInternal.HiddenBlocks => ExtraBlocks;

        void IWorkspaceInternal.RaiseCameraMoveBegin(int displMode)
        {
            RaiseCameraMoving(displMode);
        }


        void IWorkspaceInternal.RaiseOnViewChanged(IViewport viewport, viewType view)
        {
            RaiseViewChanged(viewport, view);
        }

        Color IWorkspaceInternal.ComputeNonCurrentEntityColor(Entity entity, Color entityColor, bool fromMask, bool forceDarker)
        {
            return ComputeNonCurrentEntityColor(entity, entityColor, fromMask, forceDarker);
        }

        bool IWorkspaceInternal.IsRenderingContextValid()
        {
            return HasValidContext();
        }

        bool IWorkspaceInternal.IsRenderingContextValid(RenderContextBase renderContext)
        {
            return IsContextValid(renderContext);
        }

        bool IWorkspaceInternal.IsAnimationRunning => IsAnimationActive();

        bool IWorkspaceInternal.SuspendSetColorForSelection
        {
            get
            {
                return SuspendSetColorForSelection;
            }
            set
            {
                SuspendSetColorForSelection = value;
            }
        }

        int IWorkspaceInternal.MyHeight => ControlHeight();

        int IWorkspaceInternal.MyWidth => ControlWidth();

        BackfaceSettings IWorkspaceInternal.Backface => Backface;

        Transformation IWorkspaceInternal.CurrentTransformationInverse => GetCurrentInverseTransformation();

        /// <summary>
        /// skipMoveTo reports the IsSelectionChanged state.
        /// </summary>
        bool IWorkspaceInternal.skipMoveTo => IsSelectionChanged;

        BlockReference IWorkspaceInternal.BlockReferenceForObjectManipulator => ActiveBlockReference;

        IObjectManipulator IWorkspaceInternal.ObjectManipulator => ActiveManipulator;

        Stack<Block> IWorkspaceInternal.OpenParents => GetOpenBlocksStack();

        int IWorkspaceInternal.OpenBlocksDataCount => openBlockStack.Count;

        BlockReference IWorkspaceInternal.CurrentBlockReference => CurrentBlockReference;

        Material IWorkspaceInternal.DefaultMaterial => GetDefaultMaterial();

        IHiddenLinesSettings IWorkspaceInternal.HiddenLines => HiddenLines;

        IDisplayModeSettings IWorkspaceInternal.Wireframe => WireframeDisplaySettings;

        IDisplayModeSettingsRendered IWorkspaceInternal.Rendered => RenderedDisplaySettings;

        IDisplayModeSettings IWorkspaceInternal.Shaded => ShadedDisplaySettings;

        IDisplayModeSettings IWorkspaceInternal.Flat => FlatDisplaySettings;

        IDisplayModeSettings IWorkspaceInternal.GetDisplayModeSettings(displayType mode)
        {
            return GetDisplayModeSettings(mode);
        }

        Stack<BlockReference> IWorkspaceInternal.selectionScope => SelectionScope;

        /// <summary>
        /// ClippingPlane1 on the interface reads and writes the workspace's plane 0 through its
        /// getter and setter.
        /// </summary>
        ClippingPlane IWorkspaceInternal.ClippingPlane1 
        { 
            get
            {
                return GetClippingPlane0();
            }
            set
            {
                SetClippingPlane0(value);
            }
        }

        /// <summary>
        /// Exposes the ClippingPlanes array directly, so element changes made through the interface
        /// reach the workspace.
        /// </summary>
        ClippingPlaneBase[] IWorkspaceInternal.clippingPlanes => ClippingPlanes;

        LightSettings[] IWorkspaceInternal.lights => LightSources;

        void IWorkspaceInternal.FireSelectionChanged(SelectionChangedEventArgs e)
        {
            OnSelectionChanged(e);
        }

        Color IWorkspaceInternal.MakeDarkerColor(Color baseColor, double factor)
        {
            return ScaleColorBrightness(baseColor, factor);
        }

        bool IWorkspaceInternal.ShouldDrawDynamicWithHalo(IViewportInternal viewport)
        {
            return UseDynamicSelectionCompositing(viewport);
        }

        bool IWorkspaceInternal.ShouldDrawStaticWithHalo(IViewportInternal viewport)
        {
            return UseStaticSelectionCompositing(viewport);
        }

        BlockReference IWorkspaceInternal.BuildRootEntity()
        {
            return CreateParentBlockReference();
        }

        void IWorkspaceInternal.ResetAllConvexHulls(IReadOnlyList<Block> blocks, bool forceRendering)
        {
            ClearBlockConvexHulls(blocks, forceRendering);
        }

        IList<Entity> IWorkspaceInternal.GetAllEntities()
        {
            return GetVisibleEntityList();
        }

        bool IWorkspaceInternal.IsSelected<T>(bool fromMask, T entityOrBlock, Entity parent)
        {
            return IsEntitySelected(fromMask, entityOrBlock, parent);
        }

        bool IWorkspaceInternal.ShouldDrawAsSelected<T>(bool fromMask, T entityOrBlock)
        {
            return ShouldDrawHighlight(fromMask, entityOrBlock);
        }

        bool IWorkspaceInternal.DrawTrianglesForShadowMap(DrawEntitiesParams param)
        {
            return DrawEntitiesForShadow(param);
        }

        void IWorkspaceInternal.ResetNeededConvexHull()
        {
            ClearOpenBlockConvexHulls();
        }

        void IWorkspaceInternal.InitializeRootBlock()
        {
            ResetToRootLevel();
        }

        void IWorkspaceInternal.DestroyFlattenedTree(bool toSelect)
        {
            ResetFlattenCache(toSelect);
        }

        void IWorkspaceInternal.UpdateLayerNameForInternalElements(string layerName)
        {
            SetInternalLayerName(layerName);
        }

        /// <summary>
        /// Outputs machining label as an image. 
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="mcBkColor">The background color.</param>
        /// <param name="backColor">The back color.</param>
        /// <param name="hDC">The device context handle.</param>
        /// <param name="size">The size of the image.</param>
        byte[] IWorkspaceInternal.GetMachiningLabelImage(string label, Color mcBkColor, Color backColor, IntPtr hDC, out Size size)
        {
            // The label is always rendered in 40-point bold Arial. The font is disposed in the
            // finally block even when rendering throws.
            Font mcFont = new Font("Arial", 40, FontStyle.Bold);
            try
            {
                using (Image img = RenderTextBitmap(label, mcFont, mcBkColor, backColor, hDC, RotateFlipType.RotateNoneFlipNone, true, false, default(Color), 0))
                {
                    // The size is set from the rendered image before it is turned into bytes, and
                    // the using block disposes the image afterwards.
                    size = img.Size;
                    return img.ToByteArray();
                }
            }
            finally
            {
                mcFont.Dispose();
            }
        }

        SizeF IWorkspaceInternal.GetScalingLevel()
        {
            return GetScalingLevel();
        }


        bool IWorkspaceInternal.IsCloserVertex(Point3D a, double zMin, double zMax)
        {
            return IsCloserVertex(a, zMin, zMax);
        }

        void IWorkspaceInternal.ClearFrozenEntitiesTurboRepresentation()
        {
            RefreshCurrentBlockReferences();
        }

        ICursorContainer IWorkspaceInternal.SetWaitCursor()
        {
            return (ICursorContainer)SetWaitCursor();
        }

        void IWorkspaceInternal.RestoreCursor(ICursorContainer cursorContainer)
        {
            RestoreCursor((CursorContainer)cursorContainer);
        }

        object IWorkspaceInternal.GetClipboardData(string format)
        {
            object retObject = null;
            // Clipboard access needs an STA thread, so the read runs on a new STA thread. Join
            // blocks the caller until it ends, and the lambda passes the value out through
            // retObject.
            var t = new Thread(() => { retObject = System.Windows.Forms.Clipboard.GetData(format); });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
            return retObject;
        }

        void IWorkspaceInternal.SetClipboardData(string format, object obj)
        {
            // Writes on a separate STA thread for the same reason as the read, and also blocks
            // until done.
            var th = new Thread(() => { System.Windows.Forms.Clipboard.SetData(format, obj); });
            th.SetApartmentState(ApartmentState.STA);
            th.Start();
            th.Join();
        }

        bool IWorkspaceInternal.IsRightToLeft()
        {
            // Only FlowDirection.RightToLeft counts, and any other flow direction returns false.
            return FlowDirection == System.Windows.FlowDirection.RightToLeft;
        }

        void IWorkspaceInternal.PrepareCharactersData(string text, RenderContextBase renderContext, TextStyle lastTextStyle, FontDataDictionary usedFonts, bool eraseRectangleEnabled, out string[] characters)
        {
            LoadTextFonts(text, renderContext, lastTextStyle, usedFonts, eraseRectangleEnabled, out characters);
        }

        Color IWorkspaceInternal.ambientLight => AmbientLightColor;

        void IWorkspaceInternal.AddToken(string token, RenderContextBase renderContext, string characterSet, fontStyle style, FontData fontData)
        {
            AddTrueTypeText(token, renderContext, characterSet, style, fontData);
        }

        zoomFitType IWorkspaceInternal.ZoomFitMode
        {
            get
            {
                // Only a Design has a zoom-fit mode. Any other workspace returns the default enum
                // value.
                Design d = this as Design;
                if (d != null)
                    return d.ZoomFitMode;

                return default(zoomFitType);
            }
        }

        ISketchManager IWorkspaceInternal.SketchManager
        {
            get
            {
                // Non-Design workspaces have no sketch manager and return null.
                Design d = this as Design;
                if (d != null)
                    return d.SketchManager;

                return null;
            }
        }

        byte[] IWorkspaceInternal.GetThumbnailBytes(int sideSize, Color background)
        {
            // With no anBase no thumbnail is produced and null is returned. Otherwise the active
            // viewport renders it.
            if (anBase != null)
                return GetActiveViewport().GetThumbnailBytes(sideSize, background);

            return null;
        }

        /// <summary>
        /// Regenerates thumbnails for converted files that have none yet. Each file is loaded into
        /// a hidden Design, fitted and rendered, and the image is written back with
        /// UpdateThumbnail. Log lines go to sb.
        /// </summary>
        void IWorkspaceInternal.UpdateThumbnails(WriteMultiFile convertTo, FileSerializer fileSerializer, List<string> selectedFilesForConvertTo, IViewport viewport, bool updateThumbnails, Color thumbnailBackgroundColor, StringBuilder sb, BackgroundWorker backgroundWorker, DoWorkEventArgs e)
        {
            // The checks run in order. A false updateThumbnails returns before the null check, so
            // a null list only throws when thumbnails are asked for. A non-Design workspace
            // returns without doing anything.
            if (!updateThumbnails)
                return;

            if (selectedFilesForConvertTo == null)
                throw new EyeshotException("selectedFilesForConvertTo == null");

            Design myDesign = this as Design;
            if (myDesign == null)
                return;

            // The helper Design never shows a wait cursor and uses the default zoom-fit mode.
            Design gen = new Design { WaitCursorMode = waitCursorType.Never, ZoomFitMode = default(zoomFitType) };
            // When a viewport is given, the helper takes its size and the viewport object itself
            // is added to the helper. The original design then updates its viewport layout.
            // Without one, the helper uses 1024x768 with its own initialized viewports.
            if (viewport != null)
            {
                gen.Size = viewport.Size;
                gen.Viewports.Add((Viewport)viewport);
                myDesign.UpdateViewportsSizeAndLocation();
            }
            else
            {
                gen.Size = new Size(1024, 768);
                gen.InitializeViewports();
            }

            // The control is created before any file is loaded into the helper.
            gen.CreateControl();

            for (int i1 = 0; i1 < selectedFilesForConvertTo.Count; i1++)
            {
                string file = selectedFilesForConvertTo[i1];

                // Progress is reported and cancellation checked before each file. Cancelling
                // breaks out of the loop, and the helper is still disposed after it.
                bool cancelled = !convertTo.UpdateProgressAndCheckCancelled(i1, selectedFilesForConvertTo.Count, convertTo.UpdatingThumbnailsText, backgroundWorker, e, false, new string[] { System.IO.Path.GetFileName(file) });
                if (cancelled)
                    break;

                // Only files without a 256-pixel thumbnail are loaded, so files that already have
                // one cost only this check.
                if (Extensions.GetThumbnail(file, 256) == null)
                {
                    ReadMultiFile readFile = new ReadMultiFile(file, fileSerializer, false);
                    readFile.DoWork();
                    readFile.AddTo(gen.Document);
                    gen.ZoomFit();
                    
                    // The image bytes are taken from gen's active viewport, which holds the
                    // loaded file. An empty background color falls back to white.
                    UpdateThumbnail updateThumbnail = new UpdateThumbnail(file, readFile.FileSerializer, gen.ActiveViewport.GetThumbnailBytes(256, thumbnailBackgroundColor.IsEmpty ? System.Drawing.Color.White : thumbnailBackgroundColor));
                    updateThumbnail.DoWork();
                    if (!string.IsNullOrEmpty(updateThumbnail.Log))
                        sb.AppendLine(updateThumbnail.Log);

                    // Clearing the helper after each file stops one file's entities from showing
                    // in the next thumbnail.
                    gen.Clear();
                }
            }

            gen.Dispose();
        }

        #endregion


        #region keyboard and mouse navigation

        /// <summary>
        /// Gets mouse and arrow keys shortcut keys.
        /// </summary>
        /// <value>
        /// The keyboard shortcuts.
        /// </value>
        [Category("Workspace"), Description("Keyboard shortcuts.")]
        public ShortcutKeysSettings ShortcutKeys
        {
            // The setter accepts any instance, and every shortcut comparison in ProcessKeyDown
            // reads from it.
            get { return shortcutKeys; }
            set { shortcutKeys = value; }
        }

        private bool ShortcutKeysAreDefault()
        {
            return ShortcutKeys.IsDefault();
        }

        internal void ResetShortcutKeys()
        {
            // Replaces the settings with a new default instance instead of changing the current
            // one.
            ShortcutKeys = new ShortcutKeysSettings();
        }

        /// <summary>
        /// Rotates camera clockwise horizontally or vertically
        /// </summary>
        /// <param name="angle">Amount of degrees to rotate</param>
        /// <param name="resetCenterOfRotationToCenterPivot">If true, reset center of rotation using screen center</param>
        /// <param name="vertical">If true, rotation is vertical</param>
        private void RotateCameraBy(double angle, bool resetCenterOfRotationToCenterPivot, bool vertical)
        {
            // Does nothing when there are no viewports. Otherwise it rotates the active viewport's
            // camera.
            if (Viewports2.Count == 0)
                return;

            Viewport activeV = GetActiveViewport();
            Camera camera = activeV.Camera;

            // The pivot uses integer halves of the viewport size, so a width of 801 gives x = 400.
            if (resetCenterOfRotationToCenterPivot)
                activeV.ResetCenterOfRotationToCenterPivot(activeV.Size.Width / 2, activeV.Size.Height / 2);

            // Turntable mode treats the angle as a screen movement. It is truncated to int and
            // negated, so 5.7 gives -5, and it goes in the second argument for vertical and the
            // first for horizontal.
            if (activeV.Rotate.RotationMode == rotationType.Turntable)
            {
                if (vertical)
                    RotateCamera2(0, -(int)angle, false);
                else
                    RotateCamera2(-(int)angle, 0, false);
            }
            else
            {
                // Other modes rotate by the exact angle about the rotation center, passing the
                // view frame with AxisY for vertical or AxisZ for horizontal.
                Vector3D axis = vertical ? Vector3D.AxisY : Vector3D.AxisZ;
                camera.RotateByAngle(activeV.GetViewFrame(), activeV.Rotate.RotationCenter, axis, angle, true, false, out _, out _, out _);
            }

            // After either path, the near and far planes are adjusted, Mouse3D is told the view
            // changed, and the camera-changed event is raised with the active viewport index.
            AdjustNearAndFarPlanes();
            Mouse3D.OnViewChanged(activeV);
            RaiseCameraChanged(GetActiveViewportIndex());
        }

        /// <summary>
        /// Increase/decrease camera zoom.
        /// </summary>
        /// <param name="amount">Step Amount.</param>
        /// <param name="invalidateZRange">If true z-range is invalidated.</param>
        private void ZoomCameraBy(int amount, bool invalidateZRange)
        {
            if (Viewports2.Count == 0)
                return;

            // The z-range is invalidated before zooming, and ZBufferData is marked dirty after it,
            // only when the caller asks. Keyboard handling passes false and invalidates for
            // itself.
            if (invalidateZRange)
                GetActiveViewport().Camera.InvalidateZRange(true);

            // Positive amounts come from ZoomInBy and negative ones from ZoomOutBy, which negates
            // its amount.
            ZoomCamera(amount, false);

            AdjustNearAndFarPlanes();

            if (invalidateZRange)
                GetActiveViewport().Camera.ZBufferData.Dirty = true;
        }

        /// <summary>
        /// Moves the camera.
        /// </summary>
        /// <param name="to">The offset to move by.</param>
        /// <param name="invalidateZRange">if set to <c>true</c> invalidates the z-range.</param>
        private void PanCameraBy(System.Drawing.Point to, bool invalidateZRange)
        {
            if (Viewports2.Count == 0)
                return;

            if (invalidateZRange)
                GetActiveViewport().Camera.InvalidateZRange(true);

            // The offset is applied as a drag from (0,0), so PanRightBy(10) pans as if the mouse
            // moved from (0,0) to (10,0).
            PanCamera(new System.Drawing.Point(0, 0), to, false);

            AdjustNearAndFarPlanes();
        }

        /// <summary>
        /// Zoom in
        /// </summary>
        /// <param name="amount">The Amount</param>
        public void ZoomIn(int amount)
        {
            // The public zoom and pan methods always invalidate the z-range, unlike the key
            // handler, which passes false.
            ZoomInBy(amount, true);
        }

        /// <summary>
        /// Zoom out
        /// </summary>
        /// <param name="amount">The Amount</param>
        public void ZoomOut(int amount)
        {
            ZoomOutBy(amount, true);
        }

        /// <summary>
        /// Move camera left
        /// </summary>
        /// <param name="amount">The Amount</param>
        public void PanLeft(int amount)
        {
            PanLeftBy(amount, true);
        }

        /// <summary>
        /// Move camera right
        /// </summary>
        /// <param name="amount">The Amount</param>
        public void PanRight(int amount)
        {
            PanRightBy(amount, true);
        }

        /// <summary>
        /// Move camera down
        /// </summary>
        /// <param name="amount">The Amount</param>
        public void PanDown(int amount)
        {
            PanDownBy(amount, true);
        }

        /// <summary>
        /// Move camera up
        /// </summary>
        /// <param name="amount">The Amount</param>
        public void PanUp(int amount)
        {
            PanUpBy(amount, true);
        }

        internal void RotateLeft(double angle, bool resetCenterOfRotationToCenterPivot)
        {
            // Left rotation is right rotation with the angle negated, so RotateLeft(15) ends in
            // RotateCameraBy(-15, ..., false).
            RotateRight(-angle, resetCenterOfRotationToCenterPivot);
        }

        internal void RotateRight(double angle, bool resetCenterOfRotationToCenterPivot)
        {
            RotateCameraBy(angle, resetCenterOfRotationToCenterPivot, false);
        }

        internal void RotateUp(double angle, bool resetCenterOfRotationToCenterPivot)
        {
            // Up rotation is down rotation with the angle negated, ending in a vertical
            // RotateCameraBy.
            RotateDown(-angle, resetCenterOfRotationToCenterPivot);
        }

        internal void RotateDown(double angle, bool resetCenterOfRotationToCenterPivot)
        {
            RotateCameraBy(angle, resetCenterOfRotationToCenterPivot, true);
        }

        private void ZoomInBy(int amount, bool invalidateZRange)
        {
            ZoomCameraBy(amount, invalidateZRange);
        }

        private void ZoomOutBy(int amount, bool invalidateZRange)
        {
            // Zooming out is zooming in by the negated amount, so ZoomOutBy(3) calls
            // ZoomCameraBy(-3).
            ZoomInBy(-amount, invalidateZRange);
        }

        private void PanLeftBy(int amount, bool invalidateZRange)
        {
            // Left pan is right pan negated, so PanLeftBy(5) pans by (-5, 0).
            PanRightBy(-amount, invalidateZRange);
        }

        private void PanRightBy(int amount, bool invalidateZRange)
        {
            PanCameraBy(new System.Drawing.Point(amount, 0), invalidateZRange);
        }

        private void PanDownBy(int amount, bool invalidateZRange)
        {
            PanCameraBy(new System.Drawing.Point(0, amount), invalidateZRange);
        }

        private void PanUpBy(int amount, bool invalidateZRange)
        {
            // Up pan is down pan negated, so PanUpBy(5) pans by (0, -5).
            PanDownBy(-amount, invalidateZRange);
        }

        /// <summary>
        /// Does nothing at all with no viewports, and in that case the key is not stored in
        /// KeyHelper either. All camera steps act on the active viewport.
        /// </summary>
        internal virtual void ProcessKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            if (Viewports2.Count > 0)
            {
                bool invalidate;
                Viewport activeV = GetActiveViewport();
                invalidate = false;

                // zoom
                if (activeV.Zoom.Enabled)
                {
                    // The ZoomIn shortcut yields pageOut, which calls ZoomInBy. The ZoomOut
                    // shortcut yields pageIn, which calls ZoomOutBy.
                    ZoomKeyAction zdt = GetZoomAction(e);
                    if (zdt != ZoomKeyAction.none)
                    {
                        // The *By calls below pass false, so the z-range is invalidated here once,
                        // and only for keys KeyHelper does not treat as navigation keys.
                        if (!KeyHelper.IsNavKey(e.KeyCode))
                            activeV.Camera.InvalidateZRange(true);

                        switch (zdt)
                        {
                            case ZoomKeyAction.pageOut:
                                ZoomInBy(activeV.Zoom.KeysStep, false);
                                invalidate = true;
                                break;
                            case ZoomKeyAction.pageIn:
                                ZoomOutBy(activeV.Zoom.KeysStep, false);
                                invalidate = true;
                                break;
                        }
                    }
                }

                // pan
                if (!invalidate && activeV.Pan.Enabled)
                {
                    KeyDirection ndt = GetPanDirection(e);
                    if (ndt != KeyDirection.none)
                    {
                        if (!KeyHelper.IsNavKey(e.KeyCode))
                            activeV.Camera.InvalidateZRange(true);

                        switch (ndt)
                        {
                            case KeyDirection.left:
                                PanLeftBy(activeV.Pan.KeysStep, false);
                                invalidate = true;
                                break;
                            case KeyDirection.right:
                                PanRightBy(activeV.Pan.KeysStep, false);
                                invalidate = true;
                                break;
                            case KeyDirection.up:
                                PanUpBy(activeV.Pan.KeysStep, false);
                                invalidate = true;
                                break;
                            case KeyDirection.down:
                                PanDownBy(activeV.Pan.KeysStep, false);
                                invalidate = true;
                                break;
                        }
                    }
                }

                // rotate
                if (!invalidate && activeV.Rotate.Enabled)
                {
                    KeyDirection ndt = GetRotateDirection(e);
                    if (ndt != KeyDirection.none)
                    {
                        // The pivot moves to the viewport center on a non-navigation key, or when
                        // no rotation shortcut was active before. A held navigation key keeps the
                        // pivot after its first press.
                        if (!KeyHelper.IsNavKey(e.KeyCode) || !IsShortcutActive)
                            activeV.ResetCenterOfRotationToCenterPivot(activeV.Size.Width / 2, activeV.Size.Height / 2);

                        IsShortcutActive = true;
                    }

                    // This switch also runs when ndt is none, and then it matches no case.
                    switch (ndt)
                    {
                        case KeyDirection.left:
                            RotateLeft(activeV.Rotate.KeysStep, false);
                            invalidate = true;
                            break;
                        case KeyDirection.right:
                            RotateRight(activeV.Rotate.KeysStep, false);
                            invalidate = true;
                            break;
                        case KeyDirection.up:
                            RotateUp(activeV.Rotate.KeysStep, false);
                            invalidate = true;
                            break;
                        case KeyDirection.down:
                            RotateDown(activeV.Rotate.KeysStep, false);
                            invalidate = true;
                            break;
                    }
                }
                else
                    IsShortcutActive = false;

                // store key status for further processing
                KeyHelper.StoreKeyDown(e.KeyCode, e.Modifiers);

                // navigation
                if (!invalidate && IsNavigationKey(e.KeyCode) && !e.Handled && NavigationTimer == null)
                {
                    activeV.StartNavigation(this, KeyHelper, lastMousePoint, 1);
                    invalidate = true;
                    navigationKeyPressed = true;
                }

                // The command shortcuts compare the full KeyData, modifiers included, and only the
                // first match runs. Each command resets invalidate so the saved-view step at the
                // end is skipped.
                if (e.KeyData == ShortcutKeys.UngroupSelection && !e.Handled) // ungroup
                {
                    // Only the group of the first selected grouped entity is removed, because the
                    // loop breaks after one Ungroup.
                    foreach (Entity en in Entities)
                    {
                        if (en.Selected && en.GroupIndex != -1)
                        {
                            CurrentBlock.Ungroup(en.GroupIndex);
                            break;
                        }
                    }

                    RefreshDrawing();
                    invalidate = false;
                    e.Handled = true;
                }
                else if (e.KeyData == ShortcutKeys.SelectAll && !e.Handled) // select all
                {
                    Entities.SelectAll();
                    RefreshDrawing();
                    invalidate = false;
                    e.Handled = true;
                }
                else if (e.KeyData == ShortcutKeys.InvertSelection && !e.Handled) // invert selection
                {
                    Entities.InvertSelection();
                    RefreshDrawing();
                    invalidate = false;
                    e.Handled = true;
                }
                else if (e.KeyData == ShortcutKeys.ZoomFit && !e.Handled) // zoomfit
                {
                    ZoomFit();
                    RefreshDrawing();
                    invalidate = false;
                    e.Handled = true;
                }
                else if (e.KeyData == ShortcutKeys.CutSelection && !e.Handled) // cut
                {
                    Entities.CutSelection();
                    RefreshDrawing();
                    invalidate = false;
                    e.Handled = true;
                }
                else if (e.KeyData == ShortcutKeys.CopySelection && !e.Handled) // copy
                {
                    // After a paint error, the copy shortcut puts a resource text, the assembly
                    // version and StatusMessage on the clipboard instead of copying entities.
                    // Clipboard failures are ignored, and e.Handled stays false in this branch.
                    if (IsErrorInPaint())
                    {
                        Assembly gridAssembly = Assembly.GetAssembly(typeof(Workspace));
                        AssemblyName gridName = gridAssembly.GetName();
                        try
                        {
                            System.Windows.Forms.Clipboard.SetText(ResourceStrings.GetString(984987163) + gridName.Version?.ToString() + System.Environment.NewLine + StatusMessage);
                        }
                        catch (Exception)
                        {

                        }
                    }
                    else
                    {
                        Entities.CopySelection();
                        e.Handled = true;
                    }
                }
                else if (e.KeyData == ShortcutKeys.PasteSelection && !e.Handled) // paste
                {
                    Entities.Paste();
                    RefreshDrawing();
                    invalidate = false;
                    e.Handled = true;
                }
                else if (e.KeyData == ShortcutKeys.GroupSelection && !e.Handled) // group
                {
                    CurrentBlock.GroupSelection();
                    RefreshDrawing();
                    invalidate = false;
                    e.Handled = true;
                }
                else if (e.KeyData == ShortcutKeys.DeleteSelection && !e.Handled) // delete selection
                {
                    Entities.DeleteSelected();
                    RefreshDrawing();
                    invalidate = false;
                    e.Handled = true;
                }
                else if (e.KeyData == ShortcutKeys.CancelBackgroundWork && !e.Handled) // cancel background worker
                {
                    // Cancelling background work neither redraws nor resets invalidate.
                    CancelWork();
                    e.Handled = true;
                }
                else if (IsNavigationKey(e.KeyCode))
                    StartNavigationTimer();

                // The view is saved to SavedViews and the control invalidated only after a camera
                // step or the start of navigation.
                if (invalidate)
                {
                    GetActiveViewport().SavedViews.Save();
                    Invalidate();
                }
            }
        }

        private bool IsNavigationKey(System.Windows.Forms.Keys key)
        {
            // Always false when the navigation mode is None. It compares KeyCode without
            // modifiers, so Shift+W counts as W here, unlike the KeyData checks in the Get*
            // helpers.
            return GetActiveViewport().Navigation.Mode != Camera.navigationType.None && (key == ShortcutKeys.NavigationBackward || key == ShortcutKeys.NavigationDown ||
                key == ShortcutKeys.NavigationUp || key == ShortcutKeys.NavigationForward || key == ShortcutKeys.NavigationLeft || key == ShortcutKeys.NavigationRight);
        }

        private KeyDirection GetRotateDirection(System.Windows.Forms.KeyEventArgs e)
        {
            KeyDirection ndt = KeyDirection.none;
            // The first match wins in the order up, down, right, left, so if two rotate shortcuts
            // share a key, up wins.
            if (e.KeyData == ShortcutKeys.RotateUp)
                ndt = KeyDirection.up;
            else if (e.KeyData == ShortcutKeys.RotateDown)
                ndt = KeyDirection.down;
            else if (e.KeyData == ShortcutKeys.RotateRight)
                ndt = KeyDirection.right;
            else if (e.KeyData == ShortcutKeys.RotateLeft)
                ndt = KeyDirection.left;

            return ndt;
        }

        private ZoomKeyAction GetZoomAction(System.Windows.Forms.KeyEventArgs e)
        {
            ZoomKeyAction zdft = ZoomKeyAction.none;
            // ZoomIn is checked before ZoomOut, so if both share a key data value, the result is
            // pageOut.
            if (e.KeyData == ShortcutKeys.ZoomIn)
                zdft = ZoomKeyAction.pageOut;
            else if (e.KeyData == ShortcutKeys.ZoomOut)
                zdft = ZoomKeyAction.pageIn;

            return zdft;
        }

        private KeyDirection GetPanDirection(System.Windows.Forms.KeyEventArgs e)
        {
            KeyDirection ndt = KeyDirection.none;
            // The checks run in the order up, down, right, left, so if pan shortcuts share a key
            // data value, the earlier direction wins.
            if (e.KeyData == ShortcutKeys.PanUp)
                ndt = KeyDirection.up;
            else if (e.KeyData == ShortcutKeys.PanDown)
                ndt = KeyDirection.down;
            else if (e.KeyData == ShortcutKeys.PanRight)
                ndt = KeyDirection.right;
            else if (e.KeyData == ShortcutKeys.PanLeft)
                ndt = KeyDirection.left;

            return ndt;
        }

        #endregion
    }
}
