/*
 * Keeps the environment's scene collections (entities, temporary entities, blocks, layers,
 * materials, line types and text styles) and resets their parent link to this environment whenever
 * one is replaced. Keeps selection groups as lists of entity indexes that must stay in step with
 * each entity's GroupIndex. Re-centres block contents on their bounding box midpoint, handles
 * licence unlocking, and runs the control lifecycle. OnHandleCreated builds a render context and
 * then initialises states, textures, shaders and viewports. OnHandleDestroyed frees GPU objects
 * through ReleaseRenderContext, and Dispose2 frees the remaining data through ReleaseResources.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Base class for <see cref="Viewport">Viewport</see> and <see cref="devDept.Eyeshot.Control">Control</see> classes.
    /// </summary>
    public abstract partial class Environment : EnvironmentBase
    {
        /// <summary>
        /// Hidden from the property grid and from designer serialization; reads and writes go
        /// straight through to controlData.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ForceHardwareAcceleration
        {
            get
            {
                return controlData.ForceHardwareAcceleration;
            }
            set
            {
                controlData.ForceHardwareAcceleration = value;
            }
        }
    
        /// <summary>List of entities in environment. See <see cref="EntityList">table</see> below for a list of all supported entity types.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public EntityList Entities
        {
            get { return EntityList; }
            // The outgoing list is cleared, not just dropped, so code still holding it sees it
            // emptied. A non-null incoming list is then re-parented to this environment and its
            // OnDeserialization runs with the arguments shown. A null value is stored without
            // error and leaves the environment with no entity list.
            set
            {
                if (EntityList != null)
                    EntityList.Clear();

                EntityList = value;

                if (EntityList != null)
                {
                    EntityList.SetParent(this);
                    EntityList.OnDeserialization(EntityList, null, EntityKind.None, 0);
                }
            }
        }

        /// <summary>List of temporary (i.e. not serializable) entities in environment.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public TempEntityList TempEntities
        {
            get { return tempEntityStore; }
            // Same replace pattern as Entities: the old temporary list is cleared, and a non-null
            // new one is re-parented and passed through OnDeserialization.
            set
            {
                if (tempEntityStore != null)
                    tempEntityStore.Clear();

                tempEntityStore = value;

                if (tempEntityStore != null)
                {
                    tempEntityStore.SetParent(this);
                    tempEntityStore.OnDeserialization(tempEntityStore, null, EntityKind.None, 0);
                }
            }
        }

        /// <summary>List of blocks in environment.<br/>A block is a grouping of items which are stored and treated as a unit.<br/></summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BlockKeyedCollection Blocks
        {
            get { return BlockStore; }
            // The outgoing collection is disposed, not cleared. SetParent is called on the new
            // value with no null check, so value must not be null.
            set
            {
                if (BlockStore != null)
                    BlockStore.Dispose();

                BlockStore = value;
                BlockStore.SetParent(this);
            }
        }

        /// <summary>
        /// Gets all the Blocks.
        /// </summary>
        internal BlockKeyedCollection GetAllBlocks()
        {
            // With no temporary block collection, the live Blocks collection itself is returned.
            // Otherwise a new collection is built from Blocks, then temporary blocks and external
            // blocks are added, in that order.
            if (TempBlocks() == null)
                return Blocks;

            var allBlocks = new BlockKeyedCollection(Blocks);
            foreach (Block b in TempBlocks())
                allBlocks.Add(b);
            foreach (Block b in ExternalBlocks())
                allBlocks.Add(b);

            return allBlocks;
        }

        /// <summary>
        /// Names are gathered in the order Blocks, temporary, external. No deduplication is done,
        /// so a name present in two collections appears twice. All three collections must be
        /// non-null.
        /// </summary>
        List<string> GetAllBlockNames()
        {
            var blockNames = new List<string>();
            blockNames.AddRange(Blocks.miz().Keys);
            blockNames.AddRange(TempBlocks().miz().Keys);
            blockNames.AddRange(ExternalBlocks().miz().Keys);
            return blockNames;
        }

        /// <summary>
        /// Temporary blocks are stored in blockNameMap.
        /// </summary>
        internal BlockKeyedCollection TempBlocks()
        {
            return blockNameMap;
        }

        /// <summary>
        /// Replaces the reference only; the previous collection is neither cleared nor disposed.
        /// </summary>
        internal void SetTempBlocks(BlockKeyedCollection blks)
        {
            blockNameMap = blks;
        }

        /// <summary>
        /// External blocks are stored in blockAliasMap.
        /// </summary>
        internal BlockKeyedCollection ExternalBlocks()
        {
            return blockAliasMap;
        }

        /// <summary>
        /// Replaces the reference only, like SetTempBlocks.
        /// </summary>
        internal void SetExternalBlocks(BlockKeyedCollection blks)
        {
            blockAliasMap = blks;
        }
        
        /// <summary>Un-jitters/aligns blocks.</summary>
        /// <param name="blockName">Name of the block to be unjittered or null if all top level blocks are to be unjittered.</param>
        /// <returns>Block reference created as parent of all the entities to be unjittered.</returns>
        public BlockReference RemoveJittering(string blockName = null)
        {
            return GroupIntoBlock(blockName, null);
        }

        /// <summary>Un-jitters/aligns blocks.</summary>
        /// <param name="blockReference">Reference to <see cref="BlockReference">BlockReference</see> to be unjittered.</param>
        public void RemoveJittering(BlockReference blockReference)
        {
            // The returned reference is discarded because it is the same object passed in.
            // blockReference must not be null, since its BlockName is read first.
            GroupIntoBlock(blockReference.BlockName, blockReference);
        }

        /// <summary>
        /// Re-centres a block tree so each block's contents sit around its own origin, without
        /// moving anything on screen. For each block it finds the midpoint of the visible entity
        /// bounding boxes and shifts that block's entities by minus the midpoint. Each reference to
        /// a re-centred block gets a translation that adds the midpoint back. Example: contents
        /// spanning x 10..30 give delta x 20, so the entities move to -10..10 and the reference
        /// gains a +20 translation.
        /// </summary>
        internal BlockReference GroupIntoBlock(string blockName, BlockReference blockReference)
        {
            BlockReference parentBlockRef = blockReference;

            bool parentBlockInserted = false;

            // With an existing reference, the block name always comes from the reference and the
            // blockName argument is ignored. If the reference is not in Entities, it is added
            // temporarily so Regen can process it, and removed at the end.
            if (blockReference != null)
            {
                blockName = blockReference.BlockName;
                if (!Entities.Contains(blockReference))
                {
                    Entities.Add(blockReference);
                    parentBlockInserted = true;
                }
            }
            else
            {
                // In selection mode an empty scene returns null before any block is created.
                if (Entities.Count == 0)
                    return null;

                // An empty name is replaced by an unused generated one. An explicit name that
                // already exists throws instead of merging into that block.
                if (string.IsNullOrEmpty(blockName))
                    blockName =
                        UtilityEx.GetUnusedBlockName<Block>(
                            ResourceStrings.cyu(1541965822), Blocks, false);
                else if (Blocks.Contains(blockName))
                    throw new EyeshotException(ResourceStrings.cyu(1541965792));
            }

            var blocksToInspect = new List<string>();

            if (blockReference != null)
            {
                // The indexer needs the block to exist. Its own name is queued before the nested
                // block names that AddNested appends.
                var block___ = Blocks[blockName];
                blocksToInspect.Add(blockName);

                // recursively add child blocks
                foreach (Entity ent in block___.Entities)
                {
                    var br = ent as BlockReference;
                    if (br != null)
                        br.AddNested(Blocks, blocksToInspect, true);
                }
            }
            else
            {
                // Selected indexes are collected in ascending order and each selection flag is
                // cleared, because the entities are about to move into the block.
                var indexesToRemove = new List<int>();
                // Block creation/initialization
                for (int i = 0; i < Entities.Count; i++)
                {
                    var ent = Entities[i];

                    if (ent.Selected)
                    {
                        indexesToRemove.Add(i);
                        ent.Selected = false;
                        var br = ent as BlockReference;
                        if (br != null)
                            br.AddNested(Blocks, blocksToInspect, true);
                    }
                }

                // Returning before the Block is created means a call with nothing selected leaves
                // Blocks untouched.
                if (indexesToRemove.Count == 0)
                    return null;

                var blk = new Block(blockName, 0, 0, 0);
                Blocks.Add(blk);

                // Removing from the highest index down keeps the lower indexes valid. It also
                // reverses the order: selected indexes 1 and 3 end up in the block as entity 3,
                // then entity 1.
                for (var i = indexesToRemove.Count - 1; i >= 0; i--)
                {
                    var index = indexesToRemove[i];
                    blk.Entities.Add(Entities[index]);
                    Entities.RemoveAt(index);
                }

                blocksToInspect.Add(blockName);
                // The new reference starts at the origin; it receives its offset only at the end
                // from mainBlockDelta.
                parentBlockRef = new BlockReference(0, 0, 0, blockName, 0);
                Entities.Add(parentBlockRef);
            }

            // Holds the offset applied to each inspected block. A block with no entities gets no
            // entry, so the two later passes leave references to it alone.
            Dictionary<string, Point3D> blockDelta = new Dictionary<string, Point3D>();
            Point3D mainBlockDelta = Point3D.Origin;

            // calculate delta of each block
            foreach (string bn in blocksToInspect)
            {
                var block = Blocks[bn];

                var min = Point3D.MinValue;
                var max = Point3D.MaxValue;

                var entBBCovertices = new List<Point3D>();

                if (block.Entities.Count == 0) continue;

                foreach (Entity ent in block.Entities)
                {
                    // Hidden entities and entities on hidden layers are left out of the bounding
                    // box but are still translated below. Each entity's layer name must exist in
                    // Layers.
                    if (!ent.Visible || !Layers[ent.LayerName].Visible)
                        continue;
                    
                    // Entities with no bounding box yet add no corners, but are still translated.
                    if (ent.BoxMin == null)
                        continue;
                    // calculate true bounding box using all entities rather than getting min/max from each entity

                    entBBCovertices.Add(ent.BoxMin);
                    entBBCovertices.Add(ent.BoxMax);
                }
                
                Utility.UpdateMinMax(null, entBBCovertices, entBBCovertices.Count, max, min);
                // The midpoint of the combined extents is the offset. For example, corners (0,0,0)
                // and (10,4,2) give delta (5,2,1).
                var delta = (max + min)/2;

                // The top block's offset is kept apart because the outermost reference lives in
                // Entities, not in any inspected block, and is corrected last.
                if (bn == blockName)
                    mainBlockDelta = delta;

                blockDelta.Add(bn, delta);

                // move entities
                foreach (Entity ent in block.Entities)
                    ent.Translate(-delta.X, -delta.Y, -delta.Z);

            }

            // update attributes' insertion points
            foreach (var bn in blocksToInspect)
            {
                // Attribute insertion points on nested references are shifted by the same delta
                // that was taken off the referenced block's entities, keeping them in step with
                // the moved contents.
                foreach (Entity ent in Blocks[bn].Entities)
                {
                    if (ent is BlockReference)
                    {
                        BlockReference br = (BlockReference)ent;

                        if (br.Attributes.Count > 0 && blockDelta.ContainsKey(br.BlockName))
                        {
                            var dt = blockDelta[br.BlockName];

                            foreach (var attr in br.Attributes)
                                attr.Value.InsertionPoint -= dt;
                        }
                    }
                }

            }

            // update transformations of each block
            foreach (var bn in blocksToInspect)
            {
                Block block = Blocks[bn];

                // Only blocks whose contents were actually moved have their nested references
                // corrected.
                if (!blockDelta.ContainsKey(bn))
                    continue;

                foreach (Entity ent in block.Entities)
                {
                    if (ent is BlockReference)
                    {
                        BlockReference br = (BlockReference)ent;

                        // Post-multiplying the reference's transformation by the child block's
                        // delta puts the child contents, now shifted by minus delta, back where
                        // they were drawn before.
                        if (blockDelta.ContainsKey(br.BlockName))
                        {
                            Point3D delta = blockDelta[br.BlockName];
                            br.Transformation *= new Translation(delta.X, delta.Y, delta.Z);
                        }
                    }
                }
            }

            // apply mainDelta transformation
            parentBlockRef.Transformation *= new Translation(mainBlockDelta.X, mainBlockDelta.Y, mainBlockDelta.Z);
            parentBlockRef.RegenMode = regenType.RegenAndCompile; // Needed after transformation is changed
            // The outer reference gets the main block's offset on the line above. It is then
            // marked for regeneration, and the entity list is regenerated so the new
            // transformation takes effect.
            Entities.Regen(null);

            // A reference that was inserted only for this operation is taken out again. Its
            // transformation stays changed, and it is still returned.
            if (parentBlockInserted)
                Entities.Remove(parentBlockRef);

            return parentBlockRef;
        }

        internal MaterialKeyedCollection GetMaterials()
        {
            return Materials;
        }

        /// <summary>
        /// Disposes the current material collection before taking the new one, which must not be
        /// null because SetParent is called on it.
        /// </summary>
        internal void SetMaterials(MaterialKeyedCollection materialsCollection)
        {
            if (Materials != null)
                Materials.Dispose();

            Materials = materialsCollection;
            Materials.SetParent(this);
        }

        /// <summary>List of layers in environment.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LayerKeyedCollection Layers
        {
            // Same rule as Blocks: the old collection is disposed, and a null value fails at
            // SetParent.
            get { return LayerCollection; }
            set
            {
                if (LayerCollection != null) 
                    LayerCollection.Dispose();

                LayerCollection = value;
                LayerCollection.SetParent(this);
            }
        }

        /// <summary>
        /// List of entities groups. Each group contains a list of indexes to an entity in entities collection.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public List<List<int>> Groups
        {
            // Invariant kept by the grouping methods: an entity whose index appears in group g has
            // GroupIndex g, and an ungrouped entity has -1. The setter replaces the list without
            // checking that invariant.
            get
            {
                return selectionIndexGroups;
            }
            set
            {
                selectionIndexGroups = value;
            }
        }

        /// <summary>
        /// Creates a new group containing the currently selected entities.
        /// </summary>
        /// <returns>
        /// If an entity within the selection is already in another group it is removed from that group.
        /// </returns>
        public int GroupSelection()
        {
            // Any group touching the selection is dissolved whole, so unselected members of those
            // groups become ungrouped too. Example: groups [[0,1],[2,3]] with entities 1 and 4
            // selected. Group 0 is removed, entity 0 drops to -1, and [2,3] is renumbered 0. The
            // count falls to 1, so [1,4] is appended as group 1 and 1 is returned. With nothing
            // selected, an empty group is still appended and its index returned.
            int groupCount = selectionIndexGroups.Count;

            var selIndexes = new List<int>();
            var groupsInvolved = new List<int>();

            // Creates a list containing indexes of selected entities and a list of group indexes concerned
            for (int i = 0; i < EntityList.Count; i++)
            {
                Entity entity = EntityList[i];

                if (entity.Selected)
                {
                    selIndexes.Add(i);

                    if (entity.GroupIndex != -1)
                        if (!groupsInvolved.Contains(entity.GroupIndex))
                            groupsInvolved.Add(entity.GroupIndex);
                }
            }


            // Deletes all groups concerned, the highest index first so the lower ones stay valid
            groupsInvolved.Sort();
            // Ungroup renumbers every later group, so groups are removed from the highest index
            // down; groupCount is decremented once per group removed.
            for (int i = groupsInvolved.Count - 1; i >= 0; i--)
            {
                Ungroup(groupsInvolved[i]);
                groupCount--;
            }

            // The new group's index equals the group count after the removals, so it is appended
            // last.
            foreach (int i in selIndexes)
                EntityList[i].GroupIndex = groupCount;

            selectionIndexGroups.Add(selIndexes);
            return groupCount;
        }

        /// <summary>
        /// Ungroup group by index.
        /// </summary>
        /// <param name="groupIndex">Index of group to be removed.</param>
        public void Ungroup(int groupIndex)
        {
            // Sets entities group index to -1
            foreach (int i in selectionIndexGroups[groupIndex])
                EntityList[i].GroupIndex = -1;

            // Deletes the group and decreases the index value of the all the subsequent group indexes stored in the entities
            RemoveGroupAt(groupIndex);
        }

        /// <summary>
        /// Members of later groups have their GroupIndex lowered by one before the list entry is
        /// removed. Members of the removed group keep their old GroupIndex, so callers must reset
        /// them first, as Ungroup does, or only remove an empty group.
        /// </summary>
        void RemoveGroupAt(int groupIndex)
        {
            for (int i = 0; i < selectionIndexGroups.Count; i++)
                if (i != groupIndex)
                    foreach (int j in selectionIndexGroups[i])
                        if (EntityList[j].GroupIndex > groupIndex)
                            EntityList[j].GroupIndex--;

            selectionIndexGroups.RemoveAt(groupIndex);
        }

        /// <summary>
        /// Takes the entity's index out of its group and drops the group if it becomes empty. It
        /// then lowers every stored index at or above this one by one, matching an entity list with
        /// that entry removed. Example: a group [2,5], removing index 2, becomes [5] and then [4].
        /// </summary>
        internal void RemoveFromGroup(int index)
        {
            int groupIndex = EntityList[index].GroupIndex;

            if (groupIndex != -1)
            {
                // A GroupIndex beyond the group list means the entity and group data have drifted
                // apart, which is reported instead of indexing out of range.
                if (groupIndex >= selectionIndexGroups.Count)
                    throw new EyeshotException("Entity index " + index + " has a group index " + groupIndex + " referring to a non existing group. Please Regen only entities you want to Regen.");
                selectionIndexGroups[groupIndex].Remove(index);

                if (selectionIndexGroups[groupIndex].Count == 0)
                    RemoveGroupAt(groupIndex);
            }

            ShiftGroupIndices(index, -1);
        }

        /// <summary>
        /// Adds amount to every stored entity index at or above index, with +1 or -1 matching an
        /// insertion or removal at that position. Only the stored index lists change; entities'
        /// GroupIndex values are untouched.
        /// </summary>
        internal void ShiftGroupIndices(int index, int amount)
        {
            for (int g = 0; g < selectionIndexGroups.Count; g++)
                for (int e = 0; e < selectionIndexGroups[g].Count; e++)
                    if (selectionIndexGroups[g][e] >= index)
                        selectionIndexGroups[g][e] += amount;
        }

        /// <summary>List of line types in environment.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LineTypeKeyedCollection LineTypes
        {
            get { return lineTypeStore; }
            // Disposes the previous line types; value must not be null.
            set
            {
                if (lineTypeStore != null)
                    lineTypeStore.Dispose();

                lineTypeStore = value;
                lineTypeStore.SetParent(this);
            }
        }

        /// <summary>List of text styles in environment.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TextStyleKeyedCollection TextStyles
        {
            get { return textStyleStore; }
            // Disposes the previous text styles; value must not be null.
            set
            {
                if (textStyleStore != null)
                    textStyleStore.Dispose();

                textStyleStore = value;
                textStyleStore.SetParent(this);
            }
        }

        /// <summary>
        /// Handlers subscribed through the ProgressChanged event are combined into this delegate
        /// field by the custom add and remove accessors.
        /// </summary>
        ProgressChangedEventHandler progressChangedHandler;

        /// <summary>Occurs when the read/write progress has changed.</summary>
        [Category("Environment"), Description("Occurs when the read/write progress has changed.")]
        public event ProgressChangedEventHandler ProgressChanged
        {
            add { progressChangedHandler += value; }
            remove { progressChangedHandler -= value; }
        }

        /// <summary>
        /// Gets a value indicating whether an environment works in design mode and prevents the user to update its properties.
        /// </summary>
        /// <returns>
        /// true if design mode; otherwise, false.
        /// </returns>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool IsDesignMode()
        {
            // Reports the DesignModeActive flag.
            return DesignModeActive;
        }

        /// <summary>
        /// Gets a value indicating the ID of current instance.
        /// </summary>
        public string InstanceId
        {
            get
            {
                // Backed by the statusMessage field, which SetInstanceId assigns.
                return statusMessage;
            }
        }

        void SetInstanceId(string id)
        {
            statusMessage = id;
        }

        void InitializeInstance()
        {
            // The id is set before logging so the header and the about-text entry are tagged with
            // this instance's id.
            SetInstanceId(controlData.InstanceId);

            Diagnostic.Logger.Instance.WriteHeader();

            Diagnostic.Logger.Instance.Info(InstanceId, GetAboutText(true, false));
        }

        internal virtual void InitReferences()
        {
            // Derived environments can override this to link more objects; the base only parents
            // EntityGraphics.
            EntityGraphics.SetParent(this);
        }

        /// <summary>
        /// The object state parameter matches a timer callback signature. The timer is disposed and
        /// cleared once so it does not fire again, then a repaint is requested.
        /// </summary>
        void ClearCachedBitmap(object state)
        {
            if (idleTimer != null)
            {
                idleTimer.Dispose();
                idleTimer = null;
            }
            Invalidate();
        }

        #region AutoRefresh

        /// <summary>
        /// Gets or sets a value indicating whether the AutoRefresh enabler is set.
        /// </summary>
        public bool AutoRefresh
        {
            get { return (bool)GetValue(AutoRefreshProperty); }
            // SetCurrentValue is the WPF call that changes the value without replacing any binding
            // or style on the property.
            set { SetCurrentValue(AutoRefreshProperty, value); }
        }

        static void OnAutoRefreshChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Static property-changed callback: the new Boolean value switches events on or off
            // through SetEventsEnabled.
            SetEventsEnabled((bool)e.NewValue);
        }

        internal void OnRenderRequested(object sender, UIRoutedEventArgs e)
        {
            // User interface elements are recompiled only when applying the viewport settings in
            // compile-only mode reports a change; a repaint is requested either way.
            if (ApplyViewportSetting(true))
                CompileUserInterfaceElements();

            Invalidate();
        }

        /// <summary>
        /// Event handler invoked by subscribed BackgroundSettings or Camera properties.
        /// </summary>
        /// <param name="sender">Sender object can be a BackgroundSettings property or a Camera.</param>
        /// <param name="e"></param>
        internal void OnUiElementChanged(object sender, UIRoutedEventArgs e)
        {
            // A background change re-applies the viewport settings fully. A camera change also
            // recomputes the near and far planes. Every sender causes a recompile and a repaint.
            if (sender is BackgroundSettings)
                ApplyViewportSetting(false);
                
            CompileUserInterfaceElements();

            if (sender is Camera)
                AdjustNearAndFarPlanes();

            Invalidate();
        }

        internal bool ApplyViewportSetting(bool compileOnly)
        {
            bool updated = false;

            // Each viewport's result overwrites updated, so the value returned is the last
            // viewport's. With no viewports or a null list, false is returned.
            if (GetViewports() != null)
            {
                foreach (Viewport vp in GetViewports())
                    updated = vp.InvalidateBackground(compileOnly);
            }

            return updated;
        }

        void InvokeInternalMethod(string configFile, string sectionGroup, string section, bool unlock, bool expire)
        {
            // The environment and the configuration arguments are packed into an object array and
            // passed to the licence service call with a fixed identifier string.
            object[] argin = { this, configFile, sectionGroup, section, unlock, expire };
            LicenseService.goo().bni(LicenseService.goq(), "JY0/uKnP59", argin);
        }

        /// <summary>
        /// Method used to unlock the trial version of Eyeshot.
        /// </summary>
        /// <param name="serialNumber">Use your license number to completely unlock Eyeshot.<br />
        /// Pass this.Licensing.TrialKey in order to unlock the trial version.</param>
        public void Unlock(string serialNumber)
        {
            // Unlocking is only allowed before the render context is bound to a device context;
            // afterwards it throws.
            if(renderContext != null && renderContext.HasDeviceContext())
                throw new EyeshotException("Method Unlock must be called before the context gets assigned a drawing device.");

            string error;

            if (ValidateSerialNumber(serialNumber, out error))
            {
                // valid serial number
                if (DisplayCache == null) // initial unlock
                {
                    LicenseCallback coo = new LicenseCallback(InstanceId, GetLicenseKey());

                    coo.eor(true);

                    coo.enm(new string[] { serialNumber });

                    DisplayCache = ActivationService.dtr(null, typeof(Environment), coo);

                    NotifyLicenseChanged();

                    CheckLicense(false);
                    NeedsFullRedraw = true;

                    LoadViewState(DisplayCache, out DepthRatioThreshold, out DragOriginX, out DragOriginY, out PixelWidthFactor);
                }
                else if (ContainsTrialFeature(DisplayCache))
                {
                    CheckLicense(false);
                    NeedsFullRedraw = true;
                }
                else if (DisplayCache.ryy())
                {
                    NeedsFullRedraw = true;
                }
            }
            else
                // invalid serial number
                CheckLicense(error);
        }

        bool ContainsTrialFeature(LicenseFile lm)
        {
            // Returns true at the first TrialFeature item; an empty item sequence gives false.
            foreach (LicenseItem ej in lm.rxl())
                if (ej is TrialFeature)
                    return true;

            return false;
        }

        bool ContainsFullFeature(LicenseFile lm)
        {
            // Returns true at the first FullFeature item; an empty item sequence gives false.
            foreach (LicenseItem ej in lm.rxl())
                if (ej is FullFeature)
                    return true;

            return false;
        }

        static bool ValidateSerialNumber(string serialNumber, out string error)
        {
            // Slot 1 of the argument array is an output slot for the error text. It is copied in
            // finally, so error is assigned even when the call throws.
            object[] argin = { serialNumber, null };
            var service = LicenseService.goo();
            var stream = LicenseService.goq();

            try
            {
                return (bool)service.bse(stream, "", argin);
            }
            finally
            {
                error = (string)argin[1];
            }
        }

        internal static void LoadViewState(LicenseFile _em, out double _retrialPeriod, out double _retrialCounter, out double _unlockTryPeriod, out double _unlockTryCounter)
        {
            // The four output slots are seeded with 0d rather than 0, so each unboxing cast to
            // double in finally succeeds if the callee leaves a slot unchanged; an int box would
            // throw InvalidCastException.
            object[] argin = { _em, 0d, 0d, 0d, 0d };
            var service = LicenseService.goo();
            var stream = LicenseService.goq();

            try
            {
                service.bni(stream, "JaC1(KnP59", argin);
            }
            finally
            {
                _retrialPeriod = (double)argin[1];
                _retrialCounter = (double)argin[2];
                _unlockTryPeriod = (double)argin[3];
                _unlockTryCounter = (double)argin[4];
            }
        }
        #endregion

        static string GetLicenseKey()
        {
            // The key is read from the resource string table by a numeric id.
            return ResourceStrings.cyu(1541966461);
        }

        void SetObjectManipulator()
        {
            // Installs a newly created default ObjectManipulator.
            SetObjectManipulator(new ObjectManipulator());
        }

        internal override void Dispose2(bool free)
        {
            Diagnostic.Logger.Instance.Trace(InstanceId, "Environment.OnSuspend");

            // Only a disposing call (free true) disposes components and releases scene resources;
            // the base call, counter decrement and registry removal happen in both cases.
            if (free)
            {
                if (components != null)
                    components.Dispose();

                InvokeOnUiThread(new EnvironmentAction(ReleaseResources));
            }

            base.Dispose2(free);

            constructionCount--;

            Diagnostic.Logger.Instance.Trace(InstanceId, "Environment.OnSuspend ok");
            // ConcurrentBag has no remove, so the open-environment registry is rebuilt from every
            // entry except this instance.
            UtilityEx.OpenEnvironments = new ConcurrentBag<Environment>(UtilityEx.OpenEnvironments.Except(new[] { this }));
        }

        void InvokeOnUiThread(EnvironmentAction del)
        {
            var invoker = new ActionInvoker();
            invoker.owner = this;
            invoker.callback = del;

            // During an active asynchronous file write, the callback runs on a new thread through
            // RunSynchronized, and this method returns without waiting. Otherwise the callback
            // runs at once on the calling thread.
            if (IsBusy && IsWriteFileAsyncActive())
            {
                var t = new Thread(invoker.RunSynchronized);
                t.Start();
            }
            else
                invoker.callback();
        }

        internal virtual void ReleaseResources()
        {
            // Animation is stopped and the print handler detached before the collections are
            // emptied.
            StopAnimation();

            PrintDoc.PrintPage -= PrintPage;

            GetBoundingBox().Dispose();

            if (EntityList != null)
                EntityList.Clear();

            ClearBlocks();

            if (LayerCollection != null)
                LayerCollection.Clear(null, false);

            if (Materials != null)
                Materials.Clear();

            if (lineTypeStore != null)
                lineTypeStore.Clear();

            if (textStyleStore != null)
                textStyleStore.Clear(false);

            if (BackgroundTexture != null)
                BackgroundTexture.Dispose();

            // GetViewports must be non-null here, unlike in ApplyViewportSetting, which checks for
            // null.
            for (int i = 0; i < GetViewports().Count; i++)
                GetViewports()[i].Dispose();

            // CancelAsync only requests cancellation, so the wait on workSignal blocks until it is
            // set. Only then are the worker's handlers detached.
            if (backgroundWorker.IsBusy)
            {
                backgroundWorker.CancelAsync();
                workSignal.WaitOne();
            }

            backgroundWorker.DoWork -= workerDoWorkHandler;
            backgroundWorker.ProgressChanged -= workerProgressHandler;
            backgroundWorker.RunWorkerCompleted -= workerCompletedHandler;

            if (cornerMaskTopLeft != null)
                cornerMaskTopLeft.Dispose();

            if (cornerMaskTopRight != null)
                cornerMaskTopRight.Dispose();

            if (cornerMaskBottomLeft != null)
                cornerMaskBottomLeft.Dispose();

            if (backBitmap != null)
                backBitmap.Dispose();

            if (borderMask != null)
                borderMask.Dispose();

            // The references are cleared after disposal so a later call finds null and does not
            // dispose them again.
            cornerMaskTopLeft = null;
            cornerMaskTopRight = null;
            cornerMaskBottomLeft = null;
            backBitmap = null;
            borderMask = null;

            if (progressBarControl != null)
                progressBarControl.Dispose();

            progressBarControl = null;

            if (NavigationTimer != null)
                NavigationTimer.Dispose();

            DisposeDebuggerTimer();
            StopLicenseTimer();

            // Releasing the licence data also notifies listeners that the licence state changed.
            if (DisplayCache != null)
            {
                DisplayCache.Dispose();
                DisplayCache = null;
                NotifyLicenseChanged();
            }

            FreeCursors();
        }
        
        /// <summary>
        /// Frees all Cursor objects.
        /// </summary>
        protected override void FreeCursors()
        {
            // Each cursor this class owns is disposed if present, and then the base class frees
            // its own cursors.
            if (cursorRotate != null)
                cursorRotate.Dispose();

            if (cursorSelectWindow != null)
                cursorSelectWindow.Dispose();

            if (cursorMagnifyingGlass != null)
                cursorMagnifyingGlass.Dispose();

            if (cursorZoomInOut != null)
                cursorZoomInOut.Dispose();

            if (cursorFly != null)
                cursorFly.Dispose();

            base.FreeCursors();
        }

        internal bool GetRenderPending()
        {
            // Backed by suppressRedraw; ReleaseRenderContext sets it to true and OnHandleCreated
            // sets it back to false.
            return suppressRedraw;
        }

        internal void SetRenderPending(bool value)
        {
            suppressRedraw = value;
        }

        /// <summary>
        /// Clears entities, blocks, layers, materials, text styles and line types.
        /// </summary>
        public virtual void Clear()
        {
            // Temporary entities are always cleared. Blocks, layers, materials, styles, line
            // types, character definitions and parents are cleared, and viewport units reset, only
            // when the entity list exists.
            if (tempEntityStore != null)
                tempEntityStore.Clear();

            if (EntityList != null)
            {
                // The current entity is reset to null before the list is emptied.
                EntityList.SetCurrent(null, false);
                EntityList.Clear();

                ClearBlocks();

                LayerCollection.Clear();
                Materials.Clear();
                TextStyles.Clear();
                LineTypes.Clear();
                ClearCharDefs();
                Entities.Parents.Clear();
                DisposeEntities();

                for (int i = 0; i < viewports.Count; i++)
                    viewports[i].InitUnits();
            }

            // The rendering method is reset on every call, including when there is no entity list.
            SetRenderingMethod(false);
        }

        void ClearBlocks()
        {
            // Passing true skips BlockStore.FreeResources, because the whole block store is
            // cleared right after. Temporary and external collections must be non-null.
            DisposeBlockEntities(true);

            if (BlockStore != null)
                BlockStore.Clear();

            ExternalBlocks().Clear();
            TempBlocks().Clear();
        }

        /// <summary>
        /// With the flag false, the main block store also frees its resources, as
        /// ReleaseRenderContext needs. Entities of external and temporary blocks are always
        /// disposed through an IDisposable cast, which throws for an entity that does not implement
        /// it.
        /// </summary>
        void DisposeBlockEntities(bool suppressHandlesSwitch)
        {
            if (!suppressHandlesSwitch && BlockStore != null)
                BlockStore.FreeResources();

            foreach (Block definedBlk in ExternalBlocks())
                foreach (Entity definedEnt in definedBlk.Entities)
                    ((IDisposable)definedEnt).Dispose();

            foreach (Block xrefBlk in TempBlocks())
                foreach (Entity ent in xrefBlk.Entities)
                    ((IDisposable)ent).Dispose();
        }

        /// <summary>
        /// Executed when a window or application is destroyed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            // GPU resources are released first, possibly on another thread when a file write is
            // running. The construction count is decremented here only in design mode.
            InvokeOnUiThread(new EnvironmentAction(ReleaseRenderContext));

            if (IsDesignMode())
                constructionCount--;

            ResetHandleState();

            base.OnHandleDestroyed(e);
        }

        void ResetHandleState()
        {
            // When ReleaseRenderContext ran synchronously it has already stopped this timer before
            // the reference is cleared.
            mouseIdleTimer = null;

            ReleaseMouse3D();

            // Mouse 3D input is released, then any multi-touch controller frees its resources.
            if (multiTouchController != null)
                multiTouchController.FreeResources();
        }

        internal virtual void ReleaseRenderContext()
        {
            // Redraws are suppressed before anything is freed so no paint uses half-released
            // objects. Without a context, only this flag changes.
            SetRenderPending(true);

            if (renderContext != null)
            {
                if (mouseIdleTimer != null)
                    mouseIdleTimer.Stop();

                // The context is made current first so every GPU object below is freed against it.
                // The context itself is disposed and cleared last.
                renderContext.MakeCurrent();

                GetBoundingBox().ivl();

                foreach (ClippingPlane clip in clippingPlanes)
                    clip.Dispose();

                if (EntityList != null)
                    EntityList.mir();

                DisposeBlockEntities(false);

                if (LayerCollection != null)
                    LayerCollection.FreeResources();

                if (Materials != null)
                    Materials.FreeResources();

                for (int i = 0; i < GetViewports().Count; i++)
                    GetViewports()[i].FreeResources();
                
                if (progressBarControl != null)
                    progressBarControl.Dispose();

                if (BackgroundTexture != null)
                    BackgroundTexture.FreeResources();

                objectManipulator.Dispose();

                EntityGraphics.Dispose();

                for (int i = 0; i < textureSlots.Length; i++)
                    textureSlots[i].Dispose();

                DisposeCharDefs();

                RenderSettings.Dispose();

                MagnifyingGlass.Dispose();
                CleanUpShaders();

                if (overlayMosaic != null)
                {
                    overlayMosaic.Dispose();
                    overlayMosaic = null;
                }

                if (primaryMosaic != null)
                {
                    primaryMosaic.Dispose();
                    primaryMosaic = null;
                }

                if (secondaryMosaic != null)
                {
                    secondaryMosaic.Dispose();
                    secondaryMosaic = null;
                }

                if (GraphicsEnvironment != null)
                {
                    GraphicsEnvironment.Dispose();
                    GraphicsEnvironment = null;
                }

                if (overlayTexture != null)
                {
                    overlayTexture.Dispose();
                    overlayTexture = null;
                }

                renderContext.Dispose();
                renderContext = null;
            }
        }

        internal void PrepareForRender()
        {
            Diagnostic.Logger.Instance.Trace(InstanceId, "Environment.InitState");

            // Needs a live renderContext, since its multitexturing support is read at the end.
            CompileUserInterfaceElements();

            if (EntityList != null)
            {
                Diagnostic.Logger.Instance.Trace(InstanceId, "Environment.InitState-blocks");
                EntityList.InitState();
            }

            if (Materials != null)
            {
                Diagnostic.Logger.Instance.Trace(InstanceId, "Environment.InitState-materials");
                Materials.InitViewport(this);
            }

            for (int i = 0; i < GetViewports().Count; i++)
            {
                Viewport vp = GetViewports()[i];
                Diagnostic.Logger.Instance.Trace(InstanceId, "Environment.InitState-viewports", vp.pup());
                vp.InitState();
            }

            // Environment mapping is switched off in the rendered display mode settings when the
            // context cannot multitexture.
            if (!renderContext.MultitexturingSupported)
                GetRenderedDisplayModeSettings().EnvironmentMapping = false;

            Diagnostic.Logger.Instance.Trace(InstanceId, "Environment.InitState-ok");
        }

        /// <summary>
        /// Checks if a specified rendering context is valid.
        /// </summary>
        internal static bool IsContextValid(RenderContextBase context)
        {
            // A null context counts as invalid without calling IsValid.
            return context != null && context.IsValid();
        }

        /// <summary>
        /// Checks if rendering context is valid.
        /// </summary>
        internal bool HasValidContext()
        {
            return IsContextValid(renderContext);
        }

        /// <summary>
        /// Executed when a window or application prepares to be created
        /// </summary>
        /// <param name="e"></param>
        protected override void OnHandleCreated(EventArgs e)
        {
            Diagnostic.Logger.Instance.Trace(InstanceId, "Environment.OnHandleCreated");

            if (!IsCursorsLoaded()) LoadCursors();

            if (ControlData.IsVirtualMachine())
                Diagnostic.Logger.Instance.Info(InstanceId, "Virtual machine");
            else
                Diagnostic.Logger.Instance.Info(InstanceId, "Physical machine");

            // A zero width or height is logged and throws, because the render context is created
            // at the control size.
            if (Size.Width == 0 || Size.Height == 0)
            {
                string err = "OnHandleCreated: Control size not set.";
                Diagnostic.Logger.Instance.Error(InstanceId, err);
                throw new EyeshotException(err);
            }

            WindowHandle = GetControlHandle();

            if (!IsCursorsLoaded() && !IsDesignMode())
                SetParentHandle(focusTarget.Handle);

            SetRenderPending(false);

            for (int i = 0; i < GetViewports().Count; i++)
                GetViewports()[i].InitViewport(e);

            ListenInvalidateRendering();

            Entities.SetParent(this);

            if (!IsErrorInPaint())
            {
                ActiveCursor = Cursor;

                bool ok = false;
                // Two attempts are made. A Direct3D constructor or Create call that throws
                // switches Renderer to OpenGL, so the second pass creates an OpenGL context. A
                // Create call that returns false, for OpenGL or Direct3D, is simply retried with
                // the same renderer.
                for (int i = 0; i < 2; i++)
                {
                    if (ok) break;

                    //TECHNOLOGY SELECTION
                    switch (Renderer)
                    {
                        case rendererType.OpenGL:
                            //OpenGL Context Initialization
                            renderContext = new OglRenderContext(Size, controlData);
                            ok = renderContext.Create();

                            if (ok)
                                ((OglRenderContext)renderContext).OpenglSetup(controlData);
                            else
                                Diagnostic.Logger.Instance.Error(InstanceId, "renderContext.Create");

                            break;

                        case rendererType.Direct3D:
                            //Direct3D initialization
                            try
                            {
                                renderContext = new D3DRenderContextWF(Size, controlData);
                                ok = renderContext.Create();
                            }
                            catch (System.Exception)
                            {
                                // The renderer choice is changed for good, so later handle
                                // creations also use OpenGL.
                                Renderer = rendererType.OpenGL;
                            }

                            break;

                        case rendererType.Native:
                        case rendererType.NativeExperimental:
                            //Direct3D initialization
                            try
                            {
                                renderContext = new D3DRenderContextWPF(Size, controlData);
                                ok = renderContext.Create();
                            }
                            catch (Exception ex)
                            {
                                Diagnostic.Logger.Instance.Error(InstanceId, ex.Message);
                                // Failures of the Native renderers are logged and rethrown with no
                                // fallback.
                                throw ex;
                            }
                            break;
                    }
                }

                // A failed creation records a rendering error instead of throwing, and the state
                // initialisation calls below still run.
                if (!ok)
                {
                    var err = "Initialization error, unable to create a valid ICC Profile.";
                    Diagnostic.Logger.Instance.Error(InstanceId, err);
                    SetRenderingError(err);
                }

                Diagnostic.Logger.Instance.Info(InstanceId, "RenderContext initialized" + System.Environment.NewLine + "Renderer: {0} {1}", RendererName, RendererVersion);

                Diagnostic.Logger.Instance.Trace(InstanceId, "PreviousColors");

                renderContext.InitializePreviousColors();

                renderContext.InitializeCurrentWireColor();

                Diagnostic.Logger.Instance.Trace(InstanceId, "States");

                renderContext.InitializeStates();

                Diagnostic.Logger.Instance.Trace(InstanceId, "UpdateActiveLights");

                renderContext.UpdateActiveLights(Lights);

                // not in designmode
                if (!IsDesignMode())
                    PreBindDevice();

                // Fonts, textures, shaders, viewport HUDs, the progress bar and the tooltip are
                // set up only after a successful context creation.
                if (ok) 
                {
                    // TEXTURE FONT LOADING
                    ClearCharDefs();
                    CreateLabelTextures();

                    Diagnostic.Logger.Instance.Trace(InstanceId, "Initializing texture font");

                    BackgroundTexture = renderContext.CreateTexture2D();
                    Diagnostic.Logger.Instance.Trace(InstanceId, "CreateTexture");

                    // The bitmap is disposed by the using block once its data has been loaded into
                    // the texture.
                    using (Bitmap bmp = BitmapResources.GetBitmap12())
                        BackgroundTexture.Load(renderContext, bmp, textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear, true, true, true, true, false);

                    Diagnostic.Logger.Instance.Trace(InstanceId, "LoadTexture");

                    // In design mode the shader main switch is turned off before shaders are
                    // created, and shaders are created only once.
                    if (IsDesignMode())
                        controlData.ShadersHqrMainSwitch = false;

                    if (StandardShaders == null) 
                        InitializeShaders(false);
                    
                    PrepareForRender();

                    for (int i = 0; i < GetViewports().Count; i++)
                    {
                        viewports[i].InitializeHud(GetControlHeight(), renderContext, true);
                        viewports[i].InitializeMainDisplayList();
                    }

                    if (ProgressBar == null)
                        progressBarControl = new ProgressBar();
                    
                    progressBarControl.ParentEnvironment = this;

                    // Initializes mouse hovering tooltip
                    PrepareToolTip();

                    if (IsDesignMode())
                        DoCommandByDesignMode();

                    lastSelectionArgs = new SelectionChangedEventArgs(this);
                }
            }

            // The helpers, timer and listeners below are created whether or not the context was
            // created.
            focusDispatcher = new RenderMetrics();

            focusHandler = new MouseCursorTracker();

            // System.Timers.Timer takes its interval in milliseconds and starts disabled; its
            // Elapsed event runs VpAnimationTick on a thread-pool thread.
            NavigationTimer = new System.Timers.Timer(CameraChangedFrequency);

            NavigationTimer.Elapsed += VpAnimationTick;

            RegisterEventListeners();
            
            frameStopwatch.Start();

            base.OnHandleCreated(e);

            Diagnostic.Logger.Instance.Info(InstanceId, "ok");

            // The licence timer starts only after the base handle creation has finished.
            StartLicenseTimer();

            Diagnostic.Logger.Instance.Trace(InstanceId, "OnHandleCreated");
        }
    }
}
