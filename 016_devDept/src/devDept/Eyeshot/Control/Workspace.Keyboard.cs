/*
 * Exposes the workspace's internal state and helpers through explicit IWorkspaceInternal members,
 * and turns keyboard input into camera moves and editing commands. ProcessKeyDown matches KeyData
 * against the configurable ShortcutKeys. It handles zoom, pan and rotate first, in that order,
 * stopping at the first match, then free navigation, then command shortcuts such as select-all,
 * copy, paste or delete. Camera moves go through the *Core helpers and then ZoomCameraBy,
 * PanCameraBy or RotateCamera2, which act on the active viewport and re-fit the near and far
 * planes. The fields rotateActive and navigationActive carry state between key-down, key-up and
 * the navigation timer. keyboardHandler records which keys and modifiers are held. A 10 ms
 * thread-pool timer keeps navigating while the active viewport still has velocity, running each
 * step on the dispatcher thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using devDept.Serialization;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    using Cursor = System.Windows.Input.Cursor;
    using Size = System.Drawing.Size;
    using Rectangle = System.Drawing.Rectangle;
    using Point = System.Drawing.Point;
    using Timer = System.Threading.Timer;
    using KeyEventArgs = System.Windows.Forms.KeyEventArgs;
    using Geometry;
    using Entities;
    using Translators;
    using Color = System.Drawing.Color;
    using Path = System.IO.Path;
    using Graphics;

    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        /// <summary>
        /// Explicit interface members are reachable only through an IWorkspaceInternal reference.
        /// Most of them forward straight to the workspace member or field of the same meaning, with
        /// no extra logic.
        /// </summary>
        BlockKeyedCollection IWorkspaceInternal.GetAllBlocks()
        {
            return GetAllBlocks();
        }

        IBoundingBoxSettings IWorkspaceInternal.BoundingBox => boundingBoxSettings;

        Stack<BlockReference> IWorkspaceInternal.Parents => Parents;

        BlockKeyedCollection IWorkspaceInternal.ParentBlocks => parentBlocks;

        MaterialKeyedCollection IWorkspaceInternal.Materials => materials;

        IEnvironment IWorkspaceInternal.EnvironmentMap => environmentMap;

        BlockKeyedCollection IWorkspaceInternal.HiddenBlocks => hiddenBlocks;

        void IWorkspaceInternal.RaiseCameraMoveBegin(int viewportLayout)
        {
            RaiseCameraMoveBegin(viewportLayout);
        }

        void IWorkspaceInternal.RaiseOnViewChanged(IViewport vp, viewType type)
        {
            RaiseOnViewChanged(vp, type);
        }

        Color IWorkspaceInternal.ComputeNonCurrentEntityColor(Entity ent, Color matColor, bool materialHasErrors,
            bool materialIsMissing)
        {
            return ComputeNonCurrentEntityColor(ent, matColor, materialHasErrors, materialIsMissing);
        }

        bool IWorkspaceInternal.IsRenderingContextValid()
        {
            return IsRenderContextReady();
        }

        bool IWorkspaceInternal.IsRenderingContextValid(RenderContextBase renderContext)
        {
            return IsRenderContextValid(renderContext);
        }

        bool IWorkspaceInternal.IsAnimationRunning => IsAnimationRunning();

        bool IWorkspaceInternal.SuspendSetColorForSelection
        {
            get => SuspendSetColorForSelection;
            set => SuspendSetColorForSelection = value;
        }

        int IWorkspaceInternal.MyHeight => GetHeight();

        int IWorkspaceInternal.MyWidth => GetWidth();

        BackfaceSettings IWorkspaceInternal.Backface => backfaceSettings;

        Transformation IWorkspaceInternal.CurrentTransformationInverse => GetCurrentTransformationInverse();

        bool IWorkspaceInternal.skipMoveTo => skipMoveTo;

        BlockReference IWorkspaceInternal.BlockReferenceForObjectManipulator => blockReferenceForObjectManipulator;

        IObjectManipulator IWorkspaceInternal.ObjectManipulator => objectManipulator;

        Stack<Block> IWorkspaceInternal.OpenParents => GetOpenParents();

        int IWorkspaceInternal.OpenBlocksDataCount => openBlocksData.Count;

        BlockReference IWorkspaceInternal.CurrentBlockReference => CurrentBlockReference;

        Material IWorkspaceInternal.DefaultMaterial => defaultMaterial;

        IHiddenLinesSettings IWorkspaceInternal.HiddenLines => hiddenLinesSettings;

        IDisplayModeSettings IWorkspaceInternal.Wireframe => wireframeSettings;

        IDisplayModeSettingsRendered IWorkspaceInternal.Rendered => renderedSettings;

        IDisplayModeSettings IWorkspaceInternal.Shaded => shadedSettings;

        IDisplayModeSettings IWorkspaceInternal.Flat => flatSettings;

        IDisplayModeSettings IWorkspaceInternal.GetDisplayModeSettings(displayType displayMode)
        {
            return GetDisplayModeSettings(displayMode);
        }

        Stack<BlockReference> IWorkspaceInternal.selectionScope => selectionScopeStack;

        ClippingPlane IWorkspaceInternal.ClippingPlane1
        {
            get => clippingPlane;
            set => clippingPlane = value;
        }

        ClippingPlaneBase[] IWorkspaceInternal.clippingPlanes => this.clippingPlanes;

        LightSettings[] IWorkspaceInternal.lights => this.lightSettings;

        void IWorkspaceInternal.FireSelectionChanged(SelectionChangedEventArgs e)
        {
            FireSelectionChanged(e);
        }

        Color IWorkspaceInternal.MakeDarkerColor(Color color, double factor)
        {
            return MakeDarkerColor(color, factor);
        }

        /// <summary>
        /// The halo question is answered by whether selection compositing can be used for that
        /// viewport. The dynamic and static cases are checked separately.
        /// </summary>
        bool IWorkspaceInternal.ShouldDrawDynamicWithHalo(IViewportInternal viewport)
        {
            return CanUseDynamicSelectionCompositing(viewport);
        }

        bool IWorkspaceInternal.ShouldDrawStaticWithHalo(IViewportInternal viewport)
        {
            return CanUseStaticSelectionCompositing(viewport);
        }

        BlockReference IWorkspaceInternal.BuildRootEntity()
        {
            return BuildRootEntity();
        }

        void IWorkspaceInternal.ResetAllConvexHulls(IReadOnlyList<Block> blocks, bool isolationApplies)
        {
            ResetAllConvexHulls(blocks, isolationApplies);
        }

        IList<Entity> IWorkspaceInternal.GetAllEntities()
        {
            return GetAllEntities();
        }

        /// <summary>
        /// Maps to IsSelectedOrParentSelected, so the answer also takes the entity's parents into
        /// account, not just the curSelected flag.
        /// </summary>
        bool IWorkspaceInternal.IsSelected<TRenderData>(bool curSelected, TRenderData renderData, Entity currentEntity)
        {
            return IsSelectedOrParentSelected(curSelected, renderData, currentEntity);
        }

        bool IWorkspaceInternal.ShouldDrawAsSelected<TRenderData>(bool curSelected, TRenderData renderData)
        {
            return ShouldDrawEntity(curSelected, renderData);
        }

        bool IWorkspaceInternal.DrawTrianglesForShadowMap(DrawEntitiesParams drawParams)
        {
            return DrawTrianglesForShadowMap(drawParams);
        }

        void IWorkspaceInternal.ResetNeededConvexHull()
        {
            ResetNeededConvexHull();
        }

        void IWorkspaceInternal.InitializeRootBlock()
        {
            InitializeRootBlock();
        }

        void IWorkspaceInternal.DestroyFlattenedTree(bool forceDestroy)
        {
            DestroyFlattenedTree(forceDestroy);
        }

        void IWorkspaceInternal.UpdateLayerNameForInternalElements(string layerName)
        {
            SetInternalElementsLayerName(layerName);
        }

        byte[] IWorkspaceInternal.GetMachiningLabelImage(string text, Color color, Color backgroundColor,
            IntPtr handle, out Size size)
        {
            // The label is drawn with a 40-point bold font whose family name comes from the
            // resource table. Both the font and the rendered image are disposed when the using
            // blocks end.
            using (var myFont = new Font(ResourceStrings.GetString(-582778), 40, System.Drawing.FontStyle.Bold))
            using (var image = GetMachiningLabelImage(text, myFont, color, backgroundColor, handle,
                       RotateFlipType.RotateNoneFlipNone, true, false, Color.Empty, 0))
            {
                // The size is captured before the image is turned into bytes and disposed, so
                // callers can rebuild the bitmap from the raw bytes.
                size = image.Size;
                return image.ToByteArray();
            }
        }

        SizeF IWorkspaceInternal.GetScalingLevel()
        {
            return GetScalingLevel();
        }

        bool IWorkspaceInternal.IsCloserVertex(Point3D pickP, double curMin, double newMin)
        {
            return IsCloserVertex(pickP, curMin, newMin);
        }

        ICursorContainer IWorkspaceInternal.SetWaitCursor()
        {
            // The cast assumes SetWaitCursor returns an object that implements ICursorContainer.
            // RestoreCursor expects the same concrete CursorContainer back.
            return (ICursorContainer)SetWaitCursor();
        }

        void IWorkspaceInternal.RestoreCursor(ICursorContainer cursorContainer)
        {
            RestoreCursor((CursorContainer)cursorContainer);
        }

        object IWorkspaceInternal.GetClipboardData(string format)
        {
            // The format is copied into a local that the worker-thread lambda captures. The lambda
            // writes its result into o.
            var c = format;
            object o = null;
            var thread = new Thread(() => { o = System.Windows.Forms.Clipboard.GetData(c); });
            // Windows Forms clipboard calls need a single-threaded apartment, so the call runs on
            // a dedicated STA thread whatever the caller's apartment is.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Join blocks the caller until the clipboard read has finished, so o holds the
            // thread's result when it is returned.
            thread.Join();
            return o;
        }

        void IWorkspaceInternal.SetClipboardData(string format, object data)
        {
            // Runs the write on a new STA thread for the same apartment reason as
            // GetClipboardData, and joins so the data is on the clipboard before this method
            // returns.
            var thread = new Thread(delegate() { System.Windows.Forms.Clipboard.SetData(format, data); });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
        }

        bool IWorkspaceInternal.IsRightToLeft()
        {
            return FlowDirection == System.Windows.FlowDirection.RightToLeft;
        }

        Color IWorkspaceInternal.ambientLight => ambientLight;

        bool IWorkspaceInternal.IsIsolated(IIsolateParams isolateParams, Entity entity)
        {
            return IsIsolated(isolateParams, entity);
        }

        bool IWorkspaceInternal.IsSelectableForIsolation(IIsolateParams isolateParams, Entity entity)
        {
            return IsSelectableForIsolation(isolateParams, entity);
        }

        /// <summary>
        /// A Design reports its own ZoomFitMode. Any other workspace type always reports
        /// OnlyVisibleGeometry.
        /// </summary>
        zoomFitType IWorkspaceInternal.ZoomFitMode => this is Design design ? design.ZoomFitMode : zoomFitType.OnlyVisibleGeometry;

        byte[] IWorkspaceInternal.GetThumbnailBytes(int size, Color backgroundColor)
        {
            // Returns null when no thumbnail source has been set. Otherwise the active viewport
            // renders the square thumbnail of the requested size.
            return thumbnailSource == null ? null : ActiveViewport().GetThumbnailBytes(size, backgroundColor);
        }

        void IWorkspaceInternal.UpdateThumbnails(WriteMultiFile writeMultiFile, FileSerializer fileSerializer, List<string> files,
            IViewport activeViewport, bool updateThumbnails,
            Color backgroundColor, StringBuilder log, BackgroundWorker worker, DoWorkEventArgs e)
        {
            // Does nothing when the caller opted out. A null file list is an error only once
            // updating has been requested.
            if (!updateThumbnails) return;
            if (files == null) throw new EyeshotException(ResourceStrings.GetString(-583463));

            // Thumbnails are generated only when this workspace is a Design. Other workspace types
            // return without touching the files.
            if (!(this is Design design)) return;

            // Creates a separate off-screen Design to load and render each file, with wait cursors
            // suppressed and zoom-fit limited to visible geometry.
            var updateDoc = new Design
            {
                WaitCursorMode = waitCursorType.Never,
                ZoomFitMode = zoomFitType.OnlyVisibleGeometry
            };

            // With a viewport supplied, the helper takes that viewport's size and the viewport
            // itself, and this design recomputes its viewport layout. Without one, it uses a
            // 1024×768 surface with default viewports.
            if (activeViewport != null)
            {
                updateDoc.Size = activeViewport.Size;

                updateDoc.Viewports.Add((Viewport)activeViewport);

                design.UpdateViewportsSizeAndLocation();
            }
            else
            {
                updateDoc.Size = new Size(1024, 768);
                updateDoc.InitializeViewports();
            }

            // The helper's control must exist before any file is loaded or a thumbnail is
            // rendered.
            updateDoc.CreateControl();

            for (var j = 0; j < files.Count; j++)
            {
                var filename = files[j];

                // Reports progress as j of files.Count. A false result means the work was
                // cancelled, so the helper is disposed and no further files are processed.
                if (!writeMultiFile.UpdateProgressAndCheckCancelled(j, files.Count, writeMultiFile.UpdatingThumbnailsText, worker, e, false, Path.GetFileName(filename)))
                {
                    updateDoc.Dispose();
                    return;
                }

                // Only files that have no 256-pixel thumbnail yet are read and rendered. Files
                // that already have one are skipped.
                if (Extensions.GetThumbnail(filename, 256) == null)
                {
                    var readMultiFile = new ReadMultiFile(filename, fileSerializer, false);
                    readMultiFile.DoWork();
                    readMultiFile.AddTo(updateDoc.Document, null);
                    updateDoc.ZoomFit();
                    var updateThumbnail = new UpdateThumbnail(filename, readMultiFile.FileSerializer,
                        updateDoc.ActiveViewport.GetThumbnailBytes(256, backgroundColor.IsEmpty ? Color.White : backgroundColor));
                    updateThumbnail.DoWork();
                    if (!string.IsNullOrEmpty(updateThumbnail.Log))
                        log.AppendLine(updateThumbnail.Log);
                    // Clearing the helper after each file keeps one file's entities from showing
                    // up in the next file's thumbnail.
                    updateDoc.Clear();
                }
            }

            updateDoc.Dispose();
        }

        /// <summary>
        /// Keyboard shortcuts.
        /// </summary>
        [Category("Workspace"), Description("Keyboard shortcuts.")]
        public ShortcutKeysSettings ShortcutKeys
        {
            get => shortcutKeys;
            set => shortcutKeys = value;
        }

        /// <summary>
        /// Delegates to the settings' ShouldSerializeShortcutKeys, so its answer follows whatever
        /// rule that method applies.
        /// </summary>
        private bool ShortcutKeysAvailable()
        {
            return ShortcutKeys.ShouldSerializeShortcutKeys();
        }

        internal void ResetShortcutKeys()
        {
            ShortcutKeys = new ShortcutKeysSettings();
        }

        /// <summary>
        /// Rotates the active viewport's camera by angleDelta. verticalOrbit selects the up/down
        /// axis instead of left/right. changeRange first re-centres rotation on the viewport's
        /// middle pixel.
        /// </summary>
        private void RotateCamera2(double angleDelta, bool changeRange, bool verticalOrbit)
        {
            if (viewports.Count == 0) return;
            
            var vp = ActiveViewport();

            // Integer division picks the centre pixel, for example an 801×600 viewport gives (400,
            // 300).
            if (changeRange) vp.SetRotationCenter(vp.Size.Width / 2, vp.Size.Height / 2);

            // Trackball mode takes integer deltas, so the angle is negated and truncated toward
            // zero: 5.7 becomes -5. Vertical orbit feeds the second argument, horizontal the
            // first.
            if (vp.Rotate.RotationMode == rotationType.Trackball)
            {
                if (verticalOrbit) RotateCamera3(0, (int) -angleDelta, false);
                else RotateCamera3((int) -angleDelta, 0, false);
            }
            else
            {
                // Outside trackball mode the camera turns about the rotation centre, using the Y
                // axis for vertical orbit and the Z axis for horizontal orbit.
                var referenceCoordinateSystem =
                    verticalOrbit ? Vector3D.AxisY : Vector3D.AxisZ;
                
                vp.Camera.RotateByAngle(vp.GetViewFrame(),vp.Rotate.RotationCenter, referenceCoordinateSystem, angleDelta, true, false, out _, out _, out _);
            }


            // After the camera moves, the clipping planes are refitted and the 3D mouse plane
            // intersections are refreshed before listeners hear of the change.
            AdjustNearAndFarPlanes();

            Mouse3D.UpdateInnerAndOuterPlaneIntersections(vp);

            RaiseCameraChanged(activeViewportIndex);
        }

        /// <summary>
        /// Zooms the active viewport by step. A negative step zooms out. changeRange invalidates
        /// the camera's Z range before the zoom and marks its Z-buffer data dirty afterwards.
        /// </summary>
        private void ZoomCameraBy(int step, bool changeRange)
        {
            if (viewports.Count == 0) return;
            if (changeRange)
                ActiveViewport().Camera.InvalidateZRange(true);
            ZoomCamera(step, false);
            AdjustNearAndFarPlanes();
            if (changeRange) ActiveViewport().Camera.ZBufferData.Dirty = true;
        }

        /// <summary>
        /// Pans by a pixel offset treated as a move from the origin, so (10, 0) shifts the view by
        /// ten pixels along X.
        /// </summary>
        private void PanCameraBy(Point panPixelsDelta, bool changeRange)
        {
            if (viewports.Count == 0) return;
            if (changeRange) ActiveViewport().Camera.InvalidateZRange(true);
            PanCamera(new Point(0, 0), panPixelsDelta, false);
            AdjustNearAndFarPlanes();
        }

        /// <summary>
        /// The public zoom and pan methods always pass changeRange as true, so the Z range is
        /// invalidated on every call. The key handler passes false and invalidates on its own
        /// terms.
        /// </summary>
        public void ZoomIn(int amount)
        {
            ZoomInCore(amount, true);
        }

        public void ZoomOut(int amount)
        {
            ZoomOutCore(amount, true);
        }

        public void PanLeft(int amount)
        {
            PanLeftCore(amount, true);
        }

        public void PanRight(int amount)
        {
            PanRightCore(amount, true);
        }

        public void PanDown(int amount)
        {
            PanDownCore(amount, true);
        }

        public void PanUp(int amount)
        {
            PanUpCore(amount, true);
        }

        /// <summary>
        /// Left and up are expressed as the negated right and down moves. For example,
        /// RotateLeftBy(3) runs RotateCamera2 with -3 on the horizontal axis.
        /// </summary>
        internal void RotateLeftBy(double amount, bool changeRange)
        {
            RotateRightBy(-amount, changeRange);
        }

        internal void RotateRightBy(double amount, bool changeRange)
        {
            RotateCamera2(amount, changeRange, false);
        }

        internal void RotateUpBy(double amount, bool changeRange)
        {
            RotateDownBy(-amount, changeRange);
        }

        internal void RotateDownBy(double amount, bool changeRange)
        {
            RotateCamera2(amount, changeRange, true);
        }

        private void ZoomInCore(int amount, bool changeRange)
        {
            ZoomCameraBy(amount, changeRange);
        }

        /// <summary>
        /// Zooming out is zooming in by the negated amount, and panning left or up is panning right
        /// or down by the negated amount.
        /// </summary>
        private void ZoomOutCore(int amount, bool changeRange)
        {
            ZoomInCore(-amount, changeRange);
        }

        private void PanLeftCore(int amount, bool changeRange)
        {
            PanRightCore(-amount, changeRange);
        }

        private void PanRightCore(int amount, bool changeRange)
        {
            PanCameraBy(new Point(amount, 0), changeRange);
        }

        private void PanDownCore(int amount, bool changeRange)
        {
            PanCameraBy(new Point(0, amount), changeRange);
        }

        private void PanUpCore(int amount, bool changeRange)
        {
            PanDownCore(-amount, changeRange);
        }
        
        /// <summary>
        /// Handles one key-down on the active viewport. Zoom, pan and rotate are tried in turn, and
        /// each runs only if no earlier one matched and the viewport enables it. Any camera move is
        /// saved to the viewport's saved views and triggers a repaint at the end.
        /// </summary>
        internal virtual void ProcessKeyDown(KeyEventArgs e)
        {
            if (viewports.Count == 0) return;

            var shouldInvalidate = false;
            var vp = ActiveViewport();

            // Zoom, pan and rotate all compare the full KeyData, so a shortcut with modifiers
            // matches only when exactly those modifiers are held.
            if (vp.Zoom.Enabled)
            {
                var zoomDirection = GetZoomAction(e);
                if (zoomDirection != ZoomAction.None)
                {
                    // CheckCombination is queried before UpdateState records this key, so it
                    // reflects the state left by earlier key events. The Z range is invalidated
                    // only when that check fails.
                    if (!keyboardHandler.CheckCombination(e.KeyCode))
                        vp.Camera.InvalidateZRange(true);
                    
                    switch (zoomDirection)
                    {
                        case ZoomAction.In:
                            ZoomInCore(vp.Zoom.KeysStep, false);
                            shouldInvalidate = true;
                            break;
                        case ZoomAction.Out:
                            ZoomOutCore(vp.Zoom.KeysStep, false);
                            shouldInvalidate = true;
                            break;
                    }
                }
            }

            // Pan keys are considered only when no zoom key matched and panning is enabled on the
            // viewport.
            if (!shouldInvalidate && vp.Pan.Enabled)
            {
                var panDirection = GetPanDirection(e);
                if (panDirection != MoveDirection.None)
                {
                    if (!keyboardHandler.CheckCombination(e.KeyCode))
                        vp.Camera.InvalidateZRange(true);
                    
                    switch (panDirection)
                    {
                        case MoveDirection.Left:
                            PanLeftCore(vp.Pan.KeysStep, false);
                            shouldInvalidate = true;
                            break;
                        case MoveDirection.Right:
                            PanRightCore(vp.Pan.KeysStep, false);
                            shouldInvalidate = true;
                            break;
                        case MoveDirection.Up:
                            PanUpCore(vp.Pan.KeysStep, false);
                            shouldInvalidate = true;
                            break;
                        case MoveDirection.Down:
                            PanDownCore(vp.Pan.KeysStep, false);
                            shouldInvalidate = true;
                            break;
                    }
                }
            }

            // Rotation uses the same priority rule. When rotation is skipped or already handled,
            // rotateActive is cleared, so the next rotate key re-centres.
            if (!shouldInvalidate && vp.Rotate.Enabled)
            {
                var rotateDirection = GetRotateDirection(e);
                if (rotateDirection != MoveDirection.None)
                {
                    // The rotation centre is reset to the viewport's middle unless the combination
                    // check passes while a rotation is already active. A held rotate key therefore
                    // keeps orbiting the same centre.
                    if (!keyboardHandler.CheckCombination(e.KeyCode) || !rotateActive)
                        vp.SetRotationCenter(vp.Size.Width / 2, vp.Size.Height / 2);
                    rotateActive = true;
                }

                // With MoveDirection.None no case matches, so this switch changes nothing when the
                // key is not a rotate shortcut.
                switch (rotateDirection)
                {
                    case MoveDirection.Left:
                        RotateLeftBy(vp.Rotate.KeysStep, false);
                        shouldInvalidate = true;
                        break;
                    case MoveDirection.Right:
                        RotateRightBy(vp.Rotate.KeysStep, false);
                        shouldInvalidate = true;
                        break;
                    case MoveDirection.Up:
                        RotateUpBy(vp.Rotate.KeysStep, false);
                        shouldInvalidate = true;
                        break;
                    case MoveDirection.Down:
                        RotateDownBy(vp.Rotate.KeysStep, false);
                        shouldInvalidate = true;
                        break;
                }
            }
            else rotateActive = false;

            // Records the key and modifiers only after the camera branches have run, so later key
            // events see this one in CheckCombination.
            keyboardHandler.UpdateState(e.KeyCode, e.Modifiers);

            // A navigation key that moved nothing else takes one step at once, but only while no
            // timer is running. Further steps come from the timer started further down.
            if (!shouldInvalidate && IsNavigationKey(e.KeyCode) && navigationTimer == null)
            {
                vp.Navigate(this, keyboardHandler, MouseWheelSpeedMultiplicationFactor, 1);
                shouldInvalidate = true;
                navigationActive = true;
            }

            // Command shortcuts set shouldInvalidate back to false after refreshing the view
            // themselves, so a command does not add an entry to the saved views.
            if (e.KeyData == ShortcutKeys.UngroupSelection)
            {
                // Only the group of the first selected grouped entity is ungrouped. A GroupIndex
                // of -1 means the entity belongs to no group.
                foreach (var ent in Entities)
                {
                    if (ent.Selected && ent.GroupIndex != -1)
                    {
                        CurrentBlock.Ungroup(ent.GroupIndex);
                        break;
                    }
                }

                RefreshView();
                shouldInvalidate = false;
                e.Handled = true;
            }
            else if (e.KeyData == ShortcutKeys.SelectAll)
            {
                Entities.SelectAll();
                RefreshView();
                shouldInvalidate = false;
                e.Handled = true;
            }
            else if (e.KeyData == ShortcutKeys.InvertSelection)
            {
                Entities.InvertSelection();
                RefreshView();
                shouldInvalidate = false;
                e.Handled = true;
            }
            else if (e.KeyData == ShortcutKeys.ZoomFit)
            {
                ZoomFit();
                RefreshView();
                shouldInvalidate = false;
                e.Handled = true;
            }
            else if (e.KeyData == ShortcutKeys.CutSelection)
            {
                Entities.CutSelection();
                RefreshView();
                shouldInvalidate = false;
                e.Handled = true;
            }
            else if (e.KeyData == ShortcutKeys.CopySelection)
            {
                // When IsDemoMode is true, copy puts a resource string, the assembly version and
                // systemInfoText on the clipboard instead of the selection. Clipboard failures are
                // swallowed, and the key is not marked handled.
                if (IsDemoMode())
                {
                    var assemblyName = Assembly.GetAssembly(typeof(Workspace)).GetName();

                    try
                    {
                        System.Windows.Forms.Clipboard.SetText(ResourceStrings.GetString(-583440) + assemblyName.Version +
                                                               Environment.NewLine + systemInfoText);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // Copy leaves the scene unchanged, so it neither refreshes nor marks the view
                    // for invalidation.
                    Entities.CopySelection();
                    e.Handled = true;
                }
            }
            else if (e.KeyData == ShortcutKeys.PasteSelection)
            {
                Entities.Paste();
                RefreshView();
                shouldInvalidate = false;
                e.Handled = true;
            }
            else if (e.KeyData == ShortcutKeys.GroupSelection)
            {
                CurrentBlock.GroupSelection();
                RefreshView();
                shouldInvalidate = false;
                e.Handled = true;
            }
            else if (e.KeyData == ShortcutKeys.DeleteSelection)
            {
                Entities.DeleteSelected();
                RefreshView();
                shouldInvalidate = false;
                e.Handled = true;
            }
            else if (e.KeyData == ShortcutKeys.CancelBackgroundWork)
            {
                // CancelWork is called, and the key is marked handled. A navigation key that
                // matched none of the shortcuts starts the repeating navigation timer instead.
                CancelWork();
                e.Handled = true;
            }
            else if (IsNavigationKey(e.KeyCode)) StartNavigationTimer();

            // Reached only after a zoom, pan, rotate or immediate navigation step. The resulting
            // camera state is saved before the repaint.
            if (shouldInvalidate)
            {
                ActiveViewport().SavedViews.Save();
                Invalidate();
            }
        }

        /// <summary>
        /// A key counts as navigation only when the viewport's navigation mode is not NoNavigation
        /// and the key equals one of the six navigation shortcuts.
        /// </summary>
        private bool IsNavigationKey(Keys keyData)
        {
            return ActiveViewport().Navigation.Mode != devDept.Eyeshot.Camera.navigationType.NoNavigation &&
                   (keyData == ShortcutKeys.NavigationBackward || keyData == ShortcutKeys.NavigationDown ||
                    keyData == ShortcutKeys.NavigationUp || keyData == ShortcutKeys.NavigationForward ||
                    keyData == ShortcutKeys.NavigationLeft || keyData == ShortcutKeys.NavigationRight);
        }

        /// <summary>
        /// Returns the first rotate shortcut equal to KeyData, checked as up, down, right, left, or
        /// None if none match. GetZoomAction and GetPanDirection follow the same pattern.
        /// </summary>
        private MoveDirection GetRotateDirection(KeyEventArgs e)
        {
            var direction = MoveDirection.None;

            if (e.KeyData == ShortcutKeys.RotateUp) direction = MoveDirection.Up;
            else if (e.KeyData == ShortcutKeys.RotateDown) direction = MoveDirection.Down;
            else if (e.KeyData == ShortcutKeys.RotateRight) direction = MoveDirection.Right;
            else if (e.KeyData == ShortcutKeys.RotateLeft) direction = MoveDirection.Left;

            return direction;
        }

        private ZoomAction GetZoomAction(KeyEventArgs e)
        {
            var direction = ZoomAction.None;

            if (e.KeyData == ShortcutKeys.ZoomIn) direction = ZoomAction.In;
            else if (e.KeyData == ShortcutKeys.ZoomOut) direction = ZoomAction.Out;

            return direction;
        }

        private MoveDirection GetPanDirection(KeyEventArgs e)
        {
            var direction = MoveDirection.None;

            if (e.KeyData == ShortcutKeys.PanUp) direction = MoveDirection.Up;
            else if (e.KeyData == ShortcutKeys.PanDown) direction = MoveDirection.Down;
            else if (e.KeyData == ShortcutKeys.PanRight) direction = MoveDirection.Right;
            else if (e.KeyData == ShortcutKeys.PanLeft) direction = MoveDirection.Left;

            return direction;
        }

        /// <summary>
        /// Returning true claims the key for this control. Tab and Shift+Tab also move the active
        /// viewport through the list without wrapping.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            // Shift+Tab moves to the previous viewport. At index 0 it returns true without moving,
            // so focus stays here. For example, index 2 becomes 1 and the view is redrawn.
            if (keyData == (Keys.Shift | Keys.Tab))
            {
                if (activeViewportIndex == 0) return true;
                for (var i = viewports.Count - 1; i > 0; i--)
                {
                    if (activeViewportIndex == i)
                    {
                        activeViewportIndex = i - 1;
                        Invalidate();
                        return true;
                    }
                }
            }
            else if (keyData == Keys.Tab)
            {
                // Tab moves to the next viewport and stops at the last one. With 4 viewports,
                // index 3 stays at 3 and the key is still claimed.
                if (activeViewportIndex == viewports.Count - 1) return true;
                for (var i = 0; i < viewports.Count - 1; i++)
                {
                    if (activeViewportIndex == i)
                    {
                        activeViewportIndex = i + 1;
                        Invalidate();
                        return true;
                    }
                }
            }

            // While Ctrl is held, only zoom and pan keys are claimed. Without it, only rotate keys
            // are claimed, and each only if the viewport enables that action.
            if (keyboardHandler.CheckCombination(modifierKeys.Ctrl))
            {
                if (ActiveViewport().Zoom.Enabled)
                    if (keyData == ShortcutKeys.ZoomIn || keyData == ShortcutKeys.ZoomOut)
                        return true;

                if (ActiveViewport().Pan.Enabled)
                    if (keyData == ShortcutKeys.PanUp || keyData == ShortcutKeys.PanDown ||
                        keyData == ShortcutKeys.PanLeft || keyData == ShortcutKeys.PanRight)
                        return true;
            }
            else
            {
                if (ActiveViewport().Rotate.Enabled)
                    if (keyData == ShortcutKeys.RotateUp || keyData == ShortcutKeys.RotateDown ||
                        keyData == ShortcutKeys.RotateLeft || keyData == ShortcutKeys.RotateRight)
                        return true;
            }

            return false;
        }

        /// <summary>
        /// Releasing any rotate shortcut ends the held rotation, so the next rotate press
        /// re-centres. The released key is then removed from the keyboard state.
        /// </summary>
        internal void ProcessKeyUp(KeyEventArgs e)
        {
            if (viewports.Count == 0) return;

            if (e.KeyData == ShortcutKeys.RotateUp || e.KeyData == ShortcutKeys.RotateDown ||
                e.KeyData == ShortcutKeys.RotateLeft || e.KeyData == ShortcutKeys.RotateRight)
                rotateActive = false;

            keyboardHandler.RemoveModifier(e.KeyCode, e.Modifiers);
        }

        #region Navigation Timer

        private void StartNavigationTimer()
        {
            // Fires immediately and then every 10 ms on a thread-pool thread. A new timer is
            // created only when the field is null.
            if (navigationTimer == null) navigationTimer = new System.Threading.Timer(NavigationTimerCallback, null, 0, 10);
        }

        public event NavigationTimerHandler NavigationTimerTick;

        /// <summary>
        /// Each tick takes one navigation step while the active viewport still has velocity. Once
        /// the velocity reaches zero, the timer stops itself.
        /// </summary>
        private void NavigationTimerCallback(object o)
        {
            // The timer is created with a null state, so NavigationTimerTick handlers receive null
            // as the sender.
            var bounceSender = o;

            var vp = ActiveViewport();
            if (vp.NavigationVelocity.LengthSquared > 0)
            {
                // Ticks arrive off the UI thread, so the step, the redraw and the event are posted
                // to the dispatcher asynchronously.
                if (!Dispatcher.CheckAccess())
                    Dispatcher.BeginInvoke(new Action(
                            delegate
                            {
                                vp.Navigate(this, keyboardHandler, MouseWheelSpeedMultiplicationFactor, 1);

                                RedrawActiveViewport();

                                NavigationTimerTick?.Invoke(bounceSender, EventArgs.Empty);
                            }),
                        Array.Empty<object>());
                else
                {
                    vp.Navigate(this, keyboardHandler, MouseWheelSpeedMultiplicationFactor, 1);
                    RedrawActiveViewport();
                    NavigationTimerTick?.Invoke(bounceSender, EventArgs.Empty);
                }
            }
            else
            {
                // Interlocked.Exchange nulls the field atomically, so only one callback disposes
                // the timer. StartNavigationTimer can then create a fresh one.
                var timer = Interlocked.Exchange(ref navigationTimer, null);
                timer?.Dispose();
                navigationActive = false;
            }
        }

        #endregion

        #region Workspace MouseDown

        /// <summary>
        /// Rejects a plain left button with no modifier key and throws ArgumentException. Every
        /// other button and modifier pairing passes.
        /// </summary>
        internal static void ValidateMouseButton(MouseButton button)
        {
            if (button.Button == mouseButtonsZPR.Left && button.ModifierKey == modifierKeys.None)
                throw new ArgumentException(ResourceStrings.GetString(-583455));
        }

        /// <summary>
        /// Gets or sets the square box size (in pixels) used during selection by pick.
        /// </summary>
        /// <remarks>
        /// Must be a number between 4 and 32.
        /// </remarks>
        [Category("Workspace - Selection")]
        public int PickBoxSize
        {
            // The stored size is unscaled and is multiplied by the vertical scaling level on read.
            // For example, 8 at a scaling of 1.5 reads back as 12.
            get => (int)(pickBoxSize * GetScalingLevel().Height);
            set
            {
                // Values are clamped to the range 4 to 32 before storing, so setting 40 stores 32
                // and setting 2 stores 4.
                devDept.Geometry.Utility.LimitRange(4, ref value, 32);

                pickBoxSize = value;

                LoadPickCursor();

                // When select-by-pick is not the default action, the Windows Forms pick cursor is
                // rebuilt at the new size and registered again.
                if(!IsSelectByPickDefaultAction())
                {
                    GetCursors().PickCursor?.Dispose();
                    GetCursors().PickCursor = new System.Windows.Forms.Cursor(GetPickCursorStream());
                    GetCursors().RegisterCursor(cursorType.Pick, GetCursors().PickCursor);
                }
                    
                if (IsSelectByPickAction()) SetCursor(pickCursor);
            }
        }

        /// <summary>
        /// Returns true when the stored size differs from 8, and ResetPickBoxSize restores 8.
        /// </summary>
        private bool IsPickBoxSizeDefault()
        {
            return pickBoxSize != 8;
        }

        private void ResetPickBoxSize()
        {
            pickBoxSize = 8;
        }

        /// <summary>
        /// Releases the previous pick cursor and builds a new one from the cursor stream. The
        /// stream is disposed right after the cursor is created. The new cursor is registered and
        /// shown if pick selection is the current action.
        /// </summary>
        internal void LoadPickCursor()
        {
            ReleaseCursor(ref pickCursor);
            using (var stream = GetPickCursorStream())
                pickCursor = new Cursor(stream, true);
            SetCursorType(cursorType.Pick, pickCursor, true);
            if (IsSelectByPickAction()) SetCursor(pickCursor);
        }

        #endregion
        /// <summary>
        /// Gets or sets a value that indicates whether using individual or additive selection.
        /// </summary>
        /// <value><b>True</b> if using individual selection, <b>False</b> if using aditive selection.</value>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool MultipleSelection
        {
            get => multipleSelection;
            set => multipleSelection = value;
        }

        /// <summary>
        /// Cursor map.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dictionary<cursorType, Cursor> CursorTypes
        {
            // The setter is internal, so outside code can read the map but not replace it.
            get => cursorTypes;
            internal set => cursorTypes = value;
        }
    }
}
