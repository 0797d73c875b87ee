/*
 * Covers several jobs of the workspace control: the block, layer, material, line type, hatch and
 * text style collections backed by shared document data; grouping selected root entities into a
 * block recentred on its bounding-box centre; renaming the layer of internal helper entities;
 * reacting to layout and UI element changes; gated logging; and teardown. Teardown has two paths
 * that both go through InvokeOnRenderThread. DisposeResourcesCore runs OnCursorsInitialized that
 * way, and OnHandleDestroyed runs ReleaseGraphicsResources that way before stopping timers. Either
 * may be deferred to a new thread while an async file write is busy. InitializeGraphics builds UI
 * elements, entities, materials and viewports, in that order. Clear empties the document but only
 * resets the viewports' state.
 */
using devDept.WorkUnit;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Serialization;
using devDept.Diagnostic;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

using System.Windows;
using System.Windows.Input;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Cursor = System.Windows.Input.Cursor;

using Application = System.Windows.Application;
using Panel = System.Windows.Controls.Panel;


namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        #region Block Management

        /// <summary>
        /// Reads and writes go straight to _documentData, so assigning a new collection here
        /// replaces it for every other accessor of the document's blocks.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BlockKeyedCollection Blocks { get { return _documentData.Blocks; } set { _documentData.Blocks = value; } }

        ///<summary>Read only property. Returns the block in this workspace that contains all the root level entities.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Block RootBlock { get { return Document.RootBlock; } }

        /// <summary>
        /// Returns the live Blocks collection, with no copy, only when the inserted, extra and
        /// GetBlocks() collections are all non-null and empty. A null one makes its "?.Count == 0"
        /// test false, because null never equals 0, so the copy path runs instead. Callers on the
        /// fast path therefore get the workspace's own collection and must not change it.
        /// </summary>
        internal BlockKeyedCollection GetMergedBlocks()
        {
            // Avoids actual copy if there are no internal blocks.
            if (GetInsertedBlocks()?.Count == 0 && ExtraBlocks?.Count == 0 && GetBlocks()?.Count == 0)
                return Blocks;

            // The result starts with the workspace blocks, followed by the inserted, extra and
            // GetBlocks() collections in that order, each added only when non-null.
            BlockKeyedCollection ret = new BlockKeyedCollection(Blocks);

            if (GetInsertedBlocks() != null)
                ret.AddRange(GetInsertedBlocks());

            if (ExtraBlocks != null)
                ret.AddRange(ExtraBlocks);

            if (GetBlocks() != null)
                ret.AddRange(GetBlocks());

            return ret;
        }

        /// <summary>
        /// Returns the list of all block names.
        /// </summary>
        private List<string> GetBlockNames()
        {
            // Unlike GetMergedBlocks, this reads _insertedBlocks and _extraBlocks without null
            // checks, so both must be set before it runs. A name found in more than one collection
            // appears more than once in the list.
            List<string> ret = new List<string>();
            ret.AddRange(Blocks.BaseDictionary.Keys);
            ret.AddRange(GetInsertedBlocks().BaseDictionary.Keys);
            ret.AddRange(ExtraBlocks.BaseDictionary.Keys);
            return ret;
        }

        internal BlockKeyedCollection GetInsertedBlocks()
        {
            return _insertedBlocks;
        }

        /// <summary>
        /// Replaces the reference outright. GetMergedBlocks accepts null here.
        /// </summary>
        internal void SetInsertedBlocks(BlockKeyedCollection fileBlocks)
        {
            _insertedBlocks = fileBlocks;
        }

        [Browsable(false), DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal BlockKeyedCollection ExtraBlocks
        {
            get { return _extraBlocks; }
            set { _extraBlocks = value; }
        }

        /// <summary>
        /// Moves the selected root entities into a new block and returns the reference that
        /// replaces them. Returns null when there are no entities or none is selected. A null or
        /// empty name gets a generated one.
        /// </summary>
        public BlockReference RemoveJittering(string blockName = null)
        {
            return GroupSelectedIntoBlock(blockName, null);
        }

        /// <summary>
        /// Recentres the block an existing reference points to, along with its nested blocks. The
        /// returned reference is discarded because it is the argument itself.
        /// </summary>
        public void RemoveJittering(BlockReference blockReference)
        {
            GroupSelectedIntoBlock(blockReference.BlockName, blockReference);
        }

        /// <summary>
        /// Workspace.RemoveJittering that does all the preparation steps.
        /// </summary>
        internal BlockReference GroupSelectedIntoBlock(string blockName, BlockReference br)
        {
            // There are two modes. With br, the block already exists and only recentring runs.
            // Without br, the selection is first moved into a new block. In the first mode, a br
            // that is not yet in Entities is added so Regen can process it. The flag is then set,
            // and that makes br leave again without disposal at the end.
            BlockReference ret = br;
            bool entityAlreadyInWs = false;
            if (br != null)
            {
                blockName = br.BlockName;
                if (!Entities.Contains(br))
                {
                    Entities.Add(br);
                    entityAlreadyInWs = true;
                }
            }
            else
            {
                if (Entities.Count == 0)
                    return null;

                // GetUnusedBlockName searches Blocks for a free name starting with
                // "RemoveJittering_", so repeated calls do not collide.
                if (string.IsNullOrEmpty(blockName))
                    blockName = Utility.GetUnusedBlockName("RemoveJittering_", Blocks, false);
                else
                {
                    // An explicit name that already exists throws rather than merging, so a second
                    // call with the same name needs the block removed first.
                    if (Blocks.Contains(blockName))
                        throw new EyeshotException("blockName is already present, please remove the block first if you want to call this method more than once");
                }
            }

            List<string> blockNames = new List<string>();
            if (br != null)
            {
                // Blocks must already contain the reference's block, or this indexer lookup fails.
                // Names of blocks reached through nested references are appended so that they get
                // recentred too.
                Block authorBlock = Blocks[blockName];
                blockNames.Add(blockName);

                foreach (Entity ent in authorBlock.Entities)
                {
                    BlockReference nestedBR = ent as BlockReference;
                    if (nestedBR != null)
                    {
                        nestedBR.GetBlocksNamesInternal(Blocks, blockNames, true);
                    }
                }
            }
            else
            {
                // Entities that are selected will be moved to an unique block.
                // If no entities were selected this function returns.
                List<int> indexes = new List<int>();
                // Besides recording indexes, this clears each selected entity's Selected flag and
                // collects the nested block names of any selected references.
                for (int i = 0; i < Entities.Count; i++)
                {
                    Entity ent = Entities[i];
                    if (ent.Selected)
                    {
                        indexes.Add(i);
                        ent.Selected = false;
                        BlockReference aBlkRef = ent as BlockReference;
                        if (aBlkRef != null)
                        {
                            aBlkRef.GetBlocksNamesInternal(Blocks, blockNames, true);
                        }
                    }
                }

                if (indexes.Count == 0)
                    return null;

                Block newBlock = new Block(blockName, 0, 0, 0);

                // from descending index so that each time what's at the index at the left stays where it is.
                Blocks.Add(newBlock);
                // Removing in descending order keeps the lower indexes still to be visited valid.
                // With indexes [1, 3], removing 1 first would shift entity 3 to index 2. As a side
                // effect, the block receives the entities in reverse of their original order.
                for (int i = indexes.Count - 1; i >= 0; i--)
                {
                    int ind = indexes[i];
                    newBlock.Entities.Add(Entities[ind]);
                    // The NoDispose removal keeps the entity alive, since the new block now owns
                    // it.
                    Entities.RemoveAtNoDispose(ind);
                }

                blockNames.Add(blockName);
                // The reference starts at the origin. It is shifted to the block centre later, so
                // the grouped geometry does not move on screen.
                ret = new BlockReference(0, 0, 0, blockName);
                Entities.Add(ret);
            }

            // Maps each recentred block name to its bounding-box centre. Empty blocks get no
            // entry, so references to them are left untouched below.
            Dictionary<string, Point3D> dict = new Dictionary<string, Point3D>();
            Point3D translationForBlockReference = Point3D.Origin;
            foreach (string bName in blockNames)
            {
                Block block = Blocks[bName];
                Point3D min = Point3D.MinValue;
                Point3D max = Point3D.MaxValue;
                List<Point3D> minMaxToCheck = new List<Point3D>();

                if (block.Entities.Count != 0)
                {
                    foreach (Entity ent in block.Entities)
                    {
                        // Only visible entities on visible layers add their boxes, so hidden
                        // geometry does not move the centre. Entities whose BoxMin is null or
                        // Point3D.MinValue are skipped too.
                        if (ent.Visible && Layers[ent.LayerName].Visible)
                        {
                            if (ent.BoxMin != null && ent.BoxMin != Point3D.MinValue)
                            {
                                minMaxToCheck.Add(ent.BoxMin);
                                minMaxToCheck.Add(ent.BoxMax);
                            }
                        }
                    }

                    Utility.UpdateMinMax(null, minMaxToCheck, minMaxToCheck.Count, max, min);

                    // Calculates a point given max and min.
                    Point3D pt = Point3D.MidPoint(max, min);
                    // The centre of the target block is kept to shift the returned reference back
                    // by the same amount.
                    if (bName == blockName)
                        translationForBlockReference = pt;

                    dict.Add(bName, pt);
                    // Translates all the entities in the block to the origin with respect to the center of the block's bounding box.
                    foreach (Entity ent in block.Entities)
                    {
                        ent.Translate(-pt.X, -pt.Y, -pt.Z);
                    }
                }
            }

            // BlockReferences also have a translation, to shift them back to their orginal position.
            foreach (string bName in blockNames)
            {
                // For nested references to a recentred block, attribute insertion points are moved
                // by minus that block's centre, matching the shift of the block contents.
                foreach (Entity ent in Blocks[bName].Entities)
                {
                    if (ent as BlockReference != null)
                    {
                        BlockReference nestedBR = (BlockReference)ent;
                        if (nestedBR.Attributes.Count > 0 && dict.ContainsKey(nestedBR.BlockName))
                        {
                            Point3D translationPt = dict[nestedBR.BlockName];
                            foreach (KeyValuePair<string, AttributeReference> item in nestedBR.Attributes)
                            {
                                item.Value.InsertionPoint -= translationPt;
                            }
                        }
                    }
                }
            }

            // Each nested reference to a recentred block gets a translation by that block's centre
            // composed onto its transformation. With centre (5,2,1), contents moved by (-5,-2,-1)
            // are shown again at their original place.
            foreach (string bName in blockNames)
            {
                Block block = Blocks[bName];
                if (dict.ContainsKey(bName))
                {
                    foreach (Entity ent in block.Entities)
                    {
                        if (ent as BlockReference != null)
                        {
                            BlockReference nestedBR = (BlockReference)ent;
                            if (dict.ContainsKey(nestedBR.BlockName))
                            {
                                Point3D translationPt = dict[nestedBR.BlockName];
                                nestedBR.Transformation = nestedBR.Transformation * new Translation(translationPt.X, translationPt.Y, translationPt.Z);
                            }
                        }
                    }
                }
            }
            // Same compensation for the returned reference, using the centre recorded for the
            // target block.
            ret.Transformation = ret.Transformation * new Translation(translationForBlockReference.X, translationForBlockReference.Y, translationForBlockReference.Z);
            // Necessary so that the view does not change when adding a blockreference
            ret.RegenMode = regenType.CompileOnly;
            // Regeneration runs once, after all translations, so bounding boxes and graphics
            // reflect the moved geometry.
            Entities.Regen();
            if (entityAlreadyInWs)
            {
                // Undoes the temporary addition made in the existing-reference mode, without
                // disposing the caller's reference.
                Entities.RemoveNoDispose(ret);
            }
            return ret;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal MaterialKeyedCollection WorkspaceMaterials
        {
            get { return _documentData.Materials; } set { _documentData.Materials = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LayerKeyedCollection Layers { get { return _documentData.Layers; } set { _documentData.Layers = value; } }

        /// <summary>
        /// Does nothing when the name is unchanged. Otherwise it re-tags the helper entities the
        /// workspace draws itself: the manipulator, the six clipping-plane meshes, each viewport's
        /// view cube, origin symbol and coordinate system icon, and the sheet leader entities. A
        /// new kind of internal helper needs its own call here to follow a rename.
        /// </summary>
        internal void SetInternalLayerName(string internalElementsLayerName)
        {
            if (internalElementsLayerName == Document.internalElementsLayerName)
                return;

            Document.internalElementsLayerName = internalElementsLayerName;

            LayerKeyedCollection.UpdateEntitiesLayerName(ActiveManipulator.Entities, Document.internalElementsLayerName);
            LayerKeyedCollection.UpdateEntitiesLayerName(GetClippingPlane0().clippingPlaneMesh, Document.internalElementsLayerName);
            LayerKeyedCollection.UpdateEntitiesLayerName(GetClippingPlane1().clippingPlaneMesh, Document.internalElementsLayerName);
            LayerKeyedCollection.UpdateEntitiesLayerName(GetClippingPlane2().clippingPlaneMesh, Document.internalElementsLayerName);
            LayerKeyedCollection.UpdateEntitiesLayerName(GetClippingPlane3().clippingPlaneMesh, Document.internalElementsLayerName);
            LayerKeyedCollection.UpdateEntitiesLayerName(GetClippingPlane4().clippingPlaneMesh, Document.internalElementsLayerName);
            LayerKeyedCollection.UpdateEntitiesLayerName(GetClippingPlane5().clippingPlaneMesh, Document.internalElementsLayerName);

            foreach (Viewport vp in Viewports2)
            {
                ViewCubeIcon cubeIcon = vp.ViewCubeIcon;
                if (cubeIcon != null)
                {
                    LayerKeyedCollection.UpdateEntitiesLayerName(cubeIcon.Entities, Document.internalElementsLayerName);
                    LayerKeyedCollection.UpdateEntitiesLayerName(cubeIcon.GetInternalEntities(), Document.internalElementsLayerName);
                }

                OriginSymbol originSymbol = vp.OriginSymbol;
                if (originSymbol != null)
                {
                    LayerKeyedCollection.UpdateEntitiesLayerName(originSymbol.Entities, Document.internalElementsLayerName);
                }

                CoordinateSystemIcon coordinateSystemIcon = vp.CoordinateSystemIcon;
                if (coordinateSystemIcon != null)
                {
                    LayerKeyedCollection.UpdateEntitiesLayerName(coordinateSystemIcon.Entities, Document.internalElementsLayerName);
                }
            }

            LayerKeyedCollection.UpdateEntitiesLayerName(_sheetLeadersTail, Document.internalElementsLayerName);
            LayerKeyedCollection.UpdateEntitiesLayerName(_sheetLeaderedItems, Document.internalElementsLayerName);
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LineTypeKeyedCollection LineTypes { get { return _documentData.LineTypes; } set { _documentData.LineTypes = value; } }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public HatchPatternKeyedCollection HatchPatterns { get { return _documentData.HatchPatterns; } set { _documentData.HatchPatterns = value; } }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TextStyleKeyedCollection TextStyles { get { return _documentData.TextStyles; } set { _documentData.TextStyles = value; } }

        #endregion

        #region WorkUnit

        [Description("Occurs when the read/write progress has changed.")]
        [Category("Workspace")]
        public event WorkUnit.ProgressChangedEventHandler ProgressChanged;

        #endregion

        #region Design Mode

        /// <summary>
        /// Sealed, so derived workspaces cannot change how design mode is reported; it only returns
        /// the stored flag.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public sealed override bool IsDesignMode() { return _designMode; }

        #endregion

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string InstanceId { get; private set; }

        /// <summary>
        /// The instance id is copied first so the header and every later trace entry carry it.
        /// </summary>
        private void LogInstanceHeader()
        {
            InstanceId = _instanceInfo.InstanceId;
            Logger.Instance.WriteHeader();
            Logger.Instance.Info(InstanceId, BuildFullProductName(true, false));
        }

        /// <summary>
        /// The stored graphics data is disposed again in ReleaseGraphicsResources.
        /// </summary>
        internal virtual void CreateEntityGraphics()
        {
            entityGraphicsData = RenderContext.CreateEntityGraphicsData(this);
        }

        /// <summary>
        /// The (object state) signature matches System.Threading.TimerCallback. After the cached
        /// bitmap is disposed and cleared, the repaint request runs with no cache present.
        /// </summary>
        private void ResetCachedBitmap(object state)
        {
            if (_cachedBitmap != null)
            {
                _cachedBitmap.Dispose();
                _cachedBitmap = null;
            }
            Invalidate();
        }

        /// <summary>
        /// SetCurrentValue changes the value without replacing an existing WPF binding on
        /// AutoRefreshProperty. Every change reaches OnAutoRefreshChanged.
        /// </summary>
        public bool AutoRefresh
        {
            get { return (bool)GetValue(AutoRefreshProperty); }
            set { SetCurrentValue(AutoRefreshProperty, value); }
        }

        private static void OnAutoRefreshChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ApplyAutoRefresh((bool)e.NewValue);
        }

        /// <summary>
        /// A layout change updates viewports with layoutChanged set to true, then repaints.
        /// </summary>
        internal void OnLayoutChanged(object sender, UIRoutedEventArgs e)
        {
            UpdateViewports(true);
            Invalidate();
        }

        /// <summary>
        /// A suspended toolbar is ignored entirely. Background settings also refresh the viewports'
        /// layout state. Every other sender only recompiles UI elements, and a camera additionally
        /// readjusts the near and far planes before the repaint.
        /// </summary>
        internal void OnUserInterfaceElementChanged(object sender, UIRoutedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;
            if (toolBar != null && toolBar.IsSuspended())
                return;

            if (sender is BackgroundSettings)
                UpdateViewports(false);

            CompileUserInterfaceElements();

            if (sender is Camera)
                AdjustNearAndFarPlanes();

            Invalidate();
        }

        /// <summary>
        /// Each iteration overwrites result, so the return reflects only the last viewport. It is
        /// false when Viewports2 is null or empty.
        /// </summary>
        internal bool UpdateViewports(bool layoutChanged)
        {
            bool result = false;
            if (Viewports2 != null)
            {
                foreach (Viewport viewport in Viewports2)
                {
                    result = viewport.UpdateLayoutState(layoutChanged);
                }
            }
            return result;
        }

        /// <summary>
        /// Runs a routine from the loader's resource stream, selected by a key string, with this
        /// workspace as its only argument.
        /// </summary>
        private void InvokeStartupHook()
        {
            ResourceLoader.GetContext().Execute(ResourceLoader.GetResourceStream(), "qYSP5)#sO4", new object[] { this });
        }

        /// <summary>
        /// Logs nothing unless the gate evaluated from the resource stream returns true. Error and
        /// Warning pass the exception on, while Info and Verbose drop it. TraceLevel.Off, or any
        /// other level, logs nothing.
        /// </summary>
        internal static void LogByLevel(string message, TraceLevel level, Exception exception, object[] args)
        {
            if (!(bool)ResourceLoader.GetContext().Evaluate(ResourceLoader.GetResourceStream(), "qYRo#qu?Tm", null))
                return;

            switch (level)
            {
                case TraceLevel.Error:
                    Logger.Instance.Error(message, exception, args);
                    break;
                case TraceLevel.Warning:
                    Logger.Instance.Warn(message, exception, args);
                    break;
                case TraceLevel.Info:
                    Logger.Instance.Info(message, args);
                    break;
                case TraceLevel.Verbose:
                    Logger.Instance.Trace(message, args);
                    break;
            }
        }

        /// <summary>
        /// An empty serial number skips every check. An exception from the resource routine is
        /// recorded with SetErrorMessage and ends the method. After that, SetErrorFlag(false) runs
        /// when the license check fails, or when the evaluation check succeeds.
        /// </summary>
        private void ValidateLicense()
        {
            if (string.IsNullOrEmpty(devDept.LicenseManager.SerialNumber))
                return;

            try
            {
                ResourceLoader.GetContext().Execute(ResourceLoader.GetResourceStream(), "qYS>//H>YH", null);
            }
            catch (Exception ex)
            {
                SetErrorMessage(ex);
                return;
            }

            if (!_licenseValidator.Check())
            {
                SetErrorFlag(false);
                return;
            }

            if (_evaluationValidator.Check())
                SetErrorFlag(false);
        }

        /// <summary>
        /// Order matters here. The auxiliary resource and the full teardown in OnCursorsInitialized
        /// come before the base cleanup. The instance is then dropped from
        /// Utility.RuntimeInstances. ConcurrentBag has no removal, so the bag is rebuilt without
        /// the matching entry. When no entry matches, a trace is written first.
        /// </summary>
        internal override void DisposeResourcesCore(bool disposing)
        {
            Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984988226));
            if (disposing)
            {
                if (_auxiliaryResource != null)
                    _auxiliaryResource.Dispose();

                InvokeOnRenderThread(new VoidAction(OnCursorsInitialized));
            }

            base.DisposeResourcesCore(disposing);

            Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984988256));

            WeakReference<IWorkspaceInternal> instance = Utility.RuntimeInstances.FirstOrDefault(IsSameWorkspace);
            if (instance == null)
                Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984988164));

            Utility.RuntimeInstances = new ConcurrentBag<WeakReference<IWorkspaceInternal>>(Utility.RuntimeInstances.Except(new[] { instance }));
        }

        /// <summary>
        /// While the workspace is busy writing a file asynchronously, the callback goes to a new
        /// thread through the dispatcher's WaitThenInvoke, so the caller does not block. Otherwise
        /// it runs at once on the calling thread.
        /// </summary>
        private void InvokeOnRenderThread(VoidAction action)
        {
            ActionDispatcher dispatcher = new ActionDispatcher();
            dispatcher.Owner = this;
            dispatcher.Callback = action;

            if (IsBusy && IsWritingFileAsync)
            {
                new Thread(dispatcher.WaitThenInvoke).Start();
                return;
            }

            dispatcher.Callback();
        }

        /// <summary>
        /// Makes the render context current before anything graphic is disposed, so those objects
        /// are released against this workspace's context. The document is detached from the
        /// workspace and animation is stopped before the entities and viewports are destroyed.
        /// </summary>
        internal override void OnCursorsInitialized()
        {
            base.OnCursorsInitialized();

            _renderContext?.MakeCurrent();

            Document.SetWorkspace(null);

            StopAnimation(true);

            PrintJob.PrintPage -= OnPrintPage;
            PrintJob.Dispose();

            GetBoundingBoxSettings().Dispose();

            ParallelConveHull.Instance.Dispose(this);

            CloseBlocksToRoot(false, true);

            DisposeEntities();

            _renderCache?.Dispose();

            for (int i = 0; i < Viewports2.Count; i++)
                Viewports2[i].Dispose();

            // A running background job is cancelled and waited for through WorkCompletedSignal
            // before its signal and worker are disposed.
            if (backgroundWorker.IsBusy)
            {
                backgroundWorker.CancelAsync();
                WorkCompletedSignal.WaitOne();
            }

            if (WorkCompletedSignal != null)
            {
                WorkCompletedSignal.Dispose();
                WorkCompletedSignal = null;
            }

            // Handlers are detached before the worker is disposed, so no late event reaches a
            // torn-down workspace.
            backgroundWorker.DoWork -= _doWorkHandler;
            backgroundWorker.ProgressChanged -= _progressChangedHandler;
            backgroundWorker.RunWorkerCompleted -= _runWorkerCompletedHandler;
            backgroundWorker.Dispose();

            if (SnapshotBitmap != null)
                SnapshotBitmap.Dispose();
            if (TempBitmap != null)
                TempBitmap.Dispose();
            if (PreviewBitmap != null)
                PreviewBitmap.Dispose();
            if (CaptureBitmap != null)
                CaptureBitmap.Dispose();
            if (OverlayBitmap != null)
                OverlayBitmap.Dispose();

            // Fields are cleared even when already null, so no later code sees a disposed bitmap.
            SnapshotBitmap = null;
            TempBitmap = null;
            PreviewBitmap = null;
            CaptureBitmap = null;
            OverlayBitmap = null;

            if (_frameBuffer != null)
                _frameBuffer.Dispose();
            _frameBuffer = null;

            if (CameraMoveTimer != null)
                CameraMoveTimer.Dispose();

            FreeCursors();

            ReleaseUnmanagedResources();
        }

        /// <summary>
        /// Cursors in _systemCursors are shared and never disposed here; only custom cursors are.
        /// The ref parameter lets the caller's field be set to null.
        /// </summary>
        private void FreeCursor(ref Cursor cursor)
        {
            if (cursor == null)
                return;

            if (!_systemCursors.Contains(cursor))
                cursor?.Dispose();

            cursor = null;
        }

        protected override void FreeCursors()
        {
            FreeCursor(ref _customCursor1);
            FreeCursor(ref _customCursor2);
            FreeCursor(ref _customCursor3);
            FreeCursor(ref _customCursor4);
            FreeCursor(ref _customCursor5);

            if (CursorTypes != null)
            {
                foreach (KeyValuePair<cursorType, Cursor> pair in CursorTypes)
                {
                    Cursor cursor = pair.Value;
                    // A local copy is passed, so the dictionary entry keeps its reference until
                    // the Clear that follows.
                    FreeCursor(ref cursor);
                }
                CursorTypes.Clear();
            }

            base.FreeCursors();
        }

        private void ReleaseUnmanagedResources()
        {
            DetachInputHandlers();
        }

        internal bool IsGraphicsReady()
        {
            return _graphicsReady;
        }

        internal void SetGraphicsReady(bool value)
        {
            _graphicsReady = value;
        }

        /// <summary>
        /// Graphics resources are released through the same possibly deferred path as disposal, and
        /// only then are the timers and input hooks shut down.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984988367));
            InvokeOnRenderThread(new VoidAction(ReleaseGraphicsResources));
            ShutdownTimer();
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Stops the delay timer and unsubscribes it before disposing it, then removes the turbo
        /// delay handler and stops the host monitor. Input handlers are also detached here.
        /// ReleaseUnmanagedResources detaches them on the disposal path as well, so both shutdown
        /// routes cover input.
        /// </summary>
        private void ShutdownTimer()
        {
            _timerEnabled = false;

            if (_delayTimer != null)
            {
                _delayTimer.Stop();
                _delayTimer.Tick -= OnDelayTimerTick;
                _delayTimer.Dispose();
                _delayTimer = null;
            }

            Turbo.RemoveDelayHandler(OnTurboDelayTick);

            DetachInputHandlers();

            _hostMonitor?.Stop();
        }

        /// <summary>
        /// The ready flag is set before the null check, so it changes even when there is no
        /// context. Because _renderContext is nulled at the end, a second call returns early.
        /// </summary>
        internal virtual void ReleaseGraphicsResources()
        {
            SetGraphicsReady(true);

            if (_renderContext == null)
                return;

            _delayTimer?.Stop();

            // The context must be current while the GPU-side objects below are freed.
            _renderContext.MakeCurrent();

            GetBoundingBoxSettings().FreeGraphicsResources();
            ActiveManipulator.FreeGraphicsResources();

            foreach (ClippingPlane clippingPlane in ClippingPlanes)
                clippingPlane.Dispose();

            Document.FreeGraphicsResources();
            FreeCachedGraphicsResources();
            _tempEntities?.FreeGraphicsResources();

            for (int i = 0; i < Viewports2.Count; i++)
                Viewports2[i].FreeGraphicsResources();

            _frameBuffer?.Dispose();
            _renderCache?.FreeResources();
            objectManipulator.Dispose();
            entityGraphicsData?.Dispose();

            for (int i = 0; i < _drawBuffers.Length; i++)
                _drawBuffers[i].Dispose();

            GridLayer.Dispose();
            MagnifyingGlass.Dispose();
            ReleaseShaders();

            if (_backgroundImage != null)
            {
                _backgroundImage.Dispose();
                _backgroundImage = null;
            }
            if (_overlayTexture != null)
            {
                _overlayTexture.Dispose();
                _overlayTexture = null;
            }
            if (MosaicTextureBackup != null)
            {
                MosaicTextureBackup.Dispose();
                MosaicTextureBackup = null;
            }
            if (Environment != null)
            {
                Environment.Dispose();
                Environment = null;
            }
            if (_auxiliaryTexture != null)
            {
                _auxiliaryTexture.Dispose();
                _auxiliaryTexture = null;
            }

            // The context is disposed last, after everything that depended on it.
            _renderContext.Dispose();
            _renderContext = null;
        }

        /// <summary>
        /// Order: UI elements, entities, materials, then each viewport, each step traced.
        /// _renderContext is read directly at the end, so a context must exist before this runs.
        /// </summary>
        internal void InitializeGraphics()
        {
            Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984988395));
            CompileUserInterfaceElements();

            if (Entities != null)
            {
                Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984988341));
                Entities.InitializeGraphicsResources();
            }

            if (WorkspaceMaterials != null)
            {
                Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984988490));
                WorkspaceMaterials.InitializeGraphicsResources();
            }

            for (int i = 0; i < Viewports2.Count; i++)
            {
                Viewport viewport = Viewports2[i];
                Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984988442), viewport.GetLabel());
                viewport.InitializeGraphicsResources();
            }

            // Without multitexturing support, environment mapping is forced off in the rendered
            // display settings.
            if (!_renderContext.MultitexturingSupported)
                RenderedDisplaySettings.EnvironmentMapping = false;

            Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984988455));
        }

        /// <summary>
        /// A null context counts as invalid, with no call made on it.
        /// </summary>
        internal static bool IsContextValid(RenderContextBase renderContext)
        {
            return renderContext != null && renderContext.IsValid();
        }

        internal bool HasValidContext()
        {
            return IsContextValid(_renderContext);
        }

        /// <summary>
        /// Clears temporary entities, block entry names, flatten and convex hull data, open blocks
        /// and caches before emptying document data and disposing entities. Viewports are kept and
        /// only reset, and the paint error state is cleared last.
        /// </summary>
        public virtual void Clear()
        {
            if (_tempEntities != null)
                _tempEntities.Clear();

            _blockEntryNames = null;
            BlockEntries = null;

            ResetFlattenCache(true);

            ParallelConveHull.Instance.Dispose(this);

            CloseBlocksToRoot(false, true);

            ClearCaches();

            _documentData.Clear();

            DisposeEntities();

            for (int i = 0; i < Viewports.Count; i++)
                Viewports[i].ResetState();

            SetPaintErrorState(false);
        }
    }
}
