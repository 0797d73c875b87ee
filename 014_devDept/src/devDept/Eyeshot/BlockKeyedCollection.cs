using devDept.Eyeshot.Entities;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Represents a generic collection of objects that can be individually accessed by index and by string.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public abstract class BlockKeyedCollection<T> : EyeshotDisposableKeyedCollection<T> where T : Block, IKeyedCollectionDisposableItem<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BlockKeyedCollection{T}"/> class that uses the <see cref="StringComparer"/>.OrdinalIgnoreCase for string comparison.
        /// </summary>   
        public BlockKeyedCollection() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockKeyedCollection{T}"/> class that uses the StringComparer specified by the comparer parameter.
        /// </summary>
        /// <param name="comparer">The StringComparer implementation to use when comparing string nodes, or a null reference (Nothing in Visual Basic) to use the default StringComparer for the string type.</param>
        public BlockKeyedCollection(StringComparer comparer) : base(comparer)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockKeyedCollection{T}"/> class that contains elements copied from the specified IEnumerable and uses the <see cref="StringComparer"/>.OrdinalIgnoreCase for string comparison.
        /// </summary>
        /// <param name="collection">The IEnumerable whose nodes are copied to the new BlockKeyedCollection</param>
        public BlockKeyedCollection(IEnumerable<T> collection) : base(collection, StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Same as the public overloads but with a caller-chosen comparer; internal so only this
        /// assembly picks a comparer other than OrdinalIgnoreCase.
        /// </summary>
        internal BlockKeyedCollection(IEnumerable<T> collection, StringComparer comparer)
            : base(collection, comparer)
        {
        }

        /// <summary>
        /// When implemented in a derived class, extracts the key from the specified element.
        /// </summary>
        /// <param name="item">The element from which to extract the key.</param>
        /// <returns>The key for the specified element.</returns>
        protected override string GetKeyForItem(T item)
        {
            // The key is the block name, so renaming a block must go through ChangeItemKey or the
            // key and the name drift apart.
            return item.Name;
        }

        /// <summary>
        /// Inserts an element into the BlockKeyedCollection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item must be inserted.</param>
        /// <param name="block">The T.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">index is less than zero.-or-index is greater than Count. </exception>
        protected override void InsertItem(int index, T block)
        {
            // Runs before any state changes, so a name clash throws with the collection and the
            // block's entities untouched.
            CheckIfBlockNameExistsInLayersOrTextStylesNames(block.Name);

            // Without an environment or a layer table the entities keep whatever layer and text
            // style they already hold.
            if (Environment != null && Environment.Layers != null)
            {
                // Read once before the loop so every entity of the block is assigned with the same
                // default-layer state.
                bool defaultLayerStatus = Environment.Layers.SelectedLayerStaysOn();

                foreach (Entity entity in block.Entities)
                {
                    // Sets the right layer.
                    Environment.Layers.SelectLayerAccordingToEntityLayerName(entity, defaultLayerStatus);

                    // Sets the right TextStyle
                    Environment.TextStyles.SelectTextStyleAccordingToEntityTextStyleName(entity);
                }
            }

            // Insertion happens last; if a layer or text-style lookup throws, the block is not
            // added.
            base.InsertItem(index, block);
        }

        /// <summary>
        /// Method that exists here for backward compatibility. Adds the specified selection to the list. The <paramref name="name" /> of the selection must not exist already.
        /// </summary>
        /// <param name="name">The unique ID of the selection to add.</param>
        /// <param name="block">The block to add.</param>
        /// <returns>An integer that specifies the position where the item has been added; -1 if the item has been updated.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="name" /> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="name" /> already exists in the selection list.</exception>
        [Obsolete("Use the method that accepts the block only instead.")]
        public int Add(string name, T block)
        {
            // The name is written onto the block before adding because the key is read from the
            // block itself, not from the argument.
            block.Name = name;
            return Add(block);
        }

        /// <summary>
        /// Name of the root block, the one that holds the entities of the model; empty while none is set.
        /// </summary>
        private string rootBlockName = string.Empty;

        /// <summary>
        /// Gets the name of the root block; empty while none is set.
        /// </summary>
        public string RootBlockName
        {
            get { return rootBlockName; }
        }

        /// <summary>
        /// Gets the root block; null while none is set or it is not in the collection.
        /// </summary>
        public T RootBlock
        {
            get { return HasRootBlock() ? this[rootBlockName] : null; }
        }

        /// <summary>
        /// Makes the block named <paramref name="name"/>, which must be in the collection, the root block.
        /// </summary>
        /// <exception cref="ArgumentException"><paramref name="name" /> is not in the collection.</exception>
        public void SetRootBlock(string name)
        {
            if (name == null || !Contains(name))
                throw new ArgumentException("The root block must be in the collection.", nameof(name));

            SetRootBlockName(name);
        }

        /// <summary>
        /// Tells whether a root block is set and is in the collection.
        /// </summary>
        public bool HasRootBlock()
        {
            return HasRootBlockName() && Contains(rootBlockName);
        }

        /// <summary>
        /// Sets the root block name with no check.
        /// </summary>
        internal void SetRootBlockName(string name)
        {
            rootBlockName = name ?? string.Empty;
        }

        /// <summary>
        /// Tells whether a root block name is set.
        /// </summary>
        internal bool HasRootBlockName()
        {
            return !string.IsNullOrEmpty(rootBlockName);
        }

        /// <summary>
        /// Block names share a namespace with the layer names and the text style names; a
        /// match in either throws. With no environment nothing is checked.
        /// </summary>
        private void CheckIfBlockNameExistsInLayersOrTextStylesNames(string blockName)
        {
            if (Environment == null)
                return;

            if (Environment.Layers.Contains(blockName))
                throw new EyeshotException("The block name \"" + blockName + "\" cannot be added because the block names and layer names must be unique.");

            if (Environment.TextStyles.Contains(blockName))
                throw new EyeshotException("The block name \"" + blockName + "\" cannot be added because the block names and textstyle names must be unique.");
        }

        /// <summary>
        /// Indicates whether there is at least one <see cref="Entity" /> referencing the given <see cref="Block" />.
        /// </summary>
        /// <param name="name">Block name.</param>
        /// <param name="entities">Collection of <see cref="Entity" />.</param>
        /// <returns><b>True</b> if an <see cref="Entity" /> in the specified collection contains reference to the given <see cref="Block" />; otherwise, <b>false</b>.</returns>
        protected override bool AreEntitiesWith(string name, IList<Entity> entities)
        {
            foreach (Entity entity in entities)
            {
                // Only BlockReference entities count; the comparison goes through AreEqualStrings
                // rather than ==.
                if (entity is BlockReference && AreEqualStrings(((BlockReference)entity).BlockName, name))
                    return true;
            }

            return false;
        }

        internal override void ChangeItemKey(T item, string newName)
        {
            string oldName = item.Name;

            // Renaming is refused while a parent reference uses the old name, the same guard that
            // RemoveItem applies.
            CheckIfBlockHasReferences(oldName);

            bool skipChain = false;

            if (Environment != null)
            {
                // Suppress current block reference (if any)
                BlockReference currBrefTemp = Environment.Entities.CurrentBlockReference;

                // The current block reference is cleared before references are rewritten and set
                // again afterwards, so it is restored against the renamed key.
                if (currBrefTemp != null)
                    Environment.Entities.SetCurrent(null, true);

                // Top-level entities and the entities inside every block are both rewritten, so no
                // reference is left pointing at the old name.
                UpdateBlockReferences(Environment.Entities, newName, oldName);

                foreach (Block block in Environment.Blocks)
                {
                    UpdateBlockReferences(block.Entities, newName, oldName);
                }

                // Restore current block reference (if any)
                if (currBrefTemp != null)
                {
                    // Base call for key collection priorities chain.
                    base.ChangeItemKey(item, newName);
                    // When a current reference exists, the base rename must run before SetCurrent
                    // restores it; the flag stops the base call from running twice.
                    skipChain = true;

                    Environment.Entities.SetCurrent(currBrefTemp, true);
                }
            }

            // Base call for key collection priorities chain.
            if (!skipChain)
                base.ChangeItemKey(item, newName);
        }

        /// <summary>
        /// A null collection is a no-op. Only BlockName is changed; the references are not
        /// regenerated here.
        /// </summary>
        private static void UpdateBlockReferences(IEnumerable<Entity> entities, string newName, string oldName)
        {
            if (entities == null)
                return;

            foreach (Entity currEn in entities)
            {
                if (currEn is BlockReference)
                {
                    BlockReference bRef = (BlockReference)currEn;

                    if (AreEqualStrings(bRef.BlockName, oldName))
                        bRef.BlockName = newName;
                }
            }
        }

        /// <summary>
        /// Change memeber's regeneration mode.
        /// </summary>
        protected internal override bool ChangeEntitiesRegenMode(IEnumerable<Entity> entities, string blockName)
        {
            // Returns true only if at least one reference to blockName was flagged, so callers can
            // skip work when nothing matched.
            if (entities == null)
                return false;

            bool modified = false;

            foreach (Entity en in entities)
            {
                if (en is BlockReference)
                {
                    BlockReference bRef = (BlockReference)en;

                    if (AreEqualStrings(bRef.BlockName, blockName))
                    {
                        // RegenAndCompile is set rather than compiling now; the work is deferred
                        // to the next regeneration pass.
                        bRef.RegenMode = regenType.RegenAndCompile;
                        modified = true;
                    }
                }
            }

            return modified;
        }

        /// <summary>
        /// Removes the element with the specified index from the BlockKeyedCollection.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be removed.</param>
        /// <exception cref="EyeshotException">Thrown when the item to remove is referenced by other 
        /// <strong>Eyeshot</strong> objects such as <see cref="devDept.Eyeshot.Entities.BlockReference"/>.</exception>
        protected override void RemoveItem(int index)
        {
            // The name is read before removal because the item is no longer reachable by index
            // once base.RemoveItem runs.
            string blockName = this[index].Name;
            
            CheckIfBlockHasReferences(blockName);

            // Cascade removes matching references inside every block and disposes them when
            // DisposeItems is set; references among the environment's entities are removed without
            // disposal.
            RemoveReferences(blockName, true);

            base.RemoveItem(index);
        }

        private void CheckIfBlockHasReferences(string blockName)
        {
            if (Environment != null)
            {
                // Check if block is referenced by other entities.
                foreach (BlockReference parent in Environment.Entities.Parents)
                {
                    // Uses ordinal == here, unlike the case-insensitive collection keys and
                    // AreEqualStrings; the first matching parent throws.
                    if (blockName == parent.BlockName)
                        throw new EyeshotException("To remove block " + blockName + " you must first remove " + parent.BlockName + ".");
                }
            }
        }

        /// <summary>
        /// Removes the given <see cref="Block" /> from this model.
        /// </summary>
        /// <param name="blockName"><see cref="Block" /> name.</param>
        /// <param name="cascade">Indicates whether to remove entities in other blocks and current environment as well if the specified <see cref="Block" /> has been used.</param>
        private void RemoveReferences(string blockName, bool cascade)
        {
            T b;

            // An unknown name does nothing, so removing references to a missing block is a no-op.
            if (TryGetValue(blockName, out b))
            {
                if (cascade)
                {
                    foreach (T block in this)
                    {
                        RemoveReferencesFrom(block.Entities, blockName, true);
                    }
                }

                if (Environment != null)
                    RemoveReferencesFrom(Environment.Entities, blockName, false);
            }
        }

        internal void RemoveReferencesFrom(IList<Entity> collection, string blockName, bool disposing)
        {
            // Iterates from the end so RemoveAt(i) does not shift the entries still to be visited.
            for (int i = collection.Count - 1; i >= 0; i--)
            {
                Entity entity = collection[i];

                if(entity is BlockReference)
                {
                    BlockReference bRef = (BlockReference)entity;

                    if (bRef.BlockName == blockName)
                    {
                        // Disposal needs both the caller's flag and the collection's DisposeItems
                        // setting; otherwise the reference is only detached.
                        if (disposing && DisposeItems)
                        {
                            bRef.Dispose();
                        }

                        collection.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Removes all elements from the BlockKeyedCollection.
        /// </summary>
        public new virtual void Clear()
        {
            // The render context is made current first, presumably so that disposing items runs
            // against it; this is skipped when the context is not valid.
            if (Environment != null && devDept.Eyeshot.Environment.IsContextValid(Environment.renderContext))
                Environment.renderContext.MakeCurrent();

            foreach (T item in this)
            {
                // Cascade is false: each item is removed next, so clearing references inside
                // blocks would be redundant.
                RemoveReferences(item.Name, false);
                if (DisposeItems)
                    item.Dispose();
            }

            base.Clear();
        }

        internal Dictionary<string, Block> RemoveLayerEntities(string layerName)
        {
            Dictionary<string, Block> blocksModified = new Dictionary<string, Block>();

            // Remove entities from temporary blocks.
            if (Environment != null)
            {
                // Entities in temporary blocks are removed but never disposed, and those blocks
                // are not reported as modified.
                foreach (Block bl in Environment.GetSecondaryBlocks())
                {
                    IList<Entity> col = bl.Entities;

                    for (int i = col.Count - 1; i >= 0; i--)
                    {
                        // Remove entity
                        if (col[i].LayerName == layerName) 
                            col.RemoveAt(i);
                    }
                }
            }

            // Delete entities in blocks entities.
            foreach (T bl in this)
            {
                IList<Entity> blockEntitiesList = bl.Entities;

                for (int i = blockEntitiesList.Count - 1; i >= 0; i--)
                {
                    Entity entity = blockEntitiesList[i];

                    // Remove entity
                    if (entity.LayerName == layerName)
                    {
                        // Unlike temporary blocks, entities removed from this collection are
                        // disposed when DisposeItems is set.
                        if (DisposeItems)
                            entity.Dispose();

                        blockEntitiesList.RemoveAt(i);

                        // Save information about blocks that have been modified.
                        if (!blocksModified.ContainsKey(bl.Name))
                            blocksModified.Add(bl.Name, bl);
                    }
                    else
                        EntityList.SetLayerOfGroupEntities(layerName, entity);
                }
            }

            // Keyed by block name, so each modified block appears once however many of its
            // entities were removed.
            return blocksModified;
        }

        internal void RegenerateAll(double chordLengthRatio, double deviation)
        {
            foreach (T block in this)
            {
                RegenerateEntities(block.Entities, chordLengthRatio, deviation, Environment);
            }
        }

        internal static void RegenerateEntities(IList<Entity> entities, double chordLengthRatio, double deviation, Environment env)
        {
            RegenParams rp = new RegenParams(chordLengthRatio, deviation, env);
            // Bulk regeneration runs first; afterwards texts flagged RegenAndCompile and all block
            // references are regenerated individually.
            Regeneration r = new Regeneration(entities, null, null, rp, null, false, true);
            r.DoWork();

            foreach (Entity entity in entities)
            {
                if ((entity.RegenMode == regenType.RegenAndCompile && entity is Text) || entity is BlockReference)
                {
                    entity.Regen(rp);
                }
            }

            // Compile.
            CompileParams cp = new CompileParams(env);

            // Every entity is compiled regardless of its mode; the pattern is updated before
            // Compile, and RegenMode is reset so the next pass does not redo the work.
            foreach (Entity entity in entities)
            {
                cp.UpdateLineType(entity);
                entity.Compile(cp);

                entity.RegenMode = regenType.NotNeeded;
            }
        }    
    }
}
