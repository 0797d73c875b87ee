using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        /// <summary>Returns the block being edited (or null if none).</summary>
        [Browsable(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public Block OpenBlock { get { return openBlockStack.Count > 0 ? openBlockStack.Peek().Block : null; } }

        /// <summary>
        /// Returns the accumulated parents transformation of <see cref="CurrentBlockReference"/>.
        /// <para/>Plugins that handle custom entities involved in the blocks traversal engine needs to apply this method against the transformations of such entities.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Transformation CurrentTransformation { get { return CurrentBlockReference?.AccumulatedParentsTransform; } }

        /// <summary>
        /// Returns the current block transformation inverse, or null if no block is opened.
        /// </summary>
        internal Transformation GetCurrentInverseTransformation()
        {
            if (CurrentTransformation != null)
            {
                // The inverse is cached after the first request, so every change of current level
                // must reset CurrentTransform to null, otherwise a stale inverse of the previous
                // level is returned.
                if (CurrentTransform == null)
                {
                    // Clone before Invert, because Invert works in place and would otherwise alter
                    // the accumulated transformation of the current reference.
                    CurrentTransform = (Transformation)CurrentTransformation.Clone();
                    CurrentTransform.Invert();
                }
                return CurrentTransform;
            }
            else
                return null;
        }

        public void OpenCurrentBlock(bool updateBoundingBox = true)
        {
            if (CurrentBlockReference != null)
            {
                // The camera is stored on the level being left, so CloseOpenBlock can restore
                // exactly this view after popping the new level.
                SaveView(out openBlockStack.Peek().Camera);

                // Blocks[...] throws or fails if the current reference names a block missing from
                // the collection; the new level starts with no current references.
                openBlockStack.Push(new OpenBlockData(Blocks[CurrentBlockReference.BlockName]));

                RefreshCameraTransformations();

                if (updateBoundingBox)
                    UpdateBoundingBox();
            }
        }

        public void CloseOpenBlock(bool updateBoundingBox = true)
        {
            // The root level is never popped, so OpenBlock and GetCurrentBlockReferencesData
            // always have a top entry to peek.
            if (IsOpenRootLevel)
                return;

            // Current references of the level being closed are exited first, while their level is
            // still on top, so their inserted helper blocks get removed.
            ExitAllBlockReferences(false);

            aoat = null;

            // Pop and dispose come before the peek so the restored camera is the one saved by
            // OpenCurrentBlock on the parent level.
            openBlockStack.Pop().Dispose();
            RestoreView(openBlockStack.Peek().Camera);

            RefreshCameraTransformations();

            if (updateBoundingBox)
                UpdateBoundingBox();
        }

        public void ResetOpenBlocks(bool updateBoundingBox = true)
        {
            CloseBlocksToRoot(updateBoundingBox, false);

            if (this is Design design)
                design.SketchManager.Exit(false);
        }

        private void CloseBlocksToRoot(bool updateBoundingBox, bool removeRootLevel)
        {
            // Stops at one entry so the root level is kept unless removeRootLevel asks for it;
            // each closed level restores its parent's camera in turn.
            while (openBlockStack.Count > 1)
            {
                ExitAllBlockReferences(false);
                openBlockStack.Pop().Dispose();
                RestoreView(openBlockStack.Peek().Camera);
            }

            if (openBlockStack.Count == 1)
            {
                ExitAllBlockReferences(false);
                if (removeRootLevel)
                    openBlockStack.Pop().Dispose();
            }

            if (updateBoundingBox)
                UpdateBoundingBox();
        }

        /// <summary>
        /// Sets the stack to the parent <see cref="BlockReference"/> provided and open the underling <see cref="Block"/>.
        /// <para>Every <see cref="BlockReference"/> of the stack is set as current starting from the last one you see in browsing the <see cref="Parents"/> property with the debugger view. This means that the stack must be provided with the order you see in that view.</para> 
        /// </summary>

        public void SetCurrentStack(Stack<BlockReference> parents, bool updateBoundingBox = true)
        {
            if (parents == null || parents.Count == 0)
                SetCurrent(null, updateBoundingBox);
            else
            {
                // Enumerating a Stack yields top first, so the reverse makes the bottom entry
                // become current first and each later reference nests inside the previous one.
                BlockReference[] parentsArray = parents.Reverse().ToArray();

                ExitAllBlockReferences(false);

                foreach (BlockReference blockReference in parentsArray)
                {
                    // The box is updated once after the loop rather than at every level.
                    SetCurrent(blockReference, false);
                }

                if (updateBoundingBox)
                    UpdateBoundingBox();
            }
        }

        /// <summary>
        /// Returns the full <see cref="Transformation"/> of the provided stack.
        /// </summary>
        public Transformation GetStackTransformation(Stack<BlockReference> parents)
        {
            Transformation stackTransformation = new Identity();
            foreach (BlockReference parent in parents)
            {
                // The stack enumerates from the top, so each outer parent transformation is
                // multiplied on the left; an empty stack yields the identity.
                stackTransformation = parent.GetFullTransformation(Blocks, null) * stackTransformation;
            }
            return stackTransformation;
        }

        public void SetCurrent(BlockReference blockReference, bool updateBoundingBox = true)
        {
            if (blockReference == null)
            {
                ExitAllBlockReferences(updateBoundingBox);
                return;
            }

            if (anxe != null)
                throw new EyeshotException("This method can't be invoked while visibility selection is enabled. Call SetAsCurrent method of the visibility selection control instead.");

            if (BlockEntries != null)
                throw new EyeshotException("This method can't be invoked while blocks are isolated.");

            if (blockReference is ParentBlockReference)
                throw new EyeshotException("This method can't receive a parent block reference. Try to call SetCurrentStack instead using " + blockReference.BlockName + " as target.");

            // Read before the push below, since the push would make the count non-zero.
            var isFirstCurrent = GetCurrentBlockReferencesData().Count == 0;

            // Generate unique name
            int increment = 0;
            BlockKeyedCollection mergedBlocks = GetMergedBlocks();
            string newBlockName;
            do
            {
                // The counter rises until the name is not used by any merged block, so repeated
                // nesting gets names ending in 0, 1, 2 and so on.
                newBlockName = "__EyeshotInternalBlock_" + increment++;
            } while (mergedBlocks.Contains(newBlockName));

            Block newBlock = new Block(newBlockName);

            newBlock.Entities.AddRange(Entities);
            // The search is by reference, not by Equals, so only this exact instance in the
            // current entity list is matched.
            int blockReferenceIndex = IndexOfEntity(newBlock.Entities, blockReference);

            if (blockReferenceIndex < 0)
                throw new EyeshotException("Entity is not part of the Blocks collection hierarchy");

            // On the first level there is no outer reference, so null is passed as the parent.
            blockReference.PropagateParentAttributes(isFirstCurrent ? null : GetCurrentBlockReferencesData().Peek().BlockReference, this);

            blockReference.Selected = false;
            // The reference is removed without disposal because it still belongs to its original
            // block and is kept in the pushed data.
            newBlock.Entities.RemoveAtNoDispose(blockReferenceIndex);

            if (!isFirstCurrent)
                newBlock.Entities.Add(GetCurrentBlockReferencesData().Peek().ParentSceneBlockReference);

            GetInsertedBlocks().Add(newBlock);

            // If there are different Parents the result is very different and we can't know what to do using the Workspace
            // So the idea here is to create a flat structure where the target blockref is in a new block and the old parent blockref is in that block.
            ParentBlockReference parentSceneBlockReference = new ParentBlockReference(0, 0, 0, newBlockName, 0);
            Layers.CheckAndFixDefaultLayerName(parentSceneBlockReference);

            if (!isFirstCurrent)
                CopyLineAttributes(GetCurrentBlockReferencesData().Peek(), parentSceneBlockReference);

            // This will be the new current.
            BlockReference turboParentSceneBlockReference = new BlockReference(CurrentTransformation, newBlockName);

            // Push before altering the transformation.
            GetCurrentBlockReferencesData().Push(new CurrentBlockRefData(blockReferenceIndex, blockReference, parentSceneBlockReference, turboParentSceneBlockReference));

            // The cached inverse belongs to the previous level and is rebuilt lazily by
            // GetCurrentInverseTransformation on the next request.
            CurrentTransform = null;

            // The clone keeps this inverse independent of the referenced transformation, which can
            // change later when the selected reference's own transformation is edited; the inverse
            // cancels the accumulated transform so the flattened scene stays in the original
            // coordinates.
            parentSceneBlockReference.Transformation = (Transformation)CurrentBlockReference.GetFullTransformation(Blocks, null).Clone(); // Need to use Clone() because the original one can be changed while changing the blockReference.Transformation (i.e. visibility selection).
            parentSceneBlockReference.Transformation.Invert();
            parentSceneBlockReference.RegenMode = regenType.RegenAndCompile;

            UpdateVisibleSelection();
            RefreshCameraTransformations();

            // The quick update uses GetMergedBlocks so the newly inserted helper block is found.
            parentSceneBlockReference.UpdateBoundingBoxQuick(new TraversalParams(this, GetMergedBlocks(), null));

            if (updateBoundingBox)
                UpdateBoundingBox();
        }


        internal void ResetToRootLevel()
        {
            CloseBlocksToRoot(false, true);
            // Reset leaves exactly one root entry, restoring the invariant that the stack is never
            // empty.
            openBlockStack.Push(new OpenBlockData(RootBlock));

            CurrentTransform = null;
        }

        /// <summary>
        /// When SetCurrent is invoked, a new Block (call it parentBlock) is created.
        /// This block contains a parent block reference (call it parentBlockReference,) that contains the blockreference and the previous parent. So that the drawing engine to draw anything.
        /// In the new Block, however, the previous parent branch is isolated and just added as is.
        /// In order to continue working with the old parent block, the parentBlockReference takes the line type and line weight of the old parent.
        /// </summary>
        private void CopyLineAttributes(CurrentBlockRefData oldPrbData, ParentBlockReference prb)
        {
            BlockReference oldPrb = oldPrbData.BlockReference;
            GfxAttributesRendered oldPrbAttributes = oldPrb.AccumulatedParentsAttributes;


            // Line type
            switch (oldPrb.LineTypeMethod)
            {
                case colorMethodType.byEntity:
                    prb.LineTypeName = oldPrb.LineTypeName;
                    prb.LineTypeMethod = colorMethodType.byEntity;
                    break;
                case colorMethodType.byParent:
                    prb.LineTypeMethod = colorMethodType.byParent;
                    break;
                default:
                    prb.LineTypeName = oldPrbAttributes.LineTypeName;
                    prb.LineTypeMethod = colorMethodType.byLayer;
                    break;
            }

            // Weight
            switch (oldPrb.LineWeightMethod)
            {
                case colorMethodType.byEntity:
                    prb.LineWeight = oldPrb.LineWeight;
                    prb.LineWeightMethod = colorMethodType.byEntity;
                    break;
                case colorMethodType.byParent:
                    prb.LineWeightMethod = colorMethodType.byParent;
                    break;
                default:
                    prb.LineWeight = oldPrbAttributes.LineWeight;
                    prb.LineWeightMethod = colorMethodType.byLayer;
                    break;
            }
        }

        internal Stack<CurrentBlockRefData> GetCurrentBlockReferencesData()
        {
            return openBlockStack.Peek().CurrentBlockReferencesData;
        }

        /// <summary>
        /// Returns an array of parent block references from current (included) to the root (excluded).
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Stack<BlockReference> Parents
        {
            get
            {
                Stack<BlockReference> parentBlockReferencesReverse = new Stack<BlockReference>();
                foreach (CurrentBlockRefData currentBlockRefData in GetCurrentBlockReferencesData())
                {
                    parentBlockReferencesReverse.Push(currentBlockRefData.BlockReference);
                }
                // The first stack receives items in reverse; constructing a new stack from it
                // reverses them again, so the result enumerates in the same order as the internal
                // data, current first.
                return new Stack<BlockReference>(parentBlockReferencesReverse);
            }
        }

        internal Stack<Block> GetOpenBlocksStack()
        {
            Stack<Block> openBlocks = new Stack<Block>();
            foreach (var item in openBlockStack)
            {
                openBlocks.Push(item.Block);
            }
            // Same double reversal as Parents: the returned stack enumerates from the innermost
            // open block out to the root.
            return new Stack<Block>(openBlocks);
        }

        public void SetParentAsCurrent(bool updateBoundingBox = true) { ExitCurrentBlockReference(updateBoundingBox); }

        internal void ExitCurrentBlockReference(bool updateBoundingBox)
        {
            if (GetCurrentBlockReferencesData().Count == 0)
                return;

            // Captured before the pop, so these are the entities of the level being exited; they
            // are deselected.
            var entList = CurrentBlock.Entities;

            // Selection reset
            for (int i = 0; i < entList.Count; i++)
                entList[i].Selected = false;

            // A running manipulator refers to the current level transformation and is cancelled
            // before that level is removed.
            CancelBackgroundWork();

            var currentBlockData = GetCurrentBlockReferencesData().Pop();

            CurrentTransform = null;
            RefreshCameraTransformations();

            Block originalBlock = Blocks[currentBlockData.BlockReference.BlockName];

            TraversalParams tp = new TraversalParams(this, null);

            foreach (Entity entity in originalBlock.Entities)
                entity.UpdateBoundingBox(tp);

            // The helper block inserted by SetCurrent is removed here; the data itself is disposed
            // only at the end, after the box update no longer needs it.
            GetInsertedBlocks().Remove(currentBlockData.ParentSceneBlockReference.BlockName);

            tp = new TraversalParams(this, null);


            foreach (Entity entity in CurrentBlock.Entities)
            {
                entity.UpdateBoundingBox(tp);
            }

            UpdateVisibleSelection();

            // A sketch opened at the exited level is closed and the open block regenerated so its
            // entities match the restored scene.
            if (this is Design design && design.SketchManager.Editing)
            {
                design.SketchManager.Exit(false);
                OpenBlock.Entities.Regen(null);
            }

            if (updateBoundingBox)
                UpdateBoundingBox();

            currentBlockData.Dispose();
        }


        private void CancelBackgroundWork()
        {
            if (ActiveManipulator.CanBeRemoved())
                ActiveManipulator.Cancel();
        }

        private void RefreshCameraTransformations()
        {
            if (ActiveManipulator.CanBeRemoved())
                ActiveManipulator.Cancel();

            for (int i = 0; i < Viewports2.Count; i++)
                Viewports2[i].Camera.SetSceneTransformation(CurrentTransformation);
        }

        /// <summary>
        /// If BlockReferences are found in the primary selection set, sets the first one as current.
        /// <para />If no BlockReference is found in the primary selection set, sets the parent as current.
        /// </summary>
        public void SetSelectionAsCurrent(bool updateBoundingBox = true)
        {
            bool isPrimarySelection = false;

            EntityList entityList = Entities;
            // The first selected entity that is a block reference wins; selected entities that are
            // not references only mark that a selection exists and change nothing.
            for (int i = 0; i < entityList.Count; i++)
                if (entityList[i].Selected)
                {
                    isPrimarySelection = true;
                    if (entityList[i] is BlockReference br)
                    {
                        SetCurrent(br, updateBoundingBox);
                        break;
                    }
                }

            // With nothing selected, all current references are exited.
            if (!isPrimarySelection)
                SetCurrent(null, updateBoundingBox);
        }

        private void ExitAllBlockReferences(bool updateBoundingBox)
        {
            while (GetCurrentBlockReferencesData().Count > 0)
                ExitCurrentBlockReference(false);

            if (updateBoundingBox)
                UpdateBoundingBox();

            UpdateVisibleSelection();
        }

        internal IList<Entity> GetVisibleEntityList()
        {
            // The helper parent reference is appended so the rest of the scene draws around the
            // current reference.
            if (GetCurrentBlockReferencesData().Count > 0)
                return new List<Entity>(Entities) { GetCurrentBlockReferencesData().Peek().ParentSceneBlockReference };

            return Entities;
        }

        private static int IndexOfEntity(IList<Entity> entityList, Entity entity)
        {
            for (int i = 0; i < entityList.Count; i++)
                if (entity == entityList[i])
                    return i;

            return -1;
        }

        internal BlockReference CreateParentBlockReference()
        {
            Block b = OpenBlock;

            Transformation t = new Translation(b.BasePoint.X, b.BasePoint.Y, b.BasePoint.Z);
            // When a scene transformation is active, the inverted camera transformation is applied
            // so the reference appears in the frame of the open block.
            t = GetActiveViewport().Camera.SceneTransformationInverted == null ? t : GetActiveViewport().Camera.SceneTransformationInverted * t;

            return new ParentBlockReference(t, b.Name) { LayerName = Layers.GetDefaultLayerName(), RegenMode = regenType.RegenAndCompile };
        }

        internal void ClearBlockConvexHulls(IReadOnlyList<Block> blocks, bool stop)
        {
            // The background hull computation is stopped first so it does not write a hull after
            // it was cleared.
            if (stop)
                ParallelConveHull.Instance.Stop();

            // Need to invalidate data because it could change
            foreach (Block block in blocks)
            {
                block.ConvexHull = null;
            }
        }

        internal void ClearOpenBlockConvexHulls()
        {
            ParallelConveHull.Instance.Stop();

            // Need to invalidate data because it could change
            foreach (Block block in GetOpenBlocksStack())
            {
                block.ConvexHull = null;
            }

            // The blocks behind current references are cleared too, since they are drawn through
            // the flattened helper blocks.
            if (CurrentBlockReference != null)
                foreach (BlockReference currentBlockReference in Parents)
                {
                    Blocks[currentBlockReference.BlockName].ConvexHull = null;
                }
        }

        internal void RefreshCurrentBlockReferences()
        {
            foreach (var currentBlock in openBlockStack)
            {
                foreach (var currentBlockRefData in currentBlock.CurrentBlockReferencesData)
                {
                    currentBlockRefData.InvalidateFastGeometry();
                }
            }

        }

        /// <summary>
        /// Gets a value indicating whether isolate is available.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsolateAvailable => !Document.isBoundingBoxDirty;

        /// <summary>
        /// Isolates the provided collection of blocks.
        /// <para/>This functionality works on quick/turbo mode.
        /// <para />Setting it to null will restore the model to normal.
        /// <para />When isolating blocks, the bounding box of the model changes dynamically every time the camera rotates / pans / zooms.
        /// </summary>
        /// <remarks>If you change the camera and isolate the blocks after a zoom/pan/rotate then the bounding box could be not updated yet. This method will throw an exception if this happens. You can use <see cref="IsolateAvailable"/> to know when the method can be invoked.</remarks>
        /// <param name="blocks">Collection of blocks to isolate.</param>
        public void IsolateBlocks(IReadOnlyCollection<Block> blocks)
        {
            // Passing null always succeeds, even with a dirty box, so isolation can be cleared at
            // any time.
            if (!IsolateAvailable && blocks != null)
                throw new EyeshotException("Bounding box is dirty. Isolate blocks after bounding box is updated again");

            ClearIsolation();

            if (blocks == null)
                return;

            // Checked after clearing, so a rejected call still leaves no isolation active.
            EnsureIsolationAllowed();

            anxe = blocks;
        }

        /// <summary>
        /// Isolates the provided collection of instances.
        /// <para/>This functionality works on quick/turbo mode.
        /// <para />Setting it to null will restore the model to normal.
        /// <para />When isolating blocks, the bounding box of the model changes dynamically every time the camera rotates / pans / zooms.
        /// </summary>
        /// <remarks>If you change the camera and isolate the blocks after a zoom/pan/rotate then the bounding box could be not updated yet. This method will throw an exception if this happens. You can use <see cref="IsolateAvailable"/> to know when the method can be invoked.</remarks>
        /// <param name="instances">Collection of the instances to provide to create that instance.</param>
        public void IsolateInstances(IReadOnlyList<Tuple<Stack<BlockReference>, Entity>> instances)
        {
            if (!IsolateAvailable&&instances!=null)
                throw new EyeshotException("Bounding box is dirty. Isolate blocks after bounding box is updated again");

            ClearIsolation();

            if (instances == null)
                return;

            EnsureIsolationAllowed();

            BlockEntries = new Tuple<Stack<BlockReference>, Entity>[instances.Count];
            for (int i = 0; i < instances.Count; i++)
            {
                var instance = instances[i];
                // The parent stacks are cloned so later changes to the caller's stacks do not
                // affect the isolation; a null stack means the entity lies at the root.
                var parentsToClone = instance.Item1 != null ? Geometry.Utility.CloneStack(instance.Item1) : new Stack<BlockReference>();
                BlockEntries[i] = new Tuple<Stack<BlockReference>, Entity>(parentsToClone, instance.Item2);
            }
        }

        /// <summary>
        /// Isolate selected instances using the selection set as what to show.
        /// </summary>
        /// <param name="instances">Selected items to isolate.</param>
        public void IsolateSelected(IReadOnlyList<SelectedItemBase> instances)
        {
            if (!IsolateAvailable && instances != null)
                throw new EyeshotException("Bounding box is dirty. Isolate blocks after bounding box is updated again");

            ClearIsolation();
   
            if (instances == null)
                return;

            EnsureIsolationAllowed();

            BlockEntries = new Tuple<Stack<BlockReference>, Entity>[instances.Count];
            for (int i = 0; i < instances.Count; i++)
            {
                var instance = instances[i];
                var parentsToClone = instance.Parents != null ? Geometry.Utility.CloneStack(instance.Parents) : new Stack<BlockReference>();
                BlockEntries[i] = new Tuple<Stack<BlockReference>, Entity>(parentsToClone, (Entity)instance.Item);
            }
        }

        private void ClearIsolation()
        {
            anxe = null;
            BlockEntries = null;
            ResetFlattenCache(true);
        }

        private void EnsureIsolationAllowed()
        {
            if (HasBlockParents())
                throw new EyeshotException("This operation is not allowed while dedicated alpha pass is enabled.");
        }

        /// <summary>
        /// Computes the bounding box
        /// </summary>
        public void UpdateBoundingBox()
        {
            UpdateBoundingBoxCore();
        }

        internal virtual void UpdateBoundingBoxCore()
        {
            ResetFlattenCache(true);

            ResetBatchSize();

            // First of all, the extents of the scene defined by property
            if (boundingBox.OverrideSceneExtents)
            {
                boundingBox.min = boundingBox.Min;
                boundingBox.max = boundingBox.Max;
            }
            else
            {
                Document.UpdateBoundingBox();
                boundingBox.min = OpenBlock.Entities.BoxMin;
                boundingBox.max = OpenBlock.Entities.BoxMax;
            }

            PreProcessEntities();

            // Zero entities skips the visual refinement update and the non-nested turbo
            // compilation below.
            int visibleCountInErs = OpenBlock.Entities.Count;

            Point3D min = boundingBox.min;
            Point3D max = boundingBox.max;

            double length = max.X - min.X;
            double width = max.Y - min.Y;
            double height = max.Z - min.Z;


            if (workspaceTarget != null)
            {
                workspaceTarget.MakeCurrent();

                if (Viewports2.Count > 0)
                {
                    // ComputeExtents takes width, height, length in Y, Z, X order of the box size.
                    GetBoundingBoxSettings().ComputeExtents(workspaceTarget, width, height, length, visibleCountInErs, max, GetActiveViewport(), Units);
                }
            }

            if (visibleCountInErs > 0 || boundingBox.OverrideSceneExtents)
                Document.UpdateVisualRefinementTolerance();


            if (GetCurrentBlockReferencesData().Count > 0)
            {
                // While a reference is current, every item counts as visible, so the turbo item
                // limit does not cut the flattened scene.
                Turbo.VisibleItemsCount = int.MaxValue;
            }
            else
                Turbo.VisibleItemsCount = Geometry.Utility.ComputeVisibleItemsCount(OpenBlock.Entities, Blocks, Layers);

            CreateDelayTimer();

            if (Turbo.Enabled)
            {
                Turbo.AddChangedHandler(OnTurboDelayTick);
                // A delay of zero means the default of 300 milliseconds is used.
                if (Turbo.DetailedDrawingDelay == 0)
                    anzd.Interval = 300;
                else
                    anzd.Interval = Turbo.DetailedDrawingDelay;

                if (GetCurrentBlockReferencesData().Count > 0)
                {
                    List<Entity> dataToAdd = new List<Entity>();
                    List<Entity> edgeData = new List<Entity>();
                    foreach (CurrentBlockRefData currentBlockRefData in GetCurrentBlockReferencesData())
                    {
                        // Fast geometry is compiled once per current level and reused until
                        // InvalidateFastGeometry clears it.
                        if (currentBlockRefData.Fast == null)
                            currentBlockRefData.Fast = CompileEntities(new Entity[] { currentBlockRefData.TurboParentSceneBlockReference }, out currentBlockRefData.EdgeFast);

                        dataToAdd.AddRange(currentBlockRefData.Fast);
                        edgeData.AddRange(currentBlockRefData.EdgeFast);
                    }
                    anym = dataToAdd;

                    anyn = edgeData.ToArray();
                }
                else if (visibleCountInErs > 0)
                {
                    aoat = null;

                    DisposeEntities();

                    anym = CompileEntities(OpenBlock.Entities, out anyn);
                }
            }
            else
            {
                anzd.Interval = 300;

                Turbo.RemoveChangedHandler(OnTurboDelayTick);

                DisposeEntities();
            }

            RenderEntities();

            // Apply the current zrange immediately or it could be set when it is need it
            // and flicker is observed.
            for (int i = 0; i < Viewports2.Count; i++)
            {
                var viewport = Viewports2[i];
                viewport.Camera.InvalidateZRange(true);

                foreach (var grid in viewport.Grids)
                    if (grid.AutoSize)
                        grid.Recompute = true;

                viewport.SetZRange(GetBoundingPoints(viewport));
            }

            UpdateVisibleSelection();

            // The dirty flag is cleared only after extents, turbo data and z ranges are all
            // refreshed, which lets IsolateAvailable report true.
            Document.isBoundingBoxDirty = false;

            IsBlockDirty = true;

            RaiseBoundingBoxChanged();
        }

        private void OnTurboDelayTick(object sender, EventArgs e)
        {
            if (Turbo.Enabled)
                anzd.Interval = Turbo.DetailedDrawingDelay == 0 ? 300 : Turbo.DetailedDrawingDelay;
        }

        /// <summary>Gets the deviation of the visual refinement version of tessellation.</summary>
        /// <returns>Deviation length.</returns>
        public double GetVisualRefinementDeviation()
        {
            return Document.GetVisualRefinementDeviation();
        }

        public void ProcessSemiTransparent()
        {
            if (!AccurateTransparency)
                throw new EyeshotException("To process semitransparent you need to set the Workspace.AccurateTransparency to true");

            // Scene size comes from the box diagonal of the entities, so the bounding box should
            // be current before this is called.
            SceneData = new PassRenderState(workspaceTarget, Entities.BoxSize.Diagonal);

            // Using global attributes because we need a default, we should always have it through the layer.
            var ga = new GfxAttributesColorAndMaterial(Document.DefaultColor, Layers, this) { EnvironmentIntensity = GetDefaultMaterial().Environment };

            // Alpha pass
            RenderEntities(Entities, Entities.Count, Blocks, null, null, ga, null);

            SceneData.Process(out ActiveSceneNode, out HoverSceneNode);
        }
    }
}
