using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using devDept.Geometry;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Translators;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using System.Reflection.Emit;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
        #region whCharDefs

        internal static void DrawOutlinedString(string text, Font font, Color textColor, Color outlineColor, float offset, System.Drawing.Graphics graphics, float x, float y)
        {
            // Draws the text with the outline brush at every point of a 3 x 3 grid with spacing
            // offset, then draws it in the text color at the centre. With offset 1 the copies span
            // x to x + 2 and the text sits at x + 1, leaving a ring about one unit wide.
            using (SolidBrush outlineBrush = new SolidBrush(outlineColor))
            using (SolidBrush textBrush = new SolidBrush(textColor))
            {
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                        graphics.DrawString(text, font, outlineBrush, x + i * offset, y + j * offset);
                }

                graphics.DrawString(text, font, textBrush, x + offset, y + offset);
            }
        }

        internal void SetFontSize(Font font, double size)
        {
        }

        #endregion

        /// <summary>Gets the number of allocated font definitions.</summary>
        /// <value>The number of font definitions of the document.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int AllocatedCharDefs => Document.fontDefs.Count;

        /// <summary>Gets a value indicating whether this instance is open root level.</summary>
        /// <value>Returns <c>true</c> if the root level block is set as current when the navigation stack for editing block is empty; otherwise <c>false</c>.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsOpenRootLevel => OpenBlocks.Count == 1;

        /// <summary>The current block reference.</summary>
        /// <value>The current block reference.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BlockReference CurrentBlockReference => (OpenBlocks.Count > 0 && GetCurrentBlockReferencesData().Count > 0) && !IsBlockEditing ? GetCurrentBlockReferencesData().Peek().BlockReference : null;

        /// <summary>Gets the block corresponding to the CurrentBlockReference or to the OpenBlock if CurrentBlockReference is <c>null</c>.</summary>
        /// <value>The block corresponding to the CurrentBlockReference or to the OpenBlock if CurrentBlockReference is <c>null</c>.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Block CurrentBlock => CurrentBlockReference != null ? Blocks[CurrentBlockReference.BlockName] : OpenBlock;

        /// <summary>Currently open block.</summary>
        /// <value>The open block.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Block OpenBlock
        {
            // Null when no block is open.
            get
            {
                return OpenBlocks.Count > 0 ? OpenBlocks.Peek().Block : null;
            }
        }

        /// <summary>Transformation of the CurrentBlockReference or null in case we are at the root level.</summary>
        /// <value>The current transformation.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Transformation CurrentTransformation => CurrentBlockReference?.AccumulatedParentsTransform;

        internal Transformation GetInverseCurrentTransformation()
        {
            if (CurrentTransformation != null)
            {
                // The cache is valid only for the current block reference; every change of editing
                // level sets it to null.
                if (inverseTransformationCache == null)
                {
                    inverseTransformationCache = (Transformation)CurrentTransformation.Clone();
                    inverseTransformationCache.Invert();
                }

                return inverseTransformationCache;
            }

            return null;
        }

        /// <summary>Opens the current block reference.</summary>
        /// <param name="updateBoundingBox">If <c>true</c>, current box is updated. Default value is <c>true</c>.</param>
        public void OpenCurrentBlock(bool updateBoundingBox = true)
        {
            if (CurrentBlockReference != null)
            {
                // The camera is stored in the level being left, before the push, so CloseOpenBlock
                // can restore it after popping.
                SaveView(out OpenBlocks.Peek().Camera);

                OpenBlocks.Push(new OpenBlockData(Blocks[CurrentBlockReference.BlockName]));

                // Uses the transformation of the newly pushed level, not of the reference that was
                // opened.
                ApplyCurrentTransformationToViewports();

                if (updateBoundingBox)
                    UpdateBoundingBox();
            }
        }

        /// <summary>Closes the current block.</summary>
        /// <param name="updateBoundingBox">If <c>true</c>, current box is updated. Default value is <c>true</c>.</param>
        public void CloseOpenBlock(bool updateBoundingBox = true)
        {
            // Requires at least one open block; with none, the Peek calls below throw on the empty
            // stack.
            if (IsOpenRootLevel)
                return;

            // Must run before the pop, because GetCurrentBlockReferencesData reads the top open
            // level.
            ExitAllBlockReferences(false);

            OpenBlocks.Pop().Dispose();

            RestoreView(OpenBlocks.Peek().Camera);

            ApplyCurrentTransformationToViewports();

            if (updateBoundingBox)
                UpdateBoundingBox();
        }

        /// <summary>Closes the current block and all its parent blocks to return to the root level.</summary>
        /// <param name="updateBoundingBox">If <c>true</c>, current box is updated. Default value is <c>true</c>.</param>
        public void ResetOpenBlocks(bool updateBoundingBox = true)
        {
            CloseBlocksToRoot(updateBoundingBox, false);

            if (this is Design design)
                if (design.CurrentSketch != null)
                    design.CurrentSketch.Exit(true);
        }

        private void CloseBlocksToRoot(bool updateBoundingBox, bool closeRoot)
        {
            while (OpenBlocks.Count > 1)
            {
                ExitAllBlockReferences(false);

                OpenBlocks.Pop().Dispose();

                RestoreView(OpenBlocks.Peek().Camera);
            }

            // With no open block at all nothing is exited or popped. Only OpenRootBlock passes
            // closeRoot = true, and it then pushes a new root level.
            if (OpenBlocks.Count == 1)
            {
                ExitAllBlockReferences(false);

                if (closeRoot)
                    OpenBlocks.Pop().Dispose();
            }

            if (updateBoundingBox)
                UpdateBoundingBox();
        }

		/// <summary>Sets the current stack ( parents list enumeration go from last to first).</summary>
		/// <param name="parents">The list of all parents.</param>
		/// <param name="updateBoundingBox">If <c>true</c>, current box is updated. Default value is <c>true</c>.</param>
		public void SetCurrentStack(Stack<BlockReference> parents, bool updateBoundingBox = true)
		{
			// A null or empty stack exits every entered block reference.
			if (parents == null || parents.Count == 0)
			{
				SetCurrent(null, updateBoundingBox);
				return;
			}

            // parents are reversed
            var reversedHierarchy = parents.Reverse().ToArray();
            int i = reversedHierarchy.Length - 1;

            ExitAllBlockReferences(false);

            foreach (var item in reversedHierarchy)
            {
                SetCurrent(item, false);
                i--;
            }

            if (updateBoundingBox)
                UpdateBoundingBox();
		}

        /// <summary>Gets the accumulated transformation of a stack of block references.</summary>
        /// <param name="parents">Stack of block references, each one with its own transform.</param>
        /// <returns>The resulting transformation of a stack of block references.</returns>
        public Transformation GetStackTransformation(Stack<BlockReference> parents)
		{
			Transformation res = new Identity();

			foreach (BlockReference br in parents)
				res = br.GetFullTransformation(Blocks) * res;

			return res;
		}

        /// <summary>Sets a block reference as the current one. All other entities become unselectable.</summary>
        /// <param name="blockReference">Reference to the block all the new entities are put into.</param>
        /// <param name="updateBoundingBox">If <c>true</c>, current box is updated. Default value is <c>true</c>.</param>
        /// <remarks>
        /// If the block reference is null, all the current block references are exited.
        /// </remarks>
        public void SetCurrent(BlockReference blockReference, bool updateBoundingBox = true)
        {
            if (blockReference == null)
            {
                ExitAllBlockReferences(updateBoundingBox);
                return;
            }

            if (isolatedBlockNames != null)
                throw new EyeshotException("Cannot change the editing level while in isolate mode");
            if (blockPathPairs != null)
                throw new EyeshotException("Cannot change the editing level while in isolate mode");

			if (blockReference is ParentBlockReference)
				throw new EyeshotException("An instance of " + blockReference.BlockName + " cannot be used to call setCurrent");

            bool isParentRoot = GetCurrentBlockReferencesData().Count == 0;

            int uniqueBlockIndex = 0;
            string uniqueBlockName;
            BlockKeyedCollection allBlocks = GetAllBlocks();
            // Tries "_CurrentBlockIdx0", "_CurrentBlockIdx1" and so on, keeping the first name not
            // already in GetAllBlocks, so the scene block never replaces an existing block.
            do {uniqueBlockName = "_CurrentBlockIdx" + uniqueBlockIndex++;}
            while (allBlocks.Contains(uniqueBlockName));

            var movingBlock = new Block(uniqueBlockName);
			// The scene block holds every entity of the current level except the entered
			// reference. Its ParentBlockReference, given the inverse of the entered reference's
			// full transform, draws the rest of the model in the entered block's coordinates.
			movingBlock.Entities.AddRange(Entities);

			//search for the reference to remove
			int blockReferenceIndex = IndexOfEntity(movingBlock.Entities, blockReference);
			if (blockReferenceIndex < 0)
				throw new EyeshotException("The block reference is not present in the root");

            blockReference.PropagateParentAttributes(isParentRoot ? null : GetCurrentBlockReferencesData().Peek().BlockReference, this);
			blockReference.Selected = false;

			// RemoveAtNoDispose keeps the entered reference alive: it stays on the data stack as
			// the level being edited.
			movingBlock.Entities.RemoveAtNoDispose(blockReferenceIndex);


			//Here we add the reference to itself because if the root level reference has been removed from the root block
			// then we need to add it to current block otherwise cachePolylines and camera would not be used correctly
			if (isParentRoot == false)
			{
				movingBlock.Entities.Add( GetCurrentBlockReferencesData().Peek().ParentSceneBlockReference );
			}

			Blocks2.Add(movingBlock);

            ParentBlockReference referenceToMovingBlock = new ParentBlockReference(0, 0, 0, uniqueBlockName);

			Layers.CheckAndFixDefaultLayerName(referenceToMovingBlock);

            if (isParentRoot == false)
                 CopyParentAttributes(GetCurrentBlockReferencesData().Peek(), referenceToMovingBlock);

            // Must precede the transform setup below, because CurrentBlockReference reads the top
            // of this stack; isParentRoot was computed before the push.
            GetCurrentBlockReferencesData().Push(new CurrentBlockRefData(blockReferenceIndex, blockReference, referenceToMovingBlock));

            // Any cached inverse belongs to the previous level and must be rebuilt on the next
            // request.
            inverseTransformationCache = null;

            referenceToMovingBlock.Transformation = (Transformation)CurrentBlockReference.GetFullTransformation(Blocks).Clone();
            referenceToMovingBlock.Transformation.Invert();
            referenceToMovingBlock.RegenMode = regenType.RegenAndCompile;

            UpdateVisibleSelection();

            ApplyCurrentTransformationToViewports();

            // Runs after Blocks2.Add so the traversal can resolve the new scene block by name.
            referenceToMovingBlock.UpdateBoundingBoxQuick(new TraversalParams(this, GetAllBlocks()));

            if (updateBoundingBox)
                UpdateBoundingBox();
        }

        /// <summary>Updates block setup to show the Root block.</summary>
        internal void OpenRootBlock()
        {
            CloseBlocksToRoot(false, true);

            OpenBlocks.Push(new OpenBlockData(RootBlock));

            inverseTransformationCache = null;
        }

        private void CopyParentAttributes(CurrentBlockRefData prevData, ParentBlockReference newParentBlockReference)
        {
            var oldParentBlockReference = prevData.BlockReference;
            var currentAttributes = oldParentBlockReference.AccumulatedParentsAttributes;
            // Line type and line weight follow the same rule. byEntity copies the value, byLayer
            // leaves it to the layer, and any other method takes the parents' accumulated value
            // and marks it byParent.
            switch (oldParentBlockReference.LineTypeMethod)
            {
                case colorMethodType.byEntity:
                    newParentBlockReference.LineTypeName = oldParentBlockReference.LineTypeName;
                    newParentBlockReference.LineTypeMethod = colorMethodType.byEntity;
                    break;

                case colorMethodType.byLayer:
                    newParentBlockReference.LineTypeMethod = colorMethodType.byLayer;
                    break;

                default:
                    newParentBlockReference.LineTypeName = currentAttributes.LineTypeName;
                    newParentBlockReference.LineTypeMethod = colorMethodType.byParent;
                    break;
            }

            switch (oldParentBlockReference.LineWeightMethod)
            {
                case colorMethodType.byEntity:
                    newParentBlockReference.LineWeight = oldParentBlockReference.LineWeight;
                    newParentBlockReference.LineWeightMethod = colorMethodType.byEntity;
                    break;

                case colorMethodType.byLayer:
                    newParentBlockReference.LineWeightMethod = colorMethodType.byLayer;
                    break;

                default:
                    newParentBlockReference.LineWeight = currentAttributes.LineWeight;
                    newParentBlockReference.LineWeightMethod = colorMethodType.byParent;
                    break;
            }
        }

        internal Stack<CurrentBlockRefData> GetCurrentBlockReferencesData()
        {
            return OpenBlocks.Peek().CurrentBlockReferencesData;
        }

        /// <summary>Stack of parents of the current block. Parents are ordered from the closest to the farthest. Each block reference has its own transformation and the sum all together defines the final scene transformation.</summary>
        /// <value>Gets the parents of the current block in a stack.
        /// Bottom of the stack is the <i>root level</i>. Top of the stack is the <i>closer block reference</i></value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Stack<BlockReference> Parents
        {
            get
            {
                // Enumerating the data stack yields the closest reference first, and pushing
                // reverses that. Building the result from that stack reverses it again, so the
                // closest reference is back on top.
                Stack<BlockReference> blRefsStack = new Stack<BlockReference>();
                foreach (var item in GetCurrentBlockReferencesData())
                    blRefsStack.Push(item.BlockReference);
                return new Stack<BlockReference>(blRefsStack);
            }
        }

        internal Stack<Block> GetOpenBlocksStack()
        {
            // Same double reversal as Parents: the innermost open block ends on top.
            Stack<Block> parentsStack = new Stack<Block>();
            foreach (var item in OpenBlocks)
                parentsStack.Push(item.Block);
            return new Stack<Block>(parentsStack);
        }

        /// <summary>Sets as current the parents of the current block reference.</summary>
        /// <param name="updateBoundingBox">If <c>true</c>, current box is updated. Default value is <c>true</c>.</param>
        public void SetParentAsCurrent(bool updateBoundingBox = true)
        {
            ExitCurrentBlockReference(updateBoundingBox);
        }

        internal void ExitCurrentBlockReference(bool updateBoundingBox)
        {
            if (GetCurrentBlockReferencesData().Count == 0)
				return;

            // deselects the entities of the level being left
            EntityList entities = CurrentBlock.Entities;
            for (int i = 0; i < entities.Count; i++)
                entities[i].Selected = false;

            CancelRegeneration();

            CurrentBlockRefData previousParentData = GetCurrentBlockReferencesData().Pop();

            inverseTransformationCache = null;

            // The parent level's transformation must be active before the bounding boxes below are
            // recomputed.
            ApplyCurrentTransformationToViewports();

            Block regeneratedBlock = Blocks[previousParentData.BlockReference.BlockName];

            //update entities bounding box;
            TraversalParams paramsUpdateBoundingBox = new TraversalParams(this);
            foreach (Entity item in regeneratedBlock.Entities)
                item.UpdateBoundingBox(paramsUpdateBoundingBox);

            // The scene block is removed only after the entered block's entities have been
            // updated.
            Blocks2.Remove(previousParentData.ParentSceneBlockReference.BlockName);

            //update current entities bounding box with the transform
            paramsUpdateBoundingBox = new TraversalParams(this);
            foreach (Entity item in CurrentBlock.Entities)
                item.UpdateBoundingBox(paramsUpdateBoundingBox);

            UpdateVisibleSelection();

            if (this is Design design)
                if (design.CurrentSketch != null)
                {
                    design.CurrentSketch.Exit(true);
                    OpenBlock.Entities.Regen(null);
                }

            if (updateBoundingBox)
                UpdateBoundingBox();

            // Disposed last, after its block reference and scene block name have been used.
            previousParentData.Dispose();
        }

        private void CancelRegeneration()
        {
            if (Manipulator.IsActive())
                Manipulator.Cancel();
        }

        private void ApplyCurrentTransformationToViewports()
        {            
            // Any active manipulator is cancelled, because its placement is tied to the scene
            // transformation about to change. At the root level CurrentTransformation is null and
            // null is passed.
            if (Manipulator.IsActive())
                Manipulator.Cancel();

            for (int i = 0; i < Viewports.Count; i++)
                Viewports[i].Camera.SetSceneTransformation(CurrentTransformation);
        }

        /// <summary>Sets the selected entity as current.</summary>
        /// <param name="updateBoundingBox">If <c>true</c>, current box is updated. Default value is <c>true</c>.</param>
        public void SetSelectionAsCurrent(bool updateBoundingBox = true)
        {
            bool thereIsSelection = false;
            EntityList entities = Entities;
            // Only the first selected block reference is entered. If the selection contains no
            // block reference, nothing changes; with no selection every level is exited.
            for (int i = 0; i < entities.Count; i++)
            {
                if (entities[i].Selected)
                {
                    thereIsSelection = true;
                    if (entities[i] is BlockReference br)
                    {
                        SetCurrent(br, updateBoundingBox);
                        break;
                    }
                }
            }

            if (!thereIsSelection)
                SetCurrent(null, updateBoundingBox);
        }

        private void ExitAllBlockReferences(bool updateBoundingBox)
        {
            // Each exit skips the bounding box update, so the whole unwind costs a single update
            // at the end.
            while (GetCurrentBlockReferencesData().Count > 0)
            {
                ExitCurrentBlockReference(false);
            }

            if(updateBoundingBox)
                UpdateBoundingBox();
            UpdateVisibleSelection();
        }

        internal IList<Entity> GetEntitiesForDisplay()
        {
            // While nested, a new list with the scene block reference appended is returned; at the
            // root level the live collection itself is returned.
            if (GetCurrentBlockReferencesData().Count > 0)
                return new List<Entity>(Entities) { GetCurrentBlockReferencesData().Peek().ParentSceneBlockReference };

            return Entities;
        }

        /// <summary>See IndexOf() on IList.</summary>
        /// <exclude />
        private static int IndexOfEntity(IList<Entity> list, Entity item)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (item == list[i])
                    return i;
            }
            // -1 means not found; SetCurrent turns that into an exception.
            return -1;
        }

        internal BlockReference CreateOpenBlockReference()
        {
            Block gridBlock = OpenBlock;
            Transformation transform = new Translation(gridBlock.BasePoint.X, gridBlock.BasePoint.Y, gridBlock.BasePoint.Z);
            // The translation to the base point is combined with the inverse scene transformation
            // when the active camera has one.
            transform = ActiveViewport().Camera.SceneTransformationInverted == null ? transform : ActiveViewport().Camera.SceneTransformationInverted * transform;

            return new ParentBlockReference(transform, gridBlock.Name)
            {
                LayerName = Layers.GetDefaultLayerName(),
                RegenMode = regenType.RegenAndCompile
            };
        }

        internal void ClearConvexHulls(IReadOnlyList<Block> blocks, bool removeHull)
        {
            if (removeHull)
                ParallelConveHull.Instance.Stop();

            for (int i = 0; i < blocks.Count; i++)
            {
                blocks[i].ConvexHull = null;
            }
        }

        internal void ClearAllConvexHulls()
        {
            ParallelConveHull.Instance.Stop();

            var stackOfBlock = GetOpenBlocksStack();
            foreach (Block item in stackOfBlock)
                item.ConvexHull = null;

            if (CurrentBlockReference != null)
            {
                foreach (BlockReference item in Parents)
                    Blocks[item.BlockName].ConvexHull = null;
            }
        }

        /// <summary>Isolates the given blocks.</summary>
        /// <param name="blocks">List of blocks to be isolated</param>
        public void IsolateBlocks(IReadOnlyCollection<Block> blocks)
        {
            // Isolation is cleared before any check, so passing null just ends isolation, and a
            // throw from ThrowIfIsolated leaves isolation already cleared.
            ResetIsolation();

            if (blocks == null)
                return;

            ThrowIfIsolated();

            isolatedBlockNames = (from block in blocks
                                  select block.Name).ToArray();
        }

        /// <summary>Isolates the given instances.</summary>
        /// <param name="instances">List of block references to be isolated</param>
        public void IsolateInstances(IReadOnlyList<Tuple<Stack<BlockReference>, Entity>> instances)
        {
            ResetIsolation();

            if (instances == null)
                return;

            ThrowIfIsolated();

            blockPathPairs = new Tuple<Stack<BlockReference>, Entity>[instances.Count];
            for (int i = 0; i < instances.Count; i++)
            {
                Tuple<Stack<BlockReference>, Entity> instance = instances[i];
                // A null path becomes an empty stack, the same as Parents at the root level.
                var stackRefsClone = instance.Item1 != null ? Geometry.Utility.CloneStack(instance.Item1) : new Stack<BlockReference>();
                blockPathPairs[i] = new Tuple<Stack<BlockReference>, Entity>(stackRefsClone, instance.Item2);
            }
        }

        /// <summary>Isolates the selected instances.</summary>
        /// <param name="instances">List of selected blocks references to be isolated</param>
        public void IsolateSelected(IReadOnlyList<SelectedItemBase> instances)
        {
            ResetIsolation();

            if (instances == null)
                return;

            ThrowIfIsolated();

            blockPathPairs = new Tuple<Stack<BlockReference>, Entity>[instances.Count];
            for (int i = 0; i < instances.Count; i++)
            {
                var instance = instances[i];
                // Same rule as IsolateInstances: a missing parents path becomes an empty stack.
                var stackRefsClone = instance.Parents != null ? Geometry.Utility.CloneStack(instance.Parents) : new Stack<BlockReference>();
                blockPathPairs[i] = new Tuple<Stack<BlockReference>, Entity>(stackRefsClone, (Entity)instance.Item);
            }
        }

        private void ResetIsolation()
        {
            isolatedBlockNames = null;
            blockPathPairs = null;

            ClearCaches(true);
            UpdateVisibleSelection();            
        }

        private bool IsIsolated()
        {
            return isolatedBlockNames != null || blockPathPairs != null;
        }

        private void ThrowIfIsolated()
        {
            // The check is on frozen entities, not on the isolation fields.
            if (HasFrozenEntities())
                throw new EyeshotException("Cannot change isolate entities while OutputMode is se to Visible");
        }

        /// <summary>Updates bounding box and recalculates scene size.</summary>
        public void UpdateBoundingBox()
        {
            UpdateBoundingBoxCore();
        }

        internal virtual void UpdateBoundingBoxCore()
        {
            ClearCaches(true);
            ResetBatchSizing();

            // With overridden extents the user's Min and Max are used unchanged and SceneOffset
            // keeps its previous value.
            if (BoundingBoxOptions.OverrideSceneExtents)
            {
                BoundingBoxOptions.SceneMin = BoundingBoxOptions.Min;
                BoundingBoxOptions.SceneMax = BoundingBoxOptions.Max;
            }
            else
            {
                // The document boxes must be refreshed before the open block's extents are read.
                // Scene extents are those of the open block, whatever reference is being edited.
                Document.UpdateBoundingBox();
                BoundingBoxOptions.SceneMin = OpenBlock.Entities.BoxMin;
                BoundingBoxOptions.SceneMax = OpenBlock.Entities.BoxMax;
                BoundingBoxOptions.SceneOffset = OpenBlock.Entities.BoxOffset;
            }

            PrepareSilhouettesAndTransparency();
            UpdateBoundingBoxDisplay();
            EnsureRefreshTimer();

            BoundingBoxUpdated = true;
            for (int i = 0; i < Viewports.Count; i++)
            {
                Viewport vp = Viewports[i];

                // Each viewport needs a new depth range, auto-sized grids and near and far plane
                // corners for the new extents.
                vp.Camera.InvalidateZRange(true);

                if (vp.Grids.Count > 0)
                {
                    foreach (Grid g in vp.Grids)
                    {
                        if (g.AutoSize)
                            g.Recompute = true;
                    }
                }

                vp.UpdateNearFarPlaneCorners(GetNearFarPlaneCorners(vp));
            }

            UpdateVisibleSelection();

            // The flags are set only once every viewport has been updated, just before the event
            // is raised.
            Document.isBoundingBoxDirty = false;
            boundingBoxReady = true;
            RaiseBoundingBoxChanged();
        }

        private void UpdateBoundingBoxDisplay()
        {
            Point3D max, min;
            double ww;
            linearUnitsType? unitsBB;

            int nbrEntities = OpenBlock.Entities.Count;
            min = BoundingBoxOptions.SceneMin;
            max = BoundingBoxOptions.SceneMax;

            double lengthX = max.X - min.X;
            double lengthY = max.Y - min.Y;
            double lengthZ = max.Z - min.Z;

            // With no render context or no viewports the display geometry is left as it was.
            if (ActiveRenderContext != null)
            {
                ActiveRenderContext.MakeCurrent();

                if (Viewports.Count > 0)
                {
                    unitsBB = BoundingBoxConfig.Units;
                    // Lengths are converted from LinearUnits to the box's display units. A factor
                    // of 0.001 turns a 2000-unit side into 2; with no display units set the factor
                    // is 1.
                    if (unitsBB.HasValue)
                        ww = Geometry.Utility.GetLinearUnitsConversionFactor(LinearUnits, unitsBB.Value);
                    else
                        ww = 1.0;

                    BoundingBoxConfig.UpdateGeometry(ActiveRenderContext, lengthY * ww, lengthZ * ww, lengthX * ww, nbrEntities, max, ActiveViewport(), BoundingBoxConfig.Units ?? LinearUnits);
                }
            }
        }

        /// <summary>Gets VisualRefinement.</summary>
        public RegenParams GetVisualRefinement()
        {
            return Document.GetVisualRefinement();
        }

        #region insertedSemiTransparentStuff

        /// <summary>Processes semi-transparent entities.</summary>
        public void ProcessSemiTransparent()
        {
            // Depth-peeled transparency is only built when AccurateTransparency is enabled.
            if (AccurateTransparency == false)
                throw new EyeshotException("The workspace's AccurateTransparency property is set to false");

            // The store is sized by the diagonal of the entities' bounding box, so the box should
            // be current before this call.
            DataStore = new ModelStore(ActiveRenderContext, Entities.BoxSize.Diagonal);

            GfxAttributesColorAndMaterial materialTreeAttributes = new GfxAttributesColorAndMaterial(Document.DefaultColor, Layers, this) { EnvironmentIntensity = DefaultMaterial.Environment };
            RenderEntities(Entities, Entities.Count, Blocks, null, null, materialTreeAttributes, null);

            // Rendering must fill the store before it can be split into front and back batches.
            DataStore.SplitBatches(out FrontBatch, out BackBatch);
        }

        #endregion
    }
}
