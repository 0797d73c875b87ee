/*
 * Keeps track of which block the workspace is editing and which block references were entered to
 * reach it. It also handles display isolation, recomputing the scene extents, and building the
 * sorted triangle set used for accurate transparency. OpenBlockStack holds one OpenBlockData per
 * opened block, and the top entry carries its own stack of CurrentBlockRefData, one for each block
 * reference entered inside that block. ExitBlockReference pops one reference level and re-derives
 * the affected bounding boxes before re-syncing every viewport camera. The isolation methods
 * always clear the previous SceneNames/BlockStacks state before storing new state.
 * ProcessSemiTransparent feeds a new BspRenderer by walking entities recursively through
 * AddEntitiesToTransparency.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

using devDept.Geometry;
using devDept.Eyeshot.Entities;
using Region = devDept.Eyeshot.Entities.Region;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    partial class Workspace
    {
        /// <summary>
        /// Closes down to root level, then pushes the root block as the only open block. Its
        /// reference stack starts empty, and the cached scene transformation is reset.
        /// </summary>
        internal void OpenRootBlock()
        {
            CloseToRootLevel(false, true);
            OpenBlockStack.Push(new OpenBlockData(RootBlock));
            _currentTransformation = null;
        }

        /// <summary>
        /// Handles line type and line weight independently with the same three-way rule. byLayer
        /// copies the value from the entered reference and keeps byLayer. byEntity only switches
        /// the method and leaves the parent's own value. Any other method takes the value from the
        /// reference's accumulated parent attributes and marks it byParent. For example, a byParent
        /// weight with an accumulated LineWeight of 0.5 gives the parent 0.5 byParent.
        /// </summary>
        void CopyAttributesToParent(CurrentBlockRefData brData, ParentBlockReference parentSceneBlockReference)
        {
            BlockReference br = brData.BlockReference;
            GfxAttributesRendered attributes = br.AccumulatedParentsAttributes;

            switch (br.LineTypeMethod)
            {
                case colorMethodType.byLayer:
                    parentSceneBlockReference.LineTypeName = br.LineTypeName;
                    parentSceneBlockReference.LineTypeMethod = colorMethodType.byLayer;
                    break;
                case colorMethodType.byEntity:
                    parentSceneBlockReference.LineTypeMethod = colorMethodType.byEntity;
                    break;
                default:
                    parentSceneBlockReference.LineTypeName = attributes.LineTypeName;
                    parentSceneBlockReference.LineTypeMethod = colorMethodType.byParent;
                    break;
            }

            switch (br.LineWeightMethod)
            {
                case colorMethodType.byLayer:
                    parentSceneBlockReference.LineWeight = br.LineWeight;
                    parentSceneBlockReference.LineWeightMethod = colorMethodType.byLayer;
                    break;
                case colorMethodType.byEntity:
                    parentSceneBlockReference.LineWeightMethod = colorMethodType.byEntity;
                    break;
                default:
                    parentSceneBlockReference.LineWeight = attributes.LineWeight;
                    parentSceneBlockReference.LineWeightMethod = colorMethodType.byParent;
                    break;
            }
        }

        /// <summary>
        /// Reads the reference stack of the top open block. Stack.Peek throws
        /// InvalidOperationException if no block is open, so OpenBlockStack must hold at least the
        /// root entry.
        /// </summary>
        internal Stack<CurrentBlockRefData> GetCurrentBlockReferences()
        {
            return OpenBlockStack.Peek().CurrentBlockReferencesData;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Stack<BlockReference> Parents
        {
            get
            {
                // Pushing while enumerating reverses the order, and the Stack constructor reverses
                // it again. The result is an independent stack in the original order, with the
                // innermost entered reference on top. For example, entering R1 then R2 yields a
                // stack whose Peek is R2.
                Stack<BlockReference> tmp = new Stack<BlockReference>();

                foreach (CurrentBlockRefData data in GetCurrentBlockReferences())
                    tmp.Push(data.BlockReference);

                return new Stack<BlockReference>(tmp);
            }
        }


        internal Stack<Block> GetOpenBlocks()
        {
            // Applies the same double reversal as Parents, so the most recently opened block stays
            // on top of the returned copy.
            Stack<Block> tmp = new Stack<Block>();

            foreach (OpenBlockData data in OpenBlockStack)
                tmp.Push(data.Block);

            return new Stack<Block>(tmp);
        }


        /// <summary>
        /// Setting the current block to its parent and updating the INTERNAL bounding box
        /// </summary>
        public void SetParentAsCurrent(bool updateBoundingBox = true)
        {
            ExitBlockReference(updateBoundingBox);
        }


        /// <summary>
        /// Leaves one level of block reference editing and returns to the enclosing level.
        /// </summary>
        internal void ExitBlockReference(bool updateBoundingBox)
        {
            // At the top level of the open block there is nothing to exit, so the call is a no-op.
            if (GetCurrentBlockReferences().Count == 0)
                return;

            int i;
            // Clears the selection inside the block being left, so no entity of it stays selected
            // once its level is gone.
            EntityList entities = this.CurrentBlock.Entities;
            for (i = 0; i < entities.Count; i++)
                entities[i].Selected = false;

            CancelPendingWork();

            // Pops the level being left and drops the cached transformation, so
            // CurrentTransformation reflects the parent level when the cameras are synced next.
            CurrentBlockRefData blockRefData = GetCurrentBlockReferences().Pop();
            _currentTransformation = null;

            CancelAndSyncCameras();

            // This is the definition of the block that was being edited, found through the name
            // carried by the popped reference.
            Block block = Blocks[blockRefData.BlockReference.BlockName];

            TraversalParams tp = new TraversalParams(this, null);

            // this is needed to make sure that bounding boxes are re-calculated because most likely this block was changed even when this is not the last open block.
            foreach (Entity entity in block.Entities)
                entity.UpdateBoundingBox(tp);

            // this block is the latest updated. 
            // If the current structure was generated reusing only some blocks this wouldn't work.
            ((System.Collections.ObjectModel.KeyedCollection<string, Block>)GetBlockCollection()).Remove(blockRefData.ParentSceneBlockReference.BlockName);

            tp = new TraversalParams(this, null); // only Attributes are necessary but tp is fastest anyway
            foreach (Entity entity in this.CurrentBlock.Entities)
                entity.UpdateBoundingBox(tp);

            // Done only after both box passes, so the visible selection reflects the new current
            // level.
            this.UpdateVisibleSelection();

            // When a Design has an active sketch, the sketch manager is exited and the open
            // block's entities are regenerated.
            if (this is Design && ((Design)this).CurrentSketch != null)
            {
                ((Design)this).SketchManager.Exit(false);
                this.OpenBlock.Entities.Regen(null);
            }

            // ExitAllBlockReferences passes false here and recomputes once at the end, instead of
            // once per level.
            if (updateBoundingBox)
                UpdateBoundingBox();

            // Disposed last, after its BlockReference and ParentSceneBlockReference have been used
            // above.
            blockRefData.Dispose();
        }

        /// <summary>
        /// This needs to be called before modifying any block that is scheduled for regeneration
        /// </summary>
        void CancelPendingWork()
        {
            if (this.Manipulator.RegenIsScheduled())
                this.Manipulator.Cancel();
        }

        /// <summary>
        /// This needs to be called after modifying any block that is scheduled for regeneration
        /// </summary>
        void CancelAndSyncCameras()
        {
            if (this.Manipulator.RegenIsScheduled())
                this.Manipulator.Cancel();

            // Every viewport camera receives the same scene transformation, that of the level now
            // current.
            for (int i = 0; i < Viewports.Count; i++)
                Viewports[i].Camera.SetSceneTransformation(this.CurrentTransformation);
        }


        /// <summary>
        /// Setting the latest selected block reference as current if any
        /// </summary>
        public void SetSelectionAsCurrent(bool updateBoundingBox = true)
        {
            // Scans top-level Entities in index order, and the first selected BlockReference
            // becomes current. The flag is set for any selected entity, not only references. So
            // [selected Line, selected BR] enters BR, [selected Line] alone changes nothing, and
            // no selection at all calls SetCurrent(null).
            bool anyBlRefSelected = false;
            EntityList entities = this.Entities;
            for (int i = 0; i < entities.Count; i++)
            {
                if (entities[i].Selected)
                {
                    anyBlRefSelected = true;

                    if (entities[i] is BlockReference br)
                    {
                        SetCurrent(br, updateBoundingBox);
                        break;
                    }
                }
            }

            if (!anyBlRefSelected)
                SetCurrent(null, updateBoundingBox);
        }

        /// <summary>
        /// Pops every reference level without per-level box updates, then updates the box and
        /// visible selection once.
        /// </summary>
        void ExitAllBlockReferences(bool updateBoundingBox)
        {
            while (GetCurrentBlockReferences().Count > 0)
                ExitBlockReference(false);

            if (updateBoundingBox)
                UpdateBoundingBox();

            UpdateVisibleSelection();
        }

        /// <summary>
        /// Inside a reference, the result is a new list holding Entities plus the top parent scene
        /// block reference appended last. At the top level, Entities itself is returned, so
        /// changing that result changes the workspace collection.
        /// </summary>
        internal IList<Entity> GetActiveEntities()
        {
            if (GetCurrentBlockReferences().Count > 0)
            {
                List<Entity> ent = new List<Entity>(Entities);
                ent.Add(GetCurrentBlockReferences().Peek().ParentSceneBlockReference);
                return ent;
            }

            return Entities;
        }

        /// <summary>
        /// Linear search with ==, returning the first matching index. It returns -1 when the item
        /// is absent or the list is empty.
        /// </summary>
        static int IndexOfEntity(IList<Entity> entities, Entity item)
        {
            for (int i = 0; i < entities.Count; i++)
            {
                if (item == entities[i])
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Initializes a block reference for the block that is currently open
        /// </summary>
        internal BlockReference CreateParentBlockReference()
        {
            // Builds a reference to the open block, placed at its base point. Example: with base
            // point (10,0,0) and no inverted scene transformation, the reference transformation is
            // Translation(10,0,0). When an inverted transformation exists, it is premultiplied
            // onto the translation.
            Block baseBlock = this.OpenBlock;

            // block reference must be on XY plane. Z is in the the new part coords system because a ParentBlockReference doesn't have transformation inside
            Transformation blockReferenceTransformation = new Translation(baseBlock.BasePoint.X, baseBlock.BasePoint.Y, baseBlock.BasePoint.Z);

            blockReferenceTransformation = GetActiveViewport().Camera.SceneTransformationInverted == null ? blockReferenceTransformation : GetActiveViewport().Camera.SceneTransformationInverted * blockReferenceTransformation;

            return new ParentBlockReference(blockReferenceTransformation, baseBlock.Name)
            {
                LayerName = this.Layers.GetDefaultLayerName(),
                RegenMode = regenType.RegenAndCompile
            };
        }

        /// <summary>
        /// Background hull computation is stopped only when cancelRegen is true. The listed blocks
        /// lose their hulls either way.
        /// </summary>
        internal void ClearConvexHullsOf(IReadOnlyList<Block> blocks, bool cancelRegen)
        {
            if (cancelRegen)
                ParallelConveHull.Instance.Stop();

            foreach (Block block in blocks)
                block.ConvexHull = null;
        }

        /// <summary>
        /// Always stops the background hull computation first, then clears the hulls of every open
        /// block. When inside a reference, it also clears the hulls of every block named by the
        /// parent references.
        /// </summary>
        internal void ClearAllConvexHulls()
        {
            ParallelConveHull.Instance.Stop();

            Stack<Block> openBlocks = GetOpenBlocks();

            foreach (Block block in openBlocks)
                block.ConvexHull = null;

            BlockReference br = this.CurrentBlockReference;
            if (br != null)
            {
                Stack<BlockReference> parents = this.Parents;

                foreach (BlockReference bl in parents)
                    Blocks[bl.BlockName].ConvexHull = null;
            }
        }

        /// <summary>
        /// Shows only entities that reference any of the specified blocks.
        /// </summary>
        /// <param name="blocks">Specifies the blocks whose corresponding entities will be shown, and all the others will be hidden.
        /// If null, isolation is cleared. This method has no impact on layer visibility.</param>
        public void IsolateBlocks(IReadOnlyCollection<Block> blocks)
        {
            // Clearing first makes a null argument simply remove isolation. Because EnsureNotBusy
            // runs afterwards, the old isolation is already gone even if it throws.
            ClearIsolation();

            if (blocks == null)
                return;

            EnsureNotBusy();

            // Isolation by block is stored only as the block names.
            this.SceneNames = blocks.Select(x => x.Name).ToArray();
        }


        /// <summary>
        /// Shows only specified entities. All the others are hidden. 
        /// This method has no impact on layer visibility.
        /// </summary>
        /// <param name="instances">The list of object instances whose visibility should be turned on. 
        /// Each instance is a Tuple. Item1 is a stack of block references from the parent one to the last '
        /// that, together with Item2 defines the exact instance in the hierarchy. Item2 is the Entity. 
        /// This method has no impact on layer visibility.
        /// </param>
        public void IsolateInstances(IReadOnlyList<Tuple<Stack<BlockReference>, Entity>> instances)
        {
            ClearIsolation();

            if (instances == null)
                return;

            EnsureNotBusy();

            // One entry per instance, in input order. A null reference stack is stored as an empty
            // stack, so consumers of BlockStacks never meet a null stack.
            this.BlockStacks = new Tuple<Stack<BlockReference>, Entity>[instances.Count];

            for (int i = 0; i < instances.Count; i++)
            {
                var pair = instances[i];

                var blRefs = pair.Item1 != null ? Geometry.Utility.CloneStack(pair.Item1) : new Stack<BlockReference>();
                this.BlockStacks[i] = new Tuple<Stack<BlockReference>, Entity>(blRefs, pair.Item2);
            }
        }

        /// <summary>
        /// Shows only specified entities. All the others are hidden. 
        /// This method has no impact on layer visibility.
        /// </summary>
        /// <param name="instances">The list of items to show. All the others are hidden. 
        /// This method has no impact on layer visibility.</param>
        public void IsolateSelected(IReadOnlyList<SelectedItemBase> instances)
        {
            ClearIsolation();

            if (instances == null)
                return;

            EnsureNotBusy();

            this.BlockStacks = new Tuple<Stack<BlockReference>, Entity>[instances.Count];

            for (int i = 0; i < instances.Count; i++)
            {
                var sel = instances[i];

                var blRefs = sel.Parents != null ? Geometry.Utility.CloneStack(sel.Parents) : new Stack<BlockReference>();
                // Each selected item is cast to Entity, so an item that is not an Entity throws
                // InvalidCastException here.
                this.BlockStacks[i] = new Tuple<Stack<BlockReference>, Entity>(blRefs, (Entity)sel.Item);
            }
        }

        /// <summary>
        /// Resets both isolation modes together, drops the flattened tree and refreshes the visible
        /// selection.
        /// </summary>
        void ClearIsolation()
        {
            this.SceneNames = null;
            this.BlockStacks = null;
            ClearFlattenedTree(true);

            UpdateVisibleSelection();
        }

        /// <summary>
        /// Isolation is active when either block-name isolation or instance isolation is set.
        /// </summary>
        bool IsIsolationActive()
        {
            return this.SceneNames != null || this.BlockStacks != null;
        }

        /// <summary>
        /// Throws an EyeshotException while overlays are pending, blocking isolation changes during
        /// that time.
        /// </summary>
        void EnsureNotBusy()
        {
            if (HasPendingOverlays())
                throw new EyeshotException(Utility.GetSentence(36));
        }

        public void UpdateBoundingBox() => UpdateBoundingBoxVirtual();
        /// <summary>
        /// Recomputes the scene extents, derives the depth-related settings from them, uploads
        /// entities and refreshes every viewport's clip distances.
        /// </summary>
        internal virtual void UpdateBoundingBoxVirtual()
        {
            ClearFlattenedTree(true);

            ResetProgressiveState();

            // With OverrideSceneExtents, the user-set Min/Max replace the computed box. Otherwise
            // the document recomputes boxes and the open block's entity box is used.
            if (boundingBoxSettings.OverrideSceneExtents)
            {
                boundingBoxSettings.SceneBoxMin = boundingBoxSettings.Min;
                boundingBoxSettings.SceneBoxMax = boundingBoxSettings.Max;
            }
            else
            {
                Document.UpdateBoundingBox();
                boundingBoxSettings.SceneBoxMin = OpenBlock.Entities.BoxMin;
                boundingBoxSettings.SceneBoxMax = OpenBlock.Entities.BoxMax;
            }

            PrepareForDraw();

            // Computes internal box and near, far clip distances
            Point3D max, min;
            int c = OpenBlock.Entities.Count;
            min = boundingBoxSettings.SceneBoxMin;
            max = boundingBoxSettings.SceneBoxMax;
            // The extents are per-axis sizes. For example, min (0,0,0) and max (10,4,2) give w=10,
            // h=4, d=2.
            double w = max.X - min.X;
            double h = max.Y - min.Y;
            double d = max.Z - min.Z;
            // Extent settings need a current render context and at least one viewport. Without
            // them, this step is skipped.
            if (renderContext != null)
            {
                renderContext.MakeCurrent();
                if (Viewports.Count > 0)
                    GetBoundingBoxSettings().SetXExtents(renderContext, h, d, w, c, max, GetActiveViewport(), GetLinearUnits());
            }

            CreateRefreshTimer();
            UploadEntities();
            // Per viewport, the camera Z range is invalidated and auto-sized grids are flagged for
            // recompute. Clip distances are then updated from that viewport's bounding points.
            foreach (Viewport gv in Viewports)
            {
                gv.Camera.InvalidateZRange(true);
                foreach (Grid grid in gv.Grids)
                {
                    if (grid.AutoSize)
                        grid.Recompute = true;
                }

                gv.UpdateGLClipDistances(GetBoundingPoints(gv));
            }

            UpdateVisibleSelection();

            // The dirty flag and IsBlockChanged are set before the event is raised, so handlers
            // observe the finished state.
            Document.isBoundingBoxDirty = false;
            IsBlockChanged = true;
            RaiseBoundingBoxChanged();
        }

        /// <summary>
        /// Gets the visual refinement parameters of the document.
        /// </summary>
        public RegenParams GetVisualRefinement() => this.Document.GetVisualRefinement();


        /// <summary>
        /// Works only when accurateTransparency is true.
        /// Call it every time you add / remove semitransparent geometry.
        /// </summary>
        public void ProcessSemiTransparent()
        {
            // Accurate transparency must be enabled, otherwise an EyeshotException is thrown.
            if (!this.AccurateTransparency)
                throw new EyeshotException(Utility.GetSentence(43));

            // Each call replaces the renderer with a new one sized from the diagonal of the
            // top-level entity box.
            PrimaryRenderer = new BspRenderer(renderContext, Entities.BoxSize.Diagonal);

            // Root attributes start from the document default color, with environment intensity
            // taken from the default material.
            GfxAttributesColorAndMaterial blockAttributes = new GfxAttributesColorAndMaterial(Document.DefaultColor, Layers, this) { EnvironmentIntensity = GetDefaultMaterial().Environment };

            // Top-level traversal has no parent reference and no precomputed child attributes.
            AddEntitiesToTransparency(this.Entities, Entities.Count, this.Blocks, null, null, blockAttributes, null);

            // The primary and secondary passes are produced only after every triangle has been
            // added.
            PrimaryRenderer.BuildTrees(out PrimaryPass, out SecondaryPass);
        }

        /// <summary>
        /// Iterates recursively into the blocks collecting triangles and adding them to the triangle sorting algorithm
        /// </summary>
        void AddEntitiesToTransparency(IList<Entity> collectionToBeTraversed, int collectionToBeTraversedCount,
            BlockKeyedCollection blocks,
            Entity parentBlockReference,
            Stack<BlockReference> blockRefs,
            GfxAttributesColorAndMaterial blockAttributes,
            GfxAttributesColorAndMaterial[] childAttributes)
        {
            // A snapshot of the incoming attributes. At the top level, blockAttributes is reset
            // from it before each entity, so one entity's propagated values do not leak into the
            // next.
            GfxAttributesColorAndMaterial childBlockAttributes = (GfxAttributesColorAndMaterial)blockAttributes.Clone();

            for (int i = 0; i < collectionToBeTraversedCount; i++)
            {
                Entity entity = collectionToBeTraversed[i];

                // Checks if the entity's layer is visible.
                if (Layers[entity.LayerName].Visible &&
                    entity.entityNature != entityNatureType.TechnologyReference &&
                    entity.entityNature != entityNatureType.PropertyReference && entity.Visible) // <- this is necessary here because this function ignores Visibles
                {
                    // Selection is tested with an empty reference stack, at the first level only.
                    bool isSelected = entity.IsSelected(new Stack<BlockReference>(), selectionStatusType.FirstLevelOnly);

                    // At the top level, attributes are propagated from the entity, its layer and
                    // the materials. Inside a reference, the attributes precomputed by the explode
                    // step are used, so childAttributes must align index-by-index with the
                    // collection.
                    if (parentBlockReference == null)
                    {
                        blockAttributes.Assign(childBlockAttributes);
                        blockAttributes.Propagate(entity, Layers[entity.LayerName], Materials);
                    }
                    else
                    {
                        blockAttributes = childAttributes[i];
                    }

                    // Only geometry with a non-opaque color, non-opaque rendered color or
                    // transparent material is added, for example a color with alpha 128. Block
                    // references always pass, since their contents may be transparent.
                    if (blockAttributes.GetColor().A != 255 ||
                        blockAttributes.RenderedColor.A != 255 ||
                        blockAttributes.IsMaterialTransparent() ||
                        entity is BlockReference)
                    {


                        if (entity is Triangle)
                        {
                            Triangle triangle = (Triangle)entity;

                            // A triangle without a normal is regenerated, so Normal is set before
                            // it is handed to the renderer.
                            if (triangle.Normal == null)
                                triangle.Regen(0);

                            PrimaryRenderer.AddPolygon(
                                triangle._vertices[0],
                                triangle._vertices[1],
                                triangle._vertices[2], triangle.Normal,
                                blockAttributes, parentBlockReference == null ? entity : parentBlockReference,
                                isSelected);
                        }
                        else if (entity is Quad)
                        {
                            Quad q = (Quad)entity;

                            if (q.Normal == null)
                                q.Regen(0);

                            PrimaryRenderer.AddQuad(
                                q._vertices[0],
                                q._vertices[1],
                                q._vertices[2],
                                q._vertices[3], q.Normal,
                                blockAttributes, parentBlockReference == null ? entity : parentBlockReference, isSelected);
                        }
                        else if (entity is BlockReference)
                        {
                            BlockReference blRef = (BlockReference)entity;

                            Stack<BlockReference> blRefs = new Stack<BlockReference>();

                            // Explodes the reference into entities, with one attribute set per
                            // entity in childAttrs. The recursion then uses this reference as the
                            // owner of every polygon it adds.
                            Entity[] explodedEntities = blRef.ExplodeInternal(true,
                                Layers,
                                new TraversalParams(blRef, blocks, this),
                                (GfxAttributesColorAndMaterial)blockAttributes.Clone(),
                                Materials,
                                out var childAttrs,
                                blRefs,
                                true, true, false, false);

                            AddEntitiesToTransparency(explodedEntities, explodedEntities.Length, blocks, blRef, blRefs, blockAttributes, childAttrs);
                        }
                        else if (entity is Mesh)
                        {
                            AddMeshEntity(parentBlockReference, blockAttributes, entity, isSelected);
                        }
                        else if (entity is Surface)
                        {
                            // Surfaces are converted to a mesh and then added like any mesh.
                            Mesh mesh = ((Surface)entity).ConvertToMesh(0, 0, Mesh.natureType.MulticolorSmooth, true);
                            AddMeshEntity(parentBlockReference, blockAttributes, mesh, isSelected);
                        }
                        else if (entity is Solid)
                        {
                            Solid solid = (Solid)entity;

                            // A solid in RegenOnly mode is regenerated before its portions are
                            // read.
                            if (solid.RegenMode == regenType.RegenOnly)
                                solid.Regen(0);

                            GfxAttributesColorAndMaterial solidAttributes = null;

                            // With inner colors, each portion is re-propagated from a saved clone
                            // of the solid's attributes, and fully opaque portions are skipped.
                            // Without inner colors, every portion is added with the solid's
                            // attributes.
                            if (solid.UseInnerColors)
                                solidAttributes = (GfxAttributesColorAndMaterial)blockAttributes.Clone();

                            for (int iPortion = 0; iPortion < solid.Portions.Count; iPortion++)
                            {
                                Solid.Portion portion = (Solid.Portion)solid.Portions[iPortion];

                                if (solid.UseInnerColors)
                                {
                                    blockAttributes.Assign(solidAttributes);
                                    blockAttributes.Propagate(portion, Layers[portion.LayerName], Materials);
                                    if (blockAttributes.GetColor().A == 255 && blockAttributes.RenderedColor.A == 255)
                                        continue;
                                }

                                AddMeshEntity(parentBlockReference, blockAttributes, portion, isSelected);
                            }
                        }
                        else if (entity is Bar)
                        {
                            Bar bar = (Bar)entity;
                            // Each slice is added as two triangles, (p0,p1,p2) and (p1,p3,p2). A
                            // bar with 8 slices therefore adds 16 triangles.
                            for (int j = 0; j < bar.Slices; j++)
                            {
                                Geometry.Utility.GetSliceVerticesAndNormals(j, bar.Radius, bar.Slices, bar.StartPoint, bar.EndPoint, bar.Vertices,
                                    out Geometry.Point3D p0, out Geometry.Point3D p1, out Geometry.Point3D p2, out Geometry.Point3D p3,
                                    out Geometry.Vector3D n0, out Geometry.Vector3D n1, out Geometry.Vector3D n2, out Geometry.Vector3D n3);
                                PrimaryRenderer.AddPolygon(p0, p1, p2, n0, n1, n2, blockAttributes, parentBlockReference == null ? entity : parentBlockReference, isSelected);
                                PrimaryRenderer.AddPolygon(p1, p3, p2, n1, n3, n2, blockAttributes, parentBlockReference == null ? entity : parentBlockReference, isSelected);
                            }
                        }
                        else if (entity is Joint)
                        {
                            Joint joint = (Joint)entity;
                            Geometry.Vector3D firstTriangleNormal = new Geometry.Vector3D();
                            Geometry.Vector3D secondTriangleNormal = new Geometry.Vector3D();
                            Geometry.Vector3D triangleNormal = new Geometry.Vector3D();
                            // The three normal vectors are allocated once and filled again for
                            // each triangle before it is added.
                            for (int j = 0; j < joint.Triangles.Length; j++)
                            {
                                Geometry.Point3D p0, p1, p2;
                                joint.GetTriangleVerticesAndNormals(j, out p0, out p1, out p2, firstTriangleNormal, secondTriangleNormal, triangleNormal);
                                PrimaryRenderer.AddPolygon(p0, p1, p2, firstTriangleNormal, secondTriangleNormal, triangleNormal, blockAttributes, parentBlockReference == null ? entity : parentBlockReference, isSelected);
                            }
                        }
                        else if (entity is Hatch h && h.IsSolid())
                        {
                            for (int j = 0; j < h.Triangles.Length; j++)
                            {
                                Geometry.IndexTriangle it = h.Triangles[j];
                                PrimaryRenderer.AddPolygon(
                                    h._vertices[it.V1], h._vertices[it.V2],
                                    h._vertices[it.V3], h.Plane.AxisZ,
                                    blockAttributes, parentBlockReference == null ? entity : parentBlockReference,
                                    isSelected);
                            }
                        }
                        else if (entity is FastMesh fm)
                        {
                            if (fm.TriangleArray != null)
                            {
                                // Indexed layout: TriangleArray holds three vertex indices per
                                // triangle, and PointArray/NormalArray hold three doubles per
                                // vertex. For example, index 5 reads elements 15, 16 and 17.
                                for (int j = 0; j < fm.TriangleArray.Length; j += 3)
                                {
                                    int idx0 = fm.TriangleArray[j];
                                    int idx1 = fm.TriangleArray[j + 1];
                                    int idx2 = fm.TriangleArray[j + 2];

                                    var v0 = new Geometry.Point3D(fm.PointArray[3 * idx0], fm.PointArray[3 * idx0 + 1], fm.PointArray[3 * idx0 + 2]);
                                    var v1 = new Geometry.Point3D(fm.PointArray[3 * idx1], fm.PointArray[3 * idx1 + 1], fm.PointArray[3 * idx1 + 2]);
                                    var v2 = new Geometry.Point3D(fm.PointArray[3 * idx2], fm.PointArray[3 * idx2 + 1], fm.PointArray[3 * idx2 + 2]);

                                    var n0 = new Geometry.Vector3D(fm.NormalArray[3 * idx0], fm.NormalArray[3 * idx0 + 1], fm.NormalArray[3 * idx0 + 2]);
                                    var n1 = new Geometry.Vector3D(fm.NormalArray[3 * idx1], fm.NormalArray[3 * idx1 + 1], fm.NormalArray[3 * idx1 + 2]);
                                    var n2 = new Geometry.Vector3D(fm.NormalArray[3 * idx2], fm.NormalArray[3 * idx2 + 1], fm.NormalArray[3 * idx2 + 2]);
                                    PrimaryRenderer.AddPolygon(v0, v1, v2, n0, n1, n2, blockAttributes, parentBlockReference == null ? entity : parentBlockReference, isSelected);
                                }
                            }
                            else
                            {
                                // Non-indexed layout: nine doubles per triangle, in vertex order.
                                // At j=9, the second triangle's vertices come from elements 9 to
                                // 17.
                                for (int j = 0; j < fm.PointArray.Length; j += 9)
                                {
                                    var v0 = new Geometry.Point3D(fm.PointArray[j], fm.PointArray[j + 1], fm.PointArray[j + 2]);
                                    var v1 = new Geometry.Point3D(fm.PointArray[j + 3], fm.PointArray[j + 4], fm.PointArray[j + 5]);
                                    var v2 = new Geometry.Point3D(fm.PointArray[j + 6], fm.PointArray[j + 7], fm.PointArray[j + 8]);

                                    var n0 = new Geometry.Vector3D(fm.NormalArray[j], fm.NormalArray[j + 1], fm.NormalArray[j + 2]);
                                    var n1 = new Geometry.Vector3D(fm.NormalArray[j + 3], fm.NormalArray[j + 4], fm.NormalArray[j + 5]);
                                    var n2 = new Geometry.Vector3D(fm.NormalArray[j + 6], fm.NormalArray[j + 7], fm.NormalArray[j + 8]);
                                    PrimaryRenderer.AddPolygon(v0, v1, v2, n0, n1, n2, blockAttributes, parentBlockReference == null ? entity : parentBlockReference, isSelected);
                                }
                            }
                        }
                        else if (entity is Region r)
                        {
                            // Regions are triangulated like solid hatches, with the plane's Z axis
                            // as the normal.
                            for (int j = 0; j < r.Triangles.Length; j++)
                            {
                                Geometry.IndexTriangle it = r.Triangles[j];
                                PrimaryRenderer.AddPolygon(r._vertices[it.V1], r._vertices[it.V2], r._vertices[it.V3], r.Plane.AxisZ, blockAttributes, parentBlockReference == null ? entity : parentBlockReference, isSelected);
                            }
                        }
                        else if (entity is Brep me)
                        {
                            // The outer faces are added first, then the faces of each inner, when
                            // there are any.
                            AddBrepFaces(parentBlockReference, blockAttributes, me, me.Faces, isSelected);
                            if (me.Inners != null)
                            {
                                for (int j = 0; j < me.Inners.Length; j++)
                                {
                                    AddBrepFaces(parentBlockReference, blockAttributes, me, me.Inners[j], isSelected);
                                }
                            }
                        }
                        else
                        {
                            // Any other entity type, including a hatch that is not solid, makes
                            // the whole call throw.
                            throw new EyeshotException(Utility.GetSentence(44) + entity.GetType().ToString() + Utility.GetSentence(45));
                        }
                    }
                }

            }//for each entity

        }
    }
}
